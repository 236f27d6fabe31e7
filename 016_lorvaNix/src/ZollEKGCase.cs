/*
 * Wraps an EKGCase with a slot for ZOLL parser results, which all three constructors set to null.
 */
using System;
using ZOLL.CodeData.License;
using ZOLL.CodeData.Rendering;
using ZOLL.CodeData.Parser;
using ZOLL.CodeData.Transfer;

namespace lorvaNix
{
    public class ZollEKGCase : EKGCase
    {
        /// <summary>
        /// Stays null until code outside these constructors assigns it, so readers must check for
        /// null.
        /// </summary>
        public ParseResults results;

        public ZollEKGCase()
        {
            results = null;
        }


        public ZollEKGCase(DateTime powerOnTime, string fileName, string deviceType, string caseID, string patRecordId, string incidentId, string lastName, string firstName, string monitorId)
            : base(powerOnTime, fileName, deviceType, caseID, patRecordId, incidentId, lastName, firstName, monitorId)
        {
            results = null;
        }

        /// <summary>
        /// Copies only the nine base fields, so results from a ZollEKGCase passed in are dropped
        /// and reset to null.
        /// </summary>
        public ZollEKGCase(EKGCase ekg)
            : base(ekg.PowerOnTime, ekg.FileName, ekg.DeviceType, ekg.CaseID, ekg.PatientRecordID, ekg.IncidentID, ekg.LastName, ekg.FirstName, ekg.MonitorId)
        {
            results = null;
        }
    }
}
