/*
 * Runs the medication entry screen of a procedure chart. It loads the chart's medication list,
 * shows one entry at a time through a shared procedure row and complication row, and writes every
 * pending addition, edit and deletion when the procedure is saved. The constructor fills those
 * rows, the lookup lists and the commands before loading medications, because every later step
 * reads them. Commands only copy form values into in-memory Medications items and mark each with a
 * DataRowState; SaveProcedure later replays each item through the vital service. Switching entries
 * or starting a new one runs a field-by-field dirty check and offers to save the pending form.
 */
using pelsaZo.Application.Helpers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Common;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Services.Interfaces;
using System;
using System.Collections;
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
    /// Edit state is held in four places: the wasted yes/no flags, _dirtyRow, _cleared and
    /// _lastSelectedMedication. Every command reads or resets them, so any new command has to leave
    /// them consistent.
    /// </summary>
    public class ProcedureMedicationViewModel : ProcedureBaseViewModel
    {
        /// <summary>
        /// Entries marked Deleted stay in this list until SaveProcedure sends their delete. The
        /// _filteredMedications view hides them from the grid.
        /// </summary>
        private ObservableCollection<Medications> _medications;
        /// <summary>
        /// The property setter raises a change that OnMedicationSelected handles. Assigning it,
        /// even to null, can therefore prompt the user to save the previous entry.
        /// </summary>
        private Medications _selectedMedications;
        /// <summary>
        /// Code in this class only ever assigns true to these two flags. A change raised for
        /// IsEnabledWastedYes runs OnMedicationWastedChanged.
        /// </summary>
        private bool _isEnabledWastedYes;
        private bool _isEnabledWastedNo;
        /// <summary>
        /// True only while an existing entry is loaded in the form. It is set by
        /// OnMedicationSelected and reset by New and Delete.
        /// </summary>
        private bool _isEnabledDelete;
        private bool _isMedicationCodeVisible;

        /// <summary>
        /// Written as a string by GetComplicationDefaultValue as the default complication code when
        /// the services row enables a default.
        /// </summary>
        private const int _compValue = 4390;
        private readonly ILookupService _lookupService;
        private readonly IVitalService _vitalService;
        private readonly ChartDetails _chartDetails;
        private readonly IMessageBoxService _messageBoxService;
        /// <summary>
        /// Highest Sequence among loaded entries. Each new entry gets this plus one, and it is
        /// advanced as entries are added.
        /// </summary>
        private decimal? _maxSequence = 0;
        /// <summary>
        /// Character code of the highest MedField in use. Starting at 96 means the first
        /// GetMedicationMedField step yields 97, the 'a' named in that method's comment.
        /// </summary>
        private int _maxMedfield = 96;
        /// <summary>
        /// Default view over Medications, built in GetMedicationDetails, with a filter that
        /// excludes Deleted entries.
        /// </summary>
        private ICollectionView _filteredMedications;
        /// <summary>
        /// All complication rows for the event and PRID as loaded in RegisterTables. It is used to
        /// find an entry's stored complications by MEDFIELD and their row ids for deletion.
        /// </summary>
        private DataTable _allComplicationsTable;
        /// <summary>
        /// The entry whose values were last copied into the form. The next selection change
        /// compares the form against it to decide whether to prompt.
        /// </summary>
        private Medications _lastSelectedMedication;
        /// <summary>
        /// Set by OnMedicationChanged when the form differs from the entry it was compared with.
        /// SetMedicationForSave and New reset it.
        /// </summary>
        private bool _dirtyRow;
        /// <summary>
        /// Set by Clear so that the next dirty check runs even when every form field is empty.
        /// OnMedicationChanged consumes it.
        /// </summary>
        private bool _cleared;
        /// <summary>
        /// Re-entrancy guard for the prompt made when nothing was selected before. Adding an entry
        /// inside the prompt can raise the selection change again.
        /// </summary>
        private bool _isRecordSaved;

        public delegate void ToolboxEventHandler(object sender);

        /// <summary>
        /// Raised by MedicalInfusionCommand with the text "Medication". The handler runs
        /// synchronously, before the dose is read back from chart details.
        /// </summary>
        public event ToolboxEventHandler ToolboxOpen;

        /// <summary>
        /// Lookup names to load in RegisterLookups. Keys and values are identical, and both are
        /// upper-cased there before use.
        /// </summary>
        private readonly Dictionary<string, string> _lookupsRequired = new Dictionary<string, string>
        {
            { LookupStringDeclarations.SUCCESSFUL, LookupStringDeclarations.SUCCESSFUL }  ,
            {LookupStringDeclarations.COMPLICATIONS, LookupStringDeclarations.COMPLICATIONS},
            {LookupStringDeclarations.RESPONSE, LookupStringDeclarations.RESPONSE},
            {LookupStringDeclarations.MEDICATION, LookupStringDeclarations.MEDICATION},
            {LookupStringDeclarations.MEDICATIONUNIT, LookupStringDeclarations.MEDICATIONUNIT},
            {LookupStringDeclarations.MEDICATIONROUTE, LookupStringDeclarations.MEDICATIONROUTE},
            {LookupStringDeclarations.MEDICATIONCOMPLICATION, LookupStringDeclarations.MEDICATIONCOMPLICATION},
            {LookupStringDeclarations.MEDICATIONPROCODE, LookupStringDeclarations.MEDICATIONPROCODE},
            {LookupStringDeclarations.ROLEPERFORMED, LookupStringDeclarations.ROLEPERFORMED}
        };

        /// <summary>
        /// The dependencies are stored before any Register call, because each Register step reads
        /// the lookup service, the vital service or the chart details.
        /// </summary>
        public ProcedureMedicationViewModel(ILookupService lookupService, IVitalService vitalService, ChartDetails chartDetails, IMessageBoxService messageBoxService)
        {
            _lookupService = lookupService;
            _vitalService = vitalService;
            _chartDetails = chartDetails;
            _messageBoxService = messageBoxService;
            // The order matters. RegisterTables must run first: lookups check the procedure row,
            // the attached lookups bind to both rows and to the loaded lookups, and
            // ShowHideControls reads the services row.
            RegisterTables();
            RegisterLookups();
            RegisterCommands();
            RegisterAttachedLookup();
            ShowHideControls();

            // An S column value of "1" on the procedure row marks it as wasted. Only one of the
            // two flags is set here, and GetMedicationDetails repeats the same check.
            if (TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.S].ToSafeString() == "1")
            {
                IsEnabledWastedYes = true;
            }
            else
            {
                IsEnabledWastedNo = true;
            }

            // No entry is selected when the screen opens, so delete starts disabled.
            IsEnabledDelete = false;
            // Must come last because it reads _allComplicationsTable and clears form properties
            // that the earlier steps create.
            GetMedicationDetails();
        }

        #region Properties

        /// <summary>
        /// _filteredMedications is built in GetMedicationDetails over the collection assigned
        /// there. Assigning a new collection through this property does not rebuild that view.
        /// </summary>
        public ObservableCollection<Medications> Medications
        {
            get { return _medications; }
            set
            {
                _medications = value;
                RaisePropertyChanged("Medications");
            }
        }

        /// <summary>
        /// The raised change runs OnMedicationSelected through the weak listener added in
        /// RegisterAttachedLookup. That handler checks the previous entry and loads the new one
        /// into the form.
        /// </summary>
        public Medications SelectedMedication
        {
            get { return _selectedMedications; }
            set
            {
                _selectedMedications = value;
                RaisePropertyChanged("SelectedMedication");
            }
        }

        /// <summary>
        /// The raised change runs OnMedicationWastedChanged, which clears fields that do not apply
        /// and writes S as 1 or 0.
        /// </summary>
        public bool IsEnabledWastedYes
        {
            get { return _isEnabledWastedYes; }
            set
            {
                _isEnabledWastedYes = value;
                RaisePropertyChanged("IsEnabledWastedYes");
            }
        }

        public bool IsEnabledWastedNo
        {
            get { return _isEnabledWastedNo; }
            set
            {
                _isEnabledWastedNo = value;
                RaisePropertyChanged("IsEnabledWastedNo");
            }
        }

        public bool IsEnabledDelete
        {
            get { return _isEnabledDelete; }
            set
            {
                _isEnabledDelete = value;
                RaisePropertyChanged("IsEnabledDelete");
            }
        }
        /// <summary>
        /// Computed once by ShowHideControls during construction.
        /// </summary>
        public bool IsMedicationCodeVisible
        {
            get { return _isMedicationCodeVisible; }
            set
            {
                _isMedicationCodeVisible = value;
                RaisePropertyChanged("IsMedicationCodeVisible");
            }
        }
        #endregion

        #region Functions
        /// <summary>
        /// First commits whatever is in the form into the list, then writes each entry by copying
        /// it into the one shared procedure row and calling the service according to its state.
        /// Entries left Unchanged match no case and are skipped. If any entry has CrewId 0, nothing
        /// in the list is written. With an empty list, the form itself is saved as one new record.
        /// </summary>
        public override void SaveProcedure(object vitalsTable)
        {
            // An empty complication column falls back to the configured default, which may itself
            // be empty.
            if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString()))
            {
                TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = GetComplicationDefaultValue();
            }

            // The vitals row supplies the event id and time shared by every record written in this
            // call.
            TablesRequired[TableStringDeclarations.PR_VITALS] = vitalsTable as TableRow;
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.EVENTID] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.EVENTID];
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.DT];
            // A provisional label. FillMedicationRowDetails overwrites it for each entry with
            // "Wasted Medication" or "Medication".
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PROCEDURE] = StringDeclarations.Medication;
            if (Medications != null && Medications.Count > 0)
            {
                // With an entry selected, crew and authorization changes are also checked, because
                // OnMedicationChanged does not compare those two fields.
                if (SelectedMedication != null)
                {
                    OnMedicationChanged(SelectedMedication);
                    if (_dirtyRow || IsCrewIdAuthCommentsChanged(SelectedMedication))
                    {
                        SaveMedicationCommand();
                    }
                }
                else
                {
                    // With nothing selected, the form is compared against the last loaded entry.
                    // If that is null too, any filled field counts as a new entry, and
                    // SaveMedicationCommand then appends it because SelectedMedication is null.
                    OnMedicationChanged(_lastSelectedMedication);
                    if (_dirtyRow)
                    {
                        SaveMedicationCommand();
                    }
                }


                // One entry without a crew id (CrewId 0) blocks the whole list. No message is
                // shown at this point.
                if (ValidateCrewId())
                {
                    // The same two rows are overwritten for each entry, so the order of the list
                    // is the order of the writes.
                    foreach (var medication in Medications)
                    {
                        FillMedicationRowDetails(medication);
                        switch (medication.Record)
                        {
                            case DataRowState.Added:
                                // Clearing the id before SaveVitals makes the row go out without
                                // an existing key. This call passes the id column twice, as the
                                // empty-list branch does.
                                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.SQL_PR_PROCEDURES_ID] = null;
                                // COMMENTS is rebuilt as user comments, a space, then generated
                                // text. FillMedicationRowDetails has just blanked it. With
                                // USER_COMMENTS empty, the result starts with the space.
                                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.COMMENTS] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.USER_COMMENTS].ToSafeString() + " " + CommentGenerator.GetMedicationComment(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS]);
                                // For added entries the complications are written before the
                                // procedure row. The Modified case writes the procedure row first.
                                SaveMedicationComplicationDetails(this, medication);
                                _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TableStringDeclarations.PR_PROCEDURES, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID);
                                break;
                            case DataRowState.Modified:
                                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.COMMENTS] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.USER_COMMENTS].ToSafeString() + " " + CommentGenerator.GetMedicationComment(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS]);
                                _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TableStringDeclarations.PR_PROCEDURES, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID);
                                SaveMedicationComplicationDetails(this, medication);
                                break;
                            case DataRowState.Deleted:
                                // The delete uses the Id that FillMedicationRowDetails copied into
                                // SQL_PR_PROCEDURES_ID.
                                _vitalService.DeleteMedications(TablesRequired[TableStringDeclarations.PR_PROCEDURES]);
                                SaveMedicationComplicationDetails(this, medication);
                                break;
                        }
                    }
                }
            }
            else
            {
                // Null tells FillMedicationRowDetails to normalize the form's own column values
                // and assign a new MedField and sequence instead of copying an entry.
                FillMedicationRowDetails(null);

                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.COMMENTS] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.USER_COMMENTS].ToSafeString() + " " + CommentGenerator.GetMedicationComment(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS]);
                _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TableStringDeclarations.PR_PROCEDURES, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID);
                SaveMedicationComplicationDetails(this);
            }
        }

        /// <summary>
        /// All returns true for an empty list. SaveProcedure calls this only when the list has
        /// entries.
        /// </summary>
        private bool ValidateCrewId()
        {
            return Medications.All(medication => medication.CrewId != 0);
        }

        /// <summary>
        /// Discards row edits made since the AcceptChanges calls in RegisterTables. The Medications
        /// list and its Record states are not touched, and the method always reports success.
        /// </summary>
        public override bool RemoveProcedure()
        {
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].RejectChanges();
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS].RejectChanges();
            return true;
        }

        /// <summary>
        /// Loads the services, procedure and complication rows for the selected event, then marks
        /// the seeded values as accepted so later edits are measured from them.
        /// </summary>
        protected override void RegisterTables()
        {
            decimal prid = _chartDetails.PRID;
            decimal selectedEventId = _chartDetails.SelectedEventId;
            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.GetTableRow(TableStringDeclarations.SERVICES, new Dictionary<string, object>());

            TablesRequired[TableStringDeclarations.PR_PROCEDURES] = _vitalService.GetEditableProcedures(selectedEventId, _chartDetails.SelectedProcedure.ToSafeString());
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID] = prid;

            // An event id of 0 means a new event, which is stamped with the current time.
            if (selectedEventId == 0)
            {
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = DateTime.Now;
            }
            // Accepting here makes PRID and the stamped time part of the baseline that
            // RemoveProcedure rolls back to.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].AcceptChanges();

            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.Services;
            TablesRequired[TableStringDeclarations.SERVICES].AcceptChanges();

            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS] = _vitalService.GetEditableComplications(selectedEventId, prid);
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.PRID] = prid;
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS].AcceptChanges();
            // This full table, not the single editable row, is the source of each entry's stored
            // complications and their row ids.
            _allComplicationsTable = _vitalService.GetComplications(_chartDetails.SelectedEventId,_chartDetails.PRID);
            // The editable row's COMPLICATION becomes every stored complication joined into one
            // string. It is set after AcceptChanges, so it counts as an edit of that row.
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = ProcedureHelpers.GetTableColumnConcatenatedString(_allComplicationsTable, ColumnStringDeclarations.COMPLICATION);

            
            // Publishes every row under its table name, so the form bindings and Tables.GetValue
            // calls can reach them.
            TablesRequired.ForEach(t => Tables.AddTableProperty(t.Key, t.Value));
        }

        protected override void RegisterLookups()
        {
            // Both the key and the lookup name are upper-cased, so later lookups by the
            // LookupStringDeclarations constants must match that case.
            _lookupsRequired.ForEach(l => LookupsRequired.Add(l.Key.ToUpper(), new ObservableCollection<object>(_lookupService.GetLookupFor(l.Value.ToUpper()))));

            // Crew and authorization lists depend on the procedure row's PRID. Publishing to
            // Lookups happens only inside this block.
            if (TablesRequired[TableStringDeclarations.PR_PROCEDURES] != null)
            {
                LookupsRequired.Add(LookupStringDeclarations.CREWID, new ObservableCollection<object>(_vitalService.GetProcedureCrewId(_chartDetails.PRID)));
                // The blank first item, with a null Value, lets the user leave authorization
                // unset. Two more lists are appended after it: one filtered by PRID, and every row
                // from the authorization table ordered by name.
                LookupsRequired.Add(LookupStringDeclarations.AUTHORIZATION, new ObservableCollection<object> { new LookupValue { Display = "", Value = null }});
                LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(_lookupService.GetFilteredLookupFor(LookupStringDeclarations.AUTHORIZATION, TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID])));
                LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(_lookupService.GetLookupFromQuery("select NAME as Display, ID as value from TB_PRPROCEDURE_AUTH order by NAME")));
                LookupsRequired.ForEach(l => Lookups.AddLookupsProperty(l.Key, l.Value));
            }
        }

        protected override void RegisterCommands()
        {
            // Each command is exposed under the name shown, which the view binds to. Every handler
            // ignores its parameter.
            CommandsRequired = new Dictionary<string, ICommand>
            {
                { "MedicationNewCommand", new RelayCommand<object>(o =>
                    {
                        NewMedicationCommand();
                    })
                },
                { "MedicationDeleteCommand", new RelayCommand<object>(o =>
                    {
                        DeleteMedicationCommand();
                    })
                },
                { "MedicationSaveCommand", new RelayCommand<object>(o =>
                    {
                        SaveMedicationCommand();
                    })
                },
                { "MedicationUndoCommand", new RelayCommand<object>(o =>
                    {
                        UndoMedicationCommand();
                    })
                },
                { "MedicationClearCommand", new RelayCommand<object>(o =>
                    {
                        ClearMedicationCommand();
                    })
                },
                { "MedicalInfusionCommand", new RelayCommand<object>(o =>
                    {
                        MedicalInfusionCommand();
                    })
                }
            };
            // Registers a getter and setter on Commands for each key, both reading and writing
            // through the CommandsRequired dictionary.
            CommandsRequired?.Keys.ForEach(k => Commands.Property(k, () => CommandsRequired[k], c => CommandsRequired[k] = c));
        }

        protected override void RegisterProperties()
        {
        }

        /// <summary>
        /// Pairs each form property with a lookup and a column. The columns are: FIELD1 dose,
        /// FIELD2 route, FIELD3 medication, FIELD4 MedField, FIELD5 lot, FIELD6 unit, FIELD7 and
        /// FIELD8 witnesses, FIELD9 concentration, S wasted, ID crew, CONSULT_EVENTID
        /// authorization. This follows how SetMedicationForSave reads them back.
        /// </summary>
        protected override void RegisterAttachedLookup()
        {
            // ID and CONSULT_EVENTID are nulled before binding, so the crew and authorization
            // combos start empty.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.ID] = null;
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.CONSULT_EVENTID] = null;
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "CREWIDVALUE", LookupStringDeclarations.CREWID, ColumnStringDeclarations.ID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "SUCCESSFULVALUE", LookupStringDeclarations.SUCCESSFUL, ColumnStringDeclarations.S);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "RESPONSEVALUE", LookupStringDeclarations.RESPONSE, ColumnStringDeclarations.RESPONSE);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "AUTHORIZATIONVALUE", LookupStringDeclarations.AUTHORIZATION, ColumnStringDeclarations.CONSULT_EVENTID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "MEDICATIONVALUE", LookupStringDeclarations.MEDICATION, ColumnStringDeclarations.FIELD3);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "MEDICATIONUNITVALUE", LookupStringDeclarations.MEDICATIONUNIT, ColumnStringDeclarations.FIELD6);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "MEDICATIONROUTEVALUE", LookupStringDeclarations.MEDICATIONROUTE, ColumnStringDeclarations.FIELD2);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "MEDICATIONPROCODEVALUE", LookupStringDeclarations.MEDICATIONPROCODE, ColumnStringDeclarations.NEMSIS3);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "ROLEPERFORMEDVALUE", LookupStringDeclarations.ROLEPERFORMED, ColumnStringDeclarations.ROLE_PERFORMED);
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROC_COMPLICATIONS, "MEDICATIONCOMPLICATIONSVALUE", LookupStringDeclarations.MEDICATIONCOMPLICATION, ColumnStringDeclarations.COMPLICATION);
            // Selection and wasted-flag changes are handled through weak listeners on this view
            // model's own property-change notifications.
            AddWeakEventListener(this, OnMedicationSelected, "SelectedMedication");
            AddWeakEventListener(this, OnMedicationWastedChanged, "IsEnabledWastedYes");
        }

        /// <summary>
        /// The code field is shown only when the services flag reads "1" and the code lookup,
        /// fetched again here, has more than one item.
        /// </summary>
        private void ShowHideControls()
        {
            if (TablesRequired[TableStringDeclarations.SERVICES][ColumnStringDeclarations.SHOW_PG8_V3_PROCEDURES].ToSafeString() == "1" && _lookupService.GetLookupFor(LookupStringDeclarations.MEDICATIONPROCODE).Count() > 1)
            {
                IsMedicationCodeVisible = true;
            }
            else
            {
                IsMedicationCodeVisible = false;
            }
        }

        #endregion
        #region Command

        /// <summary>
        /// command to create new medication
        /// </summary>
        private void NewMedicationCommand()
        {
            // The pending form is checked for changes, however many entries the chart has, and
            // the user is asked to save them before it is cleared.
            OnMedicationChanged(SelectedMedication);
            // With nothing selected, the prompt's save path appends the form as a new entry. With
            // an entry selected, it overwrites that entry.
            if (_dirtyRow)
            {
                PromptAndSaveMedication(SelectedMedication);
            }

            _dirtyRow = false;
            // Resetting both selection fields after clearing leaves the form detached from any
            // entry, so the next save appends a new entry.
            ClearMedicationDetails();
            SelectedMedication = null;
            _lastSelectedMedication = null;
            IsEnabledDelete = false;
        }

        /// <summary>
        /// command to delete a medication entry 
        /// </summary>
        private void DeleteMedicationCommand()
        {
            if (SelectedMedication != null)
            {
                // The entry is only marked, not removed, so SaveProcedure can still send its
                // delete. Refresh reapplies the filter to hide it.
                SelectedMedication.Record = DataRowState.Deleted;
                _filteredMedications.Refresh();
                IsEnabledDelete = false;
            }
            // Runs whether or not an entry was selected, so Delete with no selection just empties
            // the form.
            ClearMedicationDetails();
        }

        /// <summary>
        /// command to undo any changes done
        /// </summary>
        private void UndoMedicationCommand()
        {
            // The form is cleared first, so the dirty check at the top of OnMedicationSelected
            // sees empty fields and does not prompt, unless _cleared is still set. The entry's
            // stored values are then reloaded.
            ClearMedicationDetails();
            if (SelectedMedication != null)
            {
                OnMedicationSelected(this, null);
            }
        }

        /// <summary>
        /// open iv medical infusion toolbox and fill details based on the tool box details
        /// </summary>
        private void MedicalInfusionCommand()
        {
            // A handler that fills _chartDetails.Dose before returning has that dose copied into
            // FIELD1. The dose is then set to null so it is not applied twice.
            ToolboxOpen?.Invoke("Medication");

            if (_chartDetails.Dose != null)
            {
                var tableRow = Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PROCEDURES);
                if (tableRow != null)
                {
                    tableRow.SetValue("FIELD1", _chartDetails.Dose);
                    _chartDetails.Dose = null;
                }
            }
        }

        private void ClearMedicationCommand()
        {
            // The flag makes the next dirty check compare an all-empty form against the entry, so
            // clearing an existing entry counts as a change.
            _cleared = true;
            ClearMedicationDetails();

            // The entry is marked Modified at once, before any save. An Added entry keeps Added so
            // it is still inserted.
            if (SelectedMedication != null && SelectedMedication.Record != DataRowState.Added)
            {
                SelectedMedication.Record = DataRowState.Modified;
            }
        }

        private void SaveMedicationCommand()
        {
            // When the crew id is missing, SetMedicationForSave shows a message and returns false,
            // and the form keeps its values.
            if (SetMedicationForSave(SelectedMedication))
            {
                ClearMedicationDetails();
                // Setting null raises the selection handler. Because the form was just cleared,
                // its dirty check against the last entry normally finds nothing.
                SelectedMedication = null;
            }
        }

        #endregion

        #region Helper

        private void GetMedicationDetails()
        {
            // Convert.ToDecimal turns a null EVENTID or PRID into 0 before the query.
            Medications = _vitalService.GetMedications(Convert.ToDecimal(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.EVENTID]), Convert.ToDecimal(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID]));
            Medications.ForEach(m =>
            {
                // Each entry's complications are the stored codes with the same MedField, joined
                // into one string.
                m.SelectedComplications = ProcedureHelpers.GetTableColumnConcatenatedStringByMedField(_allComplicationsTable, ColumnStringDeclarations.COMPLICATION, m.MedField);
            });
            _filteredMedications = CollectionViewSource.GetDefaultView(Medications);
            // Hides entries marked Deleted while keeping them in the list for SaveProcedure.
            _filteredMedications.Filter = o => ((Medications)o).Record != DataRowState.Deleted;
            ClearMedicationDetails();

            if (TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.S].ToSafeString() == "1")
            {
                IsEnabledWastedYes = true;
            }
            else
            {
                IsEnabledWastedNo = true;
            }

            if (Medications != null && Medications.Count > 0)
            {
                // With no entries, _maxSequence stays 0 and _maxMedfield stays 96, so the first
                // new entry gets sequence 1 and MedField 'a'.
                GetMedicationSequence(Medications);
            }
        }

        /// <summary>
        /// Empties the form properties. MedField (FIELD4), the wasted flag (S) and authorization
        /// are left as they were.
        /// </summary>
        private void ClearMedicationDetails()
        {
            var tableRowProcedures = Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PROCEDURES);
            var tableRowProcComplications = Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PROC_COMPLICATIONS);

            if (tableRowProcedures != null && tableRowProcComplications != null)
            {
                tableRowProcedures.SetValue("FIELD1", string.Empty);
                tableRowProcedures.SetValue<LookupValue>("MEDICATIONROUTEVALUE", null);
                tableRowProcedures.SetValue<LookupValue>("MEDICATIONVALUE", null);
                tableRowProcedures.SetValue("FIELD5", string.Empty);
                tableRowProcedures.SetValue("FIELD9", string.Empty);
                tableRowProcedures.SetValue<LookupValue>("MEDICATIONUNITVALUE", null);
                tableRowProcedures.SetValue("FIELD7", string.Empty);
                tableRowProcedures.SetValue("FIELD8", string.Empty);
                tableRowProcedures.SetValue("COMMENTS", string.Empty);
                tableRowProcedures.SetValue<LookupValue>("RESPONSEVALUE", null);
                tableRowProcedures.SetValue<LookupValue>("ROLEPERFORMEDVALUE", null);
                tableRowProcedures.SetValue<LookupValue>("CREWIDVALUE", null);
                // The complication selection resets to one item holding the default code. When no
                // default is configured, that item's Value is an empty string.
                var lv = new LookupValue { Value = GetComplicationDefaultValue() };
                tableRowProcComplications.SetValue<IEnumerable>("MEDICATIONCOMPLICATIONSVALUE", new object[] { lv });
            }
        }

        /// <summary>
        /// Scans the list for the largest Sequence and MedField code. For example, sequences 1, 3,
        /// 2 give _maxSequence 3, and MedFields "a", "c" give _maxMedfield 99.
        /// </summary>
        private void GetMedicationSequence(ObservableCollection<Medications> medications)
        {
            foreach (var medication in medications)
            {
                if (medication.Sequence != null)
                {
                    // Entries with a null Sequence are skipped, so they never raise the maximum.
                    if (medication.Sequence >= _maxSequence)
                    {
                        _maxSequence = medication.Sequence;
                    }
                }

                // Convert.ToChar on a string accepts exactly one character, so MedField values are
                // read as single letters.
                if (medication.MedField != null && !string.IsNullOrEmpty(medication.MedField) && Convert.ToChar(medication.MedField) >= _maxMedfield)
                {
                    _maxMedfield = Convert.ToChar(medication.MedField);
                }
            }
        }

        /// <summary>
        /// Returns _compValue as a string when the services column PR_COMPLICATION_DEFAULT is 1,
        /// otherwise an empty string. A non-empty column value must be something Convert.ToInt32
        /// accepts.
        /// </summary>
        private string GetComplicationDefaultValue()
        {
            var complications = string.Empty;
            var showComplications = TablesRequired[TableStringDeclarations.SERVICES]["PR_COMPLICATION_DEFAULT"];
            if (!string.IsNullOrEmpty(showComplications.ToSafeString()) && Convert.ToInt32(showComplications) == 1)
            {
                complications = Convert.ToString(_compValue);
            }
            return complications;
        }

        /// <summary>
        /// Runs on each SelectedMedication change. It first checks the previously loaded entry for
        /// unsaved edits and offers to save them, then copies the newly selected entry into the
        /// form. Route, medication and unit are matched to lookup items by display text; response,
        /// crew, authorization and role by value text. An unmatched item leaves that combo empty.
        /// </summary>
        private void OnMedicationSelected(object source, PropertyChangedEventArgs e)
        {
            var procedureMedication = source as ProcedureMedicationViewModel;
            if (_lastSelectedMedication != null)
            {
                OnMedicationChanged(_lastSelectedMedication);
                if (_dirtyRow)
                {
                    PromptAndSaveMedication(_lastSelectedMedication);
                }
            }
            else
            {
                //workaround for medications when no saved records available and one record changed on a save
                OnMedicationChanged(_lastSelectedMedication);
                // The flag stops a nested selection change, raised while the prompt's save appends
                // an entry, from prompting a second time.
                if (_dirtyRow && !_isRecordSaved)
                {
                    _isRecordSaved = true;
                    PromptAndSaveMedication(null);
                    _isRecordSaved = false;
                }
            }

            var tableRowProcedures = Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PROCEDURES);
            var tableRowProcComplications = Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PROC_COMPLICATIONS);
            if (tableRowProcedures != null && tableRowProcComplications != null)
            {
                // When the new selection is null, the form keeps whatever the earlier steps left,
                // and _lastSelectedMedication is not reset.
                if (procedureMedication?.SelectedMedication != null)
                {
                    // Clearing first stops fields the entry lacks from keeping values from the
                    // previous entry.
                    ClearMedicationDetails();
                    _lastSelectedMedication = procedureMedication.SelectedMedication;
                    tableRowProcedures.SetValue("FIELD1", procedureMedication.SelectedMedication.Dose);
                    tableRowProcedures.SetValue("MEDICATIONROUTEVALUE", LookupsRequired[LookupStringDeclarations.MEDICATIONROUTE].Cast<LookupValue>().FirstOrDefault(l => l.Display == procedureMedication.SelectedMedication.Route));
                    tableRowProcedures.SetValue("MEDICATIONVALUE", LookupsRequired[LookupStringDeclarations.MEDICATION].Cast<LookupValue>().FirstOrDefault(l => l.Display == procedureMedication.SelectedMedication.Medication));
                    // FIELD4 carries the entry's MedField. SaveMedicationComplicationDetails uses
                    // it to find the entry's stored complications.
                    tableRowProcedures.SetValue("FIELD4", procedureMedication.SelectedMedication.MedField);
                    tableRowProcedures.SetValue("FIELD5", procedureMedication.SelectedMedication.Lot);
                    tableRowProcedures.SetValue("FIELD9", procedureMedication.SelectedMedication.Concentration);
                    tableRowProcedures.SetValue("MEDICATIONUNITVALUE", LookupsRequired[LookupStringDeclarations.MEDICATIONUNIT].Cast<LookupValue>().FirstOrDefault(l => l.Display == procedureMedication.SelectedMedication.Unit));
                    tableRowProcedures.SetValue("FIELD7", procedureMedication.SelectedMedication.Witness1);
                    tableRowProcedures.SetValue("FIELD8", procedureMedication.SelectedMedication.Witness2);
                    tableRowProcedures.SetValue(ColumnStringDeclarations.COMMENTS, procedureMedication.SelectedMedication.Comments);
                    tableRowProcedures.SetValue("RESPONSEVALUE", LookupsRequired[LookupStringDeclarations.RESPONSE].Cast<LookupValue>().FirstOrDefault(l => l.Value.ToSafeString() == procedureMedication.SelectedMedication.Response.ToSafeString()));
                    // S is set directly from the entry. The matching yes/no flag is then raised
                    // below, which runs OnMedicationWastedChanged.
                    tableRowProcedures.SetValue(ColumnStringDeclarations.S, procedureMedication.SelectedMedication.Wasted);
                    tableRowProcedures.SetValue("CREWIDVALUE", LookupsRequired[LookupStringDeclarations.CREWID].Cast<LookupValue>().FirstOrDefault(l => l.Value.ToSafeString().Equals(procedureMedication.SelectedMedication.CrewId.ToSafeString())));
                    tableRowProcedures.SetValue("AUTHORIZATIONVALUE", LookupsRequired[LookupStringDeclarations.AUTHORIZATION].Cast<LookupValue>().FirstOrDefault(l => l.Value.ToSafeString() == procedureMedication.SelectedMedication.Authorization.ToSafeString()));
                    tableRowProcedures.SetValue("ROLEPERFORMEDVALUE", LookupsRequired[LookupStringDeclarations.ROLEPERFORMED].Cast<LookupValue>().FirstOrDefault(l => l.Value.ToSafeString() == procedureMedication.SelectedMedication.RolePerformed.ToSafeString()));
                    tableRowProcComplications.SetValue("MEDICATIONCOMPLICATIONSVALUE", SetMedicationComplication(procedureMedication));

                    if (procedureMedication.SelectedMedication.Wasted == "1")
                    {
                        procedureMedication.IsEnabledWastedYes = true;
                    }
                    else
                    {
                        procedureMedication.IsEnabledWastedNo = true;
                    }

                    procedureMedication.IsEnabledDelete = true;
                }
            }
        }

        /// <summary>
        /// Turns the entry's joined complication string into the matching lookup items for the
        /// multi-select. Empty pieces are dropped by the split and pieces are trimmed, so "A;B;"
        /// with a ';' delimiter yields two codes. Codes with no lookup item are dropped, and the
        /// result is null when nothing remains.
        /// </summary>
        private IEnumerable SetMedicationComplication(ProcedureMedicationViewModel procedureMedication)
        {
            if (string.IsNullOrEmpty(procedureMedication.SelectedMedication.SelectedComplications.ToSafeString()))
            {
                return null;
            }

            var splitComplications = procedureMedication.SelectedMedication.SelectedComplications.Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            return splitComplications.Length == 0 ? null : splitComplications
                .Select(v => v.Trim())
                .Select(v => LookupsRequired[LookupStringDeclarations.MEDICATIONCOMPLICATION].FirstOrDefault(l => ((LookupValue)l).Value.Compare(v)))
                .Where(l => l != null)
                .ToArray();
        }

        /// <summary>
        /// Sets _dirtyRow by comparing the form with the given entry, stopping at the first
        /// differing group. For example, entry Dose "5" against FIELD1 "10" fails IsDataChanged and
        /// marks the row dirty. With an entry, the checks run only when some field is filled or
        /// Clear was pressed. With null, any filled field counts as dirty.
        /// </summary>
        private void OnMedicationChanged(Medications selectedMedication)
        {
            if (selectedMedication != null)
            {
                if (_cleared || IsNotEmptyMedicationField())
                {
                    // The Clear flag is consumed by this one comparison.
                    _cleared = false;
                    if (IsDataChanged(selectedMedication))
                    {
                        _dirtyRow = true;
                        return;
                    }
                    else if (IsComplicationDirtyRow(selectedMedication))
                    {
                        _dirtyRow = true;
                        return;
                    }
                    else if (IsField2DirtyRow(selectedMedication))
                    {
                        _dirtyRow = true;
                        return;
                    }
                    else if (IsField3DirtyRow(selectedMedication))
                    {
                        _dirtyRow = true;
                        return;
                    }
                    else if (IsField6DirtyRow(selectedMedication))
                    {
                        _dirtyRow = true;
                        return;
                    }
                    else if (IsResponseDirtyRow(selectedMedication))
                    {
                        _dirtyRow = true;
                        return;
                    }
                }
            }
            else
            {
                if (IsNotEmptyMedicationField())
                {
                    _dirtyRow = true;
                    return;
                }
            }

            _dirtyRow = false;
        }

        /// <summary>
        /// Compares the entry's response with the lookup item chosen for the RESPONSE column. When
        /// FirstOrDefault finds no item, Convert.ToDecimal(null) gives 0. With the column empty, an
        /// entry response of null or 0 both count as unchanged.
        /// </summary>
        private bool IsResponseDirtyRow(Medications selectedMedication)
        {
            var status = false;
            if (!string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.RESPONSE].ToSafeString()))
            {
                if (selectedMedication.Response != Convert.ToDecimal(LookupsRequired[ColumnStringDeclarations.RESPONSE].Cast<LookupValue>().FirstOrDefault(l => l.Value == TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.RESPONSE])?.Value))
                {
                    status = true;
                }
            }
            else if (selectedMedication.Response != null && selectedMedication.Response != 0)
            {
                status = true;
            }

            return status;
        }

        /// <summary>
        /// Compares the entry's unit text with the display text of the lookup item for FIELD6. With
        /// the column empty, any non-empty entry unit counts as a change.
        /// </summary>
        private bool IsField6DirtyRow(Medications selectedMedication)
        {
            var status = false;
            if (!string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD6].ToSafeString()))
            {
                if (selectedMedication.Unit != LookupsRequired[LookupStringDeclarations.MEDICATIONUNIT].Cast<LookupValue>().FirstOrDefault(l => l.Value == TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD6])?.Display)
                {
                    status = true;
                }
            }
            else if (!string.IsNullOrEmpty(selectedMedication.Unit))
            {
                status = true;
            }

            return status;
        }

        /// <summary>
        /// Same rule as the unit check, applied to the medication name and the FIELD3 lookup item.
        /// </summary>
        private bool IsField3DirtyRow(Medications selectedMedication)
        {
            var status = false;
            if (!string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString()))
            {
                if (selectedMedication.Medication != LookupsRequired[LookupStringDeclarations.MEDICATION].Cast<LookupValue>().FirstOrDefault(l => l.Value == TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3])?.Display)
                {
                    status = true;
                }
            }
            else if (!string.IsNullOrEmpty(selectedMedication.Medication))
            {
                status = true;
            }

            return status;
        }

        /// <summary>
        /// Same rule as the unit check, applied to the route and the FIELD2 lookup item.
        /// </summary>
        private bool IsField2DirtyRow(Medications selectedMedication)
        {
            var status = false;
            if (!string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD2].ToSafeString()))
            {
                if (selectedMedication.Route != LookupsRequired[LookupStringDeclarations.MEDICATIONROUTE].Cast<LookupValue>().FirstOrDefault(l => l.Value == TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD2])?.Display)
                {
                    status = true;
                }
            }
            else if (!string.IsNullOrEmpty(selectedMedication.Route))
            {
                status = true;
            }

            return status;
        }

        /// <summary>
        /// Compares the joined complication strings. A trailing delimiter on the entry's string is
        /// dropped first, so "X;" and "X" match when ';' is the delimiter. With the column empty,
        /// any non-empty entry string counts as a change.
        /// </summary>
        private bool IsComplicationDirtyRow(Medications selectedMedication)
        {
            var status = false;
            if (!string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString()))
            {
                if (selectedMedication.SelectedComplications.ToSafeString().EndsWith(StringDeclarations.StringDelimiter))
                {
                    if (selectedMedication.SelectedComplications.ToSafeString().Substring(0, selectedMedication.SelectedComplications.Length - 1) != TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString())
                    {
                        status = true;
                    }
                }
                else if (selectedMedication.SelectedComplications.ToSafeString() != TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString())
                {
                    status = true;
                }
            }
            else if (!string.IsNullOrEmpty(selectedMedication.SelectedComplications.ToSafeString()))
            {
                status = true;
            }

            return status;
        }

        /// <summary>
        /// Compares the free-text fields and the wasted flag as strings. Any one difference makes
        /// the form count as changed.
        /// </summary>
        private bool IsDataChanged(Medications selectedMedication)
        {
            return (selectedMedication.Dose.ToSafeString() != TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD1].ToSafeString())
                || (selectedMedication.Concentration.ToSafeString() != TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD9].ToSafeString())
                || (selectedMedication.Lot.ToSafeString() != TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5].ToSafeString())
                || (selectedMedication.Witness1.ToSafeString() != TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD7].ToSafeString())
                || (selectedMedication.Witness2.ToSafeString() != TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD8].ToSafeString())
                || (selectedMedication.Comments.ToSafeString() != TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.COMMENTS].ToSafeString())
                || (selectedMedication.Wasted.ToSafeString() != TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.S].ToSafeString());
        }

        /// <summary>
        /// Checks the ten columns that count as content. Crew, authorization, role, the wasted flag
        /// and complications are not among them, so a form with only those set counts as empty.
        /// </summary>
        private bool IsNotEmptyMedicationField()
        {
            return !string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD1].ToSafeString())
                || !string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD2].ToSafeString())
                || !string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString())
                || !string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD9].ToSafeString())
                || !string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5].ToSafeString())
                || !string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD6].ToSafeString())
                || !string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD7].ToSafeString())
                || !string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD8].ToSafeString())
                || !string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.COMMENTS].ToSafeString())
                || !string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.RESPONSE].ToSafeString());
        }

        /// <summary>
        /// On Yes, the form is written into the given entry, or appended when it is null. On No,
        /// nothing is stored and the caller then reloads or clears the form. The success result of
        /// SetMedicationForSave is not passed back.
        /// </summary>
        private void PromptAndSaveMedication(Medications selectedMedication)
        {
            var result = _messageBoxService.ShowYesNo(StringDeclarations.SaveMedicationConfirmation, MessageDeclarations.SaveMedication, CustomDialogIcon.Question);
            if (result == CustomDialogResult.Yes)
            {
                SetMedicationForSave(selectedMedication);
            }
        }

        /// <summary>
        /// Syncs stored complication rows for one entry, or for the form when no entry is given.
        /// New codes come from the entry's string or the row's column; old codes come from the
        /// start-up table filtered by FIELD4. Added entries insert each new code, Modified entries
        /// and the no-entry case run the diff, Deleted entries remove every stored row with that
        /// MedField, and Unchanged entries do nothing.
        /// </summary>
        private void SaveMedicationComplicationDetails(object model, Medications medication = null)
        {
            string[] oldComplicationSplit = null;
            string[] complicationSplit = null;

            if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString()))
            {
                TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = GetComplicationDefaultValue();
            }

            // Each inserted or deleted complication row takes PRID and EVENTID from the procedure
            // row filled just before.
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.PRID] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID];
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.EVENTID] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.EVENTID];
            if (medication != null && medication.SelectedComplications != null && !string.IsNullOrEmpty(medication.SelectedComplications))
            {
                complicationSplit = medication.SelectedComplications.Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            }
            else
            {
                complicationSplit = TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString().Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            }
            // The old codes are the ones loaded at start for this MedField, not any written
            // earlier in this session.
            oldComplicationSplit = ProcedureHelpers.GetTableColumnConcatenatedStringByMedField(_allComplicationsTable, ColumnStringDeclarations.COMPLICATION, TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD4].ToSafeString()).Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            // MEDFIELD on the complication row ties each inserted row to its medication, and it is
            // the key matched when deleting.
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.MEDFIELD] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD4].ToSafeString();

            if (complicationSplit != null)
            {
                if (medication != null)
                {
                    switch (medication.Record)
                    {
                        case DataRowState.Added:
                            foreach (var complication in complicationSplit)
                            {
                                // Each code in turn is written into the one row and inserted, so
                                // the column ends up holding the last code.
                                TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = complication;
                                _vitalService.InsertComplications(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS]);
                            }
                            break;

                        case DataRowState.Modified:
                            UpdateComplication(oldComplicationSplit, complicationSplit);
                            break;

                        case DataRowState.Deleted:

                            // Deletes every start-up row with this MedField, one service call per
                            // row, by copying each row's id into the editable row.
                            foreach (DataRow row in _allComplicationsTable.Rows)
                            {
                                if (row[ColumnStringDeclarations.MEDFIELD].ToSafeString() == TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.MEDFIELD].ToSafeString())
                                {
                                    TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.SQL_PR_PROC_COMPLICATIONS_ID] = row[ColumnStringDeclarations.SQL_PR_PROC_COMPLICATIONS_ID];
                                    _vitalService.DeleteComplications(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS]);
                                }
                            }
                            break;
                    }
                }
                else
                {
                    UpdateComplication(oldComplicationSplit, complicationSplit);
                }
            }
        }

        /// <summary>
        /// Deletes stored rows whose code is no longer selected and inserts selected codes that
        /// were not stored. For example, old {A, B} and new {B, C} delete A's row and insert C.
        /// Only rows with the current MEDFIELD are considered.
        /// </summary>
        private void UpdateComplication(string[] oldComplications, string[] selectedComplications)
        {
            if (_allComplicationsTable != null && Tables[TableStringDeclarations.PR_PROC_COMPLICATIONS] != null)
            {
                if (oldComplications != null)
                {
                    foreach (DataRow row in _allComplicationsTable.Rows)
                    {
                        if (row[ColumnStringDeclarations.MEDFIELD].ToSafeString() == TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.MEDFIELD].ToSafeString())
                        {
                            if (!selectedComplications.Contains(row[ColumnStringDeclarations.COMPLICATION].ToSafeString()))
                            {
                                TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.SQL_PR_PROC_COMPLICATIONS_ID] = row[ColumnStringDeclarations.SQL_PR_PROC_COMPLICATIONS_ID];
                                _vitalService.DeleteComplications(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS]);
                            }
                        }
                    }

                    foreach (var newComplication in selectedComplications)
                    {
                        if (!oldComplications.Contains(newComplication))
                        {
                            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = newComplication;
                            _vitalService.InsertComplications(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the form into an entry. With null it appends a new Added entry with the next
        /// sequence and MedField; otherwise it overwrites the given entry and marks it Modified
        /// unless it is Added. The crew id must match an item in the CREWID lookup, or a message is
        /// shown and false is returned. For example, _maxSequence 3 and _maxMedfield 99 give
        /// Sequence 4 and MedField "d".
        /// </summary>
        private bool SetMedicationForSave(Medications selectedMedication)
        {
            var newSequence = 1;
            _dirtyRow = false;
            var medicationResponse = GetMedicationResponse();
            var medicationAuthorization = GetMedicationAuthorization();
            // Resolves the crew column to its lookup display text. Null means the crew is empty or
            // not in the lookup, and that is what fails the check below.
            var crewId = GetNullOrDisplayUsingLookup(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.ID], LookupStringDeclarations.CREWID);

            if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString()))
            {
                TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = GetComplicationDefaultValue();
            }

            if (!string.IsNullOrEmpty(crewId.ToSafeString()))
            {
                if (selectedMedication == null)
                {
                    // The wasted state is applied to the row first. For wasted entries this nulls
                    // route, response and complications and sets S to 1 before those values are
                    // read into the new entry.
                    OnMedicationWastedChanged(this, null);
                    GetMedicationMedField();
                    // _maxSequence is advanced here, so later additions in the same session keep
                    // counting up.
                    _maxSequence = _maxSequence + newSequence;

                    Medications.Add(new Medications
                    {
                        Dose = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD1].ToSafeString(),
                        Route = GetNullOrDisplayUsingLookup(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD2], LookupStringDeclarations.MEDICATIONROUTE),
                        Medication = GetNullOrDisplayUsingLookup(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3], LookupStringDeclarations.MEDICATION),
                        MedField = Convert.ToChar(_maxMedfield).ToSafeString(),
                        Concentration = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD9].ToSafeString(),
                        Lot = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5].ToSafeString(),
                        Unit = GetNullOrDisplayUsingLookup(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD6], LookupStringDeclarations.MEDICATIONUNIT),
                        Witness1 = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD7].ToSafeString(),
                        Witness2 = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD8].ToSafeString(),
                        Comments = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.COMMENTS].ToSafeString(),
                        Response = medicationResponse,
                        Wasted = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.S].ToSafeString(),
                        SelectedComplications = TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString(),
                        Sequence = _maxSequence,
                        Authorization = medicationAuthorization,
                        CrewId = Convert.ToDecimal(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.ID]),
                        RolePerformed = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.ROLE_PERFORMED] as decimal?,
                        Record = DataRowState.Added
                    });
                }
                else
                {
                    selectedMedication.Dose = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD1].ToSafeString();
                    selectedMedication.Route = GetNullOrDisplayUsingLookup(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD2], LookupStringDeclarations.MEDICATIONROUTE);
                    selectedMedication.Medication = GetNullOrDisplayUsingLookup(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3], LookupStringDeclarations.MEDICATION);
                    selectedMedication.Concentration = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD9].ToSafeString();
                    selectedMedication.Lot = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5].ToSafeString();
                    selectedMedication.Unit = GetNullOrDisplayUsingLookup(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD6], LookupStringDeclarations.MEDICATIONUNIT);
                    selectedMedication.Witness1 = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD7].ToSafeString();
                    selectedMedication.Witness2 = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD8].ToSafeString();
                    selectedMedication.Comments = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.COMMENTS].ToSafeString();
                    selectedMedication.Response = medicationResponse;
                    selectedMedication.Wasted = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.S].ToSafeString();
                    selectedMedication.SelectedComplications = TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString();
                    selectedMedication.Authorization = medicationAuthorization;
                    selectedMedication.CrewId = Convert.ToDecimal(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.ID]);
                    selectedMedication.RolePerformed = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.ROLE_PERFORMED] as decimal?;
                    if (selectedMedication.Record != DataRowState.Added)
                    {
                        selectedMedication.Record = DataRowState.Modified;
                    }
                }
            }
            else
            {
                _messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.CrewId, CustomDialogIcon.Information);
                return false;
            }

            _dirtyRow = false;
            return true;
        }

        /// <summary>
        /// Null when the authorization column is empty, otherwise its text parsed as a decimal.
        /// </summary>
        private decimal? GetMedicationAuthorization()
        {
            decimal? medicationAuthorization = null;
            if (!string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.CONSULT_EVENTID].ToSafeString()))
            {
                medicationAuthorization = Convert.ToDecimal(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.CONSULT_EVENTID].ToSafeString());
            }

            return medicationAuthorization;
        }

        /// <summary>
        /// Null when the response column is empty, otherwise its text parsed as a decimal.
        /// </summary>
        private decimal? GetMedicationResponse()
        {
            decimal? medicationResponse = null;
            if (!string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.RESPONSE].ToSafeString()))
            {
                medicationResponse = Convert.ToDecimal(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.RESPONSE].ToSafeString());
            }

            return medicationResponse;
        }

        /// <summary>
        /// Keeps the row consistent with the wasted choice. Wasted clears route, response and
        /// complications and writes S = 1; not wasted clears both witnesses and writes S = 0. It
        /// does nothing when the source is not this view model type.
        /// </summary>
        private void OnMedicationWastedChanged(object source, PropertyChangedEventArgs e)
        {
            var procedureMedication = source as ProcedureMedicationViewModel;
            if (procedureMedication != null)
            {
                var tableRowProcedures = Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PROCEDURES);
                var tableRowProcComplications = Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PROC_COMPLICATIONS);
                if (tableRowProcedures != null)
                {
                    if (procedureMedication.IsEnabledWastedYes)
                    {
                        tableRowProcedures.SetValue<LookupValue>("MEDICATIONROUTEVALUE", null);
                        tableRowProcedures.SetValue<LookupValue>("RESPONSEVALUE", null);
                        if (tableRowProcComplications != null)
                        {
                            tableRowProcComplications.SetValue<IEnumerable>("MEDICATIONCOMPLICATIONSVALUE", null);
                        }

                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.S] = 1;
                    }
                    else
                    {
                        tableRowProcedures.SetValue("FIELD7", string.Empty);
                        tableRowProcedures.SetValue("FIELD8", string.Empty);
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.S] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Advances _maxMedfield to the next code for a new entry. Traces: 96 to 97, 110 to 111,
        /// 111 to 113, 122 to 97. From 97 to 122 that is 25 codes before it wraps.
        /// </summary>
        private void GetMedicationMedField()
        {
            if (_maxMedfield == 111) //'o'
            {
                _maxMedfield = _maxMedfield + 2;
            }
            else if (_maxMedfield == 122) //'z'
            {
                _maxMedfield = 97; //'a'
            }
            else
            {
                _maxMedfield = _maxMedfield + 1;
            }
        }

        /// <summary>
        /// Copies one entry into the shared row for writing, turning display texts back into lookup
        /// values and blank texts into null. COMMENTS is blanked because SaveProcedure composes it
        /// afterwards. With null, the form's own column values are normalized the same way and
        /// given a fresh MedField and sequence.
        /// </summary>
        private void FillMedicationRowDetails(Medications medication)
        {
            var newSequence = 1;
            if (medication != null)
            {
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.SQL_PR_PROCEDURES_ID] = medication.Id;
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD1] = GetNullOrValue(medication.Dose);
                // A string argument selects the overload that matches by display text. The null
                // branch passes column objects, which selects the overload that matches by value.
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3] = GetNullOrValueUsingLookup(medication.Medication, LookupStringDeclarations.MEDICATION);
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD4] = GetNullOrValue(medication.MedField);
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD9] = GetNullOrValue(medication.Concentration);
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5] = GetNullOrValue(medication.Lot);
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD6] = GetNullOrValueUsingLookup(medication.Unit, LookupStringDeclarations.MEDICATIONUNIT);
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD7] = GetNullOrValue(medication.Witness1);
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD8] = GetNullOrValue(medication.Witness2);
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.COMMENTS] = string.Empty;
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.RESPONSE] = medication.Response;
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.SEQ] = medication.Sequence;
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.ID] = medication.CrewId;
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.CONSULT_EVENTID] = medication.Authorization;
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.S] = GetNullOrValue(medication.Wasted);
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.ROLE_PERFORMED] = GetNullOrValue(medication.RolePerformed);
                // Wasted entries are labelled "Wasted Medication" and their route is forced to 0,
                // whatever route text the entry holds.
                if (GetNullOrValue(medication.Wasted).GetDecimal() == 1)
                {
                    TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PROCEDURE] = "Wasted Medication";
                    TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD2] = 0;
                }
                else
                {
                    TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PROCEDURE] = "Medication";
                    TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD2] = GetNullOrValueUsingLookup(medication.Route, LookupStringDeclarations.MEDICATIONROUTE);
                }
                // The entry's joined complication string goes into the column, where
                // SaveMedicationComplicationDetails splits it again.
                TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = GetNullOrValue(medication.SelectedComplications);
            }
            else
            {
                //workaround for medications when no saved records available and one record changed on a save
                OnMedicationWastedChanged(this, null);
                // The field, not the property, is read here. OnMedicationWastedChanged has just
                // written S from the same flag.
                if (_isEnabledWastedYes)
                {
                    TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PROCEDURE] = "Wasted Medication";
                    TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD2] = 0;
                }
                else
                {
                    TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PROCEDURE] = "Medication";
                    TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD2] = GetNullOrValueUsingLookup(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD2], LookupStringDeclarations.MEDICATIONROUTE);
                }
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.SQL_PR_PROCEDURES_ID] = null;
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD1] = GetNullOrValue(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD1]);
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3] = GetNullOrValueUsingLookup(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3], LookupStringDeclarations.MEDICATION);
                // Uses one past the current code without advancing _maxMedfield or applying the
                // skip and wrap in GetMedicationMedField. For example, 99 gives "d".
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD4] = Convert.ToChar(_maxMedfield + 1).ToSafeString();
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD9] = GetNullOrValue(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD9]);
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5] = GetNullOrValue(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5]);
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD6] = GetNullOrValueUsingLookup(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD6], LookupStringDeclarations.MEDICATIONUNIT);
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD7] = GetNullOrValue(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD7]);
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD8] = GetNullOrValue(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD8]);
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.COMMENTS] = string.Empty;
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.RESPONSE] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.RESPONSE].GetNullableDecimal();
                // With no entries, _maxSequence is 0, so the form is written with sequence 1.
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.SEQ] = _maxSequence + newSequence;
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.ID] = GetNullOrValue(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.ID]);
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.CONSULT_EVENTID] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.CONSULT_EVENTID].GetNullableDecimal();
                TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = GetNullOrValue(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION]);
            }
        }

        /// <summary>
        /// Despite the name, this compares only crew and authorization between the entry and the
        /// form. Comments are covered by IsDataChanged. When FirstOrDefault finds no item,
        /// Convert.ToDecimal(null) gives 0. An empty column with an entry value of 0 or null counts
        /// as unchanged.
        /// </summary>
        private bool IsCrewIdAuthCommentsChanged(Medications selectedMedication)
        {
            if (!string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.ID].ToSafeString()))
            {
                if (selectedMedication.CrewId != Convert.ToDecimal(LookupsRequired[LookupStringDeclarations.CREWID].Cast<LookupValue>().FirstOrDefault(l => l.Value == TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.ID])?.Value))
                {
                    return true;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(selectedMedication.CrewId.ToSafeString()) && selectedMedication.CrewId != 0)
                {
                    return true;
                }
            }

            if (!string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.CONSULT_EVENTID].ToSafeString()))
            {
                if (selectedMedication.Authorization != Convert.ToDecimal(LookupsRequired[LookupStringDeclarations.AUTHORIZATION].Cast<LookupValue>().FirstOrDefault(l => l.Value == TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.CONSULT_EVENTID])?.Value))
                {
                    return true;
                }
            }
            else
            {
                if (selectedMedication.Authorization != null && selectedMedication.Authorization != 0)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Any value whose text is empty becomes null, so blank form fields are written as null
        /// rather than as empty strings.
        /// </summary>
        private static object GetNullOrValue(object obj)
        {
            return string.IsNullOrEmpty(obj.ToSafeString()) ? null : obj;
        }

        /// <summary>
        /// Maps display text to the lookup item's Value. It returns null when the text is empty or
        /// no item has that display, for example a unit text missing from MEDICATIONUNIT.
        /// </summary>
        private object GetNullOrValueUsingLookup(string obj, string lookupName)
        {
            return string.IsNullOrEmpty(obj) ? null : (LookupsRequired[lookupName].Cast<LookupValue>().FirstOrDefault(l => l.Display == obj)) == null ? null : LookupsRequired[lookupName].Cast<LookupValue>().FirstOrDefault(l => l.Display == obj)?.Value;
        }

        /// <summary>
        /// Checks that a column value exists in the lookup by Compare and returns the lookup item's
        /// own Value object, or null when it is empty or unmatched.
        /// </summary>
        private object GetNullOrValueUsingLookup(object tableColumn, string lookupName)
        {
            return string.IsNullOrEmpty(tableColumn.ToSafeString()) ? null : LookupsRequired[lookupName].Cast<LookupValue>().FirstOrDefault(l => l.Value.Compare(tableColumn)) == null ? null : LookupsRequired[lookupName].Cast<LookupValue>().FirstOrDefault(l => l.Value.Compare(tableColumn))?.Value;
        }

        /// <summary>
        /// Maps a column value to the display text of its lookup item. SetMedicationForSave stores
        /// that text in entries and treats null as a missing crew.
        /// </summary>
        private string GetNullOrDisplayUsingLookup(object tableColumn, string lookupName)
        {
            return string.IsNullOrEmpty(tableColumn.ToSafeString()) ? null : LookupsRequired[lookupName].Cast<LookupValue>().FirstOrDefault(l => l.Value.Compare(tableColumn)) == null ? null : LookupsRequired[lookupName].Cast<LookupValue>().FirstOrDefault(l => l.Value.Compare(tableColumn))?.Display;
        }
        #endregion
    }
}
