using pelsaZo.Application;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Dynamic.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xunit;

namespace pelsaZo.Tests.Jobs
{
    /// <summary>
    /// The Neuro/Airway pages (4.1 Neuro, 4.2 Mental Status, 4.5 Airway).
    /// </summary>
    [Collection("Jobs")]
    public class NeuroJobTests
    {
        private const BindingFlags Flags = BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly JobsFixture fixture;

        public NeuroJobTests(JobsFixture fixture)
        {
            this.fixture = fixture;
            fixture.SignIn();
        }

        /// <summary>
        /// The pages opened as ChartController's NeuroAirwayView opens them, on a chart of a patient
        /// of 7 years: the chart's lookups as it loads them when it opens (LoadLookupsInThread; no
        /// lookup there names a NEMSIS version), the combo boxes' VALUE properties as
        /// AddComboboxPropertyInThread adds them for the ComboBox controls of PageMetadata.xml (its
        /// control objects name WPF types, so the file is read here), then for each page LoadPageGroup
        /// and NeuroController.AttachEvent (from the ControllerRegistrar). Under Mono AttachEvent
        /// stops at its first weak listener, after the page's own steps; the next AttachEvent would
        /// first remove that listener through WPF's manager, which Mono lacks too, so each page gets
        /// the controller anew. On 4.1 the GCS picks E4 V5 M6 are made through the page's lists, each
        /// followed by what OnChanged_SaveTableRow does for PR_NABC (SetGcs1RtsAndPtsTotal, then
        /// SaveTableRowThread); GCS1 is filled only while ISVISIBLEGCSSECTION is true, the extra
        /// property of PageMetadata.xml (read through GetExtraColumns, as LoadPagesFromXml does),
        /// which AddExtraPropertyForValidation registers as the chart opens (no validation rules
        /// here) and which holds for the service's DP_GCS 1. 4.2 refills the GCS lists for the
        /// patient's age, the pick still in them; 4.5 sets the ET tube unit "mm", saved and read back.
        /// With a total-GCS pertinent negative on the chart's row, 4.1 opens with the total's entry
        /// off, and a pick clears the negative's selection (PR_NEGATIVE_GCSSCORE.CODEVALUE) and saves
        /// no total.
        /// </summary>
        [Fact]
        public void NeuroPagesOpen_GcsE4V5M6SavesGcs1Of15_AndTheAirwayPageKeepsMm()
        {
            var charts = fixture.Resolve<IChartService>();
            var prid = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "N4-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7);
            var byPrid = new Dictionary<string, object> { { "PRID", prid } };
            var details = new ChartDetails { PRID = prid, PTID = fixture.SavePatientsAge(prid, 7) };

            // The chart as its constructor leaves it (the rows the neuro pages read) and its open.
            var chart = FollowupJobTests.ChartWithoutConstructor(charts, details, out var pages, out var tables);
            var dynamic = typeof(ChartController).BaseType;
            tables["PT_MAIN"] = charts.GetEditablePatientDetails(details.PTID);
            tables["PR_MAIN"] = charts.GetTableRow("PR_MAIN", byPrid);
            tables["SERVICES"] = charts.GetTableRow("SERVICES", new Dictionary<string, object>());
            tables["TB_DATAPOINTS"] = charts.GetTableRow("TB_DATAPOINTS", new Dictionary<string, object>());
            var model = NewChartModel();
            var document = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PageMetadata.xml"));
            model.ExtraProperties = document.Root.Elements("ExtraProperties").SelectMany(e => (IEnumerable<ExtraProperty>)dynamic.GetMethod("GetExtraColumns", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { e })).ToList();
            var metadata = document.Root.Elements("PageGroup").Single(g => (string)g.Attribute("PageGroupId") == "4");
            var group = new PageGroup { PageGroupId = "4" };
            metadata.Elements("Page").ForEach(page => group.Pages.Add(new Page { PageGroupId = "4", PageId = (string)page.Attribute("PageId") }));
            model.PageGroups = new ObservableCollection<PageGroup> { group };
            dynamic.GetProperty("ViewModel", Flags).SetValue(chart, model);
            var lookups = (Dictionary<string, ObservableCollection<object>>)typeof(Controller).GetProperty("Lookups", Flags).GetValue(chart);
            var previousCategories = OptiMobileContext.Current.PRCategory;
            var previousValidation = OptiMobileContext.Current.ValidationController;
            OptiMobileContext.Current.PRCategory = charts.GetDataTable("TB_PRCATEGORY", new Dictionary<string, object>());
            try
            {
                OptiMobileContext.Current.ValidationController = fixture.Resolve<ValidationController>();
                OptiMobileContext.Current.ValidationController.LoadDataValidationRules();
                model.AddExtraPropertyForValidation(tables, new Collection<Page>(group.Pages));
                fixture.LoadChartLookups(model, lookups, details);
                dynamic.GetMethod("LoadPageGroup", Flags).Invoke(chart, new object[] { "4.1", model });
                var addCombo = dynamic.GetMethod("AddPropertyForComboBox", Flags, null, new[] { typeof(DynamicModelBase), typeof(string), typeof(string), typeof(string), typeof(string) }, null);
                foreach (var control in metadata.Descendants("Control").Where(c => (string)c.Attribute("Type") == "ComboBox"))
                {
                    addCombo.Invoke(chart, new object[] { model.Tables, (string)control.Attribute("Table"), (string)control.Attribute("Column") + "VALUE", (string)control.Attribute("Lookup"), (string)control.Attribute("Column") });
                }
                Func<string, NeuroController> open = pageId =>
                {
                    dynamic.GetMethod("LoadPageGroup", Flags).Invoke(chart, new object[] { pageId, model });
                    var controller = fixture.Container.Resolve<NeuroController, IView>(null);
                    var error = Record.Exception(() => controller.AttachEvent("4", pageId, model, pages, tables, lookups, charts, details, pageId));
                    Assert.True(error == null || error.GetBaseException() is NotImplementedException, error?.ToString());
                    return controller;
                };
                var nabc = model.Tables.GetValue<DynamicModel>("PR_NABC");

                var neuro = open("4.1");
                Assert.True(nabc.GetValue<bool>("VISIBLEBROSELOWCOLOR"));
                Action<NeuroController, string, string, decimal> pick = (controller, column, list, score) =>
                {
                    TypeDescriptor.GetProperties(nabc)[column + "VALUE"].SetValue(nabc, lookups[list].Cast<LookupValue>().Single(l => l.Value.GetDecimal() == score));
                    typeof(NeuroController).GetMethod("SetGcs1RtsAndPtsTotal", Flags).Invoke(controller, new object[] { new PropertyChangedEventArgs(column) });
                    typeof(NeuroController).GetMethod("SaveTableRowThread", Flags).Invoke(controller, new object[] { tables["PR_NABC"] });
                };
                pick(neuro, "GCS_EYE_1", "PRGCSPEDIE", 4m);
                pick(neuro, "GCS_VERBAL_1", "PRGCSPEDIV", 5m);
                pick(neuro, "GCS_MOTOR_1", "PRGCSPEDIM", 6m);
                Assert.Equal(15m, charts.GetTableRow("PR_NABC", byPrid)["GCS1"].GetDecimal());

                open("4.2");
                Assert.Equal(4m, nabc.GetValue<LookupValue>("GCS_EYE_1VALUE")?.Value.GetDecimal());

                var airway = open("4.5");
                typeof(NeuroController).GetMethod("SaveTableRowThread", Flags).Invoke(airway, new object[] { tables["PR_NABC"] });
                Assert.Equal("mm", charts.GetTableRow("PR_NABC", byPrid)["AIR_ETT_SIZE_UNIT"]);

                tables["PR_NEGATIVE_GCSSCORE"]["CODE"] = 7701001m;
                neuro = open("4.1");
                Assert.Equal(0, nabc.GetValue<int>("TOTSCOREENABLED"));
                pick(neuro, "GCS_EYE_1", "PRGCSPEDIE", 3m);
                Assert.Null(charts.GetTableRow("PR_NABC", byPrid)["GCS1"]);
            }
            finally
            {
                OptiMobileContext.Current.PRCategory = previousCategories;
                OptiMobileContext.Current.ValidationController = previousValidation;
            }
        }

