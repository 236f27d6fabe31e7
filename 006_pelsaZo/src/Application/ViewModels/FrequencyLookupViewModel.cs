/*
 * Holds the search inputs, result tables, visibility flags, selection and commands for a patient
 * lookup view as plain bindable state with no logic of its own. Each data property setter stores
 * its value and then passes its own name, spelled exactly as the property, to RaisePropertyChanged
 * from the ViewModel base. The four command setters only store. The class declares no constructor
 * and no initializers, so the tables, the selection and the commands stay null until outside code
 * assigns them.
 */
namespace pelsaZo.Application.ViewModels
{
    using System;
    using System.Data;
    using System.Windows.Input;
    using pelsaZo.Framework;
    
    /// <summary>
    /// Every setter assigns without comparing, so writing the same value again still calls
    /// RaisePropertyChanged; no equality check holds back repeats.
    /// </summary>
    public class FrequencyLookupViewModel : ViewModel
    {
        /// <summary>
        /// The field and its property are spelled "Visiable", and the notification string uses that
        /// same spelling, so renaming one without the others breaks the match.
        /// </summary>
        private bool isAddEditPatientDetailsVisiable;
        private string firstName;
        private string lastName;
        /// <summary>
        /// The date of birth and the SSN are kept as raw strings; nothing parses or checks them on
        /// assignment, so empty or malformed text is stored as given.
        /// </summary>
        private string dob;
        private string ssn;
        /// <summary>
        /// No code here builds this text from the name or table fields, so it only changes when
        /// outside code sets it.
        /// </summary>
        private string patientInformationText;
        /// <summary>
        /// Both visibility flags start false and are independent; nothing keeps them in step or
        /// mutually exclusive.
        /// </summary>
        private bool isPatientDetailsVisible;
        private bool isPatientSummaryVisible;
        /// <summary>
        /// All five DataTable fields start null, so a reader that runs before any table is assigned
        /// gets null, not an empty table.
        /// </summary>
        private DataTable patientDetails;
        private DataTable patientSummary;
        private DataTable patientHistory;
        private DataTable patientMedications;
        private DataTable patientAllergies;
        /// <summary>
        /// Typed as Object, so the setter accepts any value, including null, with no cast or type
        /// check.
        /// </summary>
        private Object selectedPatientDetails;
        private ICommand searchCommand;
        private ICommand clearCommand;
        private  ICommand mouseDoubleClickCommand;
        private  ICommand addEditPatientCommand;

        public string FirstName
        {
            get
            {
                return firstName;
            }
            set
            {
                firstName = value;
                RaisePropertyChanged("FirstName");
            }
        }

        public string LastName
        {
            get
            {
                return lastName;
            }
            set
            {
                lastName = value;
                RaisePropertyChanged("LastName");
            }
        }

        public string DOB
        {
            get
            {
                return dob;
            }
            set
            {
                dob = value;
                RaisePropertyChanged("DOB");
            }
        }

        public string SSN
        {
            get
            {
                return ssn;
            }
            set
            {
                ssn = value;
                RaisePropertyChanged("SSN");
            }
        }

        public string PatientInformationText
        {
            get
            {
                return patientInformationText;
            }
            set
            {
                patientInformationText = value;
                RaisePropertyChanged("PatientInformationText");
            }
        }

        public bool IsPatientDetailsVisible
        {
            get
            {
                return isPatientDetailsVisible;
            }
            set
            {
                isPatientDetailsVisible = value;
                RaisePropertyChanged("IsPatientDetailsVisible");
            }
        }

        public bool IsPatientSummaryVisible
        {
            get
            {
                return isPatientSummaryVisible;
            }
            set
            {
                isPatientSummaryVisible = value;
                RaisePropertyChanged("IsPatientSummaryVisible");
            }
        }

        /// <summary>
        /// The notification string repeats the "Visiable" spelling letter for letter.
        /// </summary>
        public bool IsAddEditPatientDetailsVisiable
        {
            get
            {
                return isAddEditPatientDetailsVisiable;
            }
            set
            {
                isAddEditPatientDetailsVisiable = value;
                RaisePropertyChanged("IsAddEditPatientDetailsVisiable");
            }
        }

        public DataTable PatientDetails
        {
            get
            {
                return patientDetails;
            }
            set
            {
                patientDetails = value;
                RaisePropertyChanged("PatientDetails");
            }
        }

        public DataTable PatientSummary
        {
            get
            {
                return patientSummary;
            }
            set
            {
                patientSummary = value;
                RaisePropertyChanged("PatientSummary");
            }
        }


        public DataTable PatientHistory
        {
            get
            {
                return patientHistory;
            }
            set
            {
                patientHistory = value;
                RaisePropertyChanged("PatientHistory");
            }
        }

        public DataTable PatientMedications
        {
            get
            {
                return patientMedications;
            }
            set
            {
                patientMedications = value;
                RaisePropertyChanged("PatientMedications");
            }
        }

        public DataTable PatientAllergies
        {
            get
            {
                return patientAllergies;
            }
            set
            {
                patientAllergies = value;
                RaisePropertyChanged("PatientAllergies");
            }
        }

        /// <summary>
        /// Whatever the caller stores is returned unchanged; nothing here checks that it belongs to
        /// PatientDetails.
        /// </summary>
        public Object SelectedPatientDetails
        {
            get
            {
                return selectedPatientDetails;
            }
            set
            {
                selectedPatientDetails = value;
                RaisePropertyChanged("SelectedPatientDetails");
            }
        }

        /// <summary>
        /// Unlike the data properties, this setter makes no RaisePropertyChanged call, so replacing
        /// the command after it has been read is reported to no one; the same holds for the other
        /// three commands.
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                return searchCommand;
            }
            set
            {
                searchCommand = value;
            }
        }

        public ICommand ClearCommand
        {
            get
            {
                return clearCommand;
            }
            set
            {
                clearCommand = value;
            }
        }

        public ICommand MouseDoubleClickCommand
        {
            get
            {
                return mouseDoubleClickCommand;
            }
            set
            {
                mouseDoubleClickCommand = value;
            }
        }

        public ICommand AddEditPatientCommand
        {
            get
            {
                return addEditPatientCommand;
            }
            set
            {
                addEditPatientCommand = value;
            }
        }
    }
}
