/*
 * Tests the SQLite data layer against a new database file for each test, in two ways. One uses the
 * fluent commands that SQLiteDatabase.CreateCommand returns. The other uses
 * ConnectionManagerSQLite's helper methods, which take DatabaseHelperParameter lists. The
 * constructor creates PR_PROCEDURES through a command. Dispose drops the database before disposing
 * the manager it was built on.
 */
using pelsaZo.Database;
using pelsaZo.Framework.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace pelsaZo.Framework.Data.Tests
{
    public class CommandTests : IDisposable
    {
        private readonly string _file = Path.Combine(Path.GetTempPath(), "pz-cmd-" + Guid.NewGuid().ToString("N") + ".db");
        private readonly ConnectionManagerSQLite _manager;
        private readonly SQLiteDatabase _database;

        public CommandTests()
        {
            _manager = new ConnectionManagerSQLite(new ConnectionManagerConfiguration(_file, ""));
            _database = new SQLiteDatabase(_manager);
            _database.CreateCommand("CREATE TABLE PR_PROCEDURES (PRID NUMERIC, PROC_ID int, NAME NVARCHAR(20), DOSE real)").AsNonQuery();
        }

        public void Dispose()
        {
            _database.Drop();
            _manager.Dispose();
        }

        [Fact]
        public void WritesAndReadsRowsThroughParameters()
        {
            // Each AddParameter returns the command, so typed parameters chain before AsNonQuery
            // returns the affected row count.
            Assert.Equal(1, _database.CreateCommand("INSERT INTO PR_PROCEDURES (PRID, PROC_ID, NAME, DOSE) VALUES (@PRID, @PROC_ID, @NAME, @DOSE)")
                .AddParameter("@PRID", DbType.Decimal, 7m).AddParameter("@PROC_ID", DbType.Int32, 3)
                .AddParameter("@NAME", DbType.String, "IV").AddParameter("@DOSE", DbType.Double, 1.5).AsNonQuery());
            // An INSERT without a column list gets '' for each column beyond its values.
            Assert.Equal(1, _database.CreateCommand("INSERT INTO PR_PROCEDURES VALUES (@PRID, @PROC_ID)")
                .AddParameter("@PRID", DbType.Decimal, 7m).AddParameter("@PROC_ID", DbType.Int32, 4).AsNonQuery());

            var count = _database.CreateCommand("SELECT COUNT(*) FROM PR_PROCEDURES WHERE PRID = @PRID").AddParameter("@PRID", DbType.Decimal, 7m);
            Assert.Equal(2, count.AsScalar<int>());
            // SetValue changes a parameter already added, so the same command reruns for PRID 8
            // and counts none.
            Assert.Equal(0, count.SetValue("@PRID", 8m).AsScalar<int>());

            var rows = _database.CreateCommand("SELECT PROC_ID, NAME, DOSE FROM PR_PROCEDURES ORDER BY PROC_ID")
                .AsResult(r => new { Id = r.GetValue<int>(0), Name = r.GetValue<string>(1), Dose = r.GetValue<decimal?>(2) }).ToList();
            Assert.Equal(new[] { 3, 4 }, rows.Select(r => r.Id));
            Assert.Equal("IV", rows[0].Name);
            Assert.Equal(1.5m, rows[0].Dose);
            // Rows are ordered by PROC_ID, so index 1 is the row from the short INSERT.
            Assert.Equal("", rows[1].Name);

            var table = _database.CreateCommand("SELECT * FROM PR_PROCEDURES").AsDataTable();
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal("IV", table.Rows[0]["NAME"]);
        }

        [Fact]
        public void HelperRunsParameterisedSqlAndWrapsFailures()
        {
            var parameters = new List<DatabaseHelperParameter> { new DatabaseHelperParameter("@PRID", 9), new DatabaseHelperParameter("@NAME", "O2") };
            // These parameters carry only a name and a value, with no DbType; the helper returns
            // the affected row count.
            Assert.Equal(1, _manager.ExecuteNonQuery("INSERT INTO PR_PROCEDURES (PRID, NAME) VALUES (@PRID, @NAME)", parameters));
            // Take(1) passes only @PRID, the one parameter this query names.
            Assert.Equal("O2", _manager.ExecuteScalar("SELECT NAME FROM PR_PROCEDURES WHERE PRID = @PRID", parameters.Take(1).ToList()));

            var set = new DataSet();
            Assert.Equal(1, _manager.Fill("SELECT * FROM PR_PROCEDURES", set, "PR_PROCEDURES"));
            // Convert.ToInt64 makes the check independent of the CLR type the NUMERIC column is
            // read as.
            Assert.Equal(9L, Convert.ToInt64(set.Tables["PR_PROCEDURES"].Rows[0]["PRID"]));

            // A failing statement is rethrown as a plain Exception. Its message names the table
            // and its InnerException holds the original error.
            var error = Assert.Throws<Exception>(() => _manager.ExecuteNonQuery("UPDATE NO_SUCH_TABLE SET A = 1"));
            Assert.Contains("NO_SUCH_TABLE", error.Message);
            Assert.NotNull(error.InnerException);
            // Blank SQL is refused up front with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => _manager.ExecuteScalar(" "));
        }
    }
}
