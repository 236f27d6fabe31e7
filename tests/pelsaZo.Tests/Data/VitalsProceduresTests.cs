/*
 * Tests that save vitals and a medication procedure through VitalService, the way the vitals
 * screen does, and read them back through VitalGateway, ActivityLogGateway and
 * PatientChartMedsIVGateway. The LocalDatabase collection fixture shares one database across the
 * tests. Each test takes its own PRID from NewPrid, so rows left by one test do not show up in
 * another. The SaveVitals helper makes the event that a medication row is attached to.
 */
using pelsaZo.Application.Services;
using pelsaZo.Data.Gateways;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xunit;

namespace pelsaZo.Tests.Data
{
    /// <summary>
    /// Vitals and procedures saved as the vitals screen saves them (VitalService), read back
    /// through the vital, activity log and medications/IV gateways.
    /// </summary>
    [Collection("LocalDatabase")]
    public class VitalsProceduresTests
    {
        private readonly LocalDatabase db;
        private readonly VitalService vitals;

        public VitalsProceduresTests(LocalDatabase db)
        {
            this.db = db;
            // The static DataContext.Current is pointed at this database's context before the
            // service is built. xUnit does not run the tests of one collection in parallel, so
            // this shared setting is not overwritten mid-test.
            DataContext.Current = db.Context;
            vitals = new VitalService(new VitalGateway(db.Database));
        }

        private decimal SaveVitals(decimal prid, DateTime dt, decimal heartRate)
        {
            // The event id is taken before the insert. The vitals row and any procedure passed the
            // returned id share it.
            var eventId = vitals.GetNextEventIdFromVitals(prid);
            // A null event id gives a blank row, so SaveVitals inserts it.
            var row = vitals.GetEditableVitals(null);
            row["PRID"] = prid;
            row["EVENTID"] = eventId;
            row["DT"] = dt;
            row["VS_HR"] = heartRate;
            row["VS_BPS"] = 120m;
            Assert.True(vitals.SaveVitals(row, "PR_VITALS", "SQL_PR_VITALS_ID", "SQL_PR_VITALS_ID"));
            // The key column is filled only once the insert has run.
            Assert.NotNull(row["SQL_PR_VITALS_ID"]);
            return eventId;
        }

        private TableRow SaveMedication(decimal prid, decimal eventId, DateTime dt)
        {
            // FIELD3, FIELD1, FIELD6 and FIELD2 carry the medication, dose, unit and route codes.
            // With the seeded lookups, 11, 4, 2 and 5 read back as Aspirin, 4, mg and PO.
            var row = vitals.GetEditableProcedures(null, "Medication");
            row["PRID"] = prid;
            row["EVENTID"] = eventId;
            row["DT"] = dt;
            row["PROCEDURE"] = "Medication";
            row["FIELD3"] = "11";
            row["FIELD1"] = "4";
            row["FIELD6"] = "2";
            row["FIELD2"] = "5";
            row["SEQ"] = 1m;
            // ID 7 is the crew member. It is seeded as the user Pat Medic, which the activity log
            // shows as the procedure's crew.
            row["ID"] = 7m;
            Assert.True(vitals.SaveVitals(row, "PR_PROCEDURES", "SQL_PR_PROCEDURES_ID", "SQL_PR_PROCEDURES_ID"));
            return row;
        }

        [Fact]
        public void Vitals_AreInsertedUpdatedAndReadByEvent()
        {
            var prid = db.NewPrid();
            var dt = new DateTime(2024, 5, 2, 8, 0, 0);
            var eventId = SaveVitals(prid, dt, 88m);
            // A PRID with no vitals starts at event 1. After this row, the next id becomes 2.
            Assert.Equal(1m, eventId);

            var row = vitals.GetEditableVitals(eventId, prid);
            Assert.Equal(88m, Convert.ToDecimal(row["VS_HR"]));
            row["VS_HR"] = 92m;
            // This row already carries its key, so this save updates the row rather than adding a
            // second one.
            Assert.True(vitals.SaveVitals(row, "PR_VITALS", "SQL_PR_VITALS_ID", "SQL_PR_VITALS_ID"));

            Assert.Equal(92m, Convert.ToDecimal(vitals.GetEditableVitals(eventId, prid)["VS_HR"]));
            Assert.Equal(dt, Convert.ToDateTime(vitals.GetVitals(prid, "VS_HR", 1, 0).Rows[0]["DT"]));
            Assert.Equal(2m, vitals.GetNextEventIdFromVitals(prid));
        }

