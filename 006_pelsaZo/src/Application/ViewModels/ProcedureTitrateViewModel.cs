/*
 * Backs the titrate procedure screen. The constructor first loads the procedure, complication and
 * service rows for the chart's selected event into TablesRequired. It then builds lookups, the
 * command and combo-box bindings on top of those rows, so RegisterTables must run before the other
 * registration steps and before ShowHideControls. SaveProcedure copies the event id and time from
 * the vitals row, fills derived columns, and saves the procedure row followed by its
 * complications. RemoveProcedure discards unsaved edits, and MedicalInfusionCommand raises
 * ToolboxOpenEvent and moves a pending dose from ChartDetails into the procedure row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Input;
using pelsaZo.Application.Helpers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Application.ViewModels
{
    public class ProcedureTitrateViewModel : ProcedureBaseViewModel
    {
        /// <summary>
        /// Raised by MedicalInfusionCommand with the string "Titrate" as sender.
        /// </summary>
        public event ToolboxEventHandler ToolboxOpenEvent;
        public delegate void ToolboxEventHandler(object sender);

        #region Private Variables
        /// <summary>
        /// Written as the complication string by GetComplicationDefaultValue when the services
        /// PR_COMPLICATION_DEFAULT column holds 1.
        /// </summary>
        private const int _compValue = 4500;
        private readonly ILookupService _lookupService;
        private readonly IVitalService _vitalService;
        private readonly ChartDetails _chartDetails;
        /// <summary>
        /// Complications loaded in RegisterTables; its concatenated COMPLICATION column seeds the
        /// editable row and is split again in SaveProcedure.
        /// </summary>
        private DataTable _allComplicationsTable;
        private bool _isTitrateCodeVisible;

        #endregion


        #region Public Properties
        /// <summary>
        /// Set only by ShowHideControls; the change notification lets bound controls show or hide
        /// the titrate code selector.
        /// </summary>
        public bool IsTitrateCodeVisible
        {
            get { return _isTitrateCodeVisible; }
            set
            {
                _isTitrateCodeVisible = value;
                RaisePropertyChanged("IsTitrateCodeVisible");
            }
        }
        #endregion



        public ProcedureTitrateViewModel(ILookupService lookupService, IVitalService vitalService, ChartDetails chartDetails)
        {
            _lookupService = lookupService;
            _vitalService = vitalService;
            _chartDetails = chartDetails;

            // RegisterLookups checks the PR_PROCEDURES row, and RegisterAttachedLookup binds to
            // both tables and lookups, so these calls must stay in this order.
            RegisterTables();
            RegisterLookups();
            RegisterCommands();
            RegisterAttachedLookup();

            // Reads the SERVICES row that RegisterTables has already loaded.
            ShowHideControls();
        }

        #region Public Methods
        public override void SaveProcedure(object vitalsTable)
        {
            // A blank complication gets the service default, which may itself be empty when the
            // services flag is not 1.
            if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString()))
                TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = GetComplicationDefaultValue();

            // Expects a TableRow; the next two lines copy its EVENTID and DT into the procedure
            // row.
            TablesRequired[TableStringDeclarations.PR_VITALS] = vitalsTable as TableRow;
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.EVENTID] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.EVENTID];
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.DT];
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PROCEDURE] = StringDeclarations.Titrate;
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.S] = 1;
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.U] = 1;
            // FIELD1 receives the medication's display text for the value in FIELD4; it is empty
            // when FIELD4 is empty and null when no lookup entry matches.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD1] = GetDisplayValue(LookupStringDeclarations.MEDICATION, TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD4].ToSafeString());
            // User comments, a space, then generated text; with no user comments the result starts
            // with a space.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.COMMENTS] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.USER_COMMENTS].ToSafeString() + " " + CommentGenerator.GetTitrateComment(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS]);
            _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TableStringDeclarations.PR_PROCEDURES, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID);
            // RemoveEmptyEntries drops blank pieces, so an empty complications table yields an
            // empty array.
            string[] commaDelimitedComplications = ProcedureHelpers.GetTableColumnConcatenatedString(_allComplicationsTable, ColumnStringDeclarations.COMPLICATION).Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            SaveComplicationsDetails(commaDelimitedComplications, _allComplicationsTable, _vitalService);
        }

        /// <summary>
        /// RejectChanges returns both rows to the values accepted in RegisterTables, so the
        /// prefilled PRID and DT survive. Always reports success.
        /// </summary>
        public override bool RemoveProcedure()
        {
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].RejectChanges();
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS].RejectChanges();
            return true;
        }
        #endregion

        #region Protected Methods
        protected override void RegisterTables()
        {
            // prId and eventId key both the procedure and complication rows loaded below.
            decimal prId = _chartDetails.PRID;
            decimal eventId = _chartDetails.SelectedEventId;

            // Replaced a few lines later by _vitalService.Services, but GetEditableProcedures runs
            // between the two assignments.
            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.GetTableRow(TableStringDeclarations.SERVICES, new Dictionary<string, object>());

            TablesRequired[TableStringDeclarations.PR_PROCEDURES] = _vitalService.GetEditableProcedures(eventId, _chartDetails.SelectedProcedure.ToSafeString());
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID] = prId;
            // An event id of 0 marks a new event, which is stamped with the current time.
            if (eventId == 0)
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = DateTime.Now;
            // Accepting here makes the prefilled PRID and DT the baseline that RejectChanges
            // returns to.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].AcceptChanges();

            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.Services;
            TablesRequired[TableStringDeclarations.SERVICES].AcceptChanges();

            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS] = _vitalService.GetEditableComplications(eventId, prId);
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.PRID] = prId;
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS].AcceptChanges();

            // Uses the same event id and PRID as the rows above.
            _allComplicationsTable = _vitalService.GetComplications(_chartDetails.SelectedEventId, _chartDetails.PRID);
            string commaDelimitedComplication = ProcedureHelpers.GetTableColumnConcatenatedString(_allComplicationsTable, ColumnStringDeclarations.COMPLICATION);
            // Set after AcceptChanges, so it counts as a pending edit that RejectChanges undoes.
            // Example: no stored complications and a services flag of 1 give "4500".
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = string.IsNullOrEmpty(commaDelimitedComplication) ? GetComplicationDefaultValue() : commaDelimitedComplication;

            // Publishes every row under its table key so bindings and AddPropertyForComboBox can
            // find it.
            TablesRequired.ForEach(t =>
            {
                Tables.AddTableProperty(t.Key, t.Value);
            });
        }

        /// <summary>
        /// Keys and lookup names are identical; RegisterLookups upper-cases both.
        /// </summary>
        private readonly Dictionary<string, string> _lookupsRequired = new Dictionary<string, string>()
        {
            {LookupStringDeclarations.SUCCESSFUL, LookupStringDeclarations.SUCCESSFUL},
            {LookupStringDeclarations.COMPLICATIONS, LookupStringDeclarations.COMPLICATIONS},
            {LookupStringDeclarations.RESPONSE, LookupStringDeclarations.RESPONSE},
            {LookupStringDeclarations.MEDICATION, LookupStringDeclarations.MEDICATION},
            {LookupStringDeclarations.MEDICATIONUNIT, LookupStringDeclarations.MEDICATIONUNIT},
            {LookupStringDeclarations.TITRATEROUTE, LookupStringDeclarations.TITRATEROUTE},
            {LookupStringDeclarations.TITRATEPROCODE, LookupStringDeclarations.TITRATEPROCODE},
            {LookupStringDeclarations.ROLEPERFORMED, LookupStringDeclarations.ROLEPERFORMED},
        };

        protected override void RegisterLookups()
        {
            _lookupsRequired.ForEach(l =>
            {
                LookupsRequired.Add(l.Key.ToUpper(), new System.Collections.ObjectModel.ObservableCollection<object>(_lookupService.GetLookupFor(l.Value.ToUpper())));
            });

            // The crew and authorization lookups, and publishing all lookups to Lookups, happen
            // only when a procedure row was loaded.
            if (TablesRequired[TableStringDeclarations.PR_PROCEDURES] != null)
            {
                LookupsRequired.Add(LookupStringDeclarations.CREWID, new System.Collections.ObjectModel.ObservableCollection<object>(_vitalService.GetProcedureCrewId(_chartDetails.PRID)));

                // The blank first entry lets the authorization combo show no selection. Entries
                // filtered by the row's PRID follow, then every row of TB_PRPROCEDURE_AUTH ordered
                // by name.
                LookupsRequired.Add(LookupStringDeclarations.AUTHORIZATION, new System.Collections.ObjectModel.ObservableCollection<object>() { new LookupValue() { Display = "", Value = null } });
                LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new System.Collections.ObjectModel.ObservableCollection<object>(_lookupService.GetFilteredLookupFor(LookupStringDeclarations.AUTHORIZATION, TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID])));
                LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new System.Collections.ObjectModel.ObservableCollection<object>(_lookupService.GetLookupFromQuery("select NAME as Display, ID as value from TB_PRPROCEDURE_AUTH order by NAME")));

                // Includes the general lookups added above, not just crew and authorization.
                LookupsRequired.ForEach(l =>
                {
                    Lookups.AddLookupsProperty(l.Key, l.Value);
                });
            }
        }

        protected override void RegisterCommands()
        {
            // The command parameter is ignored.
            CommandsRequired = new Dictionary<string, ICommand>
            {
                {"MedicalInfusionCommand", new RelayCommand<object>(o => MedicalInfusionCommand(ViewModelsResource.Titrate))},
            };
            if (CommandsRequired != null)
                CommandsRequired.Keys.ForEach(k =>
                {
                    // Exposes each command as a dynamic property whose getter and setter read and
                    // write CommandsRequired.
                    Commands.Property<ICommand>(k, () =>
                    {
                        return CommandsRequired[k];
                    }, c =>
                    {
                        CommandsRequired[k] = c;
                    });
                });


        }

        protected override void RegisterProperties() { }

        /// <summary>
        /// Each call ties a bindable property name to a lookup and to the table column that stores
        /// the chosen value.
        /// </summary>
        protected override void RegisterAttachedLookup()
        {
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "CREWIDVALUE", LookupStringDeclarations.CREWID, ColumnStringDeclarations.ID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "RESPONSEVALUE", LookupStringDeclarations.RESPONSE, ColumnStringDeclarations.RESPONSE);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "AUTHORIZATIONVALUE", LookupStringDeclarations.AUTHORIZATION, ColumnStringDeclarations.CONSULT_EVENTID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "TITRATECODEVALUE", LookupStringDeclarations.TITRATEPROCODE, ColumnStringDeclarations.NEMSIS3);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "ROLEPERFORMEDVALUE", LookupStringDeclarations.ROLEPERFORMED, ColumnStringDeclarations.ROLE_PERFORMED);
            // Complications allow several selections, stored together in the COMPLICATION column
            // of the complications row.
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROC_COMPLICATIONS, "COMPLICATIONSVALUE", LookupStringDeclarations.COMPLICATIONS, ColumnStringDeclarations.COMPLICATION);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "MEDICATIONTITRATEVALUE", LookupStringDeclarations.MEDICATION, ColumnStringDeclarations.FIELD4);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "MEDICATIONUNITVALUE", LookupStringDeclarations.MEDICATIONUNIT, ColumnStringDeclarations.FIELD6);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "TITRATEROUTEVALUE", LookupStringDeclarations.TITRATEROUTE, ColumnStringDeclarations.FIELD3);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Matches on the entry's Value as a string. SingleOrDefault throws if more than one entry
        /// matches. Example: value "12" returns the Display text of the entry whose Value is 12.
        /// </summary>
        private string GetDisplayValue(string lookUpTableName, string value)
        {
            if (!string.IsNullOrEmpty(value.ToSafeString()))
                return (LookupsRequired[lookUpTableName].SingleOrDefault(l => (l as LookupValue)?.Value.ToSafeString() == value) as LookupValue)?.Display;
            else
                return string.Empty;
        }

        /// <summary>
        /// Returns "4500" only when the services flag converts to 1. A blank flag or any other
        /// number gives an empty string; non-numeric text makes Convert.ToInt32 throw.
        /// </summary>
        private string GetComplicationDefaultValue()
        {
            string complicationDefaultValue = string.Empty;
            object serviceComplicationDefault = TablesRequired[TableStringDeclarations.SERVICES]["PR_COMPLICATION_DEFAULT"];

            if (!string.IsNullOrEmpty(serviceComplicationDefault.ToSafeString()))
                if (Convert.ToInt32(serviceComplicationDefault) == 1)
                    complicationDefaultValue = _compValue.ToSafeString();

            return complicationDefaultValue;
        }

        private void MedicalInfusionCommand(string procedure)
        {
            if (ToolboxOpenEvent != null)
                ToolboxOpenEvent("Titrate");

            // Moves the pending dose into FIELD2, then clears it so it is applied only once; it
            // stays pending if the procedure model is absent.
            if (_chartDetails.Dose != null)
            {
                var proceduresTable = Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PROCEDURES);
                if (proceduresTable != null)
                {
                    proceduresTable.SetValue<string>("FIELD2", _chartDetails.Dose);
                    _chartDetails.Dose = null;
                }
            }
        }

        private void ShowHideControls()
        {
            // The code is visible only when the services flag is "1" and the titrate code lookup
            // offers more than one entry.
            if (TablesRequired[TableStringDeclarations.SERVICES][ColumnStringDeclarations.SHOW_PG8_V3_PROCEDURES].ToSafeString() == "1" && _lookupService.GetLookupFor(LookupStringDeclarations.TITRATEPROCODE).Count() > 1)
                this.IsTitrateCodeVisible = true;
            else
                this.IsTitrateCodeVisible = false;
        }
        #endregion
    }
}
