using pelsaZo.Application;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Services;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.emsWebApi.gateway;
using pelsaZo.Framework;
using pelsaZo.Framework.Data;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.UploadChartEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace pelsaZo.Tests.Jobs
{
    /// <summary>
    /// Closing a chart from its window. The Close Chart button (ChartController.ShowCloseChartViewCommandExecute)
    /// is refused unless the service validates NEMSIS, which the home screen's PatientRecordController reads
    /// from the service's configuration; the close-chart screen stores its validation result; its "Lock and
    /// Upload Chart" command (CloseChartController.CompleteCommand) runs the upload engine, which uploads the
    /// chart, gives the local chart the server's number, closes it on the server and dates its upload. The
    /// chart and close-chart view models hold WPF types that Mono can't load, so those controllers' steps up
    /// to the engine's answer are called here in their order on the program's own
    /// CloseChartControllerRepository, HandlerRepository and engine, and the repository finds that the service
    /// keeps charts. What CompleteCommand does after the engine's answer (lock the kept chart, or delete it)
    /// is not run and the chart's lock is not checked: the method names CloseChartViewModel, whose
    /// WindowState field is WPF's, so Mono can't compile it.
    /// </summary>
    [Collection("Jobs")]
    public class CloseChartJobTests
    {
        private readonly JobsFixture fixture;
        private readonly IChartService charts;

        public CloseChartJobTests(JobsFixture fixture)
        {
            this.fixture = fixture;
            DataContext.Current = new DataContext(fixture.Database);
            charts = fixture.Resolve<IChartService>();
            // The user picked at sign-in, with the stored password that the server's close checks.
            OptiMobileContext.Current.CurrentUser = new User { UserId = 7, UserName = "medic", Password = fixture.Password };
            OptiMobileContext.Current.CurrentService = new Service { ServiceID = 1 };
        }

        /// <summary>
        /// The engine's repository without the upload's progress window (ChartUploadStatusController, a WPF
        /// dialog): its UploadChart runs the upload that the window's worker thread runs.
        /// </summary>
        private class WindowlessHandlerRepository : HandlerRepository, IHandlerRepository
        {
            private readonly Wrappers.Communications communication;
            private readonly IConnectionManager manager;

            public WindowlessHandlerRepository(IChartService charts, IMessageBoxService messages, Wrappers.Communications communication, IConnectionManager manager)
                : base(null, charts, LogManager.GetLogger(LogType.File), messages, communication)
            {
                this.communication = communication;
                this.manager = manager;
            }

            public new Exception UploadChart(int chartId, IView parentWindow)
            {
                try
                {
                    communication.UploadChart(chartId, manager);
                    return null;
                }
                catch (Exception exception)
                {
                    return exception;
                }
            }
        }

        [Fact]
        public void CloseChart_TheServiceValidatesNemsis_TheChartIsClosedOnTheServerUnderItsNumber()
        {
            // The home screen's chart list takes the service's settings as it starts; the Close Chart
            // button needs validation on. LoadApplicationData has read the tables whose PRID the upload moves.
            fixture.Resolve<PatientRecordController>();
            Assert.True(OptiMobileContext.Current.ValidateNEMSIS);
            OptiMobileContext.Current.MetadataTables = new Collection<Framework.Data.Metadata.TableMetadata>(fixture.Resolve<IMetadataProvider>().GetAllTables());
            var dispatch = fixture.Resolve<IDispatchService>();
            var earlier = ChartListJobTests.StartChart(dispatch, new DispatchCallDetails { DispatchId = "CL-1" }, 7);
            var prid = ChartListJobTests.StartChart(dispatch, new DispatchCallDetails { DispatchId = "CL-2" }, 7);

            // The close-chart screen found no errors (CloseChartControllerRepository.UpdateWindowsValidationStatus).
            charts.UpdateWindowsValidationStatus(prid, 1);
            // CompleteCommand's repository as the ControllerRegistrar builds it (its upload's window left out).
            var repository = new CloseChartControllerRepository(charts, new NemsisExportService(), fixture.Resolve<INemsisService>(), fixture.Manager,
                fixture.Resolve<IGatewayController>(), null, fixture.Resolve<IMessenger>(), fixture.Resolve<IAuthorizationGateway>(), fixture.Messages);
            var communication = Wrappers.Communications.GetInstanceOfEmsCommunication(fixture.Manager, fixture.Resolve<IGatewayController>());
            var engine = new UploadChartEngine.UploadChartEngine(new UploadChartConfiguration
            {
                Handlers = UploadChartConfiguration.GetUploadHandlers(new WindowlessHandlerRepository(charts, fixture.Messages, communication, fixture.Manager))
            });
            var status = OptiMobileContext.Current.ChartsPrintUploadStatus;
            status[(int)prid] = 0; // complete, as PatientRecordController marks it
            int serverPrid;
            try
            {
                var chart = repository.GetCurrentChart(prid);
                var response = engine.Upload(new HandlerConfiguration { Chart = chart, LocalPrid = (int)chart.ChartId });
                OptiMobileContext.Current.IsChartUploading = false;
                Assert.True(response.UploadSuccess);
                serverPrid = response.ServerPrid.Value;
                Assert.True(repository.KeepCharts);
            }
            finally
            {
                status.Clear();
            }

            Assert.Equal("Closed", fixture.Server.Store.Single("SELECT state FROM charts WHERE prid = @p0", serverPrid)["state"]);
            var closed = charts.GetCharts.Single(c => c.ChartId == serverPrid);
            Assert.Equal("CL-2", closed.DispatchId);
            Assert.NotEqual(DBNull.Value, fixture.Manager.ExecuteScalar("SELECT DT_UPLOADED FROM PR_MAIN WHERE PRID = @p0",
                new List<DatabaseHelperParameter> { new DatabaseHelperParameter("@p0", serverPrid) }));
            Assert.DoesNotContain(charts.GetCharts, c => c.ChartId == prid);
            Assert.False(charts.GetCharts.Single(c => c.ChartId == earlier).IsLocked);
        }

        /// <summary>
        /// A schema in the export's XSD folder (./XSD/3.4.0/, read by the NEMSIS library's stand-in) that wants
        /// eTimes.13 where the chart's document has its report, so the check names that element.
        /// </summary>
        private const string SchemaWantingDateAvailable =
            "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' targetNamespace='http://www.nemsis.org' elementFormDefault='qualified'>"
            + "<xs:element name='EMSDataSet'><xs:complexType><xs:sequence><xs:element name='eTimes.13' type='xs:dateTime'/></xs:sequence>"
            + "<xs:anyAttribute processContents='skip'/></xs:complexType></xs:element></xs:schema>";

        /// <summary>
        /// The close-chart screen's NEMSIS check on the registrar's CloseChartController: AttachModel takes the
        /// chart's datasets and versions and rejects a bad configuration, and Validate runs each version through
        /// the controller's repository (the screen's view model holds WPF types, so these steps are called here in
        /// that order). The message that names an element gets that element's path and field from the locations
        /// the program's start reads (LoadApplicationData).
        /// </summary>
        [Fact]
        public void CloseChartValidation_AMessageNamingAnElement_GivesThatElementsPathAndField()
        {
            fixture.Seed("INSERT OR REPLACE INTO TB_NEMSIS3_DATASET_CONFIG (DATASET, CURRENT_VERSION) VALUES ('EMS', '3.4.0')");
            fixture.Seed("INSERT OR REPLACE INTO TB_NEMSIS_VALIDATION_DATA_LOCATIONS (ID, NEMSIS3_ELEMENTNUMBER, PATH, DISP_NAME) VALUES (1, 'eTimes.13', 'Dispatch -> Times', 'Date Available')");
            fixture.LoadStartTables();
            var details = new ChartDetails { PRID = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "CL-3" }, 7) };
            var controller = fixture.Container.Resolve<CloseChartController, ChartDetails>(details);
            var repository = (ICloseChartControllerRepository)typeof(CloseChartController).GetField("_closeChartRepository", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(controller);
            var reports = repository.GetNemsisReports(details);
            repository.RejectInvalidNemsisConfigurations(reports.NemsisResultSets.Keys.ToList());

            var folder = Path.Combine("XSD", "3.4.0");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "EMSDataSet.xsd"), SchemaWantingDateAvailable);
            List<Application.ViewModels.ValidationSummaryRecord> results;
            try
            {
                results = reports.NemsisResultSets.SelectMany(set => set.Value.SelectMany(version => repository.GetNemsisValidationResults(details.PRID, 7, set.Key, version.Trim()))).ToList();
            }
            finally
            {
                Directory.Delete(folder, true);
            }

            var located = Assert.Single(results, r => r.Message.Contains("'eTimes.13'"));
            Assert.Equal("Dispatch -> Times", located.Path);
            Assert.Equal("Date Available", located.Field);
        }
    }
}
