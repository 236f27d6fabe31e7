/*
 * Keeps the referring/receiving chart rows in step with each other and with the database: it fills
 * city, county and state from a zip, applies a chosen hospital's details, and writes each shared
 * table row through SaveTableRowThread. Edited rows live in the shared _tables map, and pick lists
 * live in _lookups. Most writes are wrapped in IsStopRaiseChange = true/false, or in removing and
 * re-adding a weak event listener, so that values set in code do not fire the change handlers that
 * started the work. Saves of each table run under that table's own lock object. Saving PR_MAIN or
 * PR_REFREC reloads the four location and mode views. The two descriptor savers compare the
 * selected IDs in a delimiter-joined string with the rows stored for the chart, then delete and
 * insert to match.
 */
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.Services;
using pelsaZo.Common;
using log4net;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    ///     Referring Receiving Controller
    /// </summary>
    public partial class ReferringReceivingController : Controller
    {
        /// <summary>
        ///     Updated city, county and state as per zip from PR_ADDRESSREC
        /// </summary>
        /// <param name="table">Table Name</param>
        /// <param name="zipColumn">Column Name to be changed</param>
        /// <param name="cityLookupName">Lookup Name</param>
        private void PopulateZipToCountyCityStateInRec(string table, string zipColumn, string cityLookupName)
        {
            // Change events on PR_ADDRESSREC stay off for the whole method, including the model
            // updates below, and are turned back on at the end even when no zip parsed.
            _tables[TableStringDeclarations.PR_ADDRESSREC].IsStopRaiseChange = true;
            // Only the part before the first dash is used, so "12345-6789" gives "12345". If
            // int.TryParse fails, zipCode stays 0 and the lookup is left empty.
            string[] splitValues = _tables[table][zipColumn].ToSafeString().Split('-');
            int zipCode;
            int.TryParse(splitValues[0].ToFiveCharZip().Replace("-", "").Trim(), out zipCode);
            // The city lookup is cleared before the search, so a zip with no matching row leaves
            // no stale cities from an earlier zip.
            _lookups[LookupStringDeclarations.ALLMULTICITYFROMTB_FIPSREC].Clear();
            if (zipCode != 0)
            {
                // A FIPS row matches when the zip is between its ZIP_CODE and an end built from
                // ZIP_CODE_RANGE.
                DataRow[] drows = _tbFips.Select().Where(r =>
                {
                    string fipsZip = r[ColumnStringDeclarations.ZIP_CODE].ToSafeString().Replace("-", "");
                    // The range value replaces the same number of trailing digits of the start
                    // zip. For example, ZIP_CODE "12345" with ZIP_CODE_RANGE "99" gives "123" +
                    // "99" = "12399", so zips 12345 through 12399 match.
                    string rangeEnd = fipsZip.Substring(0, fipsZip.Length - r[ColumnStringDeclarations.ZIP_CODE_RANGE].ToSafeString().Length) + r[ColumnStringDeclarations.ZIP_CODE_RANGE].ToSafeString();
                    // When ZIP_CODE_RANGE is empty or not above zero, the upper bound equals the
                    // start, so only an exact zip matches.
                    return zipCode >= fipsZip.GetDecimal() &&
                           zipCode <= (r[ColumnStringDeclarations.ZIP_CODE_RANGE].GetDecimal() > 0 && r[ColumnStringDeclarations.ZIP_CODE_RANGE].ToSafeString().Length > 0
                               ? rangeEnd.GetDecimal()
                               : fipsZip.GetDecimal());
                }).ToArray();
                if (drows != null && drows.Length > 0)
                {
                    // Matches are listed alphabetically by NAME. Each entry shows "NAME,
                    // STATE_ABBR ZIP_CODE" and stores the bare NAME as its value.
                    drows.OrderBy(t => t["NAME"]).ToArray().ForEach(r =>
                    {
                        string display = string.Format("{0}, {1} {2}", r[ColumnStringDeclarations.NAME].ToSafeString(), r[ColumnStringDeclarations.STATE_ABBR].ToSafeString(),
                            r[ColumnStringDeclarations.ZIP_CODE].ToSafeString());
                        _lookups[LookupStringDeclarations.ALLMULTICITYFROMTB_FIPSREC].Add(new LookupValue { Display = display, Value = r[ColumnStringDeclarations.NAME] });
                    });
                    // With exactly one match, the model fills city, county and state straight from
                    // that row, but only when the source table is PR_ADDRESSREC. With several
                    // matches, the model is given the current state, county and city and decides
                    // whether they must change.
                    if (drows.Length == 1)
                    {
                        if (table.Equals(TableStringDeclarations.PR_ADDRESSREC))
                        {
                            _model.SetCityCountyStatefromRecZipBasedOnfipRow(drows[0], _lookups, _tables, _tbFips, _allCounty);
                        }
                    }
                    else
                    {
                        _model.IsNeedToChangeCityStateCounty(zipCode.ToSafeString(), _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.STATE].ToSafeString(),
                            _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.COUNTY].ToSafeString(), _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.CITY].ToSafeString(),
                            _tbFips, _allCounty);
                    }
                }
            }
            _tables[TableStringDeclarations.PR_ADDRESSREC].IsStopRaiseChange = false;
        }

        /// <summary>
        ///     Set State, Country and Zip Based on City In Rec
        /// </summary>
        /// <param name="cityZipLookupName">City Zip Lookup Name</param>
        /// <param name="cityZipPopupValue">City Zip Popup Value</param>
        /// <param name="isRaisedFromCity">Is Raised From City</param>
        private void SetStateCountyZipBasedOnCityInRec(string cityZipLookupName, LookupValue cityZipPopupValue, bool isRaisedFromCity)
        {
            // The model sets state, county and zip from the chosen city entry. The address row is
            // then saved before PR_MAIN.
            _model.SetStateCountyZipBasedOnCityInRec(cityZipLookupName, cityZipPopupValue, isRaisedFromCity, _tables, _lookups, _tbFips, _allCounty);
            SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREC);
            SaveTableRowThread(TableStringDeclarations.PR_MAIN);
        }

        /// <summary>
        ///     Update Hospital Details
        /// </summary>
        /// <param name="tableName">Table NAME</param>
        /// <param name="columnName">Column NAME</param>
        private void UpdateHospitalDetails(string tableName, string columnName)
        {
            // The change handler is detached while hospital columns are rewritten, so these edits
            // do not re-enter this method. It is reattached at the end, and also before the early
            // return below.
            RemoveWeakEventListener(_tables[tableName], OnHOSPITALREFERRINGChanged);
            // These start empty and are filled through ref by the model call. They later select
            // the MCD lookup for the hospital's state and county.
            string stateUniqueId = string.Empty;
            string countyUniqueId = string.Empty;
            // The returned hospital row may be null; the REF_ZIP step below handles that case by
            // clearing the zip.
            DataRow hospitalRow = _model.UpdateHospitalDetailsSubMethod(tableName, columnName, _tables, _allHospitals, _lookups, ref stateUniqueId, ref countyUniqueId);
            // This flag from the PR_REFREC model decides whether the MCD lookup is rebuilt for a
            // referring hospital.
            bool isMcdVisible = _model.Tables.GetValue<Framework.Dynamic.Models.DynamicModel>(TableStringDeclarations.PR_REFREC).GetValue<bool>(ColumnStringDeclarations.ISMCDVISIBLE);
            // The whole designations table is fetched with no filter and narrowed in memory on the
            // next lines.
            DataTable hospDesignationTable = _chartService.GetDataTable(TableStringDeclarations.HOSPITAL_DESIGNATIONS, new Dictionary<string, object> { });
            string hospitalDesignationValue = _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_ID].ToSafeString();
            // A designation row counts when its HOSP_ID equals PR_MAIN's REC_ID as a number.
            // Comparing with GetDecimal makes, for example, "12" and 12.0 equal.
            DataRow[] defaultHospitalCapability = hospDesignationTable.Rows.Cast<DataRow>().Where(r => r[ColumnStringDeclarations.HOSP_ID].GetDecimal().Equals(hospitalDesignationValue.GetDecimal())).ToArray();
            // This value comes from ToSafeString, which the null check never excludes, so this
            // branch always runs. When ValidHospitalCapability is true the method reattaches the
            // handler and returns here, skipping GPS, zip and property refresh.
            if (hospitalDesignationValue != null)
            {
                // The capability IDs of the matching rows are joined into one delimited string. No
                // matches give an empty string, which sets the flag below to true.
                string defaultValueHospital = GetDefaultHospitalCapabilities(defaultHospitalCapability);

                bool isDefaultHospitalCapabilityEmpty = string.IsNullOrWhiteSpace(defaultValueHospital) ? true : false;

                // Capabilities are saved with these defaults only when ValidHospitalCapability
                // returns false.
                if (!ValidHospitalCapability())
                {
                    SaveHospitalCapability(isDefaultHospitalCapabilityEmpty, defaultValueHospital);
                }
                else { AddWeakEventListener(_tables[tableName], OnHOSPITALREFERRINGChanged); return; }
            }
            // Only a referring hospital rebuilds the MCD lookup and writes REF_ZIP into PR_MAIN.
            // Any other table just has its GPS refreshed with isRef false.
            if (tableName == TableStringDeclarations.HOSPITALREFERRING)
            {
                if(isMcdVisible)
                    FillMcdLookup(stateUniqueId, countyUniqueId.GetDecimal());
                GetGps(hospitalRow, true);
                // PR_MAIN events stay off while REF_ZIP is written and saved. SaveTableRowThread
                // also switches them on and off itself, and they are set false once more after it
                // returns.
                _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = true;
                if (hospitalRow != null)
                    _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_ZIP] =
                        hospitalRow[ColumnStringDeclarations.ZIP].ToSafeString().ToFiveCharZip();
                else
                    _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_ZIP] = null;
                SaveTableRowThread(TableStringDeclarations.PR_MAIN);
                _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;
            }
            else
                GetGps(hospitalRow, false);
            // The hospital change handler is still detached here. Raising PropertyChanged for
            // every property of the table's model lets listeners read all the rewritten values at
            // once.
            _model.Tables.GetValue<Framework.Dynamic.Models.DynamicModel>(tableName).Properties.ForEach(p => p.Model.RaisePropertyChangedEvent(p.Name));
            AddWeakEventListener(_tables[tableName], OnHOSPITALREFERRINGChanged);
        }

        /// <summary>
        /// Each ID is followed by the delimiter, trailing one included: IDs 3 and 7 give "3",
        /// delimiter, "7", delimiter. An empty array gives an empty string.
        /// </summary>
        private string GetDefaultHospitalCapabilities(DataRow[] defaultHospitalCapability)
        {
            StringBuilder defaultValueHospital = new StringBuilder();
            foreach (var row in defaultHospitalCapability)
            {
                defaultValueHospital.Append(row[ColumnStringDeclarations.ID].ToSafeString());
                defaultValueHospital.Append(StringDeclarations.StringDelimiter);
            }
            return defaultValueHospital.ToString();
        }

        private void FillMcdLookup(string state, decimal county)
        {
            // The PR_REFREC handler is detached so that rebuilding the lookup and restoring the
            // location code do not run OnPR_REFRECChanged.
            RemoveWeakEventListener(_tables[TableStringDeclarations.PR_REFREC], OnPR_REFRECChanged);
            // The current location code is saved before the MCD list is cleared and reloaded for
            // the state and county. It is written back afterwards, so the value from before the
            // rebuild is put back.
            object locationCode = _tables[TableStringDeclarations.PR_REFREC][ColumnStringDeclarations.LOCATION_CODE];
            _lookups[LookupStringDeclarations.MCD].Clear();
            _lookups[LookupStringDeclarations.MCD].AddRange(new System.Collections.ObjectModel.ObservableCollection<object>(_referringReceivingService.GetLookupForMcd(state, county)));
            _tables[TableStringDeclarations.PR_REFREC][ColumnStringDeclarations.LOCATION_CODE] = locationCode;
            AddWeakEventListener(_tables[TableStringDeclarations.PR_REFREC], OnPR_REFRECChanged);
        }

        /// <summary>
        ///     Get GPS Details
        /// </summary>
        /// <param name="dataRow">Data Row</param>
        /// <param name="isRef">Is Reference</param>
        private void GetGps(DataRow dataRow, bool isRef)
        {
            // Nothing happens unless both the geocode table and the model exist. PR_MAIN change
            // events are suppressed only around the SetGPS call.
            if (_tbGeoCode != null && _model != null)
            {
                _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = true;
                _model.SetGPS(dataRow, isRef, _tbGeoCode);
                _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;
            }
        }

        /// <summary>
        ///     Save Table Row Thread
        ///     Error Handle for duplicate rows
        /// </summary>
        /// <param name="tableName">Table name</param>
        private void SaveTableRowThread(object tableName)
        {
            // Only names that are keys in _tables get their change events suppressed here. Each
            // case then saves its row under its own lock, so different tables can save at once
            // while saves of the same table wait for each other.
            if(_tables.ContainsKey(tableName.ToSafeString()))
            {
                _tables[tableName.ToSafeString()].IsStopRaiseChange = true;
            }
            switch (tableName.ToSafeString())
            {
                case "PR_MAIN":
                    // C# locks are re-entrant, so the same thread can reach here again while a
                    // PR_MAIN save is running. The counter is then above one and the nested call
                    // skips the save body.
                    lock (_lockPrmain)
                    {
                        try
                        {
                            if (Interlocked.Increment(ref _threadCountPrmain) == 1)
                            {
                                // Both USNG columns are checked before any derived values are
                                // built or the row is written.
                                CheckValidUsng("SCENEUSNG");
                                CheckValidUsng("DESTUSNG");
                                // SCENEGRID is filled only when a SERVICES row exists, the scene
                                // grid lookup has entries, and PR_GRID_LOOKUP is neither 1 nor
                                // "0".
                                if (_tables.ContainsKey(TableStringDeclarations.SERVICES) && _lookups[LookupStringDeclarations.SCENEGRID].Count > 0 &&
                                    _tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_GRID_LOOKUP].GetDecimal() != 1 &&
                                    !_tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_GRID_LOOKUP].ToSafeString().Equals("0"))
                                {

                                    // SCENEGRID gets the Display text of the selected grid entry,
                                    // or null when the model property does not hold a LookupValue.
                                    _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.SCENEGRID] = !(
                                        _model.Tables.GetValue<Framework.Dynamic.Models.DynamicModel>(TableStringDeclarations.PR_MAIN)[PropertyStringDeclarations.SCENEGRIDREFVALUE] is LookupValue)
                                        ? null
                                        : (_model.Tables.GetValue<Framework.Dynamic.Models.DynamicModel>(TableStringDeclarations.PR_MAIN)[
                                            PropertyStringDeclarations.SCENEGRIDREFVALUE] as LookupValue).Display;
                                }
                                // The scene and destination GPS strings are built from the
                                // referring and receiving coordinates as "north,east", for example
                                // "40.1,-75.2". If both parts are null the result is just ",".
                                _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.SCENEGPS] =
                                    string.Format("{0},{1}", _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.HREFGPSN],
                                        _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.HREFGPSE]);
                                _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.DESTGPS] =
                                    string.Format("{0},{1}", _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.HRECGPSN],
                                        _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.HRECGPSE]);

                                // The row is saved with SQL_PR_MAIN_ID as its key column, after
                                // all the derived columns above are set.
                                _referringReceivingService.SaveTableRow(_tables[TableStringDeclarations.PR_MAIN], TableStringDeclarations.PR_MAIN,
                                    ColumnStringDeclarations.SQL_PR_MAIN_ID, null);

                                // The chart title is refreshed once per location change, and the
                                // flag is cleared so that later saves do not repeat it.
                                if (IsChangedLocation)
                                {
                                    UpdateChartTitleLocation();
                                    IsChangedLocation = false;
                                }
                                UpdateDispatchInformation(TableStringDeclarations.PR_MAIN);
                                RetrieveViews();
                            }
                        }
                        finally
                        {
                            // The decrement must run on every path, including the skipped one, or
                            // later PR_MAIN saves would never pass the equals-one check. It runs
                            // here so an exception inside the block also lowers the counter and
                            // turns change events back on.
                            Interlocked.Decrement(ref _threadCountPrmain);
                            if (_tables.ContainsKey(TableStringDeclarations.PR_MAIN))
                            {
                                _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;
                            }
                        }
                    }
                    break;
                case "PR_REFREC":
                    lock (_lockPrRefrec)
                    {
                        // The row is tied to the chart's PRID and marked as referring (REFREC 1)
                        // with LOCATION_TYPE 1 before it is saved or deleted.
                        _tables[TableStringDeclarations.PR_REFREC][ColumnStringDeclarations.PRID] = _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PRID];
                        _tables[TableStringDeclarations.PR_REFREC][ColumnStringDeclarations.REFREC] = 1;
                        _tables[TableStringDeclarations.PR_REFREC][ColumnStringDeclarations.LOCATION_TYPE] = 1;
                        // A null location code deletes the stored row rather than saving it. If
                        // the delete succeeds, the SQL key is cleared and the row state is set to
                        // New.
                        if (_tables[TableStringDeclarations.PR_REFREC][ColumnStringDeclarations.LOCATION_CODE] == null)
                        {
                            if (_chartService.DeleteRow(_tables[TableStringDeclarations.PR_REFREC], TableStringDeclarations.PR_REFREC))
                            {
                                _tables[TableStringDeclarations.PR_REFREC][ColumnStringDeclarations.SQL_PR_REFREC_ID] = null;
                                _tables[TableStringDeclarations.PR_REFREC].RowState = TableRowState.New;
                            }
                        }
                        else
                        {
                            _referringReceivingService.SaveTableRow(_tables[TableStringDeclarations.PR_REFREC], TableStringDeclarations.PR_REFREC,
                                ColumnStringDeclarations.SQL_PR_REFREC_ID, null);
                        }
                        // AcceptChanges runs on both the delete and the save path, before dispatch
                        // information and views are refreshed.
                        _tables[TableStringDeclarations.PR_REFREC].AcceptChanges();
                        UpdateDispatchInformation(TableStringDeclarations.PR_REFREC);
                        RetrieveViews();
                    }
                    break;
                case "PR_ADDRESSREC":
                    lock (_lockPrAddressrec)
                    {
                        // The receiving address is written to the shared PR_ADDRESS table with
                        // REFREC 2. The referring address below uses REFREC 1 in the same table,
                        // and REFREC is what tells the two rows apart.
                        _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.PRID] = _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PRID];
                        _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.REFREC] = 2;
                        _referringReceivingService.SaveTableRow(_tables[TableStringDeclarations.PR_ADDRESSREC], TableStringDeclarations.PR_ADDRESS,
                            ColumnStringDeclarations.SQL_PR_ADDRESS_ID, null);
                        _tables[TableStringDeclarations.PR_ADDRESSREC].AcceptChanges();
                        UpdateDispatchInformation(TableStringDeclarations.PR_ADDRESS);
                        // Only the receiving location view is reloaded here, not all four views
                        // that RetrieveViews reloads.
                        _tables[TableStringDeclarations.V_LOCATION_REC] = _chartService.GetTableRow(TableStringDeclarations.V_LOCATION_REC,
                            new Dictionary<string, object> { { ColumnStringDeclarations.PRID, _chartDetails.PRID } });
                    }
                    break;
                case "PR_ADDRESSREF":
                    lock (_lockPrAddressref)
                    {
                        _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.PRID] = _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PRID];
                        _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.REFREC] = 1;
                        _referringReceivingService.SaveTableRow(_tables[TableStringDeclarations.PR_ADDRESSREF], TableStringDeclarations.PR_ADDRESS,
                            ColumnStringDeclarations.SQL_PR_ADDRESS_ID, null);
                        _tables[TableStringDeclarations.PR_ADDRESSREF].AcceptChanges();
                        // As in the PR_MAIN case, a pending location change refreshes the chart
                        // title once and then clears the flag.
                        if (IsChangedLocation)
                        {
                            UpdateChartTitleLocation();
                            IsChangedLocation = false;
                        }
                        UpdateDispatchInformation(TableStringDeclarations.PR_ADDRESS);
                        _tables[TableStringDeclarations.V_LOCATION_REF] = _chartService.GetTableRow(TableStringDeclarations.V_LOCATION_REF,
                            new Dictionary<string, object> { { ColumnStringDeclarations.PRID, _chartDetails.PRID } });
                    }
                    break;
                case "PR_RESPONSEMODE_DESCR":
                    lock (_lockPrRefresponsemode)
                    {
                        SaveRefModeDescriptors();
                    }
                    break;
                case "PR_TRANSPORTMODE_DESCR":
                    lock (_lockPrRectransportmode)
                    {
                        SaveTransportModeDescriptors();
                    }
                    break;
                case "PR_DESTINATION_BASIS":
                    lock (_lockPrDestinationbasis)
                    {
                        SaveDestinationBasis();
                    }
                    break;
                case "PR_HOSPITAL_CAPABILITY":
                    lock (_lockPrHospitalcapability)
                    {
                        // Capabilities are saved only when ValidHospitalCapability returns false.
                        // When it returns true, the method returns at once.
                        if(!ValidHospitalCapability())
                        {
                            SaveHospitalCapability(false, null);
                        }
                        else { return;}                       
                        break;
                    }                              
            }
                        
            // Change events for the saved table are turned back on here for every case that
            // reaches the end of the switch.
            if (_tables.ContainsKey(tableName.ToSafeString()))
            {
                _tables[tableName.ToSafeString()].IsStopRaiseChange = false;
            }
            
        }

        /// <summary>
        /// The four location and mode views are reloaded for the current chart's PRID, and each
        /// replaces its entry in _tables.
        /// </summary>
        private void RetrieveViews()
        {
            _tables["V_LOCATION_REC"] = _chartService.GetTableRow("V_LOCATION_REC", new Dictionary<string, object> { { ColumnStringDeclarations.PRID, _chartDetails.PRID } });
            _tables["V_LOCATION_REF"] = _chartService.GetTableRow("V_LOCATION_REF", new Dictionary<string, object> { { ColumnStringDeclarations.PRID, _chartDetails.PRID } });
            _tables["V_PRMODES_SERVICES_REF"] = _chartService.GetTableRow("V_PRMODES_SERVICES_REF", new Dictionary<string, object> { { ColumnStringDeclarations.PRID, _chartDetails.PRID } });
            _tables["V_PRMODES_SERVICES_REC"] = _chartService.GetTableRow("V_PRMODES_SERVICES_REC", new Dictionary<string, object> { { ColumnStringDeclarations.PRID, _chartDetails.PRID } });
        }

        /// <summary>
        /// The row's ID column holds the selected descriptor IDs as one delimited string. The
        /// method deletes stored rows that are not selected and inserts selected IDs that are not
        /// stored. For example, stored {2,5} and selected "5,9" delete 2 and insert 9.
        /// </summary>
        private void SaveRefModeDescriptors()
        {
            _tables[TableStringDeclarations.PR_RESPONSEMODE_DESCR].IsStopRaiseChange = true;
            _allRefModeDescriptor = _referringReceivingService.GetRefModeDescriptors(_chartDetails.PRID);
            // RemoveEmptyEntries drops the trailing delimiter, so "5,9," gives two IDs. An empty
            // selection gives no IDs, and every stored row with a key is deleted.
            string[] refModeDescriptor = _tables[TableStringDeclarations.PR_RESPONSEMODE_DESCR][ColumnStringDeclarations.ID].ToSafeString().Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            _tables[TableStringDeclarations.PR_RESPONSEMODE_DESCR][ColumnStringDeclarations.PRID] = _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PRID];
            // The single table row is reused for each delete: it is given the stored row's key and
            // ID before being passed to the service.
            _allRefModeDescriptor.Rows.Cast<DataRow>().ForEach(r =>
            {
                if (!refModeDescriptor.Any(n => n == r[ColumnStringDeclarations.ID].ToSafeString()))
                {
                    if (r[ColumnStringDeclarations.SQL_PR_RESPONSEMODE_DESCR_ID] != null)
                    {
                        _tables[TableStringDeclarations.PR_RESPONSEMODE_DESCR][ColumnStringDeclarations.SQL_PR_RESPONSEMODE_DESCR_ID] = r[ColumnStringDeclarations.SQL_PR_RESPONSEMODE_DESCR_ID];
                        _tables[TableStringDeclarations.PR_RESPONSEMODE_DESCR][ColumnStringDeclarations.ID] = r[ColumnStringDeclarations.ID];
                        _referringReceivingService.DeleteRefModeDescriptor(_tables[TableStringDeclarations.PR_RESPONSEMODE_DESCR]);
                    }
                }
            });
            // The stored rows checked here are the ones loaded before the deletes. That is safe,
            // because an ID that is still selected was never deleted.
            refModeDescriptor.ForEach(v =>
            {
                if (_allRefModeDescriptor.Rows.Cast<DataRow>().All(r => r[ColumnStringDeclarations.ID].ToSafeString() != v))
                {
                    _tables[TableStringDeclarations.PR_RESPONSEMODE_DESCR][ColumnStringDeclarations.ID] = v;
                    _tables[TableStringDeclarations.PR_RESPONSEMODE_DESCR][ColumnStringDeclarations.SQL_PR_RESPONSEMODE_DESCR_ID] = null;
                    _referringReceivingService.InsertRefModeDescriptor(_tables[TableStringDeclarations.PR_RESPONSEMODE_DESCR]);
                }
            });
            // After reloading from the database, the ID column is rebuilt from what was actually
            // stored, and PropertyChanged is raised for the descriptor value.
            _allRefModeDescriptor = _referringReceivingService.GetRefModeDescriptors(_chartDetails.PRID);
            _tables[TableStringDeclarations.PR_RESPONSEMODE_DESCR][ColumnStringDeclarations.ID] = GetAllReferringModeDescriptors();
            _model.Tables.GetValue<Framework.Dynamic.Models.DynamicModel>(TableStringDeclarations.PR_RESPONSEMODE_DESCR).RaisePropertyChangedEvent(PropertyStringDeclarations.REFMODEDESCVALUE);
            _tables[TableStringDeclarations.PR_RESPONSEMODE_DESCR].IsStopRaiseChange = false;
        }

        /// <summary>
        /// This uses the same delete-then-insert matching as the response mode method, applied to
        /// transport mode descriptors and their own key column.
        /// </summary>
        private void SaveTransportModeDescriptors()
        {
            _tables[TableStringDeclarations.PR_TRANSPORTMODE_DESCR].IsStopRaiseChange = true;
            _allTransportMode = _referringReceivingService.GetTransportModeDescriptors(_chartDetails.PRID);
            string[] transModeDescriptor = _tables[TableStringDeclarations.PR_TRANSPORTMODE_DESCR][ColumnStringDeclarations.ID].ToSafeString().Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            _tables[TableStringDeclarations.PR_TRANSPORTMODE_DESCR][ColumnStringDeclarations.PRID] = _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PRID];
            _allTransportMode.Rows.Cast<DataRow>().ForEach(r =>
            {
                // Checking that every selected ID differs from the stored one means the same as
                // the "not any match" test in the response mode method.
                if (transModeDescriptor.All(n => n != r[ColumnStringDeclarations.ID].ToSafeString()))
                {
                    if (r[ColumnStringDeclarations.SQL_PR_TRANSPORTMODE_DESCR_ID] != null)
                    {
                        _tables[TableStringDeclarations.PR_TRANSPORTMODE_DESCR][ColumnStringDeclarations.SQL_PR_TRANSPORTMODE_DESCR_ID] = r[ColumnStringDeclarations.SQL_PR_TRANSPORTMODE_DESCR_ID];
                        _tables[TableStringDeclarations.PR_TRANSPORTMODE_DESCR][ColumnStringDeclarations.ID] = r[ColumnStringDeclarations.ID];
                        _referringReceivingService.DeleteTransportModeDescriptor(_tables[TableStringDeclarations.PR_TRANSPORTMODE_DESCR]);
                    }
                }
            });
            transModeDescriptor.ForEach(v =>
            {
                if (_allTransportMode.Rows.Cast<DataRow>().All(r => r[ColumnStringDeclarations.ID].ToSafeString() != v))
                {
                    _tables[TableStringDeclarations.PR_TRANSPORTMODE_DESCR][ColumnStringDeclarations.ID] = v;
                    _tables[TableStringDeclarations.PR_TRANSPORTMODE_DESCR][ColumnStringDeclarations.SQL_PR_TRANSPORTMODE_DESCR_ID] = null;
                    _referringReceivingService.InsertTransportModeDescriptor(_tables[TableStringDeclarations.PR_TRANSPORTMODE_DESCR]);
                }
            });
            // The stored rows are read again, so the ID column and the raised property show what
            // the database now holds.
            _allTransportMode = _referringReceivingService.GetTransportModeDescriptors(_chartDetails.PRID);
            _tables[TableStringDeclarations.PR_TRANSPORTMODE_DESCR][ColumnStringDeclarations.ID] = GetAllTransportModeDescriptors();
            _model.Tables.GetValue<Framework.Dynamic.Models.DynamicModel>(TableStringDeclarations.PR_TRANSPORTMODE_DESCR).RaisePropertyChangedEvent(PropertyStringDeclarations.TRANSPORTMODEDESCRVALUE);
            _tables[TableStringDeclarations.PR_TRANSPORTMODE_DESCR].IsStopRaiseChange = false;
        }
    }
}
