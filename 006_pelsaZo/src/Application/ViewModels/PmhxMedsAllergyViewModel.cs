/*
 * Holds the bindable state for a screen of past medical history (PMHX), medications and allergies,
 * with no loading or saving logic of its own. Each data property keeps a backing field, and its
 * setter raises a change notification so bound views refresh. IsNoneEnabled is derived from
 * IsPrnegativeApplied, so that setter notifies both names. The constructor creates Lookups and
 * Tables; every other collection, selection and command stays null until assigned through its
 * setter. The command properties raise no notification, so they should be assigned before the view
 * binds to them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using pelsaZo.Domain;
using pelsaZo.Framework;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    public class PmhxMedsAllergyViewModel : ViewModel
    {
        #region Fields
        /// <summary>
        /// Backing field for IsPrnegativeApplied, which is also the only input to the computed
        /// IsNoneEnabled.
        /// </summary>
        private bool _isPrnegativeApplied;

        /// <summary>
        /// Lookup options and the current choice are stored separately, and nothing here checks
        /// that the selected value is one of the options.
        /// </summary>
        private ObservableCollection<LookupValue> _pMhxObtainedFrom;
        private LookupValue _selectedPmhxObtainedFrom;

        /// <summary>
        /// Nullable, so a missing intake time is null rather than DateTime.MinValue.
        /// </summary>
        private DateTime? _lastOralIntake;
        private bool _isLastOralIntakeVisible;

        private ObservableCollection<LookupValue> _pMhxEmergencyInfo;
        private LookupValue _selectedPmhxEmergencyInfo;

        private ObservableCollection<PMHX> _pMhxDetails;
        /// <summary>
        /// Typed as a plain object sequence so a multi-select control can bind its whole selection,
        /// and consumers must cast each item back to PMHX.
        /// </summary>
        private IEnumerable<Object> _selectedPmhx;
        private ObservableCollection<PMHX> _pMhxSearchDetails;
        private ObservableCollection<PMHX> _pMhxicd10SearchDetails;
        private ObservableCollection<PMHX> _pMhxSearchDetailsTreeView;

        private ObservableCollection<Meds> _medsDetails;
        private IEnumerable<Object> _selectedMeds;
        /// <summary>
        /// A single Meds item, kept apart from the multi-item SelectedMeds, and the two are never
        /// synchronised here.
        /// </summary>
        private Meds _selectedMedsExtended;
        private ObservableCollection<Meds> _medsSearchDetails;
        private ObservableCollection<Meds> _medsDoseUnitSearchDetails;
        private ObservableCollection<Meds> _medsRouteSearchDetails;

        private ObservableCollection<Allergy> _allergyDetails;
        private IEnumerable<Object> _selectedAllergy;
        private ObservableCollection<Allergy> _allergySearchDetails;

        /// <summary>
        /// Both visibility flags are independent, so setting one true does not clear the other.
        /// </summary>
        private bool _isVisibleListView;
        private bool _isVisibleDataGrid;
        
        /// <summary>
        /// Command fields are only reachable through properties whose setters raise no change
        /// notification.
        /// </summary>
        private ICommand _addEditPmhxCommand;
        private ICommand _deletePmhxCommand;
        private ICommand _nonePmhxCommand;

        private ICommand _addEditMedsCommand;
        private ICommand _deleteMedsCommand;
        private ICommand _noneMedsCommand;

        private ICommand _addEditAllergyCommand;
        private ICommand _deleteAllergyCommand;
        private ICommand _noneAllergyCommand;

        private ICommand _mouseDoubleClickCommand;

        private string _iCdContent;
        #endregion

        #region Properties
        /// <summary>
        /// Only Lookups and Tables get instances here. Binding to any other collection before it is
        /// assigned yields null, not an empty list.
        /// </summary>
        public PmhxMedsAllergyViewModel()
        {
            Lookups = new LookupDynamicList();
            Tables = new TableDynamicList();
        }

        /// <summary>
        /// Every setter in this class passes its property name as a string, so renaming a property
        /// without updating that string silently breaks its binding.
        /// </summary>
        public string IcdContent
        {
            get
            {
                return _iCdContent;
            }
            set
            {
                _iCdContent = value;
                RaisePropertyChanged("IcdContent");
            }
        }
        /// <summary>
        /// Drives IsNoneEnabled, which is the logical negation of this flag.
        /// </summary>
        public bool IsPrnegativeApplied
        {
            get
            {
                return _isPrnegativeApplied;
            }

            set
            {
                _isPrnegativeApplied = value;
                RaisePropertyChanged("IsPrnegativeApplied");
                // IsNoneEnabled has no backing field or setter of its own, so this is the only
                // place that tells bindings it changed. Without this line the None controls would
                // keep a stale enabled state.
                RaisePropertyChanged("IsNoneEnabled");
            }
        }

        /// <summary>
        /// Read-only and recomputed on every get. For example, setting IsPrnegativeApplied to true
        /// makes this false, and setting it back to false makes this true again.
        /// </summary>
        public bool IsNoneEnabled
        {
            get
            {
                // Comparing a bool with != true gives the same result as negating it.
                return this.IsPrnegativeApplied !=true;
            }
        }

        /// <summary>
        /// The setter raises a notification only when the whole collection is replaced. Adding or
        /// removing items relies on the ObservableCollection's own collection-changed events.
        /// </summary>
        public ObservableCollection<LookupValue> PmhxObtainedFrom
        {
            get
            {
                return _pMhxObtainedFrom;
            }

            set
            {
                _pMhxObtainedFrom = value;
                RaisePropertyChanged("PmhxObtainedFrom");
            }
        }

        /// <summary>
        /// The setter stores the value as given, including null, and never validates it against
        /// PmhxObtainedFrom.
        /// </summary>
        public LookupValue SelectedPmhxObtainedFrom
        {
            get
            {
                return _selectedPmhxObtainedFrom;
            }

            set
            {
                _selectedPmhxObtainedFrom = value;
                RaisePropertyChanged("SelectedPmhxObtainedFrom");
            }
        }

        /// <summary>
        /// Visibility is a separate flag and is not derived from whether LastOralIntake has a
        /// value.
        /// </summary>
        public bool IsLastOralIntakeVisible
        {
            get
            {
                return _isLastOralIntakeVisible;
            }

            set
            {
                _isLastOralIntakeVisible = value;
                RaisePropertyChanged("IsLastOralIntakeVisible");
            }
        }

        /// <summary>
        /// Any value, including null, is stored and announced without range checks.
        /// </summary>
        public DateTime? LastOralIntake
        {
            get
            {
                return _lastOralIntake;
            }

            set
            {
                _lastOralIntake = value;
                RaisePropertyChanged("LastOralIntake");
            }
        }

        public ObservableCollection<LookupValue> PmhxEmergencyInfo
        {
            get
            {
                return _pMhxEmergencyInfo;
            }

            set
            {
                _pMhxEmergencyInfo = value;
                RaisePropertyChanged("PmhxEmergencyInfo");
            }
        }

        public LookupValue SelectedPmhxEmergencyInfo
        {
            get
            {
                return _selectedPmhxEmergencyInfo;
            }

            set
            {
                _selectedPmhxEmergencyInfo = value;
                RaisePropertyChanged("SelectedPmhxEmergencyInfo");
            }
        }

        /// <summary>
        /// Entries currently recorded on the screen, kept separate from the search result
        /// collections below.
        /// </summary>
        public ObservableCollection<PMHX> PmhxDetails
        {
            get
            {
                return _pMhxDetails;
            }

            set
            {
                _pMhxDetails = value;
                RaisePropertyChanged("PmhxDetails");
            }
        }

        /// <summary>
        /// Assigning a new sequence raises a notification. Changes inside an existing sequence do
        /// not, unless that sequence notifies on its own.
        /// </summary>
        public IEnumerable<Object> SelectedPmhx
        {
            get
            {
                return _selectedPmhx;
            }
            set
            {
                _selectedPmhx = value;
                RaisePropertyChanged("SelectedPmhx");
            }
        }

        /// <summary>
        /// Search results are held in their own collection, so replacing them does not touch
        /// PmhxDetails.
        /// </summary>
        public ObservableCollection<PMHX> PmhxSearchDetails
        {
            get
            {
                return _pMhxSearchDetails;
            }

            set
            {
                _pMhxSearchDetails = value;
                RaisePropertyChanged("PmhxSearchDetails");
            }
        }

        /// <summary>
        /// A separate result set for ICD-10 searches, kept apart from PmhxSearchDetails so that
        /// each list can be bound to its own control.
        /// </summary>
        public ObservableCollection<PMHX> Pmhxicd10SearchDetails
        {
            get
            {
                return _pMhxicd10SearchDetails;
            }

            set
            {
                _pMhxicd10SearchDetails = value;
                RaisePropertyChanged("Pmhxicd10SearchDetails");
            }
        }
        /// <summary>
        /// A third PMHX result collection for a tree-shaped view, holding the same item type as the
        /// other two.
        /// </summary>
        public ObservableCollection<PMHX> PmhxSearchDetailsTreeView
        {
            get
            {
                return _pMhxSearchDetailsTreeView;
            }

            set
            {
                _pMhxSearchDetailsTreeView = value;
                RaisePropertyChanged("PmhxSearchDetailsTreeView");
            }
        }

        /// <summary>
        /// Recorded medications, with search, dose-unit and route result sets kept in separate
        /// collections.
        /// </summary>
        public ObservableCollection<Meds> MedsDetails
        {
            get
            {
                return _medsDetails;
            }

            set
            {
                _medsDetails = value;
                RaisePropertyChanged("MedsDetails");
            }
        }

        public IEnumerable<Object> SelectedMeds
        {
            get
            {
                return _selectedMeds;
            }
            set
            {
                _selectedMeds = value;
                RaisePropertyChanged("SelectedMeds");
            }
        }

        /// <summary>
        /// The setter accepts null and raises a notification whether or not the value actually
        /// changed.
        /// </summary>
        public Meds SelectedMedsExtended
        {
            get
            {
                return _selectedMedsExtended;
            }
            set
            {
                _selectedMedsExtended = value;
                RaisePropertyChanged("SelectedMedsExtended");
            }
        }

        public ObservableCollection<Meds> MedsSearchDetails
        {
            get
            {
                return _medsSearchDetails;
            }

            set
            {
                _medsSearchDetails = value;
                RaisePropertyChanged("MedsSearchDetails");
            }
        }

        /// <summary>
        /// Dose-unit and route suggestions are held as Meds objects rather than as lookup values.
        /// </summary>
        public ObservableCollection<Meds> MedsDoseUnitSearchDetails
        {
            get
            {
                return _medsDoseUnitSearchDetails;
            }

            set
            {
                _medsDoseUnitSearchDetails = value;
                RaisePropertyChanged("MedsDoseUnitSearchDetails");
            }
        }

        public ObservableCollection<Meds> MedsRouteSearchDetails
        {
            get
            {
                return _medsRouteSearchDetails;
            }

            set
            {
                _medsRouteSearchDetails = value;
                RaisePropertyChanged("MedsRouteSearchDetails");
            }
        }

        /// <summary>
        /// Recorded allergies, mirroring the PMHX and medication pattern but with only one search
        /// collection.
        /// </summary>
        public ObservableCollection<Allergy> AllergyDetails
        {
            get
            {
                return _allergyDetails;
            }

            set
            {
                _allergyDetails = value;
                RaisePropertyChanged("AllergyDetails");
            }
        }

        /// <summary>
        /// As with the other selections, the items arrive as objects and must be cast back to
        /// Allergy by whoever reads them.
        /// </summary>
        public IEnumerable<Object> SelectedAllergy
        {
            get
            {
                return _selectedAllergy;
            }
            set
            {
                _selectedAllergy = value;
                RaisePropertyChanged("SelectedAllergy");
            }
        }

        public ObservableCollection<Allergy> AllergySearchDetails
        {
            get
            {
                return _allergySearchDetails;
            }

            set
            {
                _allergySearchDetails = value;
                RaisePropertyChanged("AllergySearchDetails");
            }
        }

        /// <summary>
        /// No code here ties this flag to IsVisibleDataGrid, so callers decide which view shows.
        /// </summary>
        public bool IsVisibleListView
        {
            get
            {
                return _isVisibleListView;
            }

            set
            {
                _isVisibleListView = value;
                RaisePropertyChanged("IsVisibleListView");
            }
        }

        public bool IsVisibleDataGrid
        {
            get
            {
                return _isVisibleDataGrid;
            }

            set
            {
                _isVisibleDataGrid = value;
                RaisePropertyChanged("IsVisibleDataGrid");
            }
        }

        /// <summary>
        /// Replacing a command after the view has bound will not reach the view, because this
        /// setter raises no notification.
        /// </summary>
        public ICommand AddEditPmhxCommand
        {
            get
            {
                return _addEditPmhxCommand;
            }

            set
            {
                _addEditPmhxCommand = value;
            }
        }

        public ICommand DeletePmhxCommand
        {
            get
            {
                return _deletePmhxCommand;
            }

            set
            {
                _deletePmhxCommand = value;
            }
        }

        /// <summary>
        /// The None commands appear alongside IsNoneEnabled, but nothing here links the command's
        /// own CanExecute to that flag.
        /// </summary>
        public ICommand NonePmhxCommand
        {
            get
            {
                return _nonePmhxCommand;
            }

            set
            {
                _nonePmhxCommand = value;
            }
        }

        public ICommand AddEditMedsCommand
        {
            get
            {
                return _addEditMedsCommand;
            }

            set
            {
                _addEditMedsCommand = value;
            }
        }

        public ICommand DeleteMedsCommand
        {
            get
            {
                return _deleteMedsCommand;
            }

            set
            {
                _deleteMedsCommand = value;
            }
        }

        public ICommand NoneMedsCommand
        {
            get
            {
                return _noneMedsCommand;
            }

            set
            {
                _noneMedsCommand = value;
            }
        }

        public ICommand AddEditAllergyCommand
        {
            get
            {
                return _addEditAllergyCommand;
            }

            set
            {
                _addEditAllergyCommand = value;
            }
        }

        public ICommand DeleteAllergyCommand
        {
            get
            {
                return _deleteAllergyCommand;
            }

            set
            {
                _deleteAllergyCommand = value;
            }
        }

        public ICommand NoneAllergyCommand
        {
            get
            {
                return _noneAllergyCommand;
            }

            set
            {
                _noneAllergyCommand = value;
            }
        }

        /// <summary>
        /// Only a holder for the command; what the double-click does depends on the assigned
        /// implementation.
        /// </summary>
        public ICommand MouseDoubleClickCommand
        {
            get
            {
                return _mouseDoubleClickCommand;
            }

            set
            {
                _mouseDoubleClickCommand = value;
            }
        }

        /// <summary>
        /// The private setter leaves the constructor as the only place this is assigned, so the
        /// instance stays fixed for the view model's lifetime.
        /// </summary>
        public LookupDynamicList Lookups { get; private set; }

        /// <summary>
        /// Publicly replaceable, but replacement raises no notification, so a bound view keeps the
        /// old instance.
        /// </summary>
        public TableDynamicList Tables { get; set; }

        /// <summary>
        /// These three start true, so all sections are enabled until a caller turns one off.
        /// </summary>
        private bool _isMedicationEnable = true;
        private bool _isMedHistoryEnable = true;
        private bool _isAllergyEnable = true;


        /// <summary>
        /// Each enable flag is independent, so disabling one section leaves the other two
        /// unchanged.
        /// </summary>
        public bool IsMedicationEnable
        {
            get
            {
                return this._isMedicationEnable;
            }

            set
            {
                _isMedicationEnable = value;
                RaisePropertyChanged("IsMedicationEnable");
            }
        }

        public bool IsMedHistoryEnable
        {
            get
            {
                return this._isMedHistoryEnable;
            }

            set
            {
                _isMedHistoryEnable = value;
                RaisePropertyChanged("IsMedHistoryEnable");
            }
        }

        public bool IsAllergyEnable
        {
            get
            {
                return this._isAllergyEnable;
            }

            set
            {
                _isAllergyEnable = value;
                RaisePropertyChanged("IsAllergyEnable");
            }
        }
        #endregion
    }
}
