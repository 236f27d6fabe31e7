/*
 * Backs the cardiac procedure entry form. It loads the chart's procedure, complication, patient
 * and service rows from the vital service, builds the pick lists from the lookup service, binds
 * row columns to those lists, and on save writes back the procedure and then its complications.
 * The constructor's order matters: tables come first, because the lookups, the bindings and the
 * code-visibility check all read them. Several generic columns (FIELD4, FIELD5, FIELD6) are bound
 * to more than one list, and the action held in FIELD3 decides which list is in use. A change to
 * FIELD3 triggers OnActionChanged, which clears stale column values through UpdateCardiacLookup,
 * refills the action-specific lists and sets the visibility flags.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;

using pelsaZo.Application.Helpers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;

#endregion

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// View model for one cardiac procedure on the chart described by ChartDetails. The base class
    /// supplies TablesRequired, LookupsRequired, Tables, Lookups and the binding helpers used
    /// throughout.
    /// </summary>
    public class ProcedureCardiacViewModel : ProcedureBaseViewModel
    {
        readonly ILookupService _lookupService;
        readonly IVitalService _vitalService;
        readonly ChartDetails _chartDetails;
        /// <summary>
        /// Holds every complication row for the selected event and PR ID. It is read once in
        /// RegisterTables, and SaveProcedure splits its concatenated COMPLICATION text to save the
        /// complication details.
        /// </summary>
        DataTable _allComplicationsTable;
        /// <summary>
        /// Guard for UpdateCardiacLookup: its switch runs only while this is false, and the switch
        /// sets it back to true. OnActionChanged clears it first to force a refresh. It starts
        /// false, so the call from RegisterLookups during construction also runs the switch.
        /// </summary>
        bool _isLookupUpdated;
        bool _isVisibleLeadChange;
        bool _isVisibleType;
        bool _isVisibleEnergySetting;
        bool _isVisibleDefibType;
        bool _isVisiblePacingMode;
        bool _isVisibleHr;
        bool _isVisibleCompressionRate;
        bool _isVisibleMechanicalType;
        bool _isCardiacCodeVisible;
        /// <summary>
        /// Lookups loaded unchanged in RegisterLookups. Key and value are the same name: the
        /// upper-cased key names the list in LookupsRequired, and the upper-cased value is the name
        /// passed to the lookup service.
        /// </summary>
        readonly Dictionary<string, string> _lookupsRequired = new Dictionary<string, string>
        {
            { LookupStringDeclarations.SUCCESSFUL, LookupStringDeclarations.SUCCESSFUL },
            { LookupStringDeclarations.COMPLICATIONS, LookupStringDeclarations.COMPLICATIONS },
            { LookupStringDeclarations.RESPONSE, LookupStringDeclarations.RESPONSE },
            { LookupStringDeclarations.LEAD, LookupStringDeclarations.LEAD },

            { LookupStringDeclarations.DEFIBTYPE, LookupStringDeclarations.DEFIBTYPE },
            { LookupStringDeclarations.HR, LookupStringDeclarations.HR },
            { LookupStringDeclarations.PACINGMODE, LookupStringDeclarations.PACINGMODE },
            { LookupStringDeclarations.COMPRESSIONRATE, LookupStringDeclarations.COMPRESSIONRATE },
            { LookupStringDeclarations.CARDIACPROCODE, LookupStringDeclarations.CARDIACPROCODE },
            { LookupStringDeclarations.ROLEPERFORMED, LookupStringDeclarations.ROLEPERFORMED }

        };

        /// <summary>
        /// GetComplicationDefaultValue writes this as text into the complication column when the
        /// services row turns the complication default on.
        /// </summary>
        const int _compValue = 4500;

        #region Constructor

        public ProcedureCardiacViewModel(ILookupService lookupService, IVitalService vitalService, ChartDetails chartDetails)
        {
            // Each Register call below reads these dependencies, so they are stored first.
            _lookupService = lookupService;
            _vitalService = vitalService;
            _chartDetails = chartDetails;

            // RegisterTables must run first: RegisterLookups, RegisterAttachedLookup and
            // ShowHideControls all read rows from TablesRequired.
            RegisterTables();
            RegisterLookups();
            // Binds columns to the lists just built and hooks FIELD3 to OnActionChanged, so it has
            // to follow RegisterLookups.
            RegisterAttachedLookup();
            ShowHideControls();
            _isLookupUpdated = true;
            // Run once by hand so the visibility flags match the action loaded from the database.
            // OnActionChanged resets _isLookupUpdated to false, so the true set just above does
            // not stop UpdateCardiacLookup from running its switch a second time.
            OnActionChanged(null, null);
        }

        #endregion

        #region Properties

        /// <summary>
        /// True only when ShowHideControls finds the services flag on and more than one cardiac
        /// code. Each visibility setter raises PropertyChanged with its own property name so
        /// bindings refresh.
        /// </summary>
        public bool IsCardiacCodeVisible
        {
            get { return _isCardiacCodeVisible; }
            set
            {
                _isCardiacCodeVisible = value;
                RaisePropertyChanged("IsCardiacCodeVisible");
            }
        }

        /// <summary>
        /// OnActionChanged sets this only for the 12-Lead EKG action.
        /// </summary>
        public bool IsVisibleLeadChange
        {
            get { return _isVisibleLeadChange; }
            set
            {
                _isVisibleLeadChange = value;
                RaisePropertyChanged("IsVisibleLeadChange");
            }
        }

        /// <summary>
        /// Set for Cardioversion and Defibrillation.
        /// </summary>
        public bool IsVisibleType
        {
            get { return _isVisibleType; }
            set
            {
                _isVisibleType = value;
                RaisePropertyChanged("IsVisibleType");
            }
        }

        /// <summary>
        /// Set for Cardioversion, Defibrillation and both pacing actions.
        /// </summary>
        public bool IsVisibleEnergySetting
        {
            get { return _isVisibleEnergySetting; }
            set
            {
                _isVisibleEnergySetting = value;
                RaisePropertyChanged("IsVisibleEnergySetting");
            }
        }

        /// <summary>
        /// Set for Defibrillation only.
        /// </summary>
        public bool IsVisibleDefibType
        {
            get { return _isVisibleDefibType; }
            set
            {
                _isVisibleDefibType = value;
                RaisePropertyChanged("IsVisibleDefibType");
            }
        }

        /// <summary>
        /// Set for Internal Pacing and External Pacing.
        /// </summary>
        public bool IsVisiblePacingMode
        {
            get { return _isVisiblePacingMode; }
            set
            {
                _isVisiblePacingMode = value;
                RaisePropertyChanged("IsVisiblePacingMode");
            }
        }

        /// <summary>
        /// Set for Internal Pacing and External Pacing, together with the pacing mode flag.
        /// </summary>
        public bool IsVisibleHr
        {
            get { return _isVisibleHr; }
            set
            {
                _isVisibleHr = value;
                RaisePropertyChanged("IsVisibleHr");
            }
        }

        /// <summary>
        /// Set for Mechanical CPR only.
        /// </summary>
        public bool IsVisibleCompressionRate
        {
            get { return _isVisibleCompressionRate; }
            set
            {
                _isVisibleCompressionRate = value;
                RaisePropertyChanged("IsVisibleCompressionRate");
            }
        }

        /// <summary>
        /// Set for both CPR and Mechanical CPR.
        /// </summary>
        public bool IsVisibleMechanicalType
        {
            get { return _isVisibleMechanicalType; }
            set
            {
                _isVisibleMechanicalType = value;
                RaisePropertyChanged("IsVisibleMechanicalType");
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Completes and stores the procedure row, then its complications. The complication default
        /// is filled in before the comment is built, because CommentGenerator reads the
        /// complications row.
        /// </summary>
        public override void SaveProcedure(object vitalsTable)
        {
            // An empty complication selection takes the service default. That default is "4500"
            // when PR_COMPLICATION_DEFAULT is 1 and an empty string otherwise, in which case the
            // column stays empty.
            if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString()))
            {
                TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = GetComplicationDefaultValue();
            }

            // The caller's vitals row becomes the PR_VITALS entry and supplies the event id and
            // time copied below. This files the procedure under the same event as those vitals.
            TablesRequired[TableStringDeclarations.PR_VITALS] = vitalsTable as TableRow;
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.EVENTID] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.EVENTID];
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.DT];
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PROCEDURE] = StringDeclarations.Cardiac;

            // COMMENTS is rebuilt on every save from the user's own text, a space, and the
            // generated cardiac summary. For example, user text "ok" gives "ok " followed by the
            // summary, and empty user text leaves a leading space.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.COMMENTS] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.USER_COMMENTS].ToSafeString() + " " + CommentGenerator.GetCardiacComment(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS]);

            // Reverses the load-time conversion in RegisterTables: the semicolons held while
            // editing go back to commas, so "A;B" is stored as "A,B".
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5].ToSafeString().Replace(";", ",");

            // Writes the procedure row into PR_PROCEDURES, keyed on its SQL id column.
            _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TableStringDeclarations.PR_PROCEDURES, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID);

            // Splits the concatenated COMPLICATION text of the table loaded at construction on
            // StringDelimiter and drops empty pieces, so an empty table yields an empty array.
            string[] complications = ProcedureHelpers.GetTableColumnConcatenatedString(_allComplicationsTable, ColumnStringDeclarations.COMPLICATION).Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);

            SaveComplicationsDetails(complications, _allComplicationsTable, _vitalService);
        }

        /// <summary>
        /// Sets IsCardiacCodeVisible once, at construction. The services column
        /// SHOW_PG8_V3_PROCEDURES must be the text "1" and the CARDIACPROCODE lookup must hold at
        /// least two entries; with one entry or none the flag stays false.
        /// </summary>
        private void ShowHideControls()
        {
            if ((TablesRequired[TableStringDeclarations.SERVICES][ColumnStringDeclarations.SHOW_PG8_V3_PROCEDURES].ToSafeString() == "1") && _lookupService.GetLookupFor(LookupStringDeclarations.CARDIACPROCODE).Count() > 1)
            {
                IsCardiacCodeVisible = true;
            }
            else
            {
                IsCardiacCodeVisible = false;
            }
        }

        /// <summary>
        /// Drops the edits on the procedure and complication rows and always returns true.
        /// </summary>
        public override bool RemoveProcedure()
        {
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].RejectChanges();
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS].RejectChanges();
            return true;
        }

        #endregion

        #region Implementation of IProcedures

        /// <summary>
        /// Loads every row the form works on and registers each one on Tables. Order matters:
        /// PR_MAIN supplies the patient id for PT_MAIN, and the PR ID and event id from
        /// ChartDetails key the procedure and complication rows.
        /// </summary>
        protected override void RegisterTables()
        {
            decimal ptId = 0;

            decimal _prId = _chartDetails.PRID;
            decimal _eventId = _chartDetails.SelectedEventId;

            // This first SERVICES row is replaced by _vitalService.Services further down, and
            // nothing in between reads it.
            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.GetTableRow(TableStringDeclarations.SERVICES, new Dictionary<string, object>());

            TablesRequired[TableStringDeclarations.PR_MAIN] = _vitalService.GetPRMain(_prId);
            TablesRequired[TableStringDeclarations.PR_MAIN].AcceptChanges();

            var ptIdstring = TablesRequired[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PTID].ToSafeString();

            // A missing patient id leaves ptId at 0, so PT_MAIN is then fetched for id 0.
            if (!string.IsNullOrEmpty(ptIdstring))
            {
                ptId = Convert.ToDecimal(ptIdstring);

            }

            TablesRequired[TableStringDeclarations.PT_MAIN] = _vitalService.GetPTMain(ptId);
            TablesRequired[TableStringDeclarations.PT_MAIN].AcceptChanges();

            TablesRequired[TableStringDeclarations.PR_PROCEDURES] = _vitalService.GetEditableProcedures(_eventId, _chartDetails.SelectedProcedure.ToSafeString());
            // Ties the row to the current PR ID, whether it was loaded or newly created.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID] = _prId;
            // Stored lead lists use commas; while editing they are held with semicolons, so "A,B"
            // becomes "A;B". SaveProcedure converts them back.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5].ToSafeString().Replace(",", ";");
            // An event id of 0 means no existing event is selected, so the new procedure is
            // stamped with the current time.
            if (_eventId == 0)
            {
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = DateTime.Now;
            }

            // Accepting after the adjustments makes them part of the loaded state. That loaded
            // state is what UpdateCardiacLookup compares FIELD3 against through GetOriginalValue.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].AcceptChanges();

            TablesRequired[TableStringDeclarations.TB_DATAPOINTS] = _vitalService.DataPoints;
            TablesRequired[TableStringDeclarations.TB_DATAPOINTS].AcceptChanges();

            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.Services;
            TablesRequired[TableStringDeclarations.SERVICES].AcceptChanges();

            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS] = _vitalService.GetEditableComplications(_eventId, _prId);
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.PRID] = _prId;
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS].AcceptChanges();

            // Read again with the same PR ID and event id, this time as the full complication
            // table, whose COMPLICATION values are joined into one string.
            _allComplicationsTable = _vitalService.GetComplications(_chartDetails.SelectedEventId, _chartDetails.PRID);
            string complications = ProcedureHelpers.GetTableColumnConcatenatedString(_allComplicationsTable, ColumnStringDeclarations.COMPLICATION);
            // With no stored complications, the value from GetComplicationDefaultValue is used
            // instead, and it can itself be empty.
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = string.IsNullOrEmpty(complications) ? GetComplicationDefaultValue() : complications;

            // Runs last so that every row loaded above is published on Tables for binding.
            TablesRequired.ForEach(t => Tables.AddTableProperty(t.Key, t.Value));
        }

        /// <summary>
        /// Builds every pick list in LookupsRequired and, when the procedure row exists, publishes
        /// them on Lookups. It reads TablesRequired, so RegisterTables must already have run.
        /// </summary>
        protected override void RegisterLookups()
        {
            // Both the key and the service name are upper-cased, so list keys are the upper-case
            // forms of the names in _lookupsRequired.
            _lookupsRequired.ForEach(l => LookupsRequired.Add(l.Key.ToUpper(), new ObservableCollection<object>(_lookupService.GetLookupFor(l.Value.ToUpper()))));

            // With no procedure row, only the lists added above exist, and none of them is
            // published to Lookups.
            if (TablesRequired[TableStringDeclarations.PR_PROCEDURES] != null)
            {
                // When the data-points row is null, no CARDIACACTION list is added.
                if (TablesRequired[TableStringDeclarations.TB_DATAPOINTS] != null)
                {
                    // The cast unboxes the value as int, so the column must hold a boxed int. When
                    // it is 1, the action list is a blank entry followed by the actions filtered
                    // for this PR ID under the name CARDIACACTIONONE; otherwise it is the full
                    // CARDIACACTION lookup.
                    if (((int)TablesRequired[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_HIDE_FIELDS_BY_STAFF] == 1))
                    {
                        LookupsRequired.Add(LookupStringDeclarations.CARDIACACTION, new ObservableCollection<object>{new LookupValue {
                            Display = "",
                            Value = ""
                        }});
                        LookupsRequired[LookupStringDeclarations.CARDIACACTION].AddRange(new ObservableCollection<object>(_lookupService.GetFilteredLookupFor("CARDIACACTIONONE",
                                                                                                      TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID])));
                    }
                    else
                    {
                        LookupsRequired.Add(LookupStringDeclarations.CARDIACACTION,
                            new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.CARDIACACTION)));
                    }
                }

                // Crew choices come from the vital service for the current PR ID, not from the
                // lookup service.
                LookupsRequired.Add(LookupStringDeclarations.CREWID, new ObservableCollection<object>(_vitalService.GetProcedureCrewId(_chartDetails.PRID)));
                // CARDIACTYPE, CARDIACENERGYSETTING and CARDIACCPRTYPE each start with one blank
                // placeholder valued -1. UpdateCardiacLookup clears and refills the lists the
                // selected action uses, so the placeholder survives only in lists that action does
                // not refill.
                LookupsRequired.Add(LookupStringDeclarations.CARDIACTYPE, new ObservableCollection<object> { new LookupValue { Display = "", Value = -1 } });
                LookupsRequired.Add(LookupStringDeclarations.CARDIACENERGYSETTING, new ObservableCollection<object> { new LookupValue { Display = "", Value = -1 } });
                LookupsRequired.Add(LookupStringDeclarations.CARDIACCPRTYPE, new ObservableCollection<object> { new LookupValue { Display = "", Value = -1 } });
                // Authorization choices are a blank entry with a null value, then the entries
                // filtered for this PR ID, then every row of TB_PRPROCEDURE_AUTH ordered by name,
                // with NAME mapped to Display and ID to value.
                LookupsRequired.Add(LookupStringDeclarations.AUTHORIZATION, new ObservableCollection<object> { new LookupValue { Display = "", Value = null } });
                LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(_lookupService.GetFilteredLookupFor(LookupStringDeclarations.AUTHORIZATION, TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID])));
                LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(_lookupService.GetLookupFromQuery("select NAME as Display, ID as value from TB_PRPROCEDURE_AUTH order by NAME")));

                // Fills the action-specific lists for the loaded action before the lists are
                // published. _isLookupUpdated is still false at this point, so the switch runs.
                UpdateCardiacLookup();

                LookupsRequired.ForEach(l => Lookups.AddLookupsProperty(l.Key, l.Value));
            }
        }

        /// <summary>
        /// Neither this method nor RegisterProperties registers anything for the cardiac form.
        /// </summary>
        protected override void RegisterCommands()
        {
        }

        protected override void RegisterProperties()
        {
        }

        /// <summary>
        /// Binds row columns to the lists built in RegisterLookups. Some columns back several
        /// lists: FIELD5 holds the lead selection, the energy setting or the CPR type; FIELD4 the
        /// defib type or HR; FIELD6 the cardiac type, pacing mode or compression rate. The action
        /// in FIELD3 decides which meaning applies.
        /// </summary>
        protected override void RegisterAttachedLookup()
        {
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "CREWIDVALUE", LookupStringDeclarations.CREWID, ColumnStringDeclarations.ID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "SUCCESSFULVALUE", LookupStringDeclarations.SUCCESSFUL, ColumnStringDeclarations.S);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "RESPONSEVALUE", LookupStringDeclarations.RESPONSE, ColumnStringDeclarations.RESPONSE);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "AUTHORIZATIONVALUE", LookupStringDeclarations.AUTHORIZATION, ColumnStringDeclarations.CONSULT_EVENTID);
            // Complications are a multiple selection on the complications row's COMPLICATION
            // column, the same column SaveProcedure fills with the default when it is empty.
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROC_COMPLICATIONS, "COMPLICATIONSVALUE", LookupStringDeclarations.COMPLICATIONS, ColumnStringDeclarations.COMPLICATION);

            //Cardiac Specific
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "CARDIACACTIONVALUE", LookupStringDeclarations.CARDIACACTION, ColumnStringDeclarations.FIELD3);
            // Lead choice is a multiple selection on FIELD5, which is held with semicolons while
            // editing, as set up in RegisterTables.
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROCEDURES, "LEADVALUE", LookupStringDeclarations.LEAD, ColumnStringDeclarations.FIELD5);

            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "CARDIACENERGYSETTINGVALUE", LookupStringDeclarations.CARDIACENERGYSETTING, ColumnStringDeclarations.FIELD5);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "CARDIACTYPEVALUE", LookupStringDeclarations.CARDIACTYPE, ColumnStringDeclarations.FIELD6);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "CARDIACCPRTYPEVALUE", LookupStringDeclarations.CARDIACCPRTYPE, ColumnStringDeclarations.FIELD5);

            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "DEFIBTYPEVALUE", LookupStringDeclarations.DEFIBTYPE, ColumnStringDeclarations.FIELD4);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "HRVALUE", LookupStringDeclarations.HR, ColumnStringDeclarations.FIELD4);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "PACINGMODEVALUE", LookupStringDeclarations.PACINGMODE, ColumnStringDeclarations.FIELD6);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "COMPRESSIONRATEVALUE", LookupStringDeclarations.COMPRESSIONRATE, ColumnStringDeclarations.FIELD6);

            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "CARDIACCODEVALUE", LookupStringDeclarations.CARDIACPROCODE, ColumnStringDeclarations.NEMSIS3);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "ROLEPERFORMEDVALUE", LookupStringDeclarations.ROLEPERFORMED, ColumnStringDeclarations.ROLE_PERFORMED);

           
            
            // Every change to FIELD3, the action, calls OnActionChanged, which resets the
            // dependent columns and the visibility flags.
            AddWeakEventListener(TablesRequired[TableStringDeclarations.PR_PROCEDURES], OnActionChanged, ColumnStringDeclarations.FIELD3);
            
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reacts to a new action in FIELD3. It forces UpdateCardiacLookup to run by clearing
        /// _isLookupUpdated, hides every optional group, then shows the groups for the action. The
        /// action text must also appear as a Display in the CARDIACACTION list; text not found
        /// there leaves every group hidden. Source and args are not read, which lets the
        /// constructor call this with nulls.
        /// </summary>
        private void OnActionChanged(object source, PropertyChangedEventArgs args)
        {
            _isLookupUpdated = false;
            UpdateCardiacLookup();
            IsVisibleLeadChange = false;
            IsVisibleType = false;
            IsVisibleEnergySetting = false;
            IsVisibleDefibType = false;
            IsVisibleHr = false;
            IsVisiblePacingMode = false;
            IsVisibleCompressionRate = false;
            IsVisibleMechanicalType = false;
            // Matches on Display text rather than Value, because the switch below also compares
            // FIELD3 as text. For example, FIELD3 "CPR" matches the entry displayed as "CPR".
            LookupValue cardiac_action = LookupsRequired[LookupStringDeclarations.CARDIACACTION].Cast<LookupValue>().FirstOrDefault(l => l.Display == TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString());
            if (cardiac_action != null)
            {

                // Internal and External Pacing show the same groups. Actions missing from this
                // switch leave everything hidden.
                switch (TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString())
                {
                    case "12-Lead EKG":
                        IsVisibleLeadChange = true;
                        break;
                    case "Cardioversion":
                        IsVisibleType = true;
                        IsVisibleEnergySetting = true;
                        break;
                    case "CPR":
                        IsVisibleMechanicalType = true;
                        break;
                    case "Defibrillation":
                        IsVisibleType = true;
                        IsVisibleEnergySetting = true;
                        IsVisibleDefibType = true;
                        break;
                    case "Internal Pacing":
                        IsVisibleEnergySetting = true;
                        IsVisibleHr = true;
                        IsVisiblePacingMode = true;
                        break;
                    case "External Pacing":
                        IsVisibleEnergySetting = true;
                        IsVisibleHr = true;
                        IsVisiblePacingMode = true;
                        break;
                    case "Mechanical CPR":
                        IsVisibleMechanicalType = true;
                        IsVisibleCompressionRate = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Returns "4500" when the services column PR_COMPLICATION_DEFAULT holds a non-empty value
        /// that converts to 1, and an empty string otherwise. For example, 1 gives "4500", while 0
        /// or an empty value gives "".
        /// </summary>
        private string GetComplicationDefaultValue()
        {
            string complicationDefaultValue = string.Empty;

            var compDefaultObj = TablesRequired[TableStringDeclarations.SERVICES]["PR_COMPLICATION_DEFAULT"];

            if (!string.IsNullOrEmpty(compDefaultObj.ToSafeString()) && (Convert.ToInt32(compDefaultObj) == 1))
            {
                complicationDefaultValue = _compValue.ToSafeString();
            }

            return complicationDefaultValue;
        }

        /// <summary>
        /// Clears the FIELD values that do not belong to the current action and refills the lists
        /// that do; it runs once per reset of _isLookupUpdated. Where a case compares
        /// GetOriginalValue(FIELD3) with the current FIELD3, values saved for the same action
        /// survive: reopening a saved record keeps its settings, while switching action clears
        /// them. FIELD1, FIELD2 and FIELD8 are cleared in every case. FIELD7 is kept when it has
        /// text and otherwise set to an empty string, except for CPR, which always clears it.
        /// </summary>
        private void UpdateCardiacLookup()
        {
            if ((TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString()) != null &&
            !_isLookupUpdated)
            {
                switch (TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString())
                {
                    case "12-Lead EKG":
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD1] = string.Empty;
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD2] = string.Empty;
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD4] = string.Empty;
                        // For 12-Lead EKG, only the lead selection in FIELD5 is kept when the
                        // action is unchanged; FIELD6 is cleared even then.
                        if (!TablesRequired[TableStringDeclarations.PR_PROCEDURES].GetOriginalValue(ColumnStringDeclarations.FIELD3).ToSafeString().Equals(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString()))
                        {
                            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5] = string.Empty;
                        }
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD6] = string.Empty;
                        if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD7]?.ToString()))
                        {
                            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD7] = string.Empty;
                        }

                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD8] = string.Empty;
                        break;
                    case "Cardioversion":
                        // Cardioversion uses the cardioversion type list for CARDIACTYPE and the
                        // age-based energy list. Both lists are cleared first so that repeated
                        // calls do not duplicate entries.
                        LookupsRequired[LookupStringDeclarations.CARDIACTYPE].Clear();
                        LookupsRequired[LookupStringDeclarations.CARDIACTYPE].AddRange(_lookupService.GetLookupFor(LookupStringDeclarations.CARDIACCARDIOVERSIONTYPE));
                        LookupsRequired[LookupStringDeclarations.CARDIACENERGYSETTING].Clear();
                        GetDefibCardiacEnergySetting();
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD1] = string.Empty;
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD2] = string.Empty;
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD4] = string.Empty;
                        // FIELD5 (energy) and FIELD6 (type) are kept only when the action is
                        // unchanged. FIELD4 is always cleared, because neither FIELD4 list (defib
                        // type or HR) is made visible for cardioversion.
                        if (!TablesRequired[TableStringDeclarations.PR_PROCEDURES].GetOriginalValue(ColumnStringDeclarations.FIELD3).ToSafeString().Equals(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString()))
                        {
                            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5] = string.Empty;
                            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD6] = string.Empty;
                        }
                        if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD7]?.ToString()))
                        {
                            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD7] = string.Empty;
                        }
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD8] = string.Empty;
                        break;
                    case "CPR":
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD1] = string.Empty;
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD2] = string.Empty;
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD4] = string.Empty;
                        if (!TablesRequired[TableStringDeclarations.PR_PROCEDURES].GetOriginalValue(ColumnStringDeclarations.FIELD3).ToSafeString().Equals(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString()))
                        {
                            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5] = string.Empty;
                        }
                        // CPR clears FIELD6 and FIELD7 unconditionally and keeps only FIELD5, the
                        // CPR type, when the action is unchanged; the CPR type list is then
                        // reloaded.
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD6] = string.Empty;
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD7] = string.Empty;
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD8] = string.Empty;
                        LookupsRequired[LookupStringDeclarations.CARDIACCPRTYPE].Clear();
                        LookupsRequired[LookupStringDeclarations.CARDIACCPRTYPE].AddRange(new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.CARDIACCPRTYPE)));
                        break;
                    case "Defibrillation":
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD1] = string.Empty;
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD2] = string.Empty;
                        // Defibrillation uses FIELD4 (defib type), FIELD5 (energy) and FIELD6
                        // (type), so all three survive when the action is unchanged.
                        if (!TablesRequired[TableStringDeclarations.PR_PROCEDURES].GetOriginalValue(ColumnStringDeclarations.FIELD3).ToSafeString().Equals(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString()))
                        {
                            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD4] = string.Empty;
                            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5] = string.Empty;
                            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD6] = string.Empty;
                        }
                        if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD7]?.ToString()))
                        {
                            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD7] = string.Empty;
                        }
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD8] = string.Empty;
                        LookupsRequired[LookupStringDeclarations.CARDIACTYPE].Clear();
                        // Defibrillation reads the same cardioversion type list that Cardioversion
                        // does.
                        LookupsRequired[LookupStringDeclarations.CARDIACTYPE].AddRange(new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.CARDIACCARDIOVERSIONTYPE)));
                        LookupsRequired[LookupStringDeclarations.CARDIACENERGYSETTING].Clear();
                        GetDefibCardiacEnergySetting();
                        break;
                    case "Internal Pacing":
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD1] = string.Empty;
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD2] = string.Empty;
                        // The energy setting in FIELD5 is cleared on any action change, because
                        // each pacing action has its own energy list. HR (FIELD4) and pacing mode
                        // (FIELD6) are kept when coming from External Pacing. For example, a
                        // record loaded as External Pacing and switched to Internal Pacing loses
                        // FIELD5 but keeps FIELD4 and FIELD6.
                        if (!TablesRequired[TableStringDeclarations.PR_PROCEDURES].GetOriginalValue(ColumnStringDeclarations.FIELD3).ToSafeString().Equals(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString()))
                        {
                            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5] = string.Empty;
                            if (!TablesRequired[TableStringDeclarations.PR_PROCEDURES].GetOriginalValue(ColumnStringDeclarations.FIELD3).ToSafeString().Equals("External Pacing"))
                            {
                                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD4] = string.Empty;
                                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD6] = string.Empty;
                            }
                        }
                        if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD7]?.ToString()))
                        {
                            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD7] = string.Empty;
                        }
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD8] = string.Empty;
                        LookupsRequired[LookupStringDeclarations.CARDIACENERGYSETTING].Clear();
                        LookupsRequired[LookupStringDeclarations.CARDIACENERGYSETTING].AddRange(new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.CARDIACENERGYSETTINGFORINTERNALPACING)));
                        break;
                    case "External Pacing":
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD1] = string.Empty;
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD2] = string.Empty;
                        if (!TablesRequired[TableStringDeclarations.PR_PROCEDURES].GetOriginalValue(ColumnStringDeclarations.FIELD3).ToSafeString().Equals(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString()))
                        {
                            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5] = string.Empty;
                            // Mirror of the Internal Pacing case: HR and pacing mode survive a
                            // switch from Internal Pacing.
                            if (!TablesRequired[TableStringDeclarations.PR_PROCEDURES].GetOriginalValue(ColumnStringDeclarations.FIELD3).ToSafeString().Equals("Internal Pacing"))
                            {
                                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD4] = string.Empty;
                                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD6] = string.Empty;
                            }
                        }
                        if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD7]?.ToString()))
                        {
                            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD7] = string.Empty;
                        }
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD8] = string.Empty;
                        LookupsRequired[LookupStringDeclarations.CARDIACENERGYSETTING].Clear();
                        LookupsRequired[LookupStringDeclarations.CARDIACENERGYSETTING].AddRange(new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.CARDIACENERGYSETTINGFOREXTERNALPACING)));
                        break;
                    case "Mechanical CPR":
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD1] = string.Empty;
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD2] = string.Empty;
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD4] = string.Empty;
                        // Mechanical CPR keeps the CPR type (FIELD5) and compression rate (FIELD6)
                        // only when the action is unchanged, and it loads the mechanical CPR type
                        // list into CARDIACCPRTYPE.
                        if (!TablesRequired[TableStringDeclarations.PR_PROCEDURES].GetOriginalValue(ColumnStringDeclarations.FIELD3).ToSafeString().Equals(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString()))
                        {
                            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5] = string.Empty;
                            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD6] = string.Empty;
                        }
                        if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD7]?.ToString()))
                        {
                            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD7] = string.Empty;
                        }
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD8] = string.Empty;
                        LookupsRequired[LookupStringDeclarations.CARDIACCPRTYPE].Clear();
                        LookupsRequired[LookupStringDeclarations.CARDIACCPRTYPE].AddRange(new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.CARDIACMECHANICALCPRTYPE)));
                        break;
                    // Any other action, including an empty one, clears FIELD1, FIELD2, FIELD4,
                    // FIELD5, FIELD6 and FIELD8 whatever the loaded action was, and keeps FIELD7
                    // only if it has text.
                    default:
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD1] = string.Empty;
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD2] = string.Empty;
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD4] = string.Empty;
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5] = string.Empty;
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD6] = string.Empty;
                        if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD7]?.ToString()))
                        {
                            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD7] = string.Empty;
                        }
                        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD8] = string.Empty;
                        break;
                }
                // Set so that a later call does nothing until OnActionChanged clears the flag
                // again.
                _isLookupUpdated = true;
            }
        }

        /// <summary>
        /// Appends energy choices to CARDIACENERGYSETTING, which callers clear first, choosing the
        /// list by patient age. With no PT_MAIN row, age counts as 0, and an age of 18 or less
        /// selects the lookup list for 18 and below. For example, age 18 gets the lookup list and
        /// age 19 gets the fixed list from 50 to 360 Joules.
        /// </summary>
        void GetDefibCardiacEnergySetting()
        {
            if ((TablesRequired[TableStringDeclarations.PT_MAIN] != null ? Convert.ToInt32(TablesRequired[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.AGE]) : 0) <= 18)
            {
                LookupsRequired[LookupStringDeclarations.CARDIACENERGYSETTING].AddRange(new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.CARDIACENERGYSETTINGFOR18ANDBELOW)));
                // The pass covers every lookup, not only the energy list. Any entry whose value is
                // the text "&lt;5" is shown as "<5 Joules".
                foreach (KeyValuePair<string, ObservableCollection<object>> pair in LookupsRequired)
                {
                    for (int i = 0; i < pair.Value.Count; i++)
                    {
                        // Every entry in every lookup list must be a LookupValue at this point, or
                        // this cast throws.
                        if (((LookupValue)pair.Value[i]).Value.ToSafeString() == "&lt;5")
                        {
                            ((LookupValue)pair.Value[i]).Display = "<5 Joules";
                        }
                    }
                }
            }
            else
            {
                // Adult choices are a fixed list: a blank entry with a null value, then 50 to 360
                // Joules, each valued by its joule count.
                LookupsRequired[LookupStringDeclarations.CARDIACENERGYSETTING].AddRange(new List<LookupValue>
                {
                    new LookupValue { Display = "", Value = null },
                    new LookupValue { Display = "50 Joules", Value = 50 },
                    new LookupValue { Display = "100 Joules", Value = 100 },
                    new LookupValue { Display = "120 Joules", Value = 120 },
                    new LookupValue { Display = "150 Joules", Value = 150 },
                    new LookupValue { Display = "200 Joules", Value = 200 },
                    new LookupValue { Display = "300 Joules", Value = 300 },
                    new LookupValue { Display = "360 Joules", Value = 360 }
                });
            }
        }

        #endregion

    }
}
