/*
 * Runs client synchronization end to end against a local EmsServerHost: each test writes server
 * rows to sync.json in a fresh temp directory, starts the host over that directory, and wires a
 * ClientSynchronizationController to a SQLite database through Start. Tests then call Synchronize
 * or RunResynchronize and check three things: the local tables, the print template written to
 * disk, and the validation failures gathered from ValidationFailure. Server failures come either
 * from stopping the host in an UpdateStarted handler or from a DelegatingHandler that answers one
 * table's page requests with status 500. Dispose tears down the host, the connection manager, the
 * temp directory and the template file.
 */
using EmsServer;
using log4net;
using Newtonsoft.Json.Linq;
using pelsaZo.Database;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.Synchronization.Api;
using pelsaZo.Synchronization.Api.Handler;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace pelsaZo.Synchronization.Tests
{
    public class SynchronizationTests : IDisposable
    {
        /// <summary>
        /// Rows served per table name; JObject.Parse accepts the single quotes. TB_XSL rows carry a
        /// file name and contents, which Start routes to the file handler, so they end up as a file
        /// under print in the base directory.
        /// </summary>
        private const string ServerRows = @"{
  'TB_TB': [ { 'ABBR': 'HOSPITAL', 'EXPORT_TYPE': '1' } ],
  'SERVICES': [ { 'SERVICE_ID': 1, 'NAME': 'Demo EMS' } ],
  'CMDFAC': [ { 'CMDFAC_ID': 3, 'NAME': 'North' } ],
  'HOSPITAL': [ { 'HOSP_ID': 1, 'NAME': 'General' }, { 'HOSP_ID': 2, 'NAME': 'Mercy' } ],
  'TB_XSL': [ { 'NAME': 'pz-test-chart.xsl', 'CONTENTS': '<xsl:stylesheet/>' } ]
}";

        /// <summary>
        /// Each test instance gets its own directory, so the database file and sync.json of one
        /// test never meet another's; Dispose deletes it recursively.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "pz-sync-" + Guid.NewGuid().ToString("N"));
        private readonly ConnectionManagerSQLite _manager;
        /// <summary>
        /// Holds every failure raised during a test; the tests expect it empty or holding exactly
        /// one entry.
        /// </summary>
        private readonly List<RowValidationFailureType> _failures = new List<RowValidationFailureType>();
        /// <summary>
        /// Not readonly: the resynchronization test swaps in a new host on the same port, and
        /// Dispose must dispose whichever host is current.
        /// </summary>
        private EmsServerHost _server = new EmsServerHost();
        /// <summary>
        /// Kept in a field so a test can subscribe to UpdateStarted after Start has built it.
        /// </summary>
        private Api.Synchronization _synchronization;

        public SynchronizationTests()
        {
            // Touching the class runs its static constructor, which sets the System.Web encoder
            // before any HttpUtility call.
            MonoConfiguration.Keep();
            Directory.CreateDirectory(_dir);
            _manager = new ConnectionManagerSQLite(new ConnectionManagerConfiguration(Path.Combine(_dir, "pelsaZo.db"), ""));
            // Prepares the new database file before any Start opens a connection on it.
            pelsaZo.Tests.LocalDatabase.Create(_manager);
        }

        public void Dispose()
        {
            // The host serves from _dir, so it is disposed before the directory is deleted.
            _server.Dispose();
            _manager.Dispose();
            Directory.Delete(_dir, true);
            // The template is written outside _dir, under print in the base directory, so it needs
            // its own cleanup.
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "print", "pz-test-chart.xsl"));
        }

        /// <summary>
        /// Joins the parts as a synchronizer would: one local connection, the SQLite handlers, and
        /// the file handler for print templates.
        /// </summary>
        private ClientSynchronizationController Start(JObject serverRows, HttpMessageHandler http = null)
        {
            // The host is started over _dir right after, so the rows must already be on disk.
            File.WriteAllText(Path.Combine(_dir, "sync.json"), serverRows.ToString());
            // A free port is taken on each call; the returned base URL is what the gateway below
            // talks to.
            var baseUrl = _server.Start(EmsServerHost.GetFreePort(), _dir);
            var connection = _manager.GetOpenConnection();
            var log = LogManager.GetLogger("ApplicationLogger");
            // The attempt API, the local table list and the handlers share this one open
            // connection. A given HttpMessageHandler such as FailingPages sits under the
            // HttpClient; without one a plain HttpClientHandler is used.
            var configuration = new SynchronizationConfiguration
            {
                SynchronizationGateway = new SynchronizationGateway(baseUrl, new SynchronizationHttpRequest(new HttpClient(http ?? new HttpClientHandler()))),
                SynchronizationApi = new SynchronizationAttemptApi(new SynchronizationAttemptApiRepository(connection)),
                Connection = connection,
                LocalTable = new LocalTable(new LocalTableRepository(connection)),
                Logger = log
            };
            var persistence = new PersistenceHandlerFactory(connection);
            configuration.PersistenceHandlers[PersistenceHandlerType.SqlitePersistence] = persistence.Create(PersistenceHandlerType.SqlitePersistence, log);
            configuration.PersistenceHandlers[PersistenceHandlerType.PhysicalFilePersistance] = persistence.Create(PersistenceHandlerType.PhysicalFilePersistance, log);
            // Sends TB_XSL rows to the file handler instead of SQLite, which is why the first test
            // reads the template back from a file.
            configuration.TableImportOverrideHandlers["TB_XSL"] = PersistenceHandlerType.PhysicalFilePersistance;
            // Only SQLite deletion is registered; the delete rows in the first test are applied
            // through it.
            configuration.DeletionHandlers[DeletionHandlerType.SqliteDeletion] = new DeletionHandlerFactory(connection).Create(DeletionHandlerType.SqliteDeletion);
            _synchronization = new Api.Synchronization(configuration);
            // Subscribed before the controller is built, so failures raised while bootstrapping
            // are collected too.
            _synchronization.ValidationFailure += failure => _failures.Add(failure);
            var controller = new ClientSynchronizationController(_synchronization);
            // Fails the test at once if bootstrapping the local database returns false, before any
            // synchronization runs.
            Assert.True(controller.BootstrapDatabase());
            return controller;
        }

        /// <summary>
        /// Returns the first value of the query as a string; the tests compare these strings, for
        /// example a COUNT of two as "2".
        /// </summary>
        private string Scalar(string sql)
        {
            return _manager.ExecuteScalar(sql).ToSafeString();
        }

        /// <summary>
        /// The first run pulls all five tables. The server then queues an update of hospital 1 and
        /// a delete record for HOSPITAL row 2. The second run must apply both, leaving one row
        /// named General North and no delete records stored locally.
        /// </summary>
        [Fact]
        public void PullsTablesThenAChangeAndADelete()
        {
            var controller = Start(JObject.Parse(ServerRows));

            controller.Synchronize(1);

            Assert.Empty(_failures);
            Assert.Equal("2", Scalar("SELECT COUNT(*) FROM HOSPITAL"));
            Assert.Equal("Demo EMS", Scalar("SELECT NAME FROM SERVICES"));
            Assert.Equal("<xsl:stylesheet/>", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "print", "pz-test-chart.xsl")));

            // Queued after the first pull, so only the second Synchronize can see it.
            _server.Store.AddSyncRow("HOSPITAL", JObject.Parse("{ 'HOSP_ID': 1, 'NAME': 'General North' }"));
            // The delete row names the table and the key to remove: TABLE_ID 2 is Mercy's HOSP_ID.
            _server.Store.AddSyncRow("TB_TB_CODETABLE_DELETES", JObject.Parse("{ 'ID': 1, 'TABLE_NAME': 'HOSPITAL', 'TABLE_ID': 2 }"));
            controller.Synchronize(1);

            Assert.Empty(_failures);
            Assert.Equal("General North", Scalar("SELECT NAME FROM HOSPITAL"));
            Assert.Equal("1", Scalar("SELECT COUNT(*) FROM HOSPITAL"));
            // Delete records are applied to their target table and not kept: their own local table
            // stays empty.
            Assert.Equal("0", Scalar("SELECT COUNT(*) FROM TB_TB_CODETABLE_DELETES"));
        }

        /// <summary>
        /// CMDFAC is left out of the served rows, and the test expects exactly one
        /// FailureToRetrieveCriticalRows for it. TB_NO_KEY is served a row but has no primary key
        /// locally, so it must stay empty, while HOSPITAL still gets its two rows.
        /// </summary>
        [Fact]
        public void ReportsEmptyCriticalTablesAndSkipsATableWithoutPrimaryKey()
        {
            var rows = JObject.Parse(ServerRows);
            rows.Remove("CMDFAC");
            rows["TB_NO_KEY"] = JArray.Parse("[ { 'ID': 10, 'NAME': 'Station 1' } ]");
            // Created before Start, with no primary key, so the synchronizer finds a target table
            // that it is expected to skip.
            _manager.ExecuteNonQuery("CREATE TABLE TB_NO_KEY (ID NUMERIC, NAME NVARCHAR(50))");
            var controller = Start(rows);

            controller.Synchronize(1);

            Assert.Equal(RowValidationFailureType.FailureToRetrieveCriticalRows, Assert.Single(_failures));
            Assert.Equal("2", Scalar("SELECT COUNT(*) FROM HOSPITAL"));
            Assert.Equal("0", Scalar("SELECT COUNT(*) FROM TB_NO_KEY"));
        }

        /// <summary>
        /// Stopping the host as HOSPITAL's update starts makes that table fail partway through the
        /// run. RunResynchronize against a new host on the same port must then fill HOSPITAL
        /// without raising a second failure.
        /// </summary>
        [Fact]
        public void ResynchronizesWhatAServerFailureLeftIncomplete()
        {
            var controller = Start(JObject.Parse(ServerRows));
            // Keeps the first host, because the handler and the restart still need it after
            // _server has been replaced.
            var failing = _server;
            _synchronization.UpdateStarted += e =>
            {
                if (e.TableName == "HOSPITAL")
                {
                    failing.Stop();
                }
            };

            controller.Synchronize(1);

            Assert.Equal(RowValidationFailureType.OneOrMoreTablesFailedToSynch, Assert.Single(_failures));
            Assert.Equal("0", Scalar("SELECT COUNT(*) FROM HOSPITAL"));

            _server = new EmsServerHost();
            // Same port as before, because the controller's gateway was built with the first
            // host's base URL.
            _server.Start(failing.Port, _dir);
            controller.RunResynchronize(1);

            // Still only the failure from the first run: resynchronizing adds none.
            Assert.Single(_failures);
            Assert.Equal("2", Scalar("SELECT COUNT(*) FROM HOSPITAL"));
        }

        /// <summary>
        /// Here only HOSPITAL's page requests fail while the host keeps running, and a plain second
        /// Synchronize, not RunResynchronize, is expected to fill the table.
        /// </summary>
        [Fact]
        public void AFailedPageLeavesItsTableToTheNextRun()
        {
            var pages = new FailingPages { Table = "HOSPITAL" };
            var controller = Start(JObject.Parse(ServerRows), pages);

            controller.Synchronize(1);

            Assert.Equal(RowValidationFailureType.OneOrMoreTablesFailedToSynch, Assert.Single(_failures));

            // With Table null, every request goes through to the server on the next run.
            pages.Table = null;
            controller.Synchronize(1);

            Assert.Equal("2", Scalar("SELECT COUNT(*) FROM HOSPITAL"));
        }

        /// <summary>
        /// Only the first hospital gets a CITY value. The second row has no such key, and its
        /// column is expected to read back as an empty string.
        /// </summary>
        [Fact]
        public void AColumnARowLacksIsStoredEmpty()
        {
            var rows = JObject.Parse(ServerRows);
            rows["HOSPITAL"][0]["CITY"] = "Akron";
            var controller = Start(rows);

            controller.Synchronize(1);

            Assert.Equal("Akron", Scalar("SELECT CITY FROM HOSPITAL WHERE HOSP_ID = 1"));
            Assert.Equal("", Scalar("SELECT CITY FROM HOSPITAL WHERE HOSP_ID = 2"));
        }

        /// <summary>
        /// Answers the page requests of one table with a server error; the other requests go to the server.
        /// </summary>
        private class FailingPages : DelegatingHandler
        {
            /// <summary>
            /// Name of the table whose page requests fail; null lets every request through. The
            /// test changes it between runs.
            /// </summary>
            public string Table;

            /// <summary>
            /// The inner HttpClientHandler forwards every request that is not failed on to the real
            /// server.
            /// </summary>
            public FailingPages() : base(new HttpClientHandler())
            {
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // Matches on the end of the path: with Table "HOSPITAL", a request for
                // .../HOSPITAL/records gets a 500, and any other table's path passes.
                if (Table != null && request.RequestUri.AbsolutePath.EndsWith("/" + Table + "/records"))
                {
                    return Task.FromResult(new HttpResponseMessage(HttpStatusCode.InternalServerError));
                }
                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}
