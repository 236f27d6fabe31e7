/*
 * Holds the crew section's state as bindable properties for four parallel crew slots, plus the
 * visibility and role-mode flags they share. Every property follows one pattern: the setter stores
 * the new value and raises PropertyChanged with the property's name as a string literal. There is
 * no equality check, no validation and no link to other properties. Choosing a user does not fill
 * that slot's roles, certificate or checkboxes here; the code that uses this view model does that
 * and also supplies ClearAllCommand.
 */
using System.Collections.Generic;
using System.Windows.Input;
using pelsaZo.Domain;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Crew section of the chart: up to four crew members, each with a user, role (one or several,
    /// by the service's role version) and preceptor/student choice, plus the free-text other crew.
    /// </summary>
    public class CrewViewModel : BaseViewModel
    {
        /// <summary>
        /// Each crew slot has its own list of users to choose from.
        /// </summary>
        private List<LookupValue> crew1Users;
        private List<LookupValue> crew2Users;
        private List<LookupValue> crew3Users;
        private List<LookupValue> crew4Users;
        /// <summary>
        /// The user picked in each slot is expected to be one of that slot's CrewNUsers entries,
        /// though nothing here checks it.
        /// </summary>
        private LookupValue selectedCrew1User;
        private LookupValue selectedCrew2User;
        private LookupValue selectedCrew3User;
        private LookupValue selectedCrew4User;
        /// <summary>
        /// Role choices for each slot; the chosen role or roles are held in SelectedCrewNRole.
        /// </summary>
        private List<LookupValue> crew1Role;
        private List<LookupValue> crew2Role;
        private List<LookupValue> crew3Role;
        private List<LookupValue> crew4Role;
        /// <summary>
        /// These fields are typed object because each holds either one LookupValue or a list of
        /// them, depending on the role mode.
        /// </summary>
        private object selectedCrew1Role;
        private object selectedCrew2Role;
        private object selectedCrew3Role;
        private object selectedCrew4Role;
        /// <summary>
        /// Certificates are plain strings, and nothing in this class derives them from the selected
        /// user.
        /// </summary>
        private string crew1Certificate;
        private string crew2Certificate;
        private string crew3Certificate;
        private string crew4Certificate;
        /// <summary>
        /// Preceptor and student are separate flags, so a slot may have both, either or neither
        /// set; this class does not make them exclusive.
        /// </summary>
        private bool isCheckedCrew1Preceptor;
        private bool isCheckedCrew1Student;
        private bool isCheckedCrew2Preceptor;
        private bool isCheckedCrew2Student;
        private bool isCheckedCrew3Preceptor;
        private bool isCheckedCrew3Student;
        private bool isCheckedCrew4Preceptor;
        private bool isCheckedCrew4Student;
        private string crewOther;
        /// <summary>
        /// These view flags are only stored and announced; setting them changes nothing else in
        /// this class.
        /// </summary>
        private bool isPSVisible;
        private bool isRoleVisible;
        /// <summary>
        /// Callers must set the two role-mode flags so they agree, since nothing here keeps exactly
        /// one of them true.
        /// </summary>
        private bool isSingleCrewRole;
        private bool isMultipleCrewRole;

        public List<LookupValue> Crew1Users
        {
            get { return crew1Users; }
            set
            {
                crew1Users = value;
                // The string must match the property name exactly. If the property is renamed and
                // this string is not, bindings stop refreshing.
                RaisePropertyChanged("Crew1Users");
            }
        }

        public List<LookupValue> Crew2Users
        {
            get { return crew2Users; }
            set
            {
                crew2Users = value;
                RaisePropertyChanged("Crew2Users");
            }
        }

        public List<LookupValue> Crew3Users
        {
            get { return crew3Users; }
            set
            {
                crew3Users = value;
                RaisePropertyChanged("Crew3Users");
            }
        }

        public List<LookupValue> Crew4Users
        {
            get { return crew4Users; }
            set
            {
                crew4Users = value;
                RaisePropertyChanged("Crew4Users");
            }
        }

        public LookupValue SelectedCrew1User
        {
            get { return selectedCrew1User; }
            set
            {
                // Setting a user raises only its own notification; that slot's role, certificate
                // and checkbox values stay as they were.
                selectedCrew1User = value;
                RaisePropertyChanged("SelectedCrew1User");
            }
        }

        public LookupValue SelectedCrew2User
        {
            get { return selectedCrew2User; }
            set
            {
                selectedCrew2User = value;
                RaisePropertyChanged("SelectedCrew2User");
            }
        }

        public LookupValue SelectedCrew3User
        {
            get { return selectedCrew3User; }
            set
            {
                selectedCrew3User = value;
                RaisePropertyChanged("SelectedCrew3User");
            }
        }

        public LookupValue SelectedCrew4User
        {
            get { return selectedCrew4User; }
            set
            {
                selectedCrew4User = value;
                RaisePropertyChanged("SelectedCrew4User");
            }
        }

        public List<LookupValue> Crew1Role
        {
            get { return crew1Role; }
            set
            {
                // Replacing the role list does not clear SelectedCrew1Role, so an earlier choice
                // can remain selected after the list changes.
                crew1Role = value;
                RaisePropertyChanged("Crew1Role");
            }
        }

        public List<LookupValue> Crew2Role
        {
            get { return crew2Role; }
            set
            {
                crew2Role = value;
                RaisePropertyChanged("Crew2Role");
            }
        }

        public List<LookupValue> Crew3Role
        {
            get { return crew3Role; }
            set
            {
                crew3Role = value;
                RaisePropertyChanged("Crew3Role");
            }
        }

        public List<LookupValue> Crew4Role
        {
            get { return crew4Role; }
            set
            {
                crew4Role = value;
                RaisePropertyChanged("Crew4Role");
            }
        }

        /// <summary>
        /// One LookupValue in single-role mode, a list of them in multiple-role mode.
        /// </summary>
        public object SelectedCrew1Role
        {
            get { return selectedCrew1Role; }
            set
            {
                // Any object is accepted, so a reader must check whether it holds a LookupValue or
                // a list before using it.
                selectedCrew1Role = value;
                RaisePropertyChanged("SelectedCrew1Role");
            }
        }

        public object SelectedCrew2Role
        {
            get { return selectedCrew2Role; }
            set
            {
                selectedCrew2Role = value;
                RaisePropertyChanged("SelectedCrew2Role");
            }
        }

        public object SelectedCrew3Role
        {
            get { return selectedCrew3Role; }
            set
            {
                selectedCrew3Role = value;
                RaisePropertyChanged("SelectedCrew3Role");
            }
        }

        public object SelectedCrew4Role
        {
            get { return selectedCrew4Role; }
            set
            {
                selectedCrew4Role = value;
                RaisePropertyChanged("SelectedCrew4Role");
            }
        }

        public string Crew1Certificate
        {
            get { return crew1Certificate; }
            set
            {
                // A null or empty certificate is stored as given.
                crew1Certificate = value;
                RaisePropertyChanged("Crew1Certificate");
            }
        }

        public string Crew2Certificate
        {
            get { return crew2Certificate; }
            set
            {
                crew2Certificate = value;
                RaisePropertyChanged("Crew2Certificate");
            }
        }

        public string Crew3Certificate
        {
            get { return crew3Certificate; }
            set
            {
                crew3Certificate = value;
                RaisePropertyChanged("Crew3Certificate");
            }
        }

        public string Crew4Certificate
        {
            get { return crew4Certificate; }
            set
            {
                crew4Certificate = value;
                RaisePropertyChanged("Crew4Certificate");
            }
        }

        public bool IsCheckedCrew1Preceptor
        {
            get { return isCheckedCrew1Preceptor; }
            set
            {
                // Setting the preceptor flag leaves the student flag for the same slot untouched.
                isCheckedCrew1Preceptor = value;
                RaisePropertyChanged("IsCheckedCrew1Preceptor");
            }
        }

        public bool IsCheckedCrew1Student
        {
            get { return isCheckedCrew1Student; }
            set
            {
                isCheckedCrew1Student = value;
                RaisePropertyChanged("IsCheckedCrew1Student");
            }
        }

        public bool IsCheckedCrew2Preceptor
        {
            get { return isCheckedCrew2Preceptor; }
            set
            {
                isCheckedCrew2Preceptor = value;
                RaisePropertyChanged("IsCheckedCrew2Preceptor");
            }
        }

        public bool IsCheckedCrew2Student
        {
            get { return isCheckedCrew2Student; }
            set
            {
                isCheckedCrew2Student = value;
                RaisePropertyChanged("IsCheckedCrew2Student");
            }
        }

        public bool IsCheckedCrew3Preceptor
        {
            get { return isCheckedCrew3Preceptor; }
            set
            {
                isCheckedCrew3Preceptor = value;
                RaisePropertyChanged("IsCheckedCrew3Preceptor");
            }
        }

        public bool IsCheckedCrew3Student
        {
            get { return isCheckedCrew3Student; }
            set
            {
                isCheckedCrew3Student = value;
                RaisePropertyChanged("IsCheckedCrew3Student");
            }
        }

        public bool IsCheckedCrew4Preceptor
        {
            get { return isCheckedCrew4Preceptor; }
            set
            {
                isCheckedCrew4Preceptor = value;
                RaisePropertyChanged("IsCheckedCrew4Preceptor");
            }
        }

        public bool IsCheckedCrew4Student
        {
            get { return isCheckedCrew4Student; }
            set
            {
                isCheckedCrew4Student = value;
                RaisePropertyChanged("IsCheckedCrew4Student");
            }
        }

        public string CrewOther
        {
            get { return crewOther; }
            set
            {
                crewOther = value;
                RaisePropertyChanged("CrewOther");
            }
        }

        public bool IsPSVisible
        {
            get { return isPSVisible; }
            set
            {
                // The notification is raised even when the value is unchanged, as it is in every
                // setter here.
                isPSVisible = value;
                RaisePropertyChanged("IsPSVisible");
            }
        }

        public bool IsRoleVisible
        {
            get { return isRoleVisible; }
            set
            {
                isRoleVisible = value;
                RaisePropertyChanged("IsRoleVisible");
            }
        }

        public bool IsSingleCrewRole
        {
            get { return isSingleCrewRole; }
            set
            {
                // Setting this does not change IsMultipleCrewRole or convert the selected roles to
                // the other form.
                isSingleCrewRole = value;
                RaisePropertyChanged("IsSingleCrewRole");
            }
        }

        public bool IsMultipleCrewRole
        {
            get { return isMultipleCrewRole; }
            set
            {
                isMultipleCrewRole = value;
                RaisePropertyChanged("IsMultipleCrewRole");
            }
        }

        /// <summary>
        /// This auto-property raises no change notification, so the command must be assigned before
        /// the view binds to it.
        /// </summary>
        public ICommand ClearAllCommand { get; set; }
    }
}
