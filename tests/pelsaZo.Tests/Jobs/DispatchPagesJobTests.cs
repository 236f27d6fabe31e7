using log4net.Appender;
using log4net.Config;
using log4net.Core;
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
using System.Xml;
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
        /// Page 1.1 opened as in the test above, and a unit disposition then picked (PR_DISPO's
        /// UNIT_DISPOSITION) while another of the page's saves runs, which holds the static
        /// threadCount the page's saves share (held here): the save OnChanged_SaveTableRow starts
        /// for the row (SaveTableRowThread) stores the pick.
        /// </summary>
        [Fact]
        public void DispositionPickedWhileAnotherSaveRuns_IsStored()
        {
            var details = new ChartDetails { PRID = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "S-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7) };
            var model = OpenChart(details, out var chart, out var pages, out var tables, out var lookups);
            var controller = fixture.Resolve<DispatchChartController>();
            Exception error = null;
            var window = new Thread(() =>
            {
                try
                {
                    typeof(ChartController).BaseType.GetMethod("LoadPageGroup", Flags).Invoke(chart, new object[] { "1.1", model });
                    var stop = Record.Exception(() => controller.AttachEvent(tables, charts, model, pages, lookups));
                    Assert.True(stop?.GetBaseException() is NotImplementedException, stop?.ToString());
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            window.Start();
            window.Join();
            Assert.Null(error);

            tables["PR_DISPO"]["UNIT_DISPOSITION"] = 4227001m;
            var saves = typeof(DispatchChartController).GetField("threadCount", BindingFlags.NonPublic | BindingFlags.Static);
            saves.SetValue(null, 1);
            try
            {
                typeof(DispatchChartController).GetMethod("SaveTableRowThread", Flags).Invoke(controller, new object[] { tables["PR_DISPO"] });
            }
            finally
            {
                saves.SetValue(null, 0);
            }
            Assert.Equal(4227001m, charts.GetTableRow("PR_DISPO", new Dictionary<string, object> { { "PRID", details.PRID } })["UNIT_DISPOSITION"].GetDecimal());
        }

        /// <summary>
        /// Page 1.5 opened as ChartController's ReferringReceivingView opens it: the
        /// ReferringReceivingController the registrar builds for the chart, attached to a new view
        /// model with the chart's PR_MAIN, tables and lookups, after the program's start has read the
        /// tables the page looks places up in (ApplicationController.LoadApplicationData) and the
        /// chart has loaded its page groups' tables after its lookups (LoadAllTableData's
        /// LoadTable). AttachModel stops under Mono at its first weak listener, after the page's
        /// lists and combo boxes are made; that listener stays on the controller's list,
        /// unregistered, and is dropped here, so the handlers' own removals of it pass.
        /// </summary>
        private ReferringReceivingViewModel OpenReferringReceiving(ChartDetails details, out TableRow main, out ReferringReceivingController controller, out Dictionary<string, TableRow> tables)
        {
            fixture.LoadStartTables();
            var chartModel = OpenChart(details, out var chart, out _, out var chartTables, out var lookups);
            typeof(ChartController).BaseType.GetMethod("LoadTable", Flags).Invoke(chart, new object[] { null });
            var page = new ReferringReceivingViewModel();
            var attached = fixture.Container.Resolve<ReferringReceivingController, ChartDetails, Framework.IView>(details, null);
            var stop = Record.Exception(() => attached.AttachModel(page, chartTables["PR_MAIN"], chartModel, chartTables, lookups));
            Assert.True(stop?.GetBaseException() is NotImplementedException, stop?.ToString());
            DropListeners(attached);
            controller = attached;
            tables = chartTables;
            main = chartTables["PR_MAIN"];
            return page;
        }

        /// <summary>
        /// The weak listeners the page's handlers put back, left on the controller's list unregistered
        /// (Mono), dropped, so the next handler's own removals of them pass.
        /// </summary>
        private static void DropListeners(Framework.Controller controller)
        {
            ((System.Collections.IList)typeof(Framework.Controller).GetField("propertyChangedListeners", Flags).GetValue(controller)).Clear();
        }

        /// <summary>
        /// The page's row of the table and the page's handler of its changes on it, as AttachModel's
        /// AddEventListener attaches it (its weak listeners stop under Mono).
        /// </summary>
        private static TableRow Listen(ReferringReceivingController controller, string table, string handler)
        {
            var row = ((Dictionary<string, TableRow>)typeof(ReferringReceivingController).GetField("_tables", Flags).GetValue(controller))[table];
            row.PropertyChanged += (PropertyChangedEventHandler)typeof(ReferringReceivingController).GetMethod(handler, Flags).CreateDelegate(typeof(PropertyChangedEventHandler), controller);
            return row;
        }

        /// <summary>
        /// The errors written to the FileOnly log while the action runs: a row's listener that throws
        /// is logged there by the row's event (WeakEvent.Raise). The log is held in memory meanwhile,
        /// as a log4net configuration of the program would hold it.
        /// </summary>
        private static LoggingEvent[] ErrorsLogged(Action action)
        {
            var xml = new XmlDocument();
            xml.LoadXml("<log4net><appender name='Page' type='log4net.Appender.MemoryAppender' /><logger name='PageLogger'><level value='ALL' /><appender-ref ref='Page' /></logger></log4net>");
            XmlConfigurator.Configure(xml.DocumentElement);
            var appender = (MemoryAppender)((log4net.Repository.Hierarchy.Logger)log4net.LogManager.GetLogger("PageLogger").Logger).GetAppender("Page");
            var logs = new Common.Logger.LogManager();
            logs.TryAdd(Common.Logger.LogType.FileOnly, "PageLogger");
            try
            {
                action();
            }
            finally
            {
                logs.TryRemove(Common.Logger.LogType.FileOnly);
            }
            return appender.GetEvents().Where(e => e.Level >= Level.Error).ToArray();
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
            var page = OpenReferringReceiving(details, out var main, out _, out _);
            var grids = page.Tables.GetValue<DynamicModel>("PR_MAIN");
            var choices = page.Lookups.GetValue<ObservableCollection<object>>("SCENEGRID").Cast<LookupValue>().ToList();
            grids.SetValue("SCENEGRIDREFVALUE", choices.Single(g => g.Display == "North 4"));
            grids.SetValue("DESTGRIDRECVALUE", choices.Single(g => g.Display == "South 2"));
            main["SCENEGRID"] = grids.GetValue<LookupValue>("SCENEGRIDREFVALUE").Display;
            Assert.True(fixture.Resolve<IReferringReceivingService>().SaveTableRow(main, "PR_MAIN", "SQL_PR_MAIN_ID", null));

            grids = OpenReferringReceiving(details, out _, out _, out _).Tables.GetValue<DynamicModel>("PR_MAIN");
            Assert.Equal("North 4", grids.GetValue<LookupValue>("SCENEGRIDREFVALUE")?.Display);
            Assert.Equal("South 2", grids.GetValue<LookupValue>("DESTGRIDRECVALUE")?.Display);
        }

        /// <summary>
        /// Page 1.5 opened on a chart with a stored destination basis: AttachModel's last steps, the
        /// basis list assigned to itself with the page's listener on it (OnPR_DESTINATIONBASISChanged,
        /// which saves the list and hands it to the chart's PR_DESTINATION_BASIS row), log no error;
        /// a second basis picked on the page (its list box, Tables.PR_DESTINATION_BASIS.DESTBASISVALUE)
        /// is saved, and the list read back lands in the chart's row, which the chart loads with page
        /// group 1's tables.
        /// </summary>
        [Fact]
        public void ReferringReceivingPage_OpensWithoutAnError_AndADestinationBasisPickedReachesTheChart()
        {
            fixture.Seed("INSERT OR REPLACE INTO TB_DESTBASIS (ID, NAME) VALUES (21, 'Closest facility'), (22, 'Specialty resource')");
            var details = new ChartDetails { PRID = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "B-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7) };
            fixture.Seed("INSERT INTO PR_DESTINATION_BASIS (ID, PRID) VALUES (21, @p0)", details.PRID);
            ReferringReceivingViewModel page = null;
            ReferringReceivingController controller = null;
            Dictionary<string, TableRow> tables = null;
            var errors = ErrorsLogged(() =>
            {
                page = OpenReferringReceiving(details, out _, out controller, out tables);
                var basis = Listen(controller, "PR_DESTINATION_BASIS", "OnPR_DESTINATIONBASISChanged");
                basis["ID"] = basis["ID"];
            });
            Assert.True(errors.Length == 0, string.Join(Environment.NewLine, errors.Select(e => e.RenderedMessage + " " + e.ExceptionObject)));

            var choices = page.Lookups.GetValue<ObservableCollection<object>>("DESTBASIS").Cast<LookupValue>();
            page.Tables.GetValue<DynamicModel>("PR_DESTINATION_BASIS").SetValue<System.Collections.IEnumerable>("DESTBASISVALUE", choices.ToList());
            Assert.Equal("21,22,", tables["PR_DESTINATION_BASIS"]["ID"]);
        }

        /// <summary>
        /// Page 1.5 on a chart with two stored destination bases: one taken off the page's list
        /// (its list box, Tables.PR_DESTINATION_BASIS.DESTBASISVALUE) is deleted, and the chart's
        /// PR_MAIN.DEST_BASIS, saved before the delete, names the basis left.
        /// </summary>
        [Fact]
        public void ADestinationBasisTakenOff_LeavesTheChartsBasisOnTheOneLeft()
        {
            fixture.Seed("INSERT OR REPLACE INTO TB_DESTBASIS (ID, NAME) VALUES (21, 'Closest facility'), (22, 'Specialty resource')");
            var details = new ChartDetails { PRID = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "D-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7) };
            fixture.Seed("INSERT INTO PR_DESTINATION_BASIS (ID, PRID) VALUES (21, @p0), (22, @p0)", details.PRID);
            var page = OpenReferringReceiving(details, out _, out var controller, out _);
            Listen(controller, "PR_DESTINATION_BASIS", "OnPR_DESTINATIONBASISChanged");
            var left = page.Lookups.GetValue<ObservableCollection<object>>("DESTBASIS").Cast<LookupValue>().Where(b => b.Display == "Specialty resource").ToList();
            page.Tables.GetValue<DynamicModel>("PR_DESTINATION_BASIS").SetValue<System.Collections.IEnumerable>("DESTBASISVALUE", left);
            Assert.Equal(22m, charts.GetTableRow("PR_MAIN", new Dictionary<string, object> { { "PRID", details.PRID } })["DEST_BASIS"].GetDecimal());
        }

        /// <summary>
        /// On a new chart, the referring side's Other button pressed on page 1.5 (its command, with
        /// the page as the button passes it) logs no error: its reset clears the picked location
        /// without running the page's pick handler, which with nothing picked throws (only the
        /// hospital handler's re-attached weak listener, its last step, stops under Mono). A
        /// location then picked (ReferringOtherViewControl's combo,
        /// Tables.PR_ADDRESSREF.OTHERLOCATIONREFVALUE over the OTHERLOCATION list) fills the
        /// referring address from the place table the program's start reads
        /// (OptiMobileContext.AddressDataTable, from TB_OTHERLOCATION) and saves it; a county
        /// then entered on the page (the county combo's PR_MAIN.REF_COUNTY) is copied to the address
        /// and saved too. The EMS button then pressed clears the picked location (the page's
        /// PR_ADDRESSREF.COMMON_ID), and an agency picked (EMSNAMEREF) fills the
        /// agency's state into the saved address and its postal code into PR_MAIN.REF_ZIP (the
        /// local EMS table holds the agency's STATE, COUNTY and ZIP that UpdateEmsDetails reads).
        /// That valid postal code then typed again in the page's zip box (PR_MAIN.REF_ZIP; an equal
        /// value raises no "Item[]" change, which would run the handler again) leaves PR_MAIN's
        /// changes raised after the handler's REF_ZIP branch, so a second agency then picked saves
        /// its state on the address. Under Mono the branch's ZIP lookup stops at its listeners'
        /// re-attach, before the handler's PR_MAIN save, which switches them back on too.
        /// The page's handlers of both rows are attached as AddEventListener attaches
        /// them. The page's own PR_MAIN saves stop under Mono at their USNG check (it names WPF's
        /// Window) with PR_MAIN held silent; they are held off here as the page holds them off while
        /// another of its PR_MAIN saves runs (_threadCountPrmain).
        /// </summary>
        [Fact]
        public void OtherButtonThenALocationPicked_FillsTheReferringAddress_AndALaterEditAndAnAgencyPickedAreSaved()
        {
            fixture.Seed("INSERT OR REPLACE INTO TB_OTHERLOCATION (ID, COMMONID, NAME, ADDR1, ADDR2, CITY, STATE, ZIP) VALUES (41, 41, 'County Fairground', '100 Fair Rd', 'Gate 3', 'Harrisburg', 'PA', '17110')");
            fixture.Seed("INSERT OR REPLACE INTO EMS (ID, NAME, STATE, COUNTY, ZIP) VALUES (61, 'County EMS', 'PA', 71, '17104'), (62, 'Lane EMS', 'OR', 72, '97402')");
            fixture.Seed("INSERT OR REPLACE INTO TB_STATE (STATE, NAME, COUNTRY) VALUES ('PA', 'Pennsylvania', 1), ('OR', 'Oregon', 1)");
            var details = new ChartDetails { PRID = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "O-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7) };
            var page = OpenReferringReceiving(details, out var main, out var controller, out _);
            // The chart shows the page: OnPRMAINChanged acts only then.
            page.ChartModel.CurrentView = page;
            var addressRef = Listen(controller, "PR_ADDRESSREF", "OnPR_ADDRESSREFChanged");
            Listen(controller, "PR_MAIN", "OnPRMAINChanged");
            var mainSaves = typeof(ReferringReceivingController).GetField("_threadCountPrmain", BindingFlags.NonPublic | BindingFlags.Static);
            mainSaves.SetValue(null, 1);
            try
            {
                var errors = ErrorsLogged(() => page.OtherReferring.Execute(page)).Select(e => e.ExceptionObject.GetBaseException());
                Assert.DoesNotContain(errors, e => !(e is NotImplementedException));
                var location = page.Lookups.GetValue<ObservableCollection<object>>("OTHERLOCATION").Cast<LookupValue>().Single(l => l.Display == "County Fairground");
                page.Tables.GetValue<DynamicModel>("PR_ADDRESSREF").SetValue("OTHERLOCATIONREFVALUE", location);
                Func<TableRow> address = () => charts.GetTableRow("PR_ADDRESS", new Dictionary<string, object> { { "PRID", details.PRID }, { "REFREC", 1 } });
                Assert.Equal(new object[] { "County Fairground", "100 Fair Rd", "Gate 3", "Harrisburg", "17110" },
                    new[] { "NAME", "ADDR1", "ADDR2", "CITY", "ZIP" }.Select(c => address()[c]));

                main["REF_COUNTY"] = 71m;
                Assert.Equal(71m, address()["COUNTY"].GetDecimal());

                DropListeners(controller);
                page.EMSReferring.Execute(page);
                Assert.Null(addressRef["COMMON_ID"]);
                var agency = page.Lookups.GetValue<ObservableCollection<object>>("EMSNAMEREF").Cast<LookupValue>().Single(l => l.Display == "County EMS");
                page.Tables.GetValue<DynamicModel>("PR_MAIN").SetValue("REF_IDEMSVALUE", agency);
                Assert.Equal(new object[] { "PA", "17104" }, new[] { address()["STATE"], main["REF_ZIP"] });

                DropListeners(controller);
                page.Tables.GetValue<DynamicModel>("PR_MAIN").SetValue<string>("REF_ZIP", "17104");
                DropListeners(controller);
                agency = page.Lookups.GetValue<ObservableCollection<object>>("EMSNAMEREF").Cast<LookupValue>().Single(l => l.Display == "Lane EMS");
                page.Tables.GetValue<DynamicModel>("PR_MAIN").SetValue("REF_IDEMSVALUE", agency);
                Assert.Equal("OR", address()["STATE"]);
            }
            finally
            {
                mainSaves.SetValue(null, 0);
            }
        }

        /// <summary>
        /// On a new chart, the receiving side's EMS button pressed on page 1.5 (its command, with
        /// the page as the button passes it) and an agency then picked (ReceivingEMSViewControl's
        /// combo, Tables.PR_MAIN.REC_IDEMSVALUE over the EMSNAMEREC list), with no referring agency
        /// picked before it, store the agency's state and county in the saved receiving address:
        /// UpdateReceivingEmsDetails looks the county up in the receiving county list it fills
        /// from the county table the program's start reads (OptiMobileContext.AllCountyDataTable,
        /// from TB_COUNTY). A valid ZIP then typed in the receiving ZIP box
        /// (Tables.PR_ADDRESSREC.ZIP) leaves PR_MAIN's changes raised, so a second agency then
        /// picked stores its county there too, and its REC_ID is read back as stored (the row
        /// saved through the page's service, as in the grids test). The page's handlers of both
        /// rows are attached as AddEventListener attaches them, and its PR_MAIN saves held off as
        /// in the Other-button test.
        /// </summary>
        [Fact]
        public void ReceivingAgencyPicked_StoresTheAgencysCountyInTheReceivingAddress()
        {
            fixture.Seed("INSERT OR REPLACE INTO EMS (ID, NAME, STATE, COUNTY, ZIP) VALUES (62, 'Lane EMS', 'OR', 72, '97402'), (63, 'Linn EMS', 'OR', 73, '97321')");
            fixture.Seed("INSERT OR REPLACE INTO TB_STATE (STATE, NAME, COUNTRY) VALUES ('OR', 'Oregon', 1)");
            fixture.Seed("INSERT OR REPLACE INTO TB_COUNTY (ID, NAME, STATE) VALUES (72, 'Lane', 'OR'), (73, 'Linn', 'OR')");
            var details = new ChartDetails { PRID = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "R-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7) };
            var page = OpenReferringReceiving(details, out var main, out var controller, out _);
            page.ChartModel.CurrentView = page;
            Listen(controller, "PR_ADDRESSREC", "OnPR_ADDRESSRECChanged");
            Listen(controller, "PR_MAIN", "OnPRMAINChanged");
            var mainSaves = typeof(ReferringReceivingController).GetField("_threadCountPrmain", BindingFlags.NonPublic | BindingFlags.Static);
            mainSaves.SetValue(null, 1);
            try
            {
                page.EMSReceiving.Execute(page);
                var agency = page.Lookups.GetValue<ObservableCollection<object>>("EMSNAMEREC").Cast<LookupValue>().Single(l => l.Display == "Lane EMS");
                page.Tables.GetValue<DynamicModel>("PR_MAIN").SetValue("REC_IDEMSVALUE", agency);
                Func<TableRow> address = () => charts.GetTableRow("PR_ADDRESS", new Dictionary<string, object> { { "PRID", details.PRID }, { "REFREC", 2 } });
                Assert.Equal(new object[] { "OR", 72m }, new[] { address()["STATE"], address()["COUNTY"].GetDecimal() });

                page.Tables.GetValue<DynamicModel>("PR_ADDRESSREC").SetValue<string>("ZIP", "97321");
                DropListeners(controller);
                agency = page.Lookups.GetValue<ObservableCollection<object>>("EMSNAMEREC").Cast<LookupValue>().Single(l => l.Display == "Linn EMS");
                page.Tables.GetValue<DynamicModel>("PR_MAIN").SetValue("REC_IDEMSVALUE", agency);
                Assert.Equal(73m, address()["COUNTY"].GetDecimal());
                Assert.True(fixture.Resolve<IReferringReceivingService>().SaveTableRow(main, "PR_MAIN", "SQL_PR_MAIN_ID", null));
                Assert.Equal(63m, charts.GetTableRow("PR_MAIN", new Dictionary<string, object> { { "PRID", details.PRID } })["REC_ID"].GetDecimal());
            }
            finally
            {
                mainSaves.SetValue(null, 0);
            }
        }

        /// <summary>
        /// A valid Canadian postal code typed in lower case in the receiving ZIP box
        /// (Tables.PR_ADDRESSREC.ZIP, with the receiving country 37) is saved on the receiving
        /// address in upper case, as the referring side stores its own (PR_MAIN.REF_ZIP).
        /// </summary>
        [Fact]
        public void ReceivingPostalCodeTyped_IsSavedInUpperCase()
        {
            var details = new ChartDetails { PRID = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "P-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7) };
            var page = OpenReferringReceiving(details, out _, out var controller, out _);
            var addressRec = Listen(controller, "PR_ADDRESSREC", "OnPR_ADDRESSRECChanged");
            addressRec["COUNTRY"] = 37m;
            page.Tables.GetValue<DynamicModel>("PR_ADDRESSREC").SetValue<string>("ZIP", "k1a 0b1");
            Assert.Equal("K1A 0B1", charts.GetTableRow("PR_ADDRESS", new Dictionary<string, object> { { "PRID", details.PRID }, { "REFREC", 2 } })["ZIP"]);
        }
    }
}
