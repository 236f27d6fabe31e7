using pelsaZo.Application;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Dynamic.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;

namespace pelsaZo.Tests.Jobs
{
    /// <summary>
    /// The dispatch group's pages opened on a stored chart show its choices: the unit list of page
    /// 1.1 and the grids of page 1.5.
    /// </summary>
    [Collection("Jobs")]
    public class DispatchPagesJobTests
    {
        private const BindingFlags Flags = BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly JobsFixture fixture;
        private readonly IChartService charts;

        public DispatchPagesJobTests(JobsFixture fixture)
        {
            this.fixture = fixture;
            fixture.SignIn();
            charts = fixture.Resolve<IChartService>();
        }

        /// <summary>
        /// The chart window on a stored chart (ChartController made by
        /// FollowupJobTests.ChartWithoutConstructor, its view model without its window): the rows
        /// its constructor loads first, the state gates ChartViewModel's constructor makes, the page
        /// groups, and the lookups its lookup thread loads (ChartControllerHelper.LoadLookupsInThread
        /// over DynamicLookupResource.xml).
        /// </summary>
        private ChartViewModel OpenChart(ChartDetails details, out ChartController chart, out Dictionary<string, ObservableCollection<DynamicTableDefinition>> pages,
            out Dictionary<string, TableRow> tables, out Dictionary<string, ObservableCollection<object>> lookups)
        {
            chart = FollowupJobTests.ChartWithoutConstructor(charts, details, out pages, out tables);
            tables["PR_MAIN"] = charts.GetTableRow("PR_MAIN", new Dictionary<string, object> { { "PRID", details.PRID } });
            tables["SERVICES"] = charts.GetTableRow("SERVICES", new Dictionary<string, object>());
            tables["TB_DATAPOINTS"] = charts.GetTableRow("TB_DATAPOINTS", new Dictionary<string, object>());
            var model = JobsFixture.WithoutWindow<ChartViewModel>();
            foreach (var bag in new[] { "Lookups", "Tables", "Properties", "Commands" })
            {
                typeof(ChartViewModel).GetProperty(bag).SetValue(model, new DynamicModel());
            }
            model.StateGateManager = new StateGateManager(Common.Logger.LogManager.GetLogger(Common.Logger.LogType.FileLogger));
            model.OnChangeHighlightProperty = (source, args, properties) => { };
            model.ChartDetails = details;
            model.PageGroups = new ObservableCollection<PageGroup>(pages.Keys.Select(g => new PageGroup { PageGroupId = g }));
            model.PageGroups.Single(g => g.PageGroupId == "1").Pages.Add(new Page { PageId = "1.1", PageGroupId = "1" });
            var dynamic = typeof(ChartController).BaseType;
            dynamic.GetProperty("ViewModel", Flags).SetValue(chart, model);
            lookups = (Dictionary<string, ObservableCollection<object>>)typeof(Framework.Controller).GetProperty("Lookups", Flags).GetValue(chart);
            fixture.LoadChartLookups(model, lookups, details, (string)dynamic.GetProperty("NemsisVersion", Flags).GetValue(chart));
            return model;
        }

