using pelsaZo.Application;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;
using System;
using Xunit;

namespace pelsaZo.Tests.Jobs
{
    /// <summary>
    /// The vitals window's procedure editors: what their inputs set is saved as their view models
    /// save it.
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
            fixture.SignIn();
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
            var vitalRow = SaveEvent(new DateTime(2024, 5, 1, 10, 30, 0));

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
        /// The medical consult editor: an MD picked under "Other MD" (MDComboValue, which fills
        /// FIELD4 and FIELD1 from TB_COMMAND_MDS) and then unticked is saved neither in the
        /// procedure nor in its generated comment.
        /// </summary>
        [Fact]
        public void MedicalConsult_AnOtherMdPickedAndThenUnticked_IsNotSaved()
        {
            fixture.Seed("INSERT OR REPLACE INTO TB_COMMAND_MDS (NAME, ID, MD_NUMBER) VALUES ('Grey', 901, 55)");
            var vitalRow = SaveEvent(new DateTime(2024, 5, 1, 11, 0, 0));

            var editor = new ProcedureMedicalConsultViewModel(fixture.Resolve<ILookupService>(), vitals, new ChartDetails { PRID = prid });
            editor.IsOtherMdVisible = true;
            editor.MDComboValue = new LookupValue { Display = "Grey", Value = 901m };
            editor.IsOtherMdVisible = false;
            editor.SaveProcedure(vitalRow);

            var procedure = vitals.GetEditableProcedures(vitalRow["EVENTID"].GetDecimal(), "Medical Consult");
            Assert.Equal(string.Empty, procedure["FIELD4"].ToSafeString());
            Assert.Equal(string.Empty, procedure["FIELD1"].ToSafeString());
            Assert.DoesNotContain("Grey", procedure["COMMENTS"].ToSafeString());
        }

        /// <summary>
        /// A vitals event saved on the chart, its EVENTID set as the vitals window sets it before
        /// an editor saves into it.
        /// </summary>
        private TableRow SaveEvent(DateTime dt)
        {
            var vitalRow = vitals.GetEditableVitals(null, prid);
            vitalRow["PRID"] = prid;
            vitalRow["DT"] = dt;
            vitals.SaveVitals(vitalRow, "PR_VITALS", "SQL_PR_VITALS_ID", "SQL_PR_VITALS_ID");
            vitalRow["EVENTID"] = vitalRow["SQL_PR_VITALS_ID"];
            return vitalRow;
        }
    }
}
