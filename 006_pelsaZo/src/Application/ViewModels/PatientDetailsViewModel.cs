/*
 * Holds the bindable state of the patient or relative details window: many flags that enable or
 * show fields, the chosen city, the MOLST search, the e-mail and phone grids, and their commands.
 * Tables and Lookups are created once in the constructor. Choosing a postal code entry in the
 * popup stores it, raises a change notification and then runs the callback set from outside. The
 * e-mail and phone grids each expose a selection sequence that falls back to the single selected
 * row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Domain;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Patient (or relative) details window: name, address, contact details, MOLST, and which fields
    /// are editable. Its tables and lookups are kept by name, as on the times screen. Choosing a postal
    /// code in the city popup runs UpdateZipCityFromPopupSelection.
    /// </summary>
    public class PatientDetailsViewModel : BaseViewModel<IPatientDetailsView>
    {
        /// <summary>
        /// All the boolean flags start false, so the fields gated by the enabled and visible flags
        /// start disabled or hidden until the flags are set.
        /// </summary>
        private bool isPRNEGATIVEApplied;
        /// <summary>
        /// IsNameUnknown, IsEnabledNameTextBox and the per-field enabled flags are independent
        /// properties. Setting one does not change another, so code that sets IsNameUnknown must
        /// also update the name fields' flags.
        /// </summary>
        private bool isNameUnknown;
        private bool isUnknownEnabled;
        private bool isEnabledNameTextBox;
        private bool isLastNameEnabled;
        private bool isFirstNameEnabled;
        private bool isDOBEnabled;
        private bool isWeightEnabled;
        private bool isSSNEnabled;
        private bool isPatientPhoneNumberEnabled;
        private bool isHomeAddressTexBoxEnabled;
        private bool isHomeAddressEnabled;
        private bool isAddressCityEnabled;
        /// <summary>
        /// IsAddressUnknown and IsAddressUnknownChecked are two separate flags; nothing here ties
        /// one to the other.
        /// </summary>
        private bool isAddressUnknown;
        private bool isAddressUnknownChecked;
        private bool isVisibleSameResidence;
        private bool isSameResidenceEnabled;
        private bool isSameResidenceChecked;
        private bool isNextInKinChecked;
        /// <summary>
        /// The international and Canadian address flags are independent; nothing here stops both
        /// from being true.
        /// </summary>
        private bool isInternationalAddress;
        private bool isCanadianAddress;
        private bool isCityDropDownVisible;
        /// <summary>
        /// ComboCity is separate from PopupZipSelection. Choosing in the popup runs the callback
        /// but does not by itself set ComboCity.
        /// </summary>
        private LookupValue comboCity;
        private bool isTriageColorVisible;
        /// <summary>
        /// The resident, relative and patient field flags are set independently; showing the
        /// relative fields does not hide the patient fields.
        /// </summary>
        private bool isResidentVisible;
        private bool isRelativeVisible;
        private bool isTransferAddressVisible;
        private bool isPatientFieldVisible;
        private bool isMOLSTVisible;
        /// <summary>
        /// MOLST entries use the PMHX row type. MOLSTDetails and SearchMOLSTDetails are separate
        /// lists, so search results reach the chosen list only when code copies them across.
        /// </summary>
        private ObservableCollection<PMHX> molstDetails;
        private ObservableCollection<PMHX> searchMOLSTDetails;
        private string molstText;
        private ObservableCollection<EmailDetail> collectionEmail;
        private EmailDetail selectedEmailDetail;
        private ObservableCollection<PhoneDetails> collectionPhone;
        private PhoneDetails selectedPhoneDetail;

        public PatientDetailsViewModel(IPatientDetailsView view) : base(view)
        {
            // Both bags are made here, before anything can bind, and their setters are private, so
            // each keeps the same object for the life of the view model.
            Lookups = new LookupDynamicList();
            Tables = new TableDynamicList();
        }

        public bool IsPRNEGATIVEApplied
        {
            get { return isPRNEGATIVEApplied; }
            set
            {
                isPRNEGATIVEApplied = value;
                RaisePropertyChanged("IsPRNEGATIVEApplied");
            }
        }

        public bool IsNameUnknown
        {
            get { return isNameUnknown; }
            set
            {
                isNameUnknown = value;
                RaisePropertyChanged("IsNameUnknown");
            }
        }

        public bool IsUnknownEnabled
        {
            get { return isUnknownEnabled; }
            set
            {
                isUnknownEnabled = value;
                RaisePropertyChanged("IsUnknownEnabled");
            }
        }

        public bool IsEnabledNameTextBox
        {
            get { return isEnabledNameTextBox; }
            set
            {
                isEnabledNameTextBox = value;
                RaisePropertyChanged("IsEnabledNameTextBox");
            }
        }

        public bool IsLastNameEnabled
        {
            get { return isLastNameEnabled; }
            set
            {
                isLastNameEnabled = value;
                RaisePropertyChanged("IsLastNameEnabled");
            }
        }

        public bool IsFirstNameEnabled
        {
            get { return isFirstNameEnabled; }
            set
            {
                isFirstNameEnabled = value;
                RaisePropertyChanged("IsFirstNameEnabled");
            }
        }

        public bool IsDOBEnabled
        {
            get { return isDOBEnabled; }
            set
            {
                isDOBEnabled = value;
                RaisePropertyChanged("IsDOBEnabled");
            }
        }

        public bool IsWeightEnabled
        {
            get { return isWeightEnabled; }
            set
            {
                isWeightEnabled = value;
                RaisePropertyChanged("IsWeightEnabled");
            }
        }

        public bool IsSSNEnabled
        {
            get { return isSSNEnabled; }
            set
            {
                isSSNEnabled = value;
                RaisePropertyChanged("IsSSNEnabled");
            }
        }

        public bool IsPatientPhoneNumberEnabled
        {
            get { return isPatientPhoneNumberEnabled; }
            set
            {
                isPatientPhoneNumberEnabled = value;
                RaisePropertyChanged("IsPatientPhoneNumberEnabled");
            }
        }

        public bool IsHomeAddressTexBoxEnabled
        {
            get { return isHomeAddressTexBoxEnabled; }
            set
            {
                isHomeAddressTexBoxEnabled = value;
                RaisePropertyChanged("IsHomeAddressTexBoxEnabled");
            }
        }

        public bool IsHomeAddressEnabled
        {
            get { return isHomeAddressEnabled; }
            set
            {
                isHomeAddressEnabled = value;
                RaisePropertyChanged("IsHomeAddressEnabled");
            }
        }

        public bool IsAddressCityEnabled
        {
            get { return isAddressCityEnabled; }
            set
            {
                isAddressCityEnabled = value;
                RaisePropertyChanged("IsAddressCityEnabled");
            }
        }

        public bool IsAddressUnknown
        {
            get { return isAddressUnknown; }
            set
            {
                isAddressUnknown = value;
                RaisePropertyChanged("IsAddressUnknown");
            }
        }

        public bool IsAddressUnknownChecked
        {
            get { return isAddressUnknownChecked; }
            set
            {
                isAddressUnknownChecked = value;
                RaisePropertyChanged("IsAddressUnknownChecked");
            }
        }

        /// <summary>
        /// The same-residence option has visible, enabled and checked flags, and each is set
        /// separately.
        /// </summary>
        public bool IsVisibleSameResidence
        {
            get { return isVisibleSameResidence; }
            set
            {
                isVisibleSameResidence = value;
                RaisePropertyChanged("IsVisibleSameResidence");
            }
        }

        public bool IsSameResidenceEnabled
        {
            get { return isSameResidenceEnabled; }
            set
            {
                isSameResidenceEnabled = value;
                RaisePropertyChanged("IsSameResidenceEnabled");
            }
        }

        public bool IsSameResidenceChecked
        {
            get { return isSameResidenceChecked; }
            set
            {
                isSameResidenceChecked = value;
                RaisePropertyChanged("IsSameResidenceChecked");
            }
        }

        public bool IsNextInKinChecked
        {
            get { return isNextInKinChecked; }
            set
            {
                isNextInKinChecked = value;
                RaisePropertyChanged("IsNextInKinChecked");
            }
        }

        public bool IsInternationalAddress
        {
            get { return isInternationalAddress; }
            set
            {
                isInternationalAddress = value;
                RaisePropertyChanged("IsInternationalAddress");
            }
        }

        public bool IsCanadianAddress
        {
            get { return isCanadianAddress; }
            set
            {
                isCanadianAddress = value;
                RaisePropertyChanged("IsCanadianAddress");
            }
        }

        /// <summary>
        /// This setter only shows or hides the drop-down; the command that switches it is assigned
        /// from outside.
        /// </summary>
        public bool IsCityDropDownVisible
        {
            get { return isCityDropDownVisible; }
            set
            {
                isCityDropDownVisible = value;
                RaisePropertyChanged("IsCityDropDownVisible");
            }
        }

        public LookupValue ComboCity
        {
            get { return comboCity; }
            set
            {
                comboCity = value;
                RaisePropertyChanged("ComboCity");
            }
        }

        public bool IsTriageColorVisible
        {
            get { return isTriageColorVisible; }
            set
            {
                isTriageColorVisible = value;
                RaisePropertyChanged("IsTriageColorVisible");
            }
        }

        public bool IsResidentVisible
        {
            get { return isResidentVisible; }
            set
            {
                isResidentVisible = value;
                RaisePropertyChanged("IsResidentVisible");
            }
        }

        public bool IsRelativeVisible
        {
            get { return isRelativeVisible; }
            set
            {
                isRelativeVisible = value;
                RaisePropertyChanged("IsRelativeVisible");
            }
        }

        public bool IsTransferAddressVisible
        {
            get { return isTransferAddressVisible; }
            set
            {
                isTransferAddressVisible = value;
                RaisePropertyChanged("IsTransferAddressVisible");
            }
        }

        public bool IsPatientFieldVisible
        {
            get { return isPatientFieldVisible; }
            set
            {
                isPatientFieldVisible = value;
                RaisePropertyChanged("IsPatientFieldVisible");
            }
        }

        public bool IsMOLSTVisible
        {
            get { return isMOLSTVisible; }
            set
            {
                isMOLSTVisible = value;
                RaisePropertyChanged("IsMOLSTVisible");
            }
        }

        /// <summary>
        /// Assigning a new list hands the view a new collection; adding to the existing one
        /// notifies through the collection's own change events.
        /// </summary>
        public ObservableCollection<PMHX> MOLSTDetails
        {
            get { return molstDetails; }
            set
            {
                molstDetails = value;
                RaisePropertyChanged("MOLSTDetails");
            }
        }

        public ObservableCollection<PMHX> SearchMOLSTDetails
        {
            get { return searchMOLSTDetails; }
            set
            {
                searchMOLSTDetails = value;
                RaisePropertyChanged("SearchMOLSTDetails");
            }
        }

        public string MOLSTText
        {
            get { return molstText; }
            set
            {
                molstText = value;
                RaisePropertyChanged("MOLSTText");
            }
        }

        /// <summary>
        /// The e-mail and phone grids each pair a list with its selected row; replacing a list does
        /// not clear its selection.
        /// </summary>
        public ObservableCollection<EmailDetail> CollectionEmail
        {
            get { return collectionEmail; }
            set
            {
                collectionEmail = value;
                RaisePropertyChanged("CollectionEmail");
            }
        }

        public EmailDetail SelectedEmailDetail
        {
            get { return selectedEmailDetail; }
            set
            {
                selectedEmailDetail = value;
                RaisePropertyChanged("SelectedEmailDetail");
            }
        }

        public ObservableCollection<PhoneDetails> CollectionPhone
        {
            get { return collectionPhone; }
            set
            {
                collectionPhone = value;
                RaisePropertyChanged("CollectionPhone");
            }
        }

        public PhoneDetails SelectedPhoneDetail
        {
            get { return selectedPhoneDetail; }
            set
            {
                selectedPhoneDetail = value;
                RaisePropertyChanged("SelectedPhoneDetail");
            }
        }

        /// <summary>
        /// Commands are plain auto-properties with no change notification, so they need assigning
        /// before the view binds; an existing binding does not see a later assignment.
        /// </summary>
        public ICommand SaveCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public ICommand CensusTractCommand { get; set; }

        public ICommand TransferAddressCommand { get; set; }

        public ICommand ToggleCityDropDownVisibleCommand { get; set; }

        public ICommand SearchMOLST { get; set; }

        public ICommand NewEmailDetailsCommand { get; set; }

        public ICommand OpenEmailDetailsCommand { get; set; }

        public ICommand DeleteEmailDetailsCommand { get; set; }

        public ICommand MouseDoubleClickEmailCommand { get; set; }

        public ICommand NewPhoneDetailsCommand { get; set; }

        public ICommand OpenPhoneDetailsCommand { get; set; }

        public ICommand DeletePhoneDetailsCommand { get; set; }

        public ICommand MouseDoubleClickPhoneCommand { get; set; }

        /// <summary>
        /// Declared with new, so code that reaches this object through its base type sees the base
        /// member, not this list; the same holds for Tables below.
        /// </summary>
        public new LookupDynamicList Lookups { get; private set; }

        public new TableDynamicList Tables { get; private set; }

        /// <summary>
        /// Set by the controller; run when PopupZipSelection changes.
        /// </summary>
        public Action UpdateZipCityFromPopupSelection { get; set; }

        /// <summary>
        /// Starts null, and the callback runs only when the property setter is used.
        /// </summary>
        private LookupValue popupZipSelection;

        /// <summary>
        /// The city and postal code entry chosen in the popup; choosing one fills city, county,
        /// state and postal code through UpdateZipCityFromPopupSelection.
        /// </summary>
        public LookupValue PopupZipSelection
        {
            get { return popupZipSelection; }
            set
            {
                // The value is stored and announced before the callback runs, so the callback
                // reads the new selection from PopupZipSelection.
                popupZipSelection = value;
                RaisePropertyChanged("PopupZipSelection");
                // Runs on every assignment, including null and a repeat of the same entry; with no
                // callback set, the selection is only stored.
                UpdateZipCityFromPopupSelection?.Invoke();
            }
        }

        /// <summary>
        /// Both start null, and while null the getters fall back to the single selected row. An
        /// assigned sequence stays in force after the single selection changes, until null is
        /// assigned again.
        /// </summary>
        private IEnumerable<object> selectedEmailEnumerable;
        private IEnumerable<object> selectedPhoneEnumerable;

        /// <summary>
        /// The e-mails selected in the grid; follows SelectedEmailDetail unless the view sets it.
        /// </summary>
        public IEnumerable<object> SelectedEmailEnumerable
        {
            // Example: with nothing assigned and SelectedEmailDetail holding entry E, this returns
            // a new one-element array containing E; with no selected entry it returns an empty
            // sequence. Each read without an assigned value builds a new array.
            get { return selectedEmailEnumerable ?? (SelectedEmailDetail == null ? Enumerable.Empty<object>() : new object[] { SelectedEmailDetail }); }
            set { selectedEmailEnumerable = value; }
        }

        /// <summary>
        /// The phone numbers selected in the grid; follows SelectedPhoneDetail unless the view sets it.
        /// </summary>
        public IEnumerable<object> SelectedPhoneEnumerable
        {
            // Uses the same fallback as the e-mail list, on SelectedPhoneDetail. Changing either
            // selection announces only the selection property, so a binding to these sequences is
            // not told to read them again.
            get { return selectedPhoneEnumerable ?? (SelectedPhoneDetail == null ? Enumerable.Empty<object>() : new object[] { SelectedPhoneDetail }); }
            set { selectedPhoneEnumerable = value; }
        }
    }
}
