/*
 * Tests the row and query layer against a real SQLite file in the temp folder. The constructor
 * creates a new GUID-named file, builds PR_ADDRESS and PR_MAIN in it, then installs a DataContext
 * over that database as DataContext.Current, which every query and the Address helper go through.
 * xUnit builds one instance per test, so each test gets its own file and tables. Dispose undoes
 * the set-up in reverse: it clears Current, drops the database, then disposes the connection
 * manager.
 */
using pelsaZo.Data.Repositories;
using pelsaZo.Database;
using pelsaZo.Framework.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Xunit;

namespace pelsaZo.Tests
{
    /// <summary>
    /// TableRow and DataContext over a temporary SQLite file, through 004's connection manager and
    /// database as the program registers them. DataContext.Current is static, so these stay in one class.
    /// </summary>
    public class RepositoryTests : IDisposable
    {
        /// <summary>
        /// The GUID in the name keeps each test instance's file apart, so rows inserted by one test
        /// never show up in another.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), "pz-repo-" + Guid.NewGuid().ToString("N") + ".db");
        private readonly ConnectionManagerSQLite manager;
        private readonly SQLiteDatabase database;

        public RepositoryTests()
        {
            manager = new ConnectionManagerSQLite(new ConnectionManagerConfiguration(file, ""));
            database = new SQLiteDatabase(manager);
            // CITY carries a default so the insert test can show that a column left null takes it;
            // the autoincrement key is the identity column that EmptyRow reports and Insert hands
            // back.
            database.CreateCommand("CREATE TABLE PR_ADDRESS (SQL_PR_ADDRESS_ID INTEGER PRIMARY KEY AUTOINCREMENT, PRID NUMERIC, REFREC NUMERIC, ADDR1 NVARCHAR(50), CITY NVARCHAR(50) DEFAULT 'Springfield')").AsNonQuery();
            // PR_MAIN has a plain primary key and no identity, which lets the update test show
            // that an update without criteria goes by that key.
            database.CreateCommand("CREATE TABLE PR_MAIN (PRID NUMERIC PRIMARY KEY, LOCATION NVARCHAR(50))").AsNonQuery();
            // Installed only after both tables exist, because every query below goes through
            // Current.
            DataContext.Current = new DataContext(database);
        }

        public void Dispose()
        {
            // Cleared first so the static context does not keep pointing at a database that is
            // dropped next.
            DataContext.Current = null;
            database.Drop();
            manager.Dispose();
        }

        /// <summary>
        /// Matches on both PRID and REFREC and returns the first row, or null when none match; the
        /// delete test depends on that null.
        /// </summary>
        private static TableRow Address(decimal prid, decimal refrec)
        {
            return DataContext.Current.Query("PR_ADDRESS").SelectAllColumns()
                .Where(new Dictionary<string, object> { { "PRID", prid }, { "REFREC", refrec } }).AsRows().FirstOrDefault();
        }

        [Fact]
        public void RowTracksEditsAgainstItsOriginalValues()
        {
            database.CreateCommand("INSERT INTO PR_ADDRESS (PRID, REFREC, ADDR1) VALUES (5, 1, '1 Main St')").AsNonQuery();
            var row = Address(5, 1);
            var changed = new List<string>();
            row.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            // A row read back from a query starts Original, with its loaded values as its
            // originals.
            Assert.Equal(TableRowState.Original, row.RowState);

            row["ADDR1"] = "2 Oak Ave";
            Assert.Equal(TableRowState.Updated, row.RowState);
            Assert.Equal("1 Main St", row.GetOriginalValue("ADDR1"));
            Assert.Contains("ADDR1", changed);

            changed.Clear();
            // RejectChanges puts the original value back, returns the state to Original and raises
            // PropertyChanged for the field again.
            row.RejectChanges();
            Assert.Equal("1 Main St", row["ADDR1"]);
            Assert.Equal(TableRowState.Original, row.RowState);
            Assert.Contains("ADDR1", changed);

            changed.Clear();
            // With IsStopRaiseChange set, an edit still marks the row Updated but raises no event;
            // AcceptChanges then makes the current values the new originals.
            row.IsStopRaiseChange = true;
            row["ADDR1"] = "3 Elm Rd";
            Assert.Empty(changed);
            Assert.Equal(TableRowState.Updated, row.RowState);
            row.AcceptChanges();
            Assert.Equal("3 Elm Rd", row.GetOriginalValue("ADDR1"));
            Assert.Equal(TableRowState.Original, row.RowState);

            // The copy is separate: editing it leaves the source row unchanged, and it carries the
            // originals accepted at 406.
            var copy = row.Copy();
            copy["ADDR1"] = "4 Pine Ct";
            Assert.Equal("3 Elm Rd", row["ADDR1"]);
            Assert.Equal("3 Elm Rd", copy.GetOriginalValue("ADDR1"));
        }

