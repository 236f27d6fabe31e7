/*
 * Keeps the list of pertinent medications for one procedure record: it loads them through the
 * vital service, lets the user edit one at a time in a shared PR_NEGATIVE form row, and writes the
 * list back when the procedure is saved. The constructor registers tables, lookups, commands and
 * combo-box bindings before loading the list, because the load reads the PR_PROCEDURES row and the
 * form properties need the registered tables and lookups. Each Medications item holds display text
 * plus a DataRowState in Record. The commands change that state only in memory, and SaveProcedure
 * turns it into insert, update or delete calls. The single PR_NEGATIVE row is scratch space that
 * the form, the selection handler and the save loop all read and overwrite, converting between
 * display text and lookup values through LookupsRequired.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Fills the base class's TablesRequired, LookupsRequired and CommandsRequired dictionaries and
    /// publishes them through Tables, Lookups and Commands, which the view binds to.
    /// </summary>
    public class ProcedurePertinentMedicationsViewModel : ProcedureBaseViewModel
    {
        #region private members
        /// <summary>
        /// Backing list for Medications; GetMedicationDetails wraps it in a filtered default view,
        /// so any replacement must go through that method to keep the filter.
        /// </summary>
        ObservableCollection<Medications> _medications;
        /// <summary>
        /// A null selection means the form describes a new medication rather than an edit of an
        /// existing item.
        /// </summary>
        Medications _selectedMedications;
        bool _isEnabledDelete;
        const int _compValue = 4390;
        private readonly ILookupService _lookupService;
        private readonly IVitalService _vitalService;
        private readonly ChartDetails _chartDetails;
        private readonly IMessageBoxService _messageBoxService;

        /// <summary>
        /// Key and lookup name are identical; RegisterLookups upper-cases both before adding them
        /// to LookupsRequired.
        /// </summary>
        private readonly Dictionary<string, string> _lookupsRequired = new Dictionary<string, string>
                                                                           {
                                                                               {LookupStringDeclarations.MEDICATION,LookupStringDeclarations.MEDICATION},
                                                                               {LookupStringDeclarations.MEDICATIONUNIT, LookupStringDeclarations.MEDICATIONUNIT},
                                                                               {LookupStringDeclarations.MEDICATIONROUTE,LookupStringDeclarations.MEDICATIONROUTE}
                                                                           };

        /// <summary>
        /// Used to filter the medications list view based in the deletion state
        /// </summary>
        ICollectionView _filteredMedications;

        /// <summary>
        /// Set when an item is selected and cleared by the New command.
        /// </summary>
        private Medications _lastSelectedMedication;

        #endregion private members

        #region constructor

        public ProcedurePertinentMedicationsViewModel(ILookupService lookupService, IVitalService vitalService, ChartDetails chartDetails, IMessageBoxService messageBoxService)
        {
            _lookupService = lookupService;
            _vitalService = vitalService;
            _chartDetails = chartDetails;
            _messageBoxService = messageBoxService;
            // RegisterTables must run first: RegisterLookups checks the PR_PROCEDURES row, and
            // RegisterAttachedLookup writes into it.
            RegisterTables();
            RegisterLookups();
            RegisterCommands();
            RegisterAttachedLookup();
            // Delete stays disabled until OnMedicationSelected loads an item into the form.
            IsEnabledDelete = false;
            // Reads EVENTID and PRID from the PR_PROCEDURES row, so it needs RegisterTables to
            // have run.
            GetMedicationDetails();
        }

        #endregion

        #region properties

        public ObservableCollection<Medications> Medications
        {
            get => _medications;
            set
            {
                _medications = value;
                // Raises a change notice on every set, even when the same list is assigned again.
                RaisePropertyChanged("Medications");
            }
        }

        public Medications SelectedMedication
        {
            get => _selectedMedications;
            set
            {
                _selectedMedications = value;
                // This notice fires OnMedicationSelected through the weak listener added in
                // RegisterAttachedLookup, including when the value is set to null.
                RaisePropertyChanged("SelectedMedication");
            }
        }

        public bool IsEnabledDelete
        {
            get => _isEnabledDelete;
            set
            {
                _isEnabledDelete = value;
                RaisePropertyChanged("IsEnabledDelete");
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Saves the vitals row first, then goes through every medication and acts according to its
        /// Record state.
        /// </summary>
        public override void SaveProcedure(object vitalsTable)
        {
            var medications = new System.Text.StringBuilder();
            foreach (var med in Medications)
            {
                if (med.Record != DataRowState.Deleted)
                    medications.Append(med.Medication + ":" + med.MedicationValue + ",");
            }

            // The argument is cast with as, so anything that is not a TableRow stores null for
            // PR_VITALS.
            TablesRequired[TableStringDeclarations.PR_VITALS] = vitalsTable as TableRow;
            // The vitals row is saved before the loop because the Added and Modified cases copy
            // its EVENTID into each medication row.
            _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_VITALS], TableStringDeclarations.PR_VITALS,
                ColumnStringDeclarations.SQL_PR_VITALS_ID, ColumnStringDeclarations.SQL_PR_VITALS_ID);



            if (Medications != null && Medications.Count > 0)
            {
                foreach (var medication in Medications)
                {
                    // Overwrites the one PR_NEGATIVE row with this item's values, so each save
                    // call below sees only the current medication.
                    FillMedicationRowDetails(medication);
                    // Items with any other state, such as Unchanged, fall through and cause no
                    // service call.
                    switch (medication.Record)
                    {
                        case DataRowState.Added:
                            // Clearing the id makes the row go in as a new record, even though
                            // FillMedicationRowDetails has just copied medication.Id into it.
                            TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.SQL_PR_NEGATIVE_ID] = null;
                            TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.EVENTID] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.EVENTID];
                            TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.PRID] = _chartDetails.PRID;
                            _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_NEGATIVE], TableStringDeclarations.PR_NEGATIVE, ColumnStringDeclarations.SQL_PR_NEGATIVE_ID, ColumnStringDeclarations.SQL_PR_NEGATIVE_ID);
                            break;
                        case DataRowState.Modified:
                            TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.EVENTID] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.EVENTID];
                            TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.PRID] = _chartDetails.PRID;
                            // Unlike the Added case, the id copied from medication.Id is kept, and
                            // the id column is passed only once.
                            _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_NEGATIVE], TableStringDeclarations.PR_NEGATIVE, ColumnStringDeclarations.SQL_PR_NEGATIVE_ID);
                            break;
                        case DataRowState.Deleted:
                            // Deleted items reach this case because the filter only hides them in
                            // the view and never removes them from Medications.
                            _vitalService.DeletePertinentMedications(TablesRequired[TableStringDeclarations.PR_NEGATIVE]);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Drops pending edits on the PR_PROCEDURES row and always reports success.
        /// </summary>
        public override bool RemoveProcedure()
        {
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].RejectChanges();

            return true;
        }

        #endregion


        #region protected methods
        
        protected override void RegisterTables()
        {
            decimal prId = _chartDetails.PRID;
            decimal selectedEventId = _chartDetails.SelectedEventId;
            // An empty filter dictionary is passed for the SERVICES row.
            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.GetTableRow(TableStringDeclarations.SERVICES, new Dictionary<string, object>());
            // PR_NEGATIVE is requested with a PRID filter of null; the row is then reused as the
            // edit form and as the buffer for every medication save.
            TablesRequired[TableStringDeclarations.PR_NEGATIVE] = _vitalService.GetTableRow(TableStringDeclarations.PR_NEGATIVE, new Dictionary<string, object> { { "PRID", null } });
            TablesRequired[TableStringDeclarations.PR_PROCEDURES] = _vitalService.GetEditableProcedures(selectedEventId, _chartDetails.SelectedProcedure.ToSafeString());
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID] = prId;
            // An event id of 0 stands for a new event, so only then is the procedure date stamped
            // with the current time.
            if (selectedEventId == 0)
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = DateTime.Now;

#pragma warning disable 618
            // Accepting changes here makes the PRID and any DT assigned above part of the row's
            // baseline, which RejectChanges in RemoveProcedure goes back to.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].AcceptChanges();
#pragma warning restore 618
            // Publishes every registered row as a named property of Tables so the view can bind to
            // it.
            TablesRequired.ForEach(t => Tables.AddTableProperty(t.Key, t.Value));
        }

        protected override void RegisterLookups()
        {
            // Loads the three base lookups listed in _lookupsRequired, with their keys
            // upper-cased.
            _lookupsRequired.ForEach(l => LookupsRequired.Add(l.Key.ToUpper(), new ObservableCollection<object>(_lookupService.GetLookupFor(l.Value.ToUpper()))));
            // Without a PR_PROCEDURES row only the three base lookups are loaded, and nothing is
            // published to Lookups.
            if (TablesRequired[TableStringDeclarations.PR_PROCEDURES] != null)
            {
                LookupsRequired.Add(LookupStringDeclarations.NEGATIVEMEDICATION, new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.NEGATIVEMEDICATION)));
                LookupsRequired.Add(LookupStringDeclarations.NEGATIVEMEDICATIONROUTE, new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.NEGATIVEMEDICATIONROUTE)));
                // MEDICATIONCOLLECTION is a second, full copy of the medication lookup that
                // SetMedicationLookup never narrows. Name-to-id mapping therefore still works for
                // medications that are left out of the combo-box list.
                LookupsRequired.Add("MEDICATIONCOLLECTION", new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.MEDICATION)));
                // Publishes every entry, including the three base lookups, as a bindable property
                // of Lookups.
                LookupsRequired.ForEach(
                    l => Lookups.AddLookupsProperty(l.Key, l.Value));
            }
        }

        protected override void RegisterCommands()
        {
            // Each command ignores its own parameter and passes the same resource string to its
            // handler.
            CommandsRequired = new Dictionary<string, ICommand>
            {
                {
                    "MedicationNewCommand", new RelayCommand<object>(o => NewMedicationCommand(ViewModelsResource.Medication))
                },
                {
                    "MedicationDeleteCommand", new RelayCommand<object>(o => DeleteMedicationCommand(ViewModelsResource.Medication))
                },
                {
                    "MedicationSaveCommand", new RelayCommand<object>(o => SaveMedicationCommand(ViewModelsResource.Medication))
                },
                {
                    "MedicationClearCommand", new RelayCommand<object>(o => ClearMedicationCommand(ViewModelsResource.Medication))
                }
            };

            if (CommandsRequired != null)
            {
                // Each getter and setter goes through the dictionary, so replacing an entry in
                // CommandsRequired changes the command the view sees.
                CommandsRequired.Keys.ForEach(k => Commands.Property(k, () => { return CommandsRequired[k]; }, c => { CommandsRequired[k] = c; }));
            }
        }

        protected override void RegisterProperties()
        {
        }

        protected override void RegisterAttachedLookup()
        {
#pragma warning disable 618
            // Clears the ID on the PR_PROCEDURES row after RegisterTables accepted its changes.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.ID] = null;
#pragma warning restore 618
            // Each call pairs a form property name with a lookup and a PR_NEGATIVE column.
            // ClearMedicationDetails and OnMedicationSelected set these properties by name, and
            // the save code reads the paired columns CODE, MED_ID, MED_DOSEUNIT and MED_ROUTE.
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_NEGATIVE, "NEGATIVEMEDICATIONVALUE",
                LookupStringDeclarations.NEGATIVEMEDICATION, ColumnStringDeclarations.CODE);

            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_NEGATIVE, "MEDICATIONVALUE",
                LookupStringDeclarations.MEDICATION, ColumnStringDeclarations.MED_ID);

            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_NEGATIVE, "MEDICATIONUNITVALUE",
                LookupStringDeclarations.MEDICATIONUNIT, ColumnStringDeclarations.MED_DOSEUNIT);

            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_NEGATIVE, "MEDICATIONROUTEVALUE",
                LookupStringDeclarations.NEGATIVEMEDICATIONROUTE, ColumnStringDeclarations.MED_ROUTE);

            // Registered last, after the tables and lookups the handler reads are in place.
            AddWeakEventListener(this, OnMedicationSelected, "SelectedMedication");
        }

        #endregion


        #region private methods

        /// <summary>
        /// Resets the form for a new entry. Setting SelectedMedication to null also fires
        /// OnMedicationSelected, which does nothing for a null selection.
        /// </summary>
        private void NewMedicationCommand(string procedure)
        {
            ClearMedicationDetails();
            SelectedMedication = null;
            _lastSelectedMedication = null;
            IsEnabledDelete = false;
            // Passing null keeps every listed medication out of the combo box, so a drug already
            // in the list cannot be added twice.
            SetMedicationLookup(null);
        }

        /// <summary>
        /// Rebuilds the MEDICATION lookup without the ids of medications already in the list,
        /// except excludeId. Example: the list holds ids 5 and 7 and excludeId is "7", so the
        /// clause is '5' and the combo box still offers drug 7 while it is being edited.
        /// </summary>
        private void SetMedicationLookup(string excludeId)
        {
            var idToExclude = excludeId;
            var exceptionClause = string.Empty;
            var medicationIds = new List<string>();
            // Every item is counted, including items marked Deleted, because the loop reads the
            // raw list rather than the filtered view.
            foreach (var medication in _medications)
            {
                // Names are turned into ids through MEDICATIONCOLLECTION, the full copy, because
                // MEDICATION may already be narrowed.
                medicationIds.Add(GetNullOrValueUsingLookup(medication.Medication, "MEDICATIONCOLLECTION").ToSafeString());
            }
            // Each id is quoted, with any inner single quote doubled, and the ids are joined with
            // commas.
            exceptionClause = medicationIds.Where(l => l != idToExclude)
                .Select(l => "'" + l.Replace("'", "''") + "'").ToArray().Join(",");

            // The first row, with empty text and a NULL value, gives the combo box a blank choice.
            var medicationLookupOvverideQuery = @"SELECT '' AS DISPLAY, NULL AS [VALUE] 
                                    UNION 
                                    SELECT NAME AS DISPLAY, ID AS [VALUE] 
                                    FROM TB_MEDS WHERE ID NOT IN (" + exceptionClause + ") ORDER BY DISPLAY";

            var medicationLookupQuery = @"SELECT '' AS DISPLAY, NULL AS [VALUE] 
                                    UNION 
                                    SELECT NAME AS DISPLAY, ID AS [VALUE] 
                                    FROM TB_MEDS ORDER BY DISPLAY";

            // An empty clause, as with an empty list, would make NOT IN () invalid, so the
            // unfiltered query is used instead.
            var medicationLookup = new ObservableCollection<object>(_lookupService.GetLookupFromQuery(string.IsNullOrEmpty(exceptionClause) ? medicationLookupQuery : medicationLookupOvverideQuery));
            // The new list goes to the bound Lookups property and also to LookupsRequired, which
            // the lookup helpers below read.
            Lookups.SetValue(LookupStringDeclarations.MEDICATION, medicationLookup);
            // The old entry is removed first so that the Add does not collide with the existing
            // key.
            LookupsRequired.Remove(LookupStringDeclarations.MEDICATION);
            LookupsRequired.Add(LookupStringDeclarations.MEDICATION, medicationLookup);
        }

        /// <summary>
        /// Only marks the selected item as deleted. It stays in Medications until SaveProcedure
        /// sends the delete.
        /// </summary>
        private void DeleteMedicationCommand(string procedure)
        {
            if (SelectedMedication != null)
            {

                SelectedMedication.Record = DataRowState.Deleted;
                // The view does not re-run its filter when an item's property changes, so it must
                // be refreshed to hide the newly deleted item.
                _filteredMedications.Refresh();
                IsEnabledDelete = false;
            }
            ClearMedicationDetails();
        }

        /// <summary>
        /// Empties the form fields without changing the selected item's stored values, but marks an
        /// existing item Modified. Added items keep Added so that they are still inserted.
        /// </summary>
        private void ClearMedicationCommand(string procedure)
        {
            ClearMedicationDetails();
            if (SelectedMedication != null && SelectedMedication.Record != DataRowState.Added)
            {
                SelectedMedication.Record = DataRowState.Modified;
            }
        }

        /// <summary>
        /// Checks that CODE and MED_ID are filled before SetMedicationForSave, which checks them
        /// again. On success it clears the form, clears the selection and offers all unlisted
        /// medications again.
        /// </summary>
        private void SaveMedicationCommand(string procedure)
        {
            var tempReason = TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.CODE].ToSafeString();
            var tempMedication = TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.MED_ID].ToSafeString();

            if (string.IsNullOrEmpty(tempReason))
            {
                _messageBoxService.ShowOk(StringDeclarations.Information, "Please select a value",
                    CustomDialogIcon.Information);
                return;
            }

            if (string.IsNullOrEmpty(tempMedication))
            {
                _messageBoxService.ShowOk(StringDeclarations.Information, "Please select a medication",
                    CustomDialogIcon.Information);
                return;
            }

            if (SetMedicationForSave(SelectedMedication))
            {
                ClearMedicationDetails();
                SelectedMedication = null;
                SetMedicationLookup(null);
            }
        }

        private void GetMedicationDetails()
        {
            // EVENTID and PRID come from the PR_PROCEDURES row and are converted to decimal for
            // the service call.
            Medications = _vitalService.GetPertinentMedications(Convert.ToDecimal(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.EVENTID]),
                                                                  Convert.ToDecimal(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID]));
            //Attach the Filter Event
            _filteredMedications = CollectionViewSource.GetDefaultView(Medications);
            // The filter is set on the default view that bindings to Medications use, so the list
            // hides items whose Record is Deleted.
            _filteredMedications.Filter = o => !((Medications)o).Record.Equals(DataRowState.Deleted);

            ClearMedicationDetails();
        }

        private void ClearMedicationDetails()
        {
            // Returns quietly when PR_NEGATIVE has not been registered as a Tables property.
            var procedureMedication = Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE);

            if (procedureMedication != null)
            {
                // Resets the four combo-box properties and the dose, which empties the form.
                procedureMedication.SetValue<LookupValue>("NEGATIVEMEDICATIONVALUE", null);
                procedureMedication.SetValue<LookupValue>("MEDICATIONROUTEVALUE", null);
                procedureMedication.SetValue<LookupValue>("MEDICATIONVALUE", null);
                procedureMedication.SetValue<LookupValue>("MEDICATIONUNITVALUE", null);
                procedureMedication.SetValue<decimal?>("MED_DOSE", null);
            }
        }


        /// <summary>
        /// Transfers the data values from selected Medications into the TB_PR_NEGATIVE form view.
        /// </summary>
        private void OnMedicationSelected(object source, PropertyChangedEventArgs e)
        {
            // The listener is registered on this instance, so source is this view model.
            var procedureMedication = source as ProcedurePertinentMedicationsViewModel;
            var procedureTable = Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE);
            // A null selection, as set by the New and Save commands, leaves the form as it is.
            if (procedureTable != null && procedureMedication.SelectedMedication != null)
            {
                // Rebuilds the medication list without the other listed drugs but keeps the
                // selected one, so its combo box can show it.
                SetMedicationLookup(GetNullOrValueUsingLookup(procedureMedication.SelectedMedication.Medication, "MEDICATIONCOLLECTION").ToSafeString());
                decimal? tempValue = null;
                // Clearing comes after the lookup rebuild and before the fields are filled from
                // the selected item.
                ClearMedicationDetails();
                _lastSelectedMedication = procedureMedication.SelectedMedication;
                // An empty dose string becomes null, and any other string is converted with
                // Convert.ToDecimal.
                procedureTable.SetValue<decimal?>(ColumnStringDeclarations.MED_DOSE, string.IsNullOrEmpty(procedureMedication.SelectedMedication.Dose.ToSafeString())
                                                                    ? tempValue
                                                                    : Convert.ToDecimal(procedureMedication.SelectedMedication.Dose));
                // Items hold display text, so each combo box value is found by matching Display.
                // If nothing matches, FirstOrDefault yields null and the field stays blank.
                procedureTable.SetValue("NEGATIVEMEDICATIONVALUE", LookupsRequired[LookupStringDeclarations.NEGATIVEMEDICATION]
                    .Cast<LookupValue>().FirstOrDefault(l => l.Display == procedureMedication.SelectedMedication.MedicationValue));
                procedureTable.SetValue("MEDICATIONROUTEVALUE", LookupsRequired[LookupStringDeclarations.MEDICATIONROUTE]
                    .Cast<LookupValue>().FirstOrDefault(l => l.Display == procedureMedication.SelectedMedication.Route));
                // Matches against MEDICATIONCOLLECTION, the unnarrowed copy, to find the selected
                // drug.
                procedureTable.SetValue("MEDICATIONVALUE", LookupsRequired["MEDICATIONCOLLECTION"]
                    .Cast<LookupValue>().FirstOrDefault(l => l.Display == procedureMedication.SelectedMedication.Medication));
                procedureTable.SetValue("MEDICATIONUNITVALUE", LookupsRequired[LookupStringDeclarations.MEDICATIONUNIT]
                    .Cast<LookupValue>().FirstOrDefault(l => l.Display == procedureMedication.SelectedMedication.Unit));
                // An item is now loaded into the form, so it can be deleted.
                procedureMedication.IsEnabledDelete = true;
            }
        }

        /// <summary>
        /// Returns true if any field of the item differs from the form row. Column values are
        /// turned back into display text through the lookups before the comparison, and a value
        /// with no matching entry compares as null.
        /// </summary>
        private bool IsDataChanged(Medications selectedMedication)
        {
            return (selectedMedication.Dose.ToSafeString() != (TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.MED_DOSE].ToSafeString()))
                   || (selectedMedication.MedicationValue.ToSafeString() != (LookupsRequired[LookupStringDeclarations.NEGATIVEMEDICATION]
                        .FirstOrDefault(l => ((LookupValue)l).Value.ToSafeString() == TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.CODE].ToSafeString())
                        as LookupValue)?.Display)
                   || (selectedMedication.Medication.ToSafeString() != (LookupsRequired["MEDICATIONCOLLECTION"]
                        .FirstOrDefault(l => ((LookupValue)l).Value.ToSafeString() == TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.MED_ID].ToSafeString())
                        as LookupValue)?.Display)
                   || (selectedMedication.Unit.ToSafeString() != (LookupsRequired[LookupStringDeclarations.MEDICATIONUNIT]
                        .FirstOrDefault(l => ((LookupValue)l).Value.ToSafeString() == TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.MED_DOSEUNIT].ToSafeString())
                        as LookupValue)?.Display)
                   || (selectedMedication.Route.ToSafeString() != (LookupsRequired[LookupStringDeclarations.MEDICATIONROUTE]
                        .FirstOrDefault(l => ((LookupValue)l).Value.ToSafeString() == TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.MED_ROUTE].ToSafeString())
                        as LookupValue)?.Display);

        }

        /// <summary>
        /// True if at least one of the five medication columns in the form row has a non-empty
        /// value.
        /// </summary>
        private bool IsNotEmptyMedicationField()
        {
            return (!string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.CODE].ToSafeString()))
                   || (!string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.MED_DOSE].ToSafeString()))
                   || (!string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.MED_DOSEUNIT].ToSafeString()))
                   || (!string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.MED_ROUTE].ToSafeString()))
                   || (!string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.MED_ID].ToSafeString()));
        }

        /// <summary>
        /// Saves only after the user answers Yes. Returns false on No or when SetMedicationForSave
        /// rejects the input.
        /// </summary>
        private bool PromptAndSaveMedication(Medications selectedMedication)
        {
            var saveMediConfirmed = false;
            if (_messageBoxService.ShowYesNo(StringDeclarations.SaveMedicationConfirmation, MessageDeclarations.SaveMedication, CustomDialogIcon.Question) == CustomDialogResult.Yes)
            {
                saveMediConfirmed = SetMedicationForSave(selectedMedication);

            }
            return saveMediConfirmed;
        }

        /// <summary>
        /// Copies the form row into the list. With a null selection it appends a new Added item;
        /// otherwise it overwrites the selected item. Either way a missing CODE or MED_ID shows a
        /// message and returns false with nothing changed.
        /// </summary>
        private bool SetMedicationForSave(Medications selectedMedication)
        {
            var tempReason = TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.CODE].ToSafeString();
            var tempMedication = TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.MED_ID].ToSafeString();

            if (selectedMedication == null)
            {
                if (string.IsNullOrEmpty(tempReason))
                {
                    _messageBoxService.ShowOk(StringDeclarations.Information, "Please select a value",
                      CustomDialogIcon.Information);
                    return false;
                }
                if (string.IsNullOrEmpty(tempMedication))
                {
                    _messageBoxService.ShowOk(StringDeclarations.Information, "Please select a medication",
                        CustomDialogIcon.Information);
                    return false;
                }

                // Column values are turned into display text before they are stored. A value that
                // is not in its lookup is stored as null.
                Medications.Add(new Medications
                {
                    Dose = TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.MED_DOSE].ToSafeString(),
                    MedicationValue = GetNullOrDisplayUsingLookup(TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.CODE],
                    LookupStringDeclarations.NEGATIVEMEDICATION),
                    Route = GetNullOrDisplayUsingLookup(TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.MED_ROUTE],
                    LookupStringDeclarations.MEDICATIONROUTE),
                    Medication = GetNullOrDisplayUsingLookup(TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.MED_ID],
                    LookupStringDeclarations.MEDICATION),
                    Unit = GetNullOrDisplayUsingLookup(TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.MED_DOSEUNIT],
                    LookupStringDeclarations.MEDICATIONUNIT),
                    Record = DataRowState.Added
                });
            }
            else
            {
                if (string.IsNullOrEmpty(tempReason))
                {
                    _messageBoxService.ShowOk(StringDeclarations.Information, "Please select a value",
                        CustomDialogIcon.Information);
                    return false;
                }
                if (string.IsNullOrEmpty(tempMedication))
                {
                    _messageBoxService.ShowOk(StringDeclarations.Information, "Please select a medication",
                        CustomDialogIcon.Information);
                    return false;
                }

                selectedMedication.Dose = TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.MED_DOSE].ToSafeString();
                selectedMedication.MedicationValue = GetNullOrDisplayUsingLookup(TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.CODE],
                    LookupStringDeclarations.NEGATIVEMEDICATION);
                selectedMedication.Route = GetNullOrDisplayUsingLookup(TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.MED_ROUTE],
                    LookupStringDeclarations.MEDICATIONROUTE);
                selectedMedication.Medication = GetNullOrDisplayUsingLookup(TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.MED_ID],
                    LookupStringDeclarations.MEDICATION);
                selectedMedication.Unit = GetNullOrDisplayUsingLookup(TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.MED_DOSEUNIT],
                    LookupStringDeclarations.MEDICATIONUNIT);

                // Example: an item loaded from the database goes from Unchanged to Modified, while
                // one added in this session stays Added so that SaveProcedure inserts it rather
                // than updating it.
                if (selectedMedication.Record != DataRowState.Added)
                    selectedMedication.Record = DataRowState.Modified;
            }

            return true;
        }

        /// <summary>
        /// Copies one list item into the PR_NEGATIVE row, turning display text back into lookup
        /// values so that the row can be saved.
        /// </summary>
        private void FillMedicationRowDetails(Medications medication)
        {
            if (medication != null)
            {
                // The item's own id goes into the row's key column, which the Modified and Deleted
                // save paths rely on.
                TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.SQL_PR_NEGATIVE_ID] = medication.Id;
                // An empty dose string is stored as null rather than as an empty value.
                TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.MED_DOSE] = GetNullOrValue(medication.Dose);
                TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.CODE] = GetNullOrValueUsingLookup(medication.MedicationValue,
                    LookupStringDeclarations.NEGATIVEMEDICATION);
                // MEDICATIONCOLLECTION is used because the MEDICATION lookup may have been
                // narrowed to leave out this very drug.
                TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.MED_ID] = GetNullOrValueUsingLookup(medication.Medication,
                    "MEDICATIONCOLLECTION");
                TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.MED_ROUTE] = GetNullOrValueUsingLookup(medication.Route,
                    LookupStringDeclarations.MEDICATIONROUTE);
                TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.MED_DOSEUNIT] = GetNullOrValueUsingLookup(medication.Unit,
                    LookupStringDeclarations.MEDICATIONUNIT);
                // The same fixed ELEMENT value is written for every medication row.
                TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.ELEMENT] = "eMedications.03";
            }
            else
            {
                TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.SQL_PR_PROCEDURES_ID] = null;
                TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.MED_DOSE] = GetNullOrValue(medication.Dose);
                TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.CODE] = GetNullOrValueUsingLookup(medication.MedicationValue,
                    LookupStringDeclarations.NEGATIVEMEDICATION);
                TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.MED_ID] = GetNullOrValueUsingLookup(medication.Medication,
                    "MEDICATIONCOLLECTION");
                TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.MED_ROUTE] = GetNullOrValueUsingLookup(medication.Route,
                    LookupStringDeclarations.MEDICATIONROUTE);
                TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.MED_DOSEUNIT] = GetNullOrValueUsingLookup(medication.Unit,
                    LookupStringDeclarations.MEDICATIONUNIT);
                TablesRequired[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.ELEMENT] = "eMedications.03";
            }
        }

        /// <summary>
        /// Anything whose safe string is empty becomes null; any other value is returned unchanged.
        /// </summary>
        private static object GetNullOrValue(object obj)
        {
            if (string.IsNullOrEmpty(obj.ToSafeString()))
                return null;

            return obj;
        }

        /// <summary>
        /// Maps display text to the first lookup entry with the same Display and returns that
        /// entry's Value. Empty text or no match gives null.
        /// </summary>
        private object GetNullOrValueUsingLookup(string obj, string lookupName)
        {
            if (string.IsNullOrEmpty(obj))
                return null;

            if (LookupsRequired[lookupName].Cast<LookupValue>().FirstOrDefault(l => l.Display == obj) == null)
                return null;

            return LookupsRequired[lookupName].Cast<LookupValue>().FirstOrDefault(l => l.Display == obj)?.Value;
        }

        /// <summary>
        /// Matches the column value against lookup values using Compare and returns the lookup's
        /// own Value object, or null when the column is empty or nothing matches.
        /// </summary>
        private object GetNullOrValueUsingLookup(object tableColumn, string lookupName)
        {
            if (string.IsNullOrEmpty(tableColumn.ToSafeString()))
                return null;
            if (LookupsRequired[lookupName].Cast<LookupValue>().FirstOrDefault(l => l.Value.Compare(tableColumn)) == null)
                return null;

            return LookupsRequired[lookupName].Cast<LookupValue>().FirstOrDefault(l => l.Value.Compare(tableColumn))?.Value;
        }

        /// <summary>
        /// The reverse of the name-to-value mapping: finds the entry whose Value matches the column
        /// and returns its Display text, or null when the column is empty or nothing matches.
        /// </summary>
        private string GetNullOrDisplayUsingLookup(object tableColumn, string lookupName)
        {
            if (string.IsNullOrEmpty(tableColumn.ToSafeString()))
                return null;

            if (LookupsRequired[lookupName].Cast<LookupValue>().FirstOrDefault(l => l.Value.Compare(tableColumn)) == null)
                return null;

            return LookupsRequired[lookupName].Cast<LookupValue>().FirstOrDefault(l => l.Value.Compare(tableColumn))?.Display;
        }

        #endregion
    }
}
