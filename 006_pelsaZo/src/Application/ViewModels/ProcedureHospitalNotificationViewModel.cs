/*
 * Builds the editing state for a hospital notification procedure. The constructor loads the
 * procedure row, the services settings row and the registry candidate row for the chart's selected
 * event, then registers lookups and combo and multi-select bindings over them, hooks the alert
 * type handler and sets hospital code visibility. Selected registry candidates travel as one
 * delimited string of IDs in the candidate row's ID column. SaveProcedure saves the procedure row,
 * then reconciles that string against the candidate rows loaded at construction, deleting dropped
 * IDs and inserting new ones.
 */
using pelsaZo.Application.Services;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;

namespace pelsaZo.Application.ViewModels
{
    public class ProcedureHospitalNotificationViewModel : ProcedureBaseViewModel
    {
        #region Dependencies

        private readonly ILookupService _lookupService;
        private readonly IVitalService _vitalService;
        private readonly ChartDetails _chartDetails;
        /// <summary>
        /// Snapshot of the stored candidate rows for this event and PRID; it is assigned only in
        /// RegisterTables, and both GetAllRegCandidate and SaveProcedure compare against it.
        /// </summary>
        private DataTable _allRegistryCandidateTable;

        /// <summary>
        /// Key and value are the same name; RegisterLookups uppercases the key as the lookup name
        /// and the value as the argument to GetLookupFor.
        /// </summary>
        private readonly Dictionary<string, string> _lookupsRequired = new Dictionary<string, string>
        {
            {LookupStringDeclarations.ALERTTYPE,LookupStringDeclarations.ALERTTYPE },
            {LookupStringDeclarations.POTENTIALREG,LookupStringDeclarations.POTENTIALREG},
            {LookupStringDeclarations.HOSPNOTIPROCODE,LookupStringDeclarations.HOSPNOTIPROCODE},
            {LookupStringDeclarations.HOSPNOTIFYMETHOD,LookupStringDeclarations.HOSPNOTIFYMETHOD},
            {LookupStringDeclarations.ROLEPERFORMED,LookupStringDeclarations.ROLEPERFORMED}
        };

        #endregion Dependencies

        #region Constructor

        public ProcedureHospitalNotificationViewModel(ILookupService lookupService,
        IVitalService vitalService,ChartDetails chartDetails)
        {
            _lookupService = lookupService;
            _vitalService = vitalService;
            _chartDetails = chartDetails;

            // The order matters: RegisterLookups checks the procedures row, the attached lookups
            // and RegisterEvents read entries in Tables, and ShowHideControls reads the SERVICES
            // row, all of which RegisterTables fills first.
            RegisterTables();
            RegisterLookups();
            RegisterAttachedLookup();
            RegisterEvents();
            ShowHideControls();
        }

        #endregion Constructor

        #region Public Methods/Prop

        private bool _isHospCodeVisible;

        public bool IsHospCodeVisible
        {
            get { return _isHospCodeVisible; }

            // Raises PropertyChanged on every set, even when the value is unchanged.
            set
            {
                _isHospCodeVisible = value;
                RaisePropertyChanged(nameof(IsHospCodeVisible));
            }
        }

