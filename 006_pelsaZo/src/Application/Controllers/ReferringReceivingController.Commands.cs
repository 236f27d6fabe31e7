/*
 * Handles the referring and receiving parts of a chart. Multi-select lists of hospital
 * capabilities and destination bases are synced against their stored rows, and switching the
 * referring or receiving type clears that section's values and flips the view model's visibility
 * flags. Search dialogs write a picked hospital or EMS record into the main row. All of this works
 * on the shared _tables rows, keyed by table name, while _model carries the values to the view;
 * batched edits set IsStopRaiseChange on a table first and clear it afterwards. Multi-select
 * values are kept as one delimited string of IDs, which AddPropertyForMultipleSelection turns into
 * a list of lookup values and back.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Data.Repositories;
using System;
using System.Linq;
using pelsaZo.Common;
using pelsaZo.Framework.Dynamic.Models;
using System.Windows;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Data;
using pelsaZo.Framework.Services;
using System.Windows.Controls;

namespace pelsaZo.Application.Controllers
{
    public partial class ReferringReceivingController : Controller
    {
        #region Private Non-Command Methods

        /// <summary>
        /// Syncs the stored hospital capability rows for this chart with a delimited list of IDs.
        /// It deletes stored rows missing from the list, inserts listed IDs that are not stored
        /// yet, then reloads and shows the result. The two parameters choose where the list comes
        /// from: a non-blank value with isdefaultValEmpty false is used as given. A blank value
        /// with isdefaultValEmpty true is used as given too. Any other mix falls back to the ID
        /// column already in the table.
        /// </summary>
        private void SaveHospitalCapability(bool isdefaultValEmpty = false, string defaultHospitalCapabilityVal = null)
        {
            // The table row is reused below as a scratch record for each delete and insert, so its
            // change events are held back until the end of the method.
            _tables[TableStringDeclarations.PR_HOSPITAL_CAPABILITY].IsStopRaiseChange = true;
            // Fresh stored rows for the chart, compared against the list in both loops and read
            // again once they finish.
            _allHospitalCapability = _referringReceivingService.GetHospitalCapability(_chartDetails.PRID);
            string[] hospitalCapability;
            if (!string.IsNullOrWhiteSpace(defaultHospitalCapabilityVal) && !isdefaultValEmpty)
            {
                hospitalCapability = defaultHospitalCapabilityVal.Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            }
            else if (string.IsNullOrWhiteSpace(defaultHospitalCapabilityVal) & isdefaultValEmpty)
            {
                // For a null or empty value this yields no IDs, so the delete loop below removes
                // every stored row and nothing is inserted.
                hospitalCapability = (defaultHospitalCapabilityVal ?? string.Empty).Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            }
            else
            {
                // Default source: the IDs the view last wrote into the table. For example, "3,7"
                // becomes two entries, and empty pieces such as doubled delimiters are dropped.
                hospitalCapability = _tables[TableStringDeclarations.PR_HOSPITAL_CAPABILITY][ColumnStringDeclarations.ID].ToSafeString()
                        .Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            }

            string firstHospitalCapability = string.Empty;
            // Delete and insert calls receive this whole row, so it must carry the chart's main
            // PRID before either loop runs.
            _tables[TableStringDeclarations.PR_HOSPITAL_CAPABILITY][ColumnStringDeclarations.PRID] = _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PRID];
            _allHospitalCapability.Rows.Cast<DataRow>().ForEach(r =>
            {
                // Stored rows whose ID is no longer in the list are deleted one by one. The
                // designation on the main row is set to the first listed ID and saved before each
                // delete.
                if (hospitalCapability.All(n => n != r[ColumnStringDeclarations.ID].ToSafeString())
                    && r[ColumnStringDeclarations.SQL_PR_HOSPITAL_CAPABILITY_ID] != null)
                {
                    // The stored row's key and ID are copied into the shared row because
                    // DeleteHospitalCapability takes that row, not the stored one.
                    _tables[TableStringDeclarations.PR_HOSPITAL_CAPABILITY][ColumnStringDeclarations.SQL_PR_HOSPITAL_CAPABILITY_ID] =
                        r[ColumnStringDeclarations.SQL_PR_HOSPITAL_CAPABILITY_ID];
                    _tables[TableStringDeclarations.PR_HOSPITAL_CAPABILITY][ColumnStringDeclarations.ID] = r[ColumnStringDeclarations.ID];
                    _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_HOSP_DESIGNATION] = hospitalCapability.FirstOrDefault();
                    _chartService.SaveTableRow(_tables[TableStringDeclarations.PR_MAIN], TableStringDeclarations.PR_MAIN,
                        ColumnStringDeclarations.PRID,
                        ColumnStringDeclarations.SQL_PR_MAIN_ID);
                    _referringReceivingService.DeleteHospitalCapability(_tables[TableStringDeclarations.PR_HOSPITAL_CAPABILITY]);
                }
            });

            // A listed ID is inserted only when no stored row has it, so an ID that is already
            // saved is never inserted twice.
            hospitalCapability.ForEach(v =>
            {
                if (_allHospitalCapability.Rows.Cast<DataRow>().All(r => r[ColumnStringDeclarations.ID].ToSafeString() != v))
                {
                    _tables[TableStringDeclarations.PR_HOSPITAL_CAPABILITY][ColumnStringDeclarations.ID] = v;
                    // Clearing the key marks the row as new for the insert, since it may still
                    // hold a key from an earlier delete.
                    _tables[TableStringDeclarations.PR_HOSPITAL_CAPABILITY][ColumnStringDeclarations.SQL_PR_HOSPITAL_CAPABILITY_ID] = null;
                    _referringReceivingService.InsertHospitalCapability(_tables[TableStringDeclarations.PR_HOSPITAL_CAPABILITY]);
                    // The designation is always set to the first ID in the list, not the one just
                    // inserted. For example, with list "3,7" and only 7 new, the designation
                    // becomes 3. If nothing is inserted, the designation keeps the value set by
                    // the delete step.
                    firstHospitalCapability = hospitalCapability.FirstOrDefault();
                    _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_HOSP_DESIGNATION] = firstHospitalCapability != null ? firstHospitalCapability.ToSafeString() : null;
                    _chartService.SaveTableRow(_tables[TableStringDeclarations.PR_MAIN], TableStringDeclarations.PR_MAIN,
                        ColumnStringDeclarations.PRID,
                        ColumnStringDeclarations.SQL_PR_MAIN_ID);
                }
            });
            // The store is read again after all edits, so the table's ID column mirrors what was
            // saved rather than what was asked for.
            _allHospitalCapability = _referringReceivingService.GetHospitalCapability(_chartDetails.PRID);
            _tables[TableStringDeclarations.PR_HOSPITAL_CAPABILITY][ColumnStringDeclarations.ID] = GetAllHospitalCapabilities();
            // Tells the view that the displayed designation value has changed. This must happen
            // before change events are switched back on below.
            _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_HOSPITAL_CAPABILITY)
                .RaisePropertyChangedEvent(PropertyStringDeclarations.DESIGVALUE);
            _tables[TableStringDeclarations.PR_HOSPITAL_CAPABILITY].IsStopRaiseChange = false;
        }

        /// <summary>
        /// Returns true, and tells the user, when the table's list has more than one ID and any of
        /// them contains the not-applicable value. A single ID or an empty list returns false with
        /// no message. The test is a substring match, so an ID only needs to contain that value,
        /// not equal it.
        /// </summary>
        private bool ValidHospitalCapability()
        {
            bool isValid = false;
            string[] hospitalCapability = null;
            hospitalCapability = _tables[TableStringDeclarations.PR_HOSPITAL_CAPABILITY][ColumnStringDeclarations.ID].ToSafeString()
                    .Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            // Split never returns null here, so in practice only the count matters. With "4" alone
            // the method returns false even if 4 is the not-applicable value.
            if (hospitalCapability != null && hospitalCapability.Count() > 1)
            {
                isValid = hospitalCapability.Any(x => x.Contains(NotapplicableHospcapabaility));
                if (isValid)
                {
                    _messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.ValidNotApplicable, CustomDialogIcon.Information);
                }
            }
            return isValid;
        }

        /// <summary>
        /// Same delete-then-insert sync as SaveHospitalCapability, for destination basis rows and
        /// the main row's DEST_BASIS field. The list always comes from the table's ID column. Each
        /// delete and each insert saves the main row first, with DEST_BASIS set to the first listed
        /// ID, or null when the list is empty.
        /// </summary>
        private void SaveDestinationBasis()
        {
            _tables[TableStringDeclarations.PR_DESTINATION_BASIS].IsStopRaiseChange = true;
            _allDestbasis = _referringReceivingService.GetDestinationBasis(_chartDetails.PRID);
            string[] destBasis = _tables[TableStringDeclarations.PR_DESTINATION_BASIS][ColumnStringDeclarations.ID].ToSafeString()
                    .Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            string firstDestBasis = string.Empty;
            _tables[TableStringDeclarations.PR_DESTINATION_BASIS][ColumnStringDeclarations.PRID] = _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PRID];
            _allDestbasis.Rows.Cast<DataRow>().ForEach(r =>
            {
                // A stored row is removed when its ID appears nowhere in the list. For example,
                // with stored 2 and 5 and list "5", only 2 is deleted.
                if (destBasis.All(n => n != r[ColumnStringDeclarations.ID].ToSafeString())
                    && r[ColumnStringDeclarations.SQL_PR_DESTINATION_BASIS_ID] != null)
                {
                    _tables[TableStringDeclarations.PR_DESTINATION_BASIS][ColumnStringDeclarations.SQL_PR_DESTINATION_BASIS_ID] =
                        r[ColumnStringDeclarations.SQL_PR_DESTINATION_BASIS_ID];
                    _tables[TableStringDeclarations.PR_DESTINATION_BASIS][ColumnStringDeclarations.ID] = r[ColumnStringDeclarations.ID];
                    _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.DEST_BASIS] = destBasis.FirstOrDefault();
                    _chartService.SaveTableRow(_tables[TableStringDeclarations.PR_MAIN], TableStringDeclarations.PR_MAIN,
                        ColumnStringDeclarations.PRID,
                        ColumnStringDeclarations.SQL_PR_MAIN_ID);
                    _referringReceivingService.DeleteDestinationBasis(_tables[TableStringDeclarations.PR_DESTINATION_BASIS]);
                }
            });

            // Each insert sets DEST_BASIS to the first list entry, not the inserted one. For
            // example, with list "1,6" and only 6 new, DEST_BASIS becomes 1.
            destBasis.ForEach(v =>
            {
                if (_allDestbasis.Rows.Cast<DataRow>().All(r => r[ColumnStringDeclarations.ID].ToSafeString() != v))
                {
                    _tables[TableStringDeclarations.PR_DESTINATION_BASIS][ColumnStringDeclarations.ID] = v;
                    _tables[TableStringDeclarations.PR_DESTINATION_BASIS][ColumnStringDeclarations.SQL_PR_DESTINATION_BASIS_ID] = null;
                    _referringReceivingService.InsertDestinationBasis(_tables[TableStringDeclarations.PR_DESTINATION_BASIS]);
                    firstDestBasis = destBasis.FirstOrDefault();
                    _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.DEST_BASIS] = firstDestBasis != null ? firstDestBasis.ToSafeString() : null;
                    _chartService.SaveTableRow(_tables[TableStringDeclarations.PR_MAIN], TableStringDeclarations.PR_MAIN,
                        ColumnStringDeclarations.PRID,
                        ColumnStringDeclarations.SQL_PR_MAIN_ID);
                }
            });
            // The reload replaces the table's ID column with what GetAllDestinationBasis returns
            // from the fresh rows.
            _allDestbasis = _referringReceivingService.GetDestinationBasis(_chartDetails.PRID);
            _tables[TableStringDeclarations.PR_DESTINATION_BASIS][ColumnStringDeclarations.ID] = GetAllDestinationBasis();
            _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_DESTINATION_BASIS)
                .RaisePropertyChangedEvent(PropertyStringDeclarations.DESTBASISVALUE);
            _tables[TableStringDeclarations.PR_DESTINATION_BASIS].IsStopRaiseChange = false;
            // The refreshed ID value is copied to the chart controller's table, so both tables
            // hold the same list after saving.
            _dynamicChartControllerTables[TableStringDeclarations.PR_DESTINATION_BASIS][ColumnStringDeclarations.ID] = _tables[TableStringDeclarations.PR_DESTINATION_BASIS][ColumnStringDeclarations.ID];
        }

        /// <summary>
        /// Checks one main-row field with IsValidUsng. If the check fails, it shows the message
        /// that IsValidUsng produced and clears the field through the model, so the view updates as
        /// well. Nothing happens when _parentWindow is not a Window.
        /// </summary>
        private void CheckValidUsng(string field)
        {
            string usngMessage;
            if (!_tables[TableStringDeclarations.PR_MAIN][field].ToSafeString().IsValidUsng(out usngMessage))
            {
                // Dispatcher.Invoke runs the action on the window's thread and blocks until it
                // finishes, so the field is already cleared when this method returns.
                if (_parentWindow is Window)
                {
                    (_parentWindow as Window).Dispatcher.Invoke(DispatcherPriority.Render, new Action(() =>
                    {
                        _messageBoxService.ShowOk(StringDeclarations.Information, usngMessage, CustomDialogIcon.Information);
                        _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).SetValue(field, string.Empty);
                    }));
                }
            }
        }

        #endregion

        #region Private Other Commands

        /// <summary>
        /// Switches the referring section to hospital. Note the order: ResetValuesReferringSection
        /// runs before REF_TYPE changes, so the validation reset inside it reads the type that was
        /// selected before the switch.
        /// </summary>
        private void HospitalReferringCommand(ReferringReceivingViewModel model)
        {
            // Clears the cached city lookup named MCD, so it is filled again for the new referring
            // type.
            ResetTbFipLookups(LookupStringDeclarations.MCD);
            ResetValuesReferringSection();
            _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_TYPE] = (int)ReferringType.HospitalReferring;
            model.IsHospitalReferringVisible = true;
            // Only one of the three referring panels is visible at a time; each referring command
            // sets all three flags.
            model.IsOtherReferringVisible = model.IsEMSReferringVisible = false;
            UpdateChartTitleLocation();
        }

        /// <summary>
        /// Switches the referring section to EMS. It clears the referring address country and
        /// section values, and the validation reset again sees the previous REF_TYPE.
        /// </summary>
        private void EmsReferringCommand(ReferringReceivingViewModel model)
        {
            ResetTbFipLookups(LookupStringDeclarations.ALLMULTICITYFROMTB_FIPS);
            _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.COUNTRY] = null;
            ResetValuesReferringSection();
            _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_TYPE] = (int)ReferringType.EMSReferring;
            model.IsHospitalReferringVisible = model.IsOtherReferringVisible = false;
            model.IsEMSReferringVisible = true;
            UpdateChartTitleLocation();
        }

        /// <summary>
        /// Switches the referring section to other. If the referring address has no city, the
        /// other-city field's visibility is set from what SetRefCityComboSelectedItemIfExist
        /// returns for the city lookup.
        /// </summary>
        private void OtherReferringCommand(ReferringReceivingViewModel model)
        {
            ResetTbFipLookups(LookupStringDeclarations.ALLMULTICITYFROMTB_FIPS);
            _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.COUNTRY] = null;
            ResetValuesReferringSection();
            _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_TYPE] = (int)ReferringType.OtherReferring;
            model.IsHospitalReferringVisible = model.IsEMSReferringVisible = false;
            model.IsOtherReferringVisible = true;
            if (string.IsNullOrWhiteSpace(_tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.CITY].ToSafeString()))
            {
                model.IsReferringOtherCityVisible = model.SetRefCityComboSelectedItemIfExist(_lookups["CITYWITHCOUNTY"]);
            }
            UpdateChartTitleLocation();
        }

        /// <summary>
        /// Switches the receiving section to hospital. Here REC_TYPE is written before
        /// ResetValuesReceivingSection, so the validation reset there sees the new type. The
        /// country fields and the view model's other-city value are also cleared.
        /// </summary>
        private void HospitalReceivingCommand(ReferringReceivingViewModel model)
        {
            ResetTbFipLookups(LookupStringDeclarations.ALLMULTICITYFROMTB_FIPS);
            _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_TYPE] = (int)ReceivingType.HospitalReceiving;
            _tables[TableStringDeclarations.PR_ADDRESSREC][PropertyStringDeclarations.REC_COUNTRYOTHERVALUE] = null;
            _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.COUNTRY] = null;
            model.RecOtherCityComboValue = null;
            ResetValuesReceivingSection();
            model.IsHospitalReceivingVisible = true;
            model.IsOtherReceivingVisible = model.IsEMSReceivingVisible = false;
        }

        /// <summary>
        /// Switches the receiving section to EMS without clearing any tb_fips lookup, then updates
        /// the chart title location.
        /// </summary>
        private void EmsReceivingCommand(ReferringReceivingViewModel model)
        {
            _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_TYPE] = (int)ReceivingType.EmsReceiving;
            _tables[TableStringDeclarations.PR_ADDRESSREC][PropertyStringDeclarations.REC_COUNTRYOTHERVALUE] = null;
            _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.COUNTRY] = null;
            model.RecOtherCityComboValue = null;
            ResetValuesReceivingSection();
            model.IsHospitalReceivingVisible = model.IsOtherReceivingVisible = false;
            model.IsEMSReceivingVisible = true;
            UpdateChartTitleLocation();
        }

        /// <summary>
        /// Switches the receiving section to other. If the receiving address has no city, the
        /// other-city field's visibility is set from SetRecCityComboSelectedItemIfExist on the
        /// receiving city lookup.
        /// </summary>
        private void OtherReceivingCommand(ReferringReceivingViewModel model)
        {
            ResetTbFipLookups(LookupStringDeclarations.ALLMULTICITYFROMTB_FIPSREC);
            _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_TYPE] = (int)ReceivingType.OtherReceiving;
            _tables[TableStringDeclarations.PR_ADDRESSREC][PropertyStringDeclarations.REC_COUNTRYOTHERVALUE] = null;
            _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.COUNTRY] = null;
            model.RecOtherCityComboValue = null;
            ResetValuesReceivingSection();
            model.IsHospitalReceivingVisible = model.IsEMSReceivingVisible = false;
            model.IsOtherReceivingVisible = true;
            if (string.IsNullOrWhiteSpace(_tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.CITY].ToSafeString()))
            {
                model.IsReceivingOtherCityVisible = model.SetRecCityComboSelectedItemIfExist(_lookups["CITYWITHCOUNTYOTHERREC"]);
            }
        }

        /// <summary>
        /// Opens the hospital search dialog and acts only when ShowDialog returns true; false or
        /// null leaves everything unchanged. A returned ID of zero makes the hospital name dropdown
        /// visible. The old display value is cleared before REF_ID is set, and then
        /// UpdateHospitalDetails reads the new REF_ID.
        /// </summary>
        private void ReferringHospitalSearchCommand(ReferringReceivingViewModel model)
        {
            HospitalSearchController hospitalSearchController = _lazyHospitalSearchController();
            decimal hospId;
            if (hospitalSearchController.ShowDialog(_parentWindow, out hospId, _allHospitals) == true)
            {
                // Only the referring search sets this flag; the receiving search below leaves it
                // as it is.
                IsChangedLocation = true;
                model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN)
                     .SetValue(ColumnStringDeclarations.ISHOSPITALREFNAMEDROPDOWNVISIBLE, (hospId == decimal.Zero));
                _tables[TableStringDeclarations.PR_MAIN][PropertyStringDeclarations.REF_IDVALUE] = null;
                model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).SetValue<decimal?>(ColumnStringDeclarations.REF_ID, hospId);
                UpdateHospitalDetails(TableStringDeclarations.HOSPITALREFERRING, ColumnStringDeclarations.REF_ID);
            }
        }

        /// <summary>
        /// Receiving version of the hospital search. It writes REC_ID and the receiving dropdown
        /// flag, and it does not set IsChangedLocation.
        /// </summary>
        private void ReceivingHospitalSearchCommand(ReferringReceivingViewModel model)
        {
            HospitalSearchController hospitalSearchController = _lazyHospitalSearchController();
            decimal hospId;
            if (hospitalSearchController.ShowDialog(_parentWindow, out hospId, _allHospitals) == true)
            {
                model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN)
                     .SetValue(ColumnStringDeclarations.ISHOSPITALRECNAMEDROPDOWNVISIBLE, (hospId == decimal.Zero));
                _tables[TableStringDeclarations.PR_MAIN][PropertyStringDeclarations.REC_IDVALUE] = null;
                model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).SetValue<decimal?>(ColumnStringDeclarations.REC_ID, hospId);
                UpdateHospitalDetails(TableStringDeclarations.HOSPITALRECEIVING, ColumnStringDeclarations.REC_ID);
            }
        }

        /// <summary>
        /// Opens the EMS search and writes the picked ID into REF_ID while the main row's change
        /// events are held back. It then looks up the name and saves the main row once, after
        /// events are switched back on.
        /// </summary>
        private void ReferringEmsSearchCommand(ReferringReceivingViewModel model)
        {
            EMSSearchController eMSSearchController = _lazyEmsSearchController();
            decimal emsId = new decimal();
            if (eMSSearchController.ShowDialog(_parentWindow, out emsId, _allEms) == true)
            {
                _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = true;
                model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN)
                     .SetValue(ColumnStringDeclarations.ISEMSREFNAMEDROPDOWNVISIBLE, (emsId == decimal.Zero));
                _tables[TableStringDeclarations.PR_MAIN][PropertyStringDeclarations.REF_IDEMSVALUE] = null;
                // The EMS display value is cleared both in the table and through the model, so the
                // view drops the old selection too.
                model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).SetValue<LookupValue>(PropertyStringDeclarations.REF_IDEMSVALUE, null);
                model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).SetValue<decimal?>(ColumnStringDeclarations.REF_ID, emsId);
                UpdateEmsDetails();
                // Finds the picked EMS record by ID. If none matches, for example when the ID is
                // zero, the name is set to an empty string.
                var dr = _allEms.Select().FirstOrDefault(r => r[ColumnStringDeclarations.ID].Compare(emsId));
                model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN)
                     .SetValue(ColumnStringDeclarations.REF_IDEMSNAME, dr != null ? dr[ColumnStringDeclarations.NAME].ToSafeString() : string.Empty);
                _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;
                // A single save after the batch, instead of one save for each field set above.
                SaveTableRowThread(TableStringDeclarations.PR_MAIN);
            }
        }

        /// <summary>
        /// Receiving version of the EMS search. It writes REC_ID and REC_IDEMSNAME, and does not
        /// call UpdateEmsDetails.
        /// </summary>
        private void ReceivingEmsSearchCommand(ReferringReceivingViewModel model)
        {
            EMSSearchController eMSSearchController = _lazyEmsSearchController();
            decimal emsId = new decimal();
            if (eMSSearchController.ShowDialog(_parentWindow, out emsId, _allEms) == true)
            {
                _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = true;
                model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN)
                     .SetValue(ColumnStringDeclarations.ISEMSRECNAMEDROPDOWNVISIBLE, (emsId == decimal.Zero));
                _tables[TableStringDeclarations.PR_MAIN][PropertyStringDeclarations.REC_IDEMSVALUE] = null;
                model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).SetValue<LookupValue>(PropertyStringDeclarations.REC_IDEMSVALUE, null);
                model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).SetValue<decimal?>(ColumnStringDeclarations.REC_ID, emsId);
                var dr = _allEms.Select().FirstOrDefault(r => r[ColumnStringDeclarations.ID].Compare(emsId));
                model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN)
                     .SetValue(ColumnStringDeclarations.REC_IDEMSNAME, dr != null ? dr[ColumnStringDeclarations.NAME].ToSafeString() : string.Empty);
                _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;
                SaveTableRowThread(TableStringDeclarations.PR_MAIN);
            }
        }

        private void ToggleReferringCityCommand(ReferringReceivingViewModel model)
        {
            model.IsReferringOtherCityVisible = !model.IsReferringOtherCityVisible;
        }

        private void ToggleReceivingCityCommand(ReferringReceivingViewModel model)
        {
            model.IsReceivingOtherCityVisible = !model.IsReceivingOtherCityVisible;
        }

        #endregion

        #region Other Methods
        /// <summary>
        /// Resets the lookups associated with tb_fips(State,County,City)
        /// </summary>
        /// <param name="lookupName">Name of the lookup</param>

        private void ResetTbFipLookups(string lookupName)
        {
            // A missing key or an already empty lookup is left alone, so calling this on any name
            // is harmless.
            if (_lookups.ContainsKey(lookupName) && _lookups[lookupName].Count > 0)
            {
                _lookups[lookupName].Clear();
            }
        }

        /// <summary>
        /// The model resets the receiving fields and returns the names of the tables it changed.
        /// Each name is upper-cased, because that is the form used for table keys, and then saved.
        /// The validation reset reads REC_TYPE as an int, which each receiving command has already
        /// set.
        /// </summary>
        private void ResetValuesReceivingSection()
        {
            foreach (string v in _model.ResetValuesReceivingSection(_tables))
            {
                SaveTableRowThread(v.ToUpper());
            }
            _model.ResetRefRecDataValidationOntypeSwitch(_tables, _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_TYPE].GetInt(), ColumnStringDeclarations.REC_TYPE);
        }

        /// <summary>
        /// Referring counterpart: saves every table the model resets, then resets validation using
        /// the current REF_TYPE.
        /// </summary>
        private void ResetValuesReferringSection()
        {
            foreach (string v in _model.ResetValuesReferringSection(_tables))
            {
                SaveTableRowThread(v.ToUpper());
            }
            _model.ResetRefRecDataValidationOntypeSwitch(_tables, _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_TYPE].GetInt(), ColumnStringDeclarations.REF_TYPE);
        }

        #endregion

        #region Mutliple Selection Helpers

        /// <summary>
        /// Adds a list-typed property to a dynamic table that presents a delimited ID string as
        /// lookup values, plus a HIGHLIGHTVALUE property. Both accessors read _tables when called,
        /// not when added, so they always reflect the current row. Table and lookup names are
        /// upper-cased, so callers may pass any case.
        /// </summary>
        private void AddPropertyForMultipleSelection(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
        {
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();
            DynamicModel table = tables.GetValue<DynamicModel>(tableName);
            table.Property(propertyName, typeof(System.Collections.IEnumerable),
                () =>
                {
                    // Getter: splits the stored string, trims each piece, and maps it to the
                    // lookup entry whose Value matches. Pieces with no match are dropped. For
                    // example, "2, 9" with only 2 in the lookup gives a one-item array, and a
                    // blank value gives an empty list.
                    string val = _tables[tableName].Value<object>(lookupForProperty).ToSafeString();
                    return string.IsNullOrWhiteSpace(val)
                                ? (object)new List<LookupValue>()
                                : val.Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries).
                            Select(v => v.Trim())
                                    .Select(v => _lookups[lookupType].FirstOrDefault(l => (l as LookupValue).Value.Compare(v)))
                                    .Where(l => l != null).ToArray();
                }, s =>
                {
                    // Setter: joins the Values of the chosen lookup items with the delimiter and
                    // skips null Values. For example, items 2 and 5 become "2" + delimiter + "5".
                    // A null selection stores an empty string.
                    _tables[tableName][lookupForProperty] = s != null ?
                            string.Join(StringDeclarations.StringDelimiter, (s as System.Collections.IEnumerable).Cast<LookupValue>().Select(l => l.Value).Where(v => v != null).Select(v => v.ToString())) : string.Empty;
                });
            // The getter returns null while the row has no HIGHLIGHTVALUE yet. The setter stores
            // only string input, turning anything else into null, and then notifies the view.
            table.Property("HIGHLIGHTVALUE", typeof(string), () => _tables[tableName].PropertyNames.Contains("HIGHLIGHTVALUE") ? _tables[tableName]["HIGHLIGHTVALUE"] : null, s =>
            {
                _tables[tableName]["HIGHLIGHTVALUE"] = s != null ? s as string : null;
                table.RaisePropertyChangedEvent("HIGHLIGHTVALUE");
            });
        }

        #endregion
    }
}
