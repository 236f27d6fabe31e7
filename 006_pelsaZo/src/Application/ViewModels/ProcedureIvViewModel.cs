/*
 * Edits and saves one IV procedure record for the selected chart event, along with its
 * complications. The constructor must run its steps in order. RegisterTables loads the procedure,
 * services and complication rows into TablesRequired. RegisterLookups reads the procedure row and
 * publishes the picklists. RegisterAttachedLookup binds the picklists to columns, and the last two
 * steps read the published data to set visibility and a default IV type. SaveProcedure then copies
 * event data from the vitals row, builds the comment, and saves the procedure and its
 * complications through the vital service, while RemoveProcedure rolls both edited rows back to
 * their accepted state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Application.ViewModels
{
    public class ProcedureIvViewModel : ProcedureBaseViewModel
    {
        /// <summary>
        /// Complication value written as the default when the services row's
        /// PR_COMPLICATION_DEFAULT flag converts to 1; see GetComplicationDefaultValue.
        /// </summary>
        private const int _compValue = 4500;

        private readonly ILookupService _lookupService;
        private readonly IVitalService _vitalService;
        private readonly ChartDetails _chartDetails;
        /// <summary>
        /// Every complication stored for the event, as loaded in RegisterTables; SaveProcedure
        /// splits its concatenated COMPLICATION column to decide what to save.
        /// </summary>
        private DataTable _allComplicationsTable;
        private bool _isIvCodeVisible;

        public bool IsIvCodeVisible
        {
            get { return _isIvCodeVisible; }
            set
            {
                _isIvCodeVisible = value;
                RaisePropertyChanged("IsIVCodeVisible");
            }
        }

        /// <summary>
        /// Key and value are the same lookup name; RegisterLookups upper-cases both, so the key is
        /// the published lookup name and the value is the name queried from the lookup service.
        /// </summary>
        readonly Dictionary<string, string> _lookupsRequired = new Dictionary<string, string>()
        {
            { LookupStringDeclarations.SUCCESSFUL, LookupStringDeclarations.SUCCESSFUL },
            { LookupStringDeclarations.COMPLICATIONS, LookupStringDeclarations.COMPLICATIONS },
            { LookupStringDeclarations.RESPONSE, LookupStringDeclarations.RESPONSE },
            { LookupStringDeclarations.IVSITE , LookupStringDeclarations.IVSITE },
            { LookupStringDeclarations.IVTYPE, LookupStringDeclarations.IVTYPE },
            { LookupStringDeclarations.IVPROCODE, LookupStringDeclarations.IVPROCODE },
            { LookupStringDeclarations.ROLEPERFORMED, LookupStringDeclarations.ROLEPERFORMED }
        };


        public ProcedureIvViewModel(ILookupService lookupService, IVitalService vitalService,
            ChartDetails chartDetails)
        {
            _lookupService = lookupService;
            _vitalService = vitalService;
            _chartDetails = chartDetails;

            // Tables come first, because RegisterLookups only publishes lookups when the procedure
            // row exists and filters authorisations by that row's PRID; ShowHideControls reads the
            // services row; SetIvType reads the published IVTYPE lookup, so it must follow
            // RegisterLookups.
            RegisterTables();
            RegisterLookups();
            RegisterAttachedLookup();
            ShowHideControls();
            SetIvType();
        }

        /// <summary>
        /// Saves the TablesRequired
        /// </summary>
        public override void SaveProcedure(object vitalsTable)
        {

            // A complication left blank is filled with the services default, which may itself be
            // an empty string.
            if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString()))
            {
                TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = GetComplicationDefaultValue();
            }

            
            // The argument is expected to be a TableRow; its EVENTID and DT are copied into the
            // procedure so the procedure shares the vitals' event and time.
            TablesRequired[TableStringDeclarations.PR_VITALS] = vitalsTable as Data.Repositories.TableRow;
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.EVENTID] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.EVENTID];
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.DT];
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PROCEDURE] = StringDeclarations.InitiateIV;
            // Comments are the user's text, a space, then text generated from the procedure and
            // complication rows, so a blank user comment still leaves a leading space.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.COMMENTS] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.USER_COMMENTS].ToSafeString() + ' ' + CommentGenerator.GetIVComment(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS]);
            // The procedure id column name is passed for both id arguments.
            _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_PROCEDURES],
                                        TableStringDeclarations.PR_PROCEDURES,
                                        ColumnStringDeclarations.SQL_PR_PROCEDURES_ID,
                                        ColumnStringDeclarations.SQL_PR_PROCEDURES_ID);

            // The list comes from the complications loaded at start-up, not from the edited row.
            // The concatenated string is split on the delimiter and empty pieces are dropped, so
            // an empty string yields no entries and doubled delimiters yield no blank entries.
            var complications = Application.Helpers.ProcedureHelpers.GetTableColumnConcatenatedString(_allComplicationsTable, ColumnStringDeclarations.COMPLICATION).Split(new [] {StringDeclarations.StringDelimiter}, StringSplitOptions.RemoveEmptyEntries);

            SaveComplicationsDetails(complications, _allComplicationsTable, _vitalService);


        }


        /// <summary>
        /// Rejects the changes in the TablesRequired
        /// </summary>
        /// <returns>Always returns true</returns>
        public override bool RemoveProcedure()
        {
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].RejectChanges();
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS].RejectChanges();
            return true;
        }

        /// <summary>
        /// Registers the tables for the ViewModel
        /// </summary>
        protected override void RegisterTables()
        {
            // PRID and the selected event id are captured once and reused for every table load
            // below.
            var prId = _chartDetails.PRID;
            var currentlySelectedEvent = _chartDetails.SelectedEventId;

            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.GetTableRow(
                TableStringDeclarations.SERVICES, new Dictionary<string, object>());

            TablesRequired[TableStringDeclarations.PR_PROCEDURES] = _vitalService.GetEditableProcedures(
                currentlySelectedEvent, _chartDetails.SelectedProcedure.ToSafeString());
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID] = prId;
            // Event id zero means no existing event, so a new procedure starts with the current
            // time.
            if (currentlySelectedEvent == decimal.Zero)
            {
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = DateTime.Now; 
            }
            // Changes are accepted after PRID and the default time are set, so those values belong
            // to the baseline that RemoveProcedure's RejectChanges returns to.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].AcceptChanges();

            // Replaces the row fetched above with the service's Services row;
            // GetComplicationDefaultValue and ShowHideControls read their flags from it.
            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.Services;
            TablesRequired[TableStringDeclarations.SERVICES].AcceptChanges();

            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS] = _vitalService.GetEditableComplications(
                currentlySelectedEvent, prId);
            // PRID is accepted into the baseline, but COMPLICATION is assigned only after
            // AcceptChanges, so the loaded or default complication text stays a pending edit.
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.PRID] = prId;
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS].AcceptChanges();

            _allComplicationsTable = _vitalService.GetComplications(_chartDetails.SelectedEventId, _chartDetails.PRID);
            var complicationString = Application.Helpers.ProcedureHelpers.GetTableColumnConcatenatedString(_allComplicationsTable, ColumnStringDeclarations.COMPLICATION);
            // Example: no stored complications gives an empty string, and the services default is
            // used instead; stored ones become the delimited string the multi-select editor binds
            // to.
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = string.IsNullOrEmpty(complicationString)?GetComplicationDefaultValue():complicationString;

            // Each registered row is exposed as a bindable table property under its table name.
            TablesRequired.ForEach(t => Tables.AddTableProperty(t.Key, t.Value)
            );
        }

        protected override void RegisterLookups()
        {
            // Each of the fixed lookups is loaded under its upper-cased name.
            _lookupsRequired.ForEach(l => LookupsRequired.Add(l.Key.ToUpper(), new ObservableCollection<object>(_lookupService.GetLookupFor(l.Value.ToUpper()))));

            // When there is no procedure row, the lookups are collected but never published to
            // Lookups.
            if (TablesRequired[TableStringDeclarations.PR_PROCEDURES] != null)
            {
                LookupsRequired.Add(LookupStringDeclarations.CREWID, new  ObservableCollection<Object>(_vitalService.GetProcedureCrewId(_chartDetails.PRID)));
               
                // A blank entry with a null value comes first so the authorisation can be left
                // unset; the filtered list and the fixed query results are then appended after it.
                LookupsRequired.Add(LookupStringDeclarations.AUTHORIZATION, new ObservableCollection<object>() { new LookupValue() { Display = "", Value = null } });
                // uses the location of the chart
                LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(
                    new ObservableCollection<object>(
                        _lookupService.GetFilteredLookupFor(
                            LookupStringDeclarations.AUTHORIZATION, TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID])
                           ));
                LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(
                    new ObservableCollection<object>(
                        _lookupService.GetLookupFromQuery("select NAME as Display, ID as value from TB_PRPROCEDURE_AUTH order by NAME")
                           ));

                LookupsRequired.ForEach(l => Lookups.AddLookupsProperty(l.Key, l.Value));
            }
        }

        private void SetIvType()
        {
            // FirstOrDefault gives null when the IVTYPE list is empty, and then nothing is set.
            var firstIvType = (Lookups.GetValue<ObservableCollection<object>>(LookupStringDeclarations.IVTYPE)).FirstOrDefault() as LookupValue;
            // A stored IV type is kept; only an empty FIELD3 takes the first IV type's value.
            if (firstIvType != null && string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString()))
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3] = firstIvType.Value.ToSafeString();
        }

        /// <summary>
        /// Registers lookups to the table columns for dynamic divs 
        /// </summary>
        protected override void RegisterAttachedLookup()
        {
            // Each call binds a named property to a lookup and the column that stores the choice;
            // complications use multiple selection, so several values share one COMPLICATION
            // column.
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "CREWIDVALUE", LookupStringDeclarations.CREWID, ColumnStringDeclarations.ID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "SUCCESSFULVALUE", LookupStringDeclarations.SUCCESSFUL, ColumnStringDeclarations.S);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "RESPONSEVALUE", LookupStringDeclarations.RESPONSE, ColumnStringDeclarations.RESPONSE);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "AUTHORIZATIONVALUE", LookupStringDeclarations.AUTHORIZATION, ColumnStringDeclarations.CONSULT_EVENTID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "IVCODEVALUE", LookupStringDeclarations.IVPROCODE, ColumnStringDeclarations.NEMSIS3);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "ROLEPERFORMEDVALUE", LookupStringDeclarations.ROLEPERFORMED, ColumnStringDeclarations.ROLE_PERFORMED);
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROC_COMPLICATIONS, "COMPLICATIONSVALUE", LookupStringDeclarations.COMPLICATIONS, ColumnStringDeclarations.COMPLICATION);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "IVSITEVALUE", LookupStringDeclarations.IVSITE, ColumnStringDeclarations.FIELD1);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "IVTYPEVALUE", LookupStringDeclarations.IVTYPE, ColumnStringDeclarations.FIELD3);
        }

        private string GetComplicationDefaultValue()
        {
            var defaultCompValue = string.Empty;
            var defaultCompValueAccess = TablesRequired[TableStringDeclarations.SERVICES]["PR_COMPLICATION_DEFAULT"];

            // An empty flag returns an empty string before conversion; a non-numeric flag makes
            // Convert.ToInt32 throw. Example: flag "1" returns "4500", flag "0" returns "".
            if (!string.IsNullOrEmpty(defaultCompValueAccess.ToSafeString()) &&
                Convert.ToInt32(defaultCompValueAccess) == 1)
            {
                defaultCompValue = _compValue.ToSafeString();
            }

            return defaultCompValue;
        }

        #region Adorner
        private void ShowHideControls()
        {
            // The IV code picker is shown only when the services flag is "1" and the lookup
            // service offers more than one IV code; with a single code it stays hidden. The code
            // count is fetched again from the service rather than from LookupsRequired.
            if (TablesRequired[TableStringDeclarations.SERVICES][ColumnStringDeclarations.SHOW_PG8_V3_PROCEDURES].ToSafeString() == "1" && _lookupService.GetLookupFor(LookupStringDeclarations.IVPROCODE).Count() > 1)
            {

                IsIvCodeVisible = true;
            }
            else { IsIvCodeVisible = false; }
        }
        #endregion
    }



}
