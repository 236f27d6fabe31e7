/*
 * Connects the patient details controller to its data in three ways. It registers combo-box
 * properties that tie view-model tables to lookup lists, and it subscribes weak property-change
 * listeners on the PT_MAIN, PT_RELATIVES and PR_PTRACE tables and on the model. When
 * model.IsPRNEGATIVEApplied is set, each PR_NEGATIVE_* table's CODE drives an enabled flag on the
 * model. A non-empty code clears the matching PT_MAIN columns or the phone list and raises their
 * change events again. OnChanged either marks the patient as updated or routes web-imported
 * patients to importPatientDetailsOverwrite, and both OnChanged and OnRaceChanged forward edits to
 * the chart's highlighting.
 */
using System;
using System.ComponentModel;
using System.Windows;
using pelsaZo.Application;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;

namespace pelsaZo.Application.Controllers
{
    public partial class PatientDetailsController : Controller
    {
        /// <summary>
        /// Registers one combo-box property per field. Each call names the table, the property
        /// name, a fourth argument that is a lookup key in most calls, and the bound column. Most
        /// fields live in PT_MAIN; relationship is on PT_RELATIVES, and triage colour and
        /// subscriber are on PR_MAIN.
        /// </summary>
        private void AddComboBoxProperty(PatientDetailsViewModel patientDetailsViewModel)
        {
            // Citizenship passes ColumnStringDeclarations.COUNTRY as its fourth argument, the same
            // value the COUNTRYVALUE call below uses, so both combos are given the same source.
            AddPropertyForComboBox(patientDetailsViewModel.Tables, TableStringDeclarations.PT_MAIN, "CITIZENSHIPVALUE",
                ColumnStringDeclarations.COUNTRY, ColumnStringDeclarations.CITIZENSHIP);
            AddPropertyForComboBox(patientDetailsViewModel.Tables, TableStringDeclarations.PT_MAIN, "RACEVALUE", "RACE",
                ColumnStringDeclarations.RACE);
            AddPropertyForComboBox(patientDetailsViewModel.Tables, TableStringDeclarations.PT_MAIN, "DL_STATEVALUE",
                "DLSTATE", ColumnStringDeclarations.DL_STATE);
            AddPropertyForComboBox(patientDetailsViewModel.Tables, TableStringDeclarations.PT_MAIN, "BLOOD_TYPEVALUE",
                "BLOODTYPE", ColumnStringDeclarations.BLOOD_TYPE);
            AddPropertyForComboBox(patientDetailsViewModel.Tables, TableStringDeclarations.PT_MAIN, "SEXVALUE", "GENDER",
                ColumnStringDeclarations.SEX);
            AddPropertyForComboBox(patientDetailsViewModel.Tables, TableStringDeclarations.PT_MAIN, "COUNTYVALUE",
                "COUNTY", ColumnStringDeclarations.COUNTY);
            AddPropertyForComboBox(patientDetailsViewModel.Tables, TableStringDeclarations.PT_MAIN, "STATEVALUE",
                "STATE", ColumnStringDeclarations.STATE);
            AddPropertyForComboBox(patientDetailsViewModel.Tables, TableStringDeclarations.PT_MAIN, "SUFFIXVALUE",
                "SUFFIX", ColumnStringDeclarations.SUFFIX);
            AddPropertyForComboBox(patientDetailsViewModel.Tables, TableStringDeclarations.PT_MAIN, "AGETYPEVALUE",
                "AGETYPE", ColumnStringDeclarations.AGE_TYPE);
            AddPropertyForComboBox(patientDetailsViewModel.Tables, TableStringDeclarations.PT_MAIN, "WEIGHT_TYPEVALUE",
                "WEIGHTTYPE", ColumnStringDeclarations.WEIGHT_TYPE);
            AddPropertyForComboBox(patientDetailsViewModel.Tables, TableStringDeclarations.PT_RELATIVES,
                "RELATIONSHIPVALUE", LookupStringDeclarations.RELATIONSHIP, ColumnStringDeclarations.RELATED_TYPE);
            AddPropertyForComboBox(patientDetailsViewModel.Tables, TableStringDeclarations.PT_MAIN, "CITYVALUE",
                LookupStringDeclarations.ALLCITYFROMTB_PRCITY, ColumnStringDeclarations.CITY);
            AddPropertyForComboBox(patientDetailsViewModel.Tables, TableStringDeclarations.PR_MAIN,
                "TRIAGE_COLORVALUE", LookupStringDeclarations.TRIAGECOLOR, ColumnStringDeclarations.TRIAGE_COLOR);
            AddPropertyForComboBox(patientDetailsViewModel.Tables, TableStringDeclarations.PT_MAIN, "RESIDENTVALUE",
                LookupStringDeclarations.RESIDENT, ColumnStringDeclarations.RESIDENT);
            AddPropertyForComboBox(patientDetailsViewModel.Tables, TableStringDeclarations.PT_MAIN, "COUNTRYVALUE",
                ColumnStringDeclarations.COUNTRY, ColumnStringDeclarations.COUNTRY);
            AddPropertyForComboBox(patientDetailsViewModel.Tables, TableStringDeclarations.PT_MAIN,
                "ALT_HOME_RESIDENCEVALUE", LookupStringDeclarations.ALTHOMERESIDENCE,
                ColumnStringDeclarations.ALT_HOME_RESIDENCE);
            AddPropertyForComboBox(patientDetailsViewModel.Tables, TableStringDeclarations.PT_MAIN,
                PropertyStringDeclarations.HEIGHTUNITVALUE, LookupStringDeclarations.HEIGHTUNIT,
                ColumnStringDeclarations.HEIGHT_TYPE);
            AddPropertyForComboBox(patientDetailsViewModel.Tables, TableStringDeclarations.PR_MAIN,
                PropertyStringDeclarations.SUBSCRIBERVALUE, LookupStringDeclarations.SUBSCRIBER,
                ColumnStringDeclarations.SUBSCRIBER);

            // The pertinent-negative combos are added only under this flag, which is the same flag
            // AddWeakEventListener checks before it listens on these tables. Each of them binds
            // the CODE column and passes two extra null arguments.
            if (this.model.IsPRNEGATIVEApplied)
            {
                AddPropertyForComboBox(patientDetailsViewModel.Tables, TableStringDeclarations.PR_NEGATIVE_PATIENT_LNAME,
                    PropertyStringDeclarations.LNAMENGVALUE, LookupStringDeclarations.LNAMENEGATIVE,
                    ColumnStringDeclarations.CODE, null, null);
                AddPropertyForComboBox(
                    patientDetailsViewModel.Tables, TableStringDeclarations.PR_NEGATIVE_PATIENT_FNAME,
                    PropertyStringDeclarations.FNAMENGVALUE, LookupStringDeclarations.FNAMENEGATIVE,
                    ColumnStringDeclarations.CODE, null, null);
                AddPropertyForComboBox(patientDetailsViewModel.Tables, TableStringDeclarations.PR_NEGATIVE_PATIENT_DOB,
                    PropertyStringDeclarations.DOBVALUE, LookupStringDeclarations.DOBNEGATIVE,
                    ColumnStringDeclarations.CODE, null, null);
                AddPropertyForComboBox(patientDetailsViewModel.Tables,
                    TableStringDeclarations.PR_NEGATIVE_PATIENT_WEIGHT, PropertyStringDeclarations.WEIGHTVALUE,
                    LookupStringDeclarations.WEIGHTNEGATIVE, ColumnStringDeclarations.CODE, null, null);
                AddPropertyForComboBox(patientDetailsViewModel.Tables, TableStringDeclarations.PR_NEGATIVE_SSN,
                    PropertyStringDeclarations.SSNVALUE, LookupStringDeclarations.SSNNEGATIVE,
                    ColumnStringDeclarations.CODE, null, null);
                AddPropertyForComboBox(patientDetailsViewModel.Tables,
                    TableStringDeclarations.PR_NEGATIVE_PATIENTPHONENUMBER, PropertyStringDeclarations.PATIENTPHONENUMBERVALUE,
                    LookupStringDeclarations.PATIENTPHONENUMBERNEGATIVE, ColumnStringDeclarations.CODE, null,
                    null);
                AddPropertyForComboBox(patientDetailsViewModel.Tables,
                    TableStringDeclarations.PR_NEGATIVE_PATIENT_HOME_ADDRESS, PropertyStringDeclarations.ADDRESSNGVALUE,
                    LookupStringDeclarations.ADDRESSNEGATIVE, ColumnStringDeclarations.CODE, null, null);
                // This call reuses ADDRESSNGVALUE and ADDRESSNEGATIVE from the home-address call
                // above and differs only in its table.
                AddPropertyForComboBox(patientDetailsViewModel.Tables,
                    TableStringDeclarations.PR_NEGATIVE_PATIENT_ADDRESS_CITY, PropertyStringDeclarations.ADDRESSNGVALUE,
                    LookupStringDeclarations.ADDRESSNEGATIVE, ColumnStringDeclarations.CODE, null, null);
            }
        }

