/*
 * Runs Schema.InstallSchema against a fresh SQLite database in a temporary working folder, with
 * EmsServerHost serving the seed.json script list from that folder. The constructor writes the
 * seed, copies the test assembly in as pelsaZo.exe, switches the current directory and adds the
 * MOBILEDB_INFO row. Dispose stops the server, closes the database and restores the directory and
 * files. With the server running, installing for 1.0 records only the two scripts whose base range
 * covers 1.0.0. Without the server, the install fails and records nothing.
 */
using EmsServer;
using log4net;
using pelsaZo.Database;
using pelsaZo.Framework.Data.Sqlite;
using System;
using System.Configuration;
using System.IO;
using Xunit;

namespace pelsaZo.Synchronization.Schema.Tests
{
    public class SchemaTests : IDisposable
    {
        // Two scripts for the 1.0 base (the test assembly stands in for pelsaZo.exe, file version 1.0.0.0)
        // and one for another base.
        private const string Seed = @"{ 'schema': [
  { 'SCRIPT_ID': 11, 'SUB_ID': 3, 'VERSION': '1', 'MINOR': 0, 'SUB': 3, 'MIN_BASE': '1.0.0', 'MAX_BASE': '1.0.0' },
  { 'SCRIPT_ID': 12, 'SUB_ID': 4, 'VERSION': '1', 'MINOR': 0, 'SUB': 4, 'MIN_BASE': '1.0.0', 'MAX_BASE': '1.9.0' },
  { 'SCRIPT_ID': 20, 'SUB_ID': 1, 'VERSION': '2', 'MINOR': 0, 'SUB': 1, 'MIN_BASE': '2.0.0', 'MAX_BASE': '2.0.0' } ] }";

        private readonly string _dir = Path.Combine(Path.GetTempPath(), "pz-schema-" + Guid.NewGuid().ToString("N"));
        private readonly string _startDirectory = Environment.CurrentDirectory;
        private readonly string _program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pelsaZo.exe");
        private readonly ConnectionManagerSQLite _manager;
        private readonly EmsServerHost _server = new EmsServerHost();

        public SchemaTests()
        {
            pelsaZo.Synchronization.Tests.MonoConfiguration.Keep();
            Directory.CreateDirectory(_dir);
            File.WriteAllText(Path.Combine(_dir, "seed.json"), Seed);
            // The program file sits in the install folder (this test's output folder); the working folder is another.
            File.Copy(typeof(SchemaTests).Assembly.Location, _program, true);
            Environment.CurrentDirectory = _dir;
            _manager = new ConnectionManagerSQLite(new ConnectionManagerConfiguration(Path.Combine(_dir, "pelsaZo.db"), ""));
            // The database info table as the program creates it with a new database.
            _manager.ExecuteNonQuery("CREATE TABLE [MOBILEDB_INFO] ([DatabaseCreated] int NULL, [LastUpdate] nvarchar(50) NULL, [NextScript] int NULL, [NextTable] nvarchar(100) NULL, [PercentComplete] int NULL, [DeviceID] int NULL)");
            // NextScript starts at 9 so the test can see the install replace it.
            _manager.ExecuteNonQuery("insert into mobiledb_info (DatabaseCreated, LastUpdate, NextScript, NextTable, PercentComplete) values (-1,'01.01.2024 00:00:00 +00',9,NULL,NULL)");
        }

        public void Dispose()
        {
            _server.Dispose();
            _manager.Dispose();
            Environment.CurrentDirectory = _startDirectory;
            Directory.Delete(_dir, true);
            File.Delete(_program);
        }

        private bool Install()
        {
            // Each call builds a new Schema and repository over the same connection, so a second
            // install sees the tracker rows of the first.
            return new Schema(new SchemaRepository(_manager), LogManager.GetLogger("ApplicationLogger")).InstallSchema(new Version(1, 0));
        }

        [Fact]
        public void InstallsTheScriptListOfTheProgramVersion()
        {
            // The server listens on the port of the BaseSynchronizationUrl app setting and serves
            // the working folder.
            _server.Start(new Uri(ConfigurationManager.AppSettings["BaseSynchronizationUrl"]).Port, _dir);

            Assert.True(Install());
            // Running the install again also succeeds and adds no duplicate rows; the list stays
            // 11,12.
            Assert.True(Install());

            Assert.Equal("11,12", _manager.ExecuteScalar("SELECT group_concat(SCRIPT_ID) FROM (SELECT SCRIPT_ID FROM CLIENT_SCRIPT_TRACKER ORDER BY SCRIPT_ID)"));
            // The install writes the program file's four-part version, not the 1.0 passed in.
            Assert.Equal("1.0.0.0", _manager.ExecuteScalar("SELECT MobileDbVersion FROM MOBILEDB_INFO"));
            // The seeded 9 has been replaced with 3.
            Assert.Equal(3, _manager.ExecuteScalar("SELECT NextScript FROM MOBILEDB_INFO"));
        }

        [Fact]
        public void FailsWithoutTheServer()
        {
            Assert.False(Install());
            // The query still succeeds, so the tracker table exists after the failed install.
            // COUNT(*) comes back as a long.
            Assert.Equal(0L, _manager.ExecuteScalar("SELECT COUNT(*) FROM CLIENT_SCRIPT_TRACKER"));
        }
    }
}
