/*
 * Adds no members to EKGCase; its three constructors only forward to base, and the last one copies
 * the nine base fields from an existing EKGCase.
 */
using System;

namespace lorvaNix
{
    public class PhilipsWebEKGCase : EKGCase
    {
              public PhilipsWebEKGCase()
                        : base() 
         {}

public PhilipsWebEKGCase(System.DateTime powerOnTime, string  fileName, string deviceType, string caseID, string patRecordId, string incidentId, string lastName, string firstName, string monitorId) 
            : base(powerOnTime, fileName, deviceType, caseID,  patRecordId,  incidentId,  lastName, firstName, monitorId)
        { }

        /// <summary>
        /// A null ekg throws NullReferenceException, because its properties are read before any
        /// body runs.
        /// </summary>
        public PhilipsWebEKGCase(EKGCase ekg) 
            : base(ekg.PowerOnTime, ekg.FileName, ekg.DeviceType,  ekg.CaseID, ekg.PatientRecordID, ekg.IncidentID, ekg.LastName, ekg.FirstName, ekg.MonitorId)
        { }
   }
}
