using pelsaZo.Application;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Dynamic.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using Xunit;

namespace pelsaZo.Tests.Jobs
{
    /// <summary>
    /// The Situation pages that ComplaintHistoryController serves: Injury (3.2), Exposure (3.10),
    /// and the Scene page's factor lists (3.6).
    /// </summary>
    [Collection("Jobs")]
    public class InjuryJobTests
    {
        private readonly JobsFixture fixture;

        public InjuryJobTests(JobsFixture fixture)
        {
            this.fixture = fixture;
            fixture.SignIn();
        }

        /// <summary>
        /// The page opened as ChartController's CCHPIView opens it, after its constructor loaded the
        /// chart's PR_INJURY into Tables: LoadPageGroup loads the Situation group onto the chart's
        /// view model, then ComplaintHistoryController (from the ControllerRegistrar) is attached. The
        /// page's Alcohol/drug use control (Tables.PR_INJURY.ALCOHOL) then writes into that row, and
        /// the page's own steps that AttachEvent ends with (VisiblePnnvButton, then
        /// EnableDisablePertinentNegative) set their flags on the view model's rows, for a service
        /// that applies pertinent negatives and a chart whose alcohol/drug negative is recorded.
        /// AttachEvent stops under Mono at its first weak listener, so they are called here by their
        /// names, as is its loading of the diagnosis lists' stored rows (GetDataTable). A primary
        /// diagnosis picked (ALL_DIAGNOSIS_VALUE, the list SaveDataTableThread reads), then a secondary
        /// one picked through the view model, reach OnChanged_SaveDataTable as AttachEvent's listeners
        /// hand it a row's change (the row's raise logs and drops a throw, as in the program); both are
        /// read back (a throw inside SaveDataTableThread's static gate leaves later saves undone). The
        /// controller is made by FollowupJobTests.ChartWithoutConstructor (CCHPIView itself names the
        /// chart's WPF view), and the view model's bags as BaseViewModel's constructor makes them.
        /// </summary>
        [Fact]
        public void InjuryPage_BindsTheInjuryRowTheChartLoaded_SetsItsFlags_AndSavesADiagnosisPick()
        {
            var charts = fixture.Resolve<IChartService>();
            var details = new ChartDetails { PRID = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "I-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7) };
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            var chart = FollowupJobTests.ChartWithoutConstructor(charts, details, out var pages, out var tables);
            var dynamic = typeof(ChartController).BaseType;
            var model = JobsFixture.WithoutWindow<ChartViewModel>();
            model.Tables = new DynamicModel();
            model.Properties = new DynamicModel();
            model.PageGroups = new ObservableCollection<PageGroup> { new PageGroup { PageGroupId = "3", Pages = { new Page { PageId = "3.2" } } } };
            dynamic.GetProperty("ViewModel", flags).SetValue(chart, model);
            tables["PR_INJURY"] = charts.GetTableRow("PR_INJURY", new Dictionary<string, object> { { "PRID", details.PRID } });
            tables["SERVICES"] = charts.GetTableRow("SERVICES", new Dictionary<string, object>());

            dynamic.GetMethod("LoadPageGroup", flags).Invoke(chart, new object[] { "3.2", model });
            tables["SERVICES"]["PR_PERTNEG"] = 1;
            tables["PR_NEGATIVE_INDICATOR"]["CODE"] = 8801019m;
            var controller = fixture.Resolve<ComplaintHistoryController>();
            var lookups = new Dictionary<string, ObservableCollection<object>> { { "DIAGNOSIS", new ObservableCollection<object>() } };
            var error = Record.Exception(() => controller.AttachEvent("3", "3.2", model, pages, lookups, charts, details, tables));
            Assert.True(error == null || error.GetBaseException() is NotImplementedException, error?.ToString());
            typeof(ComplaintHistoryController).GetMethod("VisiblePnnvButton", flags).Invoke(controller, null);
            typeof(ComplaintHistoryController).GetMethod("EnableDisablePertinentNegative", flags).Invoke(controller, null);
            Assert.True(model.Tables.GetValue<DynamicModel>("PR_INJURY").GetValue<bool>("ISNEGATIVEINDICATORSVISIBLE"));
            Assert.Equal(0, model.Tables.GetValue<DynamicModel>("PR_DRUGALC_INDICATORS_NEGATIVE").GetValue<int>("GINDICATORENABLED"));

            var injury = model.Tables.GetValue<DynamicModel>("PR_INJURY");
            TypeDescriptor.GetProperties(injury)["ALCOHOL"].SetValue(injury, 1m);
            Assert.Equal(1m, tables["PR_INJURY"]["ALCOHOL"]);

            var stored = (Dictionary<string, DataTable>)typeof(ComplaintHistoryController).GetField("_multiSelectedValues", flags).GetValue(controller);
            foreach (var table in pages["3"].Where(t => t.TableName == "PR_DIAGNOSIS"))
            {
                stored[table.AliasName] = (DataTable)typeof(ComplaintHistoryController).GetMethod("GetDataTable", flags).Invoke(controller, new object[] { table });
            }
            model.OnChangeHighlightProperty = (source, args, properties) => { };
            // The tables' metadata, read at the program's start (LoadApplicationData): the list saves look their table up there.
            OptiMobileContext.Current.MetadataTables = new Collection<Framework.Data.Metadata.TableMetadata>(fixture.Resolve<Framework.Data.IMetadataProvider>().GetAllTables());
            var listeners = new[]
            {
                new PatientDetailsJobTests.ColumnListener(tables["PR_DIAGNOSIS_PRIMARY"], "ALL_DIAGNOSIS_VALUE", controller, "OnChanged_SaveDataTable"),
                new PatientDetailsJobTests.ColumnListener(tables["PR_DIAGNOSIS_SECONDARY"], "SELECTED_SECONDARY_DIAGNOSIS_VALUE", controller, "OnChanged_SaveDataTable")
            };
            tables["PR_DIAGNOSIS_PRIMARY"]["ALL_DIAGNOSIS_VALUE"] = "5000;";
            var secondary = model.Tables.GetValue<DynamicModel>("PR_DIAGNOSIS_SECONDARY");
            TypeDescriptor.GetProperties(secondary)["SELECTED_SECONDARY_DIAGNOSIS_VALUE"].SetValue(secondary, "5001");
            GC.KeepAlive(listeners);
            Assert.Equal(5000m, charts.GetDataTable("PR_DIAGNOSIS", new Dictionary<string, object> { { "PRID", details.PRID }, { "RANK", 1 } }).Rows.Cast<DataRow>().Single()["ID"].GetDecimal());
            Assert.Equal(5001m, charts.GetDataTable("PR_DIAGNOSIS", new Dictionary<string, object> { { "PRID", details.PRID }, { "RANK", 2 } }).Rows.Cast<DataRow>().Single()["ID"].GetDecimal());
        }

        /// <summary>
        /// The Exposure page (3.10) opened as CCHPIView opens it: LoadPageGroup loads the Situation
        /// group onto the chart's view model, the crew list's property (Tables.PR_EXPOSURE.CREW_IDVALUE)
        /// is added as the chart's AddComboboxPropertyInThread adds it for the page's combo box (the
        /// pages' sections need WPF's GridLength), and ComplaintHistoryController.AttachEvent fills
        /// the list from the chart's crew. The medic picked in it runs the pick's handler
        /// (ChangeVisibilityNames_PR_EXPOSURE, which ends by re-adding its weak listener: Mono stops
        /// there) and then the page's save (OnChanged_SaveTableRow), as their listeners on CREW_ID
        /// call them: PR_EXPOSURE is stored for him. Then the Scene page's dispatch-delay list
        /// (Tables.PR_FACTORS_DF.SELECTED_DF_VALUE, the ValueProperty of its 3.6 table) set to
        /// "other" (110) turns on the other-factor flag (ChangeVisibility_PR_FACTORS_OTHER) and is
        /// saved by SaveDataTablePR_FactorsThread, as OnChanged_SaveDataTable's timer runs it, with
        /// the table metadata the program loads at its start.
        /// </summary>
        [Fact]
        public void ExposureCrewPick_SavesTheExposureRow_AndASceneFactorPickIsSaved()
        {
            var charts = fixture.Resolve<IChartService>();
            var details = new ChartDetails { PRID = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "E-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7) };
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            var chart = FollowupJobTests.ChartWithoutConstructor(charts, details, out var pages, out var tables);
            var dynamic = typeof(ChartController).BaseType;
            var lookups = (Dictionary<string, ObservableCollection<object>>)typeof(Framework.Controller).GetProperty("Lookups", flags).GetValue(chart);
            lookups["NAMES"] = new ObservableCollection<object>();
            var model = JobsFixture.WithoutWindow<ChartViewModel>();
            model.Tables = new DynamicModel();
            model.Properties = new DynamicModel();
            model.Lookups = new DynamicModel();
            model.Lookups.AddLookupsProperty("NAMES", lookups["NAMES"]);
            model.PageGroups = new ObservableCollection<PageGroup> { new PageGroup { PageGroupId = "3", Pages = { new Page { PageId = "3.10" } } } };
            model.CurrentView = new Page { PageId = "3.10", PageGroupId = "3" };
            model.OnChangeHighlightProperty = (source, args, properties) => { };
            dynamic.GetProperty("ViewModel", flags).SetValue(chart, model);
            tables["SERVICES"] = charts.GetTableRow("SERVICES", new Dictionary<string, object>());
            fixture.Seed("INSERT OR IGNORE INTO USERS (USER_ID, FNAME, LNAME) VALUES (7, 'Pat', 'Medic')");

            dynamic.GetMethod("LoadPageGroup", flags).Invoke(chart, new object[] { "3.10", model });
            dynamic.GetMethod("AddPropertyForComboBox", flags, null, new[] { typeof(DynamicModelBase), typeof(string), typeof(string), typeof(string), typeof(string) }, null)
                .Invoke(chart, new object[] { model.Tables, "PR_EXPOSURE", "CREW_IDVALUE", "NAMES", "CREW_ID" });
            var controller = fixture.Resolve<ComplaintHistoryController>();
            var error = Record.Exception(() => controller.AttachEvent("3", "3.10", model, pages, lookups, charts, details, tables));
            Assert.True(error == null || error.GetBaseException() is NotImplementedException, error?.ToString());

            var exposure = model.Tables.GetValue<DynamicModel>("PR_EXPOSURE");
            TypeDescriptor.GetProperties(exposure)["CREW_IDVALUE"].SetValue(exposure, lookups["NAMES"].Cast<LookupValue>().Single(l => l.Value.Compare(7)));
            var picked = new PropertyChangedEventArgs("CREW_ID");
            error = Record.Exception(() => typeof(ComplaintHistoryController).GetMethod("ChangeVisibilityNames_PR_EXPOSURE", flags).Invoke(controller, new object[] { tables["PR_EXPOSURE"], picked }));
            Assert.True(error == null || error.GetBaseException() is NotImplementedException, error?.ToString());
            typeof(ComplaintHistoryController).GetMethod("OnChanged_SaveTableRow", flags).Invoke(controller, new object[] { tables["PR_EXPOSURE"], picked });
            Assert.True(exposure.GetValue<bool>("ISNAMESVISIBLE"));
            Assert.NotNull(charts.GetTableRow("PR_EXPOSURE", new Dictionary<string, object> { { "PRID", details.PRID }, { "CREW_ID", 7 } })["SQL_PR_EXPOSURE_ID"]);

            var stored = (Dictionary<string, DataTable>)typeof(ComplaintHistoryController).GetField("_multiSelectedValues", flags).GetValue(controller);
            var delays = pages["3"].Single(t => t.AliasName == "PR_FACTORS_DF");
            stored[delays.AliasName] = (DataTable)typeof(ComplaintHistoryController).GetMethod("GetDataTable", flags).Invoke(controller, new object[] { delays });
            OptiMobileContext.Current.MetadataTables = new Collection<Framework.Data.Metadata.TableMetadata>(fixture.Resolve<Framework.Data.IMetadataProvider>().GetAllTables());
            tables["PR_FACTORS_DF"]["SELECTED_DF_VALUE"] = "110;";
            typeof(ComplaintHistoryController).GetMethod("ChangeVisibility_PR_FACTORS_OTHER", flags).Invoke(controller, new object[] { tables["PR_FACTORS_DF"], new PropertyChangedEventArgs("SELECTED_DF_VALUE") });
            typeof(ComplaintHistoryController).GetMethod("SaveDataTablePR_FactorsThread", flags).Invoke(controller, new object[] { tables["PR_FACTORS_DF"] });
            Assert.True(model.Tables.GetValue<DynamicModel>("PR_FACTORS_DF").GetValue<bool>("ISOTHERDFVISIBLE"));
            Assert.Equal(110m, charts.GetDataTable("PR_FACTORS", new Dictionary<string, object> { { "PRID", details.PRID }, { "TYPE", "DF" } }).Rows.Cast<DataRow>().Single()["FACTOR_ID"].GetDecimal());
        }
    }
}
