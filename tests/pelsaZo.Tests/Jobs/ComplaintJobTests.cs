using pelsaZo.Application;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Xunit;

namespace pelsaZo.Tests.Jobs
{
    /// <summary>
    /// The chief complaint page (CCSCHPIViewControl, page 3.1). CCSCHPIController holds WPF types,
    /// so its steps are taken here in its order: the chart's PR_MAIN row as ChartController opens it,
    /// the row on the view model's Tables as AttachModel puts it, and SaveMainRecordTableRowThread's
    /// save on a change.
    /// </summary>
    [Collection("Jobs")]
    public class ComplaintJobTests
    {
        private readonly JobsFixture fixture;

        public ComplaintJobTests(JobsFixture fixture)
        {
            this.fixture = fixture;
            fixture.SignIn();
        }

        [Fact]
        public void SecondaryComplaint_TypedOnThePage_IsSavedToPrMain()
        {
            var prid = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "S-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7);
            var charts = fixture.Resolve<IChartService>();
            var byPrid = new Dictionary<string, object> { { "PRID", prid } };
            var main = charts.GetTableRow("PR_MAIN", byPrid);
            var model = new CCSCHPIViewModel();
            model.Tables.AddTableProperty("PR_MAIN", main);

            // The text box's binding Tables.PR_MAIN.SECC, through the property the binding finds.
            var page = model.Tables.GetValue<DynamicModel>("PR_MAIN");
            var secc = TypeDescriptor.GetProperties(page)["SECC"];
            Assert.NotNull(secc);
            secc.SetValue(page, "Nausea");

            Assert.True(fixture.Resolve<ICCSCHPIService>().SaveMainDetails(main, "SQL_PR_MAIN_ID", "PR_MAIN", "SQL_PR_MAIN_ID"));
            Assert.Equal("Nausea", charts.GetTableRow("PR_MAIN", byPrid)["SECC"]);
        }

        /// <summary>
        /// Page 3.1 opened as ChartController's CCSCHPIView opens it: the registrar's
        /// CCSCHPIController attached to a new view model with the chart's rows. Under Mono
        /// AttachModel stops at its first weak listener; its steps on the rows after it are taken
        /// here: its three listeners (PR_MAIN, PR_INJURY_LOCATION, PR_DISPO_INSTRUCTIONS, each for
        /// every change) and ChangeVisibility_PR_DISPO_INSTRUCTIONS, which clears the instructions'
        /// description through the view model (no instruction 3 picked). A chief complaint typed
        /// in the page's text box (Tables.PR_MAIN.CC) is then saved by the PR_MAIN listener, with
        /// the receiving type and ID page 1.5 put on the chart's row.
        /// </summary>
        [Fact]
        public void ChiefComplaint_TypedOnTheOpenedPage_IsSaved()
        {
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            var prid = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "C-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7);
            var charts = fixture.Resolve<IChartService>();
            var byPrid = new Dictionary<string, object> { { "PRID", prid } };
            var tables = new Dictionary<string, TableRow>
            {
                { "PR_MAIN", charts.GetTableRow("PR_MAIN", byPrid) },
                { "SERVICES", charts.GetTableRow("SERVICES", new Dictionary<string, object>()) },
                { "TB_DATAPOINTS", charts.GetTableRow("TB_DATAPOINTS", new Dictionary<string, object>()) }
            };
            tables["PR_MAIN"]["REC_TYPE"] = 2;
            tables["PR_MAIN"]["REC_ID"] = 44m;
            var chart = JobsFixture.WithoutWindow<ChartViewModel>();
            chart.ChartDetails = new ChartDetails { PRID = prid };
            chart.OnChangeHighlightProperty = (source, args, properties) => { };
            OptiMobileContext.Current.ChartViewModels[chart] = prid;
            try
            {
                var model = new CCSCHPIViewModel();
                var controller = fixture.Container.Resolve<CCSCHPIController, IView>(null);
                var error = Record.Exception(() => controller.AttachModel(model, tables["PR_MAIN"]["PTID"].GetDecimal(), prid, tables));
                Assert.True(error?.GetBaseException() is NotImplementedException, error?.ToString());
                foreach (var listener in new Dictionary<string, string> { { "PR_MAIN", "OnChangedPR_Main" }, { "PR_INJURY_LOCATION", "OnChangedPR_INJURY_LOCATION" }, { "PR_DISPO_INSTRUCTIONS", "OnChangedPR_DISPO_INSTRUCTIONS" } })
                {
                    tables[listener.Key].PropertyChanged += (PropertyChangedEventHandler)typeof(CCSCHPIController).GetMethod(listener.Value, flags).CreateDelegate(typeof(PropertyChangedEventHandler), controller);
                }
                typeof(CCSCHPIController).GetMethod("ChangeVisibility_PR_DISPO_INSTRUCTIONS", flags).Invoke(controller, null);

                var page = model.Tables.GetValue<DynamicModel>("PR_MAIN");
                TypeDescriptor.GetProperties(page)["CC"].SetValue(page, "Chest pain");
                var saved = charts.GetTableRow("PR_MAIN", byPrid);
                Assert.Equal("Chest pain", saved["CC"]);
                Assert.Equal(2m, saved["REC_TYPE"].GetDecimal());
                Assert.Equal(44m, saved["REC_ID"].GetDecimal());
                GC.KeepAlive(controller);
            }
            finally
            {
                OptiMobileContext.Current.ChartViewModels.TryRemove(chart, out _);
            }
        }

