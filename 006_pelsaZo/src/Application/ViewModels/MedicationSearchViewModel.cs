/*
 * Holds bindable state for a medication entry view: lookup lists for medication, dose unit, route
 * and frequency, the chosen value for each, a nullable dose, the search text and its results, and
 * drop-down flags. Every data property stores the value and then raises a change notification
 * under its own name. The four commands are plain auto-properties that raise nothing, and the
 * constructor leaves them null. Selections are typed object, so their item type depends on what
 * the lookup lists hold, and nothing here checks that a selection belongs to its list.
 */
using System.Collections.ObjectModel;

namespace pelsaZo.Application.ViewModels
{
    using System.Windows.Input;
    using Domain;
    using Framework;
    using Views.Interfaces;

    public class MedicationSearchViewModel : ViewModel<IMedicationSearchView>
    {
        /// <summary>
        /// Lookups are held as ObservableCollection&lt;object&gt;, the same element type that
        /// LookupDynamicList stores for each key.
        /// </summary>
        private ObservableCollection<object> _lookupForMedicationSearch;
        private object _selectedMedication;
        private ObservableCollection<object> _lookupForDoseUnitSearch;
        private object _selectedDoseUnit;
        private ObservableCollection<object> _lookupForRouteSearch;
        private ObservableCollection<object> _lookupForMedicationFrequencyCodedSearch;
        private object _selectedRoute;
        private object _selectedFrequency;
        /// <summary>
        /// Nullable: null means no dose is held, which is distinct from a dose of 0.
        /// </summary>
        private decimal? _selectedDose;
        private bool _isMedsDropDownVisible;
        private string _modifiedMedicationValue;
        /// <summary>
        /// Unlike the lookup lists, this collection is typed to Meds rather than object.
        /// </summary>
        private ObservableCollection<Meds> _medicationSearch;
        private string _medicationSearchText;

        /// <summary>
        /// Gets or sets a value indicating whether is drop down open medication.
        /// </summary>
        private bool _isDropDownOpenMedication;


        /// <summary>
        /// Initializes a new instance of the MedicationSearchViewModel class.
        /// </summary>
        public MedicationSearchViewModel(IMedicationSearchView view): base(view)
        {

        }

        #region Public Properties
        public ObservableCollection<object> LookupForMedicationSearch
        {
            get { return _lookupForMedicationSearch; }
            set
            {
                _lookupForMedicationSearch = value;
                RaisePropertyChanged("LookupForMedicationSearch");
            }
        }

        public ObservableCollection<Meds> MedicationSearch
        {
            get { return _medicationSearch; }
            set
            {
                _medicationSearch = value;
                RaisePropertyChanged("MedicationSearch");
            }
        }

        /// <summary>
        /// Setting the medication does not touch ModifiedMedicationValue, the dose, the route or
        /// the frequency; each of those is set on its own.
        /// </summary>
        public object SelectedMedication
        {
            get { return _selectedMedication; }
            set
            {
                _selectedMedication = value;
                RaisePropertyChanged("SelectedMedication");
            }
        }
        public ObservableCollection<object> LookupForDoseUnitSearch
        {
            get { return _lookupForDoseUnitSearch; }
            set
            {
                _lookupForDoseUnitSearch = value;
                RaisePropertyChanged("LookupForDoseUnitSearch");
            }
        }

        public object SelectedDoseUnit
        {
            get { return _selectedDoseUnit; }
            set
            {
                _selectedDoseUnit = value;
                RaisePropertyChanged("SelectedDoseUnit");
            }
        }

        public ObservableCollection<object> LookupForRouteSearch
        {
            get { return _lookupForRouteSearch; }
            set
            {
                _lookupForRouteSearch = value;
                RaisePropertyChanged("LookupForRouteSearch");
            }
        }

        public ObservableCollection<object> LookupForMedicationFrequencyCodedSearch
        {
            get { return _lookupForMedicationFrequencyCodedSearch; }
            set
            {
                _lookupForMedicationFrequencyCodedSearch = value;
                RaisePropertyChanged("LookupForMedicationFrequencyCodedSearch");
            }
        }

        public object SelectedRoute
        {
            get { return _selectedRoute; }
            set
            {
                _selectedRoute = value;
                RaisePropertyChanged("SelectedRoute");
            }
        }

        public object SelectedFrequency
        {
            get { return _selectedFrequency; }
            set
            {
                _selectedFrequency = value;
                RaisePropertyChanged("SelectedFrequency");
            }
        }

        /// <summary>
        /// A null dose raises the notification just as a number does. No range check is applied, so
        /// zero or negative values are stored as given.
        /// </summary>
        public decimal? SelectedDose
        {
            get { return _selectedDose; }
            set
            {
                _selectedDose = value;
                RaisePropertyChanged("SelectedDose");
            }
        }


        /// <summary>
        /// Stored separately from IsDropDownOpenMedication below; setting one flag does not change
        /// the other.
        /// </summary>
        public bool IsMedsDropDownVisible
        {
            get { return _isMedsDropDownVisible; }
            set
            {
                _isMedsDropDownVisible = value;
                RaisePropertyChanged("IsMedsDropDownVisible");
            }
        }

        public string ModifiedMedicationValue
        {
            get { return _modifiedMedicationValue; }
            set
            {
                _modifiedMedicationValue = value;
                RaisePropertyChanged("ModifiedMedicationValue");
            }
        }

        /// <summary>
        /// Auto-properties with no notification and null until assigned, so they need to be set
        /// before the view binds to them.
        /// </summary>
        public ICommand ToggleMedsDropDownVisibleCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand SaveCloseCommand { get; set; }
        /// <summary>
        /// Setting the text only stores and announces it; it does not run a search or fill
        /// MedicationSearch.
        /// </summary>
        public string MedicationSearchText
        {
            get { return _medicationSearchText; }
            set
            {
                _medicationSearchText = value;
                RaisePropertyChanged("MedicationSearchText");
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether is drop down open medication.
        /// </summary>
        public bool IsDropDownOpenMedication
        {
            get
            {
                return _isDropDownOpenMedication;
            }

            set
            {
                // The notification is raised even when the value is unchanged, as with every
                // setter in this class.
                _isDropDownOpenMedication = value;
                RaisePropertyChanged("IsDropDownOpenMedication");
            }
        }

        #endregion

    }
}
