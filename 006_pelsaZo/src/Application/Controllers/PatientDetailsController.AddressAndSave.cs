using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Services;
using pelsaZo.Framework.Services.Interfaces;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// The address part of the patient dialog (city list, postal-code ranges, Canadian and other
    /// foreign addresses, transfer of the home address to the pick-up location) and the save.
    /// </summary>
    public partial class PatientDetailsController : Controller
    {
        /// <summary>TB_COUNTRY id of Canada (PatientDetailsController.AttachModel takes the Canadian path for it).</summary>
        private const int CanadaCountryId = 37;

        #region Save

        /// <summary>
        /// Checks the entries, then writes the patient (or relative) and everything the dialog
        /// edits: PT_MAIN, the run's PR_MAIN (patient), PT_RELATIVES (relative), the declined-field
        /// rows, barriers, race, DNR, MOLST, phones and e-mails. A failed check keeps the dialog
        /// open with its message shown.
        /// </summary>
        private void SavePatientDetails(PatientDetailsViewModel patientDetailsViewModel)
        {
            using (new Tracer("PatientDetailsController-SavePatientDetails"))
            {
                if (!IsValidEntry())
                {
                    return;
                }

                TableRow ptMain = Tables[TableStringDeclarations.PT_MAIN];
                ptMain[ColumnStringDeclarations.INTERNATIONAL] = model.IsInternationalAddress ? 1 : 0;
                ptMain[ColumnStringDeclarations.UNK_ADDR] = model.IsAddressUnknown ? 1 : 0;
                if (model.IsAddressUnknown)
                {
                    ptMain[ColumnStringDeclarations.CITY] = null;
                }

                // Inserted when new (SQL_PT_MAIN_ID empty): the new PTID comes back into the row.
                patientInformationService.SavePatientDetails(ptMain, ColumnStringDeclarations.SQL_PT_MAIN_ID, TableStringDeclarations.PT_MAIN, ColumnStringDeclarations.PTID);
                decimal ptid = ptMain[ColumnStringDeclarations.PTID].GetDecimal();

                if (patientsDetails.IsPatient)
                {
                    // The run points at its patient.
                    TableRow prMain = Tables[TableStringDeclarations.PR_MAIN];
                    prMain[ColumnStringDeclarations.PTID] = ptid;
                    patientInformationService.SavePatientDetails(prMain, ColumnStringDeclarations.SQL_PR_MAIN_ID, TableStringDeclarations.PR_MAIN);
                    if (chartDetails != null)
                    {
                        chartDetails.PTID = ptid;
                        chartDetails.Gender = ptMain[ColumnStringDeclarations.SEX].ToSafeString();
                    }
                    patientsDetails.PTID = ptid;

                    SaveBarrierDetails(StoredCodes(allBarriersToCareTable, ColumnStringDeclarations.CODE));
                    SaveRaceDetails(StoredCodes(allRaceValueTable, ColumnStringDeclarations.RACE_ID));
                    SaveDnrDetails(StoredCodes(allDnrValueTable, ColumnStringDeclarations.ID));
                }
                else
                {
                    FillRelativeInformation();
                    patientInformationService.SaveRelativeDetails(Tables[TableStringDeclarations.PT_RELATIVES], ColumnStringDeclarations.SQL_PT_RELATIVES_ID, TableStringDeclarations.PT_RELATIVES, ColumnStringDeclarations.SQL_PT_RELATIVES_ID);
                }

                if (model.IsPRNEGATIVEApplied)
                {
                    SavePertinentNegatives();
                }

                if (Tables.ContainsKey(TableStringDeclarations.PR_PT_MOLST)
                    && Tables[TableStringDeclarations.PR_PT_MOLST].RowState == TableRowState.Updated
                    && lookupToSave != null)
                {
                    SaveMOLSTDetails(originalLookupToSave ?? new object[0], lookupToSave);
                }

                SaveEmailDetails();
                SavePhoneDetails();

                // A change of body type (infant, child, female, male) changes the injury body
                // picture: infant-only brachial pulses go, and the injury assessment reloads.
                if (chartDetails != null && IsHumanBodyTypeChanged())
                {
                    if (originalBodyType == "I")
                    {
                        patientInformationService.UpdateBrachialPulseRecord(chartDetails.PRID);
                    }
                    if (injuryAssessmentPerformed)
                    {
                        messenger.Send<object, InjuryAssessmentController>(null);
                    }
                }

                ptMain.AcceptChanges();
                Tables[TableStringDeclarations.PT_RELATIVES].AcceptChanges();
                model.SetDialogResult(true);
                model.Close();
            }
        }

        /// <summary>
        /// The dialog's checks in the order the user meets the fields: age pair, date of birth,
        /// postal code (US or Canadian), SSN, phone and the race combination.
        /// </summary>
        private bool IsValidEntry()
        {
            TableRow ptMain = Tables[TableStringDeclarations.PT_MAIN];
            if (!ValidAge())
            {
                return false;
            }
            if (ptMain[ColumnStringDeclarations.DOB] != null && !string.IsNullOrEmpty(ptMain[ColumnStringDeclarations.DOB].ToSafeString()) && !IsValidDOB())
            {
                return false;
            }
            // Other foreign postal codes are taken as entered.
            bool zipChecked = !model.IsInternationalAddress || model.IsCanadianAddress;
            if (zipChecked && !model.IsAddressUnknown && !IsValidZIPCode())
            {
                return false;
            }
            if (!string.IsNullOrEmpty(ptMain[ColumnStringDeclarations.SSN].ToSafeString()) && !IsValidSSN())
            {
                return false;
            }
            if (!string.IsNullOrEmpty(ptMain[ColumnStringDeclarations.PHONE].ToSafeString()) && !IsvalidPhoneNumber())
            {
                return false;
            }
            if (patientsDetails.IsPatient && Tables.ContainsKey(TableStringDeclarations.PR_PTRACE) && ValidRaceDetails())
            {
                return false;
            }
            return true;
        }

        /// <summary>The codes stored before the dialog opened (what the Save*Details compare against).</summary>
        private static string[] StoredCodes(DataTable stored, string column)
        {
            if (stored == null || !stored.Columns.Contains(column))
            {
                return new string[0];
            }
            return stored.Rows.Cast<DataRow>().Select(r => r[column].ToSafeString()).Where(s => s.Length > 0).ToArray();
        }

        /// <summary>
        /// One PR_NEGATIVE row per declined field; a row whose reason was cleared is deleted by
        /// SavePRNegative.
        /// </summary>
        private void SavePertinentNegatives()
        {
            var elements = new Dictionary<string, string>
            {
                { TableStringDeclarations.PR_NEGATIVE_PATIENT_LNAME, LASTNAME_ELEMENT },
                { TableStringDeclarations.PR_NEGATIVE_PATIENT_FNAME, FIRSTNAME_ELEMENT },
                { TableStringDeclarations.PR_NEGATIVE_PATIENT_DOB, DOB_ELEMENT },
                { TableStringDeclarations.PR_NEGATIVE_PATIENT_WEIGHT, WEIGHT_ELEMENT },
                { TableStringDeclarations.PR_NEGATIVE_SSN, SSN_ELEMENT },
                { TableStringDeclarations.PR_NEGATIVE_PATIENTPHONENUMBER, PATIENTPHONENUMBER_ELEMENT },
                { TableStringDeclarations.PR_NEGATIVE_PATIENT_HOME_ADDRESS, PATIENTADDRESS_ELEMENT },
                { TableStringDeclarations.PR_NEGATIVE_PATIENT_ADDRESS_CITY, PATIENTCITY_ELEMENT },
            };
            foreach (var element in elements)
            {
                TableRow row;
                if (!Tables.TryGetValue(element.Key, out row) || row == null || row.RowState == TableRowState.Original)
                {
                    continue;
                }
                row[ColumnStringDeclarations.PRID] = chartDetails.PRID;
                row[ColumnStringDeclarations.ELEMENT] = element.Value;
                patientInformationService.SavePRNegative(row, TableStringDeclarations.PR_NEGATIVE, ColumnStringDeclarations.SQL_PR_NEGATIVE_ID, ColumnStringDeclarations.SQL_PR_NEGATIVE_ID);
                row.AcceptChanges();
            }
        }

        #endregion

        #region Transfer address

        /// <summary>
        /// Copies the patient's home address to the run's pick-up (referring, "other location")
        /// address and saves it at once, after confirmation.
        /// </summary>
        private void TransferAddressCommand(PatientDetailsViewModel patientDetailsViewModel)
        {
            if (chartDetails == null || messageBoxService.ShowYesNo(StringDeclarations.Information,
                    "Copy the home address to the pick-up location?", CustomDialogIcon.Question) != CustomDialogResult.Yes)
            {
                return;
            }

            TableRow ptMain = Tables[TableStringDeclarations.PT_MAIN];
            TableRow address = patientInformationService.GetTableRow(TableStringDeclarations.PR_ADDRESS, new Dictionary<string, object>
            {
                { ColumnStringDeclarations.PRID, chartDetails.PRID },
                { ColumnStringDeclarations.REFREC, 1 }
            });
            address[ColumnStringDeclarations.PRID] = chartDetails.PRID;
            address[ColumnStringDeclarations.REFREC] = 1;
            address[ColumnStringDeclarations.HOSP_ID] = null;
            address[ColumnStringDeclarations.NAME] = null;
            address[ColumnStringDeclarations.ADDR1] = ptMain[ColumnStringDeclarations.ADDR1];
            address[ColumnStringDeclarations.ADDR2] = ptMain[ColumnStringDeclarations.ADDR2];
            address[ColumnStringDeclarations.CITY] = ptMain[ColumnStringDeclarations.CITY];
            address[ColumnStringDeclarations.STATE] = ptMain[ColumnStringDeclarations.STATE];
            address[ColumnStringDeclarations.ZIP] = ptMain[ColumnStringDeclarations.ZIP];
            address[ColumnStringDeclarations.COUNTY] = ptMain[ColumnStringDeclarations.COUNTY];
            address[ColumnStringDeclarations.COUNTRY] = ptMain[ColumnStringDeclarations.COUNTRY];
            patientInformationService.SavePatientDetails(address, ColumnStringDeclarations.SQL_PR_ADDRESS_ID, TableStringDeclarations.PR_ADDRESS);

            // The referring side becomes an "other" location with the home county and postal code.
            TableRow prMain = Tables[TableStringDeclarations.PR_MAIN];
            prMain[ColumnStringDeclarations.REF_TYPE] = (int)ReferringType.OtherReferring;
            prMain[ColumnStringDeclarations.REF_ID] = null;
            prMain[ColumnStringDeclarations.REF_COUNTY] = ptMain[ColumnStringDeclarations.COUNTY];
            prMain[ColumnStringDeclarations.REF_ZIP] = ptMain[ColumnStringDeclarations.ZIP];
            patientInformationService.SavePatientDetails(prMain, ColumnStringDeclarations.SQL_PR_MAIN_ID, TableStringDeclarations.PR_MAIN);
            prMain.AcceptChanges();
        }

        /// <summary>
        /// Only the patient's own, known home address with at least a street or a city is
        /// transferred.
        /// </summary>
        private bool CanTransferAddressCommand(PatientDetailsViewModel patientDetailsViewModel)
        {
            if (!patientsDetails.IsPatient || model.IsAddressUnknown)
            {
                return false;
            }
            TableRow ptMain = Tables[TableStringDeclarations.PT_MAIN];
            return !string.IsNullOrWhiteSpace(ptMain[ColumnStringDeclarations.ADDR1].ToSafeString())
                || !string.IsNullOrWhiteSpace(ptMain[ColumnStringDeclarations.CITY].ToSafeString());
        }

        #endregion

        #region City list, postal code and country

        /// <summary>
        /// Switches between the typed city and the city list; the list opens on the typed city
        /// when it is in it.
        /// </summary>
        private void ToggleCityDropdownCommand(PatientDetailsViewModel patientDetailsViewModel)
        {
            bool show = !model.IsCityDropDownVisible;
            if (show)
            {
                SetCityComboSelectedItemIfExist(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.CITY].ToSafeString());
            }
            else
            {
                model.ComboCity = null;
            }
            model.IsCityDropDownVisible = show;
        }

        /// <summary>
        /// A city picked from the list becomes the typed city; OnCITYChanged then fills state,
        /// county and postal code.
        /// </summary>
        private void OnComboCityChanged(object source, PropertyChangedEventArgs args)
        {
            if (blnIsLoad || model.ComboCity == null || model.ComboCity.Value == null)
            {
                return;
            }
            string city = model.ComboCity.Value.ToSafeString();
            if (!city.Equals(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.CITY].ToSafeString(), StringComparison.InvariantCultureIgnoreCase))
            {
                model.Tables[TableStringDeclarations.PT_MAIN].SetValue<string>(ColumnStringDeclarations.CITY, city);
            }
        }

        /// <summary>
        /// Selects the city in the city list when it is there (case ignored); true when found.
        /// </summary>
        private bool SetCityComboSelectedItemIfExist(string city)
        {
            var cities = model.Lookups[LookupStringDeclarations.ALLCITYFROMTB_PRCITY];
            LookupValue found = string.IsNullOrEmpty(city) || cities == null ? null
                : cities.OfType<LookupValue>().FirstOrDefault(l => l.Value.ToSafeString().Equals(city, StringComparison.InvariantCultureIgnoreCase));
            model.ComboCity = found;
            model.IsCityDropDownVisible = found != null;
            return found != null;
        }

        /// <summary>
        /// True when the entered postal code lies in the FIPS place's range: from its own code to
        /// the code whose last digits are replaced by ZIP_CODE_RANGE (62701 with range 05 covers
        /// 62701–62705); a range of 0 covers the code alone.
        /// </summary>
        private static bool IsUserEnteredZipInSeletedRange(string enteredZip, string placeZip, decimal range)
        {
            decimal entered, from;
            if (!decimal.TryParse((enteredZip ?? string.Empty).Replace("-", ""), NumberStyles.Number, CultureInfo.InvariantCulture, out entered) || entered <= 0
                || !decimal.TryParse((placeZip ?? string.Empty).Replace("-", ""), NumberStyles.Number, CultureInfo.InvariantCulture, out from))
            {
                return false;
            }
            decimal to = from;
            string digits = (placeZip ?? string.Empty).Replace("-", "");
            string rangeText = range > 0 ? decimal.Truncate(range).ToString(CultureInfo.InvariantCulture) : string.Empty;
            if (rangeText.Length > 0 && rangeText.Length <= digits.Length)
            {
                decimal.TryParse(digits.Substring(0, digits.Length - rangeText.Length) + rangeText, NumberStyles.Number, CultureInfo.InvariantCulture, out to);
            }
            return entered >= from && entered <= to;
        }

        /// <summary>
        /// Fills city, state, county and postal code from the first of the FIPS places found for
        /// the entered postal code or city. A postal code inside the place's range is kept.
        /// </summary>
        private void SetCityZipCountySateFromTbFipsRow(DataRow[] fipsRows)
        {
            DataRow dr = fipsRows?.FirstOrDefault();
            if (dr == null)
            {
                return;
            }
            TableRow ptMain = Tables[TableStringDeclarations.PT_MAIN];
            bool wasStopped = ptMain.IsStopRaiseChange;
            ptMain.IsStopRaiseChange = true;
            try
            {
                LookupValue state = model.Lookups[LookupStringDeclarations.State.ToUpper()].OfType<LookupValue>()
                    .FirstOrDefault(l => l.Value != null && l.Value.ToSafeString().Equals(dr[ColumnStringDeclarations.STATE_ABBR].ToSafeString(), StringComparison.InvariantCultureIgnoreCase));
                if (state != null)
                {
                    model.Tables[TableStringDeclarations.PT_MAIN].SetValue<LookupValue>("STATEVALUE", state);
                    // The county list follows the state (OnStateChanged is quiet here).
                    model.Lookups["COUNTY"].Clear();
                    model.Lookups["COUNTY"].AddRange(lookupService.GetFilteredLookupFor("County", state.Value).OrderBy(l => l.Display));

                    DataRow county = allCounty == null || !dr.Table.Columns.Contains(ColumnStringDeclarations.FIPS_CO) || !allCounty.Columns.Contains(ColumnStringDeclarations.FIPS_CO) ? null
                        : allCounty.Rows.Cast<DataRow>().FirstOrDefault(r => r[ColumnStringDeclarations.STATE].Compare(state.Value) && r[ColumnStringDeclarations.FIPS_CO].Compare(dr[ColumnStringDeclarations.FIPS_CO]));
                    if (county != null && !model.IsCanadianAddress)
                    {
                        LookupValue countyValue = model.Lookups[LookupStringDeclarations.County.ToUpper()].OfType<LookupValue>()
                            .FirstOrDefault(l => l.Value != null && l.Value.Compare(county[ColumnStringDeclarations.ID]));
                        model.Tables[TableStringDeclarations.PT_MAIN].SetValue<LookupValue>("COUNTYVALUE", countyValue);
                    }
                }

                decimal range = dr.Table.Columns.Contains(ColumnStringDeclarations.ZIP_CODE_RANGE) ? dr[ColumnStringDeclarations.ZIP_CODE_RANGE].GetDecimal() : 0;
                if (!IsUserEnteredZipInSeletedRange(ptMain[ColumnStringDeclarations.ZIP].ToFiveCharZip(), dr[ColumnStringDeclarations.ZIP_CODE].ToFiveCharZip(), range))
                {
                    model.Tables[TableStringDeclarations.PT_MAIN].SetValue<string>(ColumnStringDeclarations.ZIP, dr[ColumnStringDeclarations.ZIP_CODE].ToFiveCharZip());
                }
                model.Tables[TableStringDeclarations.PT_MAIN].SetValue<string>(ColumnStringDeclarations.CITY, dr[ColumnStringDeclarations.NAME].ToSafeString());
            }
            finally
            {
                ptMain.IsStopRaiseChange = wasStopped;
            }
            model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.CITY);
            model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.ZIP);
            model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent("STATEVALUE");
            model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent("COUNTYVALUE");
        }

        /// <summary>
        /// The country was changed to one other than the service's: the address becomes a
        /// Canadian or another foreign address.
        /// </summary>
        private void ConfirmAddressLocation()
        {
            Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.INTERNATIONAL] = 1;
            if (Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.COUNTRY].GetInt() == CanadaCountryId)
            {
                CanadianAddress();
            }
            else
            {
                NonCanadianAddress();
            }
            model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.ADDR1);
            model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.ADDR2);
        }

        /// <summary>
        /// Canadian address: provinces and postal codes are checked (A1B 2C3) and found in the
        /// FIPS places like US ones, but no county is kept.
        /// </summary>
        private void CanadianAddress()
        {
            model.IsCanadianAddress = true;
            model.IsHomeAddressEnabled = !model.IsAddressUnknown;
            model.IsHomeAddressTexBoxEnabled = !model.IsAddressUnknown;
            Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.COUNTY] = null;
        }

        /// <summary>
        /// Other foreign address: street, city and postal code are free text; state, county and
        /// the US city list do not apply.
        /// </summary>
        private void NonCanadianAddress()
        {
            model.IsCanadianAddress = false;
            model.IsHomeAddressEnabled = !model.IsAddressUnknown;
            model.IsHomeAddressTexBoxEnabled = !model.IsAddressUnknown;
            model.IsCityDropDownVisible = false;
            model.ComboCity = null;
            Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.COUNTY] = null;
            Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.STATE] = null;
        }

        #endregion
    }
}
