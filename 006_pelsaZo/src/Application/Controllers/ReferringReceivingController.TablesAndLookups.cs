/*
 * Builds the data behind a referring/receiving form and attaches it to the view model. CreateTable
 * loads named rows into _tables, CreateLookups fills _lookups, and AddTableLookupToModel registers
 * both collections on _model. The combo box and multi-selection helpers then bind table columns to
 * lookups through ReferringReceivingViewModel. Order matters: several lookups read columns from
 * _tables, so the rows must be loaded first. SetHospitalStateCountyOnLoad fills a hospital table's
 * state and county display values from _allHospitals and the hospital lookups.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Common;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Application.Controllers
{
    public partial class ReferringReceivingController : Controller
    {
        //Location State and County
        private void SetHospitalStateCountyOnLoad(string hospitalTable, string prmainColumn, ref string stateId,
            ref string countyId)
        {
            // Both ids are compared as text from ToSafeString, and the first matching hospital row
            // wins; when no row matches, dr is null and the else branch runs.
            var dr = _allHospitals.Select()
                .FirstOrDefault(r =>
                    r[ColumnStringDeclarations.HOSP_ID].ToSafeString() ==
                    _tables[TableStringDeclarations.PR_MAIN][prmainColumn].ToSafeString());
            if (dr != null)
            {
                // Matching ignores case because both sides are upper-cased, so a hospital STATE of
                // "ab" matches a lookup Value of "AB". The column is set to the lookup's Display,
                // while stateId gets its Value.
                var state = _lookups[LookupStringDeclarations.HOSPITALSTATE].Cast<LookupValue>()
                    .FirstOrDefault(l =>
                        l.Value.ToSafeString().ToUpper() == dr[ColumnStringDeclarations.STATE].ToSafeString().ToUpper());
                // With no matching lookup entry, state is null, so STATE is set to null and stateId
                // to an empty string.
                _tables[hospitalTable][ColumnStringDeclarations.STATE] = state?.Display;
                stateId = state != null ? state.Value.ToSafeString() : string.Empty;


                // Same lookup as for the state, using the hospital's COUNTY column against the
                // HOSPITALCOUNTY lookup.
                var county = _lookups[LookupStringDeclarations.HOSPITALCOUNTY].Cast<LookupValue>()
                    .FirstOrDefault(l =>
                        l.Value.ToSafeString().ToUpper() == dr[ColumnStringDeclarations.COUNTY].ToSafeString().ToUpper());
                _tables[hospitalTable][ColumnStringDeclarations.COUNTY] = county?.Display;
                countyId = county != null ? county.Value.ToSafeString() : string.Empty;
            }
            else
            {
                // With no hospital match, both columns become empty strings, while stateId and
                // countyId keep whatever the caller passed in.
                _tables[hospitalTable][ColumnStringDeclarations.STATE] = string.Empty;
                _tables[hospitalTable][ColumnStringDeclarations.COUNTY] = string.Empty;
            }
        }

        /// <summary>
        /// Joins the ID of every row, each followed by the delimiter, so the result ends with one.
        /// For example, rows with ids 3 and 5 give "3", delimiter, "5", delimiter, and an empty
        /// table gives an empty string.
        /// </summary>
        private string GetAllReferringModeDescriptors()
        {
            var sb = new StringBuilder();
            foreach (DataRow row in _allRefModeDescriptor.Rows)
            {
                sb.Append(row[ColumnStringDeclarations.ID].ToSafeString());
                sb.Append(StringDeclarations.StringDelimiter);
            }

            return sb.ToString();
        }


        /// <summary>
        /// Same format as GetAllReferringModeDescriptors, built from the transport mode rows.
        /// </summary>
        private string GetAllTransportModeDescriptors()
        {
            var sb = new StringBuilder();
            foreach (DataRow row in _allTransportMode.Rows)
            {
                sb.Append(row[ColumnStringDeclarations.ID].ToSafeString());
                sb.Append(StringDeclarations.StringDelimiter);
            }

            return sb.ToString();
        }


        /// <summary>
        /// Same format as GetAllReferringModeDescriptors, built from the destination basis rows.
        /// </summary>
        private string GetAllDestinationBasis()
        {
            var sb = new StringBuilder();
            foreach (DataRow row in _allDestbasis.Rows)
            {
                sb.Append(row[ColumnStringDeclarations.ID].ToSafeString());
                sb.Append(StringDeclarations.StringDelimiter);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Binds each of the four multi-select detail tables to its lookup through the ID column;
        /// the tables are the ones CreateTable loads with an empty filter.
        /// </summary>
        private void AddMultipleSelectionProperty()
        {
            AddPropertyForMultipleSelection(_model.Tables, TableStringDeclarations.PR_RESPONSEMODE_DESCR,
                PropertyStringDeclarations.REFMODEDESCVALUE, LookupStringDeclarations.REFMODEDESC,
                ColumnStringDeclarations.ID);

            AddPropertyForMultipleSelection(_model.Tables, TableStringDeclarations.PR_TRANSPORTMODE_DESCR,
                PropertyStringDeclarations.TRANSPORTMODEDESCRVALUE, LookupStringDeclarations.TRANSPORTMODEDESCR,
                ColumnStringDeclarations.ID);

            AddPropertyForMultipleSelection(_model.Tables, TableStringDeclarations.PR_DESTINATION_BASIS,
                PropertyStringDeclarations.DESTBASISVALUE, LookupStringDeclarations.DESTBASIS,
                ColumnStringDeclarations.ID);

            AddPropertyForMultipleSelection(_model.Tables, TableStringDeclarations.PR_HOSPITAL_CAPABILITY,
                PropertyStringDeclarations.DESIGVALUE, LookupStringDeclarations.DESIGNATION,
                ColumnStringDeclarations.ID);
        }


        /// <summary>
        /// Fills _tables with one row per key, fetched through the service with a column-to-value
        /// filter. PR_MAIN is assigned first because the hospital and outcome rows are keyed by its
        /// REF_ID, REC_ID and OUTCOME columns.
        /// </summary>
        private void CreateTable()
        {
            // An already loaded _prMainTableRow is reused; only when it is null is the row fetched
            // by the chart's PRID.
            _tables[TableStringDeclarations.PR_MAIN] = _prMainTableRow ?? _referringReceivingService.GetTableRow(
                TableStringDeclarations.PR_MAIN, new Dictionary<string, object>
                {
                    { ColumnStringDeclarations.PRID, _chartDetails.PRID }
                });

            _tables[TableStringDeclarations.SERVICES] =
                _referringReceivingService.GetTableRow(TableStringDeclarations.SERVICES,
                    new Dictionary<string, object>());
            _tables[TableStringDeclarations.TB_DATAPOINTS] =
                _referringReceivingService.GetTableRow(TableStringDeclarations.TB_DATAPOINTS,
                    new Dictionary<string, object>());
            // The referring and receiving entries both come from the HOSPITAL table and differ
            // only in which PR_MAIN column supplies HOSP_ID.
            _tables[TableStringDeclarations.HOSPITALREFERRING] =
                _referringReceivingService.GetTableRow(TableStringDeclarations.HOSPITAL,
                    new Dictionary<string, object>
                    {
                        { ColumnStringDeclarations.HOSP_ID, _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_ID].GetDecimal() }
                    });
            _tables[TableStringDeclarations.HOSPITALRECEIVING] =
                _referringReceivingService.GetTableRow(TableStringDeclarations.HOSPITAL, new Dictionary<string, object>
                {
                    { ColumnStringDeclarations.HOSP_ID, _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_ID].GetDecimal() }
                });
            _tables[TableStringDeclarations.PR_REFREC] = _referringReceivingService.GetTableRow(TableStringDeclarations.PR_REFREC,
                new Dictionary<string, object>
                {
                    { ColumnStringDeclarations.PRID, _chartDetails.PRID }
                });
            // The outcome row is found by matching its ID to the decimal value of PR_MAIN's
            // OUTCOME.
            _tables[TableStringDeclarations.TB_PROUTCOME] =
                _referringReceivingService.GetTableRow(TableStringDeclarations.TB_PROUTCOME, new Dictionary<string, object>
                {
                    { ColumnStringDeclarations.ID, _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.OUTCOME].GetDecimal() }
                });
            _tables[TableStringDeclarations.SERVICES_EXPORT] = _referringReceivingService.GetTableRow(TableStringDeclarations.SERVICES_EXPORT,
                new Dictionary<string, object>
                {
                    { ColumnStringDeclarations.STATE, StringDeclarations.PA }
                });

            // PR_ADDRESS is read twice for the same PRID: REFREC 1 fills the referring address
            // entry and REFREC 2 the receiving one.
            _tables[TableStringDeclarations.PR_ADDRESSREF] =
                _referringReceivingService.GetTableRow(TableStringDeclarations.PR_ADDRESS, new Dictionary<string, object>
                {
                    { ColumnStringDeclarations.PRID, _chartDetails.PRID },
                    { ColumnStringDeclarations.REFREC, 1 }
                });

            _tables[TableStringDeclarations.PR_ADDRESSREC] =
                _referringReceivingService.GetTableRow(TableStringDeclarations.PR_ADDRESS, new Dictionary<string, object>
                {
                    { ColumnStringDeclarations.PRID, _chartDetails.PRID },
                    { ColumnStringDeclarations.REFREC, 2 }
                });

            // These four detail tables are fetched with an empty filter, and
            // AddMultipleSelectionProperty later binds them.
            _tables[TableStringDeclarations.PR_RESPONSEMODE_DESCR] =
                _referringReceivingService.GetTableRow(TableStringDeclarations.PR_RESPONSEMODE_DESCR, new Dictionary<string, object>());
            _tables[TableStringDeclarations.PR_TRANSPORTMODE_DESCR] =
                _referringReceivingService.GetTableRow(TableStringDeclarations.PR_TRANSPORTMODE_DESCR, new Dictionary<string, object>());
            _tables[TableStringDeclarations.PR_DESTINATION_BASIS] =
                _referringReceivingService.GetTableRow(TableStringDeclarations.PR_DESTINATION_BASIS, new Dictionary<string, object>());
            _tables[TableStringDeclarations.PR_HOSPITAL_CAPABILITY] =
                _referringReceivingService.GetTableRow(TableStringDeclarations.PR_HOSPITAL_CAPABILITY, new Dictionary<string, object>());

            // Called only after every entry is assigned, so the views see the full set of rows.
            RetrieveViews();
        }

        /// <summary>
        /// Does nothing before the model exists. Otherwise it copies columns through the view model
        /// helper, skipping avoidColumns and optionally limiting the copy to columnsToCopy, then
        /// refreshes the views so they see the changed row.
        /// </summary>
        private void UpdateTableRow(TableRow copyFrom, TableRow copyTo, string[] avoidColumns, string[] columnsToCopy = null)
        {
            if (_model == null) return;
            ReferringReceivingViewModel.UpdateTableRow(copyFrom, copyTo, avoidColumns, columnsToCopy);
            RetrieveViews();
        }

        #region Lookups

        /// <summary>
        /// Must run after CreateTable, because the two county lookups are filtered by the STATE of
        /// the referring and receiving address rows.
        /// </summary>
        private void CreateLookups()
        {
            _lookups[LookupStringDeclarations.COUNTYWITHSTATE] = new ObservableCollection<object>(_lookupService.GetFilteredLookupFor(LookupStringDeclarations.COUNTYWITHSTATE, _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.STATE]));

            // The receiving county list uses the same COUNTYWITHSTATE lookup, filtered by the
            // receiving address state, and is stored under its own key.
            _lookups[LookupStringDeclarations.COUNTYWITHSTATEOTHERREC] = new ObservableCollection<object>(_lookupService.GetFilteredLookupFor(LookupStringDeclarations.COUNTYWITHSTATE, _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.STATE]));

            // The multi-city lookups start empty.
            _lookups[LookupStringDeclarations.ALLMULTICITYFROMTB_FIPS] = new ObservableCollection<object>();
            _lookups[LookupStringDeclarations.ALLMULTICITYFROMTB_FIPSREC] = new ObservableCollection<object>();

            // Lookups are loaded one after another: _lookups and the lookup cache are not
            // thread-safe.
            _lookupsRequired
                    .ForEach(l => { _lookups[l.Key] = new ObservableCollection<object>(_lookupService.GetLookupFor(l.Value)); });

            // Runs after the _lookupsRequired loop so the arrays copy the loaded collections. Each
            // item must be a LookupValue, or the copy into the typed array throws at run time.
            _lookupAllstate = new LookupValue[_lookups[LookupStringDeclarations.ALLSTATE].Count];
            _lookups[LookupStringDeclarations.ALLSTATE].CopyTo(_lookupAllstate, 0);

            _lookupCanadaAllstate = new LookupValue[_lookups[LookupStringDeclarations.CANADAALLSTATE].Count];
            _lookups[LookupStringDeclarations.CANADAALLSTATE].CopyTo(_lookupCanadaAllstate, 0);

            // Refills the referring modes last, after the general lookups are in place.
            CreateReferringLookup();
        }

        /// <summary>
        /// Clearing before AddRange keeps repeated calls from adding the same entries twice. The
        /// entry must already exist in _lookups, and its contents depend on the current service's
        /// ID.
        /// </summary>
        private void CreateReferringLookup()
        {
            _lookups[LookupStringDeclarations.V_PRMODES_SERVICES_CT].Clear();
            _lookups[LookupStringDeclarations.V_PRMODES_SERVICES_CT].AddRange(_chartService.GetLookupFromQuery(StringDeclarations.V_PRMODES_SERVICES_CT, new Dictionary<string, object>{
                {"SERVICEID", OptiMobileContext.Current.CurrentService.ServiceID.ToString()}
            }));
        }

        /// <summary>
        /// Builds the MCD lookup from the referring hospital's current STATE and COUNTY, so those
        /// table values must be set before this runs. It then hands _lookups and _tables to the
        /// model as properties.
        /// </summary>
        private void AddTableLookupToModel()
        {
            //add lookups to the model
            _lookups[LookupStringDeclarations.MCD] =
               new ObservableCollection<object>(_referringReceivingService.GetLookupForMcd(
                   _tables[TableStringDeclarations.HOSPITALREFERRING][ColumnStringDeclarations.STATE].ToSafeString(),
                   _tables[TableStringDeclarations.HOSPITALREFERRING][ColumnStringDeclarations.COUNTY].GetDecimal()));

            // Other referring names come from a filtered lookup rather than the _lookupsRequired
            // list.
            _lookups[LookupStringDeclarations.OTHERREFERRINGNAME] =
                new ObservableCollection<object>(
                    _lookupService.GetFilteredLookupForOtherRefRec("OTHERREFERRINGNAME"));

            // The model receives the controller's own dictionary, so later changes to _lookups
            // entries are visible through _model.lookups.
            _model.lookups = _lookups;

            // Lookup and table properties are registered one after another: the model's property
            // list is not thread-safe.
            _lookups
                    .ForEach(l => { _model.Lookups.AddLookupsProperty(l.Key, l.Value); });

            //add tables to the model
            _tables
                    .ForEach(t =>
                    {
                        // Every entry in _tables becomes a model property under its table key.
                        _model.Tables.AddTableProperty(t.Key, t.Value);
                    });
        }

        /// <summary>
        /// Passes the shared tables and lookups, together with the EMS and city data, to the model
        /// for its dropdown properties.
        /// </summary>
        private void AddExtraProperty()
        {
            //dropdown
            _model.AddExtraProperty(_tables, _lookups, _chartService, _allEms,
                _allTbPrCity);
        }

        /// <summary>
        /// Each call binds a property on a table to a lookup and the column that holds the selected
        /// value, so every lookup key named here must already be in _lookups.
        /// </summary>
        private void CreateComboboxProperty()
        {
            //load ddls
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_REFREC,
                PropertyStringDeclarations.LOCATION_CODEVALUE, LookupStringDeclarations.MCD,
                ColumnStringDeclarations.LOCATION_CODE);

            // REF_ID backs three combo boxes, with hospital, EMS and other-name lookups, and
            // REC_ID likewise backs three on the receiving side.
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_MAIN, PropertyStringDeclarations.REF_IDVALUE,
                LookupStringDeclarations.HOSPITALSREFERRING, ColumnStringDeclarations.REF_ID);
            // HOSPITALUNIT serves both the referring LOCATION and the receiving REC_UNIT, just as
            // the mode and grid lookups serve both sides.
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_MAIN,
                PropertyStringDeclarations.HOSPITALLOCATIONREFVALUE, LookupStringDeclarations.HOSPITALUNIT,
                ColumnStringDeclarations.LOCATION);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_MAIN, PropertyStringDeclarations.REF_MDVALUE,
                LookupStringDeclarations.REFMD, ColumnStringDeclarations.REF_MD);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_MAIN, PropertyStringDeclarations.REF_MODEVALUE,
                LookupStringDeclarations.V_PRMODES_SERVICES_CT, ColumnStringDeclarations.REF_MODE);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_MAIN, PropertyStringDeclarations.SCENEGRIDREFVALUE,
                LookupStringDeclarations.SCENEGRID, ColumnStringDeclarations.SCENEGRID);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_MAIN, PropertyStringDeclarations.REC_IDVALUE,
                LookupStringDeclarations.HOSPITALSRECEIVING, ColumnStringDeclarations.REC_ID);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_MAIN, PropertyStringDeclarations.REC_UNITVALUE,
                LookupStringDeclarations.HOSPITALUNIT, ColumnStringDeclarations.REC_UNIT);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_MAIN, PropertyStringDeclarations.REC_MDVALUE,
                LookupStringDeclarations.REFMD, ColumnStringDeclarations.REC_MD);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_MAIN, PropertyStringDeclarations.REC_MODEVALUE,
                LookupStringDeclarations.V_PRMODES_SERVICES_CT, ColumnStringDeclarations.REC_MODE);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_MAIN, PropertyStringDeclarations.DESTGRIDRECVALUE,
                LookupStringDeclarations.SCENEGRID, ColumnStringDeclarations.DESTGRID);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_MAIN, PropertyStringDeclarations.REF_IDEMSVALUE,
                LookupStringDeclarations.EMSNAMEREF, ColumnStringDeclarations.REF_ID);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_MAIN, PropertyStringDeclarations.REF_COUNTYEMSVALUE,
                LookupStringDeclarations.COUNTYWITHSTATE, ColumnStringDeclarations.REF_COUNTY);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_ADDRESSREF, PropertyStringDeclarations.REF_CITYEMSVALUE,
                LookupStringDeclarations.CITYWITHCOUNTY, ColumnStringDeclarations.REF_CITYEMS);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_MAIN, PropertyStringDeclarations.REC_IDEMSVALUE,
                LookupStringDeclarations.EMSNAMEREC, ColumnStringDeclarations.REC_ID);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_ADDRESSREC, PropertyStringDeclarations.REC_COUNTYEMSVALUE,
                LookupStringDeclarations.COUNTYWITHSTATE, ColumnStringDeclarations.COUNTY);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_ADDRESSREC, PropertyStringDeclarations.REC_CITYEMSVALUE,
                LookupStringDeclarations.CITYWITHCOUNTY, ColumnStringDeclarations.REC_CITYEMS);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_MAIN, PropertyStringDeclarations.REF_IDOTHERVALUE,
                LookupStringDeclarations.OTHERREFERRINGNAME, ColumnStringDeclarations.REF_ID);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_ADDRESSREF, PropertyStringDeclarations.OTHERLOCATIONREFVALUE,
                LookupStringDeclarations.OTHERLOCATION, ColumnStringDeclarations.COMMON_ID);
            // STATEOTHERVALUE is registered on both address tables: the referring one uses
            // ALLSTATE and the receiving one RECALLSTATE.
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_ADDRESSREF, PropertyStringDeclarations.STATEOTHERVALUE,
                LookupStringDeclarations.ALLSTATE, ColumnStringDeclarations.STATE);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_MAIN, PropertyStringDeclarations.REF_COUNTYOTHERVALUE,
                LookupStringDeclarations.COUNTYWITHSTATE, ColumnStringDeclarations.REF_COUNTY);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_ADDRESSREF, PropertyStringDeclarations.CITYVALUE,
                LookupStringDeclarations.CITYWITHCOUNTY, ColumnStringDeclarations.CITY);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_ADDRESSREF, PropertyStringDeclarations.REF_COUNTRYOTHERVALUE,
                LookupStringDeclarations.COUNTRYREF, ColumnStringDeclarations.COUNTRY);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_MAIN, PropertyStringDeclarations.REC_IDOTHERVALUE,
                LookupStringDeclarations.OTHERRECEIVINGNAME, ColumnStringDeclarations.REC_ID);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_ADDRESSREC, PropertyStringDeclarations.OTHERLOCATIONRECVALUE,
                LookupStringDeclarations.OTHERLOCATION, ColumnStringDeclarations.COMMON_ID);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_ADDRESSREC, PropertyStringDeclarations.STATEOTHERVALUE,
                LookupStringDeclarations.RECALLSTATE, ColumnStringDeclarations.STATE);
            // The receiving county uses the list that CreateLookups filters by the receiving
            // address state.
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_ADDRESSREC, PropertyStringDeclarations.REC_COUNTYOTHERVALUE,
                LookupStringDeclarations.COUNTYWITHSTATEOTHERREC, ColumnStringDeclarations.COUNTY);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_ADDRESSREC, PropertyStringDeclarations.CITYVALUE,
                LookupStringDeclarations.CITYWITHCOUNTYOTHERREC, ColumnStringDeclarations.CITY);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_ADDRESSREC, PropertyStringDeclarations.REC_COUNTRYOTHERVALUE,
                LookupStringDeclarations.COUNTRYREC, ColumnStringDeclarations.COUNTRY);



        }

        /// <summary>
        /// Does nothing before the model exists. Otherwise it passes this controller's _lookups and
        /// _tables to the view model helper together with the binding arguments.
        /// </summary>
        private void AddPropertyForComboBox(DynamicModel tables, string tableName, string propertyName,
            string lookupType, string lookupForProperty)
        {
            if (_model == null) return;
            ReferringReceivingViewModel.AddPropertyForComboBox(tables, tableName, propertyName, lookupType,
                lookupForProperty, _lookups, _tables);
        }

        /// <summary>
        /// Fills table column values from the current tables and lookups through the view model
        /// helper.
        /// </summary>
        private void SetTableColumnValues()
        {
            ReferringReceivingViewModel.SetTableColumnValues(_tables, _lookups);
        }

        #endregion
    }

}
