/*
 * Adds two Philips SDK case handles, a candidate case and a full incident case, to an EKGCase;
 * every constructor leaves both null. Callers attach them later through the setters and read them
 * through the read-only properties, which return null until the matching setter runs.
 */
using Philips.HeartStart.DataSDK;

namespace lorvaNix
{
    public class PhilipsEKGCase: EKGCase
    {
        private ICaseCandidate _philipsCandidateCase;
        private IIncidentCase _philipsCase;
        /// <summary>
        /// constructor
        /// this class extends the EKGCase , but provides Philips specific instance for all other properties
        /// </summary>
        public PhilipsEKGCase(): base()
        {
            _philipsCandidateCase = null;
            _philipsCase = null;
        }

        public PhilipsEKGCase(System.DateTime powerOnTime, string fileName, string deviceType, string caseID, string patRecordId, string incidentId, string lastName, string firstName, string monitorId) :
            base(powerOnTime, fileName, deviceType, caseID, patRecordId, incidentId, lastName, firstName, monitorId)
        {
            _philipsCandidateCase = null;
            _philipsCase = null;
        }

        /// <summary>
        /// Copies only the nine base fields from ekg, so if ekg is itself a PhilipsEKGCase its SDK
        /// handles are not carried over and must be set again.
        /// </summary>
        public PhilipsEKGCase(EKGCase ekg) :
           base(ekg.PowerOnTime, ekg.FileName, ekg.DeviceType, ekg.CaseID, ekg.PatientRecordID, ekg.IncidentID, ekg.LastName, ekg.FirstName, ekg.MonitorId)
        {
            _philipsCandidateCase = null;
            _philipsCase = null;
        }

        public ICaseCandidate CandidateCase { get { return _philipsCandidateCase; } }
        public IIncidentCase FullCase { get { return _philipsCase; } }

        /// <summary>
        /// Overwrites the stored candidate without checks; passing null clears it.
        /// </summary>
        public void setPhilipsCandidateCase(ICaseCandidate value)
        {
            _philipsCandidateCase = value;
        }

        public void setPhilipsFullCase(IIncidentCase value)
        {
            _philipsCase = value;
        }
    }
}
