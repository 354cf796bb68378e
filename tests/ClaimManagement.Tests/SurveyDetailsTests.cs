/*
 * Tests the survey view model's load, save, delete, photo and refresh steps, and the insurer
 * dialog's add, edit and name check. InsertSurvey seeds a claim with a row in each of the four
 * child tables, and Rows counts one table's rows for a reference. Most tests therefore seed two
 * references and show that work on one leaves the other's counts unchanged.
 * ClearScreenKeepsClaimType and InsurerNameIsRequired create no TestDatabase.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Claim_Management.Library;
using Claim_Management.ViewModel;
using ClaimManagementLib.Model;
using Dapper;
using Xunit;

namespace ClaimManagement.Tests
{
    /// <summary>
    /// The survey page's view model and the insurer dialog's, on a database from the shipped
    /// script. loadDefaultData, a new SaveSurvey and CopySurvey go through UiServices (WPF) and
    /// are not run here.
    /// </summary>
    public class SurveyDetailsTests
    {
        /// <summary>
        /// Inserts a claim with one row in each child table.
        /// </summary>
        private static void InsertSurvey(string refNo, long? modalId = null)
        {
            var conn = DBHelper.Instance.DBFactory;
            // The optional model key is stored on the claim so that loading can look up the
            // model's name through it.
            conn.Insert(new Claim_Details { ref_no = refNo, Party = "Party " + refNo, ModalID = modalId, ClaimType = 1 });
            conn.Insert(new Valuation_Particulars { ref_no = refNo, Head = "Vehicle", Subhead = "Registration No", Particular = "MH12", Display_Order = 2 });
            conn.Insert(new Valuation_Details { ref_no = refNo, Details = "Bumper" });
            conn.Insert(new Valuation_Labours { ref_no = refNo, Details = "Painting" });
            conn.Insert(new Valuation_Photo { ref_no = refNo, Name = "front", Path = "/photos/" + refNo + "/front.jpg" });
        }

        private static int Rows(string table, string refNo)
        {
            // The table name is joined into the SQL because a table cannot be a parameter. The
            // reference is passed as @refNo.
            return DBHelper.Instance.DBFactory.ExecuteScalar<int>("select count(*) from " + table + " where ref_no = @refNo", new { refNo });
        }

        [Fact]
        public void LoadRefNoFindsSurveyRegardlessOfCaseAndSpacesAndFillsModelName()
        {
            using (new TestDatabase())
            {
                long modalId = DBHelper.Instance.DBFactory.Insert(new Master_Modal { Name = "Swift" }).Value;
                InsertSurvey("AB/1", modalId);
                var vm = new SurveyDetailsViewModel();

                // The lookup is given lower case with spaces around it yet finds AB/1, so the
                // reference is matched trimmed and regardless of case.
                vm.LoadRefNo(" ab/1 ");
                Assert.Equal("AB/1", vm.ClaimDetails.ref_no);
                // InsertSurvey never sets Modal, so this value shows the name was filled in
                // through ModalID on load.
                Assert.Equal("Swift", vm.ClaimDetails.Modal);
                Assert.Single(vm.ValuationParticularsColl);
                Assert.Single(vm.ValuationDetailsColl);
                Assert.Single(vm.ValuationPhotoColl);

                // A reference with no claim leaves no claim loaded instead of throwing.
                vm.LoadRefNo("NONE");
                Assert.Null(vm.ClaimDetails);
            }
        }

        [Fact]
        public void SaveSurveyInEditModeReplacesChildRowsUnderItsReference()
        {
            using (new TestDatabase())
            {
                InsertSurvey("R1");
                InsertSurvey("R2");
                // Ref_No and Edit mode are set before loading so that the save works on R1's
                // existing rows.
                var vm = new SurveyDetailsViewModel { Ref_No = "R1", Mode = "Edit" };
                vm.LoadRefNo("R1");
                vm.ClaimDetails.Party = "Changed";
                vm.ValuationDetailsColl.Clear();
                // A line typed on the grid has no reference; one taken from a past valuation
                // still has its own survey's.
                vm.ValuationDetailsColl.Add(new Valuation_Details { Details = "Typed" });
                vm.ValuationDetailsColl.Add(new Valuation_Details { ref_no = "R2", Details = "Past" });
                vm.ValuationLaboursColl.Clear();

                vm.SaveSurvey();

                var conn = DBHelper.Instance.DBFactory;
                Assert.Equal("Changed", conn.GetList<Claim_Details>(new { ref_no = "R1" }).Single().Party);
                // Both lines end up under R1. The typed line takes R1 as its reference, and the
                // line copied from R2 is stored under R1 as well, while R2's own detail row stays
                // (checked below).
                Assert.Equal(new[] { "Past", "Typed" }, conn.GetList<Valuation_Details>(new { ref_no = "R1" }).Select(s => s.Details).OrderBy(s => s));
                // The cleared labour grid leaves no labour rows, so the save removes the old child
                // rows rather than only adding the grid's.
                Assert.Equal(0, Rows("Valuation_Labours", "R1"));
                // Particulars and photos were not changed on screen and still count one each.
                Assert.Equal(1, Rows("Valuation_Particulars", "R1"));
                Assert.Equal(1, Rows("Valuation_Photo", "R1"));
                Assert.Equal(1, Rows("Valuation_Details", "R2"));
            }
        }

        [Fact]
        public void DeleteSurveyLeavesNoRowsOfItsReference()
        {
            using (new TestDatabase())
            {
                InsertSurvey("R1");
                InsertSurvey("R2");
                var vm = new SurveyDetailsViewModel { Ref_No = "R1" };

                // Only Ref_No is set and nothing is loaded first, so the delete works from the
                // reference alone.
                vm.DeleteSurvey();

                // All five tables that InsertSurvey seeds are checked: each loses R1's row and
                // keeps R2's.
                foreach (string table in new[] { "Claim_Details", "Valuation_Particulars", "Valuation_Details", "Valuation_Labours", "Valuation_Photo" })
                {
                    Assert.Equal(0, Rows(table, "R1"));
                    Assert.Equal(1, Rows(table, "R2"));
                }
            }
        }

        [Fact]
        public void RefreshValuationParticularKeepsTextOfMatchingSubheadOrHead()
        {
            using (new TestDatabase())
            {
                var vm = new SurveyDetailsViewModel { Ref_No = "R1" };
                // Claim type 1 comes from the shipped script's Master_ClaimType, and its
                // particulars give the six subheads expected below.
                vm.SelectedClaimType = DBHelper.Instance.DBFactory.GetList<Master_ClaimType>("where ID = 1").Single();
                vm.ValuationParticularsColl = new ObservableCollection<Valuation_Particulars>
                {
                    new Valuation_Particulars { Head = "Vehicle", Is_Heading = true },
                    new Valuation_Particulars { Head = "Vehicle", Subhead = "Registration No", Particular = "MH12" },
                    new Valuation_Particulars { Head = "Accident", Subhead = "Where", Particular = "Pune" }
                };

                vm.refreshValuationParticular();

                var rows = vm.ValuationParticularsColl.ToList();
                Assert.Equal(new[] { null, "Registration No", "Chassis No", "Engine No", "Driving Licence No", "Date and Place" }, rows.Select(s => s.Subhead));
                // The same subhead wins over the heading row that shares its head.
                Assert.Equal("MH12", rows[1].Particular);
                // Date and Place matches no old subhead, so Pune is carried across by the Accident
                // head instead.
                Assert.Equal("Pune", rows[5].Particular);
                // A new subhead that matches nothing starts with no text.
                Assert.Null(rows[4].Particular);
                // Every refreshed row takes the view model's Ref_No, including rows that had none.
                Assert.All(rows, s => Assert.Equal("R1", s.ref_no));
            }
        }

        [Fact]
        public void ClearScreenKeepsClaimType()
        {
            // Edit mode, claim type 2 and one grid row are set so that each can be seen reset or
            // kept.
            var vm = new SurveyDetailsViewModel { Mode = "Edit" };
            vm.ClaimDetails.ClaimType = 2;
            vm.ValuationDetailsColl.Add(new Valuation_Details());

            vm.clearScreen();

            Assert.Equal(2, vm.ClaimDetails.ClaimType);
            Assert.Equal("New", vm.Mode);
            Assert.Empty(vm.ValuationDetailsColl);
        }

        [Fact]
        public void DeletePhotoRemovesOnlyThatPhotoRow()
        {
            using (new TestDatabase())
            {
                InsertSurvey("R1");
                DBHelper.Instance.DBFactory.Insert(new Valuation_Photo { ref_no = "R1", Name = "rear", Path = "/photos/R1/rear.jpg" });
                var vm = new SurveyDetailsViewModel();
                vm.LoadRefNo("R1");

                // The photo is chosen by reference and path together, so the rear photo under the
                // same reference survives.
                vm.DeletePhoto("R1", "/photos/R1/front.jpg");

                Assert.Equal(new[] { "rear" }, DBHelper.Instance.DBFactory.GetList<Valuation_Photo>(new { ref_no = "R1" }).Select(s => s.Name));
            }
        }

        [Fact]
        public void InsurersAddAndEdit()
        {
            using (new TestDatabase())
            {
                var vm = new InsurersViewModel { Master_Insurers_NewInstance = new Master_Insurers { Name = "Acme", EmailID = "claims@acme.in" } };
                vm.Add();
                // After Add, the list holds the one stored insurer with the e-mail that was
                // entered.
                Assert.Equal("claims@acme.in", vm.Master_InsurersColl.Single().EmailID);

                vm.SelectedMaster_Insurers = vm.Master_InsurersColl.Single();
                vm.Master_Insurers_NewInstance = new Master_Insurers { Name = "Acme General", Address = "Pune", EmailID = "desk@acme.in" };
                // Edit writes the new instance's fields onto the selected insurer, so the table
                // still has a single row with all three values replaced.
                vm.Edit();

                var stored = DBHelper.Instance.DBFactory.GetList<Master_Insurers>().Single();
                Assert.Equal(new[] { "Acme General", "Pune", "desk@acme.in" }, new[] { stored.Name, stored.Address, stored.EmailID });
            }
        }

        [Fact]
        public void InsurerNameIsRequired()
        {
            // The IDataErrorInfo indexer returns the error text for a property: a missing Name
            // gives some text, and a set Name gives an empty string.
            Assert.NotEmpty(((IDataErrorInfo)new Master_Insurers())["Name"]);
            Assert.Empty(((IDataErrorInfo)new Master_Insurers { Name = "Acme" })["Name"]);
        }
    }
}
