/*
 * Exercises the EMS web API gateway end to end against an EmsServerHost started on a free loopback
 * port with its own temporary data folder. xUnit's class fixture shares one ServerFixture across
 * every test in GatewayJobsTests, so the server, the GatewayController and the medic login are
 * created once and torn down in Dispose. Each test builds a service from the gateway with a set of
 * credentials and calls it. It then reads the reply, usually a DataSet serialized as XML that the
 * Rows and Column helpers parse. The chart test also queries the server's store directly to check
 * what the calls wrote.
 */
using EmsServer;
using pelsaZo.emsWebApi.gateway;
using pelsaZo.emsWebApi.gateway.DTO;
using pelsaZo.emsWebApi.gateway.Requests;
using pelsaZo.RESTService;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Http;
using Xunit;

namespace pelsaZo.emsWebApi.gateway.Tests
{
    /// <summary>The server stand-in on a free loopback port, and the medic's credentials from an online login.</summary>
    public sealed class ServerFixture : IDisposable
    {
        /// <summary>
        /// A GUID-named folder under the temp path keeps this fixture's server data apart from any
        /// other run, and Dispose removes it recursively.
        /// </summary>
        private readonly string _data = Path.Combine(Path.GetTempPath(), "ems-gateway-" + Guid.NewGuid().ToString("N"));
        public readonly EmsServerHost Server = new EmsServerHost();
        public readonly GatewayConfiguration Configuration;
        public readonly GatewayController Gateway;
        public readonly UserCredentials Medic;

        public ServerFixture()
        {
            // Mono, in a test's own AppDomain, drops the app.config settings once System.Web first reads its encoder
            // from configuration (as the gateway's query building does); naming the encoder skips that read.
            System.Web.Util.HttpEncoder.Current = System.Web.Util.HttpEncoder.Default;
            // Start takes the port and the data folder and returns the address that every gateway
            // built from this configuration sends to.
            Configuration = new GatewayConfiguration { BaseSynchronizationUrl = new Uri(Server.Start(EmsServerHost.GetFreePort(), _data)) };
            Gateway = new GatewayController(Configuration, new SendHttpRequest());
            // The medic logs in once here, so every test shares the same user id and password.
            // Login needs Configuration to be set before it runs.
            Medic = Login("medic", "medic1");
        }

        /// <summary>As AuthenticationService does after a successful online login.</summary>
        public UserCredentials Login(string user, string password)
        {
            // The password is encrypted by the server host before it is sent. Login throws
            // HttpResponseException on a refusal, as the first test shows.
            var response = new AuthorizationGateway(Configuration, new SendHttpRequest()).GetAuthorization(user, Server.EncryptPassword(password));
            // Password keeps the encrypted form, which is what calls for users without Okta carry.
            // Token is what Okta users carry.
            return new UserCredentials { UserId = response.UserId, IsOktaEnabled = response.HasOktaToken, Token = response.Token, Password = Server.EncryptPassword(password) };
        }

        public void Dispose()
        {
            // The server is stopped before its data folder is deleted.
            Server.Dispose();
            Directory.Delete(_data, true);
        }
    }

    public class GatewayJobsTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture _fixture;
        private readonly GatewayController _gateway;
        /// <summary>
        /// Answers true to every Okta check, so the services never stop a call on that check. It
        /// holds no state, so one instance serves all tests.
        /// </summary>
        private static readonly IOktaOnlineAuthenticationService Online = new OnlineAuthentication();

        public GatewayJobsTests(ServerFixture fixture)
        {
            _fixture = fixture;
            _gateway = fixture.Gateway;
        }

        private class OnlineAuthentication : IOktaOnlineAuthenticationService
        {
            public bool CheckOktaAuthorizationEvent(UserCredentials userCredentials) { return true; }
        }

        /// <summary>The rows of one table of the DataSet a GenericReturnType carries.</summary>
        private static List<DataRow> Rows(GenericReturnType result, string table)
        {
            var dataSet = new DataSet();
            // ReadSchema takes the schema written inline in ReturnData, so the tables and columns
            // come from the reply itself.
            dataSet.ReadXml(new StringReader(result.ReturnData), XmlReadMode.ReadSchema);
            // A missing table gives an empty list rather than an exception, so NotEmpty assertions
            // fail with a plain message.
            return dataSet.Tables.Contains(table) ? dataSet.Tables[table].Rows.Cast<DataRow>().ToList() : new List<DataRow>();
        }

        private static string[] Column(GenericReturnType result, string table, string column)
        {
            // Each cell is turned into text with ToString, so assertions compare strings, for
            // example DOC_ID values "1", "2", "3".
            return Rows(result, table).Select(r => r[column].ToString()).ToArray();
        }

