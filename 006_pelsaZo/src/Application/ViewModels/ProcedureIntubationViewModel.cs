/*
 * Loads, edits and saves one intubation procedure entry for the selected event of the chart. The
 * constructor fills the rows, then the pick lists, then binds combo boxes and multi-selections to
 * columns. SaveProcedure takes the vitals row from the caller and fills the procedure row from it.
 * It saves that row first, then the four selection tables, the intubation details row and the two
 * decision rows, which all take their PRID and EVENTID from the procedure row. RemoveProcedure
 * rolls the loaded rows back instead of saving. When the selected event id is 0 the entry is new
 * and its time defaults to now.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// View model for one intubation entry: the method (FIELD3), how placement was verified
    /// (FIELD4), the transducer (FIELD5) and how the tube was secured (FIELD6); the intubation
    /// details row (PR_PROC_INTUBATION: Mallampati, laryngoscopic grade and blade, Sellick
    /// manoeuvre, stylet, cuff fill); the decision to manage the airway and its abandonment
    /// (PR_PROC_DECISION rows with ID 1 and 2); the indications, airway complications and reasons
    /// for failure as in the airway entry; and the usual success, response, complication and
    /// authorization fields.
    /// </summary>
    public class ProcedureIntubationViewModel : ProcedureBaseViewModel
    {
        /// <summary>
        /// The complication used as the default when the service enables one.
        /// </summary>
        private const int CompValue = 4500;

        private readonly ILookupService _lookupService;
        private readonly IVitalService _vitalService;
        private readonly ChartDetails _chartDetails;
        private bool _isIntubationCodeVisible;
        private bool _isDecisionToManage;
        private bool _isAbandoned;
        /// <summary>
        /// The rows for ID 1 (decision to manage) and ID 2 (abandoned) live here rather than in
        /// TablesRequired. They are not published on Tables, and only SaveDecision writes them.
        /// </summary>
        private TableRow _decisionToManage;
        private TableRow _abandoned;

        /// <summary>
        /// Each name here is loaded through the lookup service in RegisterLookups.
        /// INTUBATIONPROCODE must stay in this list, because the constructor's visibility check
        /// indexes its list directly.
        /// </summary>
        private readonly string[] _lookupsRequired =
        {
            LookupStringDeclarations.SUCCESSFUL, LookupStringDeclarations.COMPLICATIONS, LookupStringDeclarations.RESPONSE,
            LookupStringDeclarations.INTUBATIONMETHOD, LookupStringDeclarations.INTUBATIONPROCODE, LookupStringDeclarations.ROLEPERFORMED,
            LookupStringDeclarations.VERIFICATION, LookupStringDeclarations.TRANSDUCER, LookupStringDeclarations.SECUREDVIA,
            LookupStringDeclarations.CUFFFILLQTY, LookupStringDeclarations.STYLET, LookupStringDeclarations.LARYGNGOSCOPBLADE,
            LookupStringDeclarations.COMPLICATIONAIRWAYINTUBATION, LookupStringDeclarations.REASONFAIL, LookupStringDeclarations.INDICATION
        };

        public ProcedureIntubationViewModel(ILookupService lookupService, IVitalService vitalService, ChartDetails chartDetails)
        {
            // The services and chart details are stored before the Register calls, which read
            // them.
            _lookupService = lookupService;
            _vitalService = vitalService;
            _chartDetails = chartDetails;

            // Order matters: RegisterAttachedLookup binds to tables and lists by name, so
            // RegisterTables and RegisterLookups must have filled them first, and the visibility
            // check below reads both.
            RegisterTables();
            RegisterLookups();
            RegisterAttachedLookup();
            // The code field shows only when the service's SHOW_PG8_V3_PROCEDURES is "1" and
            // INTUBATIONPROCODE holds more than one entry; a list of exactly one entry keeps it
            // hidden.
            IsIntubationCodeVisible = TablesRequired[TableStringDeclarations.SERVICES][ColumnStringDeclarations.SHOW_PG8_V3_PROCEDURES].ToSafeString() == "1"
                                      && LookupsRequired[LookupStringDeclarations.INTUBATIONPROCODE].Count > 1;
        }

        #region Properties

        public bool IsIntubationCodeVisible
        {
            get { return _isIntubationCodeVisible; }
            set
            {
                _isIntubationCodeVisible = value;
                RaisePropertyChanged("IsIntubationCodeVisible");
            }
        }

        /// <summary>
        /// The decision to manage the patient with an invasive airway was made.
        /// </summary>
        public bool IsDecisionToManage
        {
            get { return _isDecisionToManage; }
            set
            {
                _isDecisionToManage = value;
                RaisePropertyChanged("IsDecisionToManage");
            }
        }

        /// <summary>
        /// The attempts at an invasive airway were abandoned.
        /// </summary>
        public bool IsAbandoned
        {
            get { return _isAbandoned; }
            set
            {
                _isAbandoned = value;
                RaisePropertyChanged("IsAbandoned");
            }
        }

        #endregion

        #region Public Methods

        public override void SaveProcedure(object vitalsTable)
        {
            TableRow procedure = TablesRequired[TableStringDeclarations.PR_PROCEDURES];
            // The service default is applied again here because the user may have cleared the
            // complication set at load; with the default off it stays empty.
            if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString()))
            {
                TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = GetComplicationDefaultValue();
            }
            // The caller's vitals row replaces the stored one. The procedure takes its EVENTID and
            // DT from it, so the procedure is filed under the same event and time as those vitals.
            TablesRequired[TableStringDeclarations.PR_VITALS] = vitalsTable as TableRow;
            procedure[ColumnStringDeclarations.EVENTID] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.EVENTID];
            procedure[ColumnStringDeclarations.DT] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.DT];
            procedure[ColumnStringDeclarations.PROCEDURE] = StringDeclarations.Intubation;
            // COMMENTS is rebuilt from USER_COMMENTS on every save, so text generated by an
            // earlier save is not carried into the next. The generator reads the procedure,
            // complication, intubation and airway complication rows as they stand now.
            procedure[ColumnStringDeclarations.COMMENTS] = procedure[ColumnStringDeclarations.USER_COMMENTS].ToSafeString() + " "
                + CommentGenerator.GetIntubationComment(procedure, TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS],
                    TablesRequired[TableStringDeclarations.PR_PROC_INTUBATION], TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS_AIRWAY]);
            // The procedure row is saved before anything copies its PRID or EVENTID, so those
            // copies see the row as it stands after this save.
            _vitalService.SaveVitals(procedure, TableStringDeclarations.PR_PROCEDURES, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID);

            // Each selection table is written through its own insert and delete service calls.
            // General complications are keyed by COMPLICATION, the three airway lists by ID.
            SaveSelection(TableStringDeclarations.PR_PROC_COMPLICATIONS, ColumnStringDeclarations.COMPLICATION, _vitalService.InsertComplications, _vitalService.DeleteComplications);
            SaveSelection(TableStringDeclarations.PR_PROC_COMPLICATIONS_AIRWAY, ColumnStringDeclarations.ID, _vitalService.InsertAirwayIntubationComplications, _vitalService.DeleteAirwwayIntubationComplications);
            SaveSelection(TableStringDeclarations.PR_PROC_AIRWAY_FAIL, ColumnStringDeclarations.ID, _vitalService.InsertReasons, _vitalService.DeleteReasons);
            SaveSelection(TableStringDeclarations.PR_PROC_AIRWAY_INDICATOR, ColumnStringDeclarations.ID, _vitalService.InsertIndications, _vitalService.DeleteIndications);

            TableRow intubation = TablesRequired[TableStringDeclarations.PR_PROC_INTUBATION];
            // The details row is linked to the procedure by PRID and EVENTID before its own save.
            intubation[ColumnStringDeclarations.PRID] = procedure[ColumnStringDeclarations.PRID];
            intubation[ColumnStringDeclarations.EVENTID] = procedure[ColumnStringDeclarations.EVENTID];
            _vitalService.SaveVitals(intubation, TableStringDeclarations.PR_PROC_INTUBATION, ColumnStringDeclarations.SQL_PR_PROC_INTUBATION_ID, ColumnStringDeclarations.SQL_PR_PROC_INTUBATION_ID);
            // The decision rows go last and also take PRID and EVENTID from the procedure row.
            SaveDecision(_decisionToManage, 1, IsDecisionToManage, _vitalService.InsertDecisionToManage, _vitalService.DeleteDecisionToManage);
            SaveDecision(_abandoned, 2, IsAbandoned, _vitalService.InsertAbandoned, _vitalService.DeleteAbandoned);
        }

        public override bool RemoveProcedure()
        {
            // Every loaded row except the caller-supplied vitals row is rolled back, and null
            // entries are skipped. The decision rows are fields, not TablesRequired entries, so
            // this loop leaves them as they are. The method always reports success.
            TablesRequired.Where(t => t.Key != TableStringDeclarations.PR_VITALS && t.Value != null).ForEach(t => t.Value.RejectChanges());
            return true;
        }

        #endregion

        #region Registration

        protected override void RegisterTables()
        {
            // Both values key every service read below.
            decimal prId = _chartDetails.PRID;
            decimal eventId = _chartDetails.SelectedEventId;

            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.Services;
            // The services row is accepted as loaded, so it starts out with no pending changes.
            TablesRequired[TableStringDeclarations.SERVICES].AcceptChanges();

            TableRow procedure = _vitalService.GetEditableProcedures(eventId, _chartDetails.SelectedProcedure.ToSafeString());
            // PRID and, for a new entry (event id 0), the current time are set before
            // AcceptChanges. They therefore count as loaded values rather than edits.
            procedure[ColumnStringDeclarations.PRID] = prId;
            if (eventId == 0)
            {
                procedure[ColumnStringDeclarations.DT] = DateTime.Now;
            }
            procedure.AcceptChanges();
            TablesRequired[TableStringDeclarations.PR_PROCEDURES] = procedure;

            // Each selection table is loaded from its editable row and the stored choices for this
            // event and PRID.
            LoadSelection(TableStringDeclarations.PR_PROC_COMPLICATIONS, ColumnStringDeclarations.COMPLICATION, prId,
                _vitalService.GetEditableComplications(eventId, prId), _vitalService.GetComplications(eventId, prId));
            // An empty complication starts with the service default (see
            // GetComplicationDefaultValue).
            if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString()))
            {
                TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = GetComplicationDefaultValue();
            }
            LoadSelection(TableStringDeclarations.PR_PROC_COMPLICATIONS_AIRWAY, ColumnStringDeclarations.ID, prId,
                _vitalService.GetEditableAirwayIntubationComplications(eventId, prId), _vitalService.GetAirwayIntubationComplications(eventId, prId));
            LoadSelection(TableStringDeclarations.PR_PROC_AIRWAY_FAIL, ColumnStringDeclarations.ID, prId,
                _vitalService.GetEditableReasonFails(eventId, prId), _vitalService.GetReasonFails(eventId, prId));
            LoadSelection(TableStringDeclarations.PR_PROC_AIRWAY_INDICATOR, ColumnStringDeclarations.ID, prId,
                _vitalService.GetEditableIndications(eventId, prId), _vitalService.GetIndications(eventId, prId));

            TableRow intubation = _vitalService.GetEditableIntubation(eventId, prId);
            intubation.AcceptChanges();
            TablesRequired[TableStringDeclarations.PR_PROC_INTUBATION] = intubation;
            // Each flag starts from whether its row already has a stored key: a null
            // SQL_PR_PROC_DECISION_ID means nothing is saved, so the box starts cleared.
            _decisionToManage = _vitalService.GetEditableDECToManage(eventId, prId);
            _abandoned = _vitalService.GetEditableAbaondoned(eventId, prId);
            IsDecisionToManage = _decisionToManage["SQL_PR_PROC_DECISION_ID"] != null;
            IsAbandoned = _abandoned["SQL_PR_PROC_DECISION_ID"] != null;

            // Only the rows in TablesRequired are published on Tables for binding; this runs last
            // so every row above is included.
            TablesRequired.ForEach(t => Tables.AddTableProperty(t.Key, t.Value));
        }

        protected override void RegisterLookups()
        {
            _lookupsRequired.ForEach(l => LookupsRequired.Add(l, new ObservableCollection<object>(_lookupService.GetLookupFor(l))));
            // The crew list comes from the vital service, filtered by PRID, rather than from the
            // lookup service.
            LookupsRequired.Add(LookupStringDeclarations.CREWID, new ObservableCollection<object>(_vitalService.GetProcedureCrewId(_chartDetails.PRID)));
            // The authorization list opens with an empty entry whose Value is null, so the combo
            // can show no authorization.
            LookupsRequired.Add(LookupStringDeclarations.AUTHORIZATION, new ObservableCollection<object> { new LookupValue { Display = "", Value = null } });
            // Entries filtered for PRID follow the empty one, then every entry of
            // TB_PRPROCEDURE_AUTH ordered by NAME.
            LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(
                _lookupService.GetFilteredLookupFor(LookupStringDeclarations.AUTHORIZATION, _chartDetails.PRID)));
            LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(
                _lookupService.GetLookupFromQuery("select NAME as Display, ID as value from TB_PRPROCEDURE_AUTH order by NAME")));
            // Lookups are published only once every list, including the three built here, is
            // complete.
            LookupsRequired.ForEach(l => Lookups.AddLookupsProperty(l.Key, l.Value));
        }

        protected override void RegisterAttachedLookup()
        {
            // Each combo property maps a lookup entry's Value to one column. The intubation detail
            // combos target PR_PROC_INTUBATION; all the others target PR_PROCEDURES.
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "CREWIDVALUE", LookupStringDeclarations.CREWID, ColumnStringDeclarations.ID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "SUCCESSFULVALUE", LookupStringDeclarations.SUCCESSFUL, ColumnStringDeclarations.S);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "RESPONSEVALUE", LookupStringDeclarations.RESPONSE, ColumnStringDeclarations.RESPONSE);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "AUTHORIZATIONVALUE", LookupStringDeclarations.AUTHORIZATION, ColumnStringDeclarations.CONSULT_EVENTID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "INTUBATIONCODEVALUE", LookupStringDeclarations.INTUBATIONPROCODE, ColumnStringDeclarations.NEMSIS3);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "ROLEPERFORMEDVALUE", LookupStringDeclarations.ROLEPERFORMED, ColumnStringDeclarations.ROLE_PERFORMED);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "INTUBATIONMETHODVALUE", LookupStringDeclarations.INTUBATIONMETHOD, ColumnStringDeclarations.FIELD3);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "VERIFICATIONVALUE", LookupStringDeclarations.VERIFICATION, ColumnStringDeclarations.FIELD4);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "TRANSDUCERVALUE", LookupStringDeclarations.TRANSDUCER, ColumnStringDeclarations.FIELD5);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "SECUREDVIAVALUE", LookupStringDeclarations.SECUREDVIA, ColumnStringDeclarations.FIELD6);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROC_INTUBATION, "SELLICKVALUE", LookupStringDeclarations.TRANSDUCER, ColumnStringDeclarations.SELLICK_MANUEVER);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROC_INTUBATION, "CUFFFILLVALUE", LookupStringDeclarations.CUFFFILLQTY, ColumnStringDeclarations.CUFF_FILL);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROC_INTUBATION, "STYLETVALUE", LookupStringDeclarations.STYLET, ColumnStringDeclarations.STYLET);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROC_INTUBATION, "LARYNGOSCOPICBLADEVALUE", LookupStringDeclarations.LARYGNGOSCOPBLADE, ColumnStringDeclarations.LARYNGOSCOPIC_BLADE);
            // The four multi-selection properties use the same tables and key columns that
            // LoadSelection and SaveSelection use.
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROC_COMPLICATIONS, "COMPLICATIONSVALUE", LookupStringDeclarations.COMPLICATIONS, ColumnStringDeclarations.COMPLICATION);
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROC_COMPLICATIONS_AIRWAY, "AIRWAYCOMPLICATIONSVALUE", LookupStringDeclarations.COMPLICATIONAIRWAYINTUBATION, ColumnStringDeclarations.ID);
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROC_AIRWAY_FAIL, "REASONFAILVALUE", LookupStringDeclarations.REASONFAIL, ColumnStringDeclarations.ID);
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROC_AIRWAY_INDICATOR, "INDICATIONVALUE", LookupStringDeclarations.INDICATION, ColumnStringDeclarations.ID);
        }

        #endregion

        #region Methods

        /// <summary>
        /// A decision flag is one PR_PROC_DECISION row (ID 1 or 2): inserted when the flag is set
        /// and no row is stored, deleted when the flag is cleared and a row is stored.
        /// </summary>
        private void SaveDecision(TableRow decision, int id, bool isSet, Func<TableRow, bool> insert, Func<TableRow, bool> delete)
        {
            // A row counts as stored when its key is not null. When the flag and the stored state
            // already agree (set and stored, or cleared and not stored), nothing is written.
            bool isStored = decision["SQL_PR_PROC_DECISION_ID"] != null;
            if (isSet && !isStored)
            {
                decision[ColumnStringDeclarations.PRID] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID];
                decision[ColumnStringDeclarations.EVENTID] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.EVENTID];
                // ID tells the two decision kinds apart in the one table: 1 for the decision to
                // manage, 2 for abandoned.
                decision[ColumnStringDeclarations.ID] = id;
                insert(decision);
            }
            else if (!isSet && isStored)
            {
                delete(decision);
                // The key is cleared after the delete so the row counts as not stored, and a later
                // save with the flag set inserts it again.
                decision["SQL_PR_PROC_DECISION_ID"] = null;
            }
        }

        private string GetComplicationDefaultValue()
        {
            // Example: a PR_COMPLICATION_DEFAULT of 1 gives CompValue as text, "4500". A value of
            // 0, or an empty value, gives an empty string, which leaves the complication unset.
            object compDefault = TablesRequired[TableStringDeclarations.SERVICES]["PR_COMPLICATION_DEFAULT"];
            return !string.IsNullOrEmpty(compDefault.ToSafeString()) && Convert.ToInt32(compDefault) == 1 ? CompValue.ToSafeString() : string.Empty;
        }

        #endregion
    }
}
