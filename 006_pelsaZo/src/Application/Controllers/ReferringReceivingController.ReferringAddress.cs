/*
 * Handles property-change events for a referring/receiving chart: the referring address row
 * (PR_ADDRESSREF) and the response mode, transport mode, destination basis and hospital capability
 * rows. Each handler first creates a gate from the chart model's state gate manager and waits on
 * it before touching shared tables, lookups or the view model. It then saves the affected row
 * through SaveTableRowThread and passes the change to the chart model's OnChangeHighlightProperty
 * callback. Address edits cascade: a state change refreshes county and MCD lookups, a COMMON_ID
 * change copies a stored address into the row with listeners detached, and a country change resets
 * state, zip and county through EnableDisableCountyZipState. Every address change ends by
 * reloading V_LOCATION_REF and computing highlighting from that reloaded row.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Windows;
using System.Windows.Controls;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using System.Linq;
using System.Data;
using System.ComponentModel;

namespace pelsaZo.Application.Controllers
{
    public partial class ReferringReceivingController : Framework.Controller
    {
        /// <summary>
        /// reference changed report model
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPR_ADDRESSREFChanged(object sender, PropertyChangedEventArgs e)
        {
            // The gate exists only when a chart model is present; the using declaration disposes
            // it when the handler exits, including on the early return after the COMMON_ID
            // highlight refresh.
            using var gate = _chartModel?.StateGateManager.GetChangedGate.CreateGate();
            gate?.Wait();
            #region Details Changed Items
            // IsChangedLocation is set when ADDR1 changes to a non-blank value or when COMMON_ID
            // changes; a blank ADDR1 leaves the flag unchanged. The property name is upper-cased
            // for this test only, while the switch below compares e.PropertyName as given.
            if (e.PropertyName.ToUpper() == ColumnStringDeclarations.ADDR1 && !string.IsNullOrWhiteSpace(_tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.ADDR1].ToSafeString())) IsChangedLocation = true;
            else if (e.PropertyName.ToUpper() == ColumnStringDeclarations.COMMON_ID) IsChangedLocation = true;

            // Read once up front because both the STATE and COMMON_ID branches use it to decide
            // whether the MCD lookup must be refilled.
            var isShowMCDTable = _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_REFREC)
                 .GetValue<bool>(ColumnStringDeclarations.ISMCDVISIBLE);
            switch (e.PropertyName)
            {
                // The county lookup is refilled first because every county check further down
                // searches COUNTYWITHSTATE for the new state.
                case ColumnStringDeclarations.STATE:
                    FillCountyLookupFromState(_tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.STATE], LookupStringDeclarations.COUNTYWITHSTATE, TableStringDeclarations.PR_ADDRESSREF);

                    // For Province inconsistency
                    var fipsRow = _tbFips.Select().
                        Where(r => _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.CITY] != null && r[ColumnStringDeclarations.NAME].ToSafeString().Equals(_tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.CITY].ToSafeString(), StringComparison.InvariantCultureIgnoreCase) &&
                        r[ColumnStringDeclarations.STATE_ABBR].ToSafeString().Equals(_tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.STATE].ToSafeString(), StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                    // A _tbFips row matches when its NAME equals the current CITY and its
                    // STATE_ABBR equals the new STATE, both case-insensitively; with a null CITY
                    // nothing matches. County and zip are taken from that row only when it exists
                    // and IsOtherReferringVisible is true.
                    if (fipsRow != null && _model.IsOtherReferringVisible)
                    {
                        // The county row is located by the _tbFips row's COUNTY name plus the
                        // state abbreviation; its ID is the value the COUNTYWITHSTATE lookup
                        // stores as Value.
                        var drCounty = _allCounty.Select().FirstOrDefault(r => r[ColumnStringDeclarations.COUNTY_NAME].Equals(fipsRow[ColumnStringDeclarations.COUNTY]) &&
                         r[ColumnStringDeclarations.STATE_ABBR].Equals(_tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.STATE]));
                        if (drCounty != null)
                        {
                            // If no lookup item carries that ID, REF_COUNTYOTHERVALUE is set to
                            // null while the COUNTY column still receives the ID.
                            var countyValue = _lookups[LookupStringDeclarations.COUNTYWITHSTATE]
                            .Cast<LookupValue>()
                            .FirstOrDefault(l => l.Value != null && l.Value.Equals(drCounty[ColumnStringDeclarations.ID]));
                            _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN)
                                .SetValue<LookupValue>("REF_COUNTYOTHERVALUE", countyValue);
                            _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.COUNTY]= drCounty[ColumnStringDeclarations.ID];
                        }
                        // The zip is set even when no county row matched; ZIP_CODE is read as a
                        // decimal and formatted by ToFiveCharZip.
                        _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN)
                              .SetValue<string>("REF_ZIP", fipsRow[ColumnStringDeclarations.ZIP_CODE].GetDecimal().ToFiveCharZip());
                    }

                    // A county kept from the previous state is dropped when it is not among the
                    // refreshed COUNTYWITHSTATE values, e.g. county 12 after switching to a state
                    // whose lookup has no 12; both the column and the bound REF_COUNTYOTHERVALUE
                    // are cleared.
                    var countyRef = _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.COUNTY].ToSafeString();
                    if (!string.IsNullOrWhiteSpace(countyRef) && _lookups[LookupStringDeclarations.COUNTYWITHSTATE].Count(o => (o as LookupValue).Value.ToSafeString() == countyRef) == 0)
                    {
                        _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.COUNTY] = null;
                        _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).
                            SetValue<LookupValue>("REF_COUNTYOTHERVALUE", null);
                    }
                    // The MCD lookup depends on the state and on PR_MAIN's REF_COUNTY, so it is
                    // refilled only after the county handling above; a LOCATION_CODE missing from
                    // the new list is then cleared.
                    if (isShowMCDTable)
                    {
                        FillMcdLookup(_tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.STATE].ToSafeString(),
                                    _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_COUNTY].GetDecimal());
                        var mcdValue = _tables[TableStringDeclarations.PR_REFREC][ColumnStringDeclarations.LOCATION_CODE].ToSafeString();
                        if (!string.IsNullOrWhiteSpace(mcdValue) && _lookups[LookupStringDeclarations.MCD].Where(o =>
                            (o as LookupValue).Value.ToSafeString() == mcdValue).Count() == 0)
                        {
                            _tables[TableStringDeclarations.PR_REFREC][ColumnStringDeclarations.LOCATION_CODE] = null;
                        }
                    }
                    SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREF);
                    // For state "NY" the PR_REFREC row for this PRID is reloaded from the chart
                    // service and deleted when its LOCATION_TYPE is "4" (case-insensitive); a null
                    // type converts to an empty string and the row is kept. The address row has
                    // already been saved above at this point.
                    if (_tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.STATE].ToSafeString() == "NY")
                    {
                        var refRec = _chartService.GetTableRow(TableStringDeclarations.PR_REFREC,
                          new Dictionary<string, object> { { ColumnStringDeclarations.PRID, _chartDetails.PRID } });
                        if (Convert.ToString(refRec[ColumnStringDeclarations.LOCATION_TYPE]).Equal("4", StringComparison.InvariantCultureIgnoreCase)) _chartService.DeleteRow(TableStringDeclarations.PR_REFREC, ColumnStringDeclarations.PRID + "  = " + _chartDetails.PRID);
                    }

                    break;

                // Picking a stored location rewrites many fields at once, so both change listeners
                // are detached and PR_MAIN raising is stopped first; this keeps the assignments
                // below from re-entering this handler or OnPRMAINChanged.
                case ColumnStringDeclarations.COMMON_ID:
                    RemoveWeakEventListener(_tables[TableStringDeclarations.PR_MAIN],
                      OnPRMAINChanged);
                    RemoveWeakEventListener(_tables[TableStringDeclarations.PR_ADDRESSREF], OnPR_ADDRESSREFChanged);
                    _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = true;
                    // The selected id comes from the OTHERLOCATIONREFVALUE lookup item on the
                    // model, not from the COMMON_ID column, and it is matched against _tbPraddress
                    // by comparing both sides as strings.
                    var commonId = (_model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREF).GetValue<LookupValue>(PropertyStringDeclarations.OTHERLOCATIONREFVALUE)?.Value).GetDecimal();
                    DataRow dr;
                    dr = _tbPraddress.Select().FirstOrDefault(r => r[ColumnStringDeclarations.COMMONID].ToSafeString() == commonId.ToSafeString());
                    // When a stored address matches, its name, address lines and five-character
                    // zip are copied with PR_ADDRESSREF raising off; the state is then picked from
                    // ALLSTATE by display text.
                    if (dr != null)
                    {
                        _tables[TableStringDeclarations.PR_ADDRESSREF].IsStopRaiseChange = true;
                        _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.NAME] = dr[ColumnStringDeclarations.NAME].ToSafeString();
                        _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.ADDR1] = dr[ColumnStringDeclarations.ADDR1].ToSafeString();
                        _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.ADDR2] = dr[ColumnStringDeclarations.ADDR2].ToSafeString();
                        _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.ZIP] = dr[ColumnStringDeclarations.ZIP].ToFiveCharZip();
                        var state = _lookups[LookupStringDeclarations.ALLSTATE].Cast<LookupValue>().FirstOrDefault(l => l.Text.ToSafeString() == dr[ColumnStringDeclarations.STATE].ToSafeString());

                        _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREF)
                            .SetValue<LookupValue>("STATEOTHERVALUE", state);

                        // Must run before the county match below, which searches the refreshed
                        // COUNTYWITHSTATE list by the stored address's county text.
                        FillCountyLookupFromState(_tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.STATE], LookupStringDeclarations.COUNTYWITHSTATE, TableStringDeclarations.PR_ADDRESSREF);
                        _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = true;
                        var county = _lookups[LookupStringDeclarations.COUNTYWITHSTATE]
                                .Cast<LookupValue>()
                                .FirstOrDefault(l => l.Text.ToSafeString() == dr[ColumnStringDeclarations.COUNTY].ToSafeString());
                        _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).SetValue<LookupValue>("REF_COUNTYOTHERVALUE", county);
                        _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.COUNTY] = dr[ColumnStringDeclarations.COUNTY];
                        _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).SetValue<string>("REF_ZIP", dr[ColumnStringDeclarations.ZIP].ToFiveCharZip());
                        _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREF)
                            .SetValue<string>("CITY", dr[ColumnStringDeclarations.CITY].ToSafeString());
                        // The city is set through the model first, then the city combo is selected
                        // if CITYWITHCOUNTY holds it; the returned flag is stored in
                        // IsReferringOtherCityVisible.
                        _model.IsReferringOtherCityVisible = _model.SetRefCityComboSelectedItemIfExist(_lookups["CITYWITHCOUNTY"]);
                        // Raising is restored on both tables before CENSUS_TRACT is cleared, so
                        // that last clear goes through normal notification.
                        _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;
                        _tables[TableStringDeclarations.PR_ADDRESSREF].IsStopRaiseChange = false;
                        _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREF)
                             .SetValue<string>("CENSUS_TRACT", null);
                    }
                    else
                    {
                        // With no stored address, name, address lines, state, county and city are
                        // cleared; PR_ADDRESSREF raising stays on in this branch, but its listener
                        // is already detached, so this handler does not run again.
                        _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.NAME] = null;
                        _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.ADDR1] = null;
                        _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.ADDR2] = null;
                        _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.STATE] = null;
                        _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.COUNTY] = null;
                        _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.CITY] = null;
                    }
                    // Called in both branches, with dr null when no stored address matched.
                    GetGps(dr, true);

                    // PR_MAIN raising stays off until here in both branches, so GetGps also runs
                    // with it stopped.
                    _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;
                    if (isShowMCDTable)
                    {
                        FillMcdLookup(_tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.STATE].ToSafeString(),
                                    _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_COUNTY].GetDecimal());
                    }
                    // Because per-field events were muted, every PR_ADDRESSREF property is raised
                    // again so bound views pick up the new values before the row is saved;
                    // PR_MAIN's zip, county and REF_ID properties are raised the same way before
                    // PR_MAIN is saved.
                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREF).Properties.ForEach(p => p.Model.RaisePropertyChangedEvent(p.Name));
                    SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREF);
                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).RaisePropertyChangedEvent(ColumnStringDeclarations.REF_ZIP);
                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).RaisePropertyChangedEvent(PropertyStringDeclarations.REF_COUNTYOTHERVALUE);
                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).RaisePropertyChangedEvent(ColumnStringDeclarations.REF_COUNTY);
                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).RaisePropertyChangedEvent(ColumnStringDeclarations.REF_ID);
                    SaveTableRowThread(TableStringDeclarations.PR_MAIN);
                    // Listeners are reattached last, after all writes and saves, so none of this
                    // handler's own changes are handled as new edits.
                    AddWeakEventListener(_tables[TableStringDeclarations.PR_ADDRESSREF], OnPR_ADDRESSREFChanged);
                    AddWeakEventListener(_tables[TableStringDeclarations.PR_MAIN], OnPRMAINChanged);
                    break;

                case ColumnStringDeclarations.CITY:
                    // City-driven filling of state, county and zip runs only for COUNTRY "1";
                    // REF_TYPE "0" picks the other-location variant, "1" the EMS variant, and any
                    // other type just saves.
                    if (_tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.COUNTRY].ToSafeString() == "1")
                    {
                        if (_tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_TYPE].ToSafeString().Equals("0"))
                            SetStateCountyZipBasedOnCityRefOther("CITYWITHCOUNTY");
                        else if (_tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_TYPE].ToSafeString().Equals("1"))
                            SetStateCountyZipBasedOnCityRefEMS("CITYWITHCOUNTY");
                    }

                    SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREF);
                    break;

                // Plain text fields need no cascade, only a save of the address row.
                case ColumnStringDeclarations.ADDR1:
                case ColumnStringDeclarations.ADDR2:
                case ColumnStringDeclarations.NAME:
                case ColumnStringDeclarations.APT_SUITE_ROOM:
                case ColumnStringDeclarations.MILE_POST_MAJOR_ROADWAY:
                case ColumnStringDeclarations.CROSS_STREET:
                case ColumnStringDeclarations.CENSUS_TRACT:

                    SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREF);
                    break;

                // A blank country defaults to the SERVICES row's country, or to 1 when that is
                // blank too; raising is off during the write so this handler is not re-entered,
                // and REF_COUNTRYOTHERVALUE is raised by hand afterwards.
                case ColumnStringDeclarations.COUNTRY:
                    if (string.IsNullOrWhiteSpace(_tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.COUNTRY].ToSafeString()))
                    {
                        _tables[TableStringDeclarations.PR_ADDRESSREF].IsStopRaiseChange = true;
                        _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.COUNTRY] = string.IsNullOrWhiteSpace(_tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.COUNTRY].ToSafeString()) ? 1 : _tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.COUNTRY];
                        _tables[TableStringDeclarations.PR_ADDRESSREF].IsStopRaiseChange = false;
                        _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREF).RaisePropertyChangedEvent("REF_COUNTRYOTHERVALUE");
                    }

                    SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREF);
                    // Runs after every country change, not only after defaulting, and because
                    // isFormLoad is false it clears state, zip and county.
                    EnableDisableCountyZipState(true, false);
                    break;
            }
            // V_LOCATION_REF is reloaded by PRID after every change, whichever property it was, so
            // highlighting is computed from the reloaded row rather than the edited one.
            _tables["V_LOCATION_REF"] = _chartService.GetTableRow("V_LOCATION_REF",
                   new Dictionary<string, object> { { ColumnStringDeclarations.PRID, _chartDetails.PRID } });
            // A COMMON_ID change can rewrite several fields, so highlighting is refreshed for each
            // of them instead of for the single event.
            if(e.PropertyName == ColumnStringDeclarations.COMMON_ID)
            {
                UpdateHighlightAfterCommonIdChange(_tables["V_LOCATION_REF"]);
                return;
            }
            _chartModel.OnChangeHighlightProperty.Invoke(_tables["V_LOCATION_REF"], e, _properties);

            #endregion
        }
        /// <summary>
        /// Raises a highlight update for name, both address lines, state, county, city and zip, the
        /// fields a COMMON_ID selection can rewrite; each call gets its own event args naming that
        /// column.
        /// </summary>
        private void UpdateHighlightAfterCommonIdChange(TableRow tableRow)
        {
            _chartModel.OnChangeHighlightProperty.Invoke(tableRow, new PropertyChangedEventArgs(ColumnStringDeclarations.NAME), _properties);
            _chartModel.OnChangeHighlightProperty.Invoke(tableRow, new PropertyChangedEventArgs(ColumnStringDeclarations.ADDR1), _properties);
            _chartModel.OnChangeHighlightProperty.Invoke(tableRow, new PropertyChangedEventArgs(ColumnStringDeclarations.ADDR2), _properties);
            _chartModel.OnChangeHighlightProperty.Invoke(tableRow, new PropertyChangedEventArgs(ColumnStringDeclarations.STATE), _properties);
            _chartModel.OnChangeHighlightProperty.Invoke(tableRow, new PropertyChangedEventArgs(ColumnStringDeclarations.COUNTY), _properties);
            _chartModel.OnChangeHighlightProperty.Invoke(tableRow, new PropertyChangedEventArgs(ColumnStringDeclarations.CITY), _properties);
            _chartModel.OnChangeHighlightProperty.Invoke(tableRow, new PropertyChangedEventArgs(ColumnStringDeclarations.ZIP), _properties);
        }

        /// <summary>
        /// Sets enablement, labels and the state list for PR_ADDRESSREF when isRefOtherTable is
        /// true, otherwise for PR_ADDRESSREC; isFormLoad true keeps the current values, false
        /// clears state, zip and county.
        /// </summary>
        private void EnableDisableCountyZipState(bool isRefOtherTable, bool isFormLoad)
        {
            if (isRefOtherTable)
            {
                // Country 1 enables state and zip with State/Zip labels and loads _lookupAllstate;
                // 37 enables them with Province/Postal labels and loads _lookupCanadaAllstate; any
                // other value disables both and leaves the ALLSTATE list as it was.
                var countryIsUsa = _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.COUNTRY].SafeConvert<int>() == 1;
                if (countryIsUsa)
                {
                    _model.ISREFSTATEENABLE = true;
                    _model.ISREFZIPENABLE = true;
                    _model.REFSTATELABLE = "State";
                    _model.REFZIPLABLE = "Zip:";
                    // The list is cleared and refilled in place, so the same collection object
                    // keeps being used with the new items.
                    _lookups[LookupStringDeclarations.ALLSTATE].Clear();
                    _lookups[LookupStringDeclarations.ALLSTATE].AddRange(_lookupAllstate);
                }
                else if (_tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.COUNTRY].SafeConvert<int>() == 37)
                {
                    _model.ISREFSTATEENABLE = true;
                    _model.ISREFZIPENABLE = true;
                    _model.REFSTATELABLE = "Province";
                    _model.REFZIPLABLE = "Postal:";
                    _lookups[LookupStringDeclarations.ALLSTATE].Clear();
                    _lookups[LookupStringDeclarations.ALLSTATE].AddRange(_lookupCanadaAllstate);
                }
                else
                {
                    _model.ISREFSTATEENABLE = false;
                    _model.ISREFZIPENABLE = false;
                    _model.REFSTATELABLE = "State";
                    _model.REFZIPLABLE = "Zip:";
                }

                // Outside form load a country switch clears the selected state, the zip and the
                // county, so a value from one country's list is not left selected under another.
                if (!isFormLoad)
                {
                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREF)
                            .SetValue<LookupValue>("STATEOTHERVALUE", null);
                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN)
                                .SetValue<string>("REF_ZIP", null);
                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN)
                                .SetValue<LookupValue>("REF_COUNTYOTHERVALUE", null);
                    _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.COUNTY] = null;
                }
                // County is enabled only for country 1; for 37 state and zip are enabled but
                // county stays off.
                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).SetValue(ColumnStringDeclarations.ISREFCOUNTYENABLE, countryIsUsa);

                return;
            }

            // Mirrors the referring logic on PR_ADDRESSREC and RECALLSTATE; here ZIP and
            // REC_COUNTYOTHERVALUE are cleared on PR_ADDRESSREC's model rather than on PR_MAIN.
            var recCountryIsUsa = _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.COUNTRY].SafeConvert<int>() == 1;
            if (recCountryIsUsa)
            {
                _model.ISRECSTATEENABLE = true;
                _model.ISRECZIPENABLE = true;
                _model.RECSTATELABLE = "State";
                _model.RECZIPLABLE = "Zip:";
                _lookups[LookupStringDeclarations.RECALLSTATE].Clear();
                _lookups[LookupStringDeclarations.RECALLSTATE].AddRange(_lookupAllstate);
            }
            else if (_tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.COUNTRY].SafeConvert<int>() == 37)
            {
                _model.ISRECSTATEENABLE = true;
                _model.ISRECZIPENABLE = true;
                _model.RECSTATELABLE = "Province";
                _model.RECZIPLABLE = "Postal:";
                _lookups[LookupStringDeclarations.RECALLSTATE].Clear();
                _lookups[LookupStringDeclarations.RECALLSTATE].AddRange(_lookupCanadaAllstate);
            }
            else
            {
                _model.ISRECSTATEENABLE = false;
                _model.ISRECZIPENABLE = false;
                _model.RECSTATELABLE = "State";
                _model.RECZIPLABLE = "Zip:";
            }

            if (!isFormLoad)
            {
                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREC)
                    .SetValue<LookupValue>("STATEOTHERVALUE", null);
                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREC)
                    .SetValue<string>("ZIP", null);
                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREC).SetValue<LookupValue>("REC_COUNTYOTHERVALUE", null);
                _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.COUNTY] = null;
            }
            // The receiving county flag is stored on PR_MAIN, the same model that holds the
            // referring flag.
            _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).SetValue(ColumnStringDeclarations.ISRECCOUNTYENABLE, recCountryIsUsa);
        }
        /// <summary>
        /// response mode changed detail
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPR_RESPONSEMODEChanged(object sender, PropertyChangedEventArgs e)
        {
            using var gate = _chartModel?.StateGateManager.GetChangedGate.CreateGate();
            gate?.Wait();
            #region Details Changed Items

            // Only a change to ID is handled; any other property returns right after the gate is
            // taken, without saving.
            if (e.PropertyName != "ID") return;
            SaveTableRowThread(TableStringDeclarations.PR_RESPONSEMODE_DESCR);
            if (_chartModel != null)
            {
                // The first _properties entry whose upper-cased text contains the table name is
                // the highlighted field; its integer value from the chart model's Properties is
                // written to HIGHLIGHTVALUE as text, e.g. 2 becomes "2". First cannot throw here
                // because Any has just confirmed a match.
                if (_properties.Any(p => p.ToUpper().Contains(TableStringDeclarations.PR_RESPONSEMODE_DESCR)))
                {
                    string highlightedField = _properties.First(p => p.ToUpper().Contains(TableStringDeclarations.PR_RESPONSEMODE_DESCR));
                    _chartModel.OnChangeHighlightProperty.Invoke(sender, e, _properties);
                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_RESPONSEMODE_DESCR).SetValue<string>("HIGHLIGHTVALUE",
                        _chartModel.Properties.GetValue<int>(highlightedField).ToString());
                }
            }

            #endregion
        }
        /// <summary>
        /// transport mode changed detail
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPR_TRANSPORTMODEChanged(object sender, PropertyChangedEventArgs e)
        {
            using var gate = _chartModel?.StateGateManager.GetChangedGate.CreateGate();
            gate?.Wait();
            #region Details Changed Items

            // Same flow as the response-mode handler: ignore everything but ID, save
            // PR_TRANSPORTMODE_DESCR, then highlight.
            if (e.PropertyName != "ID") return;
            SaveTableRowThread(TableStringDeclarations.PR_TRANSPORTMODE_DESCR);
            if (_chartModel != null)
            {
                // The highlight value is read from the first matching _properties entry and stored
                // as text on this table's model.
                if (_properties.Any(p => p.ToUpper().Contains(TableStringDeclarations.PR_TRANSPORTMODE_DESCR)))
                {
                    string highlightedField = _properties.First(p => p.ToUpper().Contains(TableStringDeclarations.PR_TRANSPORTMODE_DESCR));
                    _chartModel.OnChangeHighlightProperty.Invoke(sender, e, _properties);
                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_TRANSPORTMODE_DESCR).SetValue<string>("HIGHLIGHTVALUE",
                        _chartModel.Properties.GetValue<int>(highlightedField).ToString());
                }
            }

            #endregion
        }
        /// <summary>
        /// destination basis changed detail
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPR_DESTINATIONBASISChanged(object sender, PropertyChangedEventArgs e)
        {
            using var gate = _chartModel?.StateGateManager.GetChangedGate.CreateGate();
            gate?.Wait();
            #region Details Changed Items

            // Same flow again for PR_DESTINATION_BASIS; the row is saved before any chart-model
            // check, so it is saved even without a chart model.
            if (e.PropertyName != "ID") return;
            SaveTableRowThread(TableStringDeclarations.PR_DESTINATION_BASIS);

            if (_chartModel != null)
            {
                // Highlighting runs only when some _properties entry contains the table name in
                // upper case.
                if (_properties.Any(p => p.ToUpper().Contains(TableStringDeclarations.PR_DESTINATION_BASIS)))
                {
                    string highlightedField = _properties.First(p => p.ToUpper().Contains(TableStringDeclarations.PR_DESTINATION_BASIS));
                    _chartModel.OnChangeHighlightProperty.Invoke(sender, e, _properties);
                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_DESTINATION_BASIS).SetValue<string>("HIGHLIGHTVALUE",
                        _chartModel.Properties.GetValue<int>(highlightedField).ToString());
                }
            }

            #endregion
        }
        /// <summary>
        /// hospital capability changed detail
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPR_HOSPITALCAPABILITYChanged(object sender, PropertyChangedEventArgs e)
        {
            using var gate = _chartModel?.StateGateManager.GetChangedGate.CreateGate();
            gate?.Wait();

            // Non-ID changes are ignored, as in the other mode handlers.
            if (e.PropertyName != "ID") return;

            // Unlike the other mode handlers, the row is saved and highlighted only when
            // ValidHospitalCapability returns false; a true result returns without saving or
            // highlighting.
            if (!ValidHospitalCapability())
            {
                SaveTableRowThread(TableStringDeclarations.PR_HOSPITAL_CAPABILITY);
            }
            else return;

            if (_chartModel != null)
            {
                // The highlight value is copied as in the other mode handlers, under
                // PR_HOSPITAL_CAPABILITY's HIGHLIGHTVALUE.
                if (_properties.Any(p => p.ToUpper().Contains(TableStringDeclarations.PR_HOSPITAL_CAPABILITY)))
                {
                    string highlightedField = _properties.First(p => p.ToUpper().Contains(TableStringDeclarations.PR_HOSPITAL_CAPABILITY));
                    _chartModel.OnChangeHighlightProperty.Invoke(sender, e, _properties);
                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_HOSPITAL_CAPABILITY).SetValue<string>("HIGHLIGHTVALUE",
                        _chartModel.Properties.GetValue<int>(highlightedField).ToString());
                }
            }
        }

    }

}
