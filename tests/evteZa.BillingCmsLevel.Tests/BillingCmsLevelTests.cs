/*
 * Checks BillingCmsLevelController.GetCmsLevel against a temporary SQLite database. The
 * constructor creates the database file, builds the full schema through LocalDatabase.Create,
 * inserts the seed rows and gives the controller a BillingCmsLevelRepository over the same
 * connection manager. Each test then changes procedure, vital or crew rows and checks how the
 * returned level moves, for example from 1010 to 1005, or from 990 to 1000. xUnit creates a new
 * instance for each test, so every test starts from the same seed, and Dispose drops the database
 * afterwards.
 */
using evteZa.BillingCmsLevel;
using pelsaZo.BillingCmsLevel;
using pelsaZo.Database;
using pelsaZo.Framework.Data.Sqlite;
using System;
using System.IO;
using Xunit;

namespace evteZa.BillingCmsLevel.Tests
{
    public class BillingCmsLevelTests : IDisposable
    {
        // Reference rows and two charts: 100 on an advanced unit, 200 on a basic one.
        private const string Rows = @"
INSERT INTO TB_UNIT_STAFFING (ID, NAME, IS_CCT, IS_ALS, IS_BLS) VALUES (1, 'ALS', 0, 1, 0), (2, 'BLS', 0, 0, 1);
INSERT INTO UNITS (UNIT_ID, UNIT_TYPE) VALUES (10, 1), (20, 1);
INSERT INTO TB_UNIT_TYPE (ID, NAME) VALUES (1, 'Ambulance');
INSERT INTO TB_PRIH (ID, IS_INTERFACILITY) VALUES (1, 0);
INSERT INTO TB_PRSCHED (ID, NAME) VALUES (1, 'Scheduled');
INSERT INTO SERVICES_BILLING (SERVICE_ID, EMERGENCY_CRITERIA, ALS1_IVMEDS) VALUES (7, 3, 0);
INSERT INTO TB_PRRESPONSE_CODES (ID, SERVICE_ID, EMERGENCY_RESPONSE, ALS) VALUES (1, 7, 1, 0), (2, 7, 0, 0);
INSERT INTO TB_PRRHYTHM (ID, NAME, NHTSA_VITAL, CMDFAC_ID) VALUES (4, 'Sinus', 1, 0);
INSERT INTO PR_MAIN (PRID, PTID, SERVICE_ID, UNIT_ID, UNIT_STAFF, SCHED, IH, RESPONSE_CODE, CREW1, REF_MODE, REC_MODE, ALS_ASSESSMENT)
  VALUES (100, 1, 7, 10, 1, 1, 1, 1, 5, 0, 0, 0), (200, 2, 7, 20, 2, 1, 1, 2, 6, 0, 0, 0);
INSERT INTO PR_PROCEDURES (PRID, EVENTID, [PROCEDURE], FIELD3) VALUES (100, 1, 'IV', 'Peripheral IV'), (100, 2, 'Defib', 'Defibrillation');";

        /// <summary>
        /// A GUID in the file name gives each test instance its own database file, so no test sees
        /// another test's changes.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), "pz-cms-" + Guid.NewGuid().ToString("N") + ".db");
        private readonly ConnectionManagerSQLite _manager;
        private readonly BillingCmsLevelController _controller;

        public BillingCmsLevelTests()
        {
            _manager = new ConnectionManagerSQLite(new ConnectionManagerConfiguration(_file, ""));
            // The schema has to exist before Rows runs, because those inserts name its tables and
            // columns.
            pelsaZo.Tests.LocalDatabase.Create(_manager);
            _manager.ExecuteNonQuery(Rows);
            _controller = new BillingCmsLevelController(new BillingCmsLevelRepository(_manager));
        }

        public void Dispose()
        {
            // The database is dropped through the manager before the manager is disposed, because
            // Drop works through that manager.
            new SQLiteDatabase(_manager).Drop();
            _manager.Dispose();
        }

        [Fact]
        public void AdvancedChartTakesTheHighestLevelItsProceduresReach()
        {
            // Defibrillation alone is advanced level 2; without it the IV gives advanced care in an
            // emergency (response code 1 is an emergency response under criteria 3).
            Assert.Equal(1010, _controller.GetCmsLevel(100));
            _manager.ExecuteNonQuery("DELETE FROM pr_procedures WHERE field3 = 'Defibrillation'");
            // With the defibrillation row gone, only the IV is left, and the level falls back to
            // its emergency advanced value.
            Assert.Equal(1005, _controller.GetCmsLevel(100));
        }

        [Fact]
        public void BasicChartIsRaisedByARhythmVital()
        {
            // Chart 200 uses staffing 2, which is basic, and has no vitals, giving 990. A rhythm
            // vital with rhythm 4, assessed by its crew member 6, raises it to 1000.
            Assert.Equal(990, _controller.GetCmsLevel(200));
            _manager.ExecuteNonQuery("INSERT INTO PR_VITALS (PRID, RHY_ID, VS_RHY, RHY_CODED, HR_METHOD, ASSESSED_BY) VALUES (200, 4, 4, 1, 0, 6)");
            Assert.Equal(1000, _controller.GetCmsLevel(200));
        }

        [Fact]
        public void AnImMedicationAloneGivesAdvancedCare()
        {
            // An IM medication is a medication row with route 1 and field3 81.
            _manager.ExecuteNonQuery("DELETE FROM pr_procedures WHERE prid = 100");
            // All of chart 100's procedures were deleted first, so this one medication row alone
            // decides the 1005.
            _manager.ExecuteNonQuery("INSERT INTO PR_PROCEDURES (PRID, EVENTID, [PROCEDURE], FIELD2, FIELD3) VALUES (100, 3, 'Medication', '1', '81')");
            Assert.Equal(1005, _controller.GetCmsLevel(100));
        }

        [Fact]
        public void AVitalThatNoOneAssessedDoesNotRaiseABasicChart()
        {
            // Crew member 6 may give advanced care; the empty crew slots must not match the blank
            // assessor of the rhythm vital.
            _manager.ExecuteNonQuery("INSERT INTO SERVICE_USER (SERVICE_ID, USER_ID, ALS_ALLOWED) VALUES (7, 6, 1)");
            // Unlike the vital in BasicChartIsRaisedByARhythmVital, this one leaves RHY_ID and
            // ASSESSED_BY empty.
            _manager.ExecuteNonQuery("INSERT INTO PR_VITALS (PRID, VS_RHY, HR_METHOD) VALUES (200, 4, 0)");
            // The level stays at the value the chart had with no vitals at all, so this vital is
            // not counted.
            Assert.Equal(990, _controller.GetCmsLevel(200));
        }

        [Fact]
        public void RejectsABadIdAndAChartThatIsNotThere()
        {
            // An id of 0 is refused as an argument, while 300 is a well-formed id with no PR_MAIN
            // row and gives BillingCmsLevelException.
            Assert.Throws<ArgumentException>(() => _controller.GetCmsLevel(0));
            Assert.Throws<BillingCmsLevelException>(() => _controller.GetCmsLevel(300));
        }
    }
}