        public override void SaveProcedure(object vitalsTable)
        {
            // The argument is cast with as, so any object that is not a TableRow stores null here.
            TablesRequired[TableStringDeclarations.PR_VITALS] = vitalsTable as TableRow;
            //Assign EVENTID and Procedure Date from episode
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.EVENTID]
               = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.EVENTID];
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT]
               = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.DT];
            //Assign Procedure Name
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PROCEDURE]
                = StringDeclarations.HospitalNotify;
            // The user's comment, a space and the generated text are joined, so an empty user
            // comment leaves a leading space.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.COMMENTS] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.USER_COMMENTS].ToSafeString()  + " " + CommentGenerator.GetHospitalNotifyComment(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TablesRequired[TableStringDeclarations.PR_REGISTRY_CANDIDATE]);
            _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_PROCEDURES]                , TableStringDeclarations.PR_PROCEDURES, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID,
            ColumnStringDeclarations.SQL_PR_PROCEDURES_ID);

            // With RemoveEmptyEntries, "3", delimiter, "7", delimiter gives ["3","7"]; an empty or
            // null ID gives an empty array, so every stored candidate with a key passes the delete
            // test below.
            string[] regCandidate = TablesRequired[TableStringDeclarations.PR_REGISTRY_CANDIDATE][ColumnStringDeclarations.ID].ToSafeString()
                        .Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);

            // PRID and EVENTID are copied onto the candidate row only after the procedure save
            // above.
            TablesRequired[TableStringDeclarations.PR_REGISTRY_CANDIDATE][ColumnStringDeclarations.PRID]
                    = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID];

            TablesRequired[TableStringDeclarations.PR_REGISTRY_CANDIDATE][ColumnStringDeclarations.EVENTID]
                    = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.EVENTID];
            //Delete registry candidates not in list

            _allRegistryCandidateTable.Rows.Cast<DataRow>().ForEach(r =>
            {
                // A stored row is deleted when its ID is not among the current selection and its
                // key column is not null.
                if (!regCandidate.Any(n => n == r[ColumnStringDeclarations.ID].ToSafeString())
                && r[ColumnStringDeclarations.SQL_PR_REGISTRY_CANDIDATE_ID] != null)
                {
                    // The single editable candidate row is reused as the carrier for each delete,
                    // so its key and ID are overwritten on every match.
                    TablesRequired[TableStringDeclarations.PR_REGISTRY_CANDIDATE][ColumnStringDeclarations.SQL_PR_REGISTRY_CANDIDATE_ID]
                       = r[ColumnStringDeclarations.SQL_PR_REGISTRY_CANDIDATE_ID];
                    TablesRequired[TableStringDeclarations.PR_REGISTRY_CANDIDATE][ColumnStringDeclarations.ID] = r[ColumnStringDeclarations.ID];
                    _vitalService.DeletePotentialRegistry(TablesRequired[TableStringDeclarations.PR_REGISTRY_CANDIDATE]);
                }
            });

            // Only IDs absent from the snapshot are inserted; with a snapshot of {3,5} and a
            // selection of "3;7", 5 is deleted, 7 inserted and 3 left alone.
            regCandidate.ForEach(v =>
            {
                if (_allRegistryCandidateTable.Rows.Cast<DataRow>().Any(r => r[ColumnStringDeclarations.ID].ToSafeString() == v))
                    return;

                TablesRequired[TableStringDeclarations.PR_REGISTRY_CANDIDATE][ColumnStringDeclarations.ID] = v;
                // Clears the key so the insert does not carry a key left by the delete loop.
                TablesRequired[TableStringDeclarations.PR_REGISTRY_CANDIDATE][ColumnStringDeclarations.SQL_PR_REGISTRY_CANDIDATE_ID] = null;
                _vitalService.InsertPotentialRegistry(TablesRequired[TableStringDeclarations.PR_REGISTRY_CANDIDATE]);
            });
        }

        public override bool RemoveProcedure()
        {
            // Both rows go back to their state at the AcceptChanges calls in RegisterTables; the
            // method reports success every time.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].RejectChanges();
            TablesRequired[TableStringDeclarations.PR_REGISTRY_CANDIDATE].RejectChanges();
            return true;
        }

        #endregion Public Methods/Prop

        #region Protected Methods

        protected override void RegisterTables()
        {
            var prid = _chartDetails.PRID;
            var eventId = _chartDetails.SelectedEventId;

            TablesRequired[TableStringDeclarations.PR_PROCEDURES]
                = _vitalService.GetEditableProcedures(eventId, _chartDetails.SelectedProcedure.ToSafeString());
            // PRID, and DT for a new event, are set before AcceptChanges so they form the row's
            // baseline.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID] = prid;

            // An event ID of zero is treated as a new event and gets the current time.
            if (eventId == 0m)
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = DateTime.Now;

            TablesRequired[TableStringDeclarations.PR_PROCEDURES].AcceptChanges();

            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.Services;
            TablesRequired[TableStringDeclarations.SERVICES].AcceptChanges();

            TablesRequired[TableStringDeclarations.PR_REGISTRY_CANDIDATE] = _vitalService.GetEditableRegistryCandidate(eventId, prid); ;
            TablesRequired[TableStringDeclarations.PR_REGISTRY_CANDIDATE][ColumnStringDeclarations.PRID] = prid;
            TablesRequired[TableStringDeclarations.PR_REGISTRY_CANDIDATE].AcceptChanges();

            _allRegistryCandidateTable = _vitalService.GetRegistryCandidate(eventId, prid);
            // Seeds the multi-select with the IDs already stored, as one delimited string.
            TablesRequired[TableStringDeclarations.PR_REGISTRY_CANDIDATE][ColumnStringDeclarations.ID] = GetAllRegCandidate(); ;

            // Every registered row becomes a named property on Tables for binding.
            TablesRequired.ForEach(t => { Tables.AddTableProperty(t.Key, t.Value); });
        }

        protected override void RegisterLookups()
        {
            _lookupsRequired.ForEach(l =>
            {
                // Each lookup list is copied into a new ObservableCollection under its uppercased
                // name.
                LookupsRequired.Add(l.Key.ToUpper(), new System.Collections.ObjectModel.ObservableCollection<object>(_lookupService.GetLookupFor(l.Value.ToUpper())));
            });

            // With no procedures row the method returns before adding CREWID and before publishing
            // any lookup to Lookups.
            if (TablesRequired[TableStringDeclarations.PR_PROCEDURES] == null)
                return;

            LookupsRequired.Add(LookupStringDeclarations.CREWID,
                new System.Collections.ObjectModel.ObservableCollection<object>(_vitalService.GetProcedureCrewId(_chartDetails.PRID)));

            LookupsRequired.ForEach(l => { Lookups.AddLookupsProperty(l.Key, l.Value); });
        }

        protected override void RegisterCommands()
        {
        }

        protected override void RegisterProperties()
        {
        }

        protected override void RegisterAttachedLookup()
        {
            // Each binding property pairs a lookup with the row column that stores the chosen
            // value, for example CREWIDVALUE with ID on the procedures row.
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES,
               "CREWIDVALUE", LookupStringDeclarations.CREWID, ColumnStringDeclarations.ID);

            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES,
               "ALERTTYPEVALUE", LookupStringDeclarations.ALERTTYPE, ColumnStringDeclarations.FIELD1);

            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES,
            "HOSPNOTICODEVALUE", LookupStringDeclarations.HOSPNOTIPROCODE, ColumnStringDeclarations.NEMSIS3);

            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES,
           "HOSPNOTIFYMETHODVALUE", LookupStringDeclarations.HOSPNOTIFYMETHOD, ColumnStringDeclarations.FIELD3);

            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES,
            "ROLEPERFORMEDVALUE", LookupStringDeclarations.ROLEPERFORMED, ColumnStringDeclarations.ROLE_PERFORMED);

            // The multi-select writes its chosen POTENTIALREG values into the candidate row's ID
            // column as the delimited string SaveProcedure splits.
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_REGISTRY_CANDIDATE,
                        "IDVALUE", LookupStringDeclarations.POTENTIALREG, ColumnStringDeclarations.ID);
        }

        protected void RegisterEvents()
        {
            //Remove if already added as sometime we are getting System.InvalidOperationException( The collection was modified after the enumerator was created.)
            RemoveWeakEventListener((INotifyPropertyChanged)Tables[TableStringDeclarations.PR_PROCEDURES],
                     OnAlertTypeValueChanged, "ALERTTYPEVALUE");

            // Removing first means repeated calls leave a single listener on ALERTTYPEVALUE.
            AddWeakEventListener((INotifyPropertyChanged)Tables[TableStringDeclarations.PR_PROCEDURES],
                     OnAlertTypeValueChanged, "ALERTTYPEVALUE");
        }

        /// <summary>
        /// Maps the chosen alert type to its potential registry through tb_hosp_alert, looks that
        /// registry up in tb_nhtsa_regcand, and replaces the candidate selection with that one
        /// entry.
        /// </summary>
        private void OnAlertTypeValueChanged(object source, PropertyChangedEventArgs args)
        {
            LookupValue alertValue = (LookupValue)((DynamicModelBase)Tables[TableStringDeclarations.PR_PROCEDURES])["ALERTTYPEVALUE"];

            // A cleared alert type, or one that does not parse as a decimal, leaves the selection
            // untouched.
            if (alertValue.Value.Equals(DBNull.Value))
                return;

            decimal alertId;
            if (!decimal.TryParse(alertValue.Value?.ToString(), out alertId))
                return;

            // The ID is formatted with the invariant culture so the query text does not depend on
            // the current culture's number format.
            var lookupList = _lookupService.GetLookupFromQuery($"select NAME as DISPLAY, potential_registry as VALUE" + $" from tb_hosp_alert where id=" + alertId.ToString(CultureInfo.InvariantCulture))
                .FirstOrDefault();

            var table = (DynamicModelBase)Tables[TableStringDeclarations.PR_REGISTRY_CANDIDATE];
            // An alert with no row, or with a null potential registry, exits without changing the
            // selection.
            if (lookupList?.Value == null || lookupList.Value.Equals(DBNull.Value))
                return;

            decimal registryId;
            if (!decimal.TryParse(lookupList.Value?.ToString(), out registryId))
                return;

            var regcandid = _lookupService.GetLookupFromQuery($"select NAME as DISPLAY, id as VALUE"
                           + $" from tb_nhtsa_regcand where id=" + registryId.ToString(CultureInfo.InvariantCulture))
                   .FirstOrDefault();

            // Assigning a one-element array replaces the whole selection, dropping any candidates
            // picked earlier.
            if (regcandid != null && !regcandid.Equals(DBNull.Value))
                table["IDVALUE"] = new[] { regcandid };
        }

        private string GetAllRegCandidate()
        {
            // Every ID is followed by the delimiter, the last one included; IDs 3 and 7 give "3",
            // delimiter, "7", delimiter, and an empty snapshot gives an empty string.
            return _allRegistryCandidateTable.Rows.Cast<DataRow>().Aggregate(string.Empty, (current, dr) => current + (dr[ColumnStringDeclarations.ID].ToSafeString() + StringDeclarations.StringDelimiter));
        }

        private void ShowHideControls()
        {
            // The hospital code control is shown only when the services flag reads "1" and the
            // HOSPNOTIPROCODE lookup has more than one entry; any other case hides it.
            if(TablesRequired[TableStringDeclarations.SERVICES][ColumnStringDeclarations.SHOW_PG8_V3_PROCEDURES].ToSafeString() == "1" && _lookupService.GetLookupFor(LookupStringDeclarations.HOSPNOTIPROCODE).Count() > 1)
            {
                IsHospCodeVisible = true;
                return;
            }
            IsHospCodeVisible = false;
        }
        
        #endregion Protected Methods
    }
}
