/*
 * Tests four jobs against the shared "Jobs" fixture: the chart's NEMSIS export, saving EKG-import
 * vitals and attachments, the support ticket, and the ER chat. xUnit builds a new instance for
 * each test, so the constructor signs in and starts a fresh chart each time, and every test works
 * on that chart's PRID. The export, EKG and support tests resolve services from the fixture and
 * read results back through the same services or the fixture's server store. The chat tests call a
 * RestClient with the URL and key from the app settings.
 */
using Newtonsoft.Json;
using pelsaZo.Application;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Services;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.emsWebApi.gateway;
using pelsaZo.emsWebApi.gateway.Requests;
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using Xunit;

namespace pelsaZo.Tests.Jobs
{
    /// <summary>
    /// The chart's NEMSIS export, the EKG import into the chart, a support ticket and the ER chat,
    /// through the services, stand-ins and server calls their controllers use.
    /// </summary>
    [Collection("Jobs")]
    public class ExportEkgSupportChatJobTests
    {
        /// <summary>
        /// Shared by every class in the "Jobs" collection; it gives service resolution, seeding,
        /// sign-in and the server store.
        /// </summary>
        private readonly JobsFixture fixture;
        /// <summary>
        /// The number StartChart gives the chart started for the current test.
        /// </summary>
        private readonly decimal prid;

        public ExportEkgSupportChatJobTests(JobsFixture fixture)
        {
            this.fixture = fixture;
            fixture.SignIn();
            // The dispatch id is "E-" plus the first six hex characters of a new GUID, so repeated
            // runs do not reuse one dispatch.
            prid = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "E-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7);
        }

        [Fact]
        public void NemsisExport_ListsTheChartsDatasets_AndExportsOnlyAChartThatExists()
        {
            // OR REPLACE lets this seed run again for each test without failing on a conflicting
            // row.
            fixture.Seed("INSERT OR REPLACE INTO TB_NEMSIS3_DATASET_CONFIG (DATASET, CURRENT_VERSION) VALUES ('EMS', '3.4.0')");
            var nemsis = fixture.Resolve<INemsisService>();

            // CloseChartController: the datasets of the chart and their versions.
            var reports = nemsis.GetNemsisReports(new ChartDetails { PRID = prid });
            // The EMS dataset must list exactly one version, the one seeded.
            Assert.Equal(new[] { "3.4.0" }, reports.NemsisResultSets["EMS"]);
            Assert.Contains("Generating NEMSIS EMS-3.4.0 XML Export", reports.NemsisReports);

            // The export writes the chart's rows; without XSD/schematron files it warns that they were not checked.
            var export = new NemsisExportService();
            var results = export.Export((int)prid, "EMS", "3.4.0", 1, 7, nemsis);
            Assert.DoesNotContain(results, r => r.ResultType == Application.ViewModels.GenerationLoggerMessageType.Error);
            // No chart exists under 999999, so the export returns its failure as an Error result
            // instead of throwing.
            var missing = export.Export(999999, "EMS", "3.4.0", 1, 7, nemsis);
            Assert.Contains(missing, r => r.ResultType == Application.ViewModels.GenerationLoggerMessageType.Error);
        }

        [Fact]
        public void EkgImport_ReadsTheServicesImportSettings_AndSavesTheMonitorsVitalsAndReportToTheChart()
        {
            // The row count asserted below expects exactly these two event rows.
            fixture.Seed("INSERT INTO SERVICE_MDT_ZOLL_EVENTS (EVENT_ID, EVENT_VALUE, VS_IMPORT_INTERVAL) VALUES (17, 1, NULL), (-1, 1, 60)");

            // LoadApplicationData: what the monitor import (lorvaNix) is given.
            var settings = ApplicationController.ReadEkgImportDataSet(fixture.Resolve<ILookupGateway>());
            // The names are compared as a sequence, so the dataset's table order matters as well
            // as its contents.
            Assert.Equal(new[] { "SERVICE_EKG_CONFIG_OPTIONS", "SERVICE_MDT_EKGIMPORT_EVENTS", "SERVICE_MDT_EKGIMPORT_REPORTS", "SERVICE_MDT_ZOLL_EVENTS", "SERVICE_MDT_ZOLL_REPORTS" },
                settings.Tables.Cast<DataTable>().Select(t => t.TableName));
            Assert.Equal(2, settings.Tables["SERVICE_MDT_ZOLL_EVENTS"].Rows.Count);
            // The service id comes back as the string "1"; the support test expects the same
            // service as 1m.
            Assert.Equal("1", ApplicationController.GetCurrentServiceID());

            // EKGImportController.SaveProcedureVitals and EkgReportImportCommand: one event, one report.
            var log = fixture.Resolve<IActivityLogService>();
            var vitals = log.GetTableRow("PR_VITALS", true);
            vitals["PRID"] = prid;
            vitals["ISEKGIMPORT"] = 1;
            vitals["VS_HR"] = 92;
            vitals["DT"] = DateTime.Today.AddHours(10).AddMinutes(11);
            // The save writes the new key back into the row, which the next assertion reads.
            log.SaveTable(vitals, "PR_VITALS", "SQL_PR_VITALS_ID", "SQL_PR_VITALS_ID");
            Assert.True(vitals["SQL_PR_VITALS_ID"].GetDecimal() > 0);
            var report = log.GetTableRow("PR_BLOB", true);
            report["NAME"] = "70-12lead.png";
            report["CONTENTS"] = new byte[] { 137, 80, 78, 71 };
            // COALESCE makes an empty PR_BLOB give 0 + 1 = 1; if the highest id is 41, the new row
            // gets 42.
            report["ID"] = log.GetMaxID("select COALESCE(max(id),0) from PR_BLOB") + 1;
            report["PRID"] = prid;
            report["UPLOADED_BY"] = 7;
            report["UPLOADED_DT"] = DateTime.Now;
            // This matches the four bytes stored in CONTENTS.
            report["FILE_SIZE"] = 4;
            report["ISEKGIMPORT"] = 1;
            report["DELETED"] = 0;
            log.SaveTable(report, "PR_BLOB", "SQL_PR_BLOB_ID", null);

            var charts = fixture.Resolve<IChartService>();
            // Single fails unless the fresh chart has exactly one EKG-import attachment.
            var attachment = charts.GetEkgImportAttachment(prid).Single();
            Assert.Equal("70-12lead.png", attachment.Name);
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, charts.GetAttachmentContent(attachment.Id));
            // After the delete, the same query must return nothing.
            charts.DeleteEkgImportAttachment(attachment.Id, 1, 7, DateTime.Now);
            Assert.Empty(charts.GetEkgImportAttachment(prid));
        }