        [Fact]
        public void LambdaSubscribedToARow_StillHearsItsEditsAfterACollection()
        {
            database.CreateCommand("INSERT INTO PR_ADDRESS (PRID, REFREC, ADDR1) VALUES (6, 1, '1 Main St')").AsNonQuery();
            var row = Address(6, 1);
            var changed = new List<string>();
            // The lambda is subscribed inside a non-inlined method, so no variable in this frame
            // refers to it. If the row held its handlers weakly, the forced collection would drop
            // it; the assertion shows the row keeps it.
            Subscribe(row, changed);
            GC.Collect();
            GC.WaitForPendingFinalizers();

            row["ADDR1"] = "2 Oak Ave";
            Assert.Contains("ADDR1", changed);
        }

        /// <summary>
        /// Subscribes as a screen does on its data context change: a lambda over the method's
        /// arguments, left behind when the method returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Subscribe(TableRow row, List<string> changed)
        {
            row.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
        }

        [Fact]
        public void InsertsSelectsUpdatesAndDeletesRows()
        {
            // An empty row starts New and already knows its identity column and column types; the
            // NUMERIC column PRID reads as decimal?.
            var row = DataContext.Current.Query("PR_ADDRESS").SelectAllColumns().EmptyRow();
            Assert.Equal(TableRowState.New, row.RowState);
            Assert.Equal("SQL_PR_ADDRESS_ID", row.IdentityColumn);
            Assert.Equal(typeof(decimal?), row.Type("PRID"));
            row["PRID"] = 7m;
            row["REFREC"] = 2m;
            row["ADDR1"] = "9 River Rd";
            // A working field, added or set through the indexer, is bound like a column but never written.
            row.Add("ISSAVED", "True");
            row["OLDVALUEMENTAL"] = "Alert";

            // Given the identity column's name, the insert returns the new key and also writes it
            // back into the row.
            var id = DataContext.Current.Query("PR_ADDRESS").Insert(row).AsNonQuery("SQL_PR_ADDRESS_ID");
            Assert.True(id > 0);
            Assert.Equal((long)id, Convert.ToInt64(row["SQL_PR_ADDRESS_ID"]));

            var stored = DataContext.Current.Query("PR_ADDRESS").SelectAllColumns().Where(new { SQL_PR_ADDRESS_ID = id }).AsRows().Single();
            Assert.Equal("9 River Rd", stored["ADDR1"]);
            // Columns left null take their database default.
            Assert.Equal("Springfield", stored["CITY"]);
            // The working field ISSAVED is never written, so the stored row has no such column.
            Assert.False(stored.HasColumn("ISSAVED"));
            Assert.Equal(7m, stored.Value<decimal>("PRID"));

            stored["CITY"] = "Shelbyville";
            // An update with explicit criteria returns the number of rows changed, here 1.
            Assert.Equal(1, DataContext.Current.Query("PR_ADDRESS").Update(stored)
                .Where(new Dictionary<string, object> { { "SQL_PR_ADDRESS_ID", stored["SQL_PR_ADDRESS_ID"] } }).AsNonQuery());
            // Selecting one column yields a table with that column only.
            var city = DataContext.Current.Query("PR_ADDRESS").Select("CITY").Where(col => col.Column("PRID").IsEqualTo(7m)).AsTable();
            Assert.Equal("Shelbyville", city.Rows[0]["CITY"]);
            Assert.Single(city.Columns.Cast<System.Data.DataColumn>());
            // A column the table lacks fails instead of reading back as its own name.
            Assert.ThrowsAny<Exception>(() => DataContext.Current.Query("PR_ADDRESS").Select("ADDR2").AsTable());
            Assert.ThrowsAny<Exception>(() => DataContext.Current.Query("PR_ADDRESS").SelectAllColumns().Where(new { ADDR2 = "ADDR2" }).AsTable());

            // Without criteria an update goes by the primary key.
            DataContext.Current.Query("PR_MAIN").Insert(new TableRow("PR_MAIN") { ["PRID"] = 7m, ["LOCATION"] = "Base" }).AsNonQuery();
            DataContext.Current.Query("PR_MAIN").Insert(new TableRow("PR_MAIN") { ["PRID"] = 8m, ["LOCATION"] = "Base" }).AsNonQuery();
            var chart = DataContext.Current.Query("PR_MAIN").SelectAllColumns().Where(new { PRID = 7m }).AsRows().Single();
            chart["LOCATION"] = "Scene";
            // No criteria are given, so only PRID 7 changes; PRID 8 stays Base, and the expected
            // order is the order of insertion.
            Assert.Equal(1, DataContext.Current.Query("PR_MAIN").Update(chart).AsNonQuery());
            Assert.Equal(new[] { "Scene", "Base" }, DataContext.Current.Query("PR_MAIN").Select("LOCATION").AsRows().Select(r => (string)r["LOCATION"]));

            // A row is deleted by its identity; a null criterion matches NULL.
            Assert.Equal(1, DataContext.Current.Query("PR_ADDRESS").Delete(stored).AsNonQuery());
            // Null here confirms the row deleted by its identity is gone.
            Assert.Null(Address(7, 2));
            database.CreateCommand("INSERT INTO PR_ADDRESS (PRID) VALUES (9)").AsNonQuery();
            // Only the PRID 9 row has a null ADDR1, because the row inserted earlier was deleted
            // at the line above, so exactly one row goes.
            Assert.Equal(1, DataContext.Current.Query("PR_ADDRESS").Delete().Where(new Dictionary<string, object> { { "ADDR1", null } }).AsNonQuery());
        }

