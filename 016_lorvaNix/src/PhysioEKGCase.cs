/*
 * Extends EKGCase with slots for three CASECONNECTORLib objects: a case summary, its events and
 * its device reports. Every constructor sets all three to null, so they stay null until a caller
 * assigns them through the setters.
 */
using System;
using CASECONNECTORLib;
namespace lorvaNix
{
    public class PhysioEKGCase : EKGCase
    {
        //Physio Objects
        private CASECONNECTORLib.CaseSummary _physioCaseSummary;
        private CASECONNECTORLib.CaseEvents _physioEvents;
        private CASECONNECTORLib.DeviceReports _physioReports;

        public PhysioEKGCase()
            : base()
        {
            _physioCaseSummary = null;
            _physioEvents = null;
            _physioReports = null;
        }
        public PhysioEKGCase(System.DateTime powerOnTime, string  fileName, string deviceType, string caseID, string patRecordId, string incidentId, string lastName, string firstName, string monitorId)
            : base(powerOnTime, fileName, deviceType, caseID, patRecordId, incidentId, lastName, firstName, monitorId)
        {
            _physioCaseSummary = null;
            _physioEvents = null;
            _physioReports = null;
        }
        /// <summary>
        /// Copies only the nine base fields, so a source that is itself a PhysioEKGCase loses its
        /// three objects, and a null ekg throws NullReferenceException.
        /// </summary>
        public PhysioEKGCase(EKGCase ekg)
            : base(ekg.PowerOnTime, ekg.FileName, ekg.DeviceType, ekg.CaseID, ekg.PatientRecordID, ekg.IncidentID, ekg.LastName, ekg.FirstName, ekg.MonitorId)
        {
            _physioCaseSummary = null;
            _physioEvents = null;
            _physioReports = null;
        }


            /// <summary>
            /// Getter and setter pass the stored reference straight through with no checks, so
            /// callers must test for null.
            /// </summary>
            public CASECONNECTORLib.CaseSummary PhysioCaseSummary
        {
            get { return _physioCaseSummary; }
            set { _physioCaseSummary = value; }
        }

        //Return a reference to the events for this case
        public CASECONNECTORLib.CaseEvents Events
        {
            get { return _physioEvents; }
            set { _physioEvents = value; }
        }

        //Return a reference to the saved/printed reports for this case
        public CASECONNECTORLib.DeviceReports Reports
        {
            get { return _physioReports; }
            set { _physioReports = value; }
        }
    }
}