        /// <summary>
        /// Subscribes every handler below to its source. A listener given a property name is
        /// filtered to that column or model property, while one given none is registered on the
        /// whole table.
        /// </summary>
        private void AddWeakEventListener()
        {
            // Each handler added further down is first removed here, with the same source and the
            // same property filter, so that calling this method again replaces those registrations
            // instead of stacking a second copy.
            RemoveWeakEventListener(Tables[TableStringDeclarations.PT_MAIN], OnStateChanged,
                ColumnStringDeclarations.STATE);
            RemoveWeakEventListener(model, OnNameUnknownChanged, "IsNameUnknown");
            RemoveWeakEventListener(model, OnAddressUnknownChanged, "IsAddressUnknown");
            RemoveWeakEventListener(Tables[TableStringDeclarations.PT_MAIN], OnDOBChanged, ColumnStringDeclarations.DOB);
            RemoveWeakEventListener(Tables[TableStringDeclarations.PT_MAIN], OnValueChanged);
            RemoveWeakEventListener(Tables[TableStringDeclarations.PT_RELATIVES], OnValueChanged);
            RemoveWeakEventListener(Tables[TableStringDeclarations.PT_MAIN], OnZIPChanged,
                ColumnStringDeclarations.ZIP);
            RemoveWeakEventListener(Tables[TableStringDeclarations.PT_MAIN], OnCITYChanged,
                ColumnStringDeclarations.CITY);
            RemoveWeakEventListener(Tables[TableStringDeclarations.PT_MAIN], OnChanged);

            // PR_PTRACE is the only table checked with ContainsKey. The other tables are indexed
            // directly and must already be in Tables when this runs.
            if (Tables.ContainsKey(TableStringDeclarations.PR_PTRACE))
            {
                RemoveWeakEventListener(Tables[TableStringDeclarations.PR_PTRACE], OnRaceChanged);
            }

            RemoveWeakEventListener(Tables[TableStringDeclarations.PT_MAIN], OnInternationalAddressChanged,
                ColumnStringDeclarations.COUNTRY);
            RemoveWeakEventListener(model, OnComboCityChanged, "ComboCity");

            // Re-adds the same listeners, in the same order as the removals above.
            AddWeakEventListener(Tables[TableStringDeclarations.PT_MAIN], OnStateChanged,
                ColumnStringDeclarations.STATE);
            AddWeakEventListener(model, OnNameUnknownChanged, "IsNameUnknown");
            AddWeakEventListener(model, OnAddressUnknownChanged, "IsAddressUnknown");
            AddWeakEventListener(Tables[TableStringDeclarations.PT_MAIN], OnDOBChanged, ColumnStringDeclarations.DOB);
            // OnValueChanged is attached to PT_MAIN and PT_RELATIVES with no property filter, so
            // edits to either table reach it.
            AddWeakEventListener(Tables[TableStringDeclarations.PT_MAIN], OnValueChanged);
            AddWeakEventListener(Tables[TableStringDeclarations.PT_RELATIVES], OnValueChanged);
            AddWeakEventListener(Tables[TableStringDeclarations.PT_MAIN], OnZIPChanged, ColumnStringDeclarations.ZIP);
            AddWeakEventListener(Tables[TableStringDeclarations.PT_MAIN], OnCITYChanged,
                ColumnStringDeclarations.CITY);
            // OnChanged also covers all of PT_MAIN, so it can run for the same edit as a
            // column-specific handler such as OnZIPChanged or OnDOBChanged.
            AddWeakEventListener(Tables[TableStringDeclarations.PT_MAIN], OnChanged);

            if (Tables.ContainsKey(TableStringDeclarations.PR_PTRACE))
            {
                AddWeakEventListener(Tables[TableStringDeclarations.PR_PTRACE], OnRaceChanged);
            }

            AddWeakEventListener(Tables[TableStringDeclarations.PT_MAIN], OnInternationalAddressChanged,
                ColumnStringDeclarations.COUNTRY);
            AddWeakEventListener(model, OnComboCityChanged, "ComboCity");

            // The eight pertinent-negative tables are indexed only when IsPRNEGATIVEApplied is
            // true, which matches AddComboBoxProperty. Each listener filters on the literal "CODE"
            // property name.
            if (this.model.IsPRNEGATIVEApplied)
            {
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_LNAME], OnLastNameChanged, "CODE");
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_FNAME], OnFirstNameChanged, "CODE");
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_DOB], OnDOBPertinentChanged, "CODE");
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_WEIGHT], OnWeightPertinentChanged, "CODE");
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_SSN], OnSSNPertinentChanged, "CODE");
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_PATIENTPHONENUMBER], OnPatientPhonePertinentChanged, "CODE");
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_HOME_ADDRESS], OnPatientHomeAddressPertinentChanged, "CODE");
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_ADDRESS_CITY], OnPatientAddressCityPertinentChanged, "CODE");
            }
        }

        /// <summary>
        /// Keeps the last-name field in step with its pertinent-negative code. OnFirstNameChanged
        /// mirrors it for the first name, and together the two handlers decide IsUnknownEnabled.
        /// </summary>
        private void OnLastNameChanged(object source, PropertyChangedEventArgs args)
        {
            // With no ChartModel the gate is null: the using block then disposes nothing, and
            // gate?.Wait() skips the wait. Otherwise all reads and writes below happen after Wait
            // returns and before the gate is disposed.
            using (var gate = this.model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();
                // Convert.ToString returns an empty string for null or DBNull, so a row without a
                // code counts as having no pertinent negative.
                var value = Convert.ToString(this.model.Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_LNAME][ColumnStringDeclarations.CODE]);
                // Last name is enabled only when the code is empty and IsEnabledNameTextBox is
                // true. For example, code "" with the text box enabled gives true, while any code,
                // or a disabled text box, gives false.
                this.model.IsLastNameEnabled = !String.IsNullOrEmpty(value) || !this.model.IsEnabledNameTextBox ? false : true;
                // Once last name is disabled, IsNameUnknown and IsUnknownEnabled are both turned
                // off, and the first-name flag is recomputed from its own code so it is not left
                // stale.
                if (!this.model.IsLastNameEnabled)
                {
                    this.model.IsNameUnknown = false;
                    this.model.IsUnknownEnabled = false;
                    this.model.IsLastNameEnabled = false;
                    var firstNameValue = Convert.ToString(this.model.Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_FNAME][ColumnStringDeclarations.CODE]);
                    this.model.IsFirstNameEnabled = !String.IsNullOrEmpty(firstNameValue) || !this.model.IsEnabledNameTextBox ? false : true;
                    // LNAME is emptied to string.Empty but SUFFIX is set to null. Both are raised
                    // explicitly on PT_MAIN, so bound views and PT_MAIN listeners such as
                    // OnChanged can see the cleared values.
                    this.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.LNAME] = string.Empty;
                    this.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.SUFFIX] = null;
                    this.model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(
                        ColumnStringDeclarations.LNAME);
                    this.model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(
                        ColumnStringDeclarations.SUFFIX);
                }
                else if (this.model.IsFirstNameEnabled && this.model.IsLastNameEnabled)
                {
                    // IsUnknownEnabled is turned back on only when both name fields are enabled.
                    // If the first name is still blocked, it stays as it was.
                    this.model.IsUnknownEnabled = true;
                }
            }
        }

        /// <summary>
        /// Follows the same rules as OnLastNameChanged with the roles swapped, except that only
        /// FNAME is cleared, since there is no first-name counterpart to the suffix.
        /// </summary>
        private void OnFirstNameChanged(object source, PropertyChangedEventArgs args)
        {
            using (var gate = this.model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();
                var value = Convert.ToString(this.model.Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_FNAME][ColumnStringDeclarations.CODE]);
                this.model.IsFirstNameEnabled = !String.IsNullOrEmpty(value) || !this.model.IsEnabledNameTextBox ? false : true;
                if (!this.model.IsFirstNameEnabled)
                {
                    this.model.IsNameUnknown = false;
                    this.model.IsUnknownEnabled = false;
                    this.model.IsFirstNameEnabled = false;
                    var lastNameValue = Convert.ToString(this.model.Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_LNAME][ColumnStringDeclarations.CODE]);
                    // The last-name flag is recomputed from its own code with the same rule, so a
                    // code on either name keeps both flags consistent.
                    this.model.IsLastNameEnabled = !String.IsNullOrEmpty(lastNameValue) || !this.model.IsEnabledNameTextBox ? false : true;
                    this.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.FNAME] = string.Empty;
                    this.model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(
                        ColumnStringDeclarations.FNAME);
                }
                else if (this.model.IsFirstNameEnabled && this.model.IsLastNameEnabled)
                {
                    this.model.IsUnknownEnabled = true;
                }
            }
        }

        /// <summary>
        /// Enables SSN only while PR_NEGATIVE_SSN has no code; a code nulls PT_MAIN's SSN and
        /// raises its change. Removing the code re-enables the field but does not restore the
        /// earlier SSN.
        /// </summary>
        private void OnSSNPertinentChanged(object source, PropertyChangedEventArgs args)
        {
            using (var gate = this.model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();
                var value = Convert.ToString(this.model.Tables[TableStringDeclarations.PR_NEGATIVE_SSN][ColumnStringDeclarations.CODE]);
                this.model.IsSSNEnabled = string.IsNullOrEmpty(value) ? true : false;
                if (!this.model.IsSSNEnabled)
                {
                    this.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.SSN] = null;
                    this.model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(
                          ColumnStringDeclarations.SSN);
                }
            }
        }

        /// <summary>
        /// Unlike the other single-field handlers, this one sets IsAddressUnknown and the text-box
        /// flag in both directions, not only when a code appears.
        /// </summary>
        private void OnPatientHomeAddressPertinentChanged(object source, PropertyChangedEventArgs args)
        {
            using (var gate = this.model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();
                var value = Convert.ToString(this.model.Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_HOME_ADDRESS][ColumnStringDeclarations.CODE]);
                this.model.IsHomeAddressEnabled = string.IsNullOrEmpty(value);
                if (!this.model.IsHomeAddressEnabled)
                {
                    // A code marks the address unknown, locks the text box, and empties both
                    // address lines to string.Empty rather than null.
                    this.model.IsAddressUnknown = true;
                    this.model.IsHomeAddressTexBoxEnabled = false;
                    this.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.ADDR1] = string.Empty;
                    this.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.ADDR2] = string.Empty;
                    this.model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(
                          ColumnStringDeclarations.ADDR1);
                    this.model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(
                          ColumnStringDeclarations.ADDR2);
                }
                else if (this.model.IsHomeAddressEnabled)
                {
                    // Removing the code resets IsAddressUnknown to false, even if it was true
                    // before the code was chosen.
                    this.model.IsAddressUnknown = false;
                    this.model.IsHomeAddressTexBoxEnabled = true;
                }
            }
        }

        /// <summary>
        /// Follows the same pattern for the city: the flag is true only while the code is empty.
        /// </summary>
        private void OnPatientAddressCityPertinentChanged(object source, PropertyChangedEventArgs args)
        {
            using (var gate = this.model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();
                this.model.IsAddressCityEnabled = string.IsNullOrEmpty(Convert.ToString(this.model.Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_ADDRESS_CITY][ColumnStringDeclarations.CODE]));
                if (!this.model.IsAddressCityEnabled)
                {
                    // The CITY column is cleared and raised first, and the combo selection below
                    // is cleared afterwards.
                    this.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.CITY] = string.Empty;
                    this.model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(
                          ColumnStringDeclarations.CITY);
                    // ComboCity is reset only when both it and its Value are non-null, so an empty
                    // selection is left alone. Setting it to null can in turn reach
                    // OnComboCityChanged, which listens to ComboCity on the model.
                    if (this.model.ComboCity?.Value != null)
                    {
                        this.model.ComboCity = null;
                    }
                }
            }
        }

        /// <summary>
        /// Phone numbers live in CollectionPhone rather than in a PT_MAIN column, so a code clears
        /// the whole collection and nothing is raised on PT_MAIN.
        /// </summary>
        private void OnPatientPhonePertinentChanged(object source, PropertyChangedEventArgs args)
        {
            using (var gate = this.model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();
                var value = Convert.ToString(this.model.Tables[TableStringDeclarations.PR_NEGATIVE_PATIENTPHONENUMBER][ColumnStringDeclarations.CODE]);
                this.model.IsPatientPhoneNumberEnabled = string.IsNullOrEmpty(value) ? true : false;
                if (!this.model.IsPatientPhoneNumberEnabled)
                {
                    this.model.CollectionPhone.Clear();
                }
            }
        }

        /// <summary>
        /// A code nulls PT_MAIN's DOB and raises it, and DOB is the column that OnDOBChanged is
        /// registered on.
        /// </summary>
        private void OnDOBPertinentChanged(object source, PropertyChangedEventArgs args)
        {
            using (var gate = this.model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();
                var value = Convert.ToString(this.model.Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_DOB][ColumnStringDeclarations.CODE]);
                this.model.IsDOBEnabled = string.IsNullOrEmpty(value) ? true : false;
                if (!this.model.IsDOBEnabled)
                {
                    this.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.DOB] = null;
                    this.model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(
                         ColumnStringDeclarations.DOB);
                }
            }
        }

        /// <summary>
        /// A code nulls both the weight and its unit column and raises each one separately, so no
        /// unit is left without a weight.
        /// </summary>
        private void OnWeightPertinentChanged(object source, PropertyChangedEventArgs args)
        {
            using (var gate = this.model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();
                var value = Convert.ToString(this.model.Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_WEIGHT][ColumnStringDeclarations.CODE]);
                this.model.IsWeightEnabled = string.IsNullOrEmpty(value) ? true : false;
                if (!this.model.IsWeightEnabled)
                {
                    this.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.WEIGHT] = null;
                    this.model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(
                          ColumnStringDeclarations.WEIGHT);
                    this.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.WEIGHT_TYPEVALUE] = null;
                    this.model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(
                          ColumnStringDeclarations.WEIGHT_TYPEVALUE);
                }
            }
        }

        /// <summary>
        /// Runs for any PT_MAIN change. When PT_FROM_WEB reads as exactly the string "1", the
        /// change goes to importPatientDetailsOverwrite and PatientUpdated is not set here; any
        /// other value sets PatientUpdated.
        /// </summary>
        private void OnChanged(object source, PropertyChangedEventArgs args)
        {
            if (Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PT_FROM_WEB].ToSafeString() == "1")
            {
                importPatientDetailsOverwrite(source, args);
            }
            else
            {
                PatientUpdated = true;
            }

            // Highlighting is forwarded only for a patient record that has a chart model, and the
            // shared properties collection is passed on to OnChangeHighlightProperty.
            if (patientsDetails.IsPatient && model.ChartModel != null)
            {
                model.ChartModel.OnChangeHighlightProperty(source, args, properties);
            }
        }

        /// <summary>
        /// Registered only when PR_PTRACE exists. Race edits are highlighted, but unlike OnChanged
        /// they never set PatientUpdated.
        /// </summary>
        private void OnRaceChanged(object source, PropertyChangedEventArgs args)
        {
            if (patientsDetails.IsPatient && model.ChartModel != null)
            {
                model.ChartModel.OnChangeHighlightProperty(source, args, properties);
            }
        }
    }
}
