/*
 * Reacts to edits on the referring/receiving screen by keeping its shared table rows, lookups and
 * highlights in step. AddEventListener subscribes handlers to several rows in _tables and to the
 * view model _model. Most handlers first enter a gate from the chart model's StateGateManager,
 * when there is a chart model, and wait on it. They then copy city, ZIP and county values between
 * PR_MAIN and the address rows while IsStopRaiseChange is set, save the touched rows with
 * SaveTableRowThread, refill the MCD or county lookups and refresh field highlights.
 * OnPRMAINChanged hands hospital and EMS ID changes to OnPrMainRefRecChanged before its own
 * county, state and ZIP handling, then saves PR_MAIN.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services;
using pelsaZo.Framework.Services.Interfaces;
using Funq;
using pelsaZo.Application.Services;
using pelsaZo.Application.Services.Interfaces;

namespace pelsaZo.Application.Controllers
{
    public partial class ReferringReceivingController : Controller
    {
        #region Event Listener

        /// <summary>
        /// Every subscription is removed before it is added, so calling this method again leaves
        /// one registration per handler instead of stacking duplicates that would run a handler
        /// several times per change.
        /// </summary>
        private void AddEventListener()
        {
            RemoveWeakEventListener(_tables[TableStringDeclarations.PR_MAIN],
                OnPRMAINChanged);
            AddWeakEventListener(_tables[TableStringDeclarations.PR_MAIN],
                OnPRMAINChanged);

            RemoveWeakEventListener(_tables[TableStringDeclarations.PR_REFREC],
                                    OnPR_REFRECChanged);
            AddWeakEventListener(_tables[TableStringDeclarations.PR_REFREC],
                                 OnPR_REFRECChanged);

            RemoveWeakEventListener(_tables[TableStringDeclarations.HOSPITALREFERRING],
                OnHOSPITALREFERRINGChanged);
            AddWeakEventListener(_tables[TableStringDeclarations.HOSPITALREFERRING],
                OnHOSPITALREFERRINGChanged);

            RemoveWeakEventListener(_tables[TableStringDeclarations.HOSPITALRECEIVING],
                OnHOSPITALREFERRINGChanged);
            AddWeakEventListener(_tables[TableStringDeclarations.HOSPITALRECEIVING],
                OnHOSPITALREFERRINGChanged);

            RemoveWeakEventListener(_tables[TableStringDeclarations.PR_ADDRESSREF],
                OnPR_ADDRESSREFChanged);
            AddWeakEventListener(_tables[TableStringDeclarations.PR_ADDRESSREF],
                OnPR_ADDRESSREFChanged);

            RemoveWeakEventListener(_tables[TableStringDeclarations.PR_ADDRESSREC],
                OnPR_ADDRESSRECChanged);
            AddWeakEventListener(_tables[TableStringDeclarations.PR_ADDRESSREC],
                OnPR_ADDRESSRECChanged);

            RemoveWeakEventListener(_tables[TableStringDeclarations.PR_RESPONSEMODE_DESCR],
                OnPR_RESPONSEMODEChanged);
            AddWeakEventListener(_tables[TableStringDeclarations.PR_RESPONSEMODE_DESCR],
                OnPR_RESPONSEMODEChanged);

            RemoveWeakEventListener(_tables[TableStringDeclarations.PR_TRANSPORTMODE_DESCR],
                OnPR_TRANSPORTMODEChanged);
            AddWeakEventListener(_tables[TableStringDeclarations.PR_TRANSPORTMODE_DESCR],
                OnPR_TRANSPORTMODEChanged);

            RemoveWeakEventListener(_tables[TableStringDeclarations.PR_DESTINATION_BASIS],
                OnPR_DESTINATIONBASISChanged);
            AddWeakEventListener(_tables[TableStringDeclarations.PR_DESTINATION_BASIS],
                OnPR_DESTINATIONBASISChanged);

            RemoveWeakEventListener(_tables[TableStringDeclarations.PR_HOSPITAL_CAPABILITY],
                OnPR_HOSPITALCAPABILITYChanged);
            AddWeakEventListener(_tables[TableStringDeclarations.PR_HOSPITAL_CAPABILITY],
                OnPR_HOSPITALCAPABILITYChanged);

            // PR_MAIN gets a second, column-filtered subscription here, so a REF_COUNTY change
            // reaches both OnPRMAINChanged and OnPR_MAIN_REF_COUNTYChanged.
            RemoveWeakEventListener(_tables[TableStringDeclarations.PR_MAIN],
                OnPR_MAIN_REF_COUNTYChanged, ColumnStringDeclarations.REF_COUNTY);
            AddWeakEventListener(_tables[TableStringDeclarations.PR_MAIN],
                OnPR_MAIN_REF_COUNTYChanged, ColumnStringDeclarations.REF_COUNTY);

            // The four location and mode-service view rows all share OnV_LocationChanged, which
            // only forwards the change to the highlight callback.
            RemoveWeakEventListener(_tables[TableStringDeclarations.V_LOCATION_REF],
                OnV_LocationChanged);
            AddWeakEventListener(_tables[TableStringDeclarations.V_LOCATION_REF],
                OnV_LocationChanged);

            RemoveWeakEventListener(_tables[TableStringDeclarations.V_LOCATION_REC],
                OnV_LocationChanged);
            AddWeakEventListener(_tables[TableStringDeclarations.V_LOCATION_REC],
                OnV_LocationChanged);

            RemoveWeakEventListener(_tables[TableStringDeclarations.V_PRMODES_SERVICES_REF],
                OnV_LocationChanged);
            AddWeakEventListener(_tables[TableStringDeclarations.V_PRMODES_SERVICES_REF],
                OnV_LocationChanged);

            RemoveWeakEventListener(_tables[TableStringDeclarations.V_PRMODES_SERVICES_REC],
                OnV_LocationChanged);
            AddWeakEventListener(_tables[TableStringDeclarations.V_PRMODES_SERVICES_REC],
                OnV_LocationChanged);

            // This subscription covers every property change on the view model; the handler
            // filters by property name and ignores names it does not know, apart from the
            // highlight refresh at its end.
            RemoveWeakEventListener(_model, OnCityZipRefRecLookupValueChanged);
            AddWeakEventListener(_model, OnCityZipRefRecLookupValueChanged);
        }

        /// <summary>
        /// The branches are tested in order and at most one runs, chosen by the changed property
        /// name together with the referring or receiving type in PR_MAIN or the EMS visibility
        /// flags. The country flags and the MCD visibility are read before any branch, so they
        /// reflect the rows as they were before the branch wrote to them.
        /// </summary>
        private void OnCityZipRefRecLookupValueChanged(object sender, PropertyChangedEventArgs e)
        {
            // With no chart model the gate is null: the using block accepts a null resource and
            // gate?.Wait() is skipped, so the handler then runs without waiting.
            using (var gate = _chartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();

                // Only a COUNTRY value that converts to 1 counts here; these flags gate the two
                // city-combo branches further down.
                bool isRefStateCountry =
                    _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.COUNTRY].SafeConvert<int>() == 1;
                bool isRecStateCountry =
                    _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.COUNTRY].SafeConvert<int>() == 1;

                var isMcdVisible =
                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_REFREC).GetValue<bool>(ColumnStringDeclarations.ISMCDVISIBLE);

                if (_tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_TYPE].GetDecimal() == (int)ReferringType.OtherReferring &&
                    e.PropertyName.Equals("CityZipRefLookupValue"))
                {
                    // Change events on the referring address row are held off only around the CITY
                    // write, so that write does not start that row's own change handler while the
                    // values are still being set.
                    _tables[TableStringDeclarations.PR_ADDRESSREF].IsStopRaiseChange = true;

                    // A null lookup selection clears CITY by writing an empty string instead of a
                    // null value.
                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREF)
                        .SetValue(ColumnStringDeclarations.CITY,
                        _model.CityZipRefLookupValue != null
                            ? _model.CityZipRefLookupValue.Value.ToSafeString()
                            : string.Empty);

                    _tables[TableStringDeclarations.PR_ADDRESSREF].IsStopRaiseChange = false;

                    // The model fills state, county, ZIP and city from the selected ZIP popup
                    // entry, and it is handed the whole table set, so it can change PR_MAIN as
                    // well as the address row.
                    _model.SetStateCountyZipCityBasedOnZipPopupSelectionRefOther(
                        LookupStringDeclarations.ALLMULTICITYFROMTB_FIPS,
                        _model.CityZipRefLookupValue, _tables,
                        _lookups, _tbFips, _allCounty);

                    // Both rows are saved because the helper above may have written to either of
                    // them.
                    SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREF);
                    SaveTableRowThread(TableStringDeclarations.PR_MAIN);

                    // The MCD list is refilled only after the helper has run, so it is built from
                    // the state and REF_COUNTY the ZIP selection has just set.
                    if (isMcdVisible)
                    {
                        FillMcdLookup(_tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.STATE].ToSafeString(),
                                      _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_COUNTY].GetDecimal());
                    }

                    // After a ZIP popup pick the free "other city" field is hidden; the city-combo
                    // branch below shows it again.
                    _model.IsReferringOtherCityVisible = false;
                }
                else if (_tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_TYPE].GetDecimal() == (int)ReceivingType.OtherReceiving &&
                         e.PropertyName.Equals("CityZipReceivingLookupValue"))
                {
                    // Unlike the referring branch, this receiving path saves only PR_ADDRESSREC,
                    // does not refill the MCD list, and hides the other-city field before saving.
                    _tables[TableStringDeclarations.PR_ADDRESSREC].IsStopRaiseChange = true;

                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREC)
                        .SetValue(ColumnStringDeclarations.CITY,
                        _model.CityZipReceivingLookupValue != null
                            ? _model.CityZipReceivingLookupValue.Value.ToSafeString()
                            : string.Empty);

                    _tables[TableStringDeclarations.PR_ADDRESSREC].IsStopRaiseChange = false;

                    _model.SetStateCountyZipCityBasedOnZipPopupSelectionRecOther(
                        LookupStringDeclarations.ALLMULTICITYFROMTB_FIPSREC,
                        _model.CityZipReceivingLookupValue, _tables,
                        _lookups, _tbFips, _allCounty);

                    _model.IsReceivingOtherCityVisible = false;

                    SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREC);
                }
                else if (_model.IsEMSReferringVisible && e.PropertyName.Equals("ReferringEmsCityValue"))
                {
                    // The referring EMS path refills the MCD list from the referring address state
                    // and REF_COUNTY the city has just set.
                    SetStateCountyZipBasedOnCityRefEMS("CITYWITHCOUNTY", _model.ReferringEmsCityValue, true);
                    if (isMcdVisible)
                    {
                        FillMcdLookup(_tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.STATE].ToSafeString(),
                                      _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_COUNTY].GetDecimal());
                    }
                }
                else if (_model.IsEMSReceivingVisible && e.PropertyName.Equals("ReceivingEmsCityValue"))
                {
                    // Unlike the referring EMS path above, the receiving EMS path leaves the MCD
                    // list alone.
                    SetStateCountyZipBasedOnCityRecEMS("CITYWITHCOUNTY", _model.ReceivingEmsCityValue, true);
                }
                else if (((_tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_TYPE].GetDecimal() == (int)ReferringType.OtherReferring ||
                          _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_TYPE].GetDecimal() == (int)ReferringType.EMSReferring)
                         && e.PropertyName.Equals("RefOtherCityComboValue")
                         && _model.RefOtherCityComboValue != null)
                         && isRefStateCountry)
                {
                    // Reached only when the type is Other or EMS, the combo value is not null and
                    // the address COUNTRY is 1; for example, an EMS referring record whose address
                    // COUNTRY is 2 falls through with nothing written.
                    _tables[TableStringDeclarations.PR_ADDRESSREF].IsStopRaiseChange = true;

                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREF).SetValue(
                        ColumnStringDeclarations.CITY,
                        _model.RefOtherCityComboValue != null
                            ? _model.RefOtherCityComboValue.Value.ToSafeString()
                            : string.Empty);

                    _tables[TableStringDeclarations.PR_ADDRESSREF].IsStopRaiseChange = false;

                    // This helper resolves state, county and ZIP from the city tables in
                    // _allTbPrCity instead of from the ZIP lookup used by the first branch.
                    _model.SetStateCountyZipCityBasedOnCityPopupSelectionRefOther(
                        _model.RefOtherCityComboValue, _tables, _lookups,
                        _allTbPrCity, _tbFips, _allCounty);

                    SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREF);
                    SaveTableRowThread(TableStringDeclarations.PR_MAIN);
                    // A city picked from the combo makes the free "other city" field visible,
                    // which is the reverse of the ZIP popup branch.
                    _model.IsReferringOtherCityVisible = true;
                }
                else if (((_tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_TYPE].GetDecimal() == (int)ReceivingType.OtherReceiving ||
                    _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_TYPE].GetDecimal() == (int)ReceivingType.EmsReceiving) &&
                    e.PropertyName.Equals("RecOtherCityComboValue")
                    && _model.RecOtherCityComboValue != null) &&
                    isRecStateCountry)
                {
                    // Receiving mirror of the city-combo branch; here both the receiving address
                    // row and PR_MAIN are saved, since the helper is again handed the full table
                    // set.
                    _tables[TableStringDeclarations.PR_ADDRESSREC].IsStopRaiseChange = true;

                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREC).SetValue(
                        ColumnStringDeclarations.CITY,
                        _model.RecOtherCityComboValue != null
                            ? _model.RecOtherCityComboValue.Value.ToSafeString()
                            : string.Empty);

                    _tables[TableStringDeclarations.PR_ADDRESSREC].IsStopRaiseChange = false;

                    _model.SetStateCountyZipCityBasedOnCityPopupSelectionRecOther(
                        _model.RecOtherCityComboValue, _tables, _lookups,
                        _allTbPrCity, _tbFips, _allCounty);

                    _model.IsReceivingOtherCityVisible = true;

                    SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREC);
                    SaveTableRowThread(TableStringDeclarations.PR_MAIN);
                }

                // Both location highlights are refreshed after every view-model property change,
                // even when no branch above matched.
                UpdateHighlightAfterCommonIdChange(_tables["V_LOCATION_REF"]);
                UpdateHighlightAfterCommonIdChange(_tables["V_LOCATION_REC"]);
            }

        }

        /// <summary>
        /// This handler does something only when the referring address state is "NY". It then
        /// fetches the PR_REFREC row for the current PRID and deletes PR_REFREC by PRID if that
        /// row's LOCATION_TYPE reads "4". When the row is missing or has another type, nothing
        /// changes.
        /// </summary>
        private void OnPR_MAIN_REF_COUNTYChanged(object sender, PropertyChangedEventArgs e)
        {
            using (var gate = _chartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();

                if (_tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.STATE].ToSafeString() == "NY")
                {
                    TableRow refRec = _chartService.GetTableRow(TableStringDeclarations.PR_REFREC, new Dictionary<string, object>
                    {
                        { ColumnStringDeclarations.PRID, _chartDetails.PRID },
                    });

                    if (refRec != null && Convert.ToString(refRec[ColumnStringDeclarations.LOCATION_TYPE]).Equal("4", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The delete goes through a PRID filter string, so it targets PR_REFREC
                        // data by PRID and not the single row object fetched above.
                        _chartService.DeleteRow(TableStringDeclarations.PR_REFREC, $"{ColumnStringDeclarations.PRID}  = {_chartDetails.PRID}");
                    }
                }

            }
        }

        /// <summary>
        /// No gate is taken and _chartModel is used without a null check, so this handler expects
        /// the chart model to be set.
        /// </summary>
        private void OnV_LocationChanged(object sender, PropertyChangedEventArgs e)
        {
            _chartModel.OnChangeHighlightProperty.Invoke(sender, e, _properties);
        }

        /// <summary>
        /// Every PR_MAIN change that passes the view check below ends with a save of PR_MAIN and a
        /// highlight update, whatever column changed.
        /// </summary>
        private void OnPRMAINChanged(object sender, PropertyChangedEventArgs e)
        {
            using (var gate = _chartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();

                // Changes are ignored unless the referring/receiving view is current and no other
                // popup window is open over the chart; returning here still disposes the gate.
                if (!(_chartModel.CurrentView is ReferringReceivingViewModel) || _chartModel.AnotherPopupWindowFromChart != null)
                    return;

                // Hospital and EMS ID handling runs first, so the dropdown visibility flags it
                // sets are already in PR_MAIN when the row is saved below.
                OnPrMainRefRecChanged(e);

                var isMcdVisible =
                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_REFREC).GetValue<bool>(ColumnStringDeclarations.ISMCDVISIBLE);

                // The property name is upper-cased before it is compared with the column
                // constants, so a column name that arrives in another casing still matches.
                if (e.PropertyName.ToUpper() == ColumnStringDeclarations.REF_COUNTY)
                {
                    if (isMcdVisible)
                    {
                        FillMcdLookup(_tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.STATE].ToSafeString(),
                                      _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_COUNTY].GetDecimal());

                        // After the MCD list is rebuilt for the new county, a stored MCD code that
                        // is no longer in the list is cleared. For example, if the code kept under
                        // the old county is missing from the new county's list, LOCATION_CODE
                        // becomes null; a blank code is left as it is.
                        var mcdValue = _tables[TableStringDeclarations.PR_REFREC][ColumnStringDeclarations.LOCATION_CODE].ToSafeString();
                        if (!string.IsNullOrWhiteSpace(mcdValue))
                        {
                            if (_lookups[LookupStringDeclarations.MCD].Where(o => (o as LookupValue).Value.ToSafeString() == mcdValue).Count() == 0)
                            {
                                _tables[TableStringDeclarations.PR_REFREC][ColumnStringDeclarations.LOCATION_CODE] = null;
                            }
                        }
                    }

                    // REF_COUNTY is copied into the referring address COUNTY with that row's
                    // events held off, so the copy does not come back through the address handler;
                    // the address row is then saved on its own.
                    _tables[TableStringDeclarations.PR_ADDRESSREF].IsStopRaiseChange = true;
                    _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.COUNTY] =
                        _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_COUNTY];
                    _tables[TableStringDeclarations.PR_ADDRESSREF].IsStopRaiseChange = false;
                    SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREF);
                }
                else if (e.PropertyName.ToUpper() == ColumnStringDeclarations.REF_STATEEMS)
                {
                    // The county list is filled from the address STATE column and not from the
                    // REF_STATEEMS value itself.
                    FillCountyLookupFromState(_tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.STATE],
                                               LookupStringDeclarations.COUNTYWITHSTATE, TableStringDeclarations.PR_ADDRESSREF);
                }
                else if (e.PropertyName.ToUpper() == ColumnStringDeclarations.REF_ZIP)
                {
                    // ZIP checks apply only in the Other or EMS referring modes, and a blank ZIP
                    // is skipped altogether.
                    if (_model.IsOtherReferringVisible || _model.IsEMSReferringVisible)
                    {
                        var country = _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.COUNTRY].SafeConvert<int>();

                        var zip = _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_ZIP].ToSafeString();

                        if (!string.IsNullOrWhiteSpace(zip))
                        {
                            // The invalid ZIP is cleared without IsStopRaiseChange, so any change
                            // event that clearing raises comes back here with a blank ZIP and
                            // stops at the whitespace check.
                            if (!IsValidZipCode(zip, country))
                            {
                                _messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.InvalidZip,
                                                          CustomDialogIcon.Information);
                                _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_ZIP] = null;
                            }
                            else
                            {
                                // The valid ZIP is stored in upper case, for example "k1a 0b1"
                                // becomes "K1A 0B1". PR_MAIN's change events are held off
                                // while it is stored.
                                _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = true;
                                _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_ZIP] = zip.ToUpper().ToSafeString();

                                _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;
                                // ZIP lookups that fill county, city and state are done only when
                                // the address COUNTRY reads "1"; other countries keep only the
                                // upper-cased ZIP.
                                if (_tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.COUNTRY].ToSafeString() == "1")
                                {
                                    PopulateZipToCountyCityState(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.REF_ZIP, LookupStringDeclarations.CITYWITHCOUNTY);
                                }

                                // The ZIP is copied into the address row only in Other referring
                                // mode; in EMS mode it stays in PR_MAIN alone.
                                if (_model.IsOtherReferringVisible)
                                {
                                    _tables[TableStringDeclarations.PR_ADDRESSREF].IsStopRaiseChange = true;
                                    _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.ZIP] =
                                    _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_ZIP];
                                    _tables[TableStringDeclarations.PR_ADDRESSREF].IsStopRaiseChange = false;
                                    SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREF);
                                }
                            }
                        }
                    }
                }

                // IsChangedLocation is set for a referring hospital REF_ID change or for a
                // LOCATION change in EMS referring mode; nothing in this handler clears it again.
                if ((e.PropertyName.ToUpper() == ColumnStringDeclarations.REF_ID &&
                    _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_TYPE].GetDecimal() == (int)ReferringType.HospitalReferring)
                    || (e.PropertyName.ToUpper() == ColumnStringDeclarations.LOCATION && _model.IsEMSReferringVisible))
                {
                    IsChangedLocation = true;
                }

                // PR_MAIN is saved here even when the ZIP was just cleared as invalid, so the
                // cleared value is what is stored.
                SaveTableRowThread(TableStringDeclarations.PR_MAIN);

                _chartModel.OnChangeHighlightProperty.Invoke(sender, e, _properties);

                // A REC_ID change, compared without regard to case, sends the current PR_MAIN and
                // receiving address rows to the signatures controller through the messenger.
                if (e.PropertyName.Equal(ColumnStringDeclarations.REC_ID, StringComparison.InvariantCultureIgnoreCase))
                {
                    _messenger.Send<Dictionary<string, TableRow>, CrewAndVisitingFacilitySignaturesController>(new Dictionary<string, TableRow> { { TableStringDeclarations.PR_MAIN, _tables[TableStringDeclarations.PR_MAIN] }, { TableStringDeclarations.PR_ADDRESSREC, _tables[TableStringDeclarations.PR_ADDRESSREC] } });
                }
            }
        }

        /// <summary>
        /// At most one of four branches runs, chosen by the changed column together with the
        /// visible mode. Because of the branch order, hospital mode wins over EMS mode when both
        /// flags are set for the same column. The two highlight calls at the end run whichever
        /// branch was taken.
        /// </summary>
        private void OnPrMainRefRecChanged(PropertyChangedEventArgs e)
        {
            if (e.PropertyName.ToUpper() == ColumnStringDeclarations.REF_ID && _model.IsHospitalReferringVisible)
            {
                UpdateHospitalDetails(TableStringDeclarations.HOSPITALREFERRING, ColumnStringDeclarations.REF_ID);

                // The dropdown flag is recomputed only while it is false. It becomes true when
                // REF_ID is 0 or when a lookup entry with a non-blank display has the same value.
                // For example, REF_ID 12 with an entry 12 that has a blank display gives false,
                // while REF_ID 0 gives true. Once it is true it is not recomputed here.
                if (!Convert.ToBoolean(_tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.ISHOSPITALREFNAMEDROPDOWNVISIBLE]))
                {
                    bool visible =
                    _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_ID].GetDecimal() == 0
                   || _lookups[LookupStringDeclarations.HOSPITALSREFERRING].Cast<LookupValue>().Where(
                            l => !string.IsNullOrWhiteSpace(l.Display) &&
                            l.Value.GetDecimal() == _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_ID].GetDecimal()).Count() > 0;

                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN)
                        .SetValue(ColumnStringDeclarations.ISHOSPITALREFNAMEDROPDOWNVISIBLE, visible);

                    // Raising REF_IDVALUE makes anything bound to the ID's display value re-read
                    // it after the visibility change; only the hospital branches raise this event.
                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN)
                        .RaisePropertyChangedEvent(PropertyStringDeclarations.REF_IDVALUE);
                }

            }
            else if (e.PropertyName.ToUpper() == ColumnStringDeclarations.REC_ID && _model.IsHospitalReceivingVisible)
            {
                UpdateHospitalDetails(TableStringDeclarations.HOSPITALRECEIVING, ColumnStringDeclarations.REC_ID);

                if (!Convert.ToBoolean(_tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.ISHOSPITALRECNAMEDROPDOWNVISIBLE]))
                {
                    bool visible =
                    _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_ID].GetDecimal() == 0
                    || _lookups[LookupStringDeclarations.HOSPITALSRECEIVING].Cast<LookupValue>().Where(
                                l => !string.IsNullOrWhiteSpace(l.Display) &&
                                l.Value.GetDecimal() == _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_ID].GetDecimal()).Count() > 0;

                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN)
                        .SetValue(ColumnStringDeclarations.ISHOSPITALRECNAMEDROPDOWNVISIBLE, visible);

                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN)
                        .RaisePropertyChangedEvent(PropertyStringDeclarations.REC_IDVALUE);
                }
            }
            else if (e.PropertyName.ToUpper() == ColumnStringDeclarations.REF_ID && _model.IsEMSReferringVisible)
            {
                UpdateEmsDetails();
                // Same visibility rule as the hospital branch, checked against the referring EMS
                // name lookup.
                if (!Convert.ToBoolean(_tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.ISEMSREFNAMEDROPDOWNVISIBLE]))
                {
                    bool visible =
                        _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_ID].GetDecimal() == 0
                       || _lookups[LookupStringDeclarations.EMSNAMEREF].Cast<LookupValue>().Where(
                                l => !string.IsNullOrWhiteSpace(l.Display) &&
                                l.Value.GetDecimal() == _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_ID].GetDecimal()).Count() > 0;

                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN)
                   .SetValue(ColumnStringDeclarations.ISEMSREFNAMEDROPDOWNVISIBLE, visible);
                }

                // CENSUS_TRACT on the referring address is cleared on every referring EMS ID
                // change, whether or not the dropdown flag was recomputed.
                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREF).SetValue<string>("CENSUS_TRACT", null);
            }
            else if (e.PropertyName.ToUpper() == ColumnStringDeclarations.REC_ID && _model.IsEMSReceivingVisible)
            {
                UpdateReceivingEmsDetails();
                if (!Convert.ToBoolean(_tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.ISEMSRECNAMEDROPDOWNVISIBLE]))
                {
                    // Same rule again for receiving EMS names; Any stops at the first matching
                    // entry instead of counting them all.
                    bool visible =
                        _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_ID].GetDecimal() == 0
                           || _lookups[LookupStringDeclarations.EMSNAMEREC].Cast<LookupValue>().Any(
                                l => !string.IsNullOrWhiteSpace(l.Display) &&
                                l.Value.GetDecimal() == _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_ID].GetDecimal());

                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN)
                   .SetValue(ColumnStringDeclarations.ISEMSRECNAMEDROPDOWNVISIBLE, visible);
                }
            }

            // The highlight is raised with the referring location view row as the sender.
            // OnPRMAINChanged raises it again later with its own sender, so a REF_ID change
            // highlights through both rows.
            if (e.PropertyName.ToUpper() == "REF_ID" && _chartModel != null)
            {
                _chartModel.OnChangeHighlightProperty.Invoke(_tables["V_LOCATION_REF"], e, _properties);
            }

            if (e.PropertyName.ToUpper() == "REC_ID" && _chartModel != null)
            {
                // Receiving counterpart: a REC_ID change is highlighted through the V_LOCATION_REC
                // row, skipped when there is no chart model.
                _chartModel.OnChangeHighlightProperty.Invoke(_tables["V_LOCATION_REC"], e, _properties);
            }
        }
        #endregion
    }

}
