using pelsaZo.Application;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.emsWebApi.gateway;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Xunit;

namespace pelsaZo.Tests.Jobs
{
    /// <summary>
    /// The home screen's jobs: a chart started from a dispatch, the chart list, and what the
    /// chart list does with a chart (open, print, upload, delete), through the services and the
    /// communication wrapper the controllers call.
    /// </summary>
    [Collection("Jobs")]
    public class ChartListJobTests
    {
        private readonly JobsFixture fixture;
        private readonly IChartService charts;
        private readonly IDispatchService dispatch;
        private readonly Wrappers.Communications communication;

        public ChartListJobTests(JobsFixture fixture)
        {
            this.fixture = fixture;
            DataContext.Current = new DataContext(fixture.Database);
            charts = fixture.Resolve<IChartService>();
            dispatch = fixture.Resolve<IDispatchService>();
            communication = Wrappers.Communications.GetInstanceOfEmsCommunication(fixture.Manager, fixture.Resolve<IGatewayController>());
            OptiMobileContext.Current.CurrentUser = new User { UserId = 7, UserName = "medic" };
        }

        /// <summary>DispatchController.SaveChart's rows for a call (the columns the upload checks included).</summary>
        internal static decimal StartChart(IDispatchService dispatch, DispatchCallDetails call, decimal crew)
        {
            var prMain = dispatch.PRMainDetails;
            prMain["DISPID"] = call.DispatchId;
            prMain["SERVICE_ID"] = 1;
            prMain["CMDFAC_ID"] = 1;
            prMain["REGION_ID"] = 1;
            prMain["BASE_ID"] = 3;
            prMain["UNIT_ID"] = 10;
            prMain["PARTIAL_CHART"] = 0;
            prMain["CREW1"] = crew;
            prMain["DT_DISP"] = call.Dispatched ?? new DateTime(2024, 5, 1, 10, 1, 0);
            prMain["CC"] = "Fall";
            var ptMain = dispatch.GetTableRow("PT_MAIN");
            ptMain["LNAME"] = call.PatientLastName ?? "Ray";
            ptMain["FNAME"] = call.PatientFirstName ?? "Ann";
            var referring = dispatch.GetTableRow("PR_ADDRESS");
            referring["REFREC"] = 1;
            referring["ADDR1"] = call.ReferringAddress;
            var receiving = dispatch.GetTableRow("PR_ADDRESS");
            receiving["REFREC"] = 2;
            Assert.True(dispatch.SaveChart(prMain, referring, receiving, ptMain));
            return Convert.ToDecimal(prMain["PRID"]);
        }

        /// <summary>The device's CAD calls as the dispatch list receives them (Communications.RefreshCAD).</summary>
        private DataRow CadCall()
        {
            fixture.Seed("UPDATE MOBILEDB_INFO SET MACHINEID = 'TABLET-01'");
            DataTable cad = null;
            Wrappers.Communications.UpdatedCADDataEventHandler onCad = t => cad = t;
            communication.UpdatedCadData += onCad;
            try
            {
                communication.RefreshCAD(fixture.Manager, fixture.Resolve<IGatewayController>());
            }
            finally
            {
                communication.UpdatedCadData -= onCad;
            }
            return cad.Rows.Cast<DataRow>().Single();
        }

        [Fact]
        public void ChartFromDispatch_TakesTheCadCall_AndShowsInTheUsersChartList()
        {
            var call = dispatch.GetDispatchCallDetails(CadCall(), "1");
            Assert.Equal("24-0501", call.DispatchId);
            Assert.False(dispatch.GetDispatchDetailsFromPRMain(call.DispatchId));
            var prid = StartChart(dispatch, call, 7);

            Assert.True(dispatch.GetDispatchDetailsFromPRMain(call.DispatchId));
            var listed = charts.GetCharts.Single(c => c.ChartId == prid);
            Assert.Equal("24-0501", listed.DispatchId);
            Assert.Equal("Fall", listed.Complaint);
            Assert.False(listed.IsLocked);
            // Another crew's chart is not in this user's list.
            var others = StartChart(dispatch, new DispatchCallDetails { DispatchId = "X-1" }, 99);
            Assert.DoesNotContain(charts.GetCharts, c => c.ChartId == others);
        }

