using pelsaZo.Application;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.Framework.Dynamic.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Xunit;

namespace pelsaZo.Tests.Jobs
{
    /// <summary>
    /// The follow-up page's region check, and the disposition a new chart saves.
    /// </summary>
    [Collection("Jobs")]
    public class FollowupJobTests
    {
        private readonly JobsFixture fixture;
        private readonly IChartService charts;

        public FollowupJobTests(JobsFixture fixture)
        {
            this.fixture = fixture;
            fixture.SignIn();
            charts = fixture.Resolve<IChartService>();
        }

        /// <summary>
        /// FollowupController as ChartController's FollowupView gets it (no view here), running
        /// the check AttachModel makes: the receiving hospital's state (IL) and the referring
        /// address's state (OH) show their sections. The rest of AttachModel adds WPF's weak
        /// listeners, which Mono lacks, so the check is called with the model and chart it sets.
        /// </summary>
        [Fact]
        public void FollowupPage_ShowsTheSectionsOfTheReferringAndReceivingStates()
        {
            var prid = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "F-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7);
            fixture.Seed("INSERT OR REPLACE INTO HOSPITAL (HOSP_ID, NAME, STATE, RECEIVING) VALUES (950, 'Mercy', 'IL', 1)");
            var main = charts.GetTableRow("PR_MAIN", new Dictionary<string, object> { { "PRID", prid } });
            main["REC_TYPE"] = 2;
            main["REC_ID"] = 950;
            Assert.True(charts.SavePatientDetails(main, "SQL_PR_MAIN_ID", "PR_MAIN", "PRID"));
            var referring = charts.GetTableRow("PR_ADDRESS", new Dictionary<string, object> { { "PRID", prid }, { "REFREC", 1 } });
            referring["STATE"] = "OH";
            Assert.True(charts.SavePatientDetails(referring, "SQL_PR_ADDRESS_ID", "PR_ADDRESS", "SQL_PR_ADDRESS_ID"));

            var controller = fixture.Container.Resolve<FollowupController, IView>(null);
            var model = new FollowupViewModel();
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(FollowupController).GetField("_model", flags).SetValue(controller, model);
            typeof(FollowupController).GetField("_patientRecordId", flags).SetValue(controller, (decimal?)prid);
            typeof(FollowupController).GetMethod("CheckRegionStateVisibility", flags).Invoke(controller, null);

            Assert.True(model.IsILResVisible);
            Assert.True(model.IsTraigeVisible);
            Assert.True(model.IsRetiredInfoVisible);
        }

        /// <summary>
        /// A new chart's open as ChartController takes it. Its constructor loads PR_INJURY by the PRID
        /// it was given (0), then saves PR_MAIN, which numbers the chart; LoadAllTableData loads the
        /// tables of the chart's pages and ForceSaveDefaultTables saves the injury and disposition
        /// rows; a disposition picked on the dispatch page is saved by SaveTableRowThread, as
        /// OnChanged_SaveTableRow starts it. The controller is made by ChartWithoutConstructor.
        /// </summary>
        [Fact]
        public void NewChart_TheDispositionPickedIsSavedUnderTheChartsPrid()
        {
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            var details = new ChartDetails();
            var chart = ChartWithoutConstructor(charts, details, out _, out var tables);
            var dynamic = typeof(ChartController).BaseType;

            tables["PR_INJURY"] = charts.GetTableRow("PR_INJURY", new Dictionary<string, object> { { "PRID", details.PRID } });
            var main = charts.GetTableRow("PR_MAIN", new Dictionary<string, object> { { "PRID", details.PRID } });
            Assert.True(charts.SavePatientDetails(main, "SQL_PR_MAIN_ID", "PR_MAIN", "PRID"));
            details.PRID = main["PRID"].GetDecimal();

            dynamic.GetMethod("LoadTable", flags).Invoke(chart, new object[] { null });
            typeof(ChartController).GetMethod("ForceSaveDefaultTables", flags).Invoke(chart, null);
            tables["PR_DISPO"]["UNIT_DISPOSITION"] = 4227001m;
            typeof(ChartController).GetMethod("SaveTableRowThread", flags).Invoke(chart, new object[] { tables["PR_DISPO"] });

            Assert.Equal(4227001m, charts.GetTableRow("PR_DISPO", new Dictionary<string, object> { { "PRID", details.PRID } })["UNIT_DISPOSITION"].GetDecimal());
            Assert.NotNull(charts.GetTableRow("PR_INJURY", new Dictionary<string, object> { { "PRID", details.PRID } })["SQL_PR_INJURY_ID"]);
            foreach (var table in new[] { "PR_DISPO", "PR_INJURY" })
            {
                Assert.Equal(0L, fixture.Manager.ExecuteScalar("SELECT COUNT(*) FROM " + table + " WHERE PRID IS NULL", new List<DatabaseHelperParameter>()));
            }
        }

