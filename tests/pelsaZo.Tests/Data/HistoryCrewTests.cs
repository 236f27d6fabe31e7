/*
 * Exercises the patient-history, medication, allergy and crew gateways against the shared
 * LocalDatabase fixture. Each test seeds its code tables, saves a chart through
 * ChartPatientTests.SaveChart, and then inserts, reads, updates and deletes rows for that chart.
 * History rows are checked against the chart's patient in PR_MAIN. Crew checks cover the crew
 * columns on PR_MAIN, crew levels, a single role and multiple roles.
 */
using pelsaZo.Data.Gateways;
using pelsaZo.Data.Repositories;
using System;
using System.Linq;
using Xunit;

namespace pelsaZo.Tests.Data
{
    /// <summary>
    /// Past medical history, home medications and allergies of a chart's patient, and the chart's
    /// crew, through their gateways.
    /// </summary>
    [Collection("LocalDatabase")]
    public class HistoryCrewTests
    {
        private readonly LocalDatabase db;

        public HistoryCrewTests(LocalDatabase db)
        {
            this.db = db;
            // DataContext.Current is static; the direct queries below run through the fixture's
            // context set here.
            DataContext.Current = db.Context;
        }

        [Fact]
        public void History_IsKeptPerChartForItsPatient()
        {
            db.Seed("INSERT INTO TB_ICD10 (ID, NAME) VALUES (501, 'Hypertension')");
            var prid = ChartPatientTests.SaveChart("Lee", 7, new DateTime(2024, 5, 3, 7, 0, 0));
            var gateway = new PmhxMedsAllergyGateway(db.Database);

            // The -1 "None" row does not show in the normal layout list, which holds only Asthma,
            // but it does show in the ICD layout list below.
            Assert.True(gateway.InsertPMHXDetailsForNormalLayout(prid, 3, "Asthma"));
            Assert.True(gateway.InsertPMHXDetailsForNormalLayout(prid, -1, "None"));
            // Uses the TB_ICD10 id 501 seeded above, which reads back by its name, Hypertension.
            Assert.True(gateway.InsertPMHXDetailsForICD9Layout(prid, 501, "T"));

            var normal = gateway.GetPMHXDetailsForNormalLayout(prid).Single();
            Assert.Equal("Asthma", normal.Name);
            Assert.Equal(3m, normal.Id);
            // History is stored against the patient: the PT_PMHX row's PTID must equal the PTID
            // that PR_MAIN holds for this chart.
            var ptid = DataContext.Current.Query("PR_MAIN").Select("PTID").Where(new { PRID = prid }).AsRows().Single()["PTID"];
            Assert.Equal(Convert.ToDecimal(ptid), Convert.ToDecimal(DataContext.Current.Query("PT_PMHX").Select("PTID").Where(new { SQL_PT_PMHX_ID = normal.PmhxId }).AsRows().Single()["PTID"]));
            var coded = gateway.GetPMHXDetailsForIcd9Layout(prid);
            Assert.Equal(new[] { "Hypertension", "None" }, coded.Select(p => p.Name));
            // Deleting by Icd9Id and by PmhxId leaves only the None row.
            Assert.True(gateway.DeletePMHXDetailsForICD9Layout(coded[0].Icd9Id));
            Assert.True(gateway.DeletePMHXDetailsForNormalLayout(normal.PmhxId));
            Assert.Equal(new[] { "None" }, gateway.GetPMHXDetailsForIcd9Layout(prid).Select(p => p.Name));

            // Writes the emergency info flag and the last oral intake time onto the chart's
            // PR_MAIN row; GetEmergencyInfoFromPRMain reads them back.
            Assert.True(gateway.UpdatePRMainForPMHX(1, new DateTime(2024, 5, 3, 6, 0, 0), prid));
            var info = gateway.GetEmergencyInfoFromPRMain(prid);
            Assert.Equal(1m, Convert.ToDecimal(info.EmergencyInfo));
            Assert.Equal(new DateTime(2024, 5, 3, 6, 0, 0), info.LASTORALINTAKE);
        }

