using pelsaZo.Application;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.Framework.Dynamic.Models;
using System;
using System.Collections.Generic;
using Xunit;

namespace pelsaZo.Tests.Jobs
{
    /// <summary>
    /// The vitals window's procedure editors and the chart's fluids page: what their inputs set is
    /// saved as their view models and controllers save it.
    /// </summary>
    [Collection("Jobs")]
    public class ProcedureEditorJobTests
    {
        private readonly JobsFixture fixture;
        private readonly IVitalService vitals;
        private readonly decimal prid;

        public ProcedureEditorJobTests(JobsFixture fixture)
        {
            this.fixture = fixture;
            DataContext.Current = new DataContext(fixture.Database);
            OptiMobileContext.Current.CurrentUser = new User { UserId = 7, UserName = "medic" };
            OptiMobileContext.Current.CurrentService = new Service { ServiceID = 1 };
            vitals = fixture.Resolve<IVitalService>();
            prid = ChartListJobTests.StartChart(fixture.Resolve<IDispatchService>(), new DispatchCallDetails { DispatchId = "P-" + Guid.NewGuid().ToString("N").Substring(0, 6) }, 7);
        }

        /// <summary>
        /// The childbirth editor: the attempts box and a fetal assessment pick (bound to
        /// Tables.PR_PROCEDURES.U and Tables.PR_FETAL_ASSESSMENT) are saved with the vitals event.
        /// </summary>
        [Fact]
        public void Childbirth_SavesTheProcedureAndItsFetalAssessmentWithTheVitalsEvent()
        {
            var vitalRow = vitals.GetEditableVitals(null, prid);
            vitalRow["PRID"] = prid;
            vitalRow["DT"] = new DateTime(2024, 5, 1, 10, 30, 0);
            vitals.SaveVitals(vitalRow, "PR_VITALS", "SQL_PR_VITALS_ID", "SQL_PR_VITALS_ID");
            vitalRow["EVENTID"] = vitalRow["SQL_PR_VITALS_ID"];

            var editor = new ProcedureChildBirthViewModel(fixture.Resolve<ILookupService>(), vitals, new ChartDetails { PRID = prid });
            editor.Tables.GetValue<DynamicModel>("PR_PROCEDURES")["U"] = "2";
            editor.Tables.GetValue<DynamicModel>("PR_FETAL_ASSESSMENT")["VARIABLITY"] = 3m;
            editor.SaveProcedure(vitalRow);

            var eventId = vitalRow["EVENTID"].GetDecimal();
            var procedure = vitals.GetEditableProcedures(eventId, "Childbirth");
            Assert.Equal(prid, procedure["PRID"].GetDecimal());
            Assert.Equal("Childbirth", procedure["PROCEDURE"].ToSafeString());
            Assert.Equal("2", procedure["U"].ToSafeString());
            Assert.Equal(3m, vitals.GetEditableFetalAssessment(eventId)["VARIABLITY"].GetDecimal());
        }

        /// <summary>
        /// The ventilator editor's settings and measures (Tables.PR_VENT) are columns of its row.
        /// </summary>
        [Fact]
        public void Ventilator_KeepsItsSettingsAndMeasures()
        {
            var vent = vitals.GetEditableVentilator(null, null);
            vent["PRID"] = prid;
            vent["EVENTID"] = 41m;
            vent["ACTION"] = 1m;
            vent["BREATH_TYPE"] = 2m;
            vent["RATE"] = "14";
            vent["FIO2"] = "40";
            vent["PIP"] = "28";
            vent["IE_RATIO"] = "1:2";
            vitals.SaveVitals(vent, "PR_VENT", "SQL_PR_VENT_ID");

            var stored = vitals.GetEditableVentilator(41m, prid);
            Assert.Equal(2m, stored["BREATH_TYPE"].GetDecimal());
            Assert.Equal("14", stored["RATE"].ToSafeString());
            Assert.Equal("40", stored["FIO2"].ToSafeString());
            Assert.Equal("28", stored["PIP"].ToSafeString());
            Assert.Equal("1:2", stored["IE_RATIO"].ToSafeString());
        }

        /// <summary>
        /// A fluid's amount saved twice through the fluids service with its id column, as
        /// FluidsController.OnTableChanged saves it, is one row holding the last amount and its unit.
        /// </summary>
        [Fact]
        public void Fluids_AnAmountChangedTwiceIsOneRowWithTheLastAmount()
        {
            var fluids = fixture.Resolve<IFluidsService>();
            var key = new Dictionary<string, object> { { "PRID", prid }, { "ID", 3m }, { "BEFORE_DURING", 1m } };
            var row = fluids.GetTableRow("PR_FLUIDS_V2", key);
            row["PRID"] = prid;
            row["ID"] = 3m;
            row["INTAKE_OUTPUT"] = 1m;
            row["BEFORE_DURING"] = 1m;
            row["UNITS"] = "mL";
            row["AMOUNT"] = "100";
            fluids.SaveFluids(row, "PR_FLUIDS_V2", "SQL_PR_FLUIDS_V2_ID", "SQL_PR_FLUIDS_V2_ID");
            row["AMOUNT"] = "250";
            fluids.SaveFluids(row, "PR_FLUIDS_V2", "SQL_PR_FLUIDS_V2_ID", "SQL_PR_FLUIDS_V2_ID");

            var stored = fluids.GetTableRow("PR_FLUIDS_V2", key);
            Assert.Equal("250", stored["AMOUNT"].ToSafeString());
            Assert.Equal("mL", stored["UNITS"].ToSafeString());
            Assert.Equal(1L, fixture.Manager.ExecuteScalar("SELECT COUNT(*) FROM PR_FLUIDS_V2 WHERE PRID = @p0",
                new List<DatabaseHelperParameter> { new DatabaseHelperParameter("@p0", prid) }));
        }
    }
}
