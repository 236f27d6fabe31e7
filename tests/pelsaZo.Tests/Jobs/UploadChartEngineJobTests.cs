using pelsaZo.Application;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.emsWebApi.gateway;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.UploadChartEngine;
using System;
using System.Collections.Generic;
using System.Linq;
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
    }
}
