/*
 * Keeps the referring and receiving address records in step with reference tables of places,
 * counties and stored locations. A ZIP, city, state or country edit on the receiving record
 * arrives in OnPR_ADDRESSRECChanged, which branches on the column name, fills the dependent fields
 * and saves the row with SaveTableRowThread. The referring-side helpers pass the shared _tables,
 * _lookups, _tbFips and _allCounty to the view model and then save. Programmatic writes are
 * bracketed by detaching table change handlers or by setting IsStopRaiseChange, and both are
 * restored afterwards. The census tract helpers send an address to meldaRel.Communications and
 * store the result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using meldaRel;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services.Interfaces;

namespace pelsaZo.Application.Controllers
{
    public partial class ReferringReceivingController : Controller
    {
        #region Private Flat Recplace
        /// <summary>
        /// Finds the place rows in _tbFips whose ZIP range holds the ZIP in table[zipColumn] and
        /// lists them in the ALLMULTICITYFROMTB_FIPS lookup. On a single match it fills city,
        /// county and state for the referring address. The cityLookupName argument is not read
        /// here.
        /// </summary>
        private void PopulateZipToCountyCityState(string table, string zipColumn, string cityLookupName)
        {
            // The handlers for both tables are detached until the end of the method, so the writes
            // made here do not run them; every path that completes reaches the re-attach calls at
            // the bottom.
            RemoveWeakEventListener(_tables[TableStringDeclarations.PR_ADDRESSREF], OnPR_ADDRESSREFChanged);
            RemoveWeakEventListener(_tables[TableStringDeclarations.PR_MAIN], OnPRMAINChanged);

            // Only the part before the first dash is used, so "12345-6789" yields 12345 and the
            // plus-four suffix is ignored.
            var zipCodeSplit = _tables[table][zipColumn].ToSafeString().Split(Convert.ToChar('-'));
            var zipCode = zipCodeSplit[0].Replace("-", "").Trim().GetDecimal();

            // The lookup is cleared before the zero check, so a ZIP that parses to zero leaves the
            // city list empty and sets nothing else.
            _lookups[LookupStringDeclarations.ALLMULTICITYFROMTB_FIPS].Clear();

            if (zipCode != 0)
            {
                var dr = _tbFips.Select().Where(r =>
                {
                    var fipsZip = r[ColumnStringDeclarations.ZIP_CODE].ToSafeString().Replace("-", "");
                    var zipRange = r[ColumnStringDeclarations.ZIP_CODE_RANGE].ToSafeString();
                    // The range column holds trailing digits that replace the end of the start
                    // ZIP. A start of "12340" with range "49" gives "123" + "49" = "12349", so the
                    // row covers 12340 through 12349.
                    var rangeEnd = fipsZip.Substring(0, fipsZip.Length - zipRange.Length) + zipRange;
                    // When the range value is not above zero or is empty, the upper bound is the
                    // start ZIP itself, so only an exact match counts.
                    return zipCode >= fipsZip.GetDecimal() &&
                           zipCode <= (r[ColumnStringDeclarations.ZIP_CODE_RANGE].GetDecimal() > 0 &&
                                       zipRange.Length > 0
                               ? rangeEnd.GetDecimal()
                               : fipsZip.GetDecimal());
                }).ToArray();

                if (dr != null && (dr.Length > 0))
                {
                    // Entries are sorted by place name and shown as "Name, ST 12345", with the
                    // place name as the stored value.
                    dr.OrderBy(t => t["NAME"]).ForEach(r =>
                    {
                        var display =
                            $"{r[ColumnStringDeclarations.NAME].ToSafeString()}, {r[ColumnStringDeclarations.STATE_ABBR].ToSafeString()} {r[ColumnStringDeclarations.ZIP_CODE].GetDecimal().ToFiveCharZip()}";
                        _lookups[LookupStringDeclarations.ALLMULTICITYFROMTB_FIPS].Add(new LookupValue
                            { Display = display, Value = r[ColumnStringDeclarations.NAME] });
                    });

                    // Several matches only fill the list for the user to choose from; a single
                    // match is applied at once.
                    if (dr.Length == 1)
                    {
                        // PR_MAIN with the other-referring section visible goes to the view
                        // model's fip-row method. Any other case, such as PR_ADDRESSREF, or
                        // PR_MAIN with that section hidden, takes the EMS path when the EMS
                        // section is visible; otherwise nothing is selected.
                        if ((table.Equals(TableStringDeclarations.PR_MAIN)) && _model.IsOtherReferringVisible)
                        {
                            _model.SetCityCountyStatefromRefOtherZipBasedOnfipRow(dr[0], _lookups, _tables, _tbFips,
                                _allCounty);
                        }
                        else if (_model.IsEMSReferringVisible)
                        {
                            // The flag stays set while the EMS city and the state, county and ZIP
                            // derived from it are written, and is cleared once that is done. The
                            // city is the lookup entry just added whose value equals the match's
                            // NAME.
                            _tables[TableStringDeclarations.PR_ADDRESSREF].IsStopRaiseChange = true;
                            _model.ReferringEmsCityValue = _lookups[LookupStringDeclarations.ALLMULTICITYFROMTB_FIPS]
                                .Cast<LookupValue>().FirstOrDefault(l =>
                                    l.Value.ToSafeString().Equals(dr[0][ColumnStringDeclarations.NAME].ToSafeString()));
                            SetStateCountyZipBasedOnCityRefEMS("CITYWITHCOUNTY", null, true);
                            _tables[TableStringDeclarations.PR_ADDRESSREF].IsStopRaiseChange = false;
                        }
                    }
                }
            }

            AddWeakEventListener(_tables[TableStringDeclarations.PR_ADDRESSREF], OnPR_ADDRESSREFChanged);
            AddWeakEventListener(_tables[TableStringDeclarations.PR_MAIN], OnPRMAINChanged);
        }

        /// <summary>
        /// Applies a chosen referring "other" city through the view model and saves both affected
        /// rows. It then refreshes the MCD lookup when the PR_REFREC model reports ISMCDVISIBLE.
        /// </summary>
        private void SetStateCountyZipBasedOnCityRefOther(string cityCollectionLookup,
            LookupValue cityZipPopupValue = null,
            bool isRaisedFromCity = true)
        {
            _model.SetStateCountyZipBasedOnCityRefOther(cityCollectionLookup,
                cityZipPopupValue,
                isRaisedFromCity,
                _tables,
                _lookups,
                _tbFips,
                _allCounty);
            // The saves follow the model call, so the rows written hold the state, county and ZIP
            // that call derived.
            SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREF);
            SaveTableRowThread(TableStringDeclarations.PR_MAIN);
            //filling mcd
            if (_model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_REFREC)
                .GetValue<bool>(ColumnStringDeclarations.ISMCDVISIBLE))
            {
                // The MCD lookup is keyed by the referring state from PR_ADDRESSREF and the
                // referring county from PR_MAIN, both read after the model update.
                FillMcdLookup(
                    _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.STATE].ToSafeString(),
                    _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_COUNTY].GetDecimal());
            }
        }

        /// <summary>
        /// Follows the same sequence as the referring-other version, but through the model's EMS
        /// method. PopulateZipToCountyCityState calls it with "CITYWITHCOUNTY" when a ZIP resolves
        /// to exactly one place.
        /// </summary>
        private void SetStateCountyZipBasedOnCityRefEMS(string cityCollectionLookup,
            LookupValue cityZipPopupValue = null,
            bool isRaisedFromCity = true)
        {
            _model.SetStateCountyZipBasedOnCityRefEMS(cityCollectionLookup,
                cityZipPopupValue,
                isRaisedFromCity,
                _tables,
                _lookups,
                _tbFips,
                _allCounty);

            SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREF);
            SaveTableRowThread(TableStringDeclarations.PR_MAIN);
            //filling mcd
            if (_model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_REFREC)
                .GetValue<bool>(ColumnStringDeclarations.ISMCDVISIBLE))
            {
                FillMcdLookup(
                    _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.STATE].ToSafeString(),
                    _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_COUNTY].GetDecimal());
            }
        }

        /// <summary>
        /// Receiving-side EMS counterpart: the model call is followed by saves of PR_ADDRESSREC and
        /// PR_MAIN, and no MCD lookup is filled. All three arguments are required here.
        /// </summary>
        private void SetStateCountyZipBasedOnCityRecEMS(string cityCollectionLookup,
            LookupValue cityZipPopupValue,
            bool isRaisedFromCity)
        {
            _model.SetStateCountyZipBasedOnCityRecEMS(cityCollectionLookup,
                cityZipPopupValue,
                isRaisedFromCity,
                _tables,
                _lookups,
                _tbFips,
                _allCounty);

            SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREC);
            SaveTableRowThread(TableStringDeclarations.PR_MAIN);
        }

        //new method to fill county lookup from state
        private void FillCountyLookupFromState(object state, string lookupValue, string tableName)
        {
            // Rebuilds the county lookup named by lookupValue for the given state through the view
            // model, using the same shared tables and reference data as the other helpers.
            _model.FillCountyLookupFromState(state,
                lookupValue,
                tableName,
                _tables,
                _lookups,
                _tbFips,
                _allCounty);
        }
        #endregion
        #region Property Change Event Functions

        /// <summary>
        /// Handles each column change on the receiving address record. All work runs inside the
        /// chart model's change gate when one exists. With no chart model, the gate is null and the
        /// handler runs without waiting.
        /// </summary>
        private void OnPR_ADDRESSRECChanged(object sender, PropertyChangedEventArgs e)
        {
            using (var blockingGate = _chartModel?.StateGateManager.GetChangedGate.CreateGate()
                       ?? default(StateBlockingGate))
            {
                blockingGate?.Wait();

                // The location is flagged as changed when ADDR1 receives a non-blank value or when
                // a stored location is chosen through COMMON_ID; clearing ADDR1 does not flag it.
                // This check upper-cases the property name, while the switch below matches it
                // exactly.
                if ((e.PropertyName.ToUpper() == ColumnStringDeclarations.ADDR1 &&
                     !string.IsNullOrWhiteSpace(_tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.ADDR1]
                         .ToSafeString()))
                    || (e.PropertyName.ToUpper() == ColumnStringDeclarations.COMMON_ID))
                {
                    IsChangedLocation = true;
                }

                // Column names with no case below are not saved here, though the highlight step
                // after the switch still runs for them.
                switch (e.PropertyName)
                {
                    case "COMMON_ID":
                        // Picking a stored location rewrites many columns of both records. Both
                        // handlers stay detached and PR_MAIN's flag stays set until the end of
                        // this case, where they are restored in reverse order.
                        RemoveWeakEventListener(_tables[TableStringDeclarations.PR_MAIN],
                            OnPRMAINChanged);
                        RemoveWeakEventListener(_tables[TableStringDeclarations.PR_ADDRESSREC],
                            OnPR_ADDRESSRECChanged);

                        _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = true;
                        // The chosen location id comes from the value of the OTHERLOCATIONRECVALUE
                        // selection, not from the COMMON_ID column. An empty selection passes null
                        // to GetDecimal.
                        var commonId =
                            (_model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREC)
                                .GetValue<LookupValue>(PropertyStringDeclarations.OTHERLOCATIONRECVALUE)
                                ?.Value).GetDecimal();
                        // The id is matched against the ID column of _tbPraddress, and the first
                        // matching row is copied into the record.
                        var dr = _tbPraddress.Select().FirstOrDefault(r => r[ColumnStringDeclarations.ID].GetDecimal() == commonId);
                        if (dr != null)
                        {
                            _tables[TableStringDeclarations.PR_ADDRESSREC].IsStopRaiseChange = true;
                            _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.NAME] =
                                dr[ColumnStringDeclarations.NAME].ToSafeString();
                            _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.ADDR1] =
                                dr[ColumnStringDeclarations.ADDR1].ToSafeString();
                            _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.ADDR2] =
                                dr[ColumnStringDeclarations.ADDR2].ToSafeString();
                            // County selection on PR_MAIN is enabled only when the record's
                            // country converts to 1, and disabled for any other value.
                            if (_tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.COUNTRY]
                                    .SafeConvert<int>() == 1)
                            {
                                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN)
                                    .SetValue(ColumnStringDeclarations.ISRECCOUNTYENABLE, true);
                            }
                            else
                            {
                                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN)
                                    .SetValue(ColumnStringDeclarations.ISRECCOUNTYENABLE, false);
                            }

                            _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.CITY] =
                                dr[ColumnStringDeclarations.CITY].ToSafeString();

                            // The state selection is the lookup entry whose value equals the
                            // stored row's STATE. When none matches, the selection becomes null.
                            var selectedState = _lookups[LookupStringDeclarations.RECALLSTATE].Cast<LookupValue>()
                                .FirstOrDefault(l => l.Value != null &&
                                                     l.Value.Equals(dr[ColumnStringDeclarations.STATE]));

                            _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREC).SetValue(
                                "STATEOTHERVALUE", selectedState);
                            // The county lookup is rebuilt before the county is matched, since the
                            // match below searches COUNTYWITHSTATEOTHERREC.
                            FillCountyLookupFromState(_tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.STATE],
                                LookupStringDeclarations.COUNTYWITHSTATEOTHERREC,
                                TableStringDeclarations.PR_ADDRESSREC); 
                            var selectedCounty = _lookups[LookupStringDeclarations.COUNTYWITHSTATEOTHERREC]
                                .Cast<LookupValue>()
                                .FirstOrDefault(l => l.Value != null &&
                                                     l.Value.Equals(dr[ColumnStringDeclarations.COUNTY]));
                            _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREC).SetValue(
                                "REC_COUNTYOTHERVALUE", selectedCounty);
                            _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREC)
                                .SetValue(ColumnStringDeclarations.ZIP,
                                    dr[ColumnStringDeclarations.ZIP].ToFiveCharZip());
                            // The receiving city combo is shown only when the view model reports
                            // that the copied city exists in CITYWITHCOUNTYOTHERREC.
                            _model.IsReceivingOtherCityVisible =
                                _model.SetRecCityComboSelectedItemIfExist(_lookups["CITYWITHCOUNTYOTHERREC"]);
                            _tables[TableStringDeclarations.PR_ADDRESSREC].IsStopRaiseChange = false;
                            // The census tract is cleared after the flag is lowered, so a tract
                            // from the earlier address is not kept with the new one.
                            _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREC)
                                .SetValue<string>("CENSUS_TRACT", null);
                        }
                        else
                        {
                            // With no matching stored location, the seven address columns are
                            // cleared. These writes are made with the flag down, but the record's
                            // handler is still detached.
                            _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.NAME] = null;
                            _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.ADDR1] = null;
                            _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.ADDR2] = null;
                            _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.STATE] = null;
                            _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.COUNTY] = null;
                            _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.CITY] = null;
                            _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.ZIP] = null;
                        }

                        // GetGps runs in both outcomes and receives null when no stored location
                        // matched.
                        GetGps(dr, false);
                        _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;

                        // Change notifications are raised for every property of the receiving
                        // model, so bindings pick up the values written while the handler was
                        // detached.
                        _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREC)
                            .Properties.ForEach(p => { p.Model.RaisePropertyChangedEvent(p.Name); });

                        SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREC);

                        // PR_MAIN's referring ZIP, county selection, county and REF_ID are
                        // announced again before PR_MAIN is saved, with the handlers still
                        // detached.
                        _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN)
                            .RaisePropertyChangedEvent(ColumnStringDeclarations.REF_ZIP);
                        _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN)
                            .RaisePropertyChangedEvent(PropertyStringDeclarations.REF_COUNTYOTHERVALUE);
                        _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN)
                            .RaisePropertyChangedEvent(ColumnStringDeclarations.REF_COUNTY);
                        _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN)
                            .RaisePropertyChangedEvent(ColumnStringDeclarations.REF_ID);
                        SaveTableRowThread(TableStringDeclarations.PR_MAIN);

                        AddWeakEventListener(_tables[TableStringDeclarations.PR_MAIN],
                            OnPRMAINChanged);
                        AddWeakEventListener(_tables[TableStringDeclarations.PR_ADDRESSREC],
                            OnPR_ADDRESSRECChanged);
                        break;
                    case "STATE":
                        // Changing the state first rebuilds the receiving county list for the new
                        // state.
                        FillCountyLookupFromState(_tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.STATE],
                                LookupStringDeclarations.COUNTYWITHSTATEOTHERREC,
                                TableStringDeclarations.PR_ADDRESSREC);

                        // The current city is then looked up in _tbFips by name and state
                        // abbreviation, ignoring case. City "springfield" with state "IL" matches
                        // a row named "Springfield" with abbreviation "IL". A null city matches
                        // nothing.
                        var tbFipsDr = _tbFips.Select().Where(
                            r => _tables[TableStringDeclarations.PR_ADDRESSREC]
                                     [ColumnStringDeclarations.CITY] !=
                                 null &&
                                 r[ColumnStringDeclarations.NAME].ToSafeString().Equals(
                                     _tables[TableStringDeclarations.PR_ADDRESSREC]
                                         [ColumnStringDeclarations.CITY].ToSafeString(),
                                     StringComparison.InvariantCultureIgnoreCase) &&
                                 r[ColumnStringDeclarations.STATE_ABBR].ToSafeString().Equals(
                                     _tables[TableStringDeclarations.PR_ADDRESSREC]
                                         [ColumnStringDeclarations.STATE].ToSafeString(),
                                     StringComparison.InvariantCultureIgnoreCase)
                        ).FirstOrDefault();
                        // County and ZIP are filled only when the other-receiving section is shown
                        // and the city is known in that state; otherwise only the save below runs.
                        if ((_model.IsOtherReceivingVisible) && (tbFipsDr != null))
                        {
                            _tables[TableStringDeclarations.PR_ADDRESSREC].IsStopRaiseChange = true;

                            //find county based on selected state and county fips code
                            var drCounty = _allCounty.Select().Where(r =>
                                r[ColumnStringDeclarations.STATE]
                                    .Compare(_tables[TableStringDeclarations.PR_ADDRESSREC]
                                        [ColumnStringDeclarations.STATE]) &&
                                r[ColumnStringDeclarations.FIPS_CO]
                                    .Compare(tbFipsDr[ColumnStringDeclarations.FIPS_CO])

                            ).FirstOrDefault();

                            // The county is the _allCounty row with the same state and the place
                            // row's FIPS_CO, and its ID picks the entry in the rebuilt county
                            // lookup. Without such a row, the county selection is left as it was.
                            if (drCounty != null)
                            {
                                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREC)
                                    .SetValue("REC_COUNTYOTHERVALUE",
                                        _lookups[LookupStringDeclarations.COUNTYWITHSTATEOTHERREC]
                                            .Cast<LookupValue>()
                                            .FirstOrDefault(l =>
                                                l.Value != null &&
                                                l.Value.Equals(drCounty[ColumnStringDeclarations.ID])));
                            }

                            // The ZIP comes from the place row's ZIP_CODE in five-character form.
                            // It is written even when no county row was found.
                            _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREC)
                                .SetValue(ColumnStringDeclarations.ZIP,
                                    tbFipsDr[ColumnStringDeclarations.ZIP_CODE].GetDecimal().ToFiveCharZip());

                            _tables[TableStringDeclarations.PR_ADDRESSREC].IsStopRaiseChange = false;
                        }

                        //save row
                        SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREC);

                        break;
                    case "COUNTY":
                        SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREC);
                        break;
                    case "COUNTRY":
                        // A blank country falls back to the country of the SERVICES row, and to 1
                        // when that is blank too. The fallback is written with the flag set, then
                        // REC_COUNTRYOTHERVALUE is raised so the country selection shows it.
                        if (string.IsNullOrWhiteSpace(_tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.COUNTRY].ToSafeString()))
                        {
                            _tables[TableStringDeclarations.PR_ADDRESSREC].IsStopRaiseChange = true;
                            _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.COUNTRY] =
                                        string.IsNullOrWhiteSpace(_tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.COUNTRY].ToSafeString()) ? 1 : _tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.COUNTRY];
                            _tables[TableStringDeclarations.PR_ADDRESSREC].IsStopRaiseChange = false;
                            _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREC)
                                        .RaisePropertyChangedEvent("REC_COUNTRYOTHERVALUE");
                        }
                        SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREC);
                        // After any country change, the row is saved and
                        // EnableDisableCountyZipState is called with false, false.
                        EnableDisableCountyZipState(false, false);
                        break;
                    case "ZIP":
                        var country = _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.COUNTRY]
                            .SafeConvert<int>();
                        var zip = _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.ZIP].ToSafeString();
                        // A blank ZIP ends this case before validation and without a save.
                        if (string.IsNullOrWhiteSpace(zip)) break;
                        // An invalid ZIP is reported and cleared. The null written back is blank,
                        // so if that write raises ZIP again, the check above ends the nested call.
                        if (!IsValidZipCode(zip, country))
                        {
                            _messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.InvalidZip,
                                CustomDialogIcon.Information);
                            _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.ZIP] = null;
                            break;
                        }

                        _tables[TableStringDeclarations.PR_ADDRESSREC].IsStopRaiseChange = true;
                        // A valid ZIP is stored upper-cased with the flag set, so "a1b 2c3"
                        // becomes "A1B 2C3"; digit-only ZIPs are unchanged.
                        _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.ZIP] = zip.ToUpper().ToSafeString();                        _tables[TableStringDeclarations.PR_ADDRESSREC].IsStopRaiseChange = false;
                        // Reference-table filling runs only for country 1. Other countries keep
                        // the ZIP as typed, in upper case.
                        if (_tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.COUNTRY].ToSafeString() ==
                            "1")
                        {
                            PopulateZipToCountyCityStateInRec(TableStringDeclarations.PR_ADDRESSREC, ColumnStringDeclarations.ZIP,
                               "");
                        }

                        SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREC);
                        break;
                    case "CITY":
                        // City edits resolve state, county and ZIP from CITYWITHCOUNTYOTHERREC
                        // only for country 1, but the row is saved for any country.
                        if (_tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.COUNTRY].ToSafeString() ==
                            "1")
                        {
                            SetStateCountyZipBasedOnCityInRec("CITYWITHCOUNTYOTHERREC", null, true);
                        }
                        SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREC);
                        break;
                    // These address columns, like APT_SUITE_ROOM, MILE_POST_MAJOR_ROADWAY,
                    // CROSS_STREET and CENSUS_TRACT below, only trigger a save.
                    case "ADDR1":
                    case "ADDR2":
                    case "NAME":
                        //addres1, address2 and name is automatically saved
                        SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREC);
                        break;
                    case "APT_SUITE_ROOM":
                        SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREC);
                        break;
                    case "MILE_POST_MAJOR_ROADWAY":
                        SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREC);
                        break;
                    case "CROSS_STREET":
                        SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREC);
                        break;
                    case "CENSUS_TRACT":
                        SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREC);
                        break;

                }

                // A stored-location pick refreshes the highlights for the whole V_LOCATION_REC
                // row; any other change passes the single event to the chart model.
                if (e.PropertyName == ColumnStringDeclarations.COMMON_ID)
                {
                    UpdateHighlightAfterCommonIdChange(_tables["V_LOCATION_REC"]);
                }
                else
                    _chartModel.OnChangeHighlightProperty(_tables["V_LOCATION_REC"], e, _properties);

                // NAME and COMMON_ID are compared here without regard to case. Either change sends
                // the current PR_MAIN and PR_ADDRESSREC rows in one dictionary keyed by table
                // name.
                if (e.PropertyName.Equal(ColumnStringDeclarations.NAME, StringComparison.InvariantCultureIgnoreCase) ||
                    e.PropertyName.Equal(ColumnStringDeclarations.COMMON_ID, StringComparison.InvariantCultureIgnoreCase))
                {
                    //send state table so medical staff controller can use it
                    _messenger.Send<Dictionary<string, TableRow>, CrewAndVisitingFacilitySignaturesController>(
                        new Dictionary<string, TableRow>
                        {
                            {TableStringDeclarations.PR_MAIN, _tables[TableStringDeclarations.PR_MAIN]},
                            {TableStringDeclarations.PR_ADDRESSREC, _tables[TableStringDeclarations.PR_ADDRESSREC]},
                        });
                }
            }
        }

        /// <summary>
        /// Country 1 requires five digits, optionally followed by a dash and four digits, such as
        /// "12345" or "12345-6789". Country 37 requires the letter-digit-letter, space,
        /// digit-letter-digit form. Any other country keeps the empty pattern, and an empty regex
        /// matches every string.
        /// </summary>
        private static bool IsValidZipCode(string value, int country)
        {
            // For country 1, "12345-6789" matches and "12345-678" does not. The country 37 form
            // needs exactly one space, as in "a1b 2c3", and only the listed first letters pass, in
            // either case.
            var pattern = string.Empty;
            switch (country)
            {
                case 1:
                    pattern = @"^\d{5}(\-\d{4})?$";
                    break;
                case 37:
                    pattern = @"^[ABCEGHJKLMNPRSTVXYabceghjklmnprstvxy]\d[A-Za-z] \d[A-Za-z]\d$";
                    break;
            }

            // For any other country the empty pattern lets every value pass, so such ZIPs reach
            // the record unchanged apart from upper-casing.
            return Regex.IsMatch(value, pattern);
        }
        /// <summary>
        /// Sends the referring address columns, each converted to a string, to
        /// meldaRel.Communications.GetCensusTract and stores the result as CENSUS_TRACT on the
        /// given model's referring record.
        /// </summary>
        private void GetCensusTractRef(ReferringReceivingViewModel model)
        {
            string censusTract = null;

            try
            {
                var address1 =
                    _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.ADDR1].ToSafeString();
                var address2 =
                    _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.ADDR2].ToSafeString();
                var city = _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.CITY].ToSafeString();
                var state = _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.STATE]
                    .ToSafeString();
                var zip = _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.ZIP].ToSafeString();
                censusTract = meldaRel.Communications.GetCensusTract(address1, address2, city, state, zip);

                // The tract is written through the model passed in, while the address is read from
                // _tables.
                model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREF)
                    .SetValue<string>("CENSUS_TRACT", censusTract);
            }
            catch (Exception ex)
            {
                // Any failure while reading the columns or calling the service restores the
                // default cursor, shows the exception message and clears CENSUS_TRACT, so no
                // earlier tract remains.
                Cursor.Current = Cursors.Default;
                _messageBoxService.ShowOk(StringDeclarations.Information, ex.Message, CustomDialogIcon.Information);
                model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREF)
                    .SetValue<string>("CENSUS_TRACT", null);
            }
        }

        /// <summary>
        /// Receiving counterpart of GetCensusTractRef: it reads PR_ADDRESSREC and writes
        /// CENSUS_TRACT on that record, with the same failure handling.
        /// </summary>
        private void GetCensusTractRec(ReferringReceivingViewModel model)
        {
            string censusTract = null;

            try
            {
                var address1 =
                    _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.ADDR1].ToSafeString();
                var address2 =
                    _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.ADDR2].ToSafeString();
                var city = _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.CITY].ToSafeString();
                var state = _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.STATE]
                    .ToSafeString();
                var zip = _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.ZIP].ToSafeString();
                censusTract = meldaRel.Communications.GetCensusTract(address1, address2, city, state, zip);

                model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREC)
                    .SetValue<string>("CENSUS_TRACT", censusTract);
            }
            catch (Exception ex)
            {
                Cursor.Current = Cursors.Default;
                _messageBoxService.ShowOk(StringDeclarations.Information, ex.Message, CustomDialogIcon.Information);
                model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREC)
                    .SetValue<string>("CENSUS_TRACT", null);
            }
        }
        #endregion
    }
}
