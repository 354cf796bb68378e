using System;
using System.IO;
using Claim_Management.Library;

namespace MigrateRunner
{
    /// <summary>
    /// Runs MigrateDB as the program's start does, on the two databases in the Data folder beside
    /// it. MigrateDb reads the entry assembly's version, which a test host doesn't give, so it runs
    /// in this process of its own, versioned as the program (2.0.0.0).
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            DBHelper.Instance.SqliteDBPath = Path.Combine(data, "ClaimManagement.db");
            DBHelper.Instance.SqliteDBArchivePath = Path.Combine(data, "ClaimManagementArchive.db");
            DBHelper.Instance.SqlitePassword = "";
            DBHelper.Instance.SqlitePasswordArchive = "";
            MigrateDB.Instance.MigrateDb();
            DBHelper.Instance.Close();
        }
    }
}
