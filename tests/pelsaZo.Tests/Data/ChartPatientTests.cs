/*
 * Runs against the LocalDatabase fixture shared by the "LocalDatabase" collection. Each test saves
 * a chart through SaveChart, which uses DispatchService, and then reads it back through
 * PatientInformationGateway, TimesService, PatientInformationService or direct DataContext
 * queries. The constructor points the static DataContext.Current at the fixture before any test,
 * so services built without a database read this one.
 */
using pelsaZo.Application.Services;
using pelsaZo.Data.Gateways;
using pelsaZo.Data.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace pelsaZo.Tests.Data
{
    /// <summary>
    /// A new chart as the dispatch screen saves it, its patient, times and MOLST, read back
    /// through the patient gateway.
    /// </summary>
    [Collection("LocalDatabase")]
    public class ChartPatientTests
    {
        private readonly LocalDatabase db;

        public ChartPatientTests(LocalDatabase db)
        {
            this.db = db;
            // DataContext.Current is static. It is set before each test so that DispatchService
            // and TimesService, which take no database, use this fixture.
            DataContext.Current = db.Context;
        }

        /// <summary>
        /// DispatchService.SaveChart: the patient and the chart take the ids the database gives them.
        /// </summary>
        internal static decimal SaveChart(string lastName, decimal crew, DateTime dispatched)
        {
            // The rows handed out by DispatchService are filled and then written by SaveChart. The
            // new chart's number is read back from prMain, so SaveChart has to leave the generated
            // PRID in that row.
            var dispatch = new DispatchService(null);
            var prMain = dispatch.PRMainDetails;
            prMain["DT_DISP"] = dispatched;
            prMain["CREW1"] = crew;
            prMain["CC"] = "Chest pain";
            var ptMain = dispatch.GetTableRow("PT_MAIN");
            ptMain["LNAME"] = lastName;
            ptMain["FNAME"] = "Ann";
            var referring = dispatch.GetTableRow("PR_ADDRESS");
            // The two PR_ADDRESS rows differ only by REFREC, 1 and 0.
            referring["REFREC"] = 1;
            referring["ADDR1"] = "1 Main St";
            var receiving = dispatch.GetTableRow("PR_ADDRESS");
            receiving["REFREC"] = 0;
            Assert.True(dispatch.SaveChart(prMain, referring, receiving, ptMain));
            return Convert.ToDecimal(prMain["PRID"]);
        }

        [Fact]
        public void SavedChart_IsReadBackWithItsPatient()
        {
            var prid = SaveChart("Doe", 7, new DateTime(2024, 5, 1, 10, 30, 0));
            var gateway = new PatientInformationGateway(db.Database);

            var patient = gateway.GetPatientDetails(prid);

            Assert.Equal("Doe", patient.LastName);
            Assert.Equal("Ann", patient.FirstName);
            Assert.Equal(prid, patient.PRID);
            Assert.True(patient.PTID > 0);
            // The saved chart is its own parent, since PARENT_PRID equals PRID. It links to the
            // patient's PTID and has SQL_PR_MAIN_ID filled.
            var chart = DataContext.Current.Query("PR_MAIN").SelectAllColumns().Where(new { PRID = prid }).AsRows().Single();
            Assert.Equal(prid, Convert.ToDecimal(chart["PARENT_PRID"]));
            Assert.Equal(patient.PTID, Convert.ToDecimal(chart["PTID"]));
            Assert.NotNull(chart["SQL_PR_MAIN_ID"]);
            Assert.Equal("1 Main St", DataContext.Current.Query("PR_ADDRESS").Select("ADDR1").Where(new { PRID = prid }).AsRows().Single()["ADDR1"]);
        }

        [Fact]
        public void Times_AreSavedOnTheChartAndReadBack()
        {
            var prid = SaveChart("Roe", 7, new DateTime(2024, 5, 1, 11, 0, 0));
            var times = new TimesService();
            var criteria = new Dictionary<string, object> { { "PRID", prid } };
            var prMain = times.GetTableRow("PR_MAIN", criteria);
            prMain["DT_ENROUTE"] = new DateTime(2024, 5, 1, 11, 2, 0);
            prMain["DT_ARRIVE"] = new DateTime(2024, 5, 1, 11, 9, 0);

            Assert.True(times.SavePatientDetails(prMain, "SQL_PR_MAIN_ID", "PR_MAIN", "SQL_PR_MAIN_ID"));

            var read = times.GetTableRow("PR_MAIN", criteria);
            Assert.Equal(new DateTime(2024, 5, 1, 11, 9, 0), Convert.ToDateTime(read["DT_ARRIVE"]));
            Assert.Equal(new DateTime(2024, 5, 1, 11, 2, 0), Convert.ToDateTime(read["DT_ENROUTE"]));
            // A PRID with no chart still returns a row, but its PRID is null. No null row and no
            // exception.
            var none = times.GetTableRow("PR_MAIN", new Dictionary<string, object> { { "PRID", -1 } });
            Assert.Null(none["PRID"]);
        }

        [Fact]
        public void Molst_IsInsertedReadAndDeleted()
        {
            var prid = SaveChart("Poe", 7, new DateTime(2024, 5, 1, 12, 0, 0));
            var gateway = new PatientInformationGateway(db.Database);
            var ptid = gateway.GetPatientDetails(prid).PTID;
            // Code 3 is seeded as 'DNR'. The lower-case "dnr" insert must read back as "DNR" with
            // Id 3, so the code is matched without regard to case. "Comfort care" has no code row,
            // keeps its own text and gets Id 0.
            db.Seed("INSERT INTO TB_MOLST (ID, NAME) VALUES (3, 'DNR')");

            Assert.True(gateway.InsertMOLST(prid, ptid, "dnr"));
            Assert.True(gateway.InsertMOLST(prid, ptid, "Comfort care"));

            var molst = gateway.GetMOLSTDetails(prid, ptid);
            Assert.Equal(new[] { "DNR", "Comfort care" }, molst.Select(m => m.Name));
            Assert.Equal(new decimal[] { 3, 0 }, molst.Select(m => m.Id));
            // Deleting by the first entry's Icd9Id leaves only the second.
            Assert.True(gateway.DeleteMOLST(molst[0].Icd9Id));
            Assert.Single(gateway.GetMOLSTDetails(prid, ptid));
        }

        /// <summary>
        /// PatientInformationService's response-mode descriptors: the chart's PR_RESPONSEMODE_DESCR
        /// rows, not the neonatal eye-care rows of a patient with the same number.
        /// </summary>
        [Fact]
        public void RefModeDescriptors_AreTheChartsResponseModeRows()
        {
            // The same number is used as the chart's PRID and as a PTID in PT_NEO_EYECARE. A query
            // that read the eye-care table would return ID 9 instead of 5.
            var prid = db.NewPrid();
            db.Seed("INSERT INTO PR_RESPONSEMODE_DESCR (PRID, ID) VALUES (@p0, 5)", prid);
            db.Seed("INSERT INTO PT_NEO_EYECARE (PTID, ID) VALUES (@p0, 9)", prid);
            var service = new PatientInformationService(new PatientInformationGateway(db.Database));

            // Both the editable row and the DataTable must give only ID 5.
            Assert.Equal(5m, Convert.ToDecimal(service.GetEditableRefModeDescriptors(prid)["ID"]));
            Assert.Equal(new[] { 5m }, service.GetRefModeDescriptors(prid).Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToDecimal(r["ID"])));
        }
    }
}
