/*
 * Edits one extrication procedure of a chart. The constructor loads data rows into TablesRequired,
 * fills combo-box lists in LookupsRequired, binds combo properties to row columns, and decides
 * whether the extrication code selector shows. These steps run in that order because each later
 * one reads what an earlier one stored. SaveProcedure fills in complications and links the
 * procedure row to the given vitals row. It then builds the comment text and saves the procedure
 * row and the complications through the vital service. RemoveProcedure rolls both edit rows back
 * to the values they had when loading finished.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using System.Data;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Application.Helpers;
using System.Collections.ObjectModel;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Application.ViewModels
{
    public class ProcedureExtricationViewModel : ProcedureBaseViewModel
    {
        private readonly ILookupService _lookupService;
        private readonly IVitalService _vitalService;
        private readonly ChartDetails _chartDetails;
        /// <summary>
        /// All complications stored for the chart's selected event and PRID, loaded once in
        /// RegisterTables; SaveProcedure splits its COMPLICATION column.
        /// </summary>
        private DataTable _allComplicationsTable;
        /// <summary>
        /// Complication value used as the default when the service row's PR_COMPLICATION_DEFAULT is
        /// 1; GetComplicationDefaultValue returns it as text.
        /// </summary>
        private const int _compValue = 4500;        
        private bool _isExtricationCodeVisible;


        /// <summary>
        /// Key and value are the same lookup name. RegisterLookups upper-cases both: the key names
        /// the list and the value is passed to the lookup service.
        /// </summary>
        private readonly Dictionary<string, string> _lookupsRequired = new Dictionary<string, string>
        {
            {LookupStringDeclarations.COMPLICATIONS, LookupStringDeclarations.COMPLICATIONS},
            {LookupStringDeclarations.RESPONSE, LookupStringDeclarations.RESPONSE},
            {LookupStringDeclarations.EXTRICTIONPROCODE, LookupStringDeclarations.EXTRICTIONPROCODE},
            {LookupStringDeclarations.ROLEPERFORMED, LookupStringDeclarations.ROLEPERFORMED}
        };


        /// <summary>
        /// Calls the steps in a fixed order: rows first, then lookup lists, then combo bindings
        /// that point at both, then visibility, which reads the SERVICES row.
        /// </summary>
        public ProcedureExtricationViewModel(ILookupService lookupService, IVitalService vitalService, ChartDetails chartDetails)
        {
            _lookupService = lookupService;
            _vitalService = vitalService;
            _chartDetails = chartDetails;

            RegisterTables();
            RegisterLookups();
            RegisterAttachedLookup();
            ShowHideControls();
        }

        public bool IsExtricationCodeVisible
        {
            get { return _isExtricationCodeVisible; }
            set
            {
                _isExtricationCodeVisible = value;
                RaisePropertyChanged("IsExtricationCodeVisible");
            }
        }

        public override void SaveProcedure(object vitalsTable)
        {
            // An empty complication is replaced by the default. The default itself is empty unless
            // the service flag is 1, so the value can stay empty.
            if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString()))
            {
                TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = GetComplicationDefaultValue();
            }

            // The caller's vitals row becomes PR_VITALS, and the procedure row then copies its
            // event id and date/time, tying the procedure to that vitals entry.
            TablesRequired[TableStringDeclarations.PR_VITALS] = vitalsTable as TableRow;


            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.EVENTID] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.EVENTID];
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.DT];
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PROCEDURE] = StringDeclarations.Extrication;


            // The stored comment is the user's text, a space, then the generated extrication text.
            // For example, user text "pinned" gives "pinned " followed by the generated part.
            // Empty user text leaves a leading space.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.COMMENTS] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.USER_COMMENTS].ToSafeString() + " " + CommentGenerator.GetExtricationComment(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS], StringDeclarations.Extrication);

            _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TableStringDeclarations.PR_PROCEDURES, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID);

            // The concatenated COMPLICATION values are split on the delimiter with empty pieces
            // dropped; for example "A", delimiter, "B", delimiter gives ["A","B"].
            string[] complicationsSelected = _allComplicationsTable.GetTableColumnConcatenatedString(ColumnStringDeclarations.COMPLICATION).Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);

            SaveComplicationsDetails(complicationsSelected, _allComplicationsTable, _vitalService);
        }


        /// <summary>
        /// RejectChanges restores both rows to their last accepted state, which is the state set at
        /// the end of RegisterTables. Nothing is saved, and the method always returns true.
        /// </summary>
        public override bool RemoveProcedure()
        {
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].RejectChanges();
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS].RejectChanges();

            return true;
        }
        protected override void RegisterTables()
        {
            decimal selectedPRID = _chartDetails.PRID;
            decimal eventId = _chartDetails.SelectedEventId;

            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.GetTableRow(TableStringDeclarations.SERVICES, new Dictionary<string, object>());

            TablesRequired[TableStringDeclarations.PR_PROCEDURES] = _vitalService.GetEditableProcedures(eventId, _chartDetails.SelectedProcedure.ToSafeString());
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID] = selectedPRID;

            // With no selected event (id 0), the procedure date/time defaults to the current time.
            if (eventId == 0)
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = DateTime.Now;

            // Accepting here makes the PRID and date/time just set part of the baseline, so
            // RemoveProcedure's RejectChanges does not undo them.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].AcceptChanges();

            // The SERVICES row fetched above is replaced by the service row held on _vitalService,
            // and that row's changes are accepted.
            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.Services;
            TablesRequired[TableStringDeclarations.SERVICES].AcceptChanges();

            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS] = _vitalService.GetEditableComplications(eventId, selectedPRID);
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.PRID] = selectedPRID;
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS].AcceptChanges();

            // Reads the same event id and PRID as the locals above, directly from _chartDetails.
            _allComplicationsTable = _vitalService.GetComplications(_chartDetails.SelectedEventId, _chartDetails.PRID);
            string complications = _allComplicationsTable.GetTableColumnConcatenatedString(ColumnStringDeclarations.COMPLICATION);

            // Set after AcceptChanges, so this complication value is a pending change that
            // RemoveProcedure's RejectChanges reverts. With no stored complications and the
            // default flag at 1, the row holds the default value.
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = string.IsNullOrEmpty(complications) ? GetComplicationDefaultValue() : complications;

            // Publishes every row in TablesRequired to Tables under its table name, so views can
            // bind to it.
            TablesRequired.ForEach(t =>
            {
                Tables.AddTableProperty(t.Key, t.Value);
            });
        }

        protected override void RegisterLookups()
        {
            _lookupsRequired.ForEach(l =>
            {
                // Each list is stored under the upper-cased name and filled from the lookup
                // service by the same upper-cased name.
                LookupsRequired.Add(l.Key.ToUpper(), new ObservableCollection<object>(_lookupService.GetLookupFor(l.Value.ToUpper())));
            });


            // The crew and authorization lists are added only when the procedure row exists.
            if (TablesRequired[TableStringDeclarations.PR_PROCEDURES] != null)
            {
                LookupsRequired.Add(LookupStringDeclarations.CREWID, new ObservableCollection<object>(_vitalService.GetProcedureCrewId(_chartDetails.PRID)));

                // The authorization list starts with a blank entry whose value is null, letting
                // the selection be cleared. The PRID-filtered entries follow, then every row from
                // TB_PRPROCEDURE_AUTH ordered by name.
                LookupsRequired.Add(LookupStringDeclarations.AUTHORIZATION, new ObservableCollection<object> { new LookupValue() { Display = string.Empty, Value = null } });
                LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(
                    new ObservableCollection<object>(_lookupService.GetFilteredLookupFor(
                            LookupStringDeclarations.AUTHORIZATION,
                            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID])
                    ));
                LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(
                    new ObservableCollection<object>(_lookupService.GetLookupFromQuery("select NAME as Display, ID as value from TB_PRPROCEDURE_AUTH order by NAME"))
                );
            }


            // Runs after every list has been added, so all of them, including crew and
            // authorization, reach Lookups.
            LookupsRequired.ForEach(l =>
            {
                Lookups.AddLookupsProperty(l.Key, l.Value);
            });
        }

        protected override void RegisterCommands()
        {
        }

        protected override void RegisterProperties()
        {
        }

        /// <summary>
        /// Binds each combo property to a lookup list and a procedure column; for example
        /// AUTHORIZATIONVALUE uses the authorization list and stores into CONSULT_EVENTID. The
        /// constructor calls this after RegisterLookups.
        /// </summary>
        protected override void RegisterAttachedLookup()
        {
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "CREWIDVALUE", LookupStringDeclarations.CREWID, ColumnStringDeclarations.ID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "RESPONSEVALUE", LookupStringDeclarations.RESPONSE, ColumnStringDeclarations.RESPONSE);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "AUTHORIZATIONVALUE", LookupStringDeclarations.AUTHORIZATION, ColumnStringDeclarations.CONSULT_EVENTID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "EXTRICATIONCODEVALUE", LookupStringDeclarations.EXTRICTIONPROCODE, ColumnStringDeclarations.NEMSIS3);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "ROLEPERFORMEDVALUE", LookupStringDeclarations.ROLEPERFORMED, ColumnStringDeclarations.ROLE_PERFORMED);

            // Complications allow several selections and map onto the single COMPLICATION column
            // of the complications row, which holds the delimited string.
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROC_COMPLICATIONS, "COMPLICATIONSVALUE", LookupStringDeclarations.COMPLICATIONS, ColumnStringDeclarations.COMPLICATION);
        }

        private void ShowHideControls()
        {
            // The code selector shows only when the service's SHOW_PG8_V3_PROCEDURES reads "1" and
            // the extrication code lookup has more than one entry. A list with a single entry
            // hides it.
            if (TablesRequired[TableStringDeclarations.SERVICES][ColumnStringDeclarations.SHOW_PG8_V3_PROCEDURES].ToSafeString() == "1" && _lookupService.GetLookupFor(LookupStringDeclarations.EXTRICTIONPROCODE).Count() > 1)
            {
                IsExtricationCodeVisible = true;

            }
            else
            {
                IsExtricationCodeVisible = false;
            }
        }

        /// <summary>
        /// Returns the default complication as text when PR_COMPLICATION_DEFAULT is non-empty and
        /// converts to 1; otherwise it returns an empty string.
        /// </summary>
        private string GetComplicationDefaultValue()
        {
            string complDefVal = string.Empty;

            object complicationDefaultServices = TablesRequired[TableStringDeclarations.SERVICES]["PR_COMPLICATION_DEFAULT"];

            // The empty check runs first so Convert.ToInt32 is reached only for non-empty values.
            // A non-numeric value still makes it throw.
            if (!string.IsNullOrEmpty(complicationDefaultServices.ToSafeString()) && Convert.ToInt32(complicationDefaultServices) == 1)
            {
                complDefVal = _compValue.ToSafeString();
            }

            return complDefVal;
        }
    }

}
