/*
 * Backs the drain procedure editor by loading an editable procedure row, a complications row and
 * service settings, building lookup lists, and exposing both to the view as dynamic table and
 * lookup properties. The constructor runs in a fixed order because each step reads what an earlier
 * one filled. The drain action in FIELD3 decides which sub-controls are visible. Its chosen
 * sub-option is held as a lookup id in an added LOOKUPVALUE column. On save that id becomes
 * lowercase display text in FIELD2, and on load GetActionValue maps the text back to the id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using pelsaZo.Application.Helpers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Common;
using pelsaZo.Data;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Procedure Drain view model
    /// </summary>
    public class ProcedureDrainViewModel : ProcedureBaseViewModel
    {
        #region Private Fields
        private bool _isVisibleSide;

        private bool _isVisibleDepth;

        private bool _isVisibleNgog;

        private bool _isVisibleFoleyColor;

        private bool _isVisibleChestTube;

        private bool _isVisibleCapped;

        /// <summary>
        /// Backs the PEG Tube checkbox; it is restored in RegisterTables when FIELD2 holds "capped"
        /// and turned back into "capped" by GetLowerCaseAction on save.
        /// </summary>
        private bool _isCappedCheck;

        private bool _isVisibleCsfColor;

        /// <summary>
        /// Complication value written when the services row has PR_COMPLICATION_DEFAULT equal to 1
        /// and no complication is chosen; GetComplicationDefaultValue returns it as the string
        /// "4500".
        /// </summary>
        private const int _compValue = 4500;

        private bool _isDrainCodeVisible;
        #endregion

        #region Private Readonly Fields

        private readonly ILookupService _lookupService;

        private readonly IVitalService _vitalService;

        private readonly ChartDetails _chartDetails;

        /// <summary>
        /// Every complication row stored for the selected event and PRID, loaded once in
        /// RegisterTables; it seeds the multi-select text and is the source SaveProcedure splits to
        /// save complication details.
        /// </summary>
        private DataTable _allComplicationsTable;

        /// <summary>
        /// Each key equals its value; RegisterLookups upper-cases both, fetching the list by value
        /// and registering it under the key, so this map is just the set of lookup names to load.
        /// </summary>
        private readonly Dictionary<string, string> _lookupsRequired = new Dictionary<string, string>
        {
            { LookupStringDeclarations.SUCCESSFUL, LookupStringDeclarations.SUCCESSFUL },
            { LookupStringDeclarations.COMPLICATIONS, LookupStringDeclarations.COMPLICATIONS },
            { LookupStringDeclarations.RESPONSE, LookupStringDeclarations.RESPONSE },
            { LookupStringDeclarations.DRAINACTION, LookupStringDeclarations.DRAINACTION },
            { LookupStringDeclarations.DRAINSIDE, LookupStringDeclarations.DRAINSIDE },
            { LookupStringDeclarations.SUCTION, LookupStringDeclarations.SUCTION },
            { LookupStringDeclarations.FOLEYCOLOR, LookupStringDeclarations.FOLEYCOLOR },
            { LookupStringDeclarations.SUCTIONCHESTTUBE, LookupStringDeclarations.SUCTIONCHESTTUBE },
            { LookupStringDeclarations.CSFCOLOR, LookupStringDeclarations.CSFCOLOR },
            { LookupStringDeclarations.DRAINPROCODE, LookupStringDeclarations.DRAINPROCODE },
            { LookupStringDeclarations.ROLEPERFORMED, LookupStringDeclarations.ROLEPERFORMED },
        };
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcedureDrainViewModel"/> class.
        /// </summary>
        /// <param name="lookupService">The lookup service.</param>
        /// <param name="vitalService">The vital service.</param>
        /// <param name="chartDetails">The chart details.</param>
        public ProcedureDrainViewModel(ILookupService lookupService, IVitalService vitalService, ChartDetails chartDetails)
        {
            // These must be assigned before RegisterTables, which calls both the vital service and
            // the chart details at once.
            _lookupService = lookupService;
            _vitalService = vitalService;
            _chartDetails = chartDetails;

            // Tables come first: ShowHideControls reads the services row, and RegisterLookups
            // reads PR_PROCEDURES to fill the authorization list and the LOOKUPVALUE column.
            RegisterTables();

            ShowHideControls();

            // Lookups must exist before RegisterAttachedLookup binds comboboxes to them, and
            // before SetDefaultActionValue reads the DRAINACTION list.
            RegisterLookups();

            RegisterAttachedLookup();

            // Passing null for both arguments sets visibility only; it does not clear the drain
            // sub-option selections restored from the stored row.
            SetDefaultActionValue();

            //Default to background viewmodel
            OnActionChanged(null, null);
        }

        #region Public properties
        /// <summary>
        /// Gets a value indicating whether this instance is d procode visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is d procode visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsDrainCodeVisible
        {
            get
            {
                return _isDrainCodeVisible;
            }

            set
            {
                // Setters in this region raise change notification without comparing values, so
                // resetting a flag that is already false in OnActionChanged still notifies the
                // view.
                _isDrainCodeVisible = value;
                RaisePropertyChanged(() => IsDrainCodeVisible);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible side.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is visible side; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisibleSide
        {
            get
            {
                return _isVisibleSide;
            }

            set
            {
                _isVisibleSide = value;
                RaisePropertyChanged(() => IsVisibleSide);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is capped check.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is capped check; otherwise, <c>false</c>.
        /// </value>
        public bool IsCappedCheck
        {
            get
            {
                return _isCappedCheck;
            }

            set
            {
                _isCappedCheck = value;
                RaisePropertyChanged(() => IsCappedCheck);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible csf color.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is visible csf color; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisibleCsfColor
        {
            get
            {
                return _isVisibleCsfColor;
            }

            set
            {
                _isVisibleCsfColor = value;
                RaisePropertyChanged(() => IsVisibleCsfColor);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible capped.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is visible capped; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisibleCapped
        {
            get
            {
                return _isVisibleCapped;
            }

            set
            {
                _isVisibleCapped = value;
                RaisePropertyChanged(() => IsVisibleCapped);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible ngog.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is visible ngog; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisibleNgog
        {
            get
            {
                return _isVisibleNgog;
            }

            set
            {
                _isVisibleNgog = value;
                RaisePropertyChanged(() => IsVisibleNgog);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible foley color.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is visible foley color; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisibleFoleyColor
        {
            get
            {
                return _isVisibleFoleyColor;
            }

            set
            {
                _isVisibleFoleyColor = value;
                RaisePropertyChanged(() => IsVisibleFoleyColor);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible chest tube.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is visible chest tube; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisibleChestTube
        {
            get
            {
                return _isVisibleChestTube;
            }

            set
            {
                _isVisibleChestTube = value;
                RaisePropertyChanged(() => IsVisibleChestTube);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible depth.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is visible depth; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisibleDepth
        {
            get
            {
                return _isVisibleDepth;
            }

            set
            {
                _isVisibleDepth = value;
                RaisePropertyChanged(() => IsVisibleDepth);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Saves Procedure.
        /// </summary>
        /// <param name="vitalsTable">The vitals table.</param>
        public override void SaveProcedure(object vitalsTable)
        {
            // An empty complication cell is replaced with the service default, which is "4500"
            // when the flag is 1 and otherwise stays empty.
            if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString()))
            {
                TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = GetComplicationDefaultValue();
            }

            // The vitals row supplies the event id and time, so it must be assigned before EVENTID
            // and DT are copied from it.
            TablesRequired[TableStringDeclarations.PR_VITALS] = vitalsTable as TableRow;
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.EVENTID] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.EVENTID];
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PROCEDURE] = StringDeclarations.Drain;
            // Stored comments are the user's text, a space, then generated drain text built from
            // the procedure and complications rows; with no user text the result begins with a
            // space.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.COMMENTS] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.USER_COMMENTS].ToSafeString()
                + " "
                + CommentGenerator.GetDrainComment(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS], StringDeclarations.Drain);
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.DT];
            // Stores the sub-option as lowercase display text rather than its id; GetActionValue
            // reverses this on load, and RegisterTables reads "capped" back from it.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD2] = GetLowerCaseAction();
            
            _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TableStringDeclarations.PR_PROCEDURES, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID);

            // The complications saved come from _allComplicationsTable as loaded in
            // RegisterTables, joined into one string and split on the shared delimiter, with empty
            // pieces dropped.
            var complicationsArray = ProcedureHelpers.GetTableColumnConcatenatedString(_allComplicationsTable, ColumnStringDeclarations.COMPLICATION).Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            SaveComplicationsDetails(complicationsArray, _allComplicationsTable, _vitalService);
        }

        /// <summary>
        /// Gets the lower case action.
        /// </summary>
        /// <returns>Return string value.</returns>
        private string GetLowerCaseAction()
        {
            // Maps the LOOKUPVALUE id of the current drain action to the lowercase Display of its
            // lookup item, or returns null when no text results.
            string action = string.Empty;
            object lookupItem = null;
            if (!string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString()))
            {
                string id = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.LOOKUPVALUE].ToSafeString();
                switch (TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString())
                {
                    case "NG Tube":
                    case "OG Tube":
                        // NG and OG tubes share the suction list. The match compares each item's
                        // Value as text with the stored id, so an id of 12 finds the item whose
                        // Value is 12.
                        lookupItem = LookupsRequired[LookupStringDeclarations.SUCTION].FirstOrDefault(l => (l as LookupValue)?.Value.ToSafeString() == id);
                        break;
                    case "Foley":
                        lookupItem = LookupsRequired[LookupStringDeclarations.FOLEYCOLOR].FirstOrDefault(l => (l as LookupValue)?.Value.ToSafeString() == id);
                        break;
                    case "Chest Tube":
                        lookupItem = LookupsRequired[LookupStringDeclarations.SUCTIONCHESTTUBE].FirstOrDefault(l => (l as LookupValue)?.Value.ToSafeString() == id);
                        break;
                    case "PEG Tube":
                        // PEG Tube has no lookup list; only the capped checkbox matters, so the
                        // result is "capped" or null.
                        action = IsCappedCheck ? "capped" : null;
                        lookupItem = null;
                        break;
                    case "Ileostomy":
                    case "Colostomy":
                        action = null;
                        lookupItem = null;
                        break;
                    case "Ventriculostomy":
                        lookupItem = LookupsRequired[LookupStringDeclarations.CSFCOLOR].FirstOrDefault(l => (l as LookupValue)?.Value.ToSafeString() == id);
                        break;
                }
            }

            // Only a matched lookup overwrites action. An action not named in the switch keeps the
            // empty string, and the last line turns that into null.
            if (lookupItem != null)
            {
                // For example, a matched Foley item with Display "Dark" gives "dark".
                action = (lookupItem as LookupValue)?.Display.ToLower();
            }

            // Empty text is stored as null rather than "", so the column is cleared instead of
            // holding an empty string.
            return string.IsNullOrEmpty(action) ? null : action;
        }

        private string GetActionValue()
        {
            // Reverse of GetLowerCaseAction: turns the lowercase text in FIELD2 back into the
            // lookup Value, so the sub-option combobox can show the saved choice.
            string action = string.Empty;
            object lookupItem = null;
            if (!string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString()))
            {
                string id = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD2].ToSafeString();

                switch (TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString())
                {
                    case "NG Tube":
                    case "OG Tube":
                        // Matches on lowercase Display because GetLowerCaseAction saved it
                        // lowercased; for example, stored "dark" matches an item displayed as
                        // "Dark".
                        lookupItem = LookupsRequired[LookupStringDeclarations.SUCTION].FirstOrDefault(l => (l as LookupValue)?.Display.ToSafeString().ToLower() == id);
                        break;
                    case "Foley":
                        lookupItem = LookupsRequired[LookupStringDeclarations.FOLEYCOLOR].FirstOrDefault(l => (l as LookupValue)?.Display.ToSafeString().ToLower() == id);
                        break;
                    case "Chest Tube":
                        lookupItem = LookupsRequired[LookupStringDeclarations.SUCTIONCHESTTUBE].FirstOrDefault(l => (l as LookupValue)?.Display.ToSafeString().ToLower() == id);
                        break;
                    // PEG Tube is not listed here, so it yields null; its saved "capped" is read
                    // into IsCappedCheck in RegisterTables instead.
                    case "Ileostomy":
                    case "Colostomy":
                        action = null;
                        lookupItem = null;
                        break;
                    case "Ventriculostomy":
                        lookupItem = LookupsRequired[LookupStringDeclarations.CSFCOLOR].FirstOrDefault(l => (l as LookupValue)?.Display.ToSafeString().ToLower() == id);
                        break;
                }
            }

            if (lookupItem != null)
            {
                action = (lookupItem as LookupValue)?.Value.ToString();
            }

            return string.IsNullOrEmpty(action) ? null : action;
        }

        /// <summary>
        /// Removes the procedure.
        /// </summary>
        /// <returns>Return boolean value.</returns>
        public override bool RemoveProcedure()
        {
            // RejectChanges rolls each row back to its last AcceptChanges point, which
            // RegisterTables set after writing PRID and DT, so those values remain.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].RejectChanges();
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS].RejectChanges();
            return true;
        }

        /// <summary>
        /// Registers the tables.
        /// </summary>
        protected override void RegisterTables()
        {
            // first executed
            var prId = _chartDetails.PRID;
            // Zero means no existing event is selected; it is checked below to stamp a new
            // procedure with the current time.
            var selEventId = _chartDetails.SelectedEventId;

            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.GetTableRow(TableStringDeclarations.SERVICES, new Dictionary<string, object>());

            // From here on, the services row used by the rest of the class, including
            // ShowHideControls, is the one assigned a little further down from
            // _vitalService.Services.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES] = _vitalService.GetEditableProcedures(selEventId, _chartDetails.SelectedProcedure.ToSafeString()); // never a finalized row , so no finalized row checking
            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.Services;
            TablesRequired[TableStringDeclarations.SERVICES].AcceptChanges();

            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID] = prId;

            if (selEventId == 0)
            {
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = DateTime.Now;
            }

            // Accepting here makes PRID and the new DT part of the baseline, so RemoveProcedure's
            // RejectChanges keeps them.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].AcceptChanges();
            // The column is added after AcceptChanges. It holds the sub-option id, which
            // RegisterLookups fills from GetActionValue and which the four sub-option comboboxes
            // share.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].Add<string>("LOOKUPVALUE", null); // add lookupvalue to the table for action

            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS] = _vitalService.GetEditableComplications(selEventId, prId);
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.PRID] = prId;
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS].AcceptChanges();

            _allComplicationsTable = _vitalService.GetComplications(_chartDetails.SelectedEventId, _chartDetails.PRID);
            string complicationData = ProcedureHelpers.GetTableColumnConcatenatedString(_allComplicationsTable, ColumnStringDeclarations.COMPLICATION);
            // The multi-select starts with all stored complications joined into one string; if
            // none exist it falls back to the service default from GetComplicationDefaultValue.
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = string.IsNullOrEmpty(complicationData) ?
                GetComplicationDefaultValue() : complicationData;

            // Each row is published as a named property on Tables so the view can bind to its
            // columns.
            TablesRequired.ForEach(t => Tables.AddTableProperty(t.Key, t.Value));
            IsCappedCheck = Convert.ToString(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD2]) == "capped";
        }

        private void SetDefaultActionValue()
        {
            // A default is applied only when no drain action is stored, so loaded procedures keep
            // their action.
            if (string.IsNullOrWhiteSpace(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString()))
            {
                // The first DRAINACTION entry is preferred. If its Value is blank, as with a
                // leading empty choice, the second entry's Value is used.
                var record = Lookups.GetValue<ObservableCollection<object>>(LookupStringDeclarations.DRAINACTION).FirstOrDefault() as LookupValue;
                string defaultAction = record.Value.ToSafeString();

                if (string.IsNullOrWhiteSpace(defaultAction))
                {
                    defaultAction = (Lookups.GetValue<ObservableCollection<object>>(LookupStringDeclarations.DRAINACTION).Skip(1).FirstOrDefault() as LookupValue).Value.ToSafeString();
                }

                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3] = defaultAction;
            }
        }

        /// <summary>
        /// Registers the lookups.
        /// </summary>
        protected override void RegisterLookups()
        {
            // Every list is copied into a new ObservableCollection, so adding to it, as is done
            // for AUTHORIZATION below, does not touch the service's own sequence.
            _lookupsRequired.ForEach(l => LookupsRequired.Add(l.Key.ToUpper(), new ObservableCollection<object>(_lookupService.GetLookupFor(l.Value.ToUpper()))));

            if (TablesRequired[TableStringDeclarations.PR_PROCEDURES] != null)
            {
                LookupsRequired.Add(LookupStringDeclarations.CREWID, new ObservableCollection<object>(_vitalService.GetProcedureCrewId(_chartDetails.PRID)));
                // The authorization list starts with one entry whose Display is empty and whose
                // Value is null, then gets entries filtered by the procedure's PRID, then every
                // row of the authorization table sorted by name.
                LookupsRequired.Add(LookupStringDeclarations.AUTHORIZATION, new ObservableCollection<object>() { new LookupValue { Display = string.Empty, Value = null } });
                LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(_lookupService.GetFilteredLookupFor(LookupStringDeclarations.AUTHORIZATION, TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID])));
                LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(_lookupService.GetLookupFromQuery(@"select NAME as Display, ID as value from TB_PRPROCEDURE_AUTH order by NAME")));

                // register changes to tables
                LookupsRequired.ForEach(l => Lookups.AddLookupsProperty(l.Key, l.Value));

                // Restores the sub-option id from the saved FIELD2 text; raising the change is
                // needed because the value is set on the row directly, outside the dynamic model.
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.LOOKUPVALUE] = GetActionValue();
                Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PROCEDURES).RaisePropertyChangedEvent(ColumnStringDeclarations.LOOKUPVALUE);
            }
        }

        /// <summary>
        /// Registers the commands.
        /// </summary>
        protected override void RegisterCommands() // any changes to tables will require a call to dynamic models raisepropertyChanged
        {
        }

        /// <summary>
        /// Registers the properties.
        /// </summary>
        protected override void RegisterProperties()
        {
        }

        /// <summary>
        /// Registers the attached lookup for every combobox selection change.
        /// </summary>
        protected override void RegisterAttachedLookup()
        {
            // Each call names a dynamic property for a combobox, the lookup list it offers, and
            // the PR_PROCEDURES column that stores the selection.
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "CREWIDVALUE", LookupStringDeclarations.CREWID, ColumnStringDeclarations.ID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "SUCCESSFULVALUE", LookupStringDeclarations.SUCCESSFUL, ColumnStringDeclarations.S);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "RESPONSEVALUE", LookupStringDeclarations.RESPONSE, ColumnStringDeclarations.RESPONSE);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "AUTHORIZATIONVALUE", LookupStringDeclarations.AUTHORIZATION, ColumnStringDeclarations.CONSULT_EVENTID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "DRAINCODEVALUE", LookupStringDeclarations.DRAINPROCODE, ColumnStringDeclarations.NEMSIS3);
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROC_COMPLICATIONS, "COMPLICATIONSVALUE", LookupStringDeclarations.COMPLICATIONS, ColumnStringDeclarations.COMPLICATION);

            // drain specific part
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "DRAINACTIONVALUE", LookupStringDeclarations.DRAINACTION, ColumnStringDeclarations.FIELD3);
            // The four drain sub-option comboboxes all write LOOKUPVALUE, and only the one
            // matching the current action is visible; OnActionChanged clears all of them when the
            // action changes.
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "DRAINSUCTIONVALUE", LookupStringDeclarations.SUCTION, ColumnStringDeclarations.LOOKUPVALUE);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "DRAINSIDEVALUE", LookupStringDeclarations.DRAINSIDE, ColumnStringDeclarations.FIELD4);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "FOLEYCOLORVALUE", LookupStringDeclarations.FOLEYCOLOR, ColumnStringDeclarations.LOOKUPVALUE);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "SUCTIONCHESTVALUE", LookupStringDeclarations.SUCTIONCHESTTUBE, ColumnStringDeclarations.LOOKUPVALUE);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "VENTRICULOSTOMYVALUE", LookupStringDeclarations.CSFCOLOR, ColumnStringDeclarations.LOOKUPVALUE);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "ROLEPERFORMEDVALUE", LookupStringDeclarations.ROLEPERFORMED, ColumnStringDeclarations.ROLE_PERFORMED);

            // Any change to FIELD3, the drain action column, runs OnActionChanged to reset
            // visibility and sub-option selections.
            AddWeakEventListener(TablesRequired[TableStringDeclarations.PR_PROCEDURES], OnActionChanged, ColumnStringDeclarations.FIELD3);
        }

        private void ShowHideControls()
        {
            // The code field is shown only when the services flag is "1" and the DRAINPROCODE
            // lookup has more than one entry; a single entry keeps it hidden.
            if (TablesRequired[TableStringDeclarations.SERVICES][ColumnStringDeclarations.SHOW_PG8_V3_PROCEDURES].ToSafeString() == "1" && _lookupService.GetLookupFor(LookupStringDeclarations.DRAINPROCODE).Count() > 1)
            {
                IsDrainCodeVisible = true;
            }
            else
            {
                IsDrainCodeVisible = false;
            }
        }
        /// <summary>
        /// Called when [action changed].
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="args">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnActionChanged(object source, PropertyChangedEventArgs args)
        {
            // All flags are reset first so only the controls for the new action end up visible.
            IsVisibleSide = false;
            IsVisibleDepth = false;
            IsVisibleCapped = false;
            IsVisibleFoleyColor = false;
            IsVisibleNgog = false;
            IsVisibleChestTube = false;
            IsVisibleCapped = false;
            IsVisibleCsfColor = false;

            // Selections are cleared only when called from the FIELD3 change event; the
            // constructor passes nulls, so loaded values survive.
            if (source != null || args != null)
            {
                Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PROCEDURES).SetValue<LookupValue>("DRAINSUCTIONVALUE", null);
                Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PROCEDURES).SetValue<LookupValue>("FOLEYCOLORVALUE", null);
                Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PROCEDURES).SetValue<LookupValue>("SUCTIONCHESTVALUE", null);
                Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PROCEDURES).SetValue<LookupValue>("VENTRICULOSTOMYVALUE", null);
            }

            // For example, "Chest Tube" shows side, depth and the chest tube suction list, and "OG
            // Tube" shows only the NG/OG suction list. Ileostomy, Colostomy, a blank action or any
            // other value leaves every flag false.
            switch (TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString())
            {
                case "NG Tube":
                    IsVisibleSide = true;
                    IsVisibleNgog = true;
                    break;
                case "OG Tube":
                    IsVisibleNgog = true;
                    break;
                case "Foley":
                    IsVisibleFoleyColor = true;
                    break;
                case "Chest Tube":
                    IsVisibleSide = true;
                    IsVisibleDepth = true;
                    IsVisibleChestTube = true;
                    break;
                case "PEG Tube":
                    IsVisibleCapped = true;
                    break;
                case "Ventriculostomy":
                    IsVisibleCsfColor = true;
                    break;
            }
        }

        /// <summary>
        /// Gets the complication default value
        /// </summary>
        /// <returns></returns>
        private string GetComplicationDefaultValue()
        {
            var complicationValue = string.Empty;
            // The default flag comes from the services row; an empty value, or any value other
            // than 1, yields an empty string.
            var defaultValue = TablesRequired[TableStringDeclarations.SERVICES]["PR_COMPLICATION_DEFAULT"];

            if (!string.IsNullOrEmpty(defaultValue.ToSafeString()) && Convert.ToInt32(defaultValue) == 1)
            {
                complicationValue = _compValue.ToSafeString();
            }

            return complicationValue;
        }
        #endregion
    }
}
