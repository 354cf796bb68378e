/*
 * Drives BillingViewModel on a fresh TestDatabase in every test but the totals one, which sets
 * ClaimDetails directly and needs no database. Rows go in through the SimpleCRUD Insert extension,
 * and the tests then check the reference list, the values a loaded claim shows, the computed
 * totals and the bill numbers a save writes. Each database test calls loadDefaultData before
 * loadClaimDetails or Save. Stored reads a row back, so that saves are checked against the
 * database and not the view model's copy.
 */
using System;
using System.Linq;
using Claim_Management.Library;
using Claim_Management.ViewModel;
using ClaimManagementLib.Model;
using Dapper;
using Xunit;

namespace ClaimManagement.Tests
{
    /// <summary>
    /// The billing screen's view model, on a database from the shipped script (settings: bill
    /// number 0, tax 18, photo charge 15).
    /// </summary>
    public class BillingTests
    {
        /// <summary>
        /// A fixed day keeps the date ordering and the stored Bill_Date comparisons the same on
        /// every run.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2024, 3, 1);

        private static Claim_Details Stored(string refNo)
        {
            // The anonymous object becomes an equality test on ref_no; Single throws if no row or
            // more than one row matches.
            return DBHelper.Instance.DBFactory.GetList<Claim_Details>(new { ref_no = refNo }).Single();
        }

        [Fact]
        public void LoadDefaultDataListsUnbilledFirstNewestFirstToppedUpToTen()
        {
            using (new TestDatabase())
            {
                var conn = DBHelper.Instance.DBFactory;
                // Bill_No 0 marks this claim as unbilled.
                conn.Insert(new Claim_Details { ref_no = "U-OLD", Claim_Date = Day, Bill_No = 0 });
                // A new survey, as the survey page starts it, is unbilled.
                Claim_Details survey = new SurveyDetailsViewModel().ClaimDetails;
                survey.ref_no = "U-NEW";
                survey.Claim_Date = Day.AddDays(1);
                conn.Insert(survey);
                // Ten billed claims, B1 to B10, dated after both unbilled ones, so the list has
                // more rows than it shows.
                for (int i = 1; i <= 10; i++)
                {
                    conn.Insert(new Claim_Details { ref_no = "B" + i, Claim_Date = Day.AddDays(10 + i), Bill_No = i });
                }
                var vm = new BillingViewModel();

                vm.loadDefaultData();

                // Unbilled claims come first, newest first: U-NEW (Day+1) before U-OLD (Day).
                // Billed claims follow, newest first, and the list stops at ten entries, so B2 and
                // B1 are left out.
                Assert.Equal(new[] { "U-NEW", "U-OLD", "B10", "B9", "B8", "B7", "B6", "B5", "B4", "B3" }, vm.Ref_NoColl);
                // The settings hold bill number 0, and the next number shown is expected to be 1.
                Assert.Equal(1, vm.ClaimDetails.Bill_No);
            }
        }

