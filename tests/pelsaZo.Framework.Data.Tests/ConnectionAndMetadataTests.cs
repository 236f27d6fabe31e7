/*
 * Exercises the SQLite data layer against a fresh database file in the temp path. Each test gets
 * its own manager and database. Tests create the file, run DDL and DML through CreateCommand, and
 * read table metadata through SQLiteMetadataProvider, checking that the reported types agree with
 * what the engine returns. Dispose drops the database before disposing the manager.
 */
using pelsaZo.Database;
using pelsaZo.Framework.Data.Sqlite;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace pelsaZo.Framework.Data.Tests
{
    public class ConnectionAndMetadataTests : IDisposable
    {
        /// <summary>
        /// A GUID name keeps test runs from sharing a file.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), "pz-data-" + Guid.NewGuid().ToString("N") + ".db");
        private readonly ConnectionManagerSQLite _manager;
        private readonly SQLiteDatabase _database;

        public ConnectionAndMetadataTests()
        {
            _manager = new ConnectionManagerSQLite(new ConnectionManagerConfiguration(_file, ""));
            _database = new SQLiteDatabase(_manager);
        }

        public void Dispose()
        {
            _database.Drop();
            _manager.Dispose();
        }

        [Fact]
        public void OpensTheFileAndReadsTableMetadata()
        {
            Assert.False(_database.Exists());
            _database.Create();
            Assert.True(_database.Exists());
            // SEQ is declared with AUTOINCREMENT, so it is expected as both the only primary
            // column and the identity column. NOTE's size comes from NVARCHAR(50), while PRID's
            // NUMERIC(18,0) is expected to report no size.
            _database.CreateCommand("CREATE TABLE PR_VITALS (PRID NUMERIC(18,0) NOT NULL, SEQ INTEGER PRIMARY KEY AUTOINCREMENT, PULSE int, NOTE NVARCHAR(50), DT_VITAL datetime)").AsNonQuery();
            _database.CreateCommand("CREATE VIEW V_PULSE AS SELECT PRID, PULSE FROM PR_VITALS").AsNonQuery();
            _database.CreateCommand("CREATE TABLE SynchronizationTable (SynchronizationTableId INTEGER PRIMARY KEY, Name nvarchar(100))").AsNonQuery();
            // No explicit open was made; running the commands left the connection open.
            Assert.True(_manager.IsConnectionOpen);

            var tables = new SQLiteMetadataProvider(_database).GetAllTables();

            var vitals = tables.Single(t => t.TableName == "PR_VITALS");
            Assert.True(vitals.IsTable);
            Assert.False(tables.Single(t => t.TableName == "V_PULSE").IsTable);
            Assert.Equal(new[] { "PRID", "SEQ", "PULSE", "NOTE", "DT_VITAL" }, vitals.Columns.Select(c => c.ColumnName));
            Assert.Equal("SEQ", vitals.PrimaryColumns.Single().ColumnName);
            Assert.Equal("SEQ", vitals.IdentityColumn.ColumnName);
            // The lowercase "note" still finds NOTE, so the lookup must ignore case.
            var note = vitals.GetColumn("note");
            Assert.Equal(50, note.Size);
            Assert.Equal(typeof(string), note.MetadataType);
            Assert.False(vitals.GetColumn("PRID").IsNullable);
            Assert.Equal(typeof(int?), vitals.GetColumn("PULSE").MetadataType);
            Assert.Null(vitals.GetColumn("PRID").Size);
            // The column is declared in mixed case but expected back upper-cased.
            Assert.Equal("SYNCHRONIZATIONTABLEID", tables.Single(t => t.TableName == "SynchronizationTable").PrimaryColumns.Single().ColumnName);

            _database.Shrink();
            _database.CloseConnection();
            Assert.False(_manager.IsConnectionOpen);
            Assert.True(_database.Drop());
            Assert.False(_database.Exists());
        }

        [Fact]
        public void AnIntegerColumnHasTheTypeOfTheValuesItHolds()
        {
            _database.Create();
            _database.CreateCommand("CREATE TABLE PR_BLOB (PRID INTEGER NOT NULL, BLOB_ID INTEGER)").AsNonQuery();
            // 3000000000 is larger than Int32.MaxValue (2147483647). Metadata reporting a 32-bit
            // type for PRID would therefore not match the value read back.
            _database.CreateCommand("INSERT INTO PR_BLOB (PRID, BLOB_ID) VALUES (3000000000, 7)").AsNonQuery();

            var blob = new SQLiteMetadataProvider(_database).GetAllTables().Single(t => t.TableName == "PR_BLOB");
            var row = _database.CreateCommand("SELECT PRID, BLOB_ID FROM PR_BLOB").AsDataTable().Rows[0];

            Assert.IsType(blob.GetColumn("PRID").MetadataType, row["PRID"]);
            // BLOB_ID is nullable, so its metadata type is Nullable<T>. T must equal the runtime
            // type of the stored 7.
            Assert.IsType(Nullable.GetUnderlyingType(blob.GetColumn("BLOB_ID").MetadataType), row["BLOB_ID"]);
        }
    }
}
