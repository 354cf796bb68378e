using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace ClaimManagementLib.Model
{
    /// <summary>
    /// Registers the SQLite provider for the context, and makes a connection string given to the
    /// context's Conn constructor open a SQLite connection. (The served System.Data.SQLite.EF6
    /// 1.0.115.5 calls SQLiteConnection.ParseConnectionString, which System.Data.SQLite 2.0.4 does
    /// not have, so a query stops at the provider manifest until a matching provider is served.)
    /// </summary>
    public class SQLiteConfiguration : DbConfiguration
    {
        public SQLiteConfiguration()
        {
            var services = (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices));
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite", services);
            SetProviderServices("System.Data.SQLite.EF6", services);
            SetDefaultConnectionFactory(new SQLiteConnectionFactory());
        }

        private class SQLiteConnectionFactory : IDbConnectionFactory
        {
            public DbConnection CreateConnection(string nameOrConnectionString)
            {
                return new SQLiteConnection(nameOrConnectionString);
            }
        }
    }
}
