/*
 * Drives the Communications client against a local EmsServerHost listening on the port of the
 * BaseSynchronizationUrl in App.config. ServerFixture starts the server once for the whole class
 * with a copy of the schema script, encrypts the seed user's password, swaps the online
 * authorization check for one that always passes, and sets the current service. Most tests get a
 * fresh local SQLite database from NewDatabase, call one Communications operation, then check its
 * result and the rows the server stored, read through Server.Store. Communications keeps static
 * state and static events, so each test removes the handlers it adds.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using EmsServer;
using pelsaZo.Database;
using pelsaZo.emsWebApi.gateway;
using pelsaZo.emsWebApi.gateway.Requests;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.RESTService;
using pelsaZo.Sqlitedb.Creation;
using Xunit;

namespace meldaRel.Tests
{
    /// <summary>
    /// The server stand-in on the address App.config names, serving this folder's schema script,
    /// and the signed-in user of the seed (medic, service 1) as the program sets it.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public readonly EmsServerHost Server = new EmsServerHost();
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "meldaRel.Tests." + Guid.NewGuid().ToString("N"));
        public readonly string Password;

        public ServerFixture()
        {
            // Under Mono, System.Web's first encoder lookup (a 005 query string) swaps in its web
            // configuration, which in a test AppDomain holds no App.config settings; setting the
            // encoder first keeps App.config in force.
            System.Web.Util.HttpEncoder.Current = new System.Web.Util.HttpEncoder();
            Directory.CreateDirectory(Folder);
            var data = Path.Combine(Folder, "server");
            Directory.CreateDirectory(data);
            // The server gets its own data folder holding only the schema script, copied from the
            // test output's Data folder; the same script is later compared with a created
            // database.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "pelsaZo.sql"), Path.Combine(data, "pelsaZo.sql"));
            // Taking the port from App.config makes the server listen where the client's
            // configured base address points.
            Server.Start(new Uri(ConfigurationManager.AppSettings["BaseSynchronizationUrl"]).Port, data);
            // The password is encrypted by the server's own EncryptPassword and passed as it is to
            // VerifyUserAccount in each test.
            Password = Server.EncryptPassword("medic1");
            // With the nested class below in place, signing in depends only on the server's
            // password check.
            Communications.OktaOnlineAuthenticationService = new NoOktaCheck();
            Communications.CurrentServiceID = 1;
        }

        public void Dispose()
        {
            // The server is disposed before the folder is deleted, because its data folder lies
            // inside it.
            Server.Dispose();
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// A new local database, created as the program creates it, for the signed-in user.
        /// </summary>
        public IConnectionManager NewDatabase()
        {
            // Signing in sets the current user (CurrentUserID becomes 7, as a test below checks),
            // and the new database is created for that user.
            Communications.VerifyUserAccount("medic", Password);
            // A GUID file name gives each call its own database inside the fixture folder, and
            // Dispose removes it along with the folder.
            var connectionManager = new ConnectionManagerSQLite(new ConnectionManagerConfiguration(Path.Combine(Folder, Guid.NewGuid().ToString("N") + ".db"), string.Empty));
            // The static ConnectionManager stays pointed at this database afterwards, so calls
            // that take no manager, such as UpdateDeviceStatus, use it.
            Communications.ConnectionManager = connectionManager;
            // A failed creation stops the test here, before its own steps run.
            Assert.True(Communications.CreateDatabase(connectionManager));
            return connectionManager;
        }

        private class NoOktaCheck : IOktaOnlineAuthenticationService
        {
            public bool CheckOktaAuthorizationEvent(UserCredentials userCredentials)
            {
                return true;
            }
        }
    }

    public class CommunicationsTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture fixture;

        /// <summary>
        /// xUnit passes in the one ServerFixture that every test of this class shares.
        /// </summary>
        public CommunicationsTests(ServerFixture fixture)
        {
            this.fixture = fixture;
        }

        private static void AddChart(IConnectionManager connectionManager, int prid, string crew)
        {
            // The PRID and CREW1 values go in as parameters; the other ids are fixed, and the crew
            // value is what the upload test looks for in the stored XML.
            connectionManager.ExecuteNonQuery("INSERT INTO PR_MAIN (PRID, SERVICE_ID, CMDFAC_ID, REGION_ID, BASE_ID, UNIT_ID, CREW1, DT_DISP, PARTIAL_CHART) " +
                "VALUES (@PRID, 1, 1, 1, 3, 10, @CREW1, '2024-05-01 10:01', 0)",
                new List<DatabaseHelperParameter> { new DatabaseHelperParameter("@PRID", prid), new DatabaseHelperParameter("@CREW1", crew) });
        }

        [Fact]
        public void VerifyUserAccount_ReturnsTheServices_AndRefusesAWrongPassword()
        {
            var services = Communications.VerifyUserAccount("medic", fixture.Password);

            // The seed gives the user medic two services, 1 and 2, and the user id 7.
            Assert.Equal(new[] { "1", "2" }, services.Rows.Cast<DataRow>().Select(r => r["SERVICE_ID"].ToString()));
            Assert.Equal(7, Communications.CurrentUserID);
            var opened = false;
            // The handler is kept in a variable so the same delegate can be removed from the
            // static event afterwards.
            EventHandler onOpened = (s, e) => opened = true;
            Communications.commOpened += onOpened;
            Assert.True(Communications.Open());
            Communications.commOpened -= onOpened;
            Assert.True(opened);

            // A password encrypted from different plain text is refused with exactly this message.
            var refused = Assert.Throws<ComAuthenticationException>(() => Communications.VerifyUserAccount("medic", fixture.Server.EncryptPassword("wrong")));
            Assert.Equal("The user name or password is not valid", refused.Message);
        }

        [Fact]
        public void CreateDatabase_BuildsTheServedSchema_AndKeepsTheDeviceId()
        {
            var connectionManager = fixture.NewDatabase();
            // The device id is set before CreateDatabase runs again, to show that rebuilding keeps
            // MACHINEID while the other tables come back empty.
            connectionManager.ExecuteNonQuery("update MOBILEDB_INFO set MACHINEID = 'TABLET-01'");

            Assert.True(Communications.CreateDatabase(connectionManager));

            // SQLite returns count(*) as a long, so the expected value is 0L.
            Assert.Equal(0L, connectionManager.ExecuteScalar("select count(*) from PR_MAIN"));
            string deviceId;
            Assert.True(Communications.TryGetMachineId(connectionManager, out deviceId));
            Assert.Equal("TABLET-01", deviceId);
            Assert.True(Communications.DatabaseComplete(connectionManager));
        }

        [Fact]
        public void SqliteDbCreation_CreatesTheDatabaseFromTheRestSchema()
        {
            var connectionManager = new ConnectionManagerSQLite(new ConnectionManagerConfiguration(Path.Combine(fixture.Folder, "sync.db"), string.Empty));

            // SqliteDbCreation is given the base address directly, with schema version "4.0",
            // instead of using Communications' static state.
            new SqliteDbCreation("DB", ConfigurationManager.AppSettings["BaseSynchronizationUrl"]).Create(connectionManager, "4.0");

            // Table and view names are taken from the script's CREATE lines; the Multiline option
            // makes ^ match at the start of every line.
            var served = Regex.Matches(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "pelsaZo.sql")), @"^CREATE (?:TABLE|VIEW) (\w+)", RegexOptions.Multiline)
                .Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            var made = new MobileDatabaseSQLite(connectionManager).Lookup("sqlite_master", "type in ('table', 'view')").Select(r => r["name"].ToString()).ToList();
            Assert.Contains("PR_MAIN", served);
            // Every served table and view has to exist locally; extra local tables such as
            // MOBILEDB_INFO are allowed.
            Assert.Empty(served.Except(made));
            Assert.Contains("MOBILEDB_INFO", made);
        }

        [Fact]
        public void UploadChart_SendsTheChartAndItsImages_ThenCloseChartLocksIt()
        {
            var connectionManager = fixture.NewDatabase();
            AddChart(connectionManager, 41, "5");
            // X'0102' is a two-byte blob, and the server is expected to hold it as Base64 text.
            connectionManager.ExecuteNonQuery("INSERT INTO PR_INKNOTES (PRID, INKNOTES) VALUES (41, X'0102')");
            var newPrid = 0;
            // The server gives the chart a new PRID that only newEMSChartPRID reports, so the test
            // captures it and queries the stored rows by that id instead of 41.
            Communications.newEMSChartIDHandler onNewPrid = prid => newPrid = prid;
            Communications.newEMSChartPRID += onNewPrid;
            Communications.UploadChart(41, connectionManager, null);
            Communications.newEMSChartPRID -= onNewPrid;

            var stored = fixture.Server.Store.Single("SELECT xml, state FROM charts WHERE prid = @p0", newPrid);
            Assert.Contains("<CREW1>5</CREW1>", (string)stored["xml"]);
            // The upload stores the chart as Finalized. CloseChart, with service 1 and this
            // device, then moves it to Closed and returns status code 0.
            Assert.Equal("Finalized", stored["state"]);
            Assert.Equal(Convert.ToBase64String(new byte[] { 1, 2 }), fixture.Server.Store.Single("SELECT data FROM chart_images WHERE prid = @p0", newPrid)["data"]);
            var closed = Communications.CloseChart("medic", fixture.Password, newPrid, 1, "TABLET-01");
            Assert.Equal(0, closed.StatusCode);
            Assert.Equal("Closed", fixture.Server.Store.Single("SELECT state FROM charts WHERE prid = @p0", newPrid)["state"]);
        }

        [Fact]
        public void RefreshCAD_RaisesThisDevicesDispatches_OrCadLostWhenTheServerIsDown()
        {
            var connectionManager = fixture.NewDatabase();
            connectionManager.ExecuteNonQuery("update MOBILEDB_INFO set MACHINEID = 'TABLET-01'");
            DataTable dispatches = null;
            string lost = null;
            // Both results are captured in locals so the test can tell which of the two events was
            // raised.
            Communications.cadDataHandler onData = table => dispatches = table;
            Communications.cadLostHandler onLost = e => lost = e.Message;
            Communications.updatedCADData += onData;
            Communications.commCADLost += onLost;
            try
            {
                // This first gateway points at the running server, which has one dispatch for this
                // device.
                var gateway = new GatewayController(new GatewayConfiguration { BaseSynchronizationUrl = new Uri(fixture.Server.BaseUrl) }, new SendHttpRequest());
                Communications.RefreshCAD(connectionManager, gateway);
                Assert.Null(lost);
                Assert.Equal(new[] { "24-0501" }, dispatches.Rows.Cast<DataRow>().Select(r => r["DISP_ID"].ToString()));

                // GetFreePort gives a port with nothing listening on it, so this refresh fails and
                // raises commCADLost.
                var down = new GatewayController(new GatewayConfiguration { BaseSynchronizationUrl = new Uri("http://127.0.0.1:" + EmsServerHost.GetFreePort() + "/") }, new SendHttpRequest());
                Communications.RefreshCAD(connectionManager, down);
                Assert.NotNull(lost);
            }
            finally
            {
                // The handlers are removed in finally, so later refreshes cannot write into this
                // test's locals, even if an assert fails.
                Communications.updatedCADData -= onData;
                Communications.commCADLost -= onLost;
            }
        }

        [Fact]
        public void LookupAndImportPatient_LinksTheChartToTheServerPatient()
        {
            var connectionManager = fixture.NewDatabase();
            AddChart(connectionManager, 43, "5");

            // A lookup by the prefix "Smi" returns the two seeded patients in this order.
            Assert.Equal(new[] { "Smith", "Smithers" }, Communications.LookupPatientName("Smi").Rows.Cast<DataRow>().Select(r => r["LNAME"].ToString()));
            var patient = Communications.LookupPatientSSN("123-45-6789").Rows.Cast<DataRow>().Single();
            // Importing links chart 43 to the server patient and also copies that patient's row
            // and medications into the local tables under server PTID 301.
            Assert.True(Communications.ImportPatient(Convert.ToInt32(patient["PTID"]), 43, connectionManager));

            Assert.Equal(301L, Convert.ToInt64(connectionManager.ExecuteScalar("select PTID from PR_MAIN where PRID = 43")));
            Assert.Equal("Smith", connectionManager.ExecuteScalar("select LNAME from PT_MAIN where PTID = 301"));
            Assert.Equal("Aspirin", connectionManager.ExecuteScalar("select MED_NAME from PT_MEDS where PTID = 301 and PRID = 43"));
        }

        [Fact]
        public void RegisterDevice_KeepsTheDeviceId_AndUpdateDeviceStatusReportsIt()
        {
            var connectionManager = fixture.NewDatabase();
            AddChart(connectionManager, 44, "5");
            // A USERS row with a login time gives UpdateDeviceStatus a last login to report for
            // user 7.
            connectionManager.ExecuteNonQuery("INSERT INTO USERS (USER_ID, USERNAME, LOGIN_DATE) VALUES (7, 'medic', '05/01/2024 09:00')");

            // Registration writes the new device id into the local database, where TryGetMachineId
            // then finds it.
            Assert.True(Communications.RegisterDevice("Tablet nine", "TABLET-09", connectionManager));
            Communications.UpdateDeviceStatus();

            string deviceId;
            Assert.True(Communications.TryGetMachineId(connectionManager, out deviceId));
            Assert.Equal("TABLET-09", deviceId);
            // The status row counts the one chart added above and carries user 7 and the USERS
            // login time.
            var status = fixture.Server.Store.Single("SELECT num_charts, user_id, last_login FROM device_status WHERE device_id = 'TABLET-09'");
            Assert.Equal("1", status["num_charts"].ToString());
            Assert.StartsWith("05/01/2024 09:00", (string)status["last_login"]);
            Assert.Equal("7", status["user_id"].ToString());
        }

        [Fact]
        public void SubmitSupportTicket_ReturnsTheTicket_WithTheFileAttached()
        {
            // Only the sign-in and the static connection manager set by NewDatabase are needed
            // here; the returned database is not used.
            fixture.NewDatabase();

            // The request and its attachment are sent in one call, which returns the id the server
            // assigned.
            var ticket = Communications.SubmitSupportTicket(
                new SubmitSupportTicketRequest { ContactMethod = "email", DefineId = 1, DeviceId = "TABLET-01", Question = "Printer?", Email = "m@example.org", RequestorId = 7 },
                new AttachFileToSupportTicketRequest { FileName = "ApplicationErrorLog.txt", FileContent = new byte[] { 65 } });

            Assert.True(ticket > 0);
            // The attachment is stored under that returned id with its original file name.
            Assert.Equal("ApplicationErrorLog.txt", fixture.Server.Store.Single("SELECT file_name FROM ticket_docs WHERE ticket_id = @p0", ticket)["file_name"]);
        }
    }
}
