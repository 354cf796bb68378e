/*
 * Checks DBHelper.Instance, which every test shares: how the connection string is built, a
 * reconnect after Close, VACUUM shrinking the file, and a version migration run in a separate
 * process. Tests set the database paths through TestDatabase.Use and call it again with nulls at
 * the end. The migration test works on real files in the output's Data folder and deletes every
 * .db there before and after it runs.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Claim_Management.Library;
using ClaimManagementLib.Model;
using Dapper;
using Xunit;

namespace ClaimManagement.Tests
{
    public class DatabaseTests
    {
        [Fact]
        public void ConnectionStringAddsPasswordAndPoolingOnlyWithAPassword()
        {
            TestDatabase.Use("x.db", "y.db");
            Assert.Equal("Data Source=x.db;", DBHelper.Instance.ConnectionString);
            DBHelper.Instance.SqlitePassword = "p";
            // A password adds both the Password key and the pooling keys; with none, only the data
            // source is written.
            Assert.Equal("Data Source=x.db;Password=p;Pooling=True;Max Pool Size=100;", DBHelper.Instance.ConnectionString);
            TestDatabase.Use(null, null);
        }

        [Fact]
        public void ConnectionReopensAfterCloseAndVacuumShrinksTheFile()
        {
            using (new TestDatabase())
            {
                var first = DBHelper.Instance.DBFactory;
                first.Execute("create table Filler (Text TEXT)");
                // About 400 KB of rows (200 × 2000 characters) are written and then deleted.
                // SQLite keeps the freed pages inside the file, which gives VACUUM something to
                // reclaim.
                first.Execute("insert into Filler values (@Text)", Enumerable.Range(0, 200).Select(i => new { Text = new string('x', 2000) }));
                first.Execute("delete from Filler");
                DBHelper.Instance.Close();
                // The object handed out before Close is left closed, while DBFactory hands out an
                // open connection again.
                Assert.Equal(ConnectionState.Closed, first.State);
                Assert.Equal(ConnectionState.Open, DBHelper.Instance.DBFactory.State);

                long before = new FileInfo(DBHelper.Instance.SqliteDBPath).Length;
                Assert.True(DBHelper.Instance.VACUUMdb());
                Assert.True(new FileInfo(DBHelper.Instance.SqliteDBPath).Length < before);
            }
        }

        [Fact]
        public void MigrateDbUpgradesBothFilesOnceWithABackup()
        {
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            // Files left by an earlier run would let the backup checks pass without this run
            // making any backups.
            foreach (string file in Directory.GetFiles(data, "*.db"))
                File.Delete(file);
            TestDatabase.Use(Path.Combine(data, "ClaimManagement.db"), Path.Combine(data, "ClaimManagementArchive.db"));
            try
            {
                DBHelper.Instance.CreateDatabase(DBHelper.Instance.SqliteDBPath);
                DBHelper.Instance.CreateDatabase(DBHelper.Instance.SqliteDBArchivePath);
                foreach (var conn in new[] { DBHelper.Instance.DBFactory, DBHelper.Instance.DBFactoryArchive })
                    conn.Execute("alter table Valuation_Details drop column Recommented3_Amount; update Master_Settings set SystemVersion = '1'");

                RunMigration();

                Assert.True(HasColumn(DBHelper.Instance.DBFactory) && HasColumn(DBHelper.Instance.DBFactoryArchive));
                Assert.Equal("2.0.0.0", DBHelper.Instance.DBFactory.GetList<Master_Settings>().Single().SystemVersion);
                // The backup names expected here add the old version with dashes in place of dots.
                string backup = Path.Combine(data, "ClaimManagement1-0-0-0.db"), archiveBackup = Path.Combine(data, "ClaimManagementArchive1-0-0-0.db");
                Assert.True(File.Exists(backup) && File.Exists(archiveBackup));

                File.Delete(backup);
                RunMigration();
                Assert.False(File.Exists(backup));
                Assert.Equal("2.0.0.0", DBHelper.Instance.DBFactory.GetList<Master_Settings>().Single().SystemVersion);
            }
            finally
            {
                TestDatabase.Use(null, null);
                foreach (string file in Directory.GetFiles(data, "*.db"))
                    File.Delete(file);
            }
        }

        private static void RunMigration()
        {
            // Both connections are closed so that this process holds no open connection while the
            // other process rewrites the files.
            DBHelper.Instance.Close();
            DBHelper.Instance.connArchive.Close();
            // Starting MigrateRunner.exe under mono without the shell gives an exit code to check,
            // and exit code 0 counts as success.
            var runner = Process.Start(new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MigrateRunner.exe")) { UseShellExecute = false });
            runner.WaitForExit();
            Assert.Equal(0, runner.ExitCode);
        }

        private static bool HasColumn(IDbConnection conn)
        {
            return conn.Query<string>("select name from pragma_table_info('Valuation_Details')").Contains("Recommented3_Amount");
        }
    }
}
