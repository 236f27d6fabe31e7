using pelsaZo.Application;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.emsWebApi.gateway;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.UploadChartEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Reflection;
using Xunit;

namespace pelsaZo.Tests.Jobs
{
    /// <summary>
    /// The upload engine as the close-chart screen and the chart list build it (a HandlerRepository
    /// over the chart service, the message box and the communication wrapper, the handlers of
    /// UploadChartConfiguration), stopped by the user before the Upload state. The Upload state
    /// shows the WPF progress window (ChartUploadStatusController), which does not run here, so
    /// no status controller is handed in.
    /// </summary>
    [Collection("Jobs")]
    public class UploadChartEngineJobTests
    {
        private readonly JobsFixture fixture;
        private readonly IChartService charts;

        public UploadChartEngineJobTests(JobsFixture fixture)
        {
            this.fixture = fixture;
            fixture.SignIn();
            charts = fixture.Resolve<IChartService>();
        }

        private HandlerResponse Upload(decimal prid, out HandlerConfiguration configuration)
        {
            var communication = Wrappers.Communications.GetInstanceOfEmsCommunication(fixture.Manager, fixture.Resolve<IGatewayController>());
            var handlerRepository = new HandlerRepository(null, charts, LogManager.GetLogger(LogType.File), fixture.Messages, communication);
            var engine = new UploadChartEngine.UploadChartEngine(new UploadChartConfiguration { Handlers = UploadChartConfiguration.GetUploadHandlers(handlerRepository) });
            var chart = charts.GetCharts.Single(c => c.ChartId == prid);
            configuration = new HandlerConfiguration { Chart = chart, LocalPrid = (int)chart.ChartId };
            return engine.Upload(configuration);
        }

        [Fact]
        public void UserStopsBeforeUpload_EngineEndsInError_AndTheChartStaysLocal()
        {
            var uploaded = fixture.Server.Store.Query("SELECT prid FROM charts").Count;
            var dispatch = fixture.Resolve<IDispatchService>();
            var incomplete = ChartListJobTests.StartChart(dispatch, new DispatchCallDetails { DispatchId = "U-1" }, 7);
            var withIssues = ChartListJobTests.StartChart(dispatch, new DispatchCallDetails { DispatchId = "U-2" }, 7);
            var status = OptiMobileContext.Current.ChartsPrintUploadStatus;
            // As PatientRecordController marks them: 2 = incomplete, 0 = complete.
            status[(int)incomplete] = 2;
            status[(int)withIssues] = 0;
            // The close-chart screen found errors in this one (CloseChartControllerRepository.UpdateWindowsValidationStatus).
            charts.UpdateWindowsValidationStatus(withIssues, -1);
            fixture.Messages.Answer = CustomDialogResult.No;
            try
            {
                // VerifyChartComplete asks about the incomplete chart; "No" ends the run there.
                fixture.Messages.Shown.Clear();
                var response = Upload(incomplete, out var configuration);
                Assert.Equal(UploadStateType.Error, response.NextState);
                Assert.False(response.UploadSuccess);
                Assert.Equal((int)incomplete, response.LocalPrid);
                Assert.Same(response, configuration.LastHandlerResponse);
                Assert.Contains("is incomplete", fixture.Messages.Shown.Single());

                // A complete chart passes on to VerifyLocalChartClosedWithoutErrors, which asks
                // about the close-chart errors; "No" ends the run there.
                fixture.Messages.Shown.Clear();
                response = Upload(withIssues, out configuration);
                Assert.Equal(UploadStateType.Error, response.NextState);
                Assert.False(response.UploadSuccess);
                Assert.Equal(-1, response.ServerPrid);
                Assert.Contains("still contains unresolved issues", fixture.Messages.Shown.Single());
            }
            finally
            {
                fixture.Messages.Answer = CustomDialogResult.Yes;
                status.Remove((int)incomplete);
                status.Remove((int)withIssues);
            }

            // Nothing went to the server; both charts stay local under their own ids, not uploaded or locked.
            Assert.Equal(uploaded, fixture.Server.Store.Query("SELECT prid FROM charts").Count);
            Assert.False(OptiMobileContext.Current.IsChartUploading);
            foreach (var prid in new[] { incomplete, withIssues })
            {
                Assert.False(charts.GetCharts.Single(c => c.ChartId == prid).IsLocked);
                Assert.Equal(DBNull.Value, fixture.Manager.ExecuteScalar("SELECT DT_UPLOADED FROM PR_MAIN WHERE PRID = @p0",
                    new List<DatabaseHelperParameter> { new DatabaseHelperParameter("@p0", prid) }));
            }
        }

