using System;
using System.Windows;
using Claim_Management.Library;

namespace Claim_Management
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Points the database helper at the two files in the Data folder, with no password (the
        /// provider has no encryption), and creates the main file when it is missing, before the
        /// main window opens.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            DBHelper.Instance.SqliteDBPath = AppDomain.CurrentDomain.BaseDirectory + "Data\\ClaimManagement.db";
            DBHelper.Instance.SqliteDBArchivePath = AppDomain.CurrentDomain.BaseDirectory + "Data\\ClaimManagementArchive.db";
            DBHelper.Instance.SqlitePassword = "";
            DBHelper.Instance.SqlitePasswordArchive = "";
            DBHelper.Instance.CreateDatabase(DBHelper.Instance.SqliteDBPath);
            base.OnStartup(e);
        }
    }
}
