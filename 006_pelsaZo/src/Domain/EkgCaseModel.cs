/*
 * Holds the header of one EKG case: its title, power-on time, device type, case id, the patient
 * record and incident ids, and the patient's name. Every setter stores the value and calls
 * RaisePropertyChanged with the property's own name, so views bound to any field refresh on each
 * assignment.
 */
using pelsaZo.Framework;
using System;

namespace pelsaZo.Domain
{
    /// <summary>
    /// EKG Case data model
    /// </summary>
    public class EkgCaseModel : Model
    {
        private string _caseTitle;
        public string CaseTitle
        {
            get { return _caseTitle; }
            set { _caseTitle = value; RaisePropertyChanged("CaseTitle"); }
        }

        /// <summary>
        /// PowerOnTime is a DateTime value type, so until it is set it holds DateTime.MinValue
        /// rather than null.
        /// </summary>
        private DateTime _powerOnTime;
        public DateTime PowerOnTime
        {
            get { return _powerOnTime; }
            set { _powerOnTime = value; RaisePropertyChanged("PowerOnTime"); }
        }

        private string _deviceType;
        public string DeviceType
        {
            get { return _deviceType; }
            set { _deviceType = value; RaisePropertyChanged("DeviceType"); }
        }

        private string _caseId;
        public string CaseId
        {
            get { return _caseId; }
            set { _caseId = value; RaisePropertyChanged("CaseId"); }
        }

        /// <summary>
        /// PatientRecordId and PRID are stored in separate fields; setting one never changes the
        /// other.
        /// </summary>
        private string _patientRecordId;
        public string PatientRecordId
        {
            get { return _patientRecordId; }
            set { _patientRecordId = value; RaisePropertyChanged("PatientRecordId"); }
        }

        private string _incidentId;
        public string IncidentId
        {
            get { return _incidentId; }
            set { _incidentId = value; RaisePropertyChanged("IncidentId"); }
        }

        private string _lastName;
        public string LastName
        {
            get { return _lastName; }
            set { _lastName = value; RaisePropertyChanged("LastName"); }
        }

        private string _firstName;
        public string FirstName
        {
            get { return _firstName; }
            set { _firstName = value; RaisePropertyChanged("FirstName"); }
        }

        private string _prid;
        public string PRID
        {
            get { return _prid; }
            set { _prid = value; RaisePropertyChanged("PRID"); }
        }
    }
}