        [Fact]
        public void OneLoadedRowDeletesByTheKeyItHoldsAndInsertsNewRows()
        {
            // As the race and obtained-from screens save a multiple selection.
            database.CreateCommand("INSERT INTO PR_ADDRESS (SQL_PR_ADDRESS_ID, PRID, REFREC) VALUES (1, 20, 1), (2, 20, 2)").AsNonQuery();
            var row = Address(20, 1);
            // The delete uses the identity value the row holds now (2), not the one it was loaded
            // with (1). So row 2 goes and row 1 stays. Two inserts of the same row, with REFREC
            // changed between them, then store two rows, leaving REFREC 1, 3 and 4.
            row["SQL_PR_ADDRESS_ID"] = 2L;
            Assert.Equal(1, DataContext.Current.Query("PR_ADDRESS").Delete(row).AsNonQuery());
            row["REFREC"] = 3m;
            DataContext.Current.Query("PR_ADDRESS").Insert(row).AsNonQuery();
            row["REFREC"] = 4m;
            DataContext.Current.Query("PR_ADDRESS").Insert(row).AsNonQuery();
            Assert.Equal(new[] { 1m, 3m, 4m }, DataContext.Current.Query("PR_ADDRESS").Select("REFREC").Where(new { PRID = 20m }).AsRows().Select(r => r.Value<decimal>("REFREC")).OrderBy(r => r));
            Assert.NotNull(Address(20, 1));

            // A free identity the caller gives (the EKG import's next ID) is kept.
            var given = DataContext.Current.Query("PR_ADDRESS").SelectAllColumns().EmptyRow();
            // A free identity value set by the caller is stored as given, as the read-back at 510
            // checks.
            given["SQL_PR_ADDRESS_ID"] = 50L;
            given["PRID"] = 21m;
            DataContext.Current.Query("PR_ADDRESS").Insert(given).AsNonQuery();
            Assert.Equal(50L, Convert.ToInt64(DataContext.Current.Query("PR_ADDRESS").Select("SQL_PR_ADDRESS_ID").Where(new { PRID = 21m }).AsTable().Rows[0][0]));
        }
    }
}
