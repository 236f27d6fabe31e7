/*
 * Edits one rescue procedure record and its complications for the chart's selected event. The
 * constructor loads rows through the vital service into TablesRequired and publishes them to
 * Tables. It then fills the lookups, binds the combo-box and multi-select properties, and sets
 * rescue code visibility; each step reads what the earlier ones registered. Multi-select columns
 * are kept comma-separated in storage but semicolon-separated while editing. SaveProcedure
 * converts them back, links the row to the vitals event, builds the comment, then saves the
 * procedure and its complications; RemoveProcedure instead rolls both rows back.
 */
using pelsaZo.Application.Helpers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Dynamic;
using System.Linq;

namespace pelsaZo.Application.ViewModels {
    public class ProceduresRescueViewModel : ProcedureBaseViewModel {
        /// <summary>
        /// Complication default written into the complication column as the text "4500", but only
        /// when the services flag PR_COMPLICATION_DEFAULT equals 1.
        /// </summary>
        private const int _compValue = 4500;

        private readonly ILookupService _lookupService;
        private readonly IVitalService _vitalService;
        /// <summary>
        /// Supplies PRID, the selected event id and the selected procedure that RegisterTables and
        /// RegisterLookups query with.
        /// </summary>
        private readonly ChartDetails _chartDetails;
        /// <summary>
        /// Complication rows for the selected event and PRID; its COMPLICATION column is joined
        /// into one string at load and split again on save to drive SaveComplicationsDetails.
        /// </summary>
        private DataTable _allComplicationsTable;
        private bool _isRescueCodeVisible;

        /// <summary>
        /// Raises change notification so the view can show or hide the rescue code field; only
        /// ShowHideControls sets it.
        /// </summary>
        public bool IsRescueCodeVisible {
            get {
                return _isRescueCodeVisible;
            }
            set {
                _isRescueCodeVisible = value;
                RaisePropertyChanged("IsRescueCodeVisible");
            }
        }

        /// <summary>
        /// Keys and lookup names are identical; RegisterLookups upper-cases both, so each entry
        /// becomes a LookupsRequired key of the same name. CREWID and AUTHORIZATION are added
        /// separately because they need chart-specific queries.
        /// </summary>
        private readonly Dictionary<string, string> _lookupsRequired = new Dictionary<string, string>
        {
            {
                LookupStringDeclarations.COMPLICATIONS,
                LookupStringDeclarations.COMPLICATIONS
            },
            {
                LookupStringDeclarations.RESPONSE,
                LookupStringDeclarations.RESPONSE
            },
            {
                LookupStringDeclarations.RESCUETYPES,
                LookupStringDeclarations.RESCUETYPES
            },
            {
                LookupStringDeclarations.HYDRAULICS,
                LookupStringDeclarations.HYDRAULICS
            },
            {
                LookupStringDeclarations.RESCUETOOLS,
                LookupStringDeclarations.RESCUETOOLS
            },
            {
                LookupStringDeclarations.RESCUEREHABS,
                LookupStringDeclarations.RESCUEREHABS
            },
            {
                LookupStringDeclarations.RESCUEACTIVATIONS,
                LookupStringDeclarations.RESCUEACTIVATIONS
            },
            {
                LookupStringDeclarations.RESCUEPROCODE,
                LookupStringDeclarations.RESCUEPROCODE
            },
            {
                LookupStringDeclarations.ROLEPERFORMED,
                LookupStringDeclarations.ROLEPERFORMED
            }
        };

        public ProceduresRescueViewModel(ILookupService lookupService, IVitalService vitalService, ChartDetails chartDetails) {
            _lookupService = lookupService;
            _vitalService = vitalService;
            _chartDetails = chartDetails;

            // RegisterTables must run first: RegisterLookups tests and reads the PR_PROCEDURES
            // row, and ShowHideControls reads the SERVICES row.
            RegisterTables();
            RegisterLookups();
            RegisterAttachedLookup();
            ShowHideControls();
        }

        /// <summary>
        /// Save the procedures
        /// </summary>
        /// <param name="vitalsTable">Vitals row the procedure belongs to</param>
        public override void SaveProcedure(object vitalsTable) {
            // An empty complication selection is replaced by the default, which is itself empty
            // unless the services flag is 1.
            if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString())) {
                TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = GetComplicationDefaultValue();
            }