        [Fact]
        public void LoadClaimDetailsGivesUnbilledClaimSettingsRatesAndLeavesBilledAsStored()
        {
            using (new TestDatabase())
            {
                var conn = DBHelper.Instance.DBFactory;
                long insurer = conn.Insert(new Master_Insurers { Name = "Acme" }).Value;
                conn.Insert(new Claim_Details { ref_no = "U1", Insurers_Id = insurer, Valuation_Fee = 1000, Tax_Rate = 5, Photo_Rate = 1, Photo_Count = 4 });
                conn.Insert(new Claim_Details { ref_no = "B1", Bill_No = 3, Bill_Date = Day, Valuation_Fee = 1000, Tax_Rate = 12, Photo_Rate = 10, Photo_Count = 2 });
                var vm = new BillingViewModel();
                vm.loadDefaultData();

                // Lowercase with spaces around it still finds U1.
                Assert.True(vm.loadClaimDetails(" u1 "));
                // The unbilled claim shows the settings' tax 18 and photo rate 15 with a photo
                // count of 0, not its stored 5, 1 and 4.
                Assert.Equal(new decimal?[] { 18, 15, 0 }, new decimal?[] { vm.ClaimDetails.Tax_Rate, vm.ClaimDetails.Photo_Rate, vm.ClaimDetails.Photo_Count });
                Assert.Equal(DateTime.Today, vm.ClaimDetails.Bill_Date);
                Assert.Equal("Acme", vm.MasterInsurers.Name);
                // 1000 fee + 18% tax (180) + 0 photos = 1180.
                Assert.Equal(1180, vm.Totals);

                Assert.True(vm.loadClaimDetails("B1"));
                Assert.Equal(new decimal?[] { 12, 10, 2 }, new decimal?[] { vm.ClaimDetails.Tax_Rate, vm.ClaimDetails.Photo_Rate, vm.ClaimDetails.Photo_Count });
                Assert.Equal(Day, vm.ClaimDetails.Bill_Date);
                // The billed claim keeps its own rates: 1000 + 12% (120) + 2 photos × 10 (20) =
                // 1140.
                Assert.Equal(1140, vm.Totals);

                Assert.False(vm.loadClaimDetails("NONE"));
            }
        }

        [Fact]
        public void RefreshTotalsTaxesValuationFeeOnlyAndCountsNullsAsZero()
        {
            var vm = new BillingViewModel { ClaimDetails = new Claim_Details { Valuation_Fee = 1234.56m, DA_Fee = 100, Conveyance_Fee = 200, Photo_Count = 12, Photo_Rate = 15, Tax_Rate = 18 } };
            vm.RefreshTotals();
            // Only the valuation fee is taxed: 18% of 1234.56 is 222.2208, expected as 222.22.
            Assert.Equal(222.22m, vm.ClaimDetails.Service_Tax_Fee);
            Assert.Equal(180, vm.ClaimDetails.Photo_Fee);
            // 1234.56 + 222.22 + 100 DA + 200 conveyance + 180 photos (12 × 15) = 1936.78.
            Assert.Equal(1936.78m, vm.Totals);

            // With no valuation fee the tax is 0, and the other null fees add nothing to the 100.
            vm.ClaimDetails = new Claim_Details { DA_Fee = 100, Tax_Rate = 18 };
            vm.RefreshTotals();
            Assert.Equal(0, vm.ClaimDetails.Service_Tax_Fee);
            Assert.Equal(100, vm.Totals);
        }

        [Fact]
        public void SaveNumbersUnbilledClaimAndOnlyUpdatesBilledOne()
        {
            using (new TestDatabase())
            {
                var conn = DBHelper.Instance.DBFactory;
                // U1 leaves Bill_No null and U2 sets 0; both are expected to count as unbilled.
                conn.Insert(new Claim_Details { ref_no = "U1" });
                conn.Insert(new Claim_Details { ref_no = "U2", Bill_No = 0 });
                var vm = new BillingViewModel();
                vm.loadDefaultData();

                vm.loadClaimDetails("U1");
                vm.Save();
                vm.loadClaimDetails("U2");
                vm.Save();
                // Each unbilled claim takes the next number when saved, in order: 1 and then 2.
                Assert.Equal(new int?[] { 1, 2 }, new[] { Stored("U1").Bill_No, Stored("U2").Bill_No });

                vm.loadClaimDetails("U1");
                vm.ClaimDetails.Valuation_Fee = 900;
                vm.Save();
                // Saving a claim that already has a bill number keeps that number and writes its
                // edited fee, and the settings counter stays at 2.
                Assert.Equal(1, Stored("U1").Bill_No);
                Assert.Equal(900, Stored("U1").Valuation_Fee);
                Assert.Equal(2, conn.GetList<Master_Settings>().Single().Bill_No);
            }
        }
    }
}
