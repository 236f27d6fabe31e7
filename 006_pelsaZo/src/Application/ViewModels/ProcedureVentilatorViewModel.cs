/*
 * Drives the ventilator-procedure editing screen: it loads the procedure, complication, rationale,
 * ventilator and previous-ventilator rows for the chart's PRID and selected event, builds the
 * dropdown lookups, and binds both to the view through the base class's Tables, Lookups and
 * Commands models. The constructor order matters, because lookups, combo bindings and the ACTION
 * listener all read the rows that RegisterTables has already placed in TablesRequired. Changing
 * ACTION between Initiate (1) and Change Settings (2) reloads the previous-ventilator row and
 * toggles the rationale section. SaveProcedure writes the procedure row first, so that the
 * ventilator row can take its PRID and EVENTID. It then diffs complications and rationales against
 * the sets loaded when the screen opened.
 */
using pelsaZo.Application.Helpers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    public class ProcedureVentilatorViewModel : ProcedureBaseViewModel
    {
        /// <summary>
        /// Vitals row passed in at construction; its DT column is used to find the earlier
        /// ventilator event when ACTION is Change Settings.
        /// </summary>
        private readonly TableRow _vitalTable;
        private readonly ILookupService _lookupService;
        private readonly IVitalService _vitalService;
        private readonly ChartDetails _chartDetails;

        /// <summary>
        /// Complication rows loaded when the screen opened; at save time they are the old set that
        /// the edited selection is compared against.
        /// </summary>
        private DataTable _allComplicationsTable;
        /// <summary>
        /// Rationale rows loaded when the screen opened; they serve as the old set both for the
        /// initial multi-select value and for the save-time diff.
        /// </summary>
        private DataTable _allRationaleTable;

        private bool _isRationaleVisible;
        private bool _isVentilatorCodeVisible;
        /// <summary>
        /// Complication value written when the service row asks for a default complication; it is
        /// turned into a string before it is stored.
        /// </summary>
        private const int _compValue = 4500;

        public bool IsVentilatorCodeVisible
        {
            get { return _isVentilatorCodeVisible; }
            set
            {
                _isVentilatorCodeVisible = value;
                RaisePropertyChanged("IsVentilatorCodeVisible");
            }
        }

        private string _filterRationale = string.Empty;

        /// <summary>
        /// Key and value are identical; RegisterLookups uses the upper-cased key as the lookup name
        /// and the upper-cased value as the name passed to the lookup service.
        /// </summary>
        private readonly Dictionary<string, string> _lookupsRequired = new Dictionary<string, string>()
        {
            { LookupStringDeclarations.COMPLICATIONS, LookupStringDeclarations.COMPLICATIONS },
            { LookupStringDeclarations.RESPONSE, LookupStringDeclarations.RESPONSE },
            { LookupStringDeclarations.VENTMODE, LookupStringDeclarations.VENTMODE },
            { LookupStringDeclarations.BREATHTYPE, LookupStringDeclarations.BREATHTYPE },
            { LookupStringDeclarations.VENTPROCODE, LookupStringDeclarations.VENTPROCODE },
            { LookupStringDeclarations.ROLEPERFORMED, LookupStringDeclarations.ROLEPERFORMED }
        };

        /// <summary>
        /// Order is required: tables first, because lookups, combo bindings, the ACTION listener
        /// and ShowHideControls all read rows that RegisterTables creates.
        /// </summary>
        public ProcedureVentilatorViewModel(ILookupService lookupService, IVitalService vitalService, ChartDetails chartDetails, TableRow vitalTable)
        {
            _lookupService = lookupService;
            _vitalService = vitalService;
            _chartDetails = chartDetails;
            _vitalTable = vitalTable;
            RegisterTables();
            RegisterLookups();
            RegisterAttachedLookup();
            AddEventListener();
            RegisterCommands();
            ShowHideControls();
        }

        /// <summary>
        /// Save order matters: the procedure row is saved before the ventilator row, which copies
        /// PRID and EVENTID from it, and rationales are saved last, because they copy those two
        /// values from the ventilator row.
        /// </summary>
        public override void SaveProcedure(object vitalsTable)
        {
            // An emptied complication selection falls back to the service default, which may
            // itself be empty.
            if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString()))
            {
                TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = GetComplicationDefaultValue();
            }
            // The caller's vitals row supplies EVENTID and DT, so the procedure is tied to that
            // vitals event and time.
            TablesRequired[TableStringDeclarations.PR_VITALS] = vitalsTable as TableRow;
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.EVENTID] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.EVENTID];
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.DT];

            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PROCEDURE] = StringDeclarations.Ventilator;
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.S] = 1;
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.U] = 1;

            // FIELD5 carries the ventilator action code (1 Initiate, 2 Change Settings, per the
            // VENTACTION lookup).
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5] = TablesRequired[TableStringDeclarations.PR_VENT][ColumnStringDeclarations.ACTION];
            // The user's free text comes first, then one space, then text generated from the
            // procedure, complication and ventilator rows.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.COMMENTS] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.USER_COMMENTS].ToSafeString() + " " + CommentGenerator.GetVentilatorComment(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS], TablesRequired[TableStringDeclarations.PR_VENT]);
            _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TableStringDeclarations.PR_PROCEDURES, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID);
            
            // The old list comes from the rows loaded at open rather than from the edited field;
            // the base helper compares it with the current selection to decide what to add or
            // remove.
            string[] currentComplications = ProcedureHelpers.GetTableColumnConcatenatedString(_allComplicationsTable, ColumnStringDeclarations.COMPLICATION).Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            SaveComplicationsDetails(currentComplications, _allComplicationsTable, _vitalService);

            TablesRequired[TableStringDeclarations.PR_VENT][ColumnStringDeclarations.PRID] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID];
            // The chained assignment sets PTA to 0 on both the ventilator row and the procedure
            // row; the procedure row has already been saved by this point.
            TablesRequired[TableStringDeclarations.PR_VENT][ColumnStringDeclarations.PTA] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PTA] = 0;
            TablesRequired[TableStringDeclarations.PR_VENT][ColumnStringDeclarations.EVENTID] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.EVENTID];
            TablesRequired[TableStringDeclarations.PR_VENT][ColumnStringDeclarations.VERSION] = 2;

            _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_VENT], TableStringDeclarations.PR_VENT, ColumnStringDeclarations.SQL_PR_VENT_ID);
            
            // Rationales are saved only when ACTION is Change Settings (2); in any other case the
            // rationale rows in storage are left untouched.
            if (IsRationaleVisible)
            {
                string[] currentRationales = GetFilteredRationale().Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
                SaveRationaleDetails(currentRationales, _allRationaleTable, _vitalService);
            }
        }

        public bool IsRationaleVisible
        {
            get { return _isRationaleVisible; }
            set
            {
                _isRationaleVisible = value;
                RaisePropertyChanged("IsRationaleVisible");
            }
        }

        public override bool RemoveProcedure()
        {
            // RejectChanges returns each row to the state accepted in RegisterTables, which
            // includes the PRID and default DT set there; the rationale row is not reverted.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].RejectChanges();
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS].RejectChanges();
            TablesRequired[TableStringDeclarations.PR_VENT].RejectChanges();
            return true;
        }

        /// <summary>
        /// Each editable row gets its defaults and then AcceptChanges, so those defaults become the
        /// baseline and do not count as user edits.
        /// </summary>
        protected override void RegisterTables()
        {
            decimal prid = _chartDetails.PRID;
            decimal evid = _chartDetails.SelectedEventId;

            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.GetTableRow(TableStringDeclarations.SERVICES, new Dictionary<string, object>());
            TablesRequired[TableStringDeclarations.PR_PROCEDURES] = _vitalService.GetEditableProcedures(evid, _chartDetails.SelectedProcedure.ToSafeString());
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID] = prid;

            // An event id of 0 means no existing event is being edited, so the new procedure is
            // stamped with the current time.
            if (evid == 0)
            {
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = DateTime.Now;
            }

            TablesRequired[TableStringDeclarations.PR_PROCEDURES].AcceptChanges();
            

            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS] = _vitalService.GetEditableComplications(evid, prid);
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.PRID] = prid;
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS].AcceptChanges();
            // Loaded complications are joined into one delimited string because the multi-select
            // binding stores its selection in a single COMPLICATION column.
            _allComplicationsTable = _vitalService.GetComplications(_chartDetails.SelectedEventId, _chartDetails.PRID);
            string complicationsList = ProcedureHelpers.GetTableColumnConcatenatedString(_allComplicationsTable, ColumnStringDeclarations.COMPLICATION);
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = string.IsNullOrEmpty(complicationsList) ? GetComplicationDefaultValue() : complicationsList;
            // This replaces the SERVICES row fetched at the top of the method; later reads such as
            // GetComplicationDefaultValue and ShowHideControls see this row.
            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.Services;
            TablesRequired[TableStringDeclarations.SERVICES].AcceptChanges();

            TablesRequired[TableStringDeclarations.PR_VENT_CHANGE_RATIONALE] = _vitalService.GetEditableRationale(evid, prid);
            TablesRequired[TableStringDeclarations.PR_VENT_CHANGE_RATIONALE][ColumnStringDeclarations.PRID] = prid;
            TablesRequired[TableStringDeclarations.PR_VENT_CHANGE_RATIONALE][ColumnStringDeclarations.EVENTID] = evid;
            TablesRequired[TableStringDeclarations.PR_VENT_CHANGE_RATIONALE].AcceptChanges();
            _allRationaleTable = _vitalService.GetRationales(_chartDetails.SelectedEventId, _chartDetails.PRID);
            // The rationale multi-select is seeded with the joined IDs of the loaded rationale
            // rows, for example rows with IDs 3 and 5 give "3", delimiter, "5", delimiter.
            TablesRequired[TableStringDeclarations.PR_VENT_CHANGE_RATIONALE][ColumnStringDeclarations.ID] = GetFilteredRationale();

            // PR_VENT must be loaded before GetPreviousRecord, which branches on its ACTION value.
            TablesRequired[TableStringDeclarations.PR_VENT] = _vitalService.GetEditableVentilator(evid, prid);
            TablesRequired[TableStringDeclarations.PR_VENT][ColumnStringDeclarations.PRID] = prid;
            TablesRequired[TableStringDeclarations.PR_VENT].AcceptChanges();

            TablesRequired[TableStringDeclarations.PR_PREVIOUS_VENT] = GetPreviousRecord(false);
            // MODETEXT and BREATHTEXT are display-only columns that SetLookupDisplay later fills
            // with lookup text.
            TablesRequired[TableStringDeclarations.PR_PREVIOUS_VENT].Add("MODETEXT", string.Empty);
            TablesRequired[TableStringDeclarations.PR_PREVIOUS_VENT].Add("BREATHTEXT", string.Empty);
            TablesRequired[TableStringDeclarations.PR_PREVIOUS_VENT].AcceptChanges();

            // Convert.ToDecimal returns 0 for a null reference, so a missing action counts as not
            // Change Settings and hides the rationale.
            IsRationaleVisible = Convert.ToDecimal(TablesRequired[TableStringDeclarations.PR_VENT][ColumnStringDeclarations.ACTION]) == 2 ? true : false;
            // Publishes every row to the view model; SetLookupDisplay and the command actions read
            // them back through Tables.
            TablesRequired.ForEach(t => Tables.AddTableProperty(t.Key, t.Value));
        }

        /// <summary>
        /// Copies each property of the new row into the existing bound model, so the view keeps the
        /// same object and just sees its values change.
        /// </summary>
        private void ChangeOldValues(DynamicModel table, TableRow newTable)
        {
            newTable.PropertyNames.ForEach(o =>
                {
                    table[o] = newTable[o];
                });                       
        }

        /// <summary>
        /// Chooses the reference ventilator settings by action: 2 looks up the ventilator event
        /// recorded at the vitals time, 1 loads the PTA ventilator row for the PRID, and any other
        /// value loads an empty editable row.
        /// </summary>
        private TableRow GetPreviousRecord(bool isChangeValue)
        {
            TableRow newTable = null;
            decimal ptoVent = Convert.ToDecimal(TablesRequired[TableStringDeclarations.PR_VENT][ColumnStringDeclarations.ACTION]);

            switch (ptoVent)
            {
                case 2:
                    {
                        var vitalDT = _vitalTable[ColumnStringDeclarations.DT];
                        decimal? changingEventID = null;
                        // Without a vitals time there is no event to look up, so an empty row is
                        // returned.
                        if (vitalDT != null)
                        {
                            var results = _vitalService.GetEventIDFromProcedures("Ventilator", Convert.ToDateTime(vitalDT), _chartDetails.PRID);
                            // Only the first matching row is used; if none match, changingEventID
                            // stays null and GetEditableVentilator is still called with the PRID.
                            if (results != null && results.Rows.Count > 0)
                            {
                                changingEventID = Convert.ToDecimal(results.Rows[0][ColumnStringDeclarations.EVENTID]);
                            }

                            newTable = _vitalService.GetEditableVentilator(changingEventID, _chartDetails.PRID);
                        }
                        else
                        {
                            newTable = _vitalService.GetEditableVentilator(null, null);
                        }

                        break;
                    }
                case 1:
                    newTable = _vitalService.GetEditablePTAVentilator(_chartDetails.PRID);
                    break;
                default:
                    newTable = _vitalService.GetEditableVentilator(null, null);
                    break;
            }

            // When the screen is already bound, the new values are copied into the bound model
            // instead of swapping in a new object, and the mode and breath texts are refreshed.
            if (isChangeValue)
            {
                DynamicModel newModel = Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PREVIOUS_VENT);
                ChangeOldValues(newModel, newTable);
                SetLookupDisplay(); 
            }
            return newTable;
        }

        /// <summary>
        /// Builds an ID string in which every ID is followed by the delimiter, trailing one
        /// included; a null or empty table gives an empty string. Callers split with
        /// RemoveEmptyEntries, which drops the trailing empty piece.
        /// </summary>
        private string GetFilteredRationale()
        {
            _filterRationale = string.Empty;
            if (_allRationaleTable != null)
            {
                foreach (DataRow dr in _allRationaleTable.Rows)
                {
                    _filterRationale = _filterRationale + dr[ColumnStringDeclarations.ID].ToSafeString() + StringDeclarations.StringDelimiter;
                }

            }
            return _filterRationale;
        }

        private void ShowHideControls()
        {
            // The code dropdown appears only when the service flag reads exactly "1" and the
            // VENTPROCODE lookup has more than one entry.
            if (TablesRequired[TableStringDeclarations.SERVICES][ColumnStringDeclarations.SHOW_PG8_V3_PROCEDURES].ToSafeString() == "1" && _lookupService.GetLookupFor(LookupStringDeclarations.VENTPROCODE).Count() > 1)
            {
                IsVentilatorCodeVisible = true;
            }
            else
                IsVentilatorCodeVisible = false;
        }

        protected override void RegisterLookups()
        {
            // Fills the six fixed lookups from the lookup service before the procedure-specific
            // ones are added.
            _lookupsRequired.ForEach(l =>
                {
                    LookupsRequired.Add(l.Key.ToUpper(), new ObservableCollection<object>(_lookupService.GetLookupFor(l.Value.ToUpper())));
                });
            // Everything published to the view, the six fixed lookups included, is inside this
            // check, so a null procedure row leaves Lookups without any entries from this method.
            if (TablesRequired[TableStringDeclarations.PR_PROCEDURES] != null)
            {
                LookupsRequired.Add(LookupStringDeclarations.CREWID, new ObservableCollection<object>(_vitalService.GetProcedureCrewId(_chartDetails.PRID)));
       
                // The authorization list starts with a blank entry whose Value is null, then takes
                // the entries filtered by the procedure's PRID, then every row from the
                // authorization table ordered by name.
                LookupsRequired.Add(LookupStringDeclarations.AUTHORIZATION, new ObservableCollection<object>() { new LookupValue { Display="", Value=null} });

                LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(_lookupService.GetFilteredLookupFor(LookupStringDeclarations.AUTHORIZATION, TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID])));
                LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(_lookupService.GetLookupFromQuery("select NAME as Display, ID as value from TB_PRPROCEDURE_AUTH order by NAME")));                

                // The values 1 and 2 here are the ACTION codes that GetPreviousRecord,
                // RegisterTables and OnActionChanged test.
                LookupsRequired.Add("VENTACTION", new ObservableCollection<object>()
                {
                    new LookupValue(){Display="", Value=null},
                    new LookupValue(){Display="Initiate", Value=1},
                    new LookupValue(){Display="Change Settings",Value=2}
                });

                // Rationale choices depend on the CMDFAC_ID of the chart's main PR row.
                string cmdfacid = GetCmdfacid(_chartDetails.PRID);
                LookupsRequired.Add(LookupStringDeclarations.RATIONALE, new ObservableCollection<object>(_vitalService.GetProcedureRationaleId(cmdfacid)));

                LookupsRequired.ForEach(l =>
                    Lookups.AddLookupsProperty(l.Key, l.Value));
                
                // Needs PR_PREVIOUS_VENT to be in Tables already, which RegisterTables guarantees
                // when it runs first.
                SetLookupDisplay();
            }

        }

        /// <summary>
        /// Writes the display text of the lookup entries whose Value, as a string, equals the
        /// previous row's VENT_MODE and BREATH_TYPE; with no match the text is empty. Cast requires
        /// every entry in those lookups to be a LookupValue.
        /// </summary>
        private void SetLookupDisplay()
        {
            DynamicModel newModel = Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PREVIOUS_VENT);

            LookupValue newValueMode = LookupsRequired["VENTMODE"].Cast<LookupValue>().FirstOrDefault(lk => lk.Value.ToSafeString() == newModel[ColumnStringDeclarations.VENT_MODE].ToSafeString());
            LookupValue newValueBreath = LookupsRequired["BREATHTYPE"].Cast<LookupValue>().FirstOrDefault(lk => lk.Value.ToSafeString() == newModel[ColumnStringDeclarations.BREATH_TYPE].ToSafeString());

            newModel["MODETEXT"] = newValueMode == null ? string.Empty : newValueMode.Display;
            newModel["BREATHTEXT"] = newValueBreath == null ? string.Empty : newValueBreath.Display;
        }

        private string GetCmdfacid(decimal? prid)
        {
            string cmdfacid = string.Empty;
            // Reads the CMDFAC_ID column of the main PR row returned for this PRID, converted to a
            // string.
            cmdfacid = _vitalService.GetPRMain(prid)["CMDFAC_ID"].ToSafeString();
            return cmdfacid;
        }

        private void AddEventListener()
        {
            // Removing before adding keeps a repeat call from registering the handler twice on the
            // ACTION column.
            RemoveWeakEventListener(TablesRequired[TableStringDeclarations.PR_VENT], OnActionChanged, ColumnStringDeclarations.ACTION);
            AddWeakEventListener(TablesRequired[TableStringDeclarations.PR_VENT], OnActionChanged, ColumnStringDeclarations.ACTION);
        }

        /// <summary>
        /// Runs when ACTION changes, so rationale visibility and the reference settings always
        /// match the selected action.
        /// </summary>
        private void OnActionChanged(object sender, PropertyChangedEventArgs e)
        {
            IsRationaleVisible = Convert.ToDecimal(TablesRequired[TableStringDeclarations.PR_VENT][ColumnStringDeclarations.ACTION]) == 2;
            TablesRequired[TableStringDeclarations.PR_PREVIOUS_VENT] = GetPreviousRecord(true);
        }

        protected override void RegisterCommands()
        {
            // The command argument is ignored; each command only copies values from the
            // previous-ventilator row into the current one.
            CommandsRequired = new Dictionary<string, ICommand>()
            {
                { "SettingCommand", new RelayCommand<BasicVitalsViewModel>(o =>
                {
                    SettingCommandAction();
                }) },
                { "MeasureCommand", new RelayCommand<BasicVitalsViewModel>(o =>
                {
                    MeasureCommandAction();
                }
                )}
            };

            //register commands to view
            if (CommandsRequired != null)
            {
                // Each command is exposed as a property on the Commands model, with a getter and
                // setter that read and write the dictionary entry for its key.
                CommandsRequired.Keys.ForEach(k =>
                    {
                        Commands.Property<ICommand>(k, () => CommandsRequired[k], c =>
                            {
                                CommandsRequired[k] = c;
                            });
                    });
            }      
        }

        /// <summary>
        /// Copies the 13 setting values from the previous-ventilator row into the current one. Mode
        /// and breath type go through the combo-bound properties, so the view and the underlying
        /// columns update together.
        /// </summary>
        public void SettingCommandAction()
        {
            DynamicModel newModel = Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VENT);
            DynamicModel previousVentModel = Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PREVIOUS_VENT);

            // Entries with a null Value, such as a blank choice, are skipped; if nothing matches,
            // null is assigned and the combo is cleared.
            LookupValue ventModeValue = LookupsRequired[LookupStringDeclarations.VENTMODE].Cast<LookupValue>().FirstOrDefault(l => l.Value != null && l.Value.ToSafeString() == previousVentModel["VENT_MODE"].ToSafeString());
            LookupValue breathTypeValue = LookupsRequired[LookupStringDeclarations.BREATHTYPE].Cast<LookupValue>().FirstOrDefault(l => l.Value != null && l.Value.ToSafeString() == previousVentModel["BREATH_TYPE"].ToSafeString());

            Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VENT).SetValue("VENTMODEVALUE", ventModeValue);
            Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VENT).SetValue("BREATHTYPEVALUE", breathTypeValue);

            newModel["RATE"] = previousVentModel["RATE"];
            newModel["TV"] = previousVentModel["TV"];
            newModel["INSP_PRESSURE"] = previousVentModel["INSP_PRESSURE"];
            newModel["PEEP"] = previousVentModel["PEEP"];
            newModel["FIO2"] = previousVentModel["FIO2"];
            newModel["ITIME"] = previousVentModel["ITIME"];
            newModel["PRESSURE_SUPPORT"] = previousVentModel["PRESSURE_SUPPORT"];
            newModel["FLOW_RATE"] = previousVentModel["FLOW_RATE"];
            newModel["SENSITIVITY"] = previousVentModel["SENSITIVITY"];
            newModel["MEAN_AIRWAY_PRESSURE"] = previousVentModel["MEAN_AIRWAY_PRESSURE"];
            newModel["DELTAP"] = previousVentModel["DELTAP"];
            newModel["HERTZ"] = previousVentModel["HERTZ"];
            newModel["INO"] = previousVentModel["INO"];
        }

        /// <summary>
        /// Copies only the 6 measured values (PIP, auto-PEEP, plateau pressure, MV, I:E ratio and
        /// measured rate) and leaves the settings unchanged.
        /// </summary>
        private void MeasureCommandAction()
        {
            DynamicModel newModel = Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VENT);
            DynamicModel previousVentModel = Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PREVIOUS_VENT);

            newModel["PIP"] = previousVentModel["PIP"];
            newModel["AUTO_PEEP"] = previousVentModel["AUTO_PEEP"];
            newModel["PLAT_PRESSURE"] = previousVentModel["PLAT_PRESSURE"];
            newModel["MV"] = previousVentModel["MV"];
            newModel["IE_RATIO"] = previousVentModel["IE_RATIO"];
            newModel["RESP_RATEM"] = previousVentModel["RESP_RATEM"];
        }

        protected override void RegisterProperties()
        {
        }

        /// <summary>
        /// Each call binds a view property to a lookup and a row column, so choosing an item writes
        /// that entry's value into the column.
        /// </summary>
        protected override void RegisterAttachedLookup()
        {
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "CREWIDVALUE", LookupStringDeclarations.CREWID, ColumnStringDeclarations.ID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "RESPONSEVALUE", LookupStringDeclarations.RESPONSE, ColumnStringDeclarations.RESPONSE);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "AUTHORIZATIONVALUE", LookupStringDeclarations.AUTHORIZATION, ColumnStringDeclarations.CONSULT_EVENTID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "VENTCODEVALUE", LookupStringDeclarations.VENTPROCODE, ColumnStringDeclarations.NEMSIS3);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "ROLEPERFORMEDVALUE", LookupStringDeclarations.ROLEPERFORMED, ColumnStringDeclarations.ROLE_PERFORMED);

            // The multi-select bindings store their selections as one delimited string in a single
            // column, which matches the joined strings built in RegisterTables.
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROC_COMPLICATIONS, "COMPLICATIONSVALUE", LookupStringDeclarations.COMPLICATIONS, ColumnStringDeclarations.COMPLICATION);
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_VENT_CHANGE_RATIONALE, "RATIONALEVALUE", LookupStringDeclarations.RATIONALE, ColumnStringDeclarations.ID);

            // The action combo is bound to the ACTION column whose changes OnActionChanged
            // watches.
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_VENT, "VENTACTIONVALUE", "VENTACTION", ColumnStringDeclarations.ACTION);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_VENT, "VENTMODEVALUE", LookupStringDeclarations.VENTMODE, ColumnStringDeclarations.VENT_MODE);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_VENT, "BREATHTYPEVALUE", LookupStringDeclarations.BREATHTYPE, ColumnStringDeclarations.BREATH_TYPE);
        }

        /// <summary>
        /// Returns _compValue as a string only when the service row's PR_COMPLICATION_DEFAULT is
        /// non-empty and converts to 1; otherwise returns an empty string. A non-numeric value
        /// would make Convert.ToInt32 throw.
        /// </summary>
        private string GetComplicationDefaultValue()
        {
            string complicationValue = string.Empty;
            object isDefaultOptn = TablesRequired[TableStringDeclarations.SERVICES]["PR_COMPLICATION_DEFAULT"];

            if ((!string.IsNullOrEmpty(isDefaultOptn.ToSafeString())) && (Convert.ToInt32(isDefaultOptn) == 1))
            {
                complicationValue = _compValue.ToSafeString();
            }

            return complicationValue;
        }

        /// <summary>
        /// Compares the edited selection with the rows loaded at open. For example, if rows 3 and 5
        /// were loaded and the field now holds 5 and 7, row 3 is deleted and 7 is inserted.
        /// </summary>
        private void SaveRationaleDetails(string[] oldRationales, DataTable allRationaleTable, IVitalService vitalService)
        {
            string[] currentRationales = null;
            // The rationale row takes its keys from the ventilator row, which SaveProcedure fills
            // before calling this method.
            TablesRequired[TableStringDeclarations.PR_VENT_CHANGE_RATIONALE][ColumnStringDeclarations.PRID] = TablesRequired[TableStringDeclarations.PR_VENT][ColumnStringDeclarations.PRID];
            TablesRequired[TableStringDeclarations.PR_VENT_CHANGE_RATIONALE][ColumnStringDeclarations.EVENTID] = TablesRequired[TableStringDeclarations.PR_VENT][ColumnStringDeclarations.EVENTID];
            currentRationales = TablesRequired[TableStringDeclarations.PR_VENT_CHANGE_RATIONALE][ColumnStringDeclarations.ID].ToSafeString().Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);

            if (currentRationales != null
                && allRationaleTable != null
                && Tables[TableStringDeclarations.PR_VENT_CHANGE_RATIONALE] != null
                && oldRationales != null)
            {
                
                // For each deletion, the shared row is pointed at the stored row's rationale key
                // before DeleteRationales is called.
                foreach (DataRow row in allRationaleTable.Rows)
                {
                    if (!currentRationales.Contains(row[ColumnStringDeclarations.ID].ToSafeString()))
                    {
                        TablesRequired[TableStringDeclarations.PR_VENT_CHANGE_RATIONALE][ColumnStringDeclarations.SQL_PR_VENT_CHANGE_RATIONALE_ID] = row[ColumnStringDeclarations.SQL_PR_VENT_CHANGE_RATIONALE_ID];
                        vitalService.DeleteRationales(TablesRequired[TableStringDeclarations.PR_VENT_CHANGE_RATIONALE]);
                    }
                }

                foreach (string rationale in currentRationales)
                {
                    if (!oldRationales.Contains(rationale))
                    {
                        // The ID column is overwritten with one value per insert, so after the
                        // loop it holds the last inserted ID, not the joined list.
                        TablesRequired[TableStringDeclarations.PR_VENT_CHANGE_RATIONALE][ColumnStringDeclarations.ID] = rationale;
                        vitalService.InsertRationales(TablesRequired[TableStringDeclarations.PR_VENT_CHANGE_RATIONALE]);
                    }
                }
            }
        }       
    }
}
