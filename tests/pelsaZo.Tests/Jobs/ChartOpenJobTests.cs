using pelsaZo.Application;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Xunit;

namespace pelsaZo.Tests.Jobs
{
    /// <summary>
    /// Opening a chart (a new one from the home screen, one from a dispatch, one from the chart
    /// list) through the reads ChartController's constructor (ChartController.Constructor.cs) and its first
    /// page (DispatchChartController.AttachEvent) make; and the custom elements page. The
    /// controllers themselves hold WPF types, so the services they call are called here in their order.
    /// </summary>
    [Collection("Jobs")]
    public class ChartOpenJobTests
    {
        private readonly JobsFixture fixture;
        private readonly IChartService charts;

        public ChartOpenJobTests(JobsFixture fixture)
        {
            this.fixture = fixture;
            fixture.SignIn();
            charts = fixture.Resolve<IChartService>();
        }

        private static Dictionary<string, object> ByPrid(decimal prid)
        {
            return new Dictionary<string, object> { { "PRID", prid } };
        }

        /// <summary>The rows the ChartController constructor loads before its new-chart and dispatch steps.</summary>
        private Dictionary<string, TableRow> Open(ChartDetails details)
        {
            var tables = new Dictionary<string, TableRow>();
            tables["PT_MAIN"] = charts.GetEditablePatientDetails(details.PTID);
            foreach (var name in new[] { "SERVICES", "PR_DEFAULTS", "TB_DATAPOINTS", "CMDFAC", "REGION", "SERVICE_MDT_CONFIG" })
            {
                tables[name] = charts.GetTableRow(name, new Dictionary<string, object>());
            }
            foreach (var name in new[] { "PR_MAIN", "PR_TEMPLATE_APPLIED", "PR_ASSESS", "V_LOCATION_REF", "V_RPT_PT_MEDS", "V_PR_VITALS_FIRST", "V_PR_VITALS_LAST",
                                         "V_PRMODES_SERVICES_REF", "V_PR_NEMSIS3_EXAM_HEART", "V_PRMAIN_CONFIG", "V_PRMODES_SERVICES_REC", "V_PR_CREW1", "V_PR_CREW2",
                                         "V_PR_CREW3", "V_PR_CREW4", "PR_DIAGNOSIS", "PR_IMPRESSION", "PR_INJURY_SYSTEM", "PR_INJURY_SYMPTOMS", "PR_INJURY",
                                         "PR_PROC_COMPLICATIONS", "CAD_STOR_MAIN" })
            {
                tables[name] = charts.GetTableRow(name, ByPrid(details.PRID));
            }
            tables["TB_PROUTCOME"] = charts.GetTableRow("TB_PROUTCOME", new Dictionary<string, object> { { "ID", tables["SERVICES"]["OUTCOME_DEFAULT"] } });
            Assert.NotNull(charts.GetTableRows("V_PR_DEFAULTS_EXAM", new Dictionary<string, object>()));
            if (charts.IsFireReportsEnabled(1))
            {
                tables["PR_NFIRS"] = charts.GetTableRow("PR_NFIRS", ByPrid(details.PRID));
            }
            // UpdateExamConfig parses both settings as numbers (int.Parse) while the chart has no exam setup.
            int number;
            Assert.True(int.TryParse(tables["TB_DATAPOINTS"]["DP_ASSESS_EXT"].ToSafeString(), out number));
            Assert.True(int.TryParse(tables["SERVICES"]["PR_ASSESS_EXT"].ToSafeString(), out number));
            return tables;
        }

        /// <summary>
        /// The first page: the dispatch page's tables, and its response-code visibility read off the
        /// units row whose UNIT_ID reads as the chart's (as text), from its RESPONSECODE.
        /// </summary>
        private void ShowDispatchPage(decimal prid, TableRow prMain)
        {
            var unit = charts.GetDataTable("UNITS", new Dictionary<string, object>()).Rows.Cast<DataRow>().Single(r => r["UNIT_ID"].ToSafeString() == prMain["UNIT_ID"].ToSafeString());
            Assert.True(unit.Table.Columns.Contains("RESPONSECODE"));
            Assert.NotNull(charts.GetDataTable("TB_PRRESPONSE_CODES", new Dictionary<string, object>()));
            Assert.NotNull(charts.DataTableUnits);
            Assert.NotNull(charts.DataTableUnitType);
            foreach (var name in new[] { "PR_DISPO", "PR_DISPO_RELEASE_REASON", "PR_MAIN_EXT" })
            {
                Assert.NotNull(charts.GetTableRow(name, ByPrid(prid)));
            }
        }

