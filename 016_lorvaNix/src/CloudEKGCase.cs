/*
 * Extends EKGCase with a field for parse results, which each of the three constructors sets to
 * null.
 */
using System;

namespace lorvaNix
{
    public class CloudEKGCase : EKGCase
    {
        /// <summary>
        /// Not set by any constructor input, so it stays null until code outside the constructors
        /// assigns it.
        /// </summary>
        public ZOLL.CodeData.Parser.ParseResults results;

        public CloudEKGCase()
            : base()
        {
            this.results = null;
        }

        public CloudEKGCase(DateTime powerOnTime, String fileName, String deviceType, String caseID,
            String patRecordId, String incidentId, String lastName, String firstName, string monitorId)
            : base(powerOnTime, fileName, deviceType, caseID, patRecordId, incidentId, lastName,
                    firstName, monitorId)
        {
            this.results = null;
        }

        /// <summary>
        /// Copies the nine identifying values from an existing case into the base constructor; the
        /// new case's results still start null.
        /// </summary>
        public CloudEKGCase(EKGCase ekg)
            : base(ekg.PowerOnTime, ekg.FileName, ekg.DeviceType, ekg.CaseID,
                ekg.PatientRecordID, ekg.IncidentID, ekg.LastName,
                    ekg.FirstName, ekg.MonitorId)
        {
            this.results = null;
        }
    }
}