        [Fact]
        public void LoginAcceptsTheStoredPasswordAndRefusesAWrongOneWith401()
        {
            var authorization = new AuthorizationGateway(_fixture.Configuration, new SendHttpRequest());

            var accepted = authorization.GetAuthorization("medic", _fixture.Server.EncryptPassword("medic1"));
            // A wrong password does not come back as a reply object. GetAuthorization throws, and
            // the status code sits on the exception's Response.
            var refused = Assert.Throws<HttpResponseException>(() => authorization.GetAuthorization("medic", _fixture.Server.EncryptPassword("medic2")));

            // The seeded medic account has user id 7 and no Okta token. Message is empty on
            // success.
            Assert.Equal(7, accepted.UserId);
            Assert.False(accepted.HasOktaToken);
            Assert.Equal(string.Empty, accepted.Message);
            Assert.Equal(HttpStatusCode.Unauthorized, refused.Response.StatusCode);
        }

        [Fact]
        public void OnlineCheckAndServiceListAreReadFromTheReply()
        {
            var authorization = new AuthorizationGateway(_fixture.Configuration, new SendHttpRequest());

            Assert.True(authorization.CheckAuthorizationServiceStatus(1).OnlineEnabled);
            // GetUserServiceList returns a DataTable directly rather than a GenericReturnType
            // holding XML.
            var services = new UserGateway(_fixture.Configuration, new SendHttpRequest()).GetUserServiceList(8);
            Assert.Equal(new[] { "Demo EMS" }, services.Rows.Cast<DataRow>().Select(r => r["SERVICE_NAME"].ToString()));
        }

        [Fact]
        public void OktaUserCallsCarryTheTokenOfTheLogin()
        {
            var okta = _fixture.Login("okta", "okta1");
            // Keeps the real user id but swaps in a token the server did not issue. The 401 below
            // therefore shows that the token from the login is what gets sent.
            var stale = new UserCredentials { UserId = okta.UserId, IsOktaEnabled = true, Token = "expired" };

            Assert.True(okta.IsOktaEnabled);
            using (var cad = _gateway.CreateCADService(okta, Online))
            {
                Assert.NotEmpty(Rows(cad.GetCADSummary(new GetCADSummaryRequest { ServiceId = 1 }), "CAD"));
            }
            using (var cad = _gateway.CreateCADService(stale, Online))
            {
                var refused = Assert.Throws<HttpResponseException>(() => cad.GetCADSummary(new GetCADSummaryRequest { ServiceId = 1 }));
                Assert.Equal(HttpStatusCode.Unauthorized, refused.Response.StatusCode);
            }
        }

        [Fact]
        public void UserWithoutOktaCallsCarryThePasswordOfTheLogin()
        {
            // Keeps the medic's user id with no token and a different encrypted password. The 401
            // below therefore shows that users without Okta are checked by the password they
            // carry.
            var wrong = new UserCredentials { UserId = _fixture.Medic.UserId, Password = _fixture.Server.EncryptPassword("medic2") };

            Assert.False(_fixture.Medic.IsOktaEnabled);
            using (var cad = _gateway.CreateCADService(_fixture.Medic, Online))
            {
                Assert.NotEmpty(Rows(cad.GetCADSummary(new GetCADSummaryRequest { ServiceId = 1 }), "CAD"));
            }
            using (var cad = _gateway.CreateCADService(wrong, Online))
            {
                var refused = Assert.Throws<HttpResponseException>(() => cad.GetCADSummary(new GetCADSummaryRequest { ServiceId = 1 }));
                Assert.Equal(HttpStatusCode.Unauthorized, refused.Response.StatusCode);
            }
        }

        [Fact]
        public void CadListsRowAndChangesComeBackAsDataSetRows()
        {
            using (var cad = _gateway.CreateCADService(_fixture.Medic, Online))
            {
                // The expected order, 24-0502 before 24-0501, pins the order in which the server
                // returns the summary rows.
                Assert.Equal(new[] { "24-0502", "24-0501" }, Column(cad.GetCADSummary(new GetCADSummaryRequest { ServiceId = 1 }), "CAD", "DISP_ID"));
                Assert.NotEmpty(Rows(cad.GetCADMobile(new GetCADMobileRequest { ServiceId = 1, DeviceId = "TABLET-01" }), "CAD"));
                Assert.Equal(new[] { "Oak Manor" }, Column(cad.GetCADRow(new GetCADRowRequest { ServiceId = 1, DispatchId = "24-0502", DeviceId = "TABLET-02" }), "CAD", "REF_NAME"));
                // This request type names its fields DispId and DeviceName, unlike
                // GetCADRowRequest's DispatchId and DeviceId.
                var changes = cad.GetCADTsModified(new GetCADTsModified_Request { ServiceId = 1, DispId = "24-0501", DeviceName = "TABLET-01" });
                Assert.Equal(new[] { "2024-05-01T10:15:00" }, Column(changes, "CAD", "TS_MODIFIED"));
            }
        }

