/*
 * Holds every field the NFIRS section binds to: nine lookup arrays that fill the pickers, the
 * chosen lookup entries and typed text for the address and code fields, the chart, department,
 * service and user identifiers, and a flag that switches between the city picker and a city text
 * box. Every setter stores the value and raises a change notice, with no equality check, so
 * assigning the same value again still notifies. Three commands are plain auto-properties, and
 * TableName is a read-only constant.
 */
using System.Windows.Input;
using pelsaZo.Domain;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// NFIRS section of the chart: the fire incident's location and codes. Every change of a
    /// selection is saved by the controller.
    /// </summary>
    public class NFIRSViewModel : BaseViewModel
    {
        /// <summary>
        /// These are plain arrays, not observable collections: a picker changes only when a whole
        /// new array is assigned through its setter, and writes into an existing array's elements
        /// are not announced. All nine are null until assigned, so a picker bound to one shows no
        /// items until its array arrives.
        /// </summary>
        private LookupValue[] incidents;
        private LookupValue[] states;
        private LookupValue[] streetCodes;
        private LookupValue[] streetTypes;
        private LookupValue[] locationTypes;
        private LookupValue[] propertyTypes;
        private LookupValue[] actionsTakenCodes;
        private LookupValue[] boxBookNumbers;
        private LookupValue[] cityTowns;
        /// <summary>
        /// Nullable, so a missing PRID is held as null rather than zero; FDID is likewise null
        /// until it is known.
        /// </summary>
        private decimal? prid;
        private long? _fdid;
        private long serviceId;
        /// <summary>
        /// ServiceId and UserId are plain longs that read zero until set, so this class cannot tell
        /// a zero value apart from one that was never assigned.
        /// </summary>
        private long userId;
        /// <summary>
        /// Lookup choices are held as LookupValue references and are null until assigned; nothing
        /// here checks that a chosen entry belongs to the array currently shown.
        /// </summary>
        private LookupValue selectedIncident;
        /// <summary>
        /// The free-text parts of the address are plain strings that start as null, not empty.
        /// </summary>
        private string location_Name;
        private string selectedNumberMilePost;
        private LookupValue selectedStreetCodePrefix;
        private string selectedStreetHighway;
        private LookupValue selectedStreetCodeSuffix;
        private LookupValue selectedStreetType;
        private LookupValue selectedLocationType;
        private string selectedAptSuiteRoom;
        private LookupValue selectedCityTown;
        private string cityText;
        private LookupValue selectedState;
        private string selectedZip;
        private string selectedCrossStreetsDirectionsOrNationalGrids;
        private LookupValue selectedBoxBookNumber;
        private LookupValue selectedPropertyType;
        private LookupValue selectedActionsTakenCode;
        /// <summary>
        /// Defaults to false, so the city text box shows first. Changing this flag leaves both
        /// CityText and SelectedCityTown as they were, so the hidden one keeps its old value.
        /// </summary>
        private bool isNfirsCityTownshipVisible;

        /// <summary>
        /// Every setter below follows the same pattern: store the value, then raise a change notice
        /// with the property name as a string literal. Renaming a property without changing its
        /// string leaves bindings to the new name without updates.
        /// </summary>
        public LookupValue[] Incidents
        {
            get { return incidents; }
            set
            {
                incidents = value;
                RaisePropertyChanged("Incidents");
            }
        }

        public LookupValue[] States
        {
            get { return states; }
            set
            {
                states = value;
                RaisePropertyChanged("States");
            }
        }

        public LookupValue[] StreetCodes
        {
            get { return streetCodes; }
            set
            {
                streetCodes = value;
                RaisePropertyChanged("StreetCodes");
            }
        }

        public LookupValue[] StreetTypes
        {
            get { return streetTypes; }
            set
            {
                streetTypes = value;
                RaisePropertyChanged("StreetTypes");
            }
        }

        public LookupValue[] LocationTypes
        {
            get { return locationTypes; }
            set
            {
                locationTypes = value;
                RaisePropertyChanged("LocationTypes");
            }
        }

        public LookupValue[] PropertyTypes
        {
            get { return propertyTypes; }
            set
            {
                propertyTypes = value;
                RaisePropertyChanged("PropertyTypes");
            }
        }

        public LookupValue[] ActionsTakenCodes
        {
            get { return actionsTakenCodes; }
            set
            {
                actionsTakenCodes = value;
                RaisePropertyChanged("ActionsTakenCodes");
            }
        }

        public LookupValue[] BoxBookNumbers
        {
            get { return boxBookNumbers; }
            set
            {
                boxBookNumbers = value;
                RaisePropertyChanged("BoxBookNumbers");
            }
        }

        public LookupValue[] CityTowns
        {
            get { return cityTowns; }
            set
            {
                cityTowns = value;
                RaisePropertyChanged("CityTowns");
            }
        }

        public decimal? Prid
        {
            get { return prid; }
            set
            {
                prid = value;
                RaisePropertyChanged("Prid");
            }
        }

        public long? FDID
        {
            get { return _fdid; }
            set
            {
                _fdid = value;
                RaisePropertyChanged("FDID");
            }
        }

        public long ServiceId
        {
            get { return serviceId; }
            set
            {
                serviceId = value;
                RaisePropertyChanged("ServiceId");
            }
        }

        public long UserId
        {
            get { return userId; }
            set
            {
                userId = value;
                RaisePropertyChanged("UserId");
            }
        }

        public LookupValue SelectedIncident
        {
            get { return selectedIncident; }
            set
            {
                selectedIncident = value;
                RaisePropertyChanged("SelectedIncident");
            }
        }

        public string Location_Name
        {
            get { return location_Name; }
            set
            {
                location_Name = value;
                RaisePropertyChanged("Location_Name");
            }
        }

        /// <summary>
        /// The number or mile post is kept as text, so leading zeros or letters pass through
        /// unchanged; this class checks no format.
        /// </summary>
        public string SelectedNumberMilePost
        {
            get { return selectedNumberMilePost; }
            set
            {
                selectedNumberMilePost = value;
                RaisePropertyChanged("SelectedNumberMilePost");
            }
        }

        public LookupValue SelectedStreetCodePrefix
        {
            get { return selectedStreetCodePrefix; }
            set
            {
                selectedStreetCodePrefix = value;
                RaisePropertyChanged("SelectedStreetCodePrefix");
            }
        }

        public string SelectedStreetHighway
        {
            get { return selectedStreetHighway; }
            set
            {
                selectedStreetHighway = value;
                RaisePropertyChanged("SelectedStreetHighway");
            }
        }

        public LookupValue SelectedStreetCodeSuffix
        {
            get { return selectedStreetCodeSuffix; }
            set
            {
                selectedStreetCodeSuffix = value;
                RaisePropertyChanged("SelectedStreetCodeSuffix");
            }
        }

        public LookupValue SelectedStreetType
        {
            get { return selectedStreetType; }
            set
            {
                selectedStreetType = value;
                RaisePropertyChanged("SelectedStreetType");
            }
        }

        public LookupValue SelectedLocationType
        {
            get { return selectedLocationType; }
            set
            {
                selectedLocationType = value;
                RaisePropertyChanged("SelectedLocationType");
            }
        }

        public string SelectedAptSuiteRoom
        {
            get { return selectedAptSuiteRoom; }
            set
            {
                selectedAptSuiteRoom = value;
                RaisePropertyChanged("SelectedAptSuiteRoom");
            }
        }

        /// <summary>
        /// Holds the picker choice; while the text box is shown instead, it keeps whatever was last
        /// chosen.
        /// </summary>
        public LookupValue SelectedCityTown
        {
            get { return selectedCityTown; }
            set
            {
                selectedCityTown = value;
                RaisePropertyChanged("SelectedCityTown");
            }
        }

        public string CityText
        {
            get { return cityText; }
            set
            {
                cityText = value;
                RaisePropertyChanged("CityText");
            }
        }

        public LookupValue SelectedState
        {
            get { return selectedState; }
            set
            {
                selectedState = value;
                RaisePropertyChanged("SelectedState");
            }
        }

        /// <summary>
        /// The zip is also free text, with no length or digit check in this class.
        /// </summary>
        public string SelectedZip
        {
            get { return selectedZip; }
            set
            {
                selectedZip = value;
                RaisePropertyChanged("SelectedZip");
            }
        }

        public string SelectedCrossStreetsDirectionsOrNationalGrids
        {
            get { return selectedCrossStreetsDirectionsOrNationalGrids; }
            set
            {
                selectedCrossStreetsDirectionsOrNationalGrids = value;
                RaisePropertyChanged("SelectedCrossStreetsDirectionsOrNationalGrids");
            }
        }

        public LookupValue SelectedBoxBookNumber
        {
            get { return selectedBoxBookNumber; }
            set
            {
                selectedBoxBookNumber = value;
                RaisePropertyChanged("SelectedBoxBookNumber");
            }
        }

        public LookupValue SelectedPropertyType
        {
            get { return selectedPropertyType; }
            set
            {
                selectedPropertyType = value;
                RaisePropertyChanged("SelectedPropertyType");
            }
        }

        public LookupValue SelectedActionsTakenCode
        {
            get { return selectedActionsTakenCode; }
            set
            {
                selectedActionsTakenCode = value;
                RaisePropertyChanged("SelectedActionsTakenCode");
            }
        }

        /// <summary>
        /// True shows the city picker, false the city text box.
        /// </summary>
        public bool IsNfirsCityTownshipVisible
        {
            get { return isNfirsCityTownshipVisible; }
            set
            {
                isNfirsCityTownshipVisible = value;
                RaisePropertyChanged("IsNfirsCityTownshipVisible");
            }
        }

        /// <summary>
        /// The three commands are auto-properties with no change notice, so a command assigned
        /// after the view has read it is not picked up by the binding.
        /// </summary>
        public ICommand ToggleNfirsCityTownshipCommand { get; set; }

        public ICommand RefreshCommand { get; set; }

        public ICommand ClearCommand { get; set; }

        /// <summary>
        /// The table the NFIRS fields are saved to, for the validation rules.
        /// </summary>
        public string TableName
        {
            // Returns the shared PR_NFIRS constant on every read; with no setter and a value that
            // never changes, no change notice is needed.
            get { return TableStringDeclarations.PR_NFIRS; }
        }
    }
}