            // The vitals row supplies the event id and date copied below, so the procedure is
            // stored under the same event as its vitals.
            TablesRequired[TableStringDeclarations.PR_VITALS] = vitalsTable as TableRow;
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.EVENTID] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.EVENTID];
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.DT];
            // Tags the row as a Rescue procedure and sets S and U to 1 on every save.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PROCEDURE] = StringDeclarations.Rescue;
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.S] = 1;
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.U] = 1;
            // Reverses ConvertToMultiSelect before storage, e.g. "2;5" becomes "2,5"; this must
            // happen before SaveVitals writes the row.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString().Replace(';', ',');
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD1] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD1].ToSafeString().Replace(';', ',');
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD2] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD2].ToSafeString().Replace(';', ',');
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD4] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD4].ToSafeString().Replace(';', ',');
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5].ToSafeString().Replace(';', ',');
            // Rebuilt from USER_COMMENTS on each save, so the stored comment is the user's text, a
            // space, and freshly generated rescue text, and earlier generated text is not
            // repeated.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.COMMENTS] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.USER_COMMENTS].ToSafeString() + " " + CommentGenerator.GetRescueComment(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS]);

            _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TableStringDeclarations.PR_PROCEDURES, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID);
            // Joins the COMPLICATION column of _allComplicationsTable, then splits it on
            // StringDelimiter with empty entries dropped, so an empty column yields an empty
            // array.
            var newlySelectedComplicationIds = ProcedureHelpers.GetTableColumnConcatenatedString(_allComplicationsTable, ColumnStringDeclarations.COMPLICATION).Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            SaveComplicationsDetails(newlySelectedComplicationIds, _allComplicationsTable, _vitalService);
        }

        public override bool RemoveProcedure() {
            // Rolls both rows back to their state at the AcceptChanges calls in RegisterTables;
            // the result is always true.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].RejectChanges();
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS].RejectChanges();

            return true;
        }

        protected override void RegisterTables() {
            decimal prId = _chartDetails.PRID;
            decimal selectedEventId = _chartDetails.SelectedEventId;

            // This SERVICES row is replaced by _vitalService.Services further down, after the
            // procedure row is loaded.
            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.GetTableRow(TableStringDeclarations.SERVICES, new Dictionary<string, object>());
            TablesRequired[TableStringDeclarations.PR_PROCEDURES] = _vitalService.GetEditableProcedures(selectedEventId, _chartDetails.SelectedProcedure.ToSafeString());
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID] = prId;

            // An event id of 0 gets the current time; this runs before AcceptChanges, so
            // RejectChanges keeps it.
            if (selectedEventId == 0) {
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = DateTime.Now;
            }

            // The multi-select conversions below run after this call, so they remain pending
            // changes that RemoveProcedure reverts to the comma form.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].AcceptChanges();

            string tableName = TableStringDeclarations.PR_PROCEDURES;

            // Stored "1,3" is shown as "1;3" for the multi-select controls bound in
            // RegisterAttachedLookup.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3] = ConvertToMultiSelect(tableName, ColumnStringDeclarations.FIELD3);
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD1] = ConvertToMultiSelect(tableName, ColumnStringDeclarations.FIELD1);
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD2] = ConvertToMultiSelect(tableName, ColumnStringDeclarations.FIELD2);
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD4] = ConvertToMultiSelect(tableName, ColumnStringDeclarations.FIELD4);
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5] = ConvertToMultiSelect(tableName, ColumnStringDeclarations.FIELD5);

            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.Services;
            TablesRequired[TableStringDeclarations.SERVICES].AcceptChanges();

            // Editable complications row for the same event and PRID, accepted as the baseline
            // before its COMPLICATION text is set.
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS] = _vitalService.GetEditableComplications(selectedEventId, prId);
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.PRID] = prId;
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS].AcceptChanges();

            _allComplicationsTable = _vitalService.GetComplications(_chartDetails.SelectedEventId, _chartDetails.PRID);
            var concatenatedComplicationsText = ProcedureHelpers.GetTableColumnConcatenatedString(_allComplicationsTable, ColumnStringDeclarations.COMPLICATION);
            // With no complications on record, the default is used: "4500" when the services flag
            // is 1, otherwise an empty string.
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = string.IsNullOrEmpty(concatenatedComplicationsText) ? GetComplicationDefaultValue() : concatenatedComplicationsText;

            // Publishes every row to Tables under its TablesRequired key so the view and the
            // attached lookups can bind to it.
            TablesRequired.ForEach(t => Tables.AddTableProperty(t.Key, t.Value));
        }

        protected override void RegisterLookups() {
            // Adds one collection per required lookup, filled by name from the lookup service.
            _lookupsRequired.ForEach(l => LookupsRequired.Add(l.Key.ToUpper(), new ObservableCollection<object>(_lookupService.GetLookupFor(l.Value.ToUpper()))));

            // When the procedure row is null, nothing at all reaches Lookups, not even the lookups
            // added above, because the publishing step sits inside this block.
            if (TablesRequired[TableStringDeclarations.PR_PROCEDURES] != null) {
                LookupsRequired.Add(LookupStringDeclarations.CREWID, new ObservableCollection<object>(
                    _vitalService.GetProcedureCrewId(_chartDetails.PRID)));

                // The authorization list starts with a blank entry whose value is null. Entries
                // filtered by the procedure's PRID follow, then every row of TB_PRPROCEDURE_AUTH
                // in name order.
                LookupsRequired.Add(LookupStringDeclarations.AUTHORIZATION, new ObservableCollection<object> { new LookupValue { Display = "", Value = null } });
                LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(
                    _lookupService.GetFilteredLookupFor(LookupStringDeclarations.AUTHORIZATION, TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID])));

                LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(
                    _lookupService.GetLookupFromQuery("select NAME as Display, ID as value from TB_PRPROCEDURE_AUTH order by NAME")));

                LookupsRequired.ForEach(l => Lookups.AddLookupsProperty(l.Key, l.Value));
            }
        }

        /// <summary>
        /// This view model registers no commands.
        /// </summary>
        protected override void RegisterCommands() { }

        /// <summary>
        /// This view model registers no extra properties.
        /// </summary>
        protected override void RegisterProperties() { }

        protected override void RegisterAttachedLookup() {
            // Each call ties a lookup to a column of the named table under a property name; for
            // example, CREWIDVALUE maps the crew id lookup onto the ID column.
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "CREWIDVALUE", LookupStringDeclarations.CREWID, ColumnStringDeclarations.ID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "RESPONSEVALUE", LookupStringDeclarations.RESPONSE, ColumnStringDeclarations.RESPONSE);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "AUTHORIZATIONVALUE", LookupStringDeclarations.AUTHORIZATION, ColumnStringDeclarations.CONSULT_EVENTID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "RESCUECODEVALUE", LookupStringDeclarations.RESCUEPROCODE, ColumnStringDeclarations.NEMSIS3);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "ROLEPERFORMEDVALUE", LookupStringDeclarations.ROLEPERFORMED, ColumnStringDeclarations.ROLE_PERFORMED);
            // Multi-select bindings work on the semicolon-separated text that RegisterTables
            // prepares, and this one targets the complications row.
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROC_COMPLICATIONS, "COMPLICATIONSVALUE", LookupStringDeclarations.COMPLICATIONS, ColumnStringDeclarations.COMPLICATION);
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROCEDURES, "RESCUETYPESVALUE", LookupStringDeclarations.RESCUETYPES, ColumnStringDeclarations.FIELD3);
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROCEDURES, "HYDRAULICSVALUE", LookupStringDeclarations.HYDRAULICS, ColumnStringDeclarations.FIELD1);
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROCEDURES, "RESCUETOOLSVALUE", LookupStringDeclarations.RESCUETOOLS, ColumnStringDeclarations.FIELD2);
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROCEDURES, "RESCUEREHABSVALUE", LookupStringDeclarations.RESCUEREHABS, ColumnStringDeclarations.FIELD4);
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROCEDURES, "RESCUEACTIVATIONSVALUE", LookupStringDeclarations.RESCUEACTIVATIONS, ColumnStringDeclarations.FIELD5);
        }

        /// <summary>
        /// Turns stored comma-separated text into the multi-select form, e.g. "a,b,c" becomes
        /// "a;b;c".
        /// </summary>
        private string ConvertToMultiSelect(string tableName, string columnName) {
            return TablesRequired[tableName][columnName].ToSafeString().Replace(',', ';');
        }

        /// <summary>
        /// Returns the text "4500" only when PR_COMPLICATION_DEFAULT is non-empty and converts to
        /// 1; otherwise it returns an empty string. A non-numeric flag makes Convert.ToInt32 throw
        /// a FormatException.
        /// </summary>
        private string GetComplicationDefaultValue() {
            var complicationValue = string.Empty;
            var pr_complication_default = TablesRequired[TableStringDeclarations.SERVICES]["PR_COMPLICATION_DEFAULT"];
            
            if (!string.IsNullOrEmpty(pr_complication_default.ToSafeString()) && Convert.ToInt32(pr_complication_default) == 1) {
                complicationValue = _compValue.ToSafeString();
            }

            return complicationValue;
        }

        private void ShowHideControls() {
            var showPg8V3Procedures = TablesRequired[TableStringDeclarations.SERVICES][ColumnStringDeclarations.SHOW_PG8_V3_PROCEDURES].ToSafeString();

            // The field is shown only when the services flag is exactly "1" and the rescue code
            // lookup has more than one entry; for example, flag "1" with a single entry hides it.
            if (showPg8V3Procedures == "1" && _lookupService.GetLookupFor(LookupStringDeclarations.RESCUEPROCODE).Count() > 1) {
                IsRescueCodeVisible = true;
            }
            else {
                IsRescueCodeVisible = false;
            }
        }
    }
}
