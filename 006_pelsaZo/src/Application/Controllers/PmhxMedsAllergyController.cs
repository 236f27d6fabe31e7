/*
 * Loads and edits one chart's past medical history, medications and allergies, plus the
 * pertinent-negative choices and the multi-select "obtained from" sources, and keeps them in step
 * with storage through the injected services. AttachModel must run first: it stores the view model
 * and the main row, wires every command, reads the layout flags, fills the lists and builds the
 * dynamic table and lookup properties that the view binds to. Each add/edit command gives a search
 * dialog copies of the lists, compares the list the dialog returns with a snapshot taken before it
 * opened, inserts or deletes only the differences, and then reloads from the service. Change
 * handlers on the pertinent-negative rows, the obtained-from row and the view model write user
 * choices back at once. The handlers and commands share the _tables dictionary, the layout flags
 * and the obtained-from DataTable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Services.Interfaces;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// Controller for the history/medication/allergy section; every load and save goes through the
    /// services passed to the constructor, and every record is keyed by _chartDetails.PRID.
    /// </summary>
    public class PmhxMedsAllergyController : Controller
    {
        #region Private Variables

        /// <summary>
        /// Main chart row handed to AttachModel; OnValueChanged mirrors saved values into it, and
        /// the same instance sits in _tables under PR_MAIN, where SaveObtainedFromDetails updates
        /// and saves it.
        /// </summary>
        TableRow _prmain;
        /// <summary>
        /// Rows keyed by table-name constants, read and written by the handlers; AttachModel also
        /// exposes them to the view model, so the same row objects back the bound properties.
        /// </summary>
        private Dictionary<string, TableRow> _tables = new Dictionary<string, TableRow>();
        /// <summary>
        /// Only the obtained-from lookup is stored here (by FillLookups); the multi-select getter
        /// maps saved IDs through it, while the combo-box getter reads the view model's Lookups
        /// instead.
        /// </summary>
        private Dictionary<string, ObservableCollection<object>> _lookups = new Dictionary<string, ObservableCollection<object>>();
        /// <summary>
        /// Owner window for every search and editor dialog opened here.
        /// </summary>
        IView _parentWindow;
        PmhxMedsAllergyViewModel _pmhxMedsAllergyViewModel;
        ChartDetails _chartDetails;
        IMessageBoxService _messageBoxService;
        /// <summary>
        /// OnValueChanged persists emergency info and last oral intake only while this is false;
        /// GetEmergencyInfoFromPrMain resets it to false after loading.
        /// </summary>
        private bool _isObtained;
        private IPMHXMedsAllergyService _pmhxMedsAllergyService;
        private IPatientInformationService _patientInformationService;
        private ILookupService _lookupService;
        /// <summary>
        /// Factory that takes a search list and a selected list; each PMHX, simple-layout meds or
        /// allergy dialog creates a fresh controller through it and keeps it in the next field so
        /// Dispose can release it.
        /// </summary>
        private System.Func<ObservableCollection<object>, ObservableCollection<object>, PMHXMedsAllergySearchController> _lazyPmhxMedsAllergySearchController;
        private PMHXMedsAllergySearchController _pmhxMedsAllergySearchController;
        /// <summary>
        /// Factory for the extended-layout medication editor; it receives the service, the PRID,
        /// the record to edit (null for a new one) and copies of the four search lists.
        /// </summary>
        private System.Func<IPMHXMedsAllergyService, decimal, Meds, ObservableCollection<object>, ObservableCollection<object>, ObservableCollection<object>, ObservableCollection<object>, MedicationSearchController> _lazyMedicationSearchController;
        private MedicationSearchController _medicationSearchController;
        /// <summary>
        /// True when IsICD9Layout returns 1; PMHX lists, saves and deletes then use the ICD9
        /// service calls.
        /// </summary>
        private bool _isIcd9LayoutWithTreeView;
        /// <summary>
        /// True when IsICD9Layout returns 2; it shares the ICD9 save and delete paths with the
        /// tree-view layout but uses the short search list.
        /// </summary>
        private bool _isIcd9LayoutWithListBox;
        /// <summary>
        /// Picks the medication layout: grid with dose, route and frequency when true, plain list
        /// view when false.
        /// </summary>
        private bool _isExtendedLayout;
        /// <summary>
        /// Saved obtained-from rows for the chart, each with an ID and a SQL_PR_PT_PMHX_OBT_FROM_ID
        /// key; it holds the state before an edit until SaveObtainedFromDetails reloads it.
        /// </summary>
        private DataTable _allObtainedFromValueTable;//For Obtained From multi-select
        /// <summary>
        /// Delimiter-joined ID string last built by GetFilteredObtainedFrom.
        /// </summary>
        private string _filterObtainedFromValue = string.Empty;//For Obtained From multi-select
        /// <summary>
        /// Frequency list, captured only in the extended layout and copied into the medication
        /// editor.
        /// </summary>
        private ObservableCollection<Meds> _medsFrequencyCodedSearchDetails;

        #endregion

        #region Constructor

        /// <summary>
        /// Only stores the dependencies; nothing is loaded and no command exists until AttachModel
        /// is called.
        /// </summary>
        public PmhxMedsAllergyController(ChartDetails chartDetails, IView parentView, IMessageBoxService messageBoxService, ILookupService lookupService,
            IPMHXMedsAllergyService pmhxMedsAllergyService, IPatientInformationService patientInformationService,
            Func<ObservableCollection<object>, ObservableCollection<object>, PMHXMedsAllergySearchController> lazyPmhxMedsAllergySearchController,
            Func<IPMHXMedsAllergyService, decimal, Meds, ObservableCollection<object>, ObservableCollection<object>, ObservableCollection<object>, ObservableCollection<object>, MedicationSearchController> lazyMedicationSearchController)
        {
            this._parentWindow = parentView;
            this._chartDetails = chartDetails;
            this._messageBoxService = messageBoxService;
            this._lookupService = lookupService;
            this._pmhxMedsAllergyService = pmhxMedsAllergyService;
            this._patientInformationService = patientInformationService;
            this._lazyPmhxMedsAllergySearchController = lazyPmhxMedsAllergySearchController;
            this._lazyMedicationSearchController = lazyMedicationSearchController;
        }

        #endregion

        #region Public Method
        /// <summary>
        /// Order matters here: the view model and main row must be set before the data-point
        /// lookup, lookups must exist before the emergency info is matched, the layout flags must
        /// be read before the lists load, and the tables must be exposed before the combo-box and
        /// multi-select properties are added to them.
        /// </summary>
        public void AttachModel(PmhxMedsAllergyViewModel model, TableRow prMain)
        {
            // Every command and handler below reads this field, so it is assigned before anything
            // else.
            this._pmhxMedsAllergyViewModel = model;
            //to fetch the prMain for seting the value of#P55- last oral intake
            this._prmain = prMain;
            #region PMHX Block
            //PMHX
            _pmhxMedsAllergyViewModel.AddEditPmhxCommand = new RelayCommand<PmhxMedsAllergyViewModel>(AddEditPmhx, CanAddEditPmhxCommand);
            // Each command pairs an execute method with a can-execute method; the can-execute
            // methods also check the matching Is*Enable flag, so choosing a pertinent negative
            // disables the section.
            _pmhxMedsAllergyViewModel.DeletePmhxCommand = new RelayCommand<PmhxMedsAllergyViewModel>(DeletePmhxCommand, CanDeletePmhxCommand);
            _pmhxMedsAllergyViewModel.NonePmhxCommand = new RelayCommand<PmhxMedsAllergyViewModel>(NonePmhxCommand, CanNonePmhxCommand);
            #endregion

            #region Meds Block
            //Meds
            _pmhxMedsAllergyViewModel.AddEditMedsCommand = new RelayCommand<PmhxMedsAllergyViewModel>(AddEditMedsCommand, CanAddEditMedsCommand);
            // Medication commands branch on _isExtendedLayout inside the handlers, so the same
            // pair serves both the grid and the list view.
            _pmhxMedsAllergyViewModel.DeleteMedsCommand = new RelayCommand<PmhxMedsAllergyViewModel>(DeleteMedsCommand, CanDeleteMedsCommand);
            _pmhxMedsAllergyViewModel.NoneMedsCommand = new RelayCommand<PmhxMedsAllergyViewModel>(NoneMedsCommand, CanNoneMedsCommand);
            #endregion

            #region Allergy Block
            //Allergy
            _pmhxMedsAllergyViewModel.AddEditAllergyCommand = new RelayCommand<PmhxMedsAllergyViewModel>(AddEditAllergyCommand, CanAddEditAllergyCommand);
            // Allergy commands use one layout only, with no ICD9 or extended variants.
            _pmhxMedsAllergyViewModel.DeleteAllergyCommand = new RelayCommand<PmhxMedsAllergyViewModel>(DeleteAllergyCommand, CanDeleteAllergyCommand);
            _pmhxMedsAllergyViewModel.NoneAllergyCommand = new RelayCommand<PmhxMedsAllergyViewModel>(NoneAllergyCommand, CanNoneAllergyCommand);
            #endregion

            // Double-click has no can-execute; DoubleClickMedication decides on its own whether to
            // open the editor.
            _pmhxMedsAllergyViewModel.MouseDoubleClickCommand = new RelayCommand<PmhxMedsAllergyViewModel>(DoubleClickMedication);
            // Watches the view model so that edits to SelectedPmhxEmergencyInfo or LastOralIntake
            // are written back by OnValueChanged; the listener is already live when the load steps
            // below set those properties.
            AddWeakEventListener(_pmhxMedsAllergyViewModel, OnValueChanged);

            //To set the visibility of LastOralIntake based on the Opti Controls
            int lastOralIntake = Convert.ToInt32(_pmhxMedsAllergyService.GetTableRow(TableStringDeclarations.TB_DATAPOINTS, new Dictionary<string, object>() { { "CMDFAC_ID", _prmain["CMDFAC_ID"] } })[ColumnStringDeclarations.DP_LAST_ORAL_INTAKE]);
            _pmhxMedsAllergyViewModel.IsLastOralIntakeVisible = lastOralIntake == 0 ? false : true;

            // Builds PmhxEmergencyInfo, which GetEmergencyInfoFromPrMain needs in order to match
            // the stored value to a list entry.
            FillLookups();
            GetEmergencyInfoFromPrMain();

            // The three detail loaders branch on the flags set here, so this call must come first.
            GetLayout();
            GetPmhxDetails();
            GetMedsDetails();
            GetAllergyDetails();
            // SERVICES is read with no filter; its PR_PERTNEG and PR_PMHX_LAYOUT columns drive the
            // pertinent-negative block and the dialog flag in AddEditPmhx.
            _tables[TableStringDeclarations.SERVICES] =
                _pmhxMedsAllergyService.GetTableRow(TableStringDeclarations.SERVICES, new Dictionary<string, object>());
            // This obtained-from row is only a placeholder for the AddTableProperty pass; it is
            // replaced further down by the editable details.
            _tables[TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM] =
                _pmhxMedsAllergyService.GetTableRow(TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM, new Dictionary<string, object>());
            _tables[TableStringDeclarations.PR_MAIN] =
               _prmain;
            // Pertinent negatives are on only when PR_PERTNEG converts to exactly 1; the three
            // rows and combo boxes exist only in that case.
            _pmhxMedsAllergyViewModel.IsPrnegativeApplied = Convert.ToInt32(_tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_PERTNEG]) == 1;
            if (_pmhxMedsAllergyViewModel.IsPrnegativeApplied)
            {
                // Each section gets its own PR_NEGATIVE row, told apart by the element name; the
                // same names are passed again when saving.
                GetPertinentDetails(TableStringDeclarations.PR_NEGATIVE_MEDICATION, "eHistory.12", _chartDetails.PRID);
                GetPertinentDetails(TableStringDeclarations.PR_NEGATIVE_MEDHISTORY, "eHistory.08", _chartDetails.PRID);
                GetPertinentDetails(TableStringDeclarations.PR_NEGATIVE_ALLERGY, "eHistory.06", _chartDetails.PRID);
            }

            // The pertinent lookups are loaded even when pertinent negatives are off; they are
            // only bound when it is on.
            _pmhxMedsAllergyViewModel.Lookups[LookupStringDeclarations.PERTINENTMEDICATION] = new ObservableCollection<object>(_pmhxMedsAllergyService.GetLookupFor(LookupStringDeclarations.PERTINENTMEDICATION));
            _pmhxMedsAllergyViewModel.Lookups[LookupStringDeclarations.PERTINENTMEDHISTORY] = new ObservableCollection<object>(_pmhxMedsAllergyService.GetLookupFor(LookupStringDeclarations.PERTINENTMEDHISTORY));
            _pmhxMedsAllergyViewModel.Lookups[LookupStringDeclarations.PERTINENTALLERGIES] = new ObservableCollection<object>(_pmhxMedsAllergyService.GetLookupFor(LookupStringDeclarations.PERTINENTALLERGIES));
            // Publishes every row and lookup collected so far as named properties;
            // AddPropertyForComboBox and AddPropertyForMultipleSelection later find these
            // properties by name.
            _tables.ForEach(t => _pmhxMedsAllergyViewModel.Tables.AddTableProperty(t.Key, t.Value));
            _lookups.ForEach(t => _pmhxMedsAllergyViewModel.Lookups.AddLookupsProperty(t.Key, t.Value));
            // Replaces the placeholder row with the editable obtained-from row; PRID is set and
            // AcceptChanges follows, so that the assignment is not seen as a user edit.
            _tables[TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM] = _pmhxMedsAllergyService.GetEditableObtainedFromDetails(_chartDetails.PRID);
            _tables[TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM][ColumnStringDeclarations.PRID] = _chartDetails.PRID;
            _tables[TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM].AcceptChanges();
            // Snapshot of the saved sources; OnChangedPR_PT_PMHX_OBTAINED_FROM later uses it as
            // the "before" state when working out what was added or removed.
            _allObtainedFromValueTable = _pmhxMedsAllergyService.GetObtainedFromDetails(_chartDetails.PRID);//For Obtained From multi-select
            // The ID column carries all selected IDs as one joined string, for example rows with
            // IDs 3 and 7 give "3" + delimiter + "7" + delimiter, which the multi-select getter
            // splits back into lookup values.
            _tables[TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM][ColumnStringDeclarations.ID] = GetFilteredObtainedFrom();
            // Wraps the replaced row again, because the property published earlier still points at
            // the placeholder row.
            _pmhxMedsAllergyViewModel.Tables[TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM] =
                new TableDynamicModel(_tables[TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM]);
            // Must follow the re-wrap, because the multi-select property is attached to the model
            // now stored under the obtained-from name.
            AddMultipleSelectionProperty();//For Obtained From multi-select
            if (_pmhxMedsAllergyViewModel.IsPrnegativeApplied)
            {
                // Adds one LookupValue property per negative row, bound to its CODE column; null
                // is written back when the selection is cleared.
                AddPropertyForComboBox(_pmhxMedsAllergyViewModel.Tables, TableStringDeclarations.PR_NEGATIVE_MEDICATION, "MEDICATIONPRTINENTVALUE", LookupStringDeclarations.PERTINENTMEDICATION, ColumnStringDeclarations.CODE, null);
                AddPropertyForComboBox(_pmhxMedsAllergyViewModel.Tables, TableStringDeclarations.PR_NEGATIVE_MEDHISTORY, "MEDIHISTORYPRTINENTVALUE", LookupStringDeclarations.PERTINENTMEDHISTORY, ColumnStringDeclarations.CODE, null);
                AddPropertyForComboBox(_pmhxMedsAllergyViewModel.Tables, TableStringDeclarations.PR_NEGATIVE_ALLERGY, "ALLERGIESPRTINENTVALUE", LookupStringDeclarations.PERTINENTALLERGIES, ColumnStringDeclarations.CODE, null);
                // The three CODE listeners start only after setup, so the initial load does not
                // trigger deletions or saves.
                AddWeakEventListener(_tables[TableStringDeclarations.PR_NEGATIVE_MEDICATION], OnMedicationPropertyChanged, ColumnStringDeclarations.CODE);
                AddWeakEventListener(_tables[TableStringDeclarations.PR_NEGATIVE_MEDHISTORY], OnMedHistoryPropertyChanged, ColumnStringDeclarations.CODE);
                AddWeakEventListener(_tables[TableStringDeclarations.PR_NEGATIVE_ALLERGY], OnAllergiesPropertyChanged, ColumnStringDeclarations.CODE);
                // Sets the starting enable flags: a section stays editable only while its
                // pertinent value is empty.
                var medicationPertinentValue = _pmhxMedsAllergyViewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_MEDICATION).GetValue<LookupValue>("MEDICATIONPRTINENTVALUE");
                _pmhxMedsAllergyViewModel.IsMedicationEnable = string.IsNullOrEmpty(medicationPertinentValue.ToSafeString());
                var medHistoryPertinentValue = _pmhxMedsAllergyViewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_MEDHISTORY).GetValue<LookupValue>("MEDIHISTORYPRTINENTVALUE");
                _pmhxMedsAllergyViewModel.IsMedHistoryEnable = string.IsNullOrEmpty(medHistoryPertinentValue.ToSafeString());
                var allergyPertinentValue = _pmhxMedsAllergyViewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_ALLERGY).GetValue<LookupValue>("ALLERGIESPRTINENTVALUE");
                _pmhxMedsAllergyViewModel.IsAllergyEnable = string.IsNullOrEmpty(allergyPertinentValue.ToSafeString());
            }
            // Attached last so that the ID assignments made during setup do not trigger
            // SaveObtainedFromDetails.
            AddWeakEventListener(_tables[TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM], OnChangedPR_PT_PMHX_OBTAINED_FROM, ColumnStringDeclarations.ID);
        }

        /// <summary>
        /// Loads one PR_NEGATIVE row by PRID and element, stamps PRID and accepts changes, so a row
        /// that does not exist yet still carries the chart ID without counting as modified.
        /// </summary>
        private void GetPertinentDetails(string tableName, string elementName, decimal patientId)
        {
            _tables[tableName] = _pmhxMedsAllergyService.GetTableRow(TableStringDeclarations.PR_NEGATIVE, new Dictionary<string, object>() { { "PRID", patientId }, { "ELEMENT", elementName } });
            _tables[tableName][ColumnStringDeclarations.PRID] = patientId;
            _tables[tableName].AcceptChanges();
        }

        /// <summary>
        /// ELEMENT is written before each save, so a row created on load is stored under the right
        /// element name; the same key column is passed for both key arguments.
        /// </summary>
        private void SavePertinentDetails(string tableName, string elementName)
        {

            _tables[tableName][ColumnStringDeclarations.ELEMENT] = elementName;
            _pmhxMedsAllergyService.SavePRNegative(_tables[tableName], TableStringDeclarations.PR_NEGATIVE, ColumnStringDeclarations.SQL_PR_NEGATIVE_ID, ColumnStringDeclarations.SQL_PR_NEGATIVE_ID);

        }

        /// <summary>
        /// When a medication pertinent value is chosen, the enable flag turns off, all medication
        /// records are deleted, the row is saved and the method returns. When the value is cleared,
        /// the flag turns back on, the row is saved, its key is cleared and the table property is
        /// raised again so bindings reread it.
        /// </summary>
        private void OnMedicationPropertyChanged(object source, PropertyChangedEventArgs args)
        {
            LookupValue value = _pmhxMedsAllergyViewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_MEDICATION).GetValue<LookupValue>("MEDICATIONPRTINENTVALUE");
            _pmhxMedsAllergyViewModel.IsMedicationEnable = string.IsNullOrEmpty(value.ToSafeString());
            // The deletion runs before the save, so the list is already empty when the pertinent
            // choice is stored.
            if (!string.IsNullOrEmpty(value.ToSafeString()))
            {
                DeleteAllMedRecords();
            }
            SavePertinentDetails(TableStringDeclarations.PR_NEGATIVE_MEDICATION, "eHistory.12");
            if (!string.IsNullOrEmpty(value.ToSafeString()))
            {
                return;
            }
            // Only reached when the value was cleared; the key is emptied after the save above has
            // used it.
            _tables[TableStringDeclarations.PR_NEGATIVE_MEDICATION][ColumnStringDeclarations.SQL_PR_NEGATIVE_ID] = null;
            _pmhxMedsAllergyViewModel.Tables.RaisePropertyChangedEvent(TableStringDeclarations.PR_NEGATIVE_MEDICATION);

        }

        /// <summary>
        /// Same flow as the medication handler, for the history section: a chosen value wipes
        /// history records from both the normal and the ICD9 storage.
        /// </summary>
        private void OnMedHistoryPropertyChanged(object source, PropertyChangedEventArgs args)
        {
            LookupValue value = _pmhxMedsAllergyViewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_MEDHISTORY).GetValue<LookupValue>("MEDIHISTORYPRTINENTVALUE");
            _pmhxMedsAllergyViewModel.IsMedHistoryEnable = string.IsNullOrEmpty(value.ToSafeString());
            if (!string.IsNullOrEmpty(value.ToSafeString()))
            {
                DeleteAllMedHistoryRecords();
            }
            // Saved under the history element name, whichever way the selection changed.
            SavePertinentDetails(TableStringDeclarations.PR_NEGATIVE_MEDHISTORY, "eHistory.08");
            if (!string.IsNullOrEmpty(value.ToSafeString()))
            {
                return;
            }
            // Reached only on a cleared selection; the key is dropped and the table property is
            // raised again.
            _tables[TableStringDeclarations.PR_NEGATIVE_MEDHISTORY][ColumnStringDeclarations.SQL_PR_NEGATIVE_ID] = null;
            _pmhxMedsAllergyViewModel.Tables.RaisePropertyChangedEvent(TableStringDeclarations.PR_NEGATIVE_MEDHISTORY);
        }

        /// <summary>
        /// Same flow for allergies: a chosen value deletes every allergy record and disables the
        /// allergy commands.
        /// </summary>
        private void OnAllergiesPropertyChanged(object source, PropertyChangedEventArgs args)
        {
            LookupValue value = _pmhxMedsAllergyViewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_ALLERGY).GetValue<LookupValue>("ALLERGIESPRTINENTVALUE");
            _pmhxMedsAllergyViewModel.IsAllergyEnable = string.IsNullOrEmpty(value.ToSafeString());
            if (!string.IsNullOrEmpty(value.ToSafeString()))
            {
                DeleteAllAllergyRecords();
            }
            // The pertinent row is saved in both cases, before the early return.
            SavePertinentDetails(TableStringDeclarations.PR_NEGATIVE_ALLERGY, "eHistory.06");
            if (!string.IsNullOrEmpty(value.ToSafeString()))
            {
                return;
            }
            // Runs only after a clear; it empties the stored key and refreshes the binding.
            _tables[TableStringDeclarations.PR_NEGATIVE_ALLERGY][ColumnStringDeclarations.SQL_PR_NEGATIVE_ID] = null;
            _pmhxMedsAllergyViewModel.Tables.RaisePropertyChangedEvent(TableStringDeclarations.PR_NEGATIVE_ALLERGY);
        }

        /// <summary>
        /// The "before" IDs come from _allObtainedFromValueTable, which still holds the saved
        /// state, while the new selection is already in the row's ID column;
        /// SaveObtainedFromDetails compares the two.
        /// </summary>
        private void OnChangedPR_PT_PMHX_OBTAINED_FROM(object sender, PropertyChangedEventArgs args)
        {
            string[] oldObtainedFromValue = GetFilteredObtainedFrom().ToString().Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            SaveObtainedFromDetails(oldObtainedFromValue);
        }

        /// <summary>
        /// Finds the published DynamicModel for the table by its upper-cased name and adds a
        /// LookupValue property. The getter returns the first lookup whose Value compares equal to
        /// the column; the setter stores the chosen Value (or nullValue when cleared) and raises
        /// both the new property and the column name, so the CODE listeners fire.
        /// </summary>
        private void AddPropertyForComboBox(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty, object nullValue)
        {
            // Both names are upper-cased to match the property names, so _tables must also be
            // keyed in upper case for the getter and setter to find the row.
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();
            var tableProperty = tables.Properties.FirstOrDefault(p => p.Name == tableName);
            var table = tableProperty.Getter.Invoke(tables) as DynamicModel;
            table.Property(propertyName, typeof(LookupValue),
                () => _pmhxMedsAllergyViewModel.Lookups[lookupType].FirstOrDefault(l => (l as LookupValue).Value.Compare(_tables[tableName][lookupForProperty])),
                s =>
                {
                    _tables[tableName][lookupForProperty] = s != null ? (s as LookupValue).Value : nullValue;
                    table.RaisePropertyChangedEvent(propertyName);
                    table.RaisePropertyChangedEvent(lookupForProperty);
                });
        }

        /// <summary>
        /// Same as the other overload, but the PR_NEGATIVE row is also filtered by EVENTID.
        /// </summary>
        private void GetPertinentDetails(string tableName, string elementName, decimal patientId, decimal eventId)
        {
            _tables[tableName] = _pmhxMedsAllergyService.GetTableRow(TableStringDeclarations.PR_NEGATIVE, new Dictionary<string, object>() { { "PRID", patientId }, { "EVENTID", eventId }, { "ELEMENT", elementName } });
            _tables[tableName][ColumnStringDeclarations.PRID] = patientId;
            _tables[tableName].AcceptChanges();
        }

        /// <summary>
        /// Persists emergency info and last oral intake as soon as either changes, then mirrors the
        /// values into the main row.
        /// </summary>
        private void OnValueChanged(object source, PropertyChangedEventArgs args)
        {
            //To set the OralIntake and EmergencyInfo after saving in SQLite
            if (args.PropertyName == "SelectedPmhxEmergencyInfo" || args.PropertyName == "LastOralIntake")
            {
                if (!_isObtained)
                {
                    // A cleared or empty selection is stored as null rather than as the blank
                    // entry's Display.
                    object emergencyInfo = _pmhxMedsAllergyViewModel.SelectedPmhxEmergencyInfo != null ? _pmhxMedsAllergyViewModel.SelectedPmhxEmergencyInfo.Value : null;

                    // The service writes storage first; the row is then updated with change
                    // notices off, so listeners on the main row do not react to a value that is
                    // already saved.
                    _pmhxMedsAllergyService.UpdatePRMainForPMHX(emergencyInfo, _pmhxMedsAllergyViewModel.LastOralIntake, _chartDetails.PRID);
                    _prmain.IsStopRaiseChange = true;
                    _prmain["EMERG_INFO_FORM"] = emergencyInfo;
                    _prmain["LAST_ORAL_INTAKE"] = _pmhxMedsAllergyViewModel.LastOralIntake;
                    _prmain.IsStopRaiseChange = false;
                }
            }
        }

        /// <summary>
        /// Joins each saved row's ID with a trailing delimiter, for example IDs 3 and 9 give "3" +
        /// delimiter + "9" + delimiter; with no table it returns an empty string. The result is
        /// also kept in _filterObtainedFromValue.
        /// </summary>
        private string GetFilteredObtainedFrom()
        {
            _filterObtainedFromValue = string.Empty;
            if (_allObtainedFromValueTable != null)
            {
                foreach (DataRow dr in _allObtainedFromValueTable.Rows)
                {
                    _filterObtainedFromValue += dr[ColumnStringDeclarations.ID].ToSafeString() + StringDeclarations.StringDelimiter;
                }
            }
            return _filterObtainedFromValue;
        }

        /// <summary>
        /// Compares the new selection with the old one. Saved rows missing from the new set are
        /// deleted, PR_MAIN's PMHX_FROM is set from the first selected ID's code, and new IDs not
        /// in the old set are inserted. Example: old {3,7}, new {7,9} deletes 3, stores the code of
        /// 7 and inserts 9. Change notices stay off for the whole method.
        /// </summary>
        private void SaveObtainedFromDetails(string[] oldObtainedFromValue)
        {
            // Suppressed because this method rewrites the ID column several times, and each write
            // would otherwise re-enter the change handler.
            _tables[TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM].IsStopRaiseChange = true;
            string[] objratvalues = null;
            // PRID and PTID are written into the shared row, which is then passed to each delete
            // and insert call.
            _tables[TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM][ColumnStringDeclarations.PRID] = _chartDetails.PRID;
            _tables[TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM][ColumnStringDeclarations.PTID] = _chartDetails.PTID;
            objratvalues = _tables[TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM][ColumnStringDeclarations.ID].ToSafeString().Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            if (objratvalues != null && _allObtainedFromValueTable != null && _tables[TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM] != null && oldObtainedFromValue != null)
            {
                foreach (DataRow drObtainedFrom in _allObtainedFromValueTable.Rows)
                {
                    // Deletion is driven by the saved rows, so the row's own key is available for
                    // the delete.
                    if (!objratvalues.Contains(drObtainedFrom[ColumnStringDeclarations.ID].ToSafeString()))
                    {
                        // The saved row's key is copied into the shared row, which is then passed
                        // to the delete.
                        _tables[TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM][ColumnStringDeclarations.SQL_PR_PT_PMHX_OBT_FROM_ID] = drObtainedFrom[ColumnStringDeclarations.SQL_PR_PT_PMHX_OBT_FROM_ID];
                        _pmhxMedsAllergyService.DeleteObtainedFrom(_tables[TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM]);
                    }
                }
                var firstCodeValue = string.Empty;
                TableRow codeChart = null;
                firstCodeValue = objratvalues.FirstOrDefault();
                // Only the first ID in the new selection decides the code shown on the main chart.
                codeChart = _pmhxMedsAllergyService.GetFirstObtainedFromCode(firstCodeValue.GetDecimal());
                // When no code row is found, PMHX_FROM is set to null; the main row is then saved.
                _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PMHX_FROM] = codeChart != null ? codeChart["CODE"].ToSafeString() : null;
                _pmhxMedsAllergyService.SaveTableRow(_tables[TableStringDeclarations.PR_MAIN], TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.SQL_PR_MAIN_ID, ColumnStringDeclarations.SQL_PR_MAIN_ID);
                foreach (string code in objratvalues)
                {
                    if (!oldObtainedFromValue.Contains(code))
                    {
                        // The ID column is reused to hold one ID per insert, which is why it is
                        // rebuilt from storage at the end.
                        _tables[TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM][ColumnStringDeclarations.ID] = code;
                        _pmhxMedsAllergyService.InsertObtainedFrom(_tables[TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM]);
                    }
                }
            }

            // Reloading makes the next comparison start from what is stored, and rewrites the ID
            // column in the joined form while notices are still off.
            _allObtainedFromValueTable = _pmhxMedsAllergyService.GetObtainedFromDetails(_chartDetails.PRID);
            _tables[TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM][ColumnStringDeclarations.ID] = GetFilteredObtainedFrom();
            _tables[TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM].IsStopRaiseChange = false;
        }

        /// <summary>
        /// Binds the obtained-from multi-select to the row's ID column through the obtained-from
        /// lookup.
        /// </summary>
        private void AddMultipleSelectionProperty()
        {
            AddPropertyForMultipleSelection(_pmhxMedsAllergyViewModel.Tables, TableStringDeclarations.PR_PT_PMHX_OBTAINED_FROM, "OBTAINEDFROMVALUE", LookupStringDeclarations.PMHXOBTAINEDFROM, ColumnStringDeclarations.ID);
        }

        /// <summary>
        /// Adds an IEnumerable property to the table's DynamicModel that converts between the
        /// delimiter-joined ID column and a list of LookupValue objects.
        /// </summary>
        private void AddPropertyForMultipleSelection(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
        {
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();
            tables.GetValue<DynamicModel>(tableName).Property(propertyName, typeof(IEnumerable),
            () =>
            {
                // Reads the raw joined IDs; an empty value gives an empty list instead of an
                // error.
                string test = _tables[tableName].Value<object>(lookupForProperty).ToSafeString();
                if (string.IsNullOrEmpty(test))
                {
                    return new List<LookupValue>();
                }
                else
                {
                    // Splits, trims and maps each ID to its lookup, dropping IDs with no match;
                    // "3" + delimiter + "9" + delimiter with lookups for both gives two values.
                    // Empty entries are removed, so the trailing delimiter adds nothing.
                    return test.Split(new string[] { StringDeclarations.StringDelimiter },
                        StringSplitOptions.RemoveEmptyEntries).Select(v => v.Trim()).Select(v => _lookups[lookupType].FirstOrDefault(l => (l as LookupValue).Value.Compare(v))).Where(l => l != null).ToArray();
                }
            }, s =>
            {
                // Joins the selected Values without a trailing delimiter and writes them to the ID
                // column; that write is what reaches OnChangedPR_PT_PMHX_OBTAINED_FROM through the
                // ID listener. A null selection writes an empty string.
                _tables[tableName][lookupForProperty] =
                        s != null ? string.Join(StringDeclarations.StringDelimiter, (s as IEnumerable).Cast<LookupValue>().Select(l => l.Value).Where(v => v != null).Select(v => v.ToString())) : string.Empty;
            });
        }
        #endregion

        #region Private Method

        /// <summary>
        /// Loads the obtained-from lookup and builds the fixed emergency-info list; the blank
        /// entry, with a null Value, lets the user clear the choice.
        /// </summary>
        private void FillLookups()
        {
            _lookups[LookupStringDeclarations.PMHXOBTAINEDFROM] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.PMHXOBTAINEDFROM));
            _pmhxMedsAllergyViewModel.PmhxEmergencyInfo = new ObservableCollection<LookupValue>(
                new List<LookupValue>() {
                    new LookupValue { Display = "", Value = null },
                    new LookupValue { Display = "No", Value =  0},
                    new LookupValue { Display = "Yes", Value =  1},
                    new LookupValue { Display = "Not Applicable", Value =  -25}
                });
        }

        /// <summary>
        /// Matches the stored emergency value to a list entry by comparing string forms; with no
        /// match or no stored value, the selection is null.
        /// </summary>
        private void GetEmergencyInfoFromPrMain()
        {
            var basepmhx = _pmhxMedsAllergyService.GetEmergencyInfoFromPRMain(_chartDetails.PRID);
            if (basepmhx.EmergencyInfo != null)
            {
                _pmhxMedsAllergyViewModel.SelectedPmhxEmergencyInfo = _pmhxMedsAllergyViewModel.PmhxEmergencyInfo.FirstOrDefault(o => o.Value.ToSafeString() == basepmhx.EmergencyInfo.ToSafeString());
            }
            else
            {
                _pmhxMedsAllergyViewModel.SelectedPmhxEmergencyInfo = null;
            }
            _pmhxMedsAllergyViewModel.LastOralIntake = basepmhx.LASTORALINTAKE;
            // Sets the flag that lets OnValueChanged write back.
            _isObtained = false;
        }

        /// <summary>
        /// IsICD9Layout is called twice and compared with 1 and 2; any other result leaves both
        /// ICD9 flags false and selects the normal layout.
        /// </summary>
        private void GetLayout()
        {
            _isIcd9LayoutWithTreeView = _pmhxMedsAllergyService.IsICD9Layout() == 1 ? true : false;
            _isIcd9LayoutWithListBox = _pmhxMedsAllergyService.IsICD9Layout() == 2 ? true : false;
            _isExtendedLayout = _pmhxMedsAllergyService.IsExtendedLayout();
        }

        /// <summary>
        /// Both ICD9 layouts load the same detail list and ICD10 search list and differ only in the
        /// PMHX search list; the normal layout leaves Pmhxicd10SearchDetails as it was.
        /// </summary>
        private void GetPmhxDetails()
        {
            if (_isIcd9LayoutWithTreeView)
            {
                _pmhxMedsAllergyViewModel.PmhxDetails = _pmhxMedsAllergyService.GetPMHXDetailsForIcd9Layout(_chartDetails.PRID);
                _pmhxMedsAllergyViewModel.PmhxSearchDetails = _pmhxMedsAllergyService.PMHXSearchDetailsForIcd9Layout;
                _pmhxMedsAllergyViewModel.Pmhxicd10SearchDetails = _pmhxMedsAllergyService.PMHXSearchDetailsForICD10Layout;
            }
            else if (_isIcd9LayoutWithListBox)
            {
                _pmhxMedsAllergyViewModel.PmhxDetails = _pmhxMedsAllergyService.GetPMHXDetailsForIcd9Layout(_chartDetails.PRID);
                _pmhxMedsAllergyViewModel.PmhxSearchDetails = _pmhxMedsAllergyService.PMHXSearchDetailsForIcd9LayoutShort;
                _pmhxMedsAllergyViewModel.Pmhxicd10SearchDetails = _pmhxMedsAllergyService.PMHXSearchDetailsForICD10Layout;
            }
            else
            {
                _pmhxMedsAllergyViewModel.PmhxDetails = _pmhxMedsAllergyService.GetPMHXDetailsForNormalLayout(_chartDetails.PRID);
                _pmhxMedsAllergyViewModel.PmhxSearchDetails = _pmhxMedsAllergyService.PMHXSearchDetailsForNormalLayout;
            }
        }

        private void GetMedsDetails()
        {
            // Both flags are reset first, so exactly one of grid or list view is visible after
            // each reload.
            _pmhxMedsAllergyViewModel.IsVisibleDataGrid = false;
            _pmhxMedsAllergyViewModel.IsVisibleListView = false;
            if (_isExtendedLayout)
            {
                _pmhxMedsAllergyViewModel.IsVisibleDataGrid = true;
                // The extended layout loads its own detail list and also refreshes the dose-unit,
                // route and frequency lists used by the editor.
                _pmhxMedsAllergyViewModel.MedsDetails = _pmhxMedsAllergyService.GetMedsDetailsForExtendedLayout(_chartDetails.PRID);
                _pmhxMedsAllergyViewModel.MedsDoseUnitSearchDetails = _pmhxMedsAllergyService.MedsDoseUnitSearchDetails;
                _pmhxMedsAllergyViewModel.MedsRouteSearchDetails = _pmhxMedsAllergyService.MedsRouteSearchDetails;
                _medsFrequencyCodedSearchDetails = _pmhxMedsAllergyService.MedsFrequencyCodedSearchDetails;
            }
            else
            {
                _pmhxMedsAllergyViewModel.IsVisibleListView = true;
                _pmhxMedsAllergyViewModel.MedsDetails = _pmhxMedsAllergyService.GetMedsDetailsForSimpleLayout(_chartDetails.PRID);
            }
            // The medication search list is loaded in both layouts.
            _pmhxMedsAllergyViewModel.MedsSearchDetails = _pmhxMedsAllergyService.MedsSearchDetails;
        }

        private void GetAllergyDetails()
        {
            _pmhxMedsAllergyViewModel.AllergyDetails = _pmhxMedsAllergyService.GetAllergyDetails(_chartDetails.PRID);
            _pmhxMedsAllergyViewModel.AllergySearchDetails = _pmhxMedsAllergyService.AllergySearchDetails;
        }

        /// <summary>
        /// To Insert and Delete PMHX records
        /// </summary>
        /// <param name="originalRecord">Selected PMHX icd9s</param>
        /// <param name="modifiedRecord">Existing PMHX icd9s</param>
        private void SavePmhx(object[] originalRecord, ObservableCollection<object> modifiedRecord)
        {
            if (originalRecord != null && modifiedRecord != null)
            {
                if (_isIcd9LayoutWithTreeView || _isIcd9LayoutWithListBox)
                {
                    // ICD9 deletes use Icd9Id, while normal-layout deletes further down use
                    // PmhxId.
                    foreach (PMHX originalItem in originalRecord)
                    {
                        if (!modifiedRecord.Contains(originalItem))
                        {
                            if (originalItem.Id == -99)
                            {
                                _pmhxMedsAllergyService.DeletePMHXDetailsForNormalLayout(originalItem.Icd9Id);
                            }
                            else
                            {
                                _pmhxMedsAllergyService.DeletePMHXDetailsForICD9Layout(originalItem.Icd9Id);
                            }
                        }
                    }

                    foreach (PMHX modifiedItem in modifiedRecord)
                    {
                        if (!originalRecord.Contains(modifiedItem))
                        {
                            if (modifiedItem.Id == -99)
                            {
                                // For -99 items the insert uses the normal-layout call with the
                                // item's Name.
                                _pmhxMedsAllergyService.InsertPMHXDetailsForNormalLayout(_chartDetails.PRID, modifiedItem.Id, modifiedItem.Name);
                            }
                            else
                            {
                                _pmhxMedsAllergyService.InsertPMHXDetailsForICD9Layout(_chartDetails.PRID, modifiedItem.Id, modifiedItem.Icd9Type);
                            }
                        }
                    }
                }
                else
                {
                    // In the normal layout every difference goes to the normal-layout calls.
                    foreach (PMHX originalItem in originalRecord)
                    {
                        if (!modifiedRecord.Contains(originalItem))
                        {
                            _pmhxMedsAllergyService.DeletePMHXDetailsForNormalLayout(originalItem.PmhxId);
                        }
                    }
                    foreach (PMHX modifiedItem in modifiedRecord)
                    {
                        if (!originalRecord.Contains(modifiedItem))
                        {
                            _pmhxMedsAllergyService.InsertPMHXDetailsForNormalLayout(_chartDetails.PRID, modifiedItem.Id, modifiedItem.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// To Insert and Delete Meds
        /// </summary>
        /// <param name="originalRecord">Selected Meds</param>
        /// <param name="modifiedRecord">Existing Meds</param>
        private void SaveMeds(object[] originalRecord, ObservableCollection<object> modifiedRecord)
        {
            if (originalRecord != null && modifiedRecord != null)
            {
                foreach (Meds originalItem in originalRecord)
                {
                    if (!modifiedRecord.Contains(originalItem))
                    {
                        _pmhxMedsAllergyService.DeleteMedsDetailsForSimpleLayout(originalItem.MedsId);
                    }
                }

                foreach (Meds modifiedItem in modifiedRecord)
                {
                    if (!originalRecord.Contains(modifiedItem))
                    {
                        _pmhxMedsAllergyService.InsertMedsDetailsForSimpleLayout(_chartDetails.PRID, modifiedItem.Id, modifiedItem.Name);
                    }
                }
            }
        }

        /// <summary>
        /// To Insert and Delete Allergy
        /// </summary>
        /// <param name="originalRecord">Selected Allergy</param>
        /// <param name="modifiedRecord">Existing Allergy</param>
        private void SaveAllergy(object[] originalRecord, ObservableCollection<object> modifiedRecord)
        {
            if (originalRecord != null && modifiedRecord != null)
            {
                foreach (Allergy originalItem in originalRecord)
                {
                    if (!modifiedRecord.Contains(originalItem))
                    {
                        _pmhxMedsAllergyService.DeleteAllergyDetails(originalItem.AllergyId);
                    }
                }

                foreach (Allergy modifiedItem in modifiedRecord)
                {
                    if (!originalRecord.Contains(modifiedItem))
                    {
                        _pmhxMedsAllergyService.InsertAllergyDetails(_chartDetails.PRID, modifiedItem.Id, modifiedItem.Name);
                    }
                }
            }
        }
        #region PMHX Block
        /// <summary>
        /// To open PMHX Search window
        /// </summary>
        /// <param name="model"></param>
        private void AddEditPmhx(PmhxMedsAllergyViewModel model)
        {
            ObservableCollection<object> tempSearchList = new ObservableCollection<object>(_pmhxMedsAllergyViewModel.PmhxSearchDetails);
            ObservableCollection<object> tempSelectedList = new ObservableCollection<object>(_pmhxMedsAllergyViewModel.PmhxDetails);
            object[] originalListCopy = new object[tempSelectedList.Count];
            tempSelectedList.CopyTo(originalListCopy, 0);

            _pmhxMedsAllergySearchController = _lazyPmhxMedsAllergySearchController(tempSearchList, tempSelectedList);
            // Set when the SERVICES row's PR_PMHX_LAYOUT is non-zero; passed as the dialog's last
            // argument.
            bool isImoavailable = _tables[TableStringDeclarations.SERVICES]["PR_PMHX_LAYOUT"].GetDecimal() != 0 ? true : false;
            // The tree source falls back in order: the tree-view list, then the ICD10 list, then
            // the plain search list, each copied so the dialog cannot change the view model's
            // lists.
            bool? pmhxPopupViewModel = _pmhxMedsAllergySearchController.ShowWindow(_parentWindow, "Past Medical History - Search", _isIcd9LayoutWithTreeView, _isIcd9LayoutWithTreeView || _isIcd9LayoutWithListBox, _pmhxMedsAllergyViewModel.PmhxSearchDetailsTreeView != null ? new ObservableCollection<object>(_pmhxMedsAllergyViewModel.PmhxSearchDetailsTreeView) : _pmhxMedsAllergyViewModel.Pmhxicd10SearchDetails != null ? new ObservableCollection<object>(_pmhxMedsAllergyViewModel.Pmhxicd10SearchDetails) : new ObservableCollection<object>(_pmhxMedsAllergyViewModel.PmhxSearchDetails), false, isImoavailable);
            if (pmhxPopupViewModel != null && pmhxPopupViewModel.Value)
            {
                SavePmhx(originalListCopy, tempSelectedList);
                if (!_isIcd9LayoutWithListBox && !_isIcd9LayoutWithTreeView)
                {

                    // Runs only in the normal layout.
                    _pmhxMedsAllergyService.DeleteAllPMHXDetailsForICD9Layout(_chartDetails.PRID);
                    _pmhxMedsAllergyService.InsertPMHXDetailsForICD9Layout(_chartDetails.PRID, 0, "");

                }
            }
            GetPmhxDetails();
        }

        /// <summary>
        /// To Check OptiMobile Context IsICD9FileCreated or not.
        /// If False Label and ComboBox, Text Block will be disabled.
        /// If True Label and ComboBox, Text Block will be enabled.
        /// </summary>
        private bool CanAddEditPmhxCommand(PmhxMedsAllergyViewModel model)
        {
            if (!OptiMobileContext.Current.IsICD9FileCreated)
            {
                return false;
            }
            if ((_pmhxMedsAllergyViewModel.PmhxDetails == null || _pmhxMedsAllergyViewModel.PmhxDetails.Count == 0))
            {
                return _pmhxMedsAllergyViewModel.IsMedHistoryEnable;
            }
            else if (_pmhxMedsAllergyViewModel.PmhxDetails[0].Name == "None")
            {
                return false;
            }
            else
            {
                return _pmhxMedsAllergyViewModel.IsMedHistoryEnable;
            }
        }

        /// <summary>
        /// To delete existing PHMX record
        /// </summary>
        /// <param name="model"></param>
        private void DeletePmhxCommand(PmhxMedsAllergyViewModel model)
        {
            if (_messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation, MessageDeclarations.DeleteRecordMessage,
                                        CustomDialogIcon.Information, "Yes", "No") ==
                                        CustomDialogResult.Yes)
            {
                if (_isIcd9LayoutWithListBox || _isIcd9LayoutWithTreeView)
                {
                    // The selection is copied first, so the loop does not run over a collection
                    // that the deletes may change.
                    var selectedPmhx = _pmhxMedsAllergyViewModel.SelectedPmhx.ToList();
                    foreach (PMHX item in selectedPmhx)
                    {
                        if (item != null)
                        {
                            if (item.Id == -1)
                            {
                                _pmhxMedsAllergyService.DeletePMHXDetailsForNone(item.Id);
                                _pmhxMedsAllergyService.DeletePMHXDetailsForNormalNone(item.Id); //For Expand
                                _pmhxMedsAllergyService.DeletePMHXDetailsForNormalLayout(item.Icd9Id);//For Expand
                            }
                            if (item.Id == -99)
                            {
                                _pmhxMedsAllergyService.DeletePMHXDetailsForNormalLayout(item.Icd9Id);
                            }
                            else
                            {
                                _pmhxMedsAllergyService.DeletePMHXDetailsForICD9Layout(item.Icd9Id);
                            }
                        }
                    }
                }
                else
                {
                    // The normal layout deletes each selection by PmhxId.
                    foreach (PMHX item in _pmhxMedsAllergyViewModel.SelectedPmhx)
                    {
                        _pmhxMedsAllergyService.DeletePMHXDetailsForNormalLayout(item.PmhxId);
                    }
                }

                GetPmhxDetails();
            }
        }

        /// <summary>
        /// To Check if PMHX exists. If Yes, button should be enabled
        /// else it will remaind disabled
        /// </summary>
        private bool CanDeletePmhxCommand(PmhxMedsAllergyViewModel model)
        {

            // Needs a non-empty selection and an enabled history section.
            return _pmhxMedsAllergyViewModel.SelectedPmhx != null ? _pmhxMedsAllergyViewModel.SelectedPmhx.Count() > 0 && _pmhxMedsAllergyViewModel.IsMedHistoryEnable : false;
        }

        /// <summary>
        /// To Set PMHX as None
        /// </summary>
        private void NonePmhxCommand(PmhxMedsAllergyViewModel model)
        {
            if (_messageBoxService.ShowYesNo(StringDeclarations.Confirmation, MessageDeclarations.NonePMHXMessage,
                                        CustomDialogIcon.Information, "Yes", "No") ==
                                        CustomDialogResult.Yes)
            {
                if (_isIcd9LayoutWithListBox || _isIcd9LayoutWithTreeView)
                {
                    foreach (PMHX item in _pmhxMedsAllergyViewModel.PmhxDetails)
                    {
                        if (item != null)
                        {
                            if (item.Id == -1)
                            {
                                _pmhxMedsAllergyService.DeletePMHXDetailsForNone(item.Id);
                            }
                            if (item.Id == -99)
                            {
                                _pmhxMedsAllergyService.DeletePMHXDetailsForNormalLayout(item.Icd9Id);
                            }
                            else
                            {
                                _pmhxMedsAllergyService.DeletePMHXDetailsForICD9Layout(item.Icd9Id);
                            }
                        }
                    }
                    InsertBasicNoneCommand();
                    _pmhxMedsAllergyService.InsertPMHXDetailsForICD9Layout(_chartDetails.PRID, -1, string.Empty);
                }
                else
                {
                    InsertBasicNoneCommand();
                }
                GetPmhxDetails();
            }
        }

        /// <summary>
        /// Deletes each listed item by PmhxId, clears the list and inserts a record with Id -1
        /// named "None"; in the ICD9 path it runs over the same list the caller just processed,
        /// because the list has not been reloaded yet.
        /// </summary>
        private void InsertBasicNoneCommand()
        {
            foreach (var item in _pmhxMedsAllergyViewModel.PmhxDetails)
            {
                _pmhxMedsAllergyService.DeletePMHXDetailsForNormalLayout(((PMHX)item).PmhxId);
            }
            // Cleared before the insert; GetPmhxDetails in the caller fills the list again.
            _pmhxMedsAllergyViewModel.PmhxDetails = null;
            _pmhxMedsAllergyService.InsertPMHXDetailsForNormalLayout(_chartDetails.PRID, -1, "None");
        }

        /// <summary>
        /// To Check if PMHX exists. If Yes, button should be enabled
        /// else it will remaind disabled
        /// </summary>
        private bool CanNonePmhxCommand(PmhxMedsAllergyViewModel model)
        {
            if ((_pmhxMedsAllergyViewModel.PmhxDetails == null ||
                _pmhxMedsAllergyViewModel.PmhxDetails.Count == 0))
            {
                return _pmhxMedsAllergyViewModel.IsMedHistoryEnable;
            }
            else if (_pmhxMedsAllergyViewModel.PmhxDetails[0].Name == "None")
            {
                return false;
            }
            else
            {
                return _pmhxMedsAllergyViewModel.IsMedHistoryEnable;
            }
        }
        #endregion

        #region Meds Block

        /// <summary>
        /// Opens the editor only when the list has items and the first one's Coded is not -1.
        /// </summary>
        private void DoubleClickMedication(PmhxMedsAllergyViewModel model)
        {
            int NONECount = -1;
            if (_pmhxMedsAllergyViewModel.MedsDetails.Count > 0)
            {
                if (!(_pmhxMedsAllergyViewModel.MedsDetails[0].Coded == NONECount))
                {
                    AddEditMedsCommand(null);
                }
            }
        }

        /// <summary>
        /// To open Meds Search window
        /// </summary>
        /// <param name="model"></param>
        private void AddEditMedsCommand(PmhxMedsAllergyViewModel model)
        {
            if (_isExtendedLayout)
            {
                ObservableCollection<object> tempSearchList = new ObservableCollection<object>(_pmhxMedsAllergyViewModel.MedsSearchDetails);
                ObservableCollection<object> tempDoseUnitOrRouteSearchList = new ObservableCollection<object>(_pmhxMedsAllergyViewModel.MedsDoseUnitSearchDetails);
                ObservableCollection<object> tempUnitOrRouteSearchList = new ObservableCollection<object>(_pmhxMedsAllergyViewModel.MedsRouteSearchDetails);
                ObservableCollection<object> tempMedsFreqCodedeSearchList = new ObservableCollection<object>(_medsFrequencyCodedSearchDetails);
                Meds medicationRecord = null;
                if (_pmhxMedsAllergyViewModel.SelectedMedsExtended != null)
                {
                    medicationRecord = _pmhxMedsAllergyViewModel.SelectedMedsExtended;
                }

                // Every search list is copied, so the editor cannot change the view model's
                // collections.
                _medicationSearchController = _lazyMedicationSearchController(_pmhxMedsAllergyService, _chartDetails.PRID, medicationRecord, tempSearchList, tempDoseUnitOrRouteSearchList, tempUnitOrRouteSearchList, tempMedsFreqCodedeSearchList);
                // Lets the editor refresh the grid while it is still open.
                _medicationSearchController.UpdateRecord = new Action(GetMedsDetails);
                _medicationSearchController.ShowWindow(_parentWindow, "Medications - Add/Edit");
                GetMedsDetails();
            }
            else
            {
                ObservableCollection<object> tempSearchList = new ObservableCollection<object>(_pmhxMedsAllergyViewModel.MedsSearchDetails);
                ObservableCollection<object> tempSelectedList = new ObservableCollection<object>(_pmhxMedsAllergyViewModel.MedsDetails);
                object[] originalMedsRecord = new object[tempSelectedList.Count];
                tempSelectedList.CopyTo(originalMedsRecord, 0);
                _pmhxMedsAllergySearchController = _lazyPmhxMedsAllergySearchController(tempSearchList, tempSelectedList);
                // In this branch _isExtendedLayout is false, so the third argument is false.
                bool? medsPopupViewModel = _pmhxMedsAllergySearchController.ShowWindow(_parentWindow, "Medication - Search", _isExtendedLayout, false, null, false, false);
                if (medsPopupViewModel != null && medsPopupViewModel.Value)
                {
                    SaveMeds(originalMedsRecord, tempSelectedList);
                }
                GetMedsDetails();
            }
        }

        /// <summary>
        /// To Check if Meds can be added or edited.
        /// If Meds is set as None, button will be disabled.
        /// </summary>
        private bool CanAddEditMedsCommand(PmhxMedsAllergyViewModel model)
        {
            int NONECount = -1;
            if (_pmhxMedsAllergyViewModel.MedsDetails == null ||
                _pmhxMedsAllergyViewModel.MedsDetails.Count == 0)
            {
            }
            else if (_isExtendedLayout)
            {
                if (_pmhxMedsAllergyViewModel.MedsDetails[0].Coded == NONECount)
                {
                    return false;
                }
            }
            else
            {
                if (_pmhxMedsAllergyViewModel.MedsDetails[0].Id == -1)
                {
                    return false;
                }
            }
            return _pmhxMedsAllergyViewModel.IsMedicationEnable;
        }

        /// <summary>
        /// Called when a medication pertinent negative is chosen: every medication record for the
        /// chart is removed and the grid or list is reloaded.
        /// </summary>
        private void DeleteAllMedRecords()
        {
            _pmhxMedsAllergyService.DeleteAllMedsDetailsForSimpleLayout(_chartDetails.PRID);
            GetMedsDetails();
        }

        /// <summary>
        /// Both the normal and ICD9 history records are cleared, so whichever layout is active
        /// shows an empty list.
        /// </summary>
        private void DeleteAllMedHistoryRecords()
        {
            _pmhxMedsAllergyService.DeleteAllPMHXDetailsForNormalLayout(_chartDetails.PRID);
            _pmhxMedsAllergyService.DeleteAllPMHXDetailsForICD9Layout(_chartDetails.PRID);
            GetPmhxDetails();
        }

        /// <summary>
        /// Removes every allergy for the chart and reloads the list.
        /// </summary>
        private void DeleteAllAllergyRecords()
        {
            _pmhxMedsAllergyService.DeleteAllAllergyDetails(_chartDetails.PRID);
            GetAllergyDetails();
        }

        /// <summary>
        /// To delete existing Meds record
        /// </summary>
        /// <param name="model"></param>
        private void DeleteMedsCommand(PmhxMedsAllergyViewModel model)
        {
            if (_messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation, MessageDeclarations.DeleteRecordMessage,
                                        CustomDialogIcon.Information, "Yes", "No") ==
                                        CustomDialogResult.Yes)
            {
                if (_isExtendedLayout)
                {
                    _pmhxMedsAllergyService.DeleteMedsDetailsForSimpleLayout(_pmhxMedsAllergyViewModel.SelectedMedsExtended.MedsId);
                }
                else
                {
                    foreach (Meds item in _pmhxMedsAllergyViewModel.SelectedMeds)
                    {
                        _pmhxMedsAllergyService.DeleteMedsDetailsForSimpleLayout(item.MedsId);
                    }
                }
                GetMedsDetails();
            }
        }

        /// <summary>
        /// To Check if Meds exists. If Yes, button should be enabled
        /// else it will remaind disabled
        /// </summary>
        private bool CanDeleteMedsCommand(PmhxMedsAllergyViewModel model)
        {
            if (_isExtendedLayout)
            {
                return _pmhxMedsAllergyViewModel.SelectedMedsExtended != null ? _pmhxMedsAllergyViewModel.IsMedicationEnable : false;
            }
            else
            {
                return _pmhxMedsAllergyViewModel.SelectedMeds != null ? _pmhxMedsAllergyViewModel.SelectedMeds.Count() > 0 && _pmhxMedsAllergyViewModel.IsMedicationEnable : false;
            }
        }

        /// <summary>
        /// To Set Meds as None
        /// </summary>
        private void NoneMedsCommand(PmhxMedsAllergyViewModel model)
        {
            if (_messageBoxService.ShowYesNo(StringDeclarations.Confirmation, MessageDeclarations.NoneMedsMessage,
                                        CustomDialogIcon.Information, "Yes", "No") ==
                                        CustomDialogResult.Yes)
            {
                foreach (var item in _pmhxMedsAllergyViewModel.MedsDetails)
                {
                    _pmhxMedsAllergyService.DeleteMedsDetailsForSimpleLayout(((Meds)item).MedsId);
                }
                _pmhxMedsAllergyViewModel.MedsDetails = null;
                _pmhxMedsAllergyService.InsertMedsDetailsForSimpleLayout(_chartDetails.PRID, -1, "None");
                GetMedsDetails();
            }
        }

        /// <summary>
        /// To Check if Meds exists. If Yes, button should be enabled
        /// else it will remaind disabled
        /// </summary>
        private bool CanNoneMedsCommand(PmhxMedsAllergyViewModel model)
        {
            if ((_pmhxMedsAllergyViewModel.MedsDetails == null ||
                _pmhxMedsAllergyViewModel.MedsDetails.Count == 0))
            {
                return _pmhxMedsAllergyViewModel.IsMedicationEnable;
            }
            else if (_pmhxMedsAllergyViewModel.MedsDetails[0].MedName == "None" || _pmhxMedsAllergyViewModel.MedsDetails[0].Name == "None")
            {
                return false;
            }
            else
            {
                return _pmhxMedsAllergyViewModel.IsMedicationEnable;
            }
        }
        #endregion

        #region Allergy Block
        /// <summary>
        /// To open Allergy Search window
        /// </summary>
        /// <param name="model"></param>
        private void AddEditAllergyCommand(PmhxMedsAllergyViewModel model)
        {
            ObservableCollection<object> tempSearchList = new ObservableCollection<object>(_pmhxMedsAllergyViewModel.AllergySearchDetails);
            ObservableCollection<object> tempSelectedList = new ObservableCollection<object>(_pmhxMedsAllergyViewModel.AllergyDetails);
            object[] originalAllergyRecord = new object[tempSelectedList.Count];
            tempSelectedList.CopyTo(originalAllergyRecord, 0);
            _pmhxMedsAllergySearchController = _lazyPmhxMedsAllergySearchController(tempSearchList, tempSelectedList);
            bool? allergyPopupViewModel = _pmhxMedsAllergySearchController.ShowWindow(_parentWindow, "Allergies - Search", false, false, null, false, false);
            if (allergyPopupViewModel != null && allergyPopupViewModel.Value)
            {
                SaveAllergy(originalAllergyRecord, tempSelectedList);
            }
            GetAllergyDetails();
        }

        /// <summary>
        /// To Check if Allergy can be added or edited.
        /// If Allergy is set as None, button will be disabled.
        /// </summary>
        private bool CanAddEditAllergyCommand(PmhxMedsAllergyViewModel model)
        {
            if ((_pmhxMedsAllergyViewModel.AllergyDetails == null ||
                _pmhxMedsAllergyViewModel.AllergyDetails.Count == 0))
            {
                return _pmhxMedsAllergyViewModel.IsAllergyEnable;
            }
            else if (_pmhxMedsAllergyViewModel.AllergyDetails[0].Id == -1)
            {
                return false;
            }
            else
            {
                return _pmhxMedsAllergyViewModel.IsAllergyEnable;
            }
        }

        /// <summary>
        /// To delete existing Allergy record
        /// </summary>
        /// <param name="model"></param>
        private void DeleteAllergyCommand(PmhxMedsAllergyViewModel model)
        {
            if (_messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation, MessageDeclarations.DeleteRecordMessage,
                                        CustomDialogIcon.Information, "Yes", "No") ==
                                        CustomDialogResult.Yes)
            {
                foreach (Allergy item in _pmhxMedsAllergyViewModel.SelectedAllergy)
                {
                    _pmhxMedsAllergyService.DeleteAllergyDetails(item.AllergyId);
                }
                GetAllergyDetails();
            }
        }

        /// <summary>
        /// To Check if Allergy exists. If Yes, button should be enabled
        /// else it will remaind disabled
        /// </summary>
        private bool CanDeleteAllergyCommand(PmhxMedsAllergyViewModel model)
        {
            return _pmhxMedsAllergyViewModel.SelectedAllergy != null ? _pmhxMedsAllergyViewModel.SelectedAllergy.Count() > 0 && _pmhxMedsAllergyViewModel.IsAllergyEnable : false;
        }

        /// <summary>
        /// To Set Allergy as None
        /// </summary>
        private void NoneAllergyCommand(PmhxMedsAllergyViewModel model)
        {
            if (_messageBoxService.ShowYesNo(StringDeclarations.Confirmation, MessageDeclarations.NoneAllergyMessage,
                                        CustomDialogIcon.Information, "Yes", "No") ==
                                        CustomDialogResult.Yes)
            {
                foreach (var item in _pmhxMedsAllergyViewModel.AllergyDetails)
                {
                    _pmhxMedsAllergyService.DeleteAllergyDetails(((Allergy)item).AllergyId);
                }
                _pmhxMedsAllergyViewModel.AllergyDetails = null;
                _pmhxMedsAllergyService.InsertAllergyDetails(_chartDetails.PRID, -1, "None");
                GetAllergyDetails();
            }
        }

        /// <summary>
        /// To Check if Allergy exists. If Yes, button should be enabled
        /// else it will remaind disabled
        /// </summary>
        private bool CanNoneAllergyCommand(PmhxMedsAllergyViewModel model)
        {
            if ((_pmhxMedsAllergyViewModel.AllergyDetails == null ||
                _pmhxMedsAllergyViewModel.AllergyDetails.Count == 0))
            {
                return _pmhxMedsAllergyViewModel.IsAllergyEnable;
            }
            else if (_pmhxMedsAllergyViewModel.AllergyDetails[0].Name == "None")
            {
                return false;
            }
            else
            {
                return _pmhxMedsAllergyViewModel.IsAllergyEnable;
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Each dialog field holds only the controller from the latest add/edit call, because every
        /// call replaces it; those are the instances released here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                base.Dispose(disposing);
                if (_medicationSearchController != null)
                {
                    _medicationSearchController.Dispose();
                }
                if (_pmhxMedsAllergySearchController != null)
                {
                    _pmhxMedsAllergySearchController.Dispose();
                }
            }
        }
    }
}