        [Fact]
        public void ChartUploadImagePartialCloseAndFinalizeChangeTheStoredChart()
        {
            using (var charts = _gateway.CreateChartService(_fixture.Medic, Online))
            {
                var upload = charts.UploadChart(new UploadChartRequest { ChartXml = "<PR_MAIN><PRID>5</PRID></PR_MAIN>", DeviceId = "TABLET-01", SourceVersion = "3.0", ServiceId = "1" });
                // ReturnData carries the new chart id as text. It becomes NewPrid64 for the image
                // and the key for every later call. OrigPrid64 stays 5, the PRID inside the
                // uploaded XML.
                var prid = long.Parse(upload.ReturnData);
                charts.UploadChartImageBin64(new UploadChartImageBin64Request
                {
                    ServiceId = 1, UtcOffSet64 = "-05:00", DeviceId = "TABLET-01", ImageColumnName64 = "SIGNATURE", NewPrid64 = (ulong)prid, OrigPrid64 = 5,
                    TableData64 = new DataTable("PR_SIGNATURES") { Columns = { "PRID" } }, Data64 = Convert.ToBase64String(new byte[] { 1, 2, 3 })
                });
                // The calls run in this order: upload, image, partial flag, close, finalize. The
                // stored state checked below is the one left after Finalize.
                charts.SetPartialChartStatus(new SetPartialChartStatusRequest { ServiceId = 1, WebPrid = prid, IsPartialChart = true });
                var close = charts.CloseChart(new CloseChartRequest { Username = "medic", Password = _fixture.Medic.Password, Prid = prid, ServiceId = 1, DeviceId = "TABLET-01" });
                charts.Finalize(new FinalizeChartRequest { ServiceId = 1, WebPrid = (ulong)prid });

                Assert.Equal("Success", close.ReturnDataXML.Element("status").Value);
                // Store.Single binds prid to @p0 and returns the one matching row, indexed by
                // column name.
                var stored = _fixture.Server.Store.Single("SELECT xml, state, partial, closed_by FROM charts WHERE prid = @p0", prid);
                Assert.Equal("<PR_MAIN><PRID>5</PRID></PR_MAIN>", stored["xml"]);
                Assert.Equal("Finalized", stored["state"]);
                // The flag comes back as a 64-bit integer, so the expected value must be 1L. A
                // plain 1 or true would not be equal to the boxed value.
                Assert.Equal(1L, stored["partial"]);
                // closed_by holds the Username sent with CloseChart.
                Assert.Equal("medic", stored["closed_by"]);
                var image = _fixture.Server.Store.Single("SELECT column_name, data, table_xml FROM chart_images WHERE prid = @p0", prid);
                Assert.Equal("SIGNATURE", image["column_name"]);
                Assert.Equal("AQID", image["data"]);
                Assert.Contains("PR_SIGNATURES", (string)image["table_xml"]);
            }
        }

        /// <summary>The real sender, noting the address of each call.</summary>
        private class NotingSender : ISendHttpRequest
        {
            /// <summary>
            /// Wraps the real sender. Each method records the address before delegating, so Sent
            /// lists every call in the order it was made.
            /// </summary>
            private readonly SendHttpRequest _sender = new SendHttpRequest();
            public readonly List<Uri> Sent = new List<Uri>();
            public T SendGetRequest<T>(Uri path) { Sent.Add(path); return _sender.SendGetRequest<T>(path); }
            public T SendPostRequest<T>(Uri path, object httpContent) { Sent.Add(path); return _sender.SendPostRequest<T>(path, httpContent); }
            public T SendPutRequest<T>(Uri path, object httpContent) { Sent.Add(path); return _sender.SendPutRequest<T>(path, httpContent); }
            public T SendGet<T>(Uri uri, string basicAuthentication, int requestTimeoutInSeconds = 60) { Sent.Add(uri); return _sender.SendGet<T>(uri, basicAuthentication, requestTimeoutInSeconds); }
            public T SendPost<T>(Uri uri, string basicAuthentication, object requestBody, int requestTimeoutInSeconds = 60) { Sent.Add(uri); return _sender.SendPost<T>(uri, basicAuthentication, requestBody, requestTimeoutInSeconds); }
            public T SendPut<T>(Uri uri, string basicAuthentication, object requestBody, int requestTimeoutInSeconds = 60) { Sent.Add(uri); return _sender.SendPut<T>(uri, basicAuthentication, requestBody, requestTimeoutInSeconds); }
        }

