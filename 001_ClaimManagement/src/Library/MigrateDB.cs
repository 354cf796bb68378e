using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using ClaimManagementLib.Model;
using Dapper;

namespace Claim_Management.Library
{
    public class MigrateDB
    {
        private static MigrateDB instance;

        private MigrateDB() { }

        /// <summary>
        /// INSTANCE FOR MIGRATEDB.
        /// </summary>
        public static MigrateDB Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MigrateDB();
                }
                return instance;
            }
        }

        /// <summary>
        /// A new list is built on each read; steps run in the order they are added here, so keep
        /// them ascending.
        /// </summary>
        public List<Version> VersionHistory
        {
            get
            {
                List<Version> verDetails = new List<Version>();
                verDetails.Add(new Version("2.0.0.0"));
                return verDetails;
            }
        }

        /// <summary>
        /// Migrate Database Code
        /// </summary>
        public void MigrateDb()
        {
            Version appVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
            // Reads SystemVersion from the first Master_Settings row of the main database.
            string dbVersion = DBHelper.Instance.DBFactory.GetList<Master_Settings>().FirstOrDefault().SystemVersion;
            if (dbVersion == "1")
            {
                // Version needs at least major and minor parts, so a bare "1" is widened before
                // parsing.
                dbVersion = "1.0.0.0";
            }
            Version installedVersion = new Version(dbVersion);
            if (installedVersion < appVersion)
            {
                DBMigrate(appVersion, installedVersion);
            }
        }

        /// <summary>
        /// Migratedb one step at a time.
        /// </summary>
        private void DBMigrate(Version appVersion, Version installedVersion)
        {
            // Every step at or below the application version is run. Each step must therefore be
            // safe to run again.
            foreach (Version version in VersionHistory)
            {
                if (version <= appVersion)
                {
                    switch (version.ToString())
                    {
                        case "2.0.0.0":
                            updateToVer2000(version.ToString(), installedVersion.ToString());
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        private void updateToVer2000(string ver, string installedVer)
        {
            IEnumerable<dynamic> result = DBHelper.Instance.DBFactory.Query("PRAGMA table_info(Valuation_Details)");
            if (result != null)
            {
                // If Recommented3_Amount already exists, nothing runs: no backup, no alter and no
                // version update.
                if (result.Where(s => s.name == "Recommented3_Amount").Count() == 0)
                {
                    takeBackupOfDataFile(installedVer.Replace(".", "-"));
                    // The backup closed both connections, so this getter opens a fresh one; the
                    // transactions must start after the backup.
                    SQLiteConnection conn = DBHelper.Instance.DBFactory;

                    using (SQLiteTransaction dbtransactionArchive = DBHelper.Instance.DBFactoryArchive.BeginTransaction())
                    {
                        using (SQLiteTransaction dbtransaction = conn.BeginTransaction())
                        {
                            try
                            {

                                // Each DBFactory and DBFactoryArchive read returns the same open
                                // connection the transactions were begun on.
                                DBHelper.Instance.DBFactory.Execute("alter TABLE Valuation_Details ADD Recommented3_Amount NUMERIC");
                                DBHelper.Instance.DBFactoryArchive.Execute("alter TABLE Valuation_Details ADD Recommented3_Amount NUMERIC");
                                // Only the main database records the new version.
                                DBHelper.Instance.DBFactory.Execute("update Master_Settings set SystemVersion=@ver", new { ver });

                                dbtransaction.Commit();
                                dbtransactionArchive.Commit();
                            }
                            catch (Exception)
                            {
                                // The exception is not rethrown, so the stored version stays old
                                // and this step is tried again on the next start.
                                dbtransaction.Rollback();
                                dbtransactionArchive.Rollback();
                            }

                        }
                    }

                }
            }

        }

        
        /// <summary>
        /// Take backup of DB file before migration
        /// </summary>
        private void takeBackupOfDataFile(string installedVer)
        {
            // Closing first releases the open handles on both files before they are copied.
            DBHelper.Instance.DBFactory.Close();
            DBHelper.Instance.DBFactoryArchive.Close();
            // Paths are fixed under BaseDirectory\Data and do not use DBHelper.SqliteDBPath.
            string srcDbFile = AppDomain.CurrentDomain.BaseDirectory + @"Data\ClaimManagement.db";
            string srcDbFilearchive = AppDomain.CurrentDomain.BaseDirectory + @"Data\ClaimManagementArchive.db";

            string destnDbFile = AppDomain.CurrentDomain.BaseDirectory + @"Data\" + "ClaimManagement" + installedVer + ".db";
            string destnDbFilearchive = AppDomain.CurrentDomain.BaseDirectory + @"Data\" + "ClaimManagementArchive" + installedVer + ".db";

            // Overwrite is true, so an earlier backup with the same version suffix is replaced.
            System.IO.File.Copy(srcDbFile, destnDbFile, true);
            System.IO.File.Copy(srcDbFilearchive, destnDbFilearchive, true);
        }

        

    }
}
