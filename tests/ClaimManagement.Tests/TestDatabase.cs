using System;
using System.IO;
using Claim_Management.Library;
using Xunit;

// The tests share DBHelper.Instance, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ClaimManagement.Tests
{
    /// <summary>
    /// Points DBHelper.Instance at a main and an archive database made from the shipped script in
    /// a new temporary folder, and removes them on Dispose.
    /// </summary>
    public sealed class TestDatabase : IDisposable
    {
        public TestDatabase()
        {
            Folder = Path.Combine(Path.GetTempPath(), "cm-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Use(Path.Combine(Folder, "ClaimManagement.db"), Path.Combine(Folder, "ClaimManagementArchive.db"));
            DBHelper.Instance.CreateDatabase(DBHelper.Instance.SqliteDBPath);
            DBHelper.Instance.CreateDatabase(DBHelper.Instance.SqliteDBArchivePath);
        }

        public string Folder { get; private set; }

        public static void Use(string main, string archive)
        {
            DBHelper.Instance.Close();
            if (DBHelper.Instance.connArchive != null)
                DBHelper.Instance.connArchive.Close();
            DBHelper.Instance.connArchive = null;
            DBHelper.Instance.SqliteDBPath = main;
            DBHelper.Instance.SqliteDBArchivePath = archive;
            DBHelper.Instance.SqlitePassword = "";
            DBHelper.Instance.SqlitePasswordArchive = "";
        }

        public void Dispose()
        {
            Use(null, null);
            Directory.Delete(Folder, true);
        }
    }
}