        /// <summary>
        /// Page 4.2 opened as in the test above on a chart whose exam rows hold a mental status pick
        /// (PR_EXAM, location 12): the page shows it (PR_ASSESS_SELECT.VALUEMENTAL), and a second
        /// pick is saved as OnChanged_SaveTableRow saves PR_ASSESS_SELECT (SaveTableRowThread), both
        /// picks then stored as the chart's mental selections. The page opened again through the same
        /// NeuroController, as NeuroAirwayView reuses the chart's one for every neuro page, still
        /// shows both picks.
        /// </summary>
        [Fact]
        public void MentalStatusPicked_OnAChartWithExamRows_IsStored_AndStillShownWhenThePageOpensAgain()
        {
            var charts = fixture.Resolve<IChartService>();
            var prid = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "N2-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7);
            fixture.Seed("INSERT INTO PR_EXAM (PRID, LOCATION_ID, EXAM_VALUE_ID) VALUES (@p0, 12, 3301)", prid);
            var details = new ChartDetails { PRID = prid };
            var chart = FollowupJobTests.ChartWithoutConstructor(charts, details, out var pages, out var tables);
            var dynamic = typeof(ChartController).BaseType;
            tables["PR_MAIN"] = charts.GetTableRow("PR_MAIN", new Dictionary<string, object> { { "PRID", prid } });
            tables["TB_DATAPOINTS"] = charts.GetTableRow("TB_DATAPOINTS", new Dictionary<string, object>());
            var model = NewChartModel();
            model.PageGroups = new ObservableCollection<PageGroup> { new PageGroup { PageGroupId = "4", Pages = { new Page { PageGroupId = "4", PageId = "4.2" } } } };
            dynamic.GetProperty("ViewModel", Flags).SetValue(chart, model);
            var lookups = (Dictionary<string, ObservableCollection<object>>)typeof(Controller).GetProperty("Lookups", Flags).GetValue(chart);
            var previousCategories = OptiMobileContext.Current.PRCategory;
            OptiMobileContext.Current.PRCategory = charts.GetDataTable("TB_PRCATEGORY", new Dictionary<string, object>());
            try
            {
                fixture.LoadChartLookups(model, lookups, details);
                dynamic.GetMethod("LoadPageGroup", Flags).Invoke(chart, new object[] { "4.2", model });
                var addCombo = dynamic.GetMethod("AddPropertyForComboBox", Flags, null, new[] { typeof(DynamicModelBase), typeof(string), typeof(string), typeof(string), typeof(string) }, null);
                foreach (var control in XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PageMetadata.xml")).Root.Elements("PageGroup").Single(g => (string)g.Attribute("PageGroupId") == "4").Descendants("Control").Where(c => (string)c.Attribute("Type") == "ComboBox"))
                {
                    addCombo.Invoke(chart, new object[] { model.Tables, (string)control.Attribute("Table"), (string)control.Attribute("Column") + "VALUE", (string)control.Attribute("Lookup"), (string)control.Attribute("Column") });
                }
                var controller = fixture.Container.Resolve<NeuroController, IView>(null);
                var error = Record.Exception(() => controller.AttachEvent("4", "4.2", model, pages, tables, lookups, charts, details, "4.2"));
                Assert.True(error == null || error.GetBaseException() is NotImplementedException, error?.ToString());
                Assert.Equal("3301;", tables["PR_ASSESS_SELECT"]["VALUEMENTAL"]);

                tables["PR_ASSESS_SELECT"]["VALUEMENTAL"] = "3301;3302;";
                typeof(NeuroController).GetMethod("SaveTableRowThread", Flags).Invoke(controller, new object[] { tables["PR_ASSESS_SELECT"] });
                var stored = charts.GetDataTable("PR_ASSESS_SELECT", new Dictionary<string, object> { { "PRID", prid }, { "TYPE", "mental" } });
                Assert.Equal(new[] { "3301", "3302" }, stored.Rows.Cast<System.Data.DataRow>().Select(r => r["VALUE"].ToString()).OrderBy(v => v));

                // The controller's weak listener left from the first AttachEvent (it stops under
                // Mono) is dropped, so the second one's own removal of it passes.
                ((System.Collections.IList)typeof(Controller).GetField("propertyChangedListeners", Flags).GetValue(controller)).Clear();
                error = Record.Exception(() => controller.AttachEvent("4", "4.2", model, pages, tables, lookups, charts, details, "4.2"));
                Assert.True(error == null || error.GetBaseException() is NotImplementedException, error?.ToString());
                Assert.Equal("3301;3302;", tables["PR_ASSESS_SELECT"]["VALUEMENTAL"]);
            }
            finally
            {
                OptiMobileContext.Current.PRCategory = previousCategories;
            }
        }

        /// <summary>
        /// A computed property of the chart's metadata whose criterion is the patient's age in hours
        /// (SpecialCondition AGE, SpecialParameter HOURS, "&gt;= 24"), read as LoadPagesFromXml reads
        /// it (GetExtraColumns) and registered by AddExtraPropertyForValidation as the chart opens:
        /// it holds for a patient recorded as 30 hours old.
        /// </summary>
        [Fact]
        public void AgeInHoursCriterion_HoldsForAPatientRecordedAs30HoursOld()
        {
            var charts = fixture.Resolve<IChartService>();
            var prid = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "NH-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7);
            var patients = fixture.Resolve<IPatientInformationService>();
            var patient = patients.GetEditablePatientDetails(charts.GetTableRow("PR_MAIN", new Dictionary<string, object> { { "PRID", prid } })["PTID"].GetDecimal());
            patient["AGE"] = 30;
            patient["AGE_TYPE"] = "h";
            Assert.True(patients.SavePatientDetails(patient, "SQL_PT_MAIN_ID", "PT_MAIN", "PTID"));
            var tables = new Dictionary<string, TableRow> { { "PT_MAIN", charts.GetEditablePatientDetails(patient["PTID"].GetDecimal()) } };
            var model = NewChartModel();
            model.PageGroups = new ObservableCollection<PageGroup>();
            var metadata = XElement.Parse("<ExtraProperties><ExtraProperty Name=\"ISOLDERTHANADAY\"><CriteriaColumns><CriteriaColumn TableName=\"PT_MAIN\" ColumnName=\"AGE\" "
                + "ComparisonOperator=\"&gt;=\" CriteriaValue=\"24\" SpecialCondition=\"AGE\" SpecialParameter=\"HOURS\" /></CriteriaColumns></ExtraProperty></ExtraProperties>");
            model.ExtraProperties = ((IEnumerable<ExtraProperty>)typeof(ChartController).BaseType.GetMethod("GetExtraColumns", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { metadata })).ToList();
            var previousValidation = OptiMobileContext.Current.ValidationController;
            try
            {
                OptiMobileContext.Current.ValidationController = fixture.Resolve<ValidationController>();
                OptiMobileContext.Current.ValidationController.LoadDataValidationRules();
                model.AddExtraPropertyForValidation(tables, new Collection<Page>());

                Assert.True(model.Properties.GetValue<bool>("ISOLDERTHANADAY"));
            }
            finally
            {
                OptiMobileContext.Current.ValidationController = previousValidation;
            }
        }

        /// <summary>
        /// The chart's view model as the chart window gives it to its pages, without the window.
        /// </summary>
        private static ChartViewModel NewChartModel()
        {
            var model = JobsFixture.WithoutWindow<ChartViewModel>();
            model.Tables = new DynamicModel();
            model.Properties = new DynamicModel();
            model.Lookups = new DynamicModel();
            model.OnChangeHighlightProperty = (source, args, properties) => { };
            model.StateGateManager = new StateGateManager(LogManager.GetLogger(LogType.FileLogger));
            return model;
        }
    }
}
