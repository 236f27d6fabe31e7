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
    /// The Injury page (3.2).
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
    }
}