        [Fact]
        public void MedicationsAndAllergies_AreInsertedUpdatedAndDeleted()
        {
            db.Seed("INSERT INTO TB_MEDS (ID, NAME) VALUES (21, 'Metformin')");
            db.Seed("INSERT INTO TB_MEDS_FREQUENCY (ID, NAME) VALUES (2, 'Twice a day')");
            var prid = ChartPatientTests.SaveChart("Kim", 7, new DateTime(2024, 5, 3, 8, 0, 0));
            var gateway = new PmhxMedsAllergyGateway(db.Database);

            // Inserts med id 21 with dose 500 and frequency id 2; reading back resolves frequency
            // 2 to its TB_MEDS_FREQUENCY name.
            Assert.True(gateway.InsertMedsDetailsForExtendedLayout("Metformin", 21m, 500m, null, prid, null, 2m));
            var med = gateway.GetMedsDetailsForExtendedLayout(prid).Single();
            Assert.Equal(new object[] { "Metformin", 500m, "Twice a day" }, new object[] { med.CodedName, med.Dose, med.Frequency });
            Assert.True(gateway.UpdateMedsDetailsForExtendedLayout(med.MedsId, "Metformin", 21m, 850m, null, null, 2m));
            Assert.Equal(850m, gateway.GetMedsDetailsForExtendedLayout(prid).Single().Dose);
            // The simple layout list also shows the extended-layout med, in insertion order before
            // the free-text one.
            Assert.True(gateway.InsertMedsDetailsForSimpleLayout(prid, 0, "Fish oil"));
            Assert.Equal(new[] { "Metformin", "Fish oil" }, gateway.GetMedsDetailsForSimpleLayout(prid).Select(m => m.Name));
            Assert.True(gateway.DeleteMedsDetailsForSimpleLayout(med.MedsId));
            Assert.True(gateway.DeleteAllMedsDetailsForSimpleLayout(prid));
            Assert.Empty(gateway.GetMedsDetailsForSimpleLayout(prid));

            Assert.True(gateway.InsertAllergyDetails(prid, 0, "Penicillin"));
            Assert.True(gateway.InsertAllergyDetails(prid, 0, "Latex"));
            // First gives the first allergy inserted, Penicillin.
            var allergy = gateway.GetAllergyDetails(prid).First();
            Assert.Equal("Penicillin", allergy.Name);
            Assert.True(gateway.DeleteAllergyDetails(allergy.AllergyId));
            Assert.Equal("Latex", gateway.GetAllergyDetails(prid).Single().Name);
            Assert.True(gateway.DeleteAllAllergyDetails(prid));
            Assert.Empty(gateway.GetAllergyDetails(prid));
        }

        [Fact]
        public void Crew_IsAssignedWithLevelsAndRoles()
        {
            db.Seed("INSERT INTO USERS (USER_ID, FNAME, LNAME, CERT_ID, CERT_NAME, CERT_STATE) VALUES (8, 'Sam', 'Ng', 'P-88', 'Paramedic', 'OH')");
            var prid = ChartPatientTests.SaveChart("Fox", 7, new DateTime(2024, 5, 3, 9, 0, 0));
            var gateway = new CrewGateway(db.Database);

            // Crew 1 reads back as 7, the user the chart was saved with; crew 3 was never set and
            // reads 0.
            Assert.True(gateway.UpdatePrMainCrew2(8m, prid));
            Assert.True(gateway.UpdatePrMainCrewOther("Volunteer", prid));
            var selected = gateway.GetSelectedCrewUser(prid);
            Assert.Equal(new object[] { 7m, 8m, 0m, "Volunteer" }, new object[] { selected.SelectedCrew1User, selected.SelectedCrew2User, selected.SelectedCrew3User, selected.CrewOther });
            Assert.Equal("Paramedic", gateway.GetCrewCertificate(8).CertificateName);

            // Updating a crew level fails while crew id 2 has no row; InsertCrewLevel creates it,
            // and the updates after that succeed.
            Assert.False(gateway.UpdateCrewLevel("P", 2, prid));
            Assert.True(gateway.InsertCrewLevel("P", 2, prid));
            Assert.True(gateway.UpdateCrewLevelState("EMT-P", "OH", 2, prid));
            Assert.True(gateway.UpdateCrewRole(3, 2, prid));
            // Multiple roles are kept apart from the single role set by UpdateCrewRole; roles 3
            // and 4 both come back in MultipleRoles.
            Assert.True(gateway.InsertMultipleCrewRole(3, 2, prid));
            Assert.True(gateway.InsertMultipleCrewRole(4, 2, prid));

            var crew = gateway.GetCrew(prid).Single();
            Assert.Equal(new object[] { "EMT-P", 2m, "OH", "P", 3m }, new object[] { crew.CrewLevel, crew.Id, crew.LevelState, crew.PS, crew.Role });
            Assert.Equal(new[] { 3, 4 }, crew.MultipleRoles.Select(r => (int)r.Role).OrderBy(r => r));
            // The multiple roles are deleted, then the crew row, after which GetCrew returns
            // nothing for the chart.
            Assert.True(gateway.DeleteMultipleCrewRole(2, prid));
            Assert.True(gateway.DeleteCrew(2, prid));
            Assert.Empty(gateway.GetCrew(prid));
        }
    }
}
