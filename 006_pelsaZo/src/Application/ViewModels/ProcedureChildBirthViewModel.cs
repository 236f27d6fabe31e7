/*
 * Edits one childbirth entry: a procedure row, a complication selection row and a fetal assessment
 * row for the selected event, plus a flag for showing the procedure-code picker. The constructor
 * loads and publishes the rows, then the lookups, then binds the *VALUE properties to both, and
 * computes IsCodeVisible last because it needs the SERVICES row and the CBPROCODE list. On save
 * the procedure is written first, and the complication and fetal assessment rows then take its
 * PRID and EVENTID. RemoveProcedure instead rolls every loaded row back to the state accepted at
 * load.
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
    /// View model for one childbirth entry: the action (FIELD3), the fetal assessment of the event
    /// (PR_FETAL_ASSESSMENT: variability, deep tendon reflexes, accelerations, decelerations and
    /// uterine contraction strength), and the usual success, response, complication and
    /// authorization fields.
    /// </summary>
    public class ProcedureChildBirthViewModel : ProcedureBaseViewModel
    {
        /// <summary>
        /// The complication used as the default when the service enables one.
        /// </summary>
        private const int CompValue = 4500;

        private readonly ILookupService _lookupService;
        private readonly IVitalService _vitalService;
        private readonly ChartDetails _chartDetails;
        private bool _isCodeVisible;

        /// <summary>
        /// Each name here is fetched from the lookup service; CBPROCODE feeds both the CODEVALUE
        /// picker and the IsCodeVisible test.
        /// </summary>
        private readonly string[] _lookupsRequired =
        {
            LookupStringDeclarations.SUCCESSFUL, LookupStringDeclarations.COMPLICATIONS, LookupStringDeclarations.RESPONSE,
            LookupStringDeclarations.ROLEPERFORMED, LookupStringDeclarations.CHILDBIRTHACTION, LookupStringDeclarations.CBPROCODE,
            LookupStringDeclarations.CHILDBIRTHVARIABILITY, LookupStringDeclarations.CHILDBIRTHDTR, LookupStringDeclarations.ACCELERATIONS,
            LookupStringDeclarations.DECELERATIONS, LookupStringDeclarations.CHILDBIRTHUCSTRENGTH
        };

        public ProcedureChildBirthViewModel(ILookupService lookupService, IVitalService vitalService, ChartDetails chartDetails)
        {
            _lookupService = lookupService;
            _vitalService = vitalService;
            _chartDetails = chartDetails;

            // RegisterAttachedLookup needs the table models published by RegisterTables, and
            // IsCodeVisible below needs both SERVICES and CBPROCODE, so these calls come first.
            RegisterTables();
            RegisterLookups();
            RegisterAttachedLookup();
            // The setting is compared as text with "1". Example: setting 1 with three codes gives
            // true; setting 1 with a single code, or setting 0, gives false.
            IsCodeVisible = TablesRequired[TableStringDeclarations.SERVICES][ColumnStringDeclarations.SHOW_PG8_V3_PROCEDURES].ToSafeString() == "1"
                            && LookupsRequired[LookupStringDeclarations.CBPROCODE].Count > 1;
        }

        #region Properties

        /// <summary>
        /// The NEMSIS procedure code is asked for when the service shows version 3 procedure codes
        /// and there is more than one to choose from.
        /// </summary>
        public bool IsCodeVisible
        {
            get { return _isCodeVisible; }
            set
            {
                _isCodeVisible = value;
                // The change is raised on every set, even when the value is the same.
                RaisePropertyChanged("IsCodeVisible");
            }
        }

        #endregion

        #region Public Methods

        public override void SaveProcedure(object vitalsTable)
        {
            TableRow procedure = TablesRequired[TableStringDeclarations.PR_PROCEDURES];
            // Re-applies the default in case the user cleared every complication; if the service
            // has no default the column stays empty and SaveSelection deletes every stored
            // complication row.
            if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString()))
            {
                TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = GetComplicationDefaultValue();
            }
            // vitalsTable has to be a TableRow; anything else is stored as null and the next line
            // throws.
            TablesRequired[TableStringDeclarations.PR_VITALS] = vitalsTable as TableRow;
            procedure[ColumnStringDeclarations.EVENTID] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.EVENTID];
            // The entry is dated by the vitals row, replacing whatever DT was loaded or set at
            // open.
            procedure[ColumnStringDeclarations.DT] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.DT];
            procedure[ColumnStringDeclarations.PROCEDURE] = StringDeclarations.Childbirth;
            // COMMENTS is regenerated from scratch on each save: user text, a space, then the
            // summary built from the procedure, complication and fetal assessment rows.
            procedure[ColumnStringDeclarations.COMMENTS] = procedure[ColumnStringDeclarations.USER_COMMENTS].ToSafeString() + " "
                + CommentGenerator.GetChildBirthComment(procedure, TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS],
                    TablesRequired[TableStringDeclarations.PR_FETAL_ASSESSMENT]);
            _vitalService.SaveVitals(procedure, TableStringDeclarations.PR_PROCEDURES, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID);

            // Must follow the procedure's EVENTID assignment, because each newly chosen
            // complication is inserted with the procedure's PRID and EVENTID; stored rows no
            // longer chosen are deleted.
            SaveSelection(TableStringDeclarations.PR_PROC_COMPLICATIONS, ColumnStringDeclarations.COMPLICATION, _vitalService.InsertComplications, _vitalService.DeleteComplications);

            TableRow fetalAssessment = TablesRequired[TableStringDeclarations.PR_FETAL_ASSESSMENT];
            // Unlike the procedure row, the fetal assessment gets its PRID and EVENTID only here
            // at save; its date is left as loaded.
            fetalAssessment[ColumnStringDeclarations.PRID] = procedure[ColumnStringDeclarations.PRID];
            fetalAssessment[ColumnStringDeclarations.EVENTID] = procedure[ColumnStringDeclarations.EVENTID];
            _vitalService.SaveVitals(fetalAssessment, TableStringDeclarations.PR_FETAL_ASSESSMENT, "SQL_PR_FETAL_ASSESSMENT_ID", "SQL_PR_FETAL_ASSESSMENT_ID");
        }

        public override bool RemoveProcedure()
        {
            // Rejects unsaved changes on every loaded row, including SERVICES, while leaving the
            // vitals window's PR_VITALS row and any null entry untouched; the result is always
            // true.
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
            // Accepted so RemoveProcedure can roll it back; GetComplicationDefaultValue and
            // IsCodeVisible both read settings from this row.
            TablesRequired[TableStringDeclarations.SERVICES].AcceptChanges();

            TableRow procedure = _vitalService.GetEditableProcedures(eventId, _chartDetails.SelectedProcedure.ToSafeString());
            procedure[ColumnStringDeclarations.PRID] = prId;
            // Only when no event is selected (id 0) is the time set to now; a loaded entry keeps
            // its stored DT.
            if (eventId == 0)
            {
                procedure[ColumnStringDeclarations.DT] = DateTime.Now;
            }
            // PRID and the new DT become part of the accepted state, so RejectChanges keeps them.
            procedure.AcceptChanges();
            TablesRequired[TableStringDeclarations.PR_PROCEDURES] = procedure;

            LoadSelection(TableStringDeclarations.PR_PROC_COMPLICATIONS, ColumnStringDeclarations.COMPLICATION, prId,
                _vitalService.GetEditableComplications(eventId, prId), _vitalService.GetComplications(eventId, prId));
            // Written after LoadSelection accepted the row, so the default is an unsaved change
            // that RemoveProcedure discards.
            if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString()))
            {
                TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = GetComplicationDefaultValue();
            }
            // Loaded by event id only and accepted as fetched, with no PRID or EVENTID until save.
            TableRow fetalAssessment = _vitalService.GetEditableFetalAssessment(eventId);
            fetalAssessment.AcceptChanges();
            TablesRequired[TableStringDeclarations.PR_FETAL_ASSESSMENT] = fetalAssessment;

            // Every row in TablesRequired is published, so this runs after all of them are loaded;
            // PR_VITALS is added only at save and is not published.
            TablesRequired.ForEach(t => Tables.AddTableProperty(t.Key, t.Value));
        }

        protected override void RegisterLookups()
        {
            _lookupsRequired.ForEach(l => LookupsRequired.Add(l, new ObservableCollection<object>(_lookupService.GetLookupFor(l))));
            LookupsRequired.Add(LookupStringDeclarations.CREWID, new ObservableCollection<object>(_vitalService.GetProcedureCrewId(_chartDetails.PRID)));
            // The blank entry's null Value lets the authorization be cleared, storing null in
            // CONSULT_EVENTID; entries filtered for the chart's PRID and then the queried rows,
            // sorted by NAME, follow it.
            LookupsRequired.Add(LookupStringDeclarations.AUTHORIZATION, new ObservableCollection<object> { new LookupValue { Display = "", Value = null } });
            LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(
                _lookupService.GetFilteredLookupFor(LookupStringDeclarations.AUTHORIZATION, _chartDetails.PRID)));
            LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(
                _lookupService.GetLookupFromQuery("select NAME as Display, ID as value from TB_PRPROCEDURE_AUTH order by NAME")));
            LookupsRequired.ForEach(l => Lookups.AddLookupsProperty(l.Key, l.Value));
        }

        protected override void RegisterAttachedLookup()
        {
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "CREWIDVALUE", LookupStringDeclarations.CREWID, ColumnStringDeclarations.ID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "SUCCESSFULVALUE", LookupStringDeclarations.SUCCESSFUL, ColumnStringDeclarations.S);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "RESPONSEVALUE", LookupStringDeclarations.RESPONSE, ColumnStringDeclarations.RESPONSE);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "AUTHORIZATIONVALUE", LookupStringDeclarations.AUTHORIZATION, ColumnStringDeclarations.CONSULT_EVENTID);
            // The chosen code is stored in NEMSIS3 through CODEVALUE whether or not IsCodeVisible
            // shows the picker.
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "CODEVALUE", LookupStringDeclarations.CBPROCODE, ColumnStringDeclarations.NEMSIS3);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "ROLEPERFORMEDVALUE", LookupStringDeclarations.ROLEPERFORMED, ColumnStringDeclarations.ROLE_PERFORMED);
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROC_COMPLICATIONS, "COMPLICATIONSVALUE", LookupStringDeclarations.COMPLICATIONS, ColumnStringDeclarations.COMPLICATION);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "CHILDBIRTHACTIONVALUE", LookupStringDeclarations.CHILDBIRTHACTION, ColumnStringDeclarations.FIELD3);
            // The fetal assessment bindings name their columns with literal strings, which must
            // match the row's column names exactly.
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_FETAL_ASSESSMENT, "VARIABILITYVALUE", LookupStringDeclarations.CHILDBIRTHVARIABILITY, "VARIABLITY");
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_FETAL_ASSESSMENT, "DTRVALUE", LookupStringDeclarations.CHILDBIRTHDTR, "DTR");
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_FETAL_ASSESSMENT, "ACCELERATIONSVALUE", LookupStringDeclarations.ACCELERATIONS, "ACCELERATIONS");
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_FETAL_ASSESSMENT, "DECELERATIONSVALUE", LookupStringDeclarations.DECELERATIONS, "DECELERATIONS");
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_FETAL_ASSESSMENT, "STRENGTHVALUE", LookupStringDeclarations.CHILDBIRTHUCSTRENGTH, "STRENGTH");
        }

        #endregion

        #region Methods

        private string GetComplicationDefaultValue()
        {
            object compDefault = TablesRequired[TableStringDeclarations.SERVICES]["PR_COMPLICATION_DEFAULT"];
            // Empty or null yields ""; 1 yields "4500"; 0 or any other integer yields ""; text
            // that is not a number makes Convert.ToInt32 throw.
            return !string.IsNullOrEmpty(compDefault.ToSafeString()) && Convert.ToInt32(compDefault) == 1 ? CompValue.ToSafeString() : string.Empty;
        }

        #endregion
    }
}
