using Dapper;
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace Claim_Management.Library
{
    public class DBHelper
    {
        private static DBHelper instance;
        public SQLiteConnection conn;
        public SQLiteConnection connArchive;

        private DBHelper()
        {
            // The dialect is a global SimpleCRUD setting, so it is set once when the singleton is
            // first created.
            SimpleCRUD.SetDialect(SimpleCRUD.Dialect.SQLite);
        }

        /// <summary>
        /// INSTANCE FOR DBHELPER.
        /// </summary>
        public static DBHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DBHelper();
                }
                return instance;
            }
        }

        /// <summary>
        /// CONNECTION STRING.
        /// </summary>
        public string ConnectionString
        {
            // With an empty password the string is just the data source and has no pooling
            // settings. Example: path x.db and password p give "Data
            // Source=x.db;Password=p;Pooling=True;Max Pool Size=100;".
            get { return "Data Source=" + Instance.SqliteDBPath + (Instance.SqlitePassword == "" ? ";" : ";Password=" + Instance.SqlitePassword + ";Pooling=True;Max Pool Size=100;"); }
        }

        /// <summary>
        /// CONNECTION STRING FOR ARCHIVE.
        /// </summary>
        public string ConnectionStringArchive
        {
            get { return "Data Source=" + Instance.SqliteDBArchivePath + (Instance.SqlitePasswordArchive == "" ? ";" : ";Password=" + Instance.SqlitePasswordArchive + ";Pooling=True;Max Pool Size=100;"); }
        }

        /// <summary>
        /// SETTING THE PATH FOR DATABASE.
        /// </summary>
        public string SqliteDBPath { get; set; }

        /// <summary>
        /// SETTING THE ARCHIVE PATH FOR DATABASE.
        /// </summary>
        public string SqliteDBArchivePath { get; set; }

        /// <summary>
        /// SETTING THE DATABASE PASSWORD.
        /// </summary>
        public string SqlitePassword { get; set; }

        /// <summary>
        /// SETTING THE ARCHIVE DATABASE PASSWORD.
        /// </summary>
        public string SqlitePasswordArchive { get; set; }

        /// <summary>
        /// DATABASE CONNECTION USING SQLITE.
        /// </summary>
        public SQLiteConnection DBFactory
        {
            get
            {
                // Reopens whenever the connection is closed, so callers that close it get a new
                // connection on their next access.
                if (conn == null || conn.State == ConnectionState.Closed)
                {
                    conn = new SQLiteConnection(ConnectionString);
                    conn.OpenAndReturn();
                }
                return conn;
            }
        }

        /// <summary>
        /// ARCHIVED DATABASE CONNECTION USING SQLITE.
        /// </summary>
        public SQLiteConnection DBFactoryArchive
        {
            get
            {
                if (connArchive == null || connArchive.State == ConnectionState.Closed)
                {
                    connArchive = new SQLiteConnection(ConnectionStringArchive);
                    connArchive.OpenAndReturn();
                }
                return connArchive;
            }
        }
        
        /// <summary>
        /// CREATES A MISSING DATABASE FILE FROM THE SHIPPED SCRIPT Data\ClaimManagement.sql.
        /// </summary>
        public void CreateDatabase(string dbPath)
        {
            if (File.Exists(dbPath))
                return;
            string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "ClaimManagement.sql"));
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + dbPath + ";"))
            {
                connection.Open();
                connection.Execute(script);
            }
        }

        /// <summary>
        ///VACUUM
        ///vaccum removes the free space and re-allocates whole db.keeps the .db file size minimum possible.
        /// </summary>
        public bool VACUUMdb()
        {
            try
            {
                // VACUUM uses its own connection because SQLite refuses to vacuum inside a
                // transaction, which the shared connection may hold.
                using (SQLiteConnection connection = new SQLiteConnection(ConnectionString))
                {
                    connection.Open();

                    using (SQLiteCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "VACUUM";
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            // This method only ever returns true. A failure surfaces as the rethrown exception.
            return true;
        }

        /// <summary>
        ///VACUUM
        ///vaccum removes the free space and re-allocates whole db.keeps the .db file size minimum possible.
        /// </summary>
        public bool VACUUMArchivedb()
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(ConnectionStringArchive))
                {
                    connection.Open();

                    using (SQLiteCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "VACUUM";
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return true;
        }


        /// <summary>
        /// CLOSE THE SQLITE CONNECTIONS.
        /// </summary>
        public void Close()
        {
            // Checked first so the DBFactory getter does not open a new connection just to close
            // it. The archive is closed only when the main connection was open.
            if (conn != null && conn.State != ConnectionState.Closed)
            {
                try
                {
                    Instance.DBFactory.Close();
                    DBFactoryArchive.Close();
                }
                catch (Exception)
                {

                }
            }
            // Only the main connection is cleared. The archive field keeps its closed connection,
            // and the getter replaces it on next use.
            Instance.conn = null;
        }
    }
}
