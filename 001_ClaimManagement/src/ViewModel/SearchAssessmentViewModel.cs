/*
 * Backs a dialog that finds earlier valuation lines for one vehicle model, so that a line can be
 * reused in a survey. LoadDetails fills the model list. Search needs Modal chosen first; it joins
 * Valuation_Details to Claim_Details on ref_no and filters by the claim's ModalID and by text
 * inside the line's details. Results come newest LastUpdate first, and the chosen line is exposed
 * as selected_ValuationDetails.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Claim_Management.Library;
using ClaimManagementLib.Model;
using Dapper;
using GalaSoft.MvvmLight;

namespace Claim_Management.ViewModel
{
    /// <summary>
    /// The Search Valuation dialog's view model: past valuation lines of one vehicle model.
    /// </summary>
    public class SearchAssessmentViewModel : ViewModelBase
    {
        private ObservableCollection<Master_Modal> _master_ModalColl;
        private Master_Modal _modal;
        private ObservableCollection<Valuation_Details> _valuation_DetailsColl;
        private Valuation_Details _selected_ValuationDetails;

        public ObservableCollection<Master_Modal> Master_ModalColl
        {
            get { return _master_ModalColl; }
            set
            {
                if (_master_ModalColl != value)
                {
                    _master_ModalColl = value;
                    RaisePropertyChanged("Master_ModalColl");
                }
            }
        }

        public Master_Modal Modal
        {
            get { return _modal; }
            set
            {
                if (_modal != value)
                {
                    _modal = value;
                    RaisePropertyChanged("Modal");
                }
            }
        }

        public ObservableCollection<Valuation_Details> Valuation_DetailsColl
        {
            get { return _valuation_DetailsColl; }
            set
            {
                if (_valuation_DetailsColl != value)
                {
                    _valuation_DetailsColl = value;
                    RaisePropertyChanged("Valuation_DetailsColl");
                }
            }
        }

        public Valuation_Details selected_ValuationDetails
        {
            get { return _selected_ValuationDetails; }
            set
            {
                if (_selected_ValuationDetails != value)
                {
                    _selected_ValuationDetails = value;
                    RaisePropertyChanged("selected_ValuationDetails");
                }
            }
        }

        /// <summary>
        /// Loads the vehicle models by name.
        /// </summary>
        public void LoadDetails()
        {
            Master_ModalColl = new ObservableCollection<Master_Modal>(DBHelper.Instance.DBFactory.GetList<Master_Modal>().OrderBy(s => s.Name));
        }

        /// <summary>
        /// Lists the valuation lines of the chosen model's claims whose details contain the text;
        /// none while no model is chosen.
        /// </summary>
        public void Search(string text)
        {
            if (Modal == null)
            {
                // A new empty list replaces earlier results, so lines of a previously chosen model
                // do not stay listed.
                Valuation_DetailsColl = new ObservableCollection<Valuation_Details>();
                return;
            }
            // Parameters keep the typed text out of the SQL. For example, "door" becomes the
            // pattern "%door%" and matches "Front door panel". SQLite's LIKE ignores ASCII letter
            // case, so "DOOR" finds it too. An empty or null text gives "%%" and lists every line
            // of the model. A % or _ typed by the user acts as a wildcard.
            Valuation_DetailsColl = new ObservableCollection<Valuation_Details>(DBHelper.Instance.DBFactory.Query<Valuation_Details>(
                "select v.* from Valuation_Details v join Claim_Details c on c.ref_no = v.ref_no where c.ModalID = @ModalID and v.Details like @text order by v.LastUpdate desc",
                new { ModalID = Modal.ID, text = "%" + text + "%" }));
        }
    }
}