        /// <summary>
        /// Create Chart on the dispatch list: DispatchController from the registrar, with the rows
        /// its AttachModel loads (the service, CMDFAC and REGION; AttachModel itself names WPF's
        /// CollectionViewSource, which Mono cannot load), parses the CAD call (GetDispatchDetails)
        /// and saves its chart (SaveChart, as CreateChart runs it; the call is given a number of its
        /// own, so 24-0501 stays without a chart). The call's IFR and tail number (its unit
        /// registration) are on the chart's PR_MAIN. The controller's CAD list handler names WPF's
        /// Window too, so it is taken off the CAD updates afterwards.
        /// </summary>
        [Fact]
        public void ChartFromDispatch_KeepsTheCallsIfrAndTailNumber()
        {
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            var cad = CadCall();
            var controller = fixture.Resolve<DispatchController>();
            try
            {
                typeof(DispatchController).GetField("service", flags).SetValue(controller, dispatch.Services);
                typeof(DispatchController).GetField("cmdfac", flags).SetValue(controller, charts.GetTableRow("CMDFAC", new Dictionary<string, object>()));
                typeof(DispatchController).GetField("region", flags).SetValue(controller, charts.GetTableRow("REGION", new Dictionary<string, object>()));
                var model = new DispatchViewModel();
                model.SelectedDispatchCallDetail = controller.GetDispatchDetails(cad);
                model.SelectedDispatchCallDetail.DispatchId = "T-" + Guid.NewGuid().ToString("N").Substring(0, 6);
                typeof(DispatchController).GetMethod("SaveChart", flags).Invoke(controller, new object[] { model });
            }
            finally
            {
                communication.UpdatedCadData -= (Wrappers.Communications.UpdatedCADDataEventHandler)Delegate.CreateDelegate(typeof(Wrappers.Communications.UpdatedCADDataEventHandler), controller, "communication_UpdatedCADData");
            }

            var prid = ((TableRow)typeof(DispatchController).GetField("prMain", flags).GetValue(controller))["PRID"];
            var main = charts.GetTableRow("PR_MAIN", new Dictionary<string, object> { { "PRID", prid } });
            Assert.Equal(1m, main["IFR"].GetDecimal());
            Assert.Equal("N501PZ", main["TAIL_NUMBER"]);
        }

        [Fact]
        public void ChartList_OpensPrintsUploadsAndDeletesAChart()
        {
            var prid = StartChart(dispatch, new DispatchCallDetails { DispatchId = "24-0777", PatientLastName = "Ray" }, 7);

            // Open: the chart's patient.
            Assert.Equal("Ray", charts.GetPatientDetails(prid).LastName);

            // Print: the chart's print report as HTML, the document PrintPreviewController shows (its
            // PDF stops at the ABCpdf licence here).
            var html = communication.PrintChart((int)prid, 1, fixture.Manager);
            Assert.Contains("Ray", html);

            // Upload: the server keeps the chart; the chart is then marked uploaded and locked.
            communication.UploadChart((int)prid, fixture.Manager);
            Assert.True(communication.NewPrid > 0);
            Assert.Contains("<PRID>", (string)fixture.Server.Store.Single("SELECT xml FROM charts WHERE prid = @p0", communication.NewPrid)["xml"]);
            charts.SetUploadDate(prid, DateTime.Now);
            charts.LockChart(prid);
            Assert.True(charts.GetCharts.Single(c => c.ChartId == prid).IsLocked);

            // A chart without crew is refused by the upload's checks.
            var noCrew = StartChart(dispatch, new DispatchCallDetails { DispatchId = "24-0778" }, 7);
            fixture.Seed("UPDATE PR_MAIN SET CREW1 = NULL WHERE PRID = @p0", noCrew);
            Assert.Contains("crew", Assert.ThrowsAny<Exception>(() => communication.UploadChart((int)noCrew, fixture.Manager)).Message);

            // Delete (PatientRecordController.DeleteChart): the run and its rows go.
            charts.DeleteRow("PR_MAIN", " PRID = " + prid);
            charts.DeleteRow("PR_ADDRESS", " PRID = " + prid);
            Assert.DoesNotContain(charts.GetCharts, c => c.ChartId == prid);
            Assert.Empty(charts.GetDataTable("PR_ADDRESS", new System.Collections.Generic.Dictionary<string, object> { { "PRID", prid } }).Rows);
        }
    }
}
