/*
 * Runs the two search view models on a TestDatabase seeded with a few rows. Claim search is
 * expected to match part of the reference, the party or the policy number, regardless of case.
 * Assessment search is expected to filter valuation lines by both the chosen vehicle model and the
 * text, and to return nothing until a model is chosen.
 */
using System.Linq;
using Claim_Management.Library;
using Claim_Management.ViewModel;
using ClaimManagementLib.Model;
using Dapper;
using Xunit;

namespace ClaimManagement.Tests
{
    public class SearchTests
    {
        [Fact]
        public void SearchFindsClaimsByReferencePartyOrPolicyNumber()
        {
            using (new TestDatabase())
            {
                DBHelper.Instance.DBFactory.Insert(new Claim_Details { ref_no = "MH-101", Party = "Anil Kumar", PolicyNo = "POL-77" });
                DBHelper.Instance.DBFactory.Insert(new Claim_Details { ref_no = "MH-202", Party = "Sunita Rao", PolicyNo = "POL-88" });
                var vm = new SearchViewModel();
                // Each probe hits a different column: 101 is a fragment of the reference, anil is
                // the party in lower case, and pol-77 is the policy in lower case.
                foreach (string text in new[] { "101", "anil", "pol-77" })
                {
                    vm.Search(text);
                    Assert.Equal(new[] { "MH-101" }, vm.Claim_DetailsColl.Select(c => c.ref_no));
                }
                // Text found in no column leaves the collection empty.
                vm.Search("Kolkata");
                Assert.Empty(vm.Claim_DetailsColl);
            }
        }

        [Fact]
        public void SearchAssessmentKeepsToTheChosenModelAndTheText()
        {
            using (new TestDatabase())
            {
                var conn = DBHelper.Instance.DBFactory;
                // Insert returns the new row's key, which then links each claim to its model.
                long swift = conn.Insert(new Master_Modal { Name = "Swift" }).Value;
                long city = conn.Insert(new Master_Modal { Name = "City" }).Value;
                conn.Insert(new Claim_Details { ref_no = "S1", ModalID = swift });
                conn.Insert(new Claim_Details { ref_no = "C1", ModalID = city });
                conn.Insert(new Valuation_Details { ref_no = "S1", Details = "Front Bumper" });
                conn.Insert(new Valuation_Details { ref_no = "S1", Details = "Head Lamp" });
                conn.Insert(new Valuation_Details { ref_no = "C1", Details = "Front Bumper" });

                var vm = new SearchAssessmentViewModel();
                vm.LoadDetails();
                vm.Search("bumper");
                // With no model chosen the search returns nothing, even though two lines contain
                // the text.
                Assert.Empty(vm.Valuation_DetailsColl);
                vm.Modal = vm.Master_ModalColl.Single(m => m.Name == "Swift");
                vm.Search("bumper");
                // With Swift chosen, C1's bumper is excluded by its model and S1's Head Lamp by
                // the text, which leaves the single S1 bumper line.
                Assert.Equal(new[] { "S1" }, vm.Valuation_DetailsColl.Select(v => v.ref_no));
            }
        }
    }
}