        [Fact]
        public void SupportTicket_IsCheckedKeptAndSentWithTheErrorLog()
        {
            var support = fixture.Resolve<Application.Services.Interfaces.ISupportService>();
            var ticket = new Support { QuestionOrProblem = "Printer does not print" };
            // The validators return a message, or string.Empty once the field is valid.
            Assert.Equal("Select PreferredContact Option.", ticket.ValidatePreferredOption());
            // Single throws unless exactly one contact option is named "E-mail".
            ticket.ContactOption = support.GetContactOptions().Single(o => o.PreferredContactOptionName == "E-mail");
            Assert.Equal("Please fill Email Address.", ticket.ValidateEmailAddress());
            ticket.EmailAddress = "medic@example.org";
            Assert.Equal(string.Empty, ticket.ValidateEmailAddress());

            // SupportController.SubmitTicket: kept for the service, then sent to the server.
            Assert.True(support.SaveSupportTicket(OptiMobileContext.Current.CurrentUser, ticket));
            // Saving sets the service id, which becomes DefineId in the request below.
            Assert.Equal(1m, support.ServiceId);
            var communication = Wrappers.Communications.GetInstanceOfEmsCommunication(fixture.Manager, fixture.Resolve<IGatewayController>());
            // The returned ticket number is the key used to find the stored ticket on the server.
            var number = communication.SubmitSupportTicket(
                new SubmitSupportTicketRequest { ContactMethod = "email", DefineId = (int)support.ServiceId, DeviceId = "TABLET-01", Question = ticket.QuestionOrProblem, Email = ticket.EmailAddress, RequestorId = 7 },
                new AttachFileToSupportTicketRequest { FileName = "ApplicationErrorLog.txt", FileContent = new byte[] { 65 } });
            Assert.True(number > 0);
            // The ticket's stored data must carry the question text.
            Assert.Contains("Printer does not print", (string)fixture.Server.Store.Single("SELECT data FROM tickets WHERE ticket_id = @p0", number)["data"]);
        }

        [Fact]
        public void ErChat_SendsAMessageForTheChart_AndReadsItBackWithItsCount()
        {
            // Both the endpoint and the Basic credentials come from the configuration file.
            string url = ConfigurationManager.AppSettings["RestAPIURL"], key = ConfigurationManager.AppSettings["EncodedBasicKey"];
            var client = new RestClient();

            // ERMobileChatController.SendChatCommand, then GetMsgDetails.
            client.PostMobileMessage(prid.ToString(), "ETA 10 minutes", "12", url, key);
            // The response JSON wraps the messages in value; Single asserts the fresh chart has
            // exactly one.
            var messages = JsonConvert.DeserializeObject<MessageRsp>(client.GetMobileMessage(prid.ToString(), url, key)).value;
            Assert.Equal("ETA 10 minutes", messages.Single().MESSAGE);
            // The decimal PRID is cast to long to compare with the message's PRID.
            Assert.Equal((long)prid, messages.Single().PRID);

            // The chart list's chat count (ChartGateway.GetCharts with the hospital dashboard).
            var summary = JsonConvert.DeserializeObject<PatientRsp>(client.SummarySearchByPRID((long)prid, url, key));
            // This checks only that the summary deserializes.
            Assert.NotNull(summary);

            // Without the user's key the chat service refuses.
            Assert.ThrowsAny<Exception>(() => client.GetMobileMessage(prid.ToString(), url, "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("medic:wrong"))));
        }

        /// <summary>
        /// ERMobileChatController.SendChatCommand with a patient's name outside Latin-1: the server
        /// keeps the message as typed.
        /// </summary>
        [Fact]
        public void ErChat_AMessageWithLettersOutsideLatin1_ReachesTheServerAsTyped()
        {
            string url = ConfigurationManager.AppSettings["RestAPIURL"], key = ConfigurationManager.AppSettings["EncodedBasicKey"];
            var client = new RestClient();

            // The posted text must come back with every character unchanged.
            client.PostMobileMessage(prid.ToString(), "Patient Łukasz Wójcik, ETA 5 minutes", "12", url, key);
            Assert.Equal("Patient Łukasz Wójcik, ETA 5 minutes", JsonConvert.DeserializeObject<MessageRsp>(client.GetMobileMessage(prid.ToString(), url, key)).value.Single().MESSAGE);
        }
    }
}