        /// <summary>
        /// Page 1.1 opened as ChartController's DispatchView opens it (LoadPageGroup, then
        /// DispatchChartController.AttachEvent from the ControllerRegistrar), on the UI thread of the
        /// chart window (FilterUnitsByBaseSite works only on a thread with a Dispatcher), for a chart
        /// of base North: the unit list keeps North's unit and the unit not restricted to its base,
        /// and drops South's restricted unit. AttachEvent stops under Mono at its first weak
        /// listener; its last steps, PR_MAIN's listener (OnChangedPR_MAIN) and BASE_ID assigned to
        /// itself, are taken here, with the release reason row's listener (OnChanged_SaveTableRow).
        /// The PR_MAIN save the listener starts on a thread of its own stops under Mono at its USNG
        /// check, which names WPF's Window; nothing here reads it. Opening 1.1 again (its
        /// LoadPageGroup) saves no empty release reason row.
        /// </summary>
        [Fact]
        public void DispatchPage_ListsTheUnitsOfTheChartsBase()
        {
            fixture.Seed("INSERT OR REPLACE INTO BASES (ID, NAME) VALUES (501, 'North'), (502, 'South')");
            fixture.Seed("INSERT OR REPLACE INTO UNITS (UNIT_ID, UNIT_LOCAL_ID, BASE_ID, RESTRICT_UNIT_TO_BASE_SITE) VALUES (601, 61, 501, 1), (602, 62, 502, 1), (603, 63, 502, 0)");
            var details = new ChartDetails { PRID = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "U-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7) };
            var main = charts.GetTableRow("PR_MAIN", new Dictionary<string, object> { { "PRID", details.PRID } });
            main["BASE_ID"] = 501m;
            Assert.True(charts.SavePatientDetails(main, "SQL_PR_MAIN_ID", "PR_MAIN", "PRID"));
            var model = OpenChart(details, out var chart, out var pages, out var tables, out var lookups);
            model.CurrentView = model.PageGroups.Single(g => g.PageGroupId == "1").Pages.Single();
            var controller = fixture.Resolve<DispatchChartController>();

            Exception error = null;
            var window = new Thread(() =>
            {
                try
                {
                    Assert.NotNull(System.Windows.Threading.Dispatcher.CurrentDispatcher);
                    typeof(ChartController).BaseType.GetMethod("LoadPageGroup", Flags).Invoke(chart, new object[] { "1.1", model });
                    var stop = Record.Exception(() => controller.AttachEvent(tables, charts, model, pages, lookups));
                    Assert.True(stop?.GetBaseException() is NotImplementedException, stop?.ToString());
                    tables["PR_DISPO_RELEASE_REASON"].PropertyChanged += (PropertyChangedEventHandler)typeof(DispatchChartController).GetMethod("OnChanged_SaveTableRow", Flags).CreateDelegate(typeof(PropertyChangedEventHandler), controller);
                    tables["PR_MAIN"].PropertyChanged += (PropertyChangedEventHandler)typeof(DispatchChartController).GetMethod("OnChangedPR_MAIN", Flags).CreateDelegate(typeof(PropertyChangedEventHandler), controller);
                    tables["PR_MAIN"]["BASE_ID"] = tables["PR_MAIN"]["BASE_ID"];
                    typeof(ChartController).BaseType.GetMethod("LoadPageGroup", Flags).Invoke(chart, new object[] { "1.1", model });
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            window.Start();
            window.Join();
            Assert.Null(error);

            var units = lookups["UNIT"].Cast<LookupValue>().Select(u => u.Value.GetDecimal()).ToList();
            Assert.Contains(601m, units);
            Assert.Contains(603m, units);
            Assert.DoesNotContain(602m, units);
            Func<long> emptyReasons = () => (long)fixture.Manager.ExecuteScalar("SELECT COUNT(*) FROM PR_DISPO_RELEASE_REASON WHERE PRID = @p0 AND ID IS NULL", new List<DatabaseHelperParameter> { new DatabaseHelperParameter("@p0", details.PRID) });
            SpinWait.SpinUntil(() => emptyReasons() > 0, TimeSpan.FromSeconds(2));
            Assert.Equal(0L, emptyReasons());
        }

        /// <summary>
        /// Page 1.5 opened as ChartController's ReferringReceivingView opens it: the
        /// ReferringReceivingController the registrar builds for the chart, attached to a new view
        /// model with the chart's PR_MAIN, tables and lookups, after the program's start has read the
        /// tables the page looks places up in (ApplicationController.LoadApplicationData). AttachModel
        /// stops under Mono at its first weak listener, after the page's lists and combo boxes are made.
        /// </summary>
        private ReferringReceivingViewModel OpenReferringReceiving(ChartDetails details, out TableRow main)
        {
            fixture.LoadStartTables();
            var chartModel = OpenChart(details, out _, out _, out var tables, out var lookups);
            var page = new ReferringReceivingViewModel();
            var controller = fixture.Container.Resolve<ReferringReceivingController, ChartDetails, Framework.IView>(details, null);
            var stop = Record.Exception(() => controller.AttachModel(page, tables["PR_MAIN"], chartModel, tables, lookups));
            Assert.True(stop?.GetBaseException() is NotImplementedException, stop?.ToString());
            main = tables["PR_MAIN"];
            return page;
        }

        /// <summary>
        /// The scene grid and the destination grid picked on page 1.5 (its combo boxes'
        /// Tables.PR_MAIN.SCENEGRIDREFVALUE and DESTGRIDRECVALUE), saved, are selected again when
        /// the chart is opened anew. The save is the PR_MAIN case of the page's SaveTableRowThread,
        /// taken here: its USNG check names WPF's Window, which Mono cannot load, so the grid's name
        /// is stored as SCENEGRID as it stores it, and the row saved through the page's service.
        /// </summary>
        [Fact]
        public void GridsPickedOnTheReferringReceivingPage_AreSelectedAgainOnReopen()
        {
            fixture.Seed("INSERT OR REPLACE INTO TB_SCENEGRID (ID, NAME) VALUES (31, 'North 4'), (32, 'South 2')");
            var details = new ChartDetails { PRID = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "G-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7) };
            var page = OpenReferringReceiving(details, out var main);
            var grids = page.Tables.GetValue<DynamicModel>("PR_MAIN");
            var choices = page.Lookups.GetValue<ObservableCollection<object>>("SCENEGRID").Cast<LookupValue>().ToList();
            grids.SetValue("SCENEGRIDREFVALUE", choices.Single(g => g.Display == "North 4"));
            grids.SetValue("DESTGRIDRECVALUE", choices.Single(g => g.Display == "South 2"));
            main["SCENEGRID"] = grids.GetValue<LookupValue>("SCENEGRIDREFVALUE").Display;
            Assert.True(fixture.Resolve<IReferringReceivingService>().SaveTableRow(main, "PR_MAIN", "SQL_PR_MAIN_ID", null));

            grids = OpenReferringReceiving(details, out _).Tables.GetValue<DynamicModel>("PR_MAIN");
            Assert.Equal("North 4", grids.GetValue<LookupValue>("SCENEGRIDREFVALUE")?.Display);
            Assert.Equal("South 2", grids.GetValue<LookupValue>("DESTGRIDRECVALUE")?.Display);
        }
    }
}
