/*
 * Loads, edits and saves one airway procedure of a patient record. The constructor first loads the
 * service settings, the procedure row and four child selection tables, then the lookup lists, and
 * then binds the lists to columns. The code-visibility check and the action listener depend on the
 * tables and lists stored by the earlier steps. The view edits the procedure row directly, and a
 * change to the action column recomputes whether the oxygen device field is shown. SaveProcedure
 * takes the vitals row from the caller, copies its event and time onto the procedure, rebuilds the
 * comment and writes the procedure and its four selections; RemoveProcedure discards the unsaved
 * edits instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;

using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// View model for one airway procedure entry: the action (Oxygen with its delivery device in
    /// FIELD7), the indications, the airway complications and the reasons a failed airway failed,
    /// each kept in its own child table with one row per chosen value, and the usual success,
    /// response, complication and authorization fields.
    /// </summary>
    public class ProcedureAirwayViewModel : ProcedureBaseViewModel
    {
        /// <summary>
        /// The complication used as the default when the service enables one.
        /// </summary>
        private const int CompValue = 4500;
        /// <summary>
        /// Compared against FIELD3 after trimming and ignoring case, so " oxygen " also shows the
        /// device field.
        /// </summary>
        private const string Oxygen = "Oxygen";

        private readonly ILookupService _lookupService;
        private readonly IVitalService _vitalService;
        private readonly ChartDetails _chartDetails;
        private bool _isAirwayCodeVisible;
        private bool _isViaVisible;

        /// <summary>
        /// Lists loaded as-is by name in RegisterLookups. The crew and authorization lists are
        /// built separately because they depend on this record's PRID.
        /// </summary>
        private readonly string[] _lookupsRequired =
        {
            LookupStringDeclarations.SUCCESSFUL, LookupStringDeclarations.COMPLICATIONS, LookupStringDeclarations.RESPONSE,
            LookupStringDeclarations.AIRWAYACTION, LookupStringDeclarations.AIRWAYPROCODE, LookupStringDeclarations.ROLEPERFORMED,
            LookupStringDeclarations.VIA, LookupStringDeclarations.COMPLICATIONAIRWAYINTUBATION, LookupStringDeclarations.REASONFAIL,
            LookupStringDeclarations.INDICATION
        };

        public ProcedureAirwayViewModel(ILookupService lookupService, IVitalService vitalService, ChartDetails chartDetails)
        {
            _lookupService = lookupService;
            _vitalService = vitalService;
            _chartDetails = chartDetails;

            // Order matters here. The code-visibility check reads SERVICES and the AIRWAYPROCODE
            // list, and the FIELD3 listener needs the procedure row, so both must already be
            // registered.
            RegisterTables();
            RegisterLookups();
            RegisterAttachedLookup();
            // The code field is shown only when the service flag is exactly "1" and the list has
            // more than one entry. For example, flag "1" with 3 entries shows it; flag "1" with 1
            // entry, or flag "0" with any count, hides it.
            IsAirwayCodeVisible = TablesRequired[TableStringDeclarations.SERVICES][ColumnStringDeclarations.SHOW_PG8_V3_PROCEDURES].ToSafeString() == "1"
                                  && LookupsRequired[LookupStringDeclarations.AIRWAYPROCODE].Count > 1;
            // Sets IsViaVisible once from the loaded action, so an existing Oxygen entry shows its
            // device without waiting for a change.
            OnActionChanged(null, null);
        }

        #region Properties

        public bool IsAirwayCodeVisible
        {
            get { return _isAirwayCodeVisible; }
            set
            {
                _isAirwayCodeVisible = value;
                RaisePropertyChanged("IsAirwayCodeVisible");
            }
        }

        /// <summary>
        /// The oxygen delivery device (FIELD7) is asked for only when the action is Oxygen.
        /// </summary>
        public bool IsViaVisible
        {
            get { return _isViaVisible; }
            set
            {
                _isViaVisible = value;
                RaisePropertyChanged("IsViaVisible");
            }
        }

        #endregion

        #region Public Methods

        public override void SaveProcedure(object vitalsTable)
        {
            TableRow procedure = TablesRequired[TableStringDeclarations.PR_PROCEDURES];
            // The default is applied again here in case the user cleared the complication. When
            // the service does not enable a default, the value stays empty.
            if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString()))
            {
                TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = GetComplicationDefaultValue();
            }
            // The caller's vitals row becomes part of this record only at save time. The procedure
            // copies its EVENTID and DT, so it is stored under the same event and time as those
            // vitals.
            TablesRequired[TableStringDeclarations.PR_VITALS] = vitalsTable as TableRow;
            procedure[ColumnStringDeclarations.EVENTID] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.EVENTID];
            procedure[ColumnStringDeclarations.DT] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.DT];
            procedure[ColumnStringDeclarations.PROCEDURE] = StringDeclarations.Airway;
            // Drops a device picked while the action was Oxygen, so a later switch to another
            // action does not save a stale FIELD7.
            if (!IsViaVisible)
            {
                procedure[ColumnStringDeclarations.FIELD7] = null;
            }
            // Rebuilt from USER_COMMENTS on every save, so generated text never accumulates. The
            // result starts with a space when the user comment is empty.
            procedure[ColumnStringDeclarations.COMMENTS] = procedure[ColumnStringDeclarations.USER_COMMENTS].ToSafeString() + " "
                + CommentGenerator.GetAirwayComment(procedure, TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS],
                    TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS_AIRWAY], TablesRequired[TableStringDeclarations.PR_PROC_AIRWAY_FAIL]);
            // The procedure row is written before its four child selections.
            _vitalService.SaveVitals(procedure, TableStringDeclarations.PR_PROCEDURES, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID);

            // Each child table is saved through its own insert and delete pair. Complications are
            // keyed on COMPLICATION and the other three on ID, the same keys LoadSelection used.
            SaveSelection(TableStringDeclarations.PR_PROC_COMPLICATIONS, ColumnStringDeclarations.COMPLICATION, _vitalService.InsertComplications, _vitalService.DeleteComplications);
            SaveSelection(TableStringDeclarations.PR_PROC_COMPLICATIONS_AIRWAY, ColumnStringDeclarations.ID, _vitalService.InsertAirwayIntubationComplications, _vitalService.DeleteAirwwayIntubationComplications);
            SaveSelection(TableStringDeclarations.PR_PROC_AIRWAY_FAIL, ColumnStringDeclarations.ID, _vitalService.InsertReasons, _vitalService.DeleteReasons);
            SaveSelection(TableStringDeclarations.PR_PROC_AIRWAY_INDICATOR, ColumnStringDeclarations.ID, _vitalService.InsertIndications, _vitalService.DeleteIndications);
        }

        public override bool RemoveProcedure()
        {
            // Rolls back every registered row except the vitals, which belongs to the caller, and
            // skips null entries, such as vitals never assigned. The method always reports
            // success.
            TablesRequired.Where(t => t.Key != TableStringDeclarations.PR_VITALS && t.Value != null).ForEach(t => t.Value.RejectChanges());
            return true;
        }

        #endregion

        #region Registration

        protected override void RegisterTables()
        {
            decimal prId = _chartDetails.PRID;
            decimal eventId = _chartDetails.SelectedEventId;

            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.Services;
            // Accepting the services row makes its loaded values the baseline, so a later
            // RejectChanges in RemoveProcedure returns to them.
            TablesRequired[TableStringDeclarations.SERVICES].AcceptChanges();

            TableRow procedure = _vitalService.GetEditableProcedures(eventId, _chartDetails.SelectedProcedure.ToSafeString());
            procedure[ColumnStringDeclarations.PRID] = prId;
            // An event id of zero means a new entry, which gets the current time. An existing
            // entry keeps its stored DT.
            if (eventId == 0)
            {
                procedure[ColumnStringDeclarations.DT] = DateTime.Now;
            }
            // Accepting here makes the filled-in PRID and DT part of the baseline. RemoveProcedure
            // then restores them instead of discarding them.
            procedure.AcceptChanges();
            TablesRequired[TableStringDeclarations.PR_PROCEDURES] = procedure;

            LoadSelection(TableStringDeclarations.PR_PROC_COMPLICATIONS, ColumnStringDeclarations.COMPLICATION, prId,
                _vitalService.GetEditableComplications(eventId, prId), _vitalService.GetComplications(eventId, prId));
            // A default is filled in only when no complication was loaded, so a stored choice is
            // never replaced.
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

            TablesRequired.ForEach(t => Tables.AddTableProperty(t.Key, t.Value));
        }

        protected override void RegisterLookups()
        {
            // Each name in _lookupsRequired gets a list straight from the lookup service.
            _lookupsRequired.ForEach(l => LookupsRequired.Add(l, new ObservableCollection<object>(_lookupService.GetLookupFor(l))));
            LookupsRequired.Add(LookupStringDeclarations.CREWID, new ObservableCollection<object>(_vitalService.GetProcedureCrewId(_chartDetails.PRID)));
            // The authorization list starts with a blank entry whose value is null, so the field
            // can be left empty. Entries filtered for this PRID follow, then every row of
            // TB_PRPROCEDURE_AUTH in name order.
            LookupsRequired.Add(LookupStringDeclarations.AUTHORIZATION, new ObservableCollection<object> { new LookupValue { Display = "", Value = null } });
            LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(
                _lookupService.GetFilteredLookupFor(LookupStringDeclarations.AUTHORIZATION, _chartDetails.PRID)));
            LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(
                _lookupService.GetLookupFromQuery("select NAME as Display, ID as value from TB_PRPROCEDURE_AUTH order by NAME")));
            // Runs after every list has been added; a list added later would not be exposed to the
            // view.
            LookupsRequired.ForEach(l => Lookups.AddLookupsProperty(l.Key, l.Value));
        }

        protected override void RegisterAttachedLookup()
        {
            // Each call ties a named display property to a lookup list and the column it writes.
            // For example, VIAVALUE writes a VIA entry into FIELD7.
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "CREWIDVALUE", LookupStringDeclarations.CREWID, ColumnStringDeclarations.ID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "SUCCESSFULVALUE", LookupStringDeclarations.SUCCESSFUL, ColumnStringDeclarations.S);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "RESPONSEVALUE", LookupStringDeclarations.RESPONSE, ColumnStringDeclarations.RESPONSE);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "AUTHORIZATIONVALUE", LookupStringDeclarations.AUTHORIZATION, ColumnStringDeclarations.CONSULT_EVENTID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "AIRWAYCODEVALUE", LookupStringDeclarations.AIRWAYPROCODE, ColumnStringDeclarations.NEMSIS3);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "ROLEPERFORMEDVALUE", LookupStringDeclarations.ROLEPERFORMED, ColumnStringDeclarations.ROLE_PERFORMED);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "AIRWAYACTIONVALUE", LookupStringDeclarations.AIRWAYACTION, ColumnStringDeclarations.FIELD3);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "VIAVALUE", LookupStringDeclarations.VIA, ColumnStringDeclarations.FIELD7);
            // Multiple-selection bindings for the four child tables, using the same key columns as
            // LoadSelection and SaveSelection.
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROC_COMPLICATIONS, "COMPLICATIONSVALUE", LookupStringDeclarations.COMPLICATIONS, ColumnStringDeclarations.COMPLICATION);
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROC_COMPLICATIONS_AIRWAY, "AIRWAYCOMPLICATIONSVALUE", LookupStringDeclarations.COMPLICATIONAIRWAYINTUBATION, ColumnStringDeclarations.ID);
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROC_AIRWAY_FAIL, "REASONFAILVALUE", LookupStringDeclarations.REASONFAIL, ColumnStringDeclarations.ID);
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROC_AIRWAY_INDICATOR, "INDICATIONVALUE", LookupStringDeclarations.INDICATION, ColumnStringDeclarations.ID);
            // Only changes to FIELD3 on the procedure row recompute IsViaVisible.
            AddWeakEventListener(TablesRequired[TableStringDeclarations.PR_PROCEDURES], OnActionChanged, ColumnStringDeclarations.FIELD3);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Neither argument is read, which is why the constructor can call this with nulls.
        /// </summary>
        private void OnActionChanged(object source, PropertyChangedEventArgs args)
        {
            IsViaVisible = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString().Trim()
                .Equals(Oxygen, StringComparison.InvariantCultureIgnoreCase);
        }

        private string GetComplicationDefaultValue()
        {
            object compDefault = TablesRequired[TableStringDeclarations.SERVICES]["PR_COMPLICATION_DEFAULT"];
            // A flag of 1 returns CompValue as text ("4500"); 0 or an empty value returns an empty
            // string. A non-empty flag must convert to an integer.
            return !string.IsNullOrEmpty(compDefault.ToSafeString()) && Convert.ToInt32(compDefault) == 1 ? CompValue.ToSafeString() : string.Empty;
        }

        #endregion
    }
}
