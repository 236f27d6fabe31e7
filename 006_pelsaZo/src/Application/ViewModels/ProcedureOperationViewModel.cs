/*
 * Backs the "Operations" procedure editor for a chart: it loads procedure, complication,
 * safety-brief and Joint Commission time-out rows for the selected event and PRID, then exposes
 * them and their lookups to the view. The constructor does the setup in a fixed order: tables,
 * then lookups, then bindings, then checkbox state. RegisterLookups reads the procedures row, and
 * ShowHideControls reads the rows and lookups, so tables must be registered before either. Changes
 * to the procedures row's FIELD3 column (the selected actions) call ShowHideControls again.
 * SaveProcedure writes the procedures row first, then complications, the safety brief and the
 * time-out checklist through the vital service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using pelsaZo.Application.Helpers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// View model for one operation entry; it fills the base class's TablesRequired and
    /// LookupsRequired maps and reads and writes rows through them by table and column name.
    /// </summary>
    public class ProcedureOperationViewModel : ProcedureBaseViewModel
    {
        #region Private fields

        private bool _isTimeOutVisible;
        private bool _isSafetyBriefVisible;

        private bool _isHearingPrecautionsVisible;
        private bool _isEnvironmentalVisible;
        private bool _isPediStretcherVisible;
        private bool _isSafetyRestraintsVisible;
        private bool _isSeizurePrecautionsVisible;
        private bool _isLoadedColdVisible;
        private bool _isLoadHotVisible;
        private bool _isOffloadColdVisible;
        private bool _isOffloadHotVisible;
        private bool _isPatientMonitoringVisible;
        private bool _isJointCommissionTimeOutChecked;

        private bool _isSafetyBriefChecked;

        private bool _isRightPatientChecked;
        private bool _isRightProcedureChecked;
        private bool _isRightConsentChecked;
        private bool _isRightSiteChecked;
        private bool _isRightPositionChecked;
        private bool _isCompleteChecked;
        private bool _isOperationCodeVisible;

        /// <summary>
        /// Supplies the lookup lists that RegisterLookups loads and the operation-code count that
        /// ShowHideControls checks.
        /// </summary>
        private readonly ILookupService _lookupService;
        /// <summary>
        /// Loads and saves every row this view model edits, including the crew-ID and data-point
        /// sources.
        /// </summary>
        private readonly IVitalService _vitalService;
        /// <summary>
        /// Supplies the PRID and SelectedEventId that key every row loaded and saved here; a
        /// SelectedEventId of 0 makes RegisterTables stamp the current time as the procedure date.
        /// </summary>
        private readonly ChartDetails _chartDetails;

        /// <summary>
        /// Holds the complications stored for the event and PRID, loaded once in RegisterTables;
        /// its COMPLICATION column is joined into the initial selection and split again on save.
        /// </summary>
        private DataTable _allComplicationsTable;
        /// <summary>
        /// Holds the time-out checklist rows stored for the event and PRID, loaded once in
        /// RegisterTables; their ID column (1 to 6) sets the six checklist flags, and their keys
        /// are deleted on every save.
        /// </summary>
        private DataTable _allOperationTimeOutTable;

        private Dictionary<string, TableRow> _tables = new Dictionary<string, TableRow>();

        /// <summary>
        /// Maps each required lookup key to the lookup name it is fetched under; RegisterLookups
        /// upper-cases both sides, and key and name are the same in every entry here.
        /// </summary>
        private readonly Dictionary<string, string> _lookupsRequired = new Dictionary<string, string>
        {
            { LookupStringDeclarations.OPERATIONACTION, LookupStringDeclarations.OPERATIONACTION },
            { LookupStringDeclarations.OPERATIONTIMEOUT, LookupStringDeclarations.OPERATIONTIMEOUT },
            { LookupStringDeclarations.OPERATIONWEIGHTTYPE, LookupStringDeclarations.OPERATIONWEIGHTTYPE },
            { LookupStringDeclarations.OPERATIONPROCODE, LookupStringDeclarations.OPERATIONPROCODE },
            { LookupStringDeclarations.COMPLICATIONS, LookupStringDeclarations.COMPLICATIONS },
            { LookupStringDeclarations.RESPONSE, LookupStringDeclarations.RESPONSE },
            { LookupStringDeclarations.ROLEPERFORMED, LookupStringDeclarations.ROLEPERFORMED },
            { LookupStringDeclarations.SUCCESSFUL, LookupStringDeclarations.SUCCESSFUL },
        };

        /// <summary>
        /// Complication value that GetComplicationDefaultValue returns, as the string "4500", when
        /// the services default flag is 1.
        /// </summary>
        private const int _compValue = 4500;

        #endregion

        #region Properties

        public bool IsSafetyBriefVisible
        {
            get
            {
                return _isSafetyBriefVisible;
            }
            set
            {
                _isSafetyBriefVisible = value;
                RaisePropertyChanged(@"IsSafetyBriefVisible");
            }
        }

        /// <summary>
        /// Set from FIELD3 in ShowHideControls, and it decides whether SaveProcedure writes
        /// time-out rows after it deletes the stored ones.
        /// </summary>
        public bool IsJointCommissionTimeOutChecked
        {
            get
            {
                return _isJointCommissionTimeOutChecked;
            }
            set
            {
                _isJointCommissionTimeOutChecked = value;
                RaisePropertyChanged(@"IsJointCommissionTimeOutChecked");
            }
        }

        /// <summary>
        /// Set from FIELD3 in ShowHideControls, and it decides whether SaveProcedure saves the
        /// safety-brief row or deletes it.
        /// </summary>
        public bool IsSafetyBriefChecked
        {
            get
            {
                return _isSafetyBriefChecked;
            }
            set
            {
                _isSafetyBriefChecked = value;
                RaisePropertyChanged(@"IsSafetyBriefChecked");
            }
        }

        /// <summary>
        /// Checklist flag stored as a time-out row with ID 1; GetOperationTimeOutVisibility reads
        /// it from stored rows and SaveOperationsJcTimeOut writes it back.
        /// </summary>
        public bool IsRightPatientChecked
        {
            get
            {
                return _isRightPatientChecked;
            }
            set
            {
                _isRightPatientChecked = value;
                RaisePropertyChanged(@"IsRightPatientChecked");
            }
        }

        /// <summary>
        /// Checklist flag stored as a time-out row with ID 2.
        /// </summary>
        public bool IsRightProcedureChecked
        {
            get
            {
                return _isRightProcedureChecked;
            }

            set
            {
                _isRightProcedureChecked = value;
                RaisePropertyChanged(@"IsRightProcedureChecked");
            }
        }

        /// <summary>
        /// Checklist flag stored as a time-out row with ID 3.
        /// </summary>
        public bool IsRightConsentChecked
        {
            get
            {
                return _isRightConsentChecked;
            }
            set
            {
                _isRightConsentChecked = value;
                RaisePropertyChanged(@"IsRightConsentChecked");
            }
        }

        /// <summary>
        /// Checklist flag stored as a time-out row with ID 4.
        /// </summary>
        public bool IsRightSiteChecked
        {
            get
            {
                return _isRightSiteChecked;
            }
            set
            {
                _isRightSiteChecked = value;
                RaisePropertyChanged(@"IsRightSiteChecked");
            }
        }

        /// <summary>
        /// Checklist flag stored as a time-out row with ID 5.
        /// </summary>
        public bool IsRightPositionChecked
        {
            get
            {
                return _isRightPositionChecked;
            }
            set
            {
                _isRightPositionChecked = value;
                RaisePropertyChanged(@"IsRightPositionChecked");
            }
        }

        /// <summary>
        /// Checklist flag stored as a time-out row with ID 6.
        /// </summary>
        public bool IsCompleteChecked
        {
            get
            {
                return _isCompleteChecked;
            }
            set
            {
                _isCompleteChecked = value;
                RaisePropertyChanged(@"IsCompleteChecked");
            }
        }

        /// <summary>
        /// True only when the services row enables procedure codes and the operation-code lookup
        /// holds more than one entry.
        /// </summary>
        public bool IsOperationCodeVisible
        {
            get
            {
                return _isOperationCodeVisible;
            }
            set
            {
                _isOperationCodeVisible = value;
                RaisePropertyChanged(@"IsOperationCodeVisible");
            }
        }

        #endregion

        #region Constructor

        public ProcedureOperationViewModel(ILookupService lookupService,
                                           IVitalService vitalService,
                                           ChartDetails chartDetails)
        {
            _lookupService = lookupService;
            _vitalService = vitalService;
            _chartDetails = chartDetails;

            // Registration order matters: lookups read the procedures row, bindings need both
            // tables and lookups, and ShowHideControls needs all of them.
            RegisterTables();
            RegisterLookups();
            RegisterProperties();
            RegisterAttachedLookup();
            ShowHideControls();
            // Both arguments are null here, so this call has no effect: OnActionChanged only acts
            // when a source or event args are given.
            OnActionChanged(null, null);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Saves the whole entry; vitalsTable must be the vitals row for this event, since the
        /// procedure row takes its EVENTID and DT from it.
        /// </summary>
        public override void SaveProcedure(object vitalsTable)
        {
            // An empty complication selection is replaced by the services default, which may
            // itself be an empty string.
            if (string.IsNullOrWhiteSpace(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString()))
            {
                TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = GetComplicationDefaultValue();
            }
            // The multi-selected actions in FIELD3 are stored comma-separated, so any semicolons
            // become commas, e.g. "A;B" becomes "A,B".
            if (!string.IsNullOrWhiteSpace(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString()))
            {
                var comma = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString();
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3] = comma.Replace(';', ',');
            }
            // If vitalsTable is not a TableRow, the cast yields null and the next two reads go
            // through a null row.
            TablesRequired[TableStringDeclarations.PR_VITALS] = vitalsTable as TableRow;

            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.EVENTID] =
                TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.EVENTID];

            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] =
                TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.DT];

            // Marks the row as an Operations procedure, whatever the loaded row held.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PROCEDURE] =
                StringDeclarations.Operations;

            // The stored comment is the user's text, a space, then the comment generated from the
            // procedures row, so an empty user comment leaves a leading space.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.COMMENTS] =
                $"{TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.USER_COMMENTS].ToSafeString()} {CommentGenerator.GetOperationsComment(TablesRequired[TableStringDeclarations.PR_PROCEDURES])}";

            // The procedures row is saved before complications, the safety brief and time-outs,
            // which are written afterwards through the same vital service.
            _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_PROCEDURES],
               TableStringDeclarations.PR_PROCEDURES,
               ColumnStringDeclarations.SQL_PR_PROCEDURES_ID,
               ColumnStringDeclarations.SQL_PR_PROCEDURES_ID);

            // Builds the list from _allComplicationsTable, the copy loaded in RegisterTables,
            // split on the string delimiter with empty entries dropped.
            var complicationArray = ProcedureHelpers.GetTableColumnConcatenatedString(_allComplicationsTable, ColumnStringDeclarations.COMPLICATION)
                                                .Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);

            SaveComplicationsDetails(complicationArray, _allComplicationsTable, _vitalService);

            // The safety brief is saved only while its action is selected in FIELD3; otherwise, if
            // the registered safety-brief table property is set, the stored row is deleted.
            if (IsSafetyBriefChecked)
            {
                TablesRequired[TableStringDeclarations.PR_SAFETYBRIEF][ColumnStringDeclarations.EVENTID] = _chartDetails.SelectedEventId;
                TablesRequired[TableStringDeclarations.PR_SAFETYBRIEF][ColumnStringDeclarations.PRID] = _chartDetails.PRID;

                _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_SAFETYBRIEF],
                    TableStringDeclarations.PR_SAFETYBRIEF,
                    ColumnStringDeclarations.SQL_PR_SAFETYBRIEF_ID,
                    ColumnStringDeclarations.SQL_PR_SAFETYBRIEF_ID);
            }
            else if (Tables[TableStringDeclarations.PR_SAFETYBRIEF] != null)
            {
                // Runs when the safety-brief action is not selected.
                _vitalService.DeleteSafetyBrief(TablesRequired[TableStringDeclarations.PR_SAFETYBRIEF]);
            }

            // Every stored time-out row is deleted first and the checked items are then inserted
            // again, so the stored set matches the current checkboxes; clearing unchecked items
            // depends on this delete running even when the time-out action is off.
            DeleteOperationJcTimeOut();
            if (IsJointCommissionTimeOutChecked)
            {
                SaveOperationsJcTimeOut();
            }
        }

        /// <summary>
        /// Rolls back each edited row to its accepted state; the vitals row is left alone, and the
        /// result is always true.
        /// </summary>
        public override bool RemoveProcedure()
        {
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].RejectChanges();
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS].RejectChanges();
            TablesRequired[TableStringDeclarations.PR_SAFETYBRIEF].RejectChanges();
            TablesRequired[TableStringDeclarations.PR_JC_TIMEOUT].RejectChanges();
            return true;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Loads every row for the selected event and PRID into TablesRequired, then publishes each
        /// one as a table property.
        /// </summary>
        protected override void RegisterTables()
        {
            var prid = _chartDetails.PRID;
            var eventId = _chartDetails.SelectedEventId;

            // Loads the editable row for this event and the selected procedure, and stamps it with
            // the chart's PRID.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES] = _vitalService.GetEditableProcedures(eventId, _chartDetails.SelectedProcedure.ToSafeString());

            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID] = prid;

            // An event ID of 0 stands for an entry with no event yet, so the date is set to now.
            if (eventId == 0)
            {
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = DateTime.Now;
            }

            // Accepting here makes the PRID and default date part of the baseline that
            // RemoveProcedure's RejectChanges returns to.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].AcceptChanges();

            TablesRequired[TableStringDeclarations.TB_DATAPOINTS] = _vitalService.DataPoints;
            TablesRequired[TableStringDeclarations.TB_DATAPOINTS].AcceptChanges();

            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.Services;
            TablesRequired[TableStringDeclarations.SERVICES].AcceptChanges();

            // The complications row gets the same PRID and accept step as the procedures row.
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS] = _vitalService.GetEditableComplications(eventId, prid);
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.PRID] = prid;
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS].AcceptChanges();
            // The stored complications are joined into one delimited string to seed the
            // multi-select; if that string is blank, the services default is used instead.
            _allComplicationsTable = _vitalService.GetComplications(_chartDetails.SelectedEventId, _chartDetails.PRID);
            var complication = ProcedureHelpers.GetTableColumnConcatenatedString(_allComplicationsTable, ColumnStringDeclarations.COMPLICATION);
            // This value is set after AcceptChanges, so it stays a pending change that
            // RejectChanges in RemoveProcedure would undo.
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = string.IsNullOrWhiteSpace(complication) ? GetComplicationDefaultValue() : complication;

            TablesRequired[TableStringDeclarations.PR_SAFETYBRIEF] = _vitalService.GetEditableSafetyBrief(eventId, prid);

            // The time-out row is loaded as a schema row that SaveOperationsJcTimeOut and
            // DeleteOperationJcTimeOut refill for each call.
            TablesRequired[TableStringDeclarations.PR_JC_TIMEOUT] = _vitalService.GetJCTimeOutSchema(eventId, prid);

            _allOperationTimeOutTable = _vitalService.GetEditableJCTimeOut(eventId, prid);

            // Each entry of TablesRequired becomes a table property under the same key.
            TablesRequired.ForEach(t => Tables.AddTableProperty(t.Key, t.Value));
        }

        /// <summary>
        /// Fills LookupsRequired and, only when a procedures row was loaded, publishes every lookup
        /// as a property.
        /// </summary>
        protected override void RegisterLookups()
        {
            // Keys and lookup names are upper-cased before use, so lookups are stored under
            // upper-case keys.
            _lookupsRequired.ForEach(l => LookupsRequired.Add(l.Key.ToUpper(), new System.Collections.ObjectModel.ObservableCollection<object>(_lookupService.GetLookupFor(l.Value.ToUpper()))));

            // The crew, authorization and publishing steps all need the procedures row, so with no
            // row none of the lookups are published.
            if (TablesRequired[TableStringDeclarations.PR_PROCEDURES] != null)
            {
                LookupsRequired.Add(LookupStringDeclarations.CREWID, new System.Collections.ObjectModel.ObservableCollection<object>(_vitalService.GetProcedureCrewId(_chartDetails.PRID)));

                // The authorization list starts with a blank entry whose Value is null, so an
                // empty choice is possible; the filtered list for this PRID follows, then all
                // authorization names sorted by NAME.
                LookupsRequired.Add(LookupStringDeclarations.AUTHORIZATION, new System.Collections.ObjectModel.ObservableCollection<object>() { new LookupValue() { Display = "", Value = null } });
                LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new System.Collections.ObjectModel.ObservableCollection<object>(_lookupService.GetFilteredLookupFor(LookupStringDeclarations.AUTHORIZATION, TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID])));
                LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new System.Collections.ObjectModel.ObservableCollection<object>(_lookupService.GetLookupFromQuery("select NAME as Display, ID as value from TB_PRPROCEDURE_AUTH order by NAME")));

                // Publishing happens after the procedure-dependent lookups are added, so those
                // lookups are included.
                LookupsRequired.ForEach(l => Lookups.AddLookupsProperty(l.Key, l.Value));
            }
        }

        protected override void RegisterCommands()
        {
        }

        protected override void RegisterProperties()
        {
        }

        /// <summary>
        /// Binds each lookup to the column that stores the user's choice: two multi-selects
        /// (actions in FIELD3, complications) and the rest as combo boxes.
        /// </summary>
        protected override void RegisterAttachedLookup()
        {
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROCEDURES, "OPERATIONACTIONVALUE", LookupStringDeclarations.OPERATIONACTION, ColumnStringDeclarations.FIELD3);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "CREWIDVALUE", LookupStringDeclarations.CREWID, ColumnStringDeclarations.ID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "SUCCESSFULVALUE", LookupStringDeclarations.SUCCESSFUL, ColumnStringDeclarations.S);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_SAFETYBRIEF, PropertyStringDeclarations.WEIGHT_TYPEVALUE, LookupStringDeclarations.OPERATIONWEIGHTTYPE, ColumnStringDeclarations.WEIGHT_TYPE);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "OPERATIONCODEVALUE", LookupStringDeclarations.OPERATIONPROCODE, ColumnStringDeclarations.NEMSIS3);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "AUTHORIZATIONVALUE", LookupStringDeclarations.AUTHORIZATION, ColumnStringDeclarations.CONSULT_EVENTID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "RESPONSEVALUE", LookupStringDeclarations.RESPONSE, ColumnStringDeclarations.RESPONSE);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "ROLEPERFORMEDVALUE", LookupStringDeclarations.ROLEPERFORMED, ColumnStringDeclarations.ROLE_PERFORMED);
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROC_COMPLICATIONS, "COMPLICATIONSVALUE", LookupStringDeclarations.COMPLICATIONS, ColumnStringDeclarations.COMPLICATION);
            // Any change to FIELD3 calls OnActionChanged, which recomputes the checkboxes that
            // depend on the selected actions.
            AddWeakEventListener(TablesRequired[TableStringDeclarations.PR_PROCEDURES], OnActionChanged, ColumnStringDeclarations.FIELD3);
        }

        /// <summary>
        /// Derives the checkbox and visibility state from FIELD3, the services row and the lookups;
        /// isSourceChanged is true when a FIELD3 change triggered the call.
        /// </summary>
        private void ShowHideControls(bool isSourceChanged = false)
        {
            var actions = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString();
            // This is a substring test on the action string, so any action text containing the
            // time-out value sets the flag.
            IsJointCommissionTimeOutChecked = actions.Contains(ColumnStringDeclarations.TimeOut);

            // Stored checklist items are loaded only on the first call; when the user changes
            // actions, the six checklist flags keep their current values.
            if (IsJointCommissionTimeOutChecked && !isSourceChanged)
            {
                GetOperationTimeOutVisibility();
            }

            IsSafetyBriefChecked = actions.Contains(ColumnStringDeclarations.SafetyBrief);

            if (IsSafetyBriefChecked)
            {
                // Once the safety-brief action is selected, an empty weight type defaults to the
                // lookup entry whose value is "k", or to null if the lookup has no such entry.
                if (string.IsNullOrWhiteSpace(TablesRequired[TableStringDeclarations.PR_SAFETYBRIEF][ColumnStringDeclarations.WEIGHT_TYPE].ToSafeString()))
                {
                    TablesRequired[TableStringDeclarations.PR_SAFETYBRIEF][ColumnStringDeclarations.WEIGHT_TYPE] = LookupsRequired[LookupStringDeclarations.OPERATIONWEIGHTTYPE].Cast<LookupValue>().FirstOrDefault(l => l.Value.ToSafeString() == "k")?.Value;
                }
            }

            // Procedure codes show only when the services flag is "1" and the operation-code
            // lookup, fetched again here, has more than one entry; e.g. "1" with one entry still
            // hides them.
            bool showProcedureCodes = TablesRequired[TableStringDeclarations.SERVICES][ColumnStringDeclarations.SHOW_PG8_V3_PROCEDURES].ToSafeString() == "1"
                                   && _lookupService.GetLookupFor(LookupStringDeclarations.OPERATIONPROCODE).Count() > 1;


            IsOperationCodeVisible = showProcedureCodes
                                   ? true
                                   : false;
        }

        /// <summary>
        /// Clears all six checklist flags, then sets one flag per stored row whose ID is "1" to
        /// "6"; other IDs are ignored.
        /// </summary>
        private void GetOperationTimeOutVisibility()
        {
            IsRightPatientChecked = false;
            IsRightProcedureChecked = false;
            IsRightConsentChecked = false;
            IsRightSiteChecked = false;
            IsRightPositionChecked = false;
            IsCompleteChecked = false;

            if (_allOperationTimeOutTable.Rows.Count > 0)
            {
                for (int i = 0; i < _allOperationTimeOutTable.Rows.Count; i++)
                {
                    var dr = _allOperationTimeOutTable.Rows[i];
                    if (dr[ColumnStringDeclarations.ID] != null)
                    {
                        // For example, stored rows with IDs 2 and 6 check only right procedure and
                        // complete.
                        switch (dr[ColumnStringDeclarations.ID].ToSafeString())
                        {
                            case "1": IsRightPatientChecked = true; break;
                            case "2": IsRightProcedureChecked = true; break;
                            case "3": IsRightConsentChecked = true; break;
                            case "4": IsRightSiteChecked = true; break;
                            case "5": IsRightPositionChecked = true; break;
                            case "6": IsCompleteChecked = true; break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one time-out row per checked item by reusing the single schema row and changing
        /// only its ID; e.g. right patient and right site checked gives two saves, with IDs 1 and
        /// 4.
        /// </summary>
        private void SaveOperationsJcTimeOut()
        {
            TablesRequired[TableStringDeclarations.PR_JC_TIMEOUT][ColumnStringDeclarations.EVENTID] = _chartDetails.SelectedEventId;
            TablesRequired[TableStringDeclarations.PR_JC_TIMEOUT][ColumnStringDeclarations.PRID] = _chartDetails.PRID;

            if (IsRightPatientChecked)
            {
                // The key column is cleared before each save because this same row carries keys
                // from DeleteOperationJcTimeOut and from the previous save.
                TablesRequired[TableStringDeclarations.PR_JC_TIMEOUT][ColumnStringDeclarations.SQL_PR_JC_TIMEOUT_ID] = null;
                TablesRequired[TableStringDeclarations.PR_JC_TIMEOUT][ColumnStringDeclarations.ID] = 1;

                _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_JC_TIMEOUT],
                     TableStringDeclarations.PR_JC_TIMEOUT,
                     ColumnStringDeclarations.SQL_PR_JC_TIMEOUT_ID,
                     ColumnStringDeclarations.SQL_PR_JC_TIMEOUT_ID);
            }

            if (IsRightProcedureChecked)
            {
                TablesRequired[TableStringDeclarations.PR_JC_TIMEOUT][ColumnStringDeclarations.SQL_PR_JC_TIMEOUT_ID] = null;
                TablesRequired[TableStringDeclarations.PR_JC_TIMEOUT][ColumnStringDeclarations.ID] = 2;

                _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_JC_TIMEOUT],
                     TableStringDeclarations.PR_JC_TIMEOUT,
                     ColumnStringDeclarations.SQL_PR_JC_TIMEOUT_ID,
                     ColumnStringDeclarations.SQL_PR_JC_TIMEOUT_ID);
            }

            if (IsRightConsentChecked)
            {
                TablesRequired[TableStringDeclarations.PR_JC_TIMEOUT][ColumnStringDeclarations.SQL_PR_JC_TIMEOUT_ID] = null;
                TablesRequired[TableStringDeclarations.PR_JC_TIMEOUT][ColumnStringDeclarations.ID] = 3;

                _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_JC_TIMEOUT],
                     TableStringDeclarations.PR_JC_TIMEOUT,
                     ColumnStringDeclarations.SQL_PR_JC_TIMEOUT_ID,
                     ColumnStringDeclarations.SQL_PR_JC_TIMEOUT_ID);
            }

            if (IsRightSiteChecked)
            {
                TablesRequired[TableStringDeclarations.PR_JC_TIMEOUT][ColumnStringDeclarations.SQL_PR_JC_TIMEOUT_ID] = null;
                TablesRequired[TableStringDeclarations.PR_JC_TIMEOUT][ColumnStringDeclarations.ID] = 4;

                _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_JC_TIMEOUT],
                     TableStringDeclarations.PR_JC_TIMEOUT,
                     ColumnStringDeclarations.SQL_PR_JC_TIMEOUT_ID,
                     ColumnStringDeclarations.SQL_PR_JC_TIMEOUT_ID);
            }

            if (IsRightPositionChecked)
            {
                TablesRequired[TableStringDeclarations.PR_JC_TIMEOUT][ColumnStringDeclarations.SQL_PR_JC_TIMEOUT_ID] = null;
                TablesRequired[TableStringDeclarations.PR_JC_TIMEOUT][ColumnStringDeclarations.ID] = 5;

                _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_JC_TIMEOUT],
                     TableStringDeclarations.PR_JC_TIMEOUT,
                     ColumnStringDeclarations.SQL_PR_JC_TIMEOUT_ID,
                     ColumnStringDeclarations.SQL_PR_JC_TIMEOUT_ID);
            }

            if (IsCompleteChecked)
            {
                TablesRequired[TableStringDeclarations.PR_JC_TIMEOUT][ColumnStringDeclarations.SQL_PR_JC_TIMEOUT_ID] = null;
                TablesRequired[TableStringDeclarations.PR_JC_TIMEOUT][ColumnStringDeclarations.ID] = 6;

                _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_JC_TIMEOUT],
                     TableStringDeclarations.PR_JC_TIMEOUT,
                     ColumnStringDeclarations.SQL_PR_JC_TIMEOUT_ID,
                     ColumnStringDeclarations.SQL_PR_JC_TIMEOUT_ID);
            }
        }

        /// <summary>
        /// Deletes each stored time-out row by copying its key into the shared schema row and
        /// passing that row to the delete call; a null or empty table deletes nothing.
        /// </summary>
        private void DeleteOperationJcTimeOut()
        {
            if (_allOperationTimeOutTable != null)
            {
                if (_allOperationTimeOutTable.Rows.Count > 0)
                {
                    foreach (DataRow dr in _allOperationTimeOutTable.Rows)
                    {
                        // Later saves reuse this row, so SaveOperationsJcTimeOut clears this key
                        // again before each insert.
                        TablesRequired[TableStringDeclarations.PR_JC_TIMEOUT][ColumnStringDeclarations.SQL_PR_JC_TIMEOUT_ID] = dr[ColumnStringDeclarations.SQL_PR_JC_TIMEOUT_ID];

                        _vitalService.DeleteJCTimeOut(TablesRequired[TableStringDeclarations.PR_JC_TIMEOUT]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns "4500" when the services column PR_COMPLICATION_DEFAULT holds 1, and an empty
        /// string when it is blank or any other number; a non-numeric value makes Convert.ToInt32
        /// throw FormatException.
        /// </summary>
        private string GetComplicationDefaultValue()
        {
            string defaultValue = string.Empty;
            object complicationDefault = TablesRequired[TableStringDeclarations.SERVICES]["PR_COMPLICATION_DEFAULT"];
            //Add default value if Procedure complication default flag is set
            if (!string.IsNullOrWhiteSpace(complicationDefault.ToSafeString()) && Convert.ToInt32(complicationDefault) == 1)
            {
                defaultValue = _compValue.ToSafeString();
            }
            return defaultValue;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Handles FIELD3 changes; with both arguments null, as in the constructor, nothing
        /// happens.
        /// </summary>
        private void OnActionChanged(object source, PropertyChangedEventArgs args)
        {
            // Passing isSourceChanged as true keeps the user's current checklist flags instead of
            // reloading them from stored rows.
            if (source != null || args != null)
            {
                ShowHideControls(isSourceChanged: true);
            }
        }

        #endregion
    }
}