        [Fact]
        public void OpenChart_NewFromHome_FromDispatch_AndAgainFromTheList()
        {
            fixture.Seed("INSERT OR REPLACE INTO UNITS (UNIT_ID, UNIT_LOCAL_ID) VALUES (10, 1)");
            fixture.Seed("INSERT OR REPLACE INTO TB_PRMODES (ID, NAME) VALUES (71, 'Lights and sirens')");
            fixture.Seed("INSERT OR REPLACE INTO TB_PRRESPONSE_CODES (ID, NAME, DEFAULTITEM) VALUES (81, 'Emergent', 1)");

            // New chart (PRID 0): the service's defaults, then PR_MAIN is saved and gets its PRID.
            var tables = Open(new ChartDetails());
            var main = tables["PR_MAIN"];
            main["SERVICE_ID"] = tables["SERVICES"]["SERVICE_ID"];
            main["CMDFAC_ID"] = tables["CMDFAC"]["CMDFAC_ID"];
            main["UNIT_ID"] = 10;
            main["CREW1"] = 7;
            main["DT_DISP"] = new DateTime(2024, 5, 1, 10, 1, 0);
            main["RESPONSE_CODE"] = charts.GetTableRow("TB_PRRESPONSE_CODES", new Dictionary<string, object> { { "DEFAULTITEM", 1 } }).Value("ID");
            main["REF_MODE"] = 71;
            Assert.True(charts.SavePatientDetails(main, "SQL_PR_MAIN_ID", "PR_MAIN", "PRID"));
            var prid = main["PRID"].GetDecimal();
            Assert.True(prid > 0);
            var findings = charts.GetTableRow("PR_EXAM_FINDINGS", new Dictionary<string, object> { { "PRID", prid }, { "EXAM_LOCATION_ID", 1 } });
            Assert.Null(findings["SQL_PR_EXAM_FINDINGS_ID"]);
            Assert.NotNull(fixture.Resolve<ICrewService>().GetCrew(prid));
            ShowDispatchPage(prid, main);

            // The same chart from the chart list: the views give this chart's row.
            tables = Open(new ChartDetails { PRID = prid });
            Assert.Equal(81m, tables["PR_MAIN"]["RESPONSE_CODE"].GetDecimal());
            Assert.Equal("Lights and sirens", tables["V_PRMODES_SERVICES_REF"]["NAME"]);
            Assert.Null(tables["V_PRMODES_SERVICES_REC"]["ID"]);
            Assert.Equal("Demo EMS", tables["V_PRMAIN_CONFIG"]["SERVICE_NAME"]);
            fixture.Seed("INSERT INTO PR_EXAM (PRID, LOCATION_ID, EXAM_VALUE_ID) VALUES (@p0, 6, 3514001)", prid);
            Assert.Equal(3514001m, charts.GetTableRow("V_PR_NEMSIS3_EXAM_HEART", ByPrid(prid))["ID"].GetDecimal());

            // From a dispatch: CreateChart reads the service's one-chart-per-call flag (ToString on
            // its value), saves the call's chart (as SaveChart does), then OpenChart opens it from CAD.
            var dispatch = fixture.Resolve<IDispatchService>();
            Assert.NotNull(dispatch.Services[ColumnStringDeclarations.PR_DISPATCH_ID_UNIQUE]);
            var dispatched = ChartListJobTests.StartChart(dispatch, new DispatchCallDetails { DispatchId = "O-" + Guid.NewGuid().ToString("N").Substring(0, 6), PatientLastName = "Ray" }, 7);
            var details = charts.GetChartDetails(dispatched);
            details.PTID = charts.GetTableRow("PR_MAIN", ByPrid(dispatched))["PTID"].GetDecimal();
            details.IsOpenedFromCad = true;
            tables = Open(details);
            Assert.Equal("Ray", tables["PT_MAIN"]["LNAME"]);
            Assert.Equal(dispatched, tables["V_PR_CREW1"]["PRID"].GetDecimal());
            Assert.Equal(1m, tables["V_PRMAIN_CONFIG"]["SERVICE_ID"].GetDecimal());
            ShowDispatchPage(dispatched, tables["PR_MAIN"]);
        }