        /// <summary>
        /// Code settings read as numbers (AsScalar&lt;int?&gt;). The CC/HPI page attached
        /// (CCSCHPIController.AttachModel, resolved from the ControllerRegistrar) for a chart whose
        /// outcome is a NEMSIS disposition shows the disposition instructions; AttachModel stops
        /// later at its first weak listener, which Mono lacks. A response code's ALS assessment is
        /// read as the chart reads it. The home screen's dispatch filters
        /// (DispatchController) are both on for the service's UNIT_BASE_FILTER 3.
        /// </summary>
        [Fact]
        public void CodeSettings_CcHpiForAChartWithAnOutcome_AndTheDispatchFilters()
        {
            var prid = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "N-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7);
            fixture.Seed("INSERT OR REPLACE INTO TB_PROUTCOME (ID, NAME, NEMSIS3) VALUES (960, 'Treated, transported', 1)");
            var main = fixture.Resolve<IChartService>().GetTableRow("PR_MAIN", new Dictionary<string, object> { { "PRID", prid } });
            main["OUTCOME"] = 960;
            var chart = JobsFixture.WithoutWindow<ChartViewModel>();
            chart.ChartDetails = new ChartDetails { PRID = prid };
            OptiMobileContext.Current.ChartViewModels[chart] = prid;
            var model = new CCSCHPIViewModel();
            try
            {
                var controller = fixture.Container.Resolve<CCSCHPIController, IView>(null);
                var error = Record.Exception(() => controller.AttachModel(model, main["PTID"].GetDecimal(), prid, new Dictionary<string, TableRow> { { "PR_MAIN", main } }));
                Assert.True(error == null || error.GetBaseException() is NotImplementedException, error?.ToString());
                Assert.True(model.ISVISIBLEINSTRUCTIONSASPERNEMSIS3);
            }
            finally
            {
                OptiMobileContext.Current.ChartViewModels.TryRemove(chart, out _);
            }

            // The chart's ALS assessment for a response code (IChartService.GetAlsAssess, as the
            // complaint page reads it when the service bills ALS by response code).
            fixture.Seed("INSERT OR REPLACE INTO TB_PRRESPONSE_CODES (ID, NAME, ALS) VALUES (970, 'Emergent', 3)");
            Assert.Equal(3m, fixture.Resolve<IChartService>().GetAlsAssess(970));

            fixture.Seed("UPDATE SERVICE_MDT_CONFIG SET UNIT_BASE_FILTER = 3");
            try
            {
                var dispatch = fixture.Resolve<DispatchController>();
                Assert.True(dispatch.IsDefaultUnitFilterEnabled());
                Assert.True(dispatch.IsDefaultBaseFilterEnabled());
            }
            finally
            {
                fixture.Seed("UPDATE SERVICE_MDT_CONFIG SET UNIT_BASE_FILTER = 0");
            }
        }
    }
}