        /// <summary>
        /// A template's defaults imported into a stored chart in template mode, as the template's
        /// OnChangeTemplate imports them (ChartController.SetDefaultValuesInThread after LoadTable),
        /// the template naming a table the chart has not loaded (PR_DNR) before PR_MAIN's HPI: the
        /// HPI default is set and saved, and the rows raise their changes again.
        /// </summary>
        [Fact]
        public void TemplateDefaults_WithATableNotLoaded_TheChartsDefaultsAreStillSavedAndItsRowsRaiseChanges()
        {
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            var prid = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "T-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7);
            var chart = ChartWithoutConstructor(charts, new ChartDetails { PRID = prid }, out _, out var tables);
            var dynamic = typeof(ChartController).BaseType;
            dynamic.GetMethod("LoadTable", flags).Invoke(chart, new object[] { null });
            var model = JobsFixture.WithoutWindow<ChartViewModel>();
            model.IsFullChart = false;
            var template = XElement.Parse("<DefaultValueColumns><DefaultValueColumn TableName=\"PR_DNR\" ColumnName=\"DNR\" DefaultValue=\"1\" />"
                + "<DefaultValueColumn TableName=\"PR_MAIN\" ColumnName=\"HPI\" DefaultValue=\"Found at home\" /></DefaultValueColumns>");
            model.DefaultValueColumns = (IEnumerable<DefaultValueColumn>)dynamic.GetMethod("GetDefaultValueColumns", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { template });
            dynamic.GetProperty("ViewModel", flags).SetValue(chart, model);

            var error = Record.Exception(() => typeof(ChartController).GetMethod("SetDefaultValuesInThread", flags).Invoke(chart, null));

            Assert.Null(error?.GetBaseException());
            Assert.Equal("Found at home", charts.GetTableRow("PR_MAIN", new Dictionary<string, object> { { "PRID", prid } })["HPI"]);
            Assert.False(tables["PR_MAIN"].IsStopRaiseChange);
        }

        /// <summary>
        /// ChartController made without its constructor (which stamps the entry assembly's version:
        /// there is none under the test host), with the chart service and details it is given and
        /// the pages' tables filed by page group as GetPageGroup files them through GetTables (the
        /// pages' layout needs WPF's GridLength, which Mono lacks); its Tables start empty.
        /// </summary>
        internal static ChartController ChartWithoutConstructor(IChartService charts, ChartDetails details, out Dictionary<string, ObservableCollection<DynamicTableDefinition>> pages, out Dictionary<string, TableRow> tables)
        {
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            var chart = (ChartController)FormatterServices.GetUninitializedObject(typeof(ChartController));
            typeof(Framework.Controller).GetConstructor(flags, null, Type.EmptyTypes, null).Invoke(chart, null);
            var dynamic = typeof(ChartController).BaseType;
            pages = new Dictionary<string, ObservableCollection<DynamicTableDefinition>>();
            var getTables = dynamic.GetMethod("GetTables", BindingFlags.NonPublic | BindingFlags.Static);
            foreach (var group in XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PageMetadata.xml")).Root.Elements("PageGroup"))
            {
                pages[(string)group.Attribute("PageGroupId")] = new ObservableCollection<DynamicTableDefinition>(group.Elements("Page")
                    .SelectMany(page => (IEnumerable<DynamicTableDefinition>)getTables.Invoke(null, new object[] { page, true })).Distinct());
            }
            dynamic.GetField("<TableDictionary>k__BackingField", flags).SetValue(chart, pages);
            dynamic.GetProperty("ChartService", flags).SetValue(chart, charts);
            dynamic.GetProperty("ChartDetails", flags).SetValue(chart, details);
            tables = (Dictionary<string, TableRow>)typeof(Framework.Controller).GetProperty("Tables", flags).GetValue(chart);
            return chart;
        }
    }
}
