/*
 * Holds the insurer list for the Insurer dialog and writes one insurer at a time through
 * DBHelper's shared connection. Add, Edit and Delete each write first and then call Refresh, which
 * replaces the whole list with a new sorted collection. Edit needs both SelectedMaster_Insurers
 * and Master_Insurers_NewInstance set beforehand, as the survey page sets them before showing the
 * dialog.
 */
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Claim_Management.Library;
using ClaimManagementLib.Model;
using Dapper;
using GalaSoft.MvvmLight;

namespace Claim_Management.ViewModel
{
    /// <summary>
    /// The Insurer dialog's view model. Add inserts Master_Insurers_NewInstance; Edit writes its
    /// values onto SelectedMaster_Insurers.
    /// </summary>
    public class InsurersViewModel : ViewModelBase, ClaimVMBase
    {
        private ObservableCollection<Master_Insurers> _master_InsurersColl;
        private Master_Insurers _master_Insurers_NewInstance;
        private Master_Insurers _selectedMaster_Insurers;

        public ObservableCollection<Master_Insurers> Master_InsurersColl
        {
            get { return _master_InsurersColl; }
            set
            {
                // The change is raised only when a different instance is set. Refresh always
                // builds a new collection, so every reload notifies the bound list.
                if (_master_InsurersColl != value)
                {
                    _master_InsurersColl = value;
                    RaisePropertyChanged("Master_InsurersColl");
                }
            }
        }

        public Master_Insurers Master_Insurers_NewInstance
        {
            get { return _master_Insurers_NewInstance; }
            set
            {
                if (_master_Insurers_NewInstance != value)
                {
                    _master_Insurers_NewInstance = value;
                    RaisePropertyChanged("Master_Insurers_NewInstance");
                }
            }
        }

        public Master_Insurers SelectedMaster_Insurers
        {
            get { return _selectedMaster_Insurers; }
            set
            {
                if (_selectedMaster_Insurers != value)
                {
                    _selectedMaster_Insurers = value;
                    RaisePropertyChanged("SelectedMaster_Insurers");
                }
            }
        }

        /// <summary>
        /// Reloads the insurers by name.
        /// </summary>
        public void Refresh()
        {
            // Every insurer is read and then sorted in memory by name.
            Master_InsurersColl = new ObservableCollection<Master_Insurers>(DBHelper.Instance.DBFactory.GetList<Master_Insurers>().OrderBy(s => s.Name));
        }

        public void Add()
        {
            DBHelper.Instance.DBFactory.Insert(Master_Insurers_NewInstance);
            Refresh();
        }

        public void Edit()
        {
            // The form's values are copied onto the selected object instead of saving the form
            // object itself. The row written is then the selected insurer's, and the same object
            // already in the list shows the new values.
            SelectedMaster_Insurers.Name = Master_Insurers_NewInstance.Name;
            SelectedMaster_Insurers.Address = Master_Insurers_NewInstance.Address;
            SelectedMaster_Insurers.EmailID = Master_Insurers_NewInstance.EmailID;
            // As an IDbConnection, so Update is SimpleCRUD's and not SQLiteConnection's event.
            IDbConnection conn = DBHelper.Instance.DBFactory;
            conn.Update(SelectedMaster_Insurers);
            Refresh();
        }

        public void Delete()
        {
            DBHelper.Instance.DBFactory.Delete(SelectedMaster_Insurers);
            Refresh();
        }
    }
}
