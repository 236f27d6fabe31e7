using pelsaZo.Framework.Data.Sqlite;
using System;
using System.IO;

namespace pelsaZo.Tests
{
    /// <summary>
    /// Builds a local database as a new one is built: the MOBILEDB_INFO table of
    /// MobileDatabaseSQLite.Create, then the statements of the shipped schema script
    /// (006_pelsaZo/src/Data/Schema/pelsaZo.sql), split on "\nGO" as SqliteDbCreation splits them.
    /// </summary>
    internal static class LocalDatabase
    {
        public static void Create(IConnectionManager manager)
        {
            manager.ExecuteNonQuery("CREATE TABLE [MOBILEDB_INFO] ([DatabaseCreated] int NULL, [LastUpdate] nvarchar(50) NULL, [NextScript] int NULL, [NextTable] nvarchar(100) NULL, [PercentComplete] int NULL, [DeviceID] int NULL)");
            var script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pelsaZo.sql"));
            foreach (var statement in script.Split(new[] { "\nGO" }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!string.IsNullOrWhiteSpace(statement))
                {
                    manager.ExecuteNonQuery(statement.Trim());
                }
            }
        }
    }
}