        /// <summary>
        /// The status list names an open chart but not the one uploaded from the list (as
        /// PatientRecordController fills it from the open charts): that chart counts as incomplete
        /// and the user is asked, instead of the upload breaking off.
        /// </summary>
        [Fact]
        public void ChartTheStatusListDoesNotName_IsAskedAboutAsIncomplete()
        {
            var dispatch = fixture.Resolve<IDispatchService>();
            var open = ChartListJobTests.StartChart(dispatch, new DispatchCallDetails { DispatchId = "U-3" }, 7);
            var listed = ChartListJobTests.StartChart(dispatch, new DispatchCallDetails { DispatchId = "U-4" }, 7);
            var status = OptiMobileContext.Current.ChartsPrintUploadStatus;
            status[(int)open] = 0;
            fixture.Messages.Answer = CustomDialogResult.No;
            try
            {
                fixture.Messages.Shown.Clear();
                var response = Upload(listed, out _);
                Assert.Equal(UploadStateType.Error, response.NextState);
                Assert.Contains("is incomplete", fixture.Messages.Shown.Single());
            }
            finally
            {
                fixture.Messages.Answer = CustomDialogResult.Yes;
                status.Remove((int)open);
            }
        }
    

        /// <summary>
        /// The chart list marks each chart before print and upload from the service's validation
        /// rules (PatientRecordController over the tables LoadApplicationData reads): a required
        /// HPI makes only the chart without one incomplete.
        /// </summary>
        [Fact]
        public void RequiredFieldRule_MarksOnlyTheChartWithoutIt_Incomplete()
        {
            var dispatch = fixture.Resolve<IDispatchService>();
            var filled = ChartListJobTests.StartChart(dispatch, new DispatchCallDetails { DispatchId = "U-5" }, 7);
            var empty = ChartListJobTests.StartChart(dispatch, new DispatchCallDetails { DispatchId = "U-6" }, 7);
            fixture.Seed("UPDATE PR_MAIN SET HPI = 'Chest pain' WHERE PRID = @p0", filled);
            fixture.Seed("INSERT INTO TB_VALIDATION_FIELDS (ID, TABLE_NAME, COLUMN_NAME, NAME, DATA_TYPE, PAGE_ID) VALUES (9001, 'PR_MAIN', 'HPI', 'HPIREQUIRED', 'v', '3.1')");
            fixture.Seed("INSERT INTO TB_VALIDATION_RULES (ACTIVE, ID, FIELD_ID, ON_FAIL, DEFINE_ID, COMP_OP) VALUES (1, 9001, 9001, 'r', 0, 'IS NOT NULL')");
            var context = OptiMobileContext.Current;
            var previous = context.ValidationController;
            var status = context.ChartsPrintUploadStatus;
            var marked = status.Keys.ToList();
            try
            {
                context.ValidationController = fixture.Resolve<ValidationController>();
                context.ValidationController.LoadDataValidationRules();
                var readTable = typeof(ApplicationController).GetMethod("ReadTable", BindingFlags.NonPublic | BindingFlags.Static);
                context.PrintUploadValidationDataTables = new Collection<DataTable>(context.ValidationController.RequiredTables.Distinct()
                    .Select(t => (DataTable)readTable.Invoke(null, new object[] { fixture.Resolve<ILookupGateway>(), t })).ToList());

                typeof(PatientRecordController).GetMethod("ValidationChartForPrintUpload", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(fixture.Resolve<PatientRecordController>(), null);

                Assert.Equal(0, status[(int)filled]);
                Assert.Equal(2, status[(int)empty]);
            }
            finally
            {
                fixture.Seed("DELETE FROM TB_VALIDATION_RULES WHERE ID = 9001");
                fixture.Seed("DELETE FROM TB_VALIDATION_FIELDS WHERE ID = 9001");
                context.ValidationController.LoadDataValidationRules();
                context.ValidationController = previous;
                status.Keys.Except(marked).ToList().ForEach(k => status.Remove(k));
            }
        }
    }
}
