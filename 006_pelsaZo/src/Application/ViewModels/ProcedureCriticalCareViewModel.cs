/*
 * Loads and saves one critical care procedure entry together with its complications and an IABP
 * maintenance row, all fetched and written through the vital service. The constructor runs
 * RegisterTables first because the later steps (lookups, visibility properties, ShowHideControls
 * and the combo-box bindings) read the rows it puts into TablesRequired. When the action column
 * FIELD3 changes to the IABP maintenance value, the IABP window opens and a comment is built and
 * kept in _commentIabp. SaveProcedure later appends that comment to the procedure comments.
 * RemoveProcedure calls RejectChanges on the three editable rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Data;
using System.Windows.Input;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.Helpers;

namespace pelsaZo.Application.ViewModels
{
    public class ProcedureCriticalCareViewModel : ProcedureBaseViewModel
    {
        #region Constants
        /// <summary>
        /// Default complication value, used only through GetComplicationDefaultValue when the
        /// services flag PR_COMPLICATION_DEFAULT equals 1.
        /// </summary>
        private const int _compValue = 4500;
        #endregion

        #region Fields
        /// <summary>
        /// Factory that builds an IABP controller for a given row; ShowIabpWindow calls it each
        /// time the window opens, so every opening gets a new controller.
        /// </summary>
        private readonly Func<TableRow, IabpMaintenanceController> _lazyIabpMaintenanceController;
        private readonly ILookupService _lookupService;
        private readonly IVitalService _vitalService;
        private readonly ChartDetails _chartDetails;
        /// <summary>
        /// Every stored complication row for the selected event and PRID, loaded in RegisterTables;
        /// its COMPLICATION column is joined for display and split again on save.
        /// </summary>
        private DataTable _allComplicationsTable;
        private bool _isCriticalCareCodeVisible;
        private readonly IView _parentView;
        /// <summary>
        /// Set by ShowIabpWindow and appended to the procedure comments on save; it stays empty if
        /// the IABP window was never opened in this session.
        /// </summary>
        private string _commentIabp = string.Empty;
        #endregion

        #region Properties

        public bool IsCriticalCareCodeVisible
        {
            get { return _isCriticalCareCodeVisible; }
            set { _isCriticalCareCodeVisible = value; RaisePropertyChanged("IsCriticalCareCodeVisible"); }
        }
        private string _filterComplications = string.Empty;

        /// <summary>
        /// Key and value are the same lookup name: RegisterLookups uses the upper-cased key as the
        /// LookupsRequired entry and passes the upper-cased value to the lookup service.
        /// </summary>
        private readonly Dictionary<string, string> _lookupsRequired = new Dictionary<string, string>
        {
            { LookupStringDeclarations.SUCCESSFUL, LookupStringDeclarations.SUCCESSFUL },
            { LookupStringDeclarations.COMPLICATIONS, LookupStringDeclarations.COMPLICATIONS },
            { LookupStringDeclarations.RESPONSE, LookupStringDeclarations.RESPONSE },
            { LookupStringDeclarations.CRITICALACTION, LookupStringDeclarations.CRITICALACTION },
            { LookupStringDeclarations.CRITICALCRPROCODE, LookupStringDeclarations.CRITICALCRPROCODE },
            { LookupStringDeclarations.ROLEPERFORMED, LookupStringDeclarations.ROLEPERFORMED },
        };
        #endregion

        /// <summary>
        /// The Register calls must keep this order, since lookups, properties, ShowHideControls and
        /// bindings all index into rows that RegisterTables creates.
        /// </summary>
        public ProcedureCriticalCareViewModel(ILookupService lookupService, IVitalService vitalService, ChartDetails chartDetails, Func<TableRow, IabpMaintenanceController> lazyIabpMaintenanceController, IView parentView)
        {
            _lookupService = lookupService;
            _vitalService = vitalService;
            _chartDetails = chartDetails;
            _lazyIabpMaintenanceController = lazyIabpMaintenanceController;
            _parentView = parentView;
            RegisterTables();
            RegisterLookups();
            RegisterCommands();
            RegisterProperties();
            ShowHideControls();
            RegisterAttachedLookup();
        }

        public override void SaveProcedure(object vitalsTable)
        {
            // An empty complication gets the default, which is itself an empty string unless the
            // services flag is 1.
            if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString()))
            {
                TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = GetComplicationDefaultValue();
            }
            // The argument is cast with "as", so a value that is not a TableRow stores null, and
            // reading EVENTID from it on the next line then throws.
            TablesRequired[TableStringDeclarations.PR_VITALS] = vitalsTable as TableRow;
            // The procedure row takes its event id and timestamp from the vitals row, which ties
            // both to the same event.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.EVENTID] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.EVENTID];
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.DT];
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PROCEDURE] = StringDeclarations.CriticalCare;

            // FIELD5 holds the critical care sequence. A new one is requested only when FIELD5 is
            // empty, so an edited procedure keeps its number, and the same value goes into the
            // IABP SEQ column so RegisterTables can find the matching IABP row through FIELD5 next
            // time.
            if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5].ToSafeString()))
            {
                var sequence = _vitalService.GetCriticalCareSequence(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID].SafeConvert<decimal>());
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5] = sequence;
                TablesRequired[TableStringDeclarations.PR_IABP][ColumnStringDeclarations.SEQ] = sequence;
            }
            // Comments are rebuilt on every save as user comments, one space, the generated
            // critical care text, then the IABP text; for example "ok", "X" and "" give "ok X".
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.COMMENTS] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.USER_COMMENTS].ToSafeString() + " " + CommentGenerator.GetCriticalCareComment(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS]) + _commentIabp;
            _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TableStringDeclarations.PR_PROCEDURES, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID);

            // The joined complication string is split on the delimiter and empty pieces are
            // dropped, so an empty table yields an empty array.
            var complications = ProcedureHelpers.GetTableColumnConcatenatedString(_allComplicationsTable, ColumnStringDeclarations.COMPLICATION).Split(new[] { StringDeclarations.StringDelimiter }, System.StringSplitOptions.RemoveEmptyEntries);
            SaveComplicationsDetails(complications, _allComplicationsTable, _vitalService);
            // Chained assignment: PTA is set to 0 on both rows before the IABP row is saved.
            TablesRequired[TableStringDeclarations.PR_IABP][ColumnStringDeclarations.PTA] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PTA] = 0;
            _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_IABP], TableStringDeclarations.PR_IABP, ColumnStringDeclarations.SQL_PR_IABP_ID, ColumnStringDeclarations.SQL_PR_IABP_ID);
        }

        /// <summary>
        /// Calls RejectChanges on the procedure, complication and IABP rows and always reports
        /// success.
        /// </summary>
        public override bool RemoveProcedure()
        {
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].RejectChanges();
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS].RejectChanges();
            TablesRequired[TableStringDeclarations.PR_IABP].RejectChanges();
            return true;
        }

        #region Overridden Methods
        protected override void RegisterTables()
        {
            // Stays null when the procedure has no FIELD5, and then the IABP row is requested with
            // a null sequence.
            decimal? subSequence = null;
            var prId = _chartDetails.PRID;
            var selectedEventId = _chartDetails.SelectedEventId;

            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.GetTableRow(TableStringDeclarations.SERVICES, new Dictionary<string, object>());
            TablesRequired[TableStringDeclarations.PR_PROCEDURES] = _vitalService.GetEditableProcedures(selectedEventId, _chartDetails.SelectedProcedure.ToSafeString());
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID] = prId;
            // A SelectedEventId of 0 is treated as a new entry and is stamped with the current
            // time.
            if (selectedEventId == 0)
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = DateTime.Now;
            // Accepts the PRID and date just set as the row's baseline values before any user
            // edits.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].AcceptChanges();

            if (TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5] != null)
                subSequence = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5].SafeConvert<decimal>();
            // Data point and service rows are accepted at once, so the view starts with no pending
            // edits on them.
            TablesRequired[TableStringDeclarations.TB_DATAPOINTS] = _vitalService.DataPoints;
            TablesRequired[TableStringDeclarations.TB_DATAPOINTS].AcceptChanges();

            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.Services;
            TablesRequired[TableStringDeclarations.SERVICES].AcceptChanges();

            // The editable complication row gets its PRID set and is then accepted, in the same
            // way as the procedure row.
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS] = _vitalService.GetEditableComplications(selectedEventId, prId);
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.PRID] = prId;

            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS].AcceptChanges();
            _allComplicationsTable = _vitalService.GetComplications(_chartDetails.SelectedEventId, _chartDetails.PRID);
            var compValue = ProcedureHelpers.GetTableColumnConcatenatedString(_allComplicationsTable, ColumnStringDeclarations.COMPLICATION);
            // When no complications are stored, the display value falls back to the default
            // (possibly empty).
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = string.IsNullOrEmpty(compValue) ? GetComplicationDefaultValue() : compValue;

            // The IABP row is fetched by PRID and by the sequence read from FIELD5 above.
            TablesRequired[TableStringDeclarations.PR_IABP] = _vitalService.GetEditableIabpMaintenance(prId, subSequence);
            TablesRequired[TableStringDeclarations.PR_IABP][ColumnStringDeclarations.PRID] = prId;

            // Runs last so every row placed in TablesRequired above is exposed on the dynamic
            // Tables object for binding.
            TablesRequired.ForEach(t => Tables.AddTableProperty(t.Key, t.Value));
        }

        protected override void RegisterLookups()
        {
            _lookupsRequired.ForEach(l => LookupsRequired.Add(l.Key.ToUpper(), new ObservableCollection<object>(_lookupService.GetLookupFor(l.Value.ToUpper()))));
            if (TablesRequired[TableStringDeclarations.PR_PROCEDURES] != null)
            {
                // When the staff flag reads "1", the action list comes from the staff-specific
                // query for this PRID; any other value uses the general action list.
                LookupsRequired.Add(LookupStringDeclarations.CRITICALACTIONSTAFF, (TablesRequired[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_HIDE_FIELDS_BY_STAFF].ToSafeString() == "1") ? new ObservableCollection<object>(_vitalService.GetCriticalCareStaffAction(_chartDetails.PRID)) : new ObservableCollection<object>(_vitalService.GetCriticalCareAction()));
                LookupsRequired.Add(LookupStringDeclarations.CREWID, new ObservableCollection<object>(_vitalService.GetProcedureCrewId(_chartDetails.PRID)));
                // The blank entry with a null value comes first, ahead of the filtered
                // authorizations and then every TB_PRPROCEDURE_AUTH row sorted by name.
                LookupsRequired.Add(LookupStringDeclarations.AUTHORIZATION, new ObservableCollection<object>() { new LookupValue() { Display = "", Value = null } });
                LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(_lookupService.GetFilteredLookupFor(LookupStringDeclarations.AUTHORIZATION, TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID])));
                LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(_lookupService.GetLookupFromQuery("select NAME as Display, ID as value from TB_PRPROCEDURE_AUTH order by NAME")));
                // Lookups are published for binding only inside this branch, while the loop below
                // hands them to CommentGenerator in every case.
                LookupsRequired.ForEach(l => Lookups.AddLookupsProperty(l.Key, l.Value));
            }

            // Keys already present in CommentGenerator.Lookups are left unchanged, so the first
            // list registered under a key is the one kept.
            LookupsRequired.ForEach(l => { if (!CommentGenerator.Lookups.ContainsKey(l.Key)) { CommentGenerator.Lookups.Add(l.Key, l.Value); } });
        }

        protected override void RegisterCommands()
        {
            // A single command: executing it opens the IABP window, and it can execute only while
            // the action is IABP maintenance.
            CommandsRequired = new Dictionary<string, ICommand>
            {
                { "IABPCommand", new RelayCommand<BasicVitalsViewModel>(o => { ShowIabpWindow(); }, m => CanOpenIabpWindow()) },
            };

            // Each command is exposed on Commands through a getter and setter that read and write
            // the dictionary entry.
            CommandsRequired?.Keys.ForEach(k => Commands.Property(k, () => CommandsRequired[k], c => CommandsRequired[k] = c));
        }

        protected override void RegisterProperties()
        {
            // Null-checks Tables but reads TablesRequired. A staff flag of 1 makes the staff
            // action combo visible and hides the general one, and any other value does the
            // reverse.
            Func<bool> isActionVisible = () => { var isVisible = false; if (Tables[TableStringDeclarations.TB_DATAPOINTS] != null) isVisible = TablesRequired[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_HIDE_FIELDS_BY_STAFF].SafeConvert<decimal>() == 1; return isVisible; };

            // Setters do nothing, so the views can only read these two visibility flags.
            Properties.Property(PropertyStringDeclarations.IsCriticalActionStaffVisible, () => isActionVisible(), s => { });
            Properties.Property(PropertyStringDeclarations.IsCriticalActionVisible, () => !isActionVisible(), s => { });
        }

        protected override void RegisterAttachedLookup()
        {
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "CREWIDVALUE", LookupStringDeclarations.CREWID, ColumnStringDeclarations.ID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "RESPONSEVALUE", LookupStringDeclarations.RESPONSE, ColumnStringDeclarations.RESPONSE);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "AUTHORIZATIONVALUE", LookupStringDeclarations.AUTHORIZATION, ColumnStringDeclarations.CONSULT_EVENTID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "CRITICALCODEVALUE", LookupStringDeclarations.CRITICALCRPROCODE, ColumnStringDeclarations.NEMSIS3);
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROC_COMPLICATIONS, "COMPLICATIONSVALUE", LookupStringDeclarations.COMPLICATIONS, ColumnStringDeclarations.COMPLICATION);
            // Both action combos write FIELD3, so whichever of them is visible sets the same
            // column.
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, PropertyStringDeclarations.CRITICALACTIONSTAFFVALUE, LookupStringDeclarations.CRITICALACTIONSTAFF, ColumnStringDeclarations.FIELD3);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, PropertyStringDeclarations.CRITICALACTIONVALUE, LookupStringDeclarations.CRITICALACTION, ColumnStringDeclarations.FIELD3);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "ROLEPERFORMEDVALUE", LookupStringDeclarations.ROLEPERFORMED, ColumnStringDeclarations.ROLE_PERFORMED);
            // Any change to FIELD3 goes to OnActionChanged, which opens the IABP window when the
            // new action matches.
            AddWeakEventListener(TablesRequired[TableStringDeclarations.PR_PROCEDURES], OnActionChanged, ColumnStringDeclarations.FIELD3);
        }

        private void OnActionChanged(object source, PropertyChangedEventArgs args)
        {
            ShowIabpWindow();
        }

        private void ShowIabpWindow()
        {
            // The same test as CanOpenIabpWindow; any other action leaves _commentIabp as it was.
            if (TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString() == StringDeclarations.IABP_Maintenance)
            {
                _lazyIabpMaintenanceController(TablesRequired[TableStringDeclarations.PR_IABP]).ShowAsMainWindow(_parentView);
                // The comment is built from the IABP and procedure rows once the ShowAsMainWindow
                // call has returned.
                _commentIabp = CommentGenerator.GetIabpMaintenanceComment(TablesRequired[TableStringDeclarations.PR_IABP], TablesRequired[TableStringDeclarations.PR_PROCEDURES]);
            }
        }
        #endregion

        private void ShowHideControls()
        {
            // The code field shows only when the services flag is "1" and the lookup has more than
            // one entry; for example, flag "1" with a single entry keeps it hidden.
            if (TablesRequired[TableStringDeclarations.SERVICES][ColumnStringDeclarations.SHOW_PG8_V3_PROCEDURES].ToSafeString() == "1")
            {
                // Queries the lookup service again here instead of reading the list already
                // registered.
                if (_lookupService.GetLookupFor(LookupStringDeclarations.CRITICALCRPROCODE).Count() > 1)
                    IsCriticalCareCodeVisible = true;
                else
                    IsCriticalCareCodeVisible = false;
            }
            else
            {
                IsCriticalCareCodeVisible = false;
            }
        }
        /// <summary>
        /// Backs the command's can-execute check by comparing FIELD3 with the IABP maintenance
        /// value.
        /// </summary>
        private bool CanOpenIabpWindow()
        {
            return TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString() == StringDeclarations.IABP_Maintenance;
        }

        #region Methods

        private string GetComplicationDefaultValue()
        {
            string compValue = string.Empty;
            var complvalue = TablesRequired[TableStringDeclarations.SERVICES]["PR_COMPLICATION_DEFAULT"];
            // Returns the default's string form only when PR_COMPLICATION_DEFAULT is non-empty and
            // converts to 1; 0 or null give an empty string, and text that is not a number makes
            // Convert.ToInt32 throw.
            if (!string.IsNullOrEmpty(complvalue.ToSafeString()) && Convert.ToInt32(complvalue) == 1)
            {
                compValue = _compValue.ToSafeString();
            }
            return compValue;
        }
        #endregion
    }
}
