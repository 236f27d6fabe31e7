/*
 * Responds to edits of the patient's main row (state, name-unknown, address-unknown, date of
 * birth, country, ZIP, city and general values) by deriving dependent fields and writing them back
 * into PT_MAIN. Each event handler first creates a gate from the chart model's state gate manager
 * and waits on it, so its work runs only after that gate releases. For rows imported from the web
 * (PT_FROM_WEB is "1"), most handlers first ask permission to overwrite, either through
 * importPatientDetailsOverwrite or a Yes/No prompt, and remember the answer in the shared
 * PatientUpdated field; other rows always proceed and set PatientUpdated to true. Address handlers
 * look up city, state, ZIP and county by matching the tb_Fips and allCounty tables and the city
 * lookup list. Many derived writes are bracketed by setting IsStopRaiseChange true and then false,
 * and several helpers raise property-changed events for dependent columns afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views;
using pelsaZo.Database;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Services;
using pelsaZo.Framework.Services.Interfaces;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Web;
using pelsaZo.Data.Repositories;
using pelsaZo.Application.Services.Interfaces;

namespace pelsaZo.Application.Controllers
{
    public partial class PatientDetailsController : Controller
    {
        #region EventHandlers

        /// <summary>
        /// Rebuilds the county choices for the new state and, when both city and state are set,
        /// derives county and ZIP from the single tb_Fips row that matches. For web-imported rows,
        /// PatientUpdated takes the result of importPatientDetailsOverwrite, and nothing further
        /// happens if that result is false.
        /// </summary>
        private void OnStateChanged(object source, PropertyChangedEventArgs args)
        {
            // ChartModel may be null, in which case gate is null; C# allows a null resource in
            // using, so Dispose is skipped, and the null-conditional Wait is skipped too.
            using (StateBlockingGate gate = model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();
                if (Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PT_FROM_WEB].ToSafeString() == "1")
                {
                    PatientUpdated = importPatientDetailsOverwrite(source, args);
                }
                else
                {
                    PatientUpdated = true;
                }

                if (PatientUpdated)
                {
                    string zip;
                    DataRow[] dr;
                    model.Lookups["COUNTY"].Clear();
                    // County choices are replaced with those filtered by the current STATE and
                    // sorted by display text, and the selected county is cleared because it may
                    // not belong to the new state.
                    model.Lookups["COUNTY"].AddRange(lookupService.GetFilteredLookupFor("County", Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.STATE]).OrderBy(l => l.Display));
                    Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.COUNTY] = null;
                    LookupValue state = model.Tables[TableStringDeclarations.PT_MAIN].GetValue<LookupValue>("STATEVALUE");
                    if (Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.CITY] != null && state != null)
                    {
                        // The flag stays set for every derived write below and is cleared only at
                        // the end of this city/state block.
                        Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = true;
                        zip = null;
                        // The matching city entry's Display is parsed as comma-separated text
                        // whose last part is state then ZIP; e.g. "Springfield, IL 62701" gives
                        // last part "IL 62701", and its second space-separated token "62701"
                        // becomes zip. With no second token, zip stays null and the ZIP filter
                        // below is skipped.
                        LookupValue LookupCityStateZip = model.Lookups[LookupStringDeclarations.ALLCITYFROMTB_PRCITY].Cast<LookupValue>().FirstOrDefault(l => l.Value.ToSafeString().Equals(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.CITY].ToSafeString(), StringComparison.InvariantCultureIgnoreCase));
                        if (LookupCityStateZip != null && LookupCityStateZip.Display.Split(',') != null)
                        {
                            string[] splitArr = LookupCityStateZip.Display.Split(',');
                            string splitStateZip = LookupCityStateZip.Display.Split(',')[splitArr.Count() - 1].Trim();
                            if (!string.IsNullOrEmpty(splitStateZip) && splitStateZip.Split(' ') != null && splitStateZip.Split(' ').Count() > 1)
                            {
                                zip = splitStateZip.Split(' ')[1].Trim();
                            }
                        }

                        // Candidate rows must match the city name case-insensitively and the state
                        // abbreviation exactly, and must also match the parsed zip (dashes
                        // removed) when one was found. ToArray never returns null, so the Length
                        // check decides: only exactly one match updates county and ZIP, while zero
                        // or several leave them as they are.
                        dr = tb_Fips.Rows.Cast<DataRow>().Where(r => r[ColumnStringDeclarations.NAME].ToSafeString().Equals(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.CITY].ToSafeString(), StringComparison.InvariantCultureIgnoreCase) && (string.IsNullOrEmpty(zip) || r[ColumnStringDeclarations.ZIP_CODE].ToSafeString().Replace("-", "").Equals(zip, StringComparison.InvariantCultureIgnoreCase)) && r[ColumnStringDeclarations.STATE_ABBR].Equals(state.Value)).ToArray();
                        if (dr != null && dr.Length == 1)
                        {
                            // The county row is found by state and FIPS_CO code. The county is
                            // skipped for Canadian addresses, and when no lookup item has a Value
                            // equal to the county row's ID, FirstOrDefault yields null and
                            // COUNTYVALUE is cleared.
                            var drCounty = allCounty.Rows.Cast<DataRow>().Where(r => r[ColumnStringDeclarations.STATE].Compare(state.Value) && r[ColumnStringDeclarations.FIPS_CO].Compare(dr[0][ColumnStringDeclarations.FIPS_CO])).FirstOrDefault();
                            if (drCounty != null && !model.IsCanadianAddress)
                            {
                                LookupValue county = model.Lookups[LookupStringDeclarations.County.ToUpper()].Cast<LookupValue>().FirstOrDefault(l => l.Value != null && l.Value.Equals(drCounty[ColumnStringDeclarations.ID]));
                                model.Tables[TableStringDeclarations.PT_MAIN].SetValue<LookupValue>("COUNTYVALUE", county);
                            }

                            // IsUserEnteredZipInSeletedRange compares the user's ZIP with the
                            // matched row's ZIP_CODE and ZIP_CODE_RANGE. If it falls outside, the
                            // row's ZIP replaces it; otherwise the user's ZIP is kept but
                            // rewritten in five-character form.
                            if (!IsUserEnteredZipInSeletedRange(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.ZIP].GetDecimal().ToFiveCharZip(), dr[0][ColumnStringDeclarations.ZIP_CODE].GetDecimal().ToFiveCharZip(), dr[0][ColumnStringDeclarations.ZIP_CODE_RANGE].GetDecimal()))
                            {
                                model.Tables[TableStringDeclarations.PT_MAIN].SetValue<string>(
                                    ColumnStringDeclarations.ZIP, dr[0][ColumnStringDeclarations.ZIP_CODE].ToFiveCharZip());
                            }
                            else
                            {
                                string zipCode = Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.ZIP].ToFiveCharZip();
                                model.Tables[TableStringDeclarations.PT_MAIN].SetValue<string>(
                                   ColumnStringDeclarations.ZIP, zipCode);
                            }
                        }
                        Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = false;
                    }
                }
            }
        }
        /// <summary>
        /// Applies or reverses the name-unknown checkbox. For a web-imported row with no prior
        /// consent, it asks first; on No, it flips IsNameUnknown back while nameUnknownChanged is
        /// set. Any call arriving during that revert finds PatientUpdated false and the flag set,
        /// so it neither prompts nor applies anything. Once Yes is chosen, PatientUpdated stays
        /// true and later calls skip the prompt until another handler sets it false.
        /// </summary>
        private void OnNameUnknownChanged(object source, PropertyChangedEventArgs args)
        {
            using (StateBlockingGate gate = model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();
                if (Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PT_FROM_WEB].ToSafeString() == "1")
                {
                    if (!PatientUpdated && !nameUnknownChanged)
                    {
                        var userChoice = messageBoxService.ShowYesNo("Information", MessageDeclarations.ImportPatientOverwrite, CustomDialogIcon.Information);
                        if (userChoice == CustomDialogResult.Yes)
                        {
                            PatientUpdated = true;
                        }
                        else
                        {
                            PatientUpdated = false;
                            nameUnknownChanged = true;
                            Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = true;
                            if (model.IsNameUnknown)
                            {
                                model.IsNameUnknown = false;
                            }
                            else
                            {
                                model.IsNameUnknown = true;
                            }
                            Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = false;
                            nameUnknownChanged = false;
                        }
                    }
                }
                else
                {
                    PatientUpdated = true;
                }

                // After the checked or unchecked state is applied, property-changed events for the
                // four name columns let listeners pick up the new or cleared values.
                if (PatientUpdated)
                {
                    if (model.IsNameUnknown)
                    {
                        NameUnknownChecked();
                    }
                    else
                    {
                        NameUnknownUnchecked();
                    }

                    model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.LNAME);
                    model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.FNAME);
                    model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.MNAME);
                    model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.SUFFIX);
                }
            }
        }
        /// <summary>
        /// RejectChanges runs first to drop pending edits on the row. Outside loading (blnIsLoad
        /// false), SUFFIX and LNAME are blanked, removing the "Unknown" placeholder; during load,
        /// existing names are kept. ANON is reset to 0, the suffix list is reloaded, and the name
        /// boxes are re-enabled.
        /// </summary>
        private void NameUnknownUnchecked()
        {
            Tables[TableStringDeclarations.PT_MAIN].RejectChanges();
            if (!blnIsLoad)
            {
                Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.SUFFIX] = string.Empty;
                Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.LNAME] = string.Empty;
            }
            Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.ANON] = 0;
            model.Lookups[LookupStringDeclarations.Suffix.ToUpper()].Clear();
            model.Lookups[LookupStringDeclarations.Suffix.ToUpper()].AddRange(lookupService.GetLookupFor(LookupStringDeclarations.Suffix.ToUpper()));
            model.IsEnabledNameTextBox = true;
            model.IsLastNameEnabled = true;
            model.IsFirstNameEnabled = true;
        }
        /// <summary>
        /// Accepts pending edits, then writes "Unknown" as the last name, blanks first and middle
        /// names, disables the name boxes, sets ANON to 1 and reloads the suffix list. It accepts
        /// again and sets RowState to Updated as the last step, after that second AcceptChanges.
        /// </summary>
        private void NameUnknownChecked()
        {
            Tables[TableStringDeclarations.PT_MAIN].AcceptChanges();
            Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.LNAME] = "Unknown";
            Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.FNAME] = string.Empty;
            Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.MNAME] = string.Empty;
            model.IsEnabledNameTextBox = false;
            model.IsLastNameEnabled = false;
            model.IsFirstNameEnabled = false;
            model.Lookups[LookupStringDeclarations.Suffix.ToUpper()].Clear();
            Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.ANON] = 1;
            model.Lookups[LookupStringDeclarations.Suffix.ToUpper()].AddRange(lookupService.GetLookupFor(LookupStringDeclarations.Suffix));
            Tables[TableStringDeclarations.PT_MAIN].AcceptChanges();
            Tables[TableStringDeclarations.PT_MAIN].RowState = TableRowState.Updated;
        }
        private void OnAddressUnknownChanged(object source, PropertyChangedEventArgs args)
        {
            using (StateBlockingGate gate = model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();

                if (Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PT_FROM_WEB].ToSafeString() == "1")
                {
                    if (!PatientUpdated && !addressUnknownChanged)
                    {
                        var userChoice = messageBoxService.ShowYesNo("Information", MessageDeclarations.ImportPatientOverwrite, CustomDialogIcon.Information);
                        if (userChoice == CustomDialogResult.Yes)
                        {
                            PatientUpdated = true;
                        }
                        else
                        {
                            PatientUpdated = false;
                            addressUnknownChanged = true;
                            // On No, the address checkbox is put back to its previous value.
                            // addressUnknownChanged stops the resulting change from asking again.
                            if (!model.IsAddressUnknownChecked)
                            {
                                model.IsAddressUnknownChecked = true;
                            }
                            else
                            {
                                model.IsAddressUnknownChecked = false;
                            }
                            addressUnknownChanged = false;
                        }
                    }
                }
                else
                {
                    PatientUpdated = true;
                }

                // When the address is unknown, the same-residence option is hidden; in both
                // branches it is unchecked.
                if (PatientUpdated)
                {
                    model.IsVisibleSameResidence = !model.IsAddressUnknown;
                    model.IsSameResidenceChecked = false;
                    if (model.IsAddressUnknown)
                    {
                        // UNK_ADDR is set and both address lines are nulled while the flag is set,
                        // then the home address controls are disabled.
                        Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = true;
                        Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.UNK_ADDR] = 1;
                        model.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.ADDR1] = null;
                        model.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.ADDR2] = null;
                        Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = false;
                        model.IsHomeAddressEnabled = false;
                        model.IsHomeAddressTexBoxEnabled = false;
                    }
                    else
                    {
                        Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.UNK_ADDR] = 0;
                        // With no country on the row, it takes the service row's COUNTRY, or 1
                        // when that is empty; e.g. an empty service value stores 1. With a country
                        // already set, OnInternationalAddressChanged recomputes the international
                        // flags and field enablement.
                        if (string.IsNullOrEmpty(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.COUNTRY].ToSafeString()))
                        {
                            Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.COUNTRY] = string.IsNullOrEmpty(this._servicsTableRow[ColumnStringDeclarations.COUNTRY].ToSafeString()) ? 1 : this._servicsTableRow[ColumnStringDeclarations.COUNTRY];
                            model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent("COUNTRYVALUE");
                        }
                        else
                        {
                            OnInternationalAddressChanged(null, null);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Recomputes AGE and AGE_TYPE from DOB. The unit is hours under 25 hours, days while under
        /// a month, months while under a year, and years otherwise. For web-imported rows, the
        /// overwrite check runs only when args is non-null, and its result is not used to stop the
        /// age calculation.
        /// </summary>
        private void OnDOBChanged(object sender, PropertyChangedEventArgs args)
        {
            using (StateBlockingGate gate = model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();
                if (Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PT_FROM_WEB].ToSafeString() == "1")
                {
                    if (args != null)
                    {
                        importPatientDetailsOverwrite(sender, args);
                    }
                }
                else
                {
                    PatientUpdated = true;
                }

                // A missing DOB clears the age: SetAge(0, "") stores AGE as null and AGE_TYPE as
                // empty.
                if (Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.DOB] == null)
                {
                    SetAge(0, string.Empty);
                    return;
                }

                // Current AGE and AGE_TYPE are read first, so if no branch below matches, those
                // same values are written back unchanged.
                DateTime dob = Convert.ToDateTime(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.DOB]);
                TimeSpan timeSpanOfPatient = DateTime.Now.Subtract(dob);
                double age = Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.AGE].GetDouble();
                string ageType = Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.AGE_TYPE].ToSafeString();

                // A DOB in the future gives a negative span and clears the age the same way.
                if (timeSpanOfPatient.TotalHours < 0)
                {
                    SetAge(0, string.Empty);
                    return;
                }


                // DateDifference measures to today's date at midnight, while timeSpanOfPatient
                // measures to the current time, so the two can differ by part of a day.
                DateDifference dateDiff = new DateDifference(dob, DateTime.Now.Date);

                // Example: born at 08:00 today and now 14:00 gives 6 h. A DOB with no time part
                // (midnight) is reported as 0 h, since its hour count would only reflect the
                // current time of day.
                if (timeSpanOfPatient.TotalHours >= 0 && timeSpanOfPatient.TotalHours < 25)
                {
                    age = Math.Floor(timeSpanOfPatient.TotalHours);
                    if (dob.Hour == 0 && dob.Minute == 0 && dob.Second == 0)
                        age = 0;
                    ageType = "h";
                }
                else if ((timeSpanOfPatient.TotalDays >= 1 && dateDiff.Months <= 0) && dateDiff.Years <= 0)
                {
                    age = dateDiff.Days;
                    ageType = "d";
                }
                else if (dateDiff.Years <= 0)
                {
                    age = dateDiff.Months;
                    ageType = "m";
                }
                else if (timeSpanOfPatient.TotalDays >= 365)
                {
                    // Years are whole days minus leap days, divided by 365 and floored. One leap
                    // day is counted for a birth in January or February of a leap year, plus one
                    // for each leap year after the birth year up to and including the current
                    // year. Example: 7306 days with 5 leap days gives (7306 - 5) / 365 = 20.003,
                    // floored to 20.
                    ageType = "y";
                    int extraDayForLeapYear = 0;
                    if (DateTime.IsLeapYear(dob.Year) && dob.Month < 3)
                    {
                        extraDayForLeapYear = extraDayForLeapYear + 1;
                    }

                    int yearForComaparsion = dob.Year + 1;// we consider of leap year from year comparison.
                    while (yearForComaparsion <= DateTime.Now.Year)
                    {
                        if (DateTime.IsLeapYear(yearForComaparsion))
                            extraDayForLeapYear = extraDayForLeapYear + 1; // increase age with 1 day of every leap year between date of birth and todays date             
                        yearForComaparsion = yearForComaparsion + 1;
                    }
                    age = Math.Floor((timeSpanOfPatient.Days - extraDayForLeapYear) / 365.00);
                }


                SetAge(age, ageType);
            }
        }
        /// <summary>
        /// AcceptChanges runs before the writes. AGE becomes null only when both the age is 0 and
        /// the unit is empty, so a computed "0" with "h" is kept. Change events for the raw and
        /// lookup forms of AGE and AGE_TYPE follow the writes.
        /// </summary>
        private void SetAge(double currentAge, string CurrentAgeType)
        {
            Tables[TableStringDeclarations.PT_MAIN].AcceptChanges();
            Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.AGE_TYPE] = CurrentAgeType;
            Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.AGE] = (string.IsNullOrEmpty(CurrentAgeType) && currentAge == 0) ? null : Convert.ToString(currentAge);
            model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.AGE_TYPE);
            model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent("AGETYPEVALUE");
            model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.AGE);
            model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent("AGEVALUE");
        }
        /// <summary>
        /// Marks the row Updated inside the gate, then, after the gate is released, forwards the
        /// change to the chart model's highlight callback together with properties.
        /// </summary>
        private void OnValueChanged(object sender, PropertyChangedEventArgs args)
        {
            using (StateBlockingGate gate = model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();

                this.Tables[TableStringDeclarations.PT_MAIN].RowState = TableRowState.Updated;
            }
            if (model.ChartModel != null)
            {
                model.ChartModel.OnChangeHighlightProperty.Invoke(sender, args, properties);
            }
        }

        /// <summary>
        /// COUNTRYVALUE is parsed as an int; a missing or non-numeric value gives 0. ZIP and state
        /// are cleared only for values other than 0 and 1 (e.g. 3 clears them, 1 keeps them), while
        /// county and COUNTYVALUE are always cleared.
        /// </summary>
        private void ClearAddressFields()
        {
            Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = true;
            int value = 0;
            int.TryParse(model.Tables[TableStringDeclarations.PT_MAIN].GetValue<LookupValue>("COUNTRYVALUE")?.Value?.ToString(), out value);

            if (value != 0 && value != 1)
            {
                model.Tables[TableStringDeclarations.PT_MAIN].SetValue<string>(ColumnStringDeclarations.ZIP, string.Empty);
                Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.STATE] = null;
                model.Tables[TableStringDeclarations.PT_MAIN].SetValue<LookupValue>("STATEVALUE", null);
            }
            Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.COUNTY] = null;
            model.Tables[TableStringDeclarations.PT_MAIN].SetValue<LookupValue>("COUNTYVALUE", null);
            Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = false;
        }

        /// <summary>
        /// Resets the Canadian flag, clears address fields and decides whether the address is
        /// international. Example: with a default country of 1 (the service row's COUNTRY, or 1 if
        /// empty), COUNTRY 1 or empty is domestic and 4 is international. Non-empty COUNTRY values
        /// go through Convert.ToInt32, which throws on non-numeric text.
        /// </summary>
        private void OnInternationalAddressChanged(object source, PropertyChangedEventArgs args)
        {
            using (StateBlockingGate gate = model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();

                bool imported = true;
                if (Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PT_FROM_WEB].ToSafeString() == "1")
                {
                    imported = importPatientDetailsOverwrite(source, args);
                }
                else
                {
                    PatientUpdated = true;
                }

                if (imported)
                {
                    model.IsCanadianAddress = false;
                    ClearAddressFields();
                    int defaultCountry = string.IsNullOrEmpty(_servicsTableRow[ColumnStringDeclarations.COUNTRY].ToSafeString()) ? 1 : Convert.ToInt32(_servicsTableRow[ColumnStringDeclarations.COUNTRY]);
                    if (string.IsNullOrEmpty(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.COUNTRY].ToSafeString()) || Convert.ToInt32(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.COUNTRY]) == defaultCountry)
                    {
                        model.IsInternationalAddress = false;
                    }
                    else
                    {
                        model.IsInternationalAddress = true;
                    }

                    if (!model.IsInternationalAddress)
                    {
                        // Domestic path: accepts pending edits, enables home-address fields unless
                        // the address is unknown, sets INTERNATIONAL to 0 and raises events for
                        // both address lines.
                        Tables[TableStringDeclarations.PT_MAIN].AcceptChanges();
                        model.IsHomeAddressEnabled = !model.IsAddressUnknown;
                        model.IsHomeAddressTexBoxEnabled = !model.IsAddressUnknown;
                        Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.INTERNATIONAL] = 0;
                        model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.ADDR1);
                        model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.ADDR2);
                    }
                    else
                    {
                        ConfirmAddressLocation();
                    }
                }
            }
        }

        /// <summary>
        /// Searches tb_Fips for rows whose ZIP range contains the entered ZIP. Several matches fill
        /// the multi-city lookup for a choice; one match fills city, state, ZIP and county.
        /// City/state/ZIP highlighting is refreshed at the end in every case, even when the
        /// overwrite check refused.
        /// </summary>
        private void OnZIPChanged(object sender, PropertyChangedEventArgs args)
        {
            using (StateBlockingGate gate = model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();

                bool imported = true;
                if (Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PT_FROM_WEB].ToSafeString() == "1")
                {
                    imported = importPatientDetailsOverwrite(sender, args);
                }
                else
                {
                    PatientUpdated = true;
                }

                if (imported)
                {
                    // Dashes are removed before parsing, so "62701-1234" becomes 627011234. Zero
                    // or unparsable input skips the search.
                    decimal zipCode = Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.ZIP].ToSafeString().Replace("-", "").GetDecimal();
                    if (zipCode > 0)
                    {
                        DataRow[] dr = tb_Fips.Select().Where(r =>
                        {
                            string tempTbFipZip = r[ColumnStringDeclarations.ZIP_CODE].ToSafeString().Replace("-", "");
                            // A row's range end replaces the trailing digits of its ZIP_CODE with
                            // ZIP_CODE_RANGE; e.g. "62701" with range "05" ends at "62705", so
                            // 62703 matches. An empty or zero range matches only the exact ZIP.
                            // The end is built for every row, so a range longer than the ZIP makes
                            // Substring throw.
                            string tempZipRange = tempTbFipZip.Substring(0, tempTbFipZip.Length - r[ColumnStringDeclarations.ZIP_CODE_RANGE].ToSafeString().Length) + r[ColumnStringDeclarations.ZIP_CODE_RANGE].ToSafeString();

                            return zipCode >= tempTbFipZip.GetDecimal() && zipCode <= (r[ColumnStringDeclarations.ZIP_CODE_RANGE].GetDecimal() > 0 && r[ColumnStringDeclarations.ZIP_CODE_RANGE].ToSafeString().Length > 0 ? tempZipRange.GetDecimal() : tempTbFipZip.GetDecimal());
                        }).ToArray();

                        if (dr != null && dr.Length != 0)
                        {
                            // The multi-city list is cleared only when at least one row matched;
                            // with no match, it and all address fields are left as they were.
                            model.Lookups[LookupStringDeclarations.ALLMULTICITYFROMTB_FIPS].Clear();
                            if (dr.Length > 1)
                            {
                                dr.ForEach(r =>
                                {
                                    // Entries show "Name, ST zip" but store only the city name as
                                    // Value, which is the form the city lookup parsing in
                                    // OnCITYChanged expects.
                                    var value = @String.Format("{0}, {1} {2}", r[ColumnStringDeclarations.NAME].ToSafeString(), r[ColumnStringDeclarations.STATE_ABBR].ToSafeString(), r[ColumnStringDeclarations.ZIP_CODE].ToFiveCharZip());
                                    model.Lookups[LookupStringDeclarations.ALLMULTICITYFROMTB_FIPS].Add(new LookupValue { Display = value, Value = r[ColumnStringDeclarations.NAME] });
                                });
                            }
                            else
                            {
                                SetCityZipCountySateFromTbFipsRow(dr);
                            }
                        }
                    }
                }
                updateHighlightingForCityStateZip();
            }
        }

        /// <summary>
        /// Reports CITY, STATE and ZIP to the chart model's highlight callback, with PT_MAIN as the
        /// sender; it does nothing when ChartModel is null.
        /// </summary>
        private void updateHighlightingForCityStateZip()
        {
            model.ChartModel?.OnChangeHighlightProperty.Invoke(Tables[TableStringDeclarations.PT_MAIN], new PropertyChangedEventArgs(ColumnStringDeclarations.CITY), properties);
            model.ChartModel?.OnChangeHighlightProperty.Invoke(Tables[TableStringDeclarations.PT_MAIN], new PropertyChangedEventArgs(ColumnStringDeclarations.STATE), properties);
            model.ChartModel?.OnChangeHighlightProperty.Invoke(Tables[TableStringDeclarations.PT_MAIN], new PropertyChangedEventArgs(ColumnStringDeclarations.ZIP), properties);
        }


        /// <summary>
        /// Rederives state, county and ZIP from a new city. It runs only when the overwrite check
        /// passes and the city field is enabled, and it returns early for international
        /// non-Canadian addresses; the gate is still disposed on that return.
        /// </summary>
        private void OnCITYChanged(object sender, PropertyChangedEventArgs args)
        {
            using (StateBlockingGate gate = model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();
                bool imported = true;
                if (Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PT_FROM_WEB].ToSafeString() == "1")
                {
                    imported = importPatientDetailsOverwrite(sender, args);
                }
                else
                {
                    PatientUpdated = true;
                }

                if (imported && model.IsAddressCityEnabled)
                {
                    if (model.IsInternationalAddress == true && model.IsCanadianAddress == false) { return; }
                    // State and county are cleared in both raw and lookup form before the search,
                    // so a stale state cannot remain next to the new city.
                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = true;
                    Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.STATE] = null;
                    Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.COUNTY] = null;
                    model.Tables[TableStringDeclarations.PT_MAIN].SetValue<LookupValue>("STATEVALUE", null);
                    model.Tables[TableStringDeclarations.PT_MAIN].SetValue<LookupValue>("COUNTYVALUE", null);
                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = false;
                    string zip = null;
                    LookupValue LookupCityStateZip = model.Lookups[LookupStringDeclarations.ALLCITYFROMTB_PRCITY].Cast<LookupValue>().FirstOrDefault(l => l.Value.ToSafeString().Equals(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.CITY].ToSafeString(), StringComparison.InvariantCultureIgnoreCase));
                    if (LookupCityStateZip != null && LookupCityStateZip.Display.Split(',') != null)
                    {
                        string[] splitArr = LookupCityStateZip.Display.Split(',');
                        string splitStateZip = LookupCityStateZip.Display.Split(',')[splitArr.Count() - 1].Trim();
                        if (!string.IsNullOrEmpty(splitStateZip) && splitStateZip.Split(' ') != null && splitStateZip.Split(' ').Count() > 1)
                        {
                            zip = splitStateZip.Split(' ')[1].Trim();
                        }
                    }

                    // Unlike OnStateChanged, rows are filtered by city name and parsed zip only,
                    // with no state filter, since state was just cleared. One match fills the
                    // fields, no match clears ZIP, and several matches leave ZIP unchanged; dr is
                    // never null here because ToArray always returns an array.
                    DataRow[] dr = tb_Fips.Rows.Cast<DataRow>().Where(r => Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.CITY] != null && r[ColumnStringDeclarations.NAME].ToSafeString().Equals(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.CITY].ToSafeString(), StringComparison.InvariantCultureIgnoreCase) && (string.IsNullOrEmpty(zip) || r[ColumnStringDeclarations.ZIP_CODE].ToSafeString().Replace("-", "").Equals(zip, StringComparison.InvariantCultureIgnoreCase))).ToArray();
                    if (dr != null)
                    {
                        Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = true;
                        if (dr.Length == 1)
                        {
                            SetCityZipCountySateFromTbFipsRow(dr);
                        }
                        else if (dr.Length == 0)
                        {
                            model.Tables[TableStringDeclarations.PT_MAIN].SetValue<string>(ColumnStringDeclarations.ZIP, null);
                        }
                        Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = false;
                    }
                }
            }
        }

    }
    #endregion EventHandlers
}