        [Fact]
        public void Medication_IsReadBackWithItsCodes_AndTheActivityLogListsAndDeletesIt()
        {
            db.Seed("INSERT INTO TB_MEDS (ID, NAME) VALUES (11, 'Aspirin')");
            db.Seed("INSERT INTO TB_MEDS_UNITS (ID, NAME) VALUES (2, 'mg')");
            db.Seed("INSERT INTO TB_MEDS_ROUTES (ID, NAME) VALUES (5, 'PO')");
            db.Seed("INSERT INTO USERS (USER_ID, FNAME, LNAME) VALUES (7, 'Pat', 'Medic')");
            var prid = db.NewPrid();
            var dt = new DateTime(2024, 5, 2, 9, 0, 0);
            var eventId = SaveVitals(prid, dt, 100m);
            SaveMedication(prid, eventId, dt);

            var medication = new VitalGateway(db.Database).GetMedications(eventId, prid).Single();
            Assert.Equal(new[] { "Aspirin", "4", "mg", "PO" }, new[] { medication.Medication, medication.Dose, medication.Unit, medication.Route });
            Assert.Equal(7m, medication.CrewId);

            var log = new ActivityLogGateway(db.Database);
            var activity = log.GetAllActivities(prid).Single();
            Assert.Equal("100", activity.BasicVital.HeartRate);
            Assert.Equal("Medication", activity.Procedure.Name);
            Assert.Equal("Pat Medic", activity.Procedure.Crew);
            Assert.Equal(dt, activity.Time);

            // Deleting the activity also removes its medication procedure, as the empty
            // GetMedications result shows.
            log.DeleteActivity(activity);
            Assert.Empty(log.GetAllActivities(prid));
            Assert.Empty(new VitalGateway(db.Database).GetMedications(eventId, prid));
        }

        [Fact]
        public void PriorMedications_AreInsertedWithTheNextSequence()
        {
            var prid = db.NewPrid();
            var gateway = new PatientChartMedsIVGateway(db.Database);

            Assert.True(gateway.InsertMedsIVDetails(prid, new ObservableCollection<object> { new Meds { Name = "Aspirin" }, new Meds { Name = "Insulin" } }));
            Assert.True(gateway.InsertMedsIVDetails(prid, new ObservableCollection<object> { new Meds { Name = "Heparin" } }));

            var meds = gateway.GetMedsIVDetails(prid).Cast<PatientChartMedsIV>().ToList();
            // Each InsertMedsIVDetails call stores one row. Its names are joined by commas, and
            // the row takes the next MEDSEQ.
            Assert.Equal(new[] { "Aspirin,Insulin", "Heparin" }, meds.Select(m => m.Medication));
            Assert.Equal(meds[0].MedSeq + 1, meds[1].MedSeq);
            Assert.Equal(meds[1].MedSeq, gateway.GetMaxSeqMeds(prid));

            // The PTA meds screen keeps the chosen route in ROUTE: an IV's number when ROUTE_CODED
            // is 1, a route when it is 2; the list shows either.
            db.Seed("INSERT OR REPLACE INTO TB_MEDS_ROUTES (ID, NAME) VALUES (1, 'IM'), (2, 'SL')");
            // ROUTE_CODED is set to MEDSEQ minus (first MedSeq minus 1). So the first row gets 1
            // and the second gets 2, both with ROUTE 2. Row one then shows as IV#2, and row two
            // shows route 2, SL.
            db.Seed("UPDATE PR_PRIOR_MEDS SET DT = '2024-05-01 10:00:00', ROUTE_CODED = MEDSEQ - @p0, ROUTE = 2 WHERE PRID = @p1", meds[0].MedSeq - 1, prid);
            Assert.Equal(new[] { "IV#2", "SL" }, gateway.GetPatientChartMeds(prid).Select(m => m.IVOtherRoute));
        }
    }
}