        /// <summary>
        /// A CAD update's date of birth stored by the chart's InsertCADDetails (CAD_STOR_MAIN.PT_DOB)
        /// and read back as the chart's Update CAD reads it (the reopened chart's row through
        /// GetDispatchCallDetails); the scene grid's name saved as the referring/receiving page
        /// saves PR_MAIN (SCENEGRID) and read back with the chart.
        /// </summary>
        [Fact]
        public void CadDateOfBirth_AndSceneGridName_ReadBackAsSaved()
        {
            var dispatch = fixture.Resolve<IDispatchService>();
            var prid = ChartListJobTests.StartChart(dispatch, new DispatchCallDetails { DispatchId = "D-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7);
            var chart = FollowupJobTests.ChartWithoutConstructor(charts, new ChartDetails { PRID = prid }, out _, out var tables);
            // The constructor's rows: CAD_STOR_MAIN by PRID; and the lock its field initializer makes.
            typeof(ChartController).GetField("insertCADLock", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(chart, new object());
            tables["CAD_STOR_MAIN"] = charts.GetTableRow("CAD_STOR_MAIN", ByPrid(prid));
            chart.InsertCADDetails(new DispatchCallDetails { PatientDob = new DateTime(1990, 4, 2) });
            var main = charts.GetTableRow("PR_MAIN", ByPrid(prid));
            main["SCENEGRID"] = "North 4";
            Assert.True(fixture.Resolve<IReferringReceivingService>().SaveTableRow(main, "PR_MAIN", "SQL_PR_MAIN_ID", null));

            var stored = charts.GetTableRows("CAD_STOR_MAIN", ByPrid(prid)).Single();
            Assert.Equal(new DateTime(1990, 4, 2), dispatch.GetDispatchCallDetails(stored.ToDataRow(), "1").PatientDob);
            Assert.Equal("North 4", charts.GetTableRow("PR_MAIN", ByPrid(prid))["SCENEGRID"]);
        }

        /// <summary>
        /// The chart's Update CAD (UpdateCADChart) with a call that has both places' coordinates: the
        /// referring ones become the scene's GPS (SCENEGPS), the receiving ones the destination's (DESTGPS).
        /// </summary>
        [Fact]
        public void CadUpdate_KeepsTheReceivingCoordinatesAsTheDestination()
        {
            var prid = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "G-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7);
            var chart = FollowupJobTests.ChartWithoutConstructor(charts, new ChartDetails { PRID = prid }, out _, out var tables);
            typeof(ChartController).GetField("_messageBoxService", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(chart, fixture.Messages);
            tables["PR_MAIN"] = charts.GetTableRow("PR_MAIN", ByPrid(prid));

            chart.UpdateCADChart(new DispatchCallDetails { ReferringLatitudeLongitude = "40.1/-75.2", ReceivingLatitudeLongitude = "40.3/-75.4" });

            Assert.Equal("40.1,-75.2", tables["PR_MAIN"]["SCENEGPS"]);
            Assert.Equal("40.3,-75.4", tables["PR_MAIN"]["DESTGPS"]);
        }

        /// <summary>
        /// A new chart for another patient of a call (the associated patients' Add: ChartController
        /// made with the current chart as the related report, ConvertToChart), after its PR_MAIN is
        /// saved: DispatchInformationUpdate copies the related report's referring/receiving row,
        /// which has a location code, to the new chart; the related report keeps its own row.
        /// </summary>
        [Fact]
        public void ChartForARelatedPatient_CopiesTheReferringReceivingRow_AndTheRelatedReportKeepsIt()
        {
            var dispatch = fixture.Resolve<IDispatchService>();
            var related = ChartListJobTests.StartChart(dispatch, new DispatchCallDetails { DispatchId = "R-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7);
            fixture.Seed("INSERT INTO PR_REFREC (PRID, LOCATION_CODE, LOCATION_TYPE) VALUES (@p0, 'H12', 1)", related);
            var prid = ChartListJobTests.StartChart(dispatch, new DispatchCallDetails { DispatchId = "R-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7);

            var chart = FollowupJobTests.ChartWithoutConstructor(charts, new ChartDetails { PRID = prid, RelatedPatientPRID = related }, out _, out _);
            typeof(ChartController).GetMethod("DispatchInformationUpdate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(chart, null);

            Assert.Equal("H12", charts.GetTableRows("PR_REFREC", ByPrid(related)).Single()["LOCATION_CODE"]);
            Assert.Equal("H12", charts.GetTableRows("PR_REFREC", ByPrid(prid)).Single()["LOCATION_CODE"]);
        }

        [Fact]
        public void CustomElements_TheServicesElementsShow_AndTheChartKeepsTheAnswer()
        {
            var prid = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "C-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7);
            var service = fixture.Resolve<ICustomElementsService>();

            // ChartController's HasCustomElements (chart id 0), then the page's dataset pick.
            Assert.Equal(new[] { "OH" }, service.GetAvailableDatasets());
            Assert.NotEmpty(service.GetCustomConfigValues(0, "OH"));
            var element = Assert.IsType<CustomElementsConfigValueComboBox>(service.GetCustomConfigValues(prid, "OH").Single());
            Assert.Equal("Seat belt used", element.Name);
            Assert.Equal("eCustom.01", element.ElementNumber);
            Assert.Equal("3.4.0", element.Version);

            element.SelectedComboBoxItem = element.CustomElementValues.Single(v => v.Display == "Yes");
            Assert.True(service.SaveCustomElements(prid, "OH", new[] { element }));
            var reloaded = (CustomElementsConfigValueComboBox)service.GetCustomConfigValues(prid, "OH").Single();
            Assert.Equal("1", reloaded.SelectedComboBoxItem.Value);
        }
    }
}
