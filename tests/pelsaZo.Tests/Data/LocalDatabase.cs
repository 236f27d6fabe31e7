using meldaRel;
using pelsaZo.Data.Repositories;
using pelsaZo.Database;
using pelsaZo.Framework.Data;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.RESTService.ResponseObjects;
using pelsaZo.Sqlitedb.Creation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// DataContext.Current is static: the test classes that set it run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace pelsaZo.Tests.Data
{
    /// <summary>
    /// One local database made as the program makes it: MobileDatabaseSQLite.Create, then 008's
    /// ProcessSchema with the served script (006 src/Data/Schema/pelsaZo.sql); the gateways run
    /// over 004's SQLiteDatabase, as the registrars build them.
    /// </summary>
    public class LocalDatabase : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "pz-local-" + Guid.NewGuid().ToString("N") + ".db");
        private decimal nextPrid = 1000;

        public LocalDatabase()
        {
            var manager = Manager = new ConnectionManagerSQLite(new ConnectionManagerConfiguration(file, string.Empty));
            new MobileDatabaseSQLite(manager).Create(true);
            var script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "pelsaZo.sql"));
            SqliteDbCreation.ProcessSchema(manager, new List<SqlScriptRow> { new SqlScriptRow { Ddl = script } });
            Database = new SQLiteDatabase(manager);
            Context = new DataContext(Database);

            // ProcessSchema logs a failing statement and skips the rest: every object must be there.
            var made = Database.CreateCommand("SELECT name FROM sqlite_master").AsResult(r => r.GetString(0)).ToList();
            var named = Regex.Matches(script, @"^CREATE (?:TABLE|VIEW|TRIGGER) (\w+)", RegexOptions.Multiline).Cast<Match>().Select(m => m.Groups[1].Value);
            Assert.Empty(named.Except(made, StringComparer.OrdinalIgnoreCase));
        }

        public ConnectionManagerSQLite Manager { get; private set; }

        public IDatabase Database { get; private set; }

        public DataContext Context { get; private set; }

        /// <summary>
        /// A chart number no other test uses.
        /// </summary>
        public decimal NewPrid()
        {
            return ++nextPrid;
        }

        /// <summary>
        /// Seeds reference rows (code tables, users) as synchronization would fill them.
        /// </summary>
        public void Seed(string sql, params object[] values)
        {
            Manager.ExecuteNonQuery(sql, values.Select((v, i) => new DatabaseHelperParameter("@p" + i, v)).ToList());
        }

        public void Dispose()
        {
            DataContext.Current = null;
            Manager.Dispose();
            File.Delete(file);
        }
    }

    [CollectionDefinition("LocalDatabase")]
    public class LocalDatabaseCollection : ICollectionFixture<LocalDatabase>
    {
    }
}
