/*
 * Holds the results of a free-text claim search and the claim picked from them. Search replaces
 * the whole result collection on each call, so the bound list refreshes through the property
 * change.
 */
using System.Collections.ObjectModel;
using Claim_Management.Library;
using ClaimManagementLib.Model;
using Dapper;
using GalaSoft.MvvmLight;

namespace Claim_Management.ViewModel
{
    /// <summary>
    /// The Search Survey dialog's view model.
    /// </summary>
    public class SearchViewModel : ViewModelBase
    {
        private ObservableCollection<Claim_Details> _claim_DetailsColl;
        private Claim_Details _selected_claimDetails;

        public ObservableCollection<Claim_Details> Claim_DetailsColl
        {
            get { return _claim_DetailsColl; }
            set
            {
                if (_claim_DetailsColl != value)
                {
                    _claim_DetailsColl = value;
                    RaisePropertyChanged("Claim_DetailsColl");
                }
            }
        }

        public Claim_Details selected_claimDetails
        {
            get { return _selected_claimDetails; }
            set
            {
                if (_selected_claimDetails != value)
                {
                    _selected_claimDetails = value;
                    RaisePropertyChanged("selected_claimDetails");
                }
            }
        }

        /// <summary>
        /// Lists the claims whose reference, party or policy number contains the text, newest
        /// first.
        /// </summary>
        public void Search(string text)
        {
            // One pattern is matched against three columns, so "45" finds a claim whose reference,
            // party or policy number contains 45. Empty or null text gives "%%" and lists all
            // claims. Matching ignores ASCII letter case.
            Claim_DetailsColl = new ObservableCollection<Claim_Details>(DBHelper.Instance.DBFactory.Query<Claim_Details>(
                "select * from Claim_Details where ref_no like @text or Party like @text or PolicyNo like @text order by Claim_Date desc",
                new { text = "%" + text + "%" }));
        }
    }
}