        [Fact]
        public void AChartFinalizedAfterItsCloseSendsNoUserNameOrPasswordInTheAddress()
        {
            var sender = new NotingSender();
            using (var charts = new GatewayController(_fixture.Configuration, sender).CreateChartService(_fixture.Medic, Online))
            {
                var prid = long.Parse(charts.UploadChart(new UploadChartRequest { ChartXml = "<PR_MAIN><PRID>6</PRID></PR_MAIN>", DeviceId = "TABLET-01", SourceVersion = "3.0", ServiceId = "1" }).ReturnData);
                charts.CloseChart(new CloseChartRequest { Username = "medic", Password = _fixture.Medic.Password, Prid = prid, ServiceId = 1, DeviceId = "TABLET-01" });
                charts.Finalize(new FinalizeChartRequest { ServiceId = 1, WebPrid = (ulong)prid });
            }

            // The last address is the Finalize call. An empty Query means no user name, password
            // or other parameter travels in that address.
            Assert.Equal(string.Empty, sender.Sent.Last().Query);
        }

        [Fact]
        public void PatientSearchInfoDataAndSubscriberAnswerFromStoredPatients()
        {
            using (var patients = _gateway.CreatePatientService(_fixture.Medic, Online))
            {
                // A partial last name is expected to find at least one PATIENT row.
                var byName = patients.GetPatientDetails2(new GetPatientDetails2Request { ServiceId = 1, LastName = "smi", DeviceId = "TABLET-01" });
                var info = patients.GetPatientInfo2(new GetPatientInfo2Request { ServiceId = 1, PatientId = 303, DeviceId = "TABLET-01" });
                var data = patients.GetPatientDataSet2(new GetPatientDataSet2Request { ServiceId = 1, PatientId = 301, UserId = 7, DeviceId = "TABLET-01", DLLVersion = "4.0" });

                Assert.NotEmpty(Rows(byName, "PATIENT"));
                Assert.Equal(new[] { "Jones" }, Column(info, "PATIENT", "LNAME"));
                Assert.Equal(new[] { "Aspirin" }, Column(data, "PT_MEDS", "MED_NAME"));
                // IsSubscriber answers with an int, here 1 for patient 301 at that dispatch time.
                Assert.Equal(1, patients.IsSubscriber(new IsSubscriberRequest { ServiceId = 1, PatientId = 301, DispatchDateTime = "2024-06-01 10:00" }));
            }
        }

        [Fact]
        public void DocumentsAreListedAllAndByParentAndServedWithTheirData()
        {
            // Unlike the other services, the document service is created without credentials or an
            // online check.
            using (var documents = _gateway.CreateDocumentService())
            {
                var all = documents.GetDocumentList(new GetDocumentListRequest { ServiceId = 1, DeviceId = "TABLET-01" });
                var children = documents.GetDocumentListByParent(new GetDocumentListByParentRequest { ServiceId = 1, ParentId = 1, DeviceId = "TABLET-01" });
                var data = documents.GetDocumentData(new GetDocumentDataRequest { ServiceId = 1, DocId = 2, DeviceId = "TABLET-01" });

                Assert.Equal(new[] { "1", "2", "3" }, Column(all, "DOCUMENT", "DOC_ID"));
                Assert.NotEmpty(Rows(children, "DOCUMENT"));
                // The DATA column holds Base64 text. Decoding it and reading it as UTF-8 gives the
                // document's text.
                Assert.StartsWith("Chest pain", Encoding.UTF8.GetString(Convert.FromBase64String(Column(data, "DOCUMENT", "DATA").Single())));
            }
        }

        [Fact]
        public void MobileUpdatePathIsEmptyWhenTheServerAnswersWithAnEmptyBody()
        {
            using (var mobile = _gateway.CreateMobileService(_fixture.Medic, Online))
            {
                // The older version gets a file address for the 4.1.0 x64 package. The current
                // version gets an empty string, because the server's body is empty.
                var older = mobile.GetMobileAutomaticUpdateConfig(new GetMobileAutomaticUpdateConfigRequest { ServiceId = 1, VersionNumber = "4.0.2", BitVersion = "x64" });
                var current = mobile.GetMobileAutomaticUpdateConfig(new GetMobileAutomaticUpdateConfigRequest { ServiceId = 1, VersionNumber = "4.1.0", BitVersion = "x64" });

                Assert.Equal("file:///opt/pelsazo/update-4.1.0-x64.zip", older);
                Assert.Equal(string.Empty, current);
            }
        }
    }
}
