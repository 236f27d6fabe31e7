using System;
using System.Data.SQLite;
using System.IO;
using pelsaZo.Application;
using Xunit;

namespace pelsaZo.Presentation.Tests
{
    /// <summary>
    /// The App's rules for the database file at start, run in a fresh working folder (the reboot
    /// flag and the database name are relative to it, as in the program).
    /// </summary>
    public class DatabaseHousekeepingTests : IDisposable
    {
        private readonly string previousFolder = Environment.CurrentDirectory;
        private readonly string folder = Path.Combine(Path.GetTempPath(), "pz012-" + Guid.NewGuid().ToString("N"));

        public DatabaseHousekeepingTests()
        {
            Directory.CreateDirectory(folder);
            Environment.CurrentDirectory = folder;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = previousFolder;
            SQLiteConnection.ClearAllPools();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void CleardbArgumentDeletesTheDatabaseNamedFirst()
        {
            File.WriteAllText("charts.db", "data");

            DatabaseHousekeeping.ClearDB(new[] { "pelsaZo.exe", "charts.db", "other" });
            Assert.True(File.Exists("charts.db"));
            DatabaseHousekeeping.ClearDB(new[] { "pelsaZo.exe", "cleardb" });
            Assert.True(File.Exists("charts.db"));

            DatabaseHousekeeping.ClearDB(new[] { "pelsaZo.exe", "charts.db", "CLEARDB" });
            Assert.False(File.Exists("charts.db"));
        }

        [Fact]
        public void RebootFlagDeletesTheDatabaseOnceAndEmptyFilesGo()
        {
            File.WriteAllText("pelsaZo.db", "data");
            DatabaseHousekeeping.PrepareDatabaseFile("pelsaZo.db");
            Assert.True(File.Exists("pelsaZo.db"));

            new SynchronizerRebootTracker().RebootStatus = true;
            DatabaseHousekeeping.PrepareDatabaseFile("pelsaZo.db");
            Assert.False(File.Exists("pelsaZo.db"));
            Assert.False(new SynchronizerRebootTracker().RebootStatus);

            File.WriteAllText("pelsaZo.db", string.Empty);
            DatabaseHousekeeping.PrepareDatabaseFile("pelsaZo.db");
            Assert.False(File.Exists("pelsaZo.db"));
        }

        [Fact]
        public void AnEmptyCriticalTableIsReportedThroughTheSynchronizationCheck()
        {
            var database = Path.Combine(folder, "critical.db");
            Execute(database, "CREATE TABLE TB_TB (ID INTEGER)", "CREATE TABLE SERVICES (SERVICE_ID INTEGER)", "CREATE TABLE CMDFAC (ID INTEGER)",
                "INSERT INTO TB_TB VALUES (1)", "INSERT INTO SERVICES VALUES (1)");
            Assert.True(DatabaseHousekeeping.TryCheckForMissingCriticalTableData(database, string.Empty));

            Execute(database, "INSERT INTO CMDFAC VALUES (1)");
            Assert.False(DatabaseHousekeeping.TryCheckForMissingCriticalTableData(database, string.Empty));

            // A database without those tables is taken for a new one: the start goes on.
            var fresh = Path.Combine(folder, "fresh.db");
            Execute(fresh, "CREATE TABLE OTHER (ID INTEGER)");
            Assert.False(DatabaseHousekeeping.TryCheckForMissingCriticalTableData(fresh, string.Empty));
        }

        private static void Execute(string database, params string[] statements)
        {
            using (var connection = new SQLiteConnection("Data Source=" + database))
            {
                connection.Open();
                foreach (var statement in statements)
                {
                    using (var command = new SQLiteCommand(statement, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
        }
    }
}
