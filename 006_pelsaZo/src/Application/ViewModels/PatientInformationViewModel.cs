/*
 * Holds the bindable state of the patient information section: the current patient, the relatives
 * list and the selected relative, the neonatal APGAR record, flags that show or enable parts of
 * the screen, two label texts and four patient values. Every setter stores its field and then
 * raises a change notification with the property's name, even when the new value equals the old
 * one. The commands carry no logic here: whatever creates this view model assigns them, and the
 * view binds to them.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using pelsaZo.Domain;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Patient information section of the chart: the patient, the relatives, the neonatal APGAR
    /// details and the labels the service chose; FName, LName, DOB and SSN carry a patient picked in
    /// the toolbox lookup into a new patient.
    /// </summary>
    public class PatientInformationViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing fields. In this class each one is written only through the property of the same
        /// name, so every change reaches the view as a notification.
        /// </summary>
        private PatientDetails patient;
        private ObservableCollection<PatientDetails> relativeInformation;
        private PatientDetails selectedRelativeInformation;
        private PatientNeonatalApgar patientNeonatalApgarDetails;
        private bool isNeonatalVisible;
        private bool isBloodTypeEnabled;
        private bool isDriverLicense;
        private bool isServicePatientLabelVisible;
        private bool isPatientRunIdLabelVisible;
        private string servicePatientIdLabel;
        private string patientRunIdLabel;
        private bool isOpenedFromToolBox;
        private string fName;
        private string lName;
        private string _dob;
        private string _ssn;

        /// <summary>
        /// The string passed to RaisePropertyChanged must match the property name exactly. If a
        /// property is renamed here and its string is not, bound controls keep showing stale
        /// values.
        /// </summary>
        public PatientDetails Patient
        {
            get { return patient; }
            set
            {
                patient = value;
                RaisePropertyChanged("Patient");
            }
        }

        /// <summary>
        /// Assigning a new collection raises RelativeInformation. Adding or removing relatives in
        /// the existing collection is reported by the ObservableCollection itself and does not go
        /// through this setter.
        /// </summary>
        public ObservableCollection<PatientDetails> RelativeInformation
        {
            get { return relativeInformation; }
            set
            {
                relativeInformation = value;
                RaisePropertyChanged("RelativeInformation");
            }
        }

        /// <summary>
        /// Nothing here checks that the selected relative belongs to RelativeInformation, and
        /// replacing that collection does not clear this value.
        /// </summary>
        public PatientDetails SelectedRelativeInformation
        {
            get { return selectedRelativeInformation; }
            set
            {
                selectedRelativeInformation = value;
                RaisePropertyChanged("SelectedRelativeInformation");
            }
        }

        public PatientNeonatalApgar PatientNeonatalApgarDetails
        {
            get { return patientNeonatalApgarDetails; }
            set
            {
                patientNeonatalApgarDetails = value;
                RaisePropertyChanged("PatientNeonatalApgarDetails");
            }
        }

        /// <summary>
        /// These flags hold no rules of their own. The view reads them to show or enable parts of
        /// the screen, and callers decide when they change.
        /// </summary>
        public bool IsNeonatalVisible
        {
            get { return isNeonatalVisible; }
            set
            {
                isNeonatalVisible = value;
                RaisePropertyChanged("IsNeonatalVisible");
            }
        }

        public bool IsBloodTypeEnabled
        {
            get { return isBloodTypeEnabled; }
            set
            {
                isBloodTypeEnabled = value;
                RaisePropertyChanged("IsBloodTypeEnabled");
            }
        }

        public bool IsDriverLicense
        {
            get { return isDriverLicense; }
            set
            {
                isDriverLicense = value;
                RaisePropertyChanged("IsDriverLicense");
            }
        }

        public bool IsServicePatientLabelVisible
        {
            get { return isServicePatientLabelVisible; }
            set
            {
                isServicePatientLabelVisible = value;
                RaisePropertyChanged("IsServicePatientLabelVisible");
            }
        }

        public bool IsPatientRunIdLabelVisible
        {
            get { return isPatientRunIdLabelVisible; }
            set
            {
                isPatientRunIdLabelVisible = value;
                RaisePropertyChanged("IsPatientRunIdLabelVisible");
            }
        }

        /// <summary>
        /// Setting a label text does not touch either visibility flag, so the text and its flag
        /// must each be set.
        /// </summary>
        public string ServicePatientIdLabel
        {
            get { return servicePatientIdLabel; }
            set
            {
                servicePatientIdLabel = value;
                RaisePropertyChanged("ServicePatientIdLabel");
            }
        }

        public string PatientRunIdLabel
        {
            get { return patientRunIdLabel; }
            set
            {
                patientRunIdLabel = value;
                RaisePropertyChanged("PatientRunIdLabel");
            }
        }

        public bool IsOpenedFromToolBox
        {
            get { return isOpenedFromToolBox; }
            set
            {
                isOpenedFromToolBox = value;
                RaisePropertyChanged("IsOpenedFromToolBox");
            }
        }

        /// <summary>
        /// FName, LName, DOB and SSN are plain strings with no format checks. DOB is kept as text
        /// rather than a date, so whatever reads it must cope with empty or badly formed values.
        /// </summary>
        public string FName
        {
            get { return fName; }
            set
            {
                fName = value;
                RaisePropertyChanged("FName");
            }
        }

        public string LName
        {
            get { return lName; }
            set
            {
                lName = value;
                RaisePropertyChanged("LName");
            }
        }

        public string DOB
        {
            get { return _dob; }
            set
            {
                _dob = value;
                RaisePropertyChanged("DOB");
            }
        }

        public string SSN
        {
            get { return _ssn; }
            set
            {
                _ssn = value;
                RaisePropertyChanged("SSN");
            }
        }

        /// <summary>
        /// The commands are auto-properties and raise no change notification. They must be assigned
        /// before the view binds, because a command set afterwards is not seen by an existing
        /// binding.
        /// </summary>
        public ICommand AddEditPatientCommand { get; set; }

        public ICommand DeletePatientCommand { get; set; }

        public ICommand PatientSearchCommand { get; set; }

        public ICommand NewRelativeCommand { get; set; }

        public ICommand OpenEditRelativeCommand { get; set; }

        public ICommand DeleteRelativeCommand { get; set; }

        public ICommand NeonatalCommand { get; set; }

        public ICommand MouseDoubleClickCommand { get; set; }
    }
}
