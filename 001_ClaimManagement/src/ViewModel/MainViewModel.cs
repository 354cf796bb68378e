using System.Data;
using System.Linq;
using Claim_Management.Library;
using ClaimManagementLib.Model;
using Dapper;
using GalaSoft.MvvmLight;

namespace Claim_Management.ViewModel
{
    /// <summary>
    /// The main window's view model: the settings row, the claim count, registration and the
    /// tasks that run after login.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        private Master_Settings _masterSettings;

        public Master_Settings MasterSettings
        {
            get { return _masterSettings; }
            set
            {
                if (_masterSettings != value)
                {
                    _masterSettings = value;
                    RaisePropertyChanged("MasterSettings");
                }
            }
        }

        /// <summary>
        /// The number of claims in the database.
        /// </summary>
        public int TotalClaims
        {
            get { return DBHelper.Instance.DBFactory.ExecuteScalar<int>("select count(*) from Claim_Details"); }
        }

        /// <summary>
        /// Reads the settings row.
        /// </summary>
        public void LoadContent()
        {
            MasterSettings = DBHelper.Instance.DBFactory.GetList<Master_Settings>().FirstOrDefault();
        }

        /// <summary>
        /// True only when the stored licence holds a code that the register-code check accepts.
        /// </summary>
        public bool isRegistered()
        {
            if (MasterSettings == null)
                LoadContent();
            return MasterSettings != null && !string.IsNullOrEmpty(MasterSettings.LicenceNo) && Registration.RegisterCode.IsValid(MasterSettings.LicenceNo);
        }

        /// <summary>
        /// Stores the code as the licence only when the register-code check accepts it.
        /// </summary>
        public void RegisterApp(string code)
        {
            if (!Registration.RegisterCode.IsValid(code))
                return;
            if (MasterSettings == null)
                LoadContent();
            MasterSettings.LicenceNo = code;
            // As an IDbConnection, so Update is SimpleCRUD's and not SQLiteConnection's event.
            IDbConnection conn = DBHelper.Instance.DBFactory;
            conn.Update(MasterSettings);
        }

        /// <summary>
        /// Starts the update check in the background; a trial copy skips it.
        /// </summary>
        public void LoginBackgroundTasks()
        {
            Utility.Instance.IsTrialVersion = !isRegistered();
            Utility.Instance.LoginBackgroundTasks();
        }

        /// <summary>
        /// Creates the archive database from the shipped script when it is missing.
        /// </summary>
        public void ArchiveVerify()
        {
            DBHelper.Instance.CreateDatabase(DBHelper.Instance.SqliteDBArchivePath);
        }
    }
}
