/*
 * Loads one patient's or relative's editable records into the patient details view model and sets
 * up the screen's behaviour. AttachModel pulls rows from patientInformationService into the shared
 * Tables dictionary. It then wraps each row in a TableDynamicModel on model.Tables, so the view
 * edits that same data. The enabled flags for name, DOB, weight, address and similar fields come
 * from the anonymous-name flag, the unknown-address flag and, when the service row turns them on,
 * per-field PR_NEGATIVE rows. blnIsLoad stays true through most of the load, and the PT_MAIN and
 * PT_RELATIVES rows are set back to Original near the end. A zip-popup callback is installed that
 * fills state, county, zip and city from the FIPS table, and a last step outside the trace scope
 * classifies the address country as domestic, Canadian or other international.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Data;
using pelsaZo.Data.Repositories;
using pelsaZo.Common;
using System.Windows;
using System.Windows.Controls;
using System.Web;
using System.Linq.Expressions;
using ValidationRules;

namespace pelsaZo.Application.Controllers
{
    public partial class PatientDetailsController : Controller
    {
        /// <summary>
        /// A null patientsDetails is replaced by a new PatientDetails, and its PTID, PRID and
        /// RelativeId then feed the loads below. The patientDetailsViewModel argument and the model
        /// field refer to the same object from the first lines on, so writes through either one
        /// reach the view.
        /// </summary>
        private void AttachModel(PatientDetailsViewModel patientDetailsViewModel, PatientDetails patientsDetails)
        {
            // The Tracer scope ends after the zip callback is installed; the country
            // classification at the end of the method runs outside it.
            using (new Tracer("PatientDetailsController-AttachModel"))
            {
                // blnIsLoad is set back to false just before the city combo is selected, so the
                // ComboCity assignment and every later run of the zip callback happen with it
                // false.
                blnIsLoad = true;
                model = patientDetailsViewModel;
                if (patientsDetails == null)
                {
                    patientsDetails = new PatientDetails();
                }
                // These tables, and allCounty further down, are held in fields because the zip
                // popup callback reads them each time the user picks a zip, long after this method
                // has returned.
                tb_Fips = OptiMobileContext.Current.TbfipsDataTable;
                tb_PrCity = OptiMobileContext.Current.AllTBPrCityDataTable;
                Tables[TableStringDeclarations.PT_MAIN] = patientInformationService.GetEditablePatientDetails(patientsDetails.PTID);
                SetMOLSTFieldVisibility();
                if (chartDetails != null)
                {
                    injuryAssessmentPerformed = patientInformationService.IsInjuryAssessmentPerformed(chartDetails.PRID);
                    // Gender and body type are recorded from PT_MAIN as it was loaded, before any
                    // write in this method touches the row; age in days is derived from the AGE,
                    // AGE_TYPE and DOB columns.
                    originalGender = Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.SEX].ToSafeString();
                    double? ageInDays = OptiMobileContext.GetDayFromPtMain(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.AGE], Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.AGE_TYPE].ToSafeString(), Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.DOB]);
                    originalBodyType = GetBodyType(originalGender, ageInDays);
                }
                Tables[TableStringDeclarations.PR_MAIN] = patientInformationService.GetEditablePatientDetailsPRMain(patientsDetails.PRID);
                Tables[TableStringDeclarations.PT_RELATIVES] = patientInformationService.GetEditablePatientRelative(patientsDetails.RelativeId);
                // Barrier, race and DNR rows are loaded only for patients, which is why the
                // multiple-selection properties further down sit under the same IsPatient check.
                if (patientsDetails.IsPatient)
                {
                    // Each of the three blocks follows one order: load the editable row, stamp the
                    // chart's PRID, call AcceptChanges, load the full value table into a field,
                    // write the filtered selection into the row, then wrap the row. Each
                    // full-table field is assigned just before its GetFiltered call.
                    Tables[TableStringDeclarations.PR_BARRIERS] = patientInformationService.GetEditableBarriersDetails(chartDetails.PRID);
                    Tables[TableStringDeclarations.PR_BARRIERS][ColumnStringDeclarations.PRID] = chartDetails.PRID;
                    Tables[TableStringDeclarations.PR_BARRIERS].AcceptChanges();
                    allBarriersToCareTable = patientInformationService.GetBarriersDetails(chartDetails.PRID);
                    Tables[TableStringDeclarations.PR_BARRIERS][ColumnStringDeclarations.CODE] = GetFilteredBarriers();
                    model.Tables[TableStringDeclarations.PR_BARRIERS] = new TableDynamicModel(Tables[TableStringDeclarations.PR_BARRIERS]);

                    Tables[TableStringDeclarations.PR_PTRACE] = patientInformationService.GetEditableRaceDetails(chartDetails.PRID);
                    Tables[TableStringDeclarations.PR_PTRACE][ColumnStringDeclarations.PRID] = chartDetails.PRID;
                    Tables[TableStringDeclarations.PR_PTRACE].AcceptChanges();
                    allRaceValueTable = patientInformationService.GetRaceDetails(chartDetails.PRID);
                    Tables[TableStringDeclarations.PR_PTRACE][ColumnStringDeclarations.RACE_ID] = GetFilteredRaces();
                    model.Tables[TableStringDeclarations.PR_PTRACE] = new TableDynamicModel(Tables[TableStringDeclarations.PR_PTRACE]);

                    Tables[TableStringDeclarations.PR_DNR] = patientInformationService.GetEditableDnrDetails(chartDetails.PRID);
                    Tables[TableStringDeclarations.PR_DNR][ColumnStringDeclarations.PRID] = chartDetails.PRID;
                    Tables[TableStringDeclarations.PR_DNR].AcceptChanges();
                    allDnrValueTable = patientInformationService.GetDnrDetails(chartDetails.PRID);
                    Tables[TableStringDeclarations.PR_DNR][ColumnStringDeclarations.ID] = GetFilteredDnr();
                    model.Tables[TableStringDeclarations.PR_DNR] = new TableDynamicModel(Tables[TableStringDeclarations.PR_DNR]);
                }
                // PR_PERTNEG on the service row decides whether the per-field negative rows are
                // used: a value of 1 gives true, and any other integer gives false.
                model.IsPRNEGATIVEApplied = Convert.ToInt32(_servicsTableRow[ColumnStringDeclarations.PR_PERTNEG]) == 1;
                if (model.IsPRNEGATIVEApplied)
                {
                    // Eight PR_NEGATIVE rows are fetched, one per element constant, each keyed by
                    // the chart's PRID and stamped and accepted like the rows above. Their CODE
                    // column is read further down: an empty CODE leaves the matching field
                    // editable, and any value locks it.
                    Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_LNAME] = patientInformationService.GetTableRow(TableStringDeclarations.PR_NEGATIVE, new Dictionary<string, object> { { "PRID", chartDetails.PRID }, { "ELEMENT", LASTNAME_ELEMENT } });
                    Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_LNAME][ColumnStringDeclarations.PRID] = chartDetails.PRID;
                    Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_LNAME].AcceptChanges();

                    Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_FNAME] = patientInformationService.GetTableRow(TableStringDeclarations.PR_NEGATIVE, new Dictionary<string, object> { { "PRID", chartDetails.PRID }, { "ELEMENT", FIRSTNAME_ELEMENT } });
                    Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_FNAME][ColumnStringDeclarations.PRID] = chartDetails.PRID;
                    Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_FNAME].AcceptChanges();

                    Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_DOB] = patientInformationService.GetTableRow(TableStringDeclarations.PR_NEGATIVE, new Dictionary<string, object> { { "PRID", chartDetails.PRID }, { "ELEMENT", DOB_ELEMENT } });
                    Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_DOB][ColumnStringDeclarations.PRID] = chartDetails.PRID;
                    Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_DOB].AcceptChanges();

                    Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_WEIGHT] = patientInformationService.GetTableRow(TableStringDeclarations.PR_NEGATIVE, new Dictionary<string, object> { { "PRID", chartDetails.PRID }, { "ELEMENT", WEIGHT_ELEMENT } });
                    Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_WEIGHT][ColumnStringDeclarations.PRID] = chartDetails.PRID;
                    Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_WEIGHT].AcceptChanges();

                    Tables[TableStringDeclarations.PR_NEGATIVE_SSN] = patientInformationService.GetTableRow(TableStringDeclarations.PR_NEGATIVE, new Dictionary<string, object> { { "PRID", chartDetails.PRID }, { "ELEMENT", SSN_ELEMENT } });
                    Tables[TableStringDeclarations.PR_NEGATIVE_SSN][ColumnStringDeclarations.PRID] = chartDetails.PRID;
                    Tables[TableStringDeclarations.PR_NEGATIVE_SSN].AcceptChanges();

                    Tables[TableStringDeclarations.PR_NEGATIVE_PATIENTPHONENUMBER] = patientInformationService.GetTableRow(TableStringDeclarations.PR_NEGATIVE, new Dictionary<string, object> { { "PRID", chartDetails.PRID }, { "ELEMENT", PATIENTPHONENUMBER_ELEMENT } });
                    Tables[TableStringDeclarations.PR_NEGATIVE_PATIENTPHONENUMBER][ColumnStringDeclarations.PRID] = chartDetails.PRID;
                    Tables[TableStringDeclarations.PR_NEGATIVE_PATIENTPHONENUMBER].AcceptChanges();

                    Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_HOME_ADDRESS] = patientInformationService.GetTableRow(TableStringDeclarations.PR_NEGATIVE, new Dictionary<string, object> { { "PRID", chartDetails.PRID }, { "ELEMENT", PATIENTADDRESS_ELEMENT } });
                    Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_HOME_ADDRESS][ColumnStringDeclarations.PRID] = chartDetails.PRID;
                    Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_HOME_ADDRESS].AcceptChanges();

                    Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_ADDRESS_CITY] = patientInformationService.GetTableRow(TableStringDeclarations.PR_NEGATIVE, new Dictionary<string, object> { { "PRID", chartDetails.PRID }, { "ELEMENT", PATIENTCITY_ELEMENT } });
                    Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_ADDRESS_CITY][ColumnStringDeclarations.PRID] = chartDetails.PRID;
                    Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_ADDRESS_CITY].AcceptChanges();
                }
                // The MOLST, email and phone rows are requested with a null id value; the email
                // and phone results are held in fields rather than in Tables.
                Tables[TableStringDeclarations.PR_PT_MOLST] = patientInformationService.GetTableRow(TableStringDeclarations.PR_PT_MOLST, new Dictionary<string, object>() { { ColumnStringDeclarations.SQL_PR_PT_MOLST_ID, null } });
                blankRowPrPTEMAIL = patientInformationService.GetTableRow(TableStringDeclarations.PR_PT_EMAIL, new Dictionary<string, object>() { { ColumnStringDeclarations.SQL_PR_PT_EMAIL_ID, null } });
                blankRowPrPTPHONE = patientInformationService.GetTableRow(TableStringDeclarations.PR_PT_PHONE, new Dictionary<string, object>() { { ColumnStringDeclarations.SQL_PR_PT_PHONE_ID, null } });
                blankRowPrPTPHONE["IsSaved"] = false;
                blankRowPrPTEMAIL["IsSaved"] = false;
                // TB_DATAPOINTS is requested with an empty filter dictionary.
                Tables[TableStringDeclarations.TB_DATAPOINTS] = patientInformationService.GetTableRow(TableStringDeclarations.TB_DATAPOINTS, new Dictionary<string, object>() { });
                // A missing HEIGHT_TYPE defaults to "in". Like the other load-time writes, this
                // happens before RowState is reset to Original further down.
                if (string.IsNullOrEmpty(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.HEIGHT_TYPE].ToSafeString()))
                {
                    Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.HEIGHT_TYPE] = "in";
                }
                // Runs after SetMOLSTFieldVisibility and after the PR_PT_MOLST row has been placed
                // in Tables.
                GetMOLSTDetails();

                // Email and phone lists are loaded for the chart's PRID and the patient's PTID
                // converted to decimal. The copy arrays record which items each list held at load
                // time; adding to or removing from the ObservableCollection later does not change
                // them.
                model.CollectionEmail = new ObservableCollection<EmailDetail>(patientInformationService.GetEmailInformation(chartDetails.PRID, patientsDetails.PTID.SafeConvert<decimal>()));
                copyOfCollectionEmail = new EmailDetail[model.CollectionEmail.Count];
                model.CollectionEmail.CopyTo(copyOfCollectionEmail, 0);
                model.SelectedEmailDetail = null;
                model.CollectionPhone = new ObservableCollection<PhoneDetails>(patientInformationService.GetPhoneInformation(chartDetails.PRID, patientsDetails.PTID.SafeConvert<decimal>()));
                copyOfCollectionPhone = new PhoneDetails[model.CollectionPhone.Count];
                model.CollectionPhone.CopyTo(copyOfCollectionPhone, 0);
                model.SelectedPhoneDetail = null;

                // The double-click commands reuse the open handlers but are built without a
                // can-execute predicate, unlike the open commands above them.
                model.NewEmailDetailsCommand = new RelayCommand<PatientDetailsViewModel>(NewEmailDetailsCommand);
                model.OpenEmailDetailsCommand = new RelayCommand<PatientDetailsViewModel>(OpenEmailDetailsCommand, CanOpenEmailDetailsCommand);
                model.MouseDoubleClickEmailCommand = new RelayCommand<PatientDetailsViewModel>(OpenEmailDetailsCommand);
                model.DeleteEmailDetailsCommand = new RelayCommand<PatientDetailsViewModel>(DeleteEmailDetailsCommand, CanDeleteEmailDetailsCommand);

                model.NewPhoneDetailsCommand = new RelayCommand<PatientDetailsViewModel>(NewPhoneDetailsCommand);
                model.OpenPhoneDetailsCommand = new RelayCommand<PatientDetailsViewModel>(OpenPhoneDetailsCommand, CanOpenPhoneDetailsCommand);
                model.MouseDoubleClickPhoneCommand = new RelayCommand<PatientDetailsViewModel>(OpenPhoneDetailsCommand);
                model.DeletePhoneDetailsCommand = new RelayCommand<PatientDetailsViewModel>(DeletePhoneDetailsCommand, CanDeletePhoneDetailsCommand);

                // These wrappers are created after HEIGHT_TYPE has been defaulted and before
                // FillLookUps and AddComboBoxProperty, which receive the view model that holds
                // them.
                model.Tables[TableStringDeclarations.PT_MAIN] = new TableDynamicModel(Tables[TableStringDeclarations.PT_MAIN]);
                model.Tables[TableStringDeclarations.PR_MAIN] = new TableDynamicModel(Tables[TableStringDeclarations.PR_MAIN]);
                model.Tables[TableStringDeclarations.PT_RELATIVES] = new TableDynamicModel(Tables[TableStringDeclarations.PT_RELATIVES]);

                // The PR_NEGATIVE wrappers are added only when those rows were loaded. The
                // enabled-flag logic below reads them from model.Tables under the same
                // IsPRNEGATIVEApplied condition.
                if (model.IsPRNEGATIVEApplied)
                {
                    model.Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_LNAME] = new TableDynamicModel(Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_LNAME]);
                    model.Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_FNAME] = new TableDynamicModel(Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_FNAME]);
                    model.Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_DOB] = new TableDynamicModel(Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_DOB]);
                    model.Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_WEIGHT] = new TableDynamicModel(Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_WEIGHT]);
                    model.Tables[TableStringDeclarations.PR_NEGATIVE_SSN] = new TableDynamicModel(Tables[TableStringDeclarations.PR_NEGATIVE_SSN]);
                    model.Tables[TableStringDeclarations.PR_NEGATIVE_PATIENTPHONENUMBER] = new TableDynamicModel(Tables[TableStringDeclarations.PR_NEGATIVE_PATIENTPHONENUMBER]);
                    model.Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_HOME_ADDRESS] = new TableDynamicModel(Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_HOME_ADDRESS]);
                    model.Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_ADDRESS_CITY] = new TableDynamicModel(Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_ADDRESS_CITY]);
                }
                // The whole county table, unfiltered, is kept for the zip callback, which matches
                // county rows by STATE and FIPS_CO.
                allCounty = patientInformationService.GetDataTable(TableStringDeclarations.TB_COUNTY, new Dictionary<string, object> { });

                FillLookUps(patientDetailsViewModel);
                AddComboBoxProperty(patientDetailsViewModel);

                if (patientsDetails.IsPatient)
                {
                    AddPropertyForMultipleSelection(patientDetailsViewModel.Tables, TableStringDeclarations.PR_BARRIERS, "COMM_BARVALUE", LookupStringDeclarations.BarriersToCare, ColumnStringDeclarations.CODE);
                    AddPropertyForMultipleSelection(patientDetailsViewModel.Tables, TableStringDeclarations.PR_PTRACE, "RACEVALUE", LookupStringDeclarations.Race, ColumnStringDeclarations.RACE_ID);
                    AddPropertyForMultipleSelection(patientDetailsViewModel.Tables, TableStringDeclarations.PR_DNR, "DNRVALUE", LookupStringDeclarations.DNR, ColumnStringDeclarations.ID);
                }
                AddProperty();
                // ANON equal to 1 marks the name as unknown. NameUnknownChecked or
                // NameUnknownUnchecked runs before the name enabled flags are computed, and that
                // computation is skipped entirely when the name is unknown.
                if (Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.ANON].GetDecimal() == 1)
                {
                    model.IsNameUnknown = true;
                    NameUnknownChecked();
                }
                else
                {
                    model.IsNameUnknown = false;
                    NameUnknownUnchecked();
                }
                if (!model.IsNameUnknown)
                {
                    // With negative rows on, a field is enabled only when its CODE is empty, and
                    // last name, first name and home address also need their text box flag.
                    // Example: an empty last-name CODE with IsEnabledNameTextBox true gives true;
                    // a CODE holding any value gives false.
                    if (model.IsPRNEGATIVEApplied)
                    {
                        string lastName = Convert.ToString(model.Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_LNAME][ColumnStringDeclarations.CODE]);
                        model.IsLastNameEnabled = string.IsNullOrEmpty(lastName) && model.IsEnabledNameTextBox;
                        string firstName = Convert.ToString(model.Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_FNAME][ColumnStringDeclarations.CODE]);
                        model.IsFirstNameEnabled = string.IsNullOrEmpty(firstName) && model.IsEnabledNameTextBox;
                        string dob = Convert.ToString(model.Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_DOB][ColumnStringDeclarations.CODE]);
                        model.IsDOBEnabled = string.IsNullOrEmpty(dob) ? true : false;
                        string weight = Convert.ToString(model.Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_WEIGHT][ColumnStringDeclarations.CODE]);
                        model.IsWeightEnabled = string.IsNullOrEmpty(weight) ? true : false;
                        string ssn = Convert.ToString(model.Tables[TableStringDeclarations.PR_NEGATIVE_SSN][ColumnStringDeclarations.CODE]);
                        model.IsSSNEnabled = string.IsNullOrEmpty(ssn) ? true : false;
                        string phoneNumber = Convert.ToString(model.Tables[TableStringDeclarations.PR_NEGATIVE_PATIENTPHONENUMBER][ColumnStringDeclarations.CODE]);
                        model.IsPatientPhoneNumberEnabled = string.IsNullOrEmpty(phoneNumber) ? true : false;
                        string homeAddress = Convert.ToString(model.Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_HOME_ADDRESS][ColumnStringDeclarations.CODE]);
                        model.IsHomeAddressEnabled = string.IsNullOrEmpty(homeAddress) && model.IsHomeAddressTexBoxEnabled;
                        // The text box flag is narrowed to match, so a declined home address also
                        // disables its text box.
                        model.IsHomeAddressTexBoxEnabled = model.IsHomeAddressEnabled;
                        string addressCity = Convert.ToString(model.Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_ADDRESS_CITY][ColumnStringDeclarations.CODE]);
                        model.IsAddressCityEnabled = string.IsNullOrEmpty(addressCity);
                    }
                    else
                    {
                        // Without negative rows, the name and home address fields follow their
                        // text box flags and the others are enabled. IsSSNEnabled and
                        // IsPatientPhoneNumberEnabled are not assigned in this branch and keep
                        // their current values.
                        model.IsLastNameEnabled = model.IsEnabledNameTextBox ? true : false;
                        model.IsFirstNameEnabled = model.IsEnabledNameTextBox ? true : false;
                        model.IsDOBEnabled = true;
                        model.IsWeightEnabled = true;
                        model.IsHomeAddressEnabled = model.IsHomeAddressTexBoxEnabled ? true : false;
                        model.IsHomeAddressTexBoxEnabled = model.IsHomeAddressEnabled;
                        model.IsAddressCityEnabled = true;
                    }

                    // If either name field ends up disabled, the unknown-name option is disabled
                    // as well; nothing in this method sets it back to true.
                    if (!model.IsFirstNameEnabled || !model.IsLastNameEnabled)
                    {
                        model.IsUnknownEnabled = false;
                    }
                }

                // This runs after the declined-field block, so for the home address the
                // unknown-address flag decides the final enabled state, except that a declined
                // home address stays locked.
                if (Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.UNK_ADDR].GetDecimal() == 1)
                {
                    model.IsAddressUnknown = true;
                    model.IsHomeAddressEnabled = false;
                    model.IsHomeAddressTexBoxEnabled = false;
                }
                else
                {
                    model.IsAddressUnknown = false;
                    // Example: with negative rows on and a non-empty home-address CODE this gives
                    // false. With negative rows off it gives true, whatever the text box flag was
                    // set to earlier.
                    model.IsHomeAddressEnabled = !model.IsPRNEGATIVEApplied || string.IsNullOrEmpty(Convert.ToString(model.Tables[TableStringDeclarations.PR_NEGATIVE_PATIENT_HOME_ADDRESS][ColumnStringDeclarations.CODE]));
                    model.IsHomeAddressTexBoxEnabled = model.IsHomeAddressEnabled;
                }

                // The same-residence option is shown only when the address is known.
                model.IsVisibleSameResidence = !model.IsAddressUnknown;
                model.CensusTractCommand = new RelayCommand<PatientDetailsViewModel>(GetCensusTract);
                model.SearchMOLST = new RelayCommand<PatientDetailsViewModel>(SearchMOLSTField);
                model.SaveCommand = new RelayCommand<PatientDetailsViewModel>(SavePatientDetails);
                model.CancelCommand = new RelayCommand<PatientDetailsViewModel>(CancelCommand);
                model.TransferAddressCommand = new RelayCommand<PatientDetailsViewModel>(TransferAddressCommand, CanTransferAddressCommand);
                model.ToggleCityDropDownVisibleCommand = new RelayCommand<PatientDetailsViewModel>(ToggleCityDropdownCommand);
                // Relative screens get their values from SetRelativeValues after all commands
                // exist.
                if (!patientsDetails.IsPatient)
                {
                    SetRelativeValues();
                }

                // The COUNTY lookup is cleared and refilled with counties filtered by the PT_MAIN
                // STATE, sorted by Display.
                model.Lookups["COUNTY"].Clear();
                model.Lookups["COUNTY"].AddRange(lookupService.GetFilteredLookupFor("County", Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.STATE]).OrderBy(l => l.Display));
                // A chart with PTID 0 takes its citizenship from the chart and gets weight type
                // "k". The row is written directly, so RaisePropertyChangedEvent is raised for the
                // matching VALUE properties on the wrapper.
                if (chartDetails != null && chartDetails.PTID == 0)
                {
                    Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.CITIZENSHIP] = chartDetails.CitizenOf;
                    model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent("CITIZENSHIPVALUE");
                    Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.WEIGHT_TYPE] = "k";
                    model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent("WEIGHT_TYPEVALUE");
                }
                blnIsLoad = false;
                // The city dropdown is shown only when the PT_MAIN CITY text equals the Value of
                // an entry in the all-city lookup; that entry then becomes ComboCity.
                var selectedCity = model.Lookups[LookupStringDeclarations.ALLCITYFROMTB_PRCITY].Cast<LookupValue>().FirstOrDefault(l => l.Value.Equals(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.CITY].ToSafeString()));
                model.IsCityDropDownVisible = selectedCity != null;
                if (selectedCity != null)
                {
                    model.ComboCity = selectedCity;
                }
                // Both rows start the edit session as Original, with the load-time defaults such
                // as height and weight type already written into them.
                Tables[TableStringDeclarations.PT_MAIN].RowState = TableRowState.Original;
                Tables[TableStringDeclarations.PT_RELATIVES].RowState = TableRowState.Original;
                // The listener is added only after the load writes and the RowState reset are
                // done.
                AddWeakEventListener();
                // model was set to this same view model at the top of the method, so the
                // callback's mixed use of patientDetailsViewModel and model reaches one object as
                // long as model is not reassigned.
                patientDetailsViewModel.UpdateZipCityFromPopupSelection = () =>
                {
                    string cityDisplay = null, stateSelected = null, countyDisplay = null;
                    // The popup Display is split on commas. With exactly three parts, such as
                    // "Springfield, Sangamon, IL 62701", the city comes from the selection's
                    // Value, the state is "IL" (the first word of the last part) and the county is
                    // "Sangamon". With four or more parts the county stays empty and is not used
                    // as a filter.
                    if (patientDetailsViewModel.PopupZipSelection != null && patientDetailsViewModel.PopupZipSelection.Display.Split(',') != null && patientDetailsViewModel.PopupZipSelection.Display.Split(',').Count() > 2)
                    {
                        countyDisplay = string.Empty;
                        var displayParts = model.PopupZipSelection.Display.Split(',');
                        cityDisplay = model.PopupZipSelection.Value.ToSafeString().Trim();
                        var state = displayParts[displayParts.Count() - 1].Trim();
                        if (state!=null && state.Split(' ').Count()>0)
                        { stateSelected = state.Split(' ')[0].ToString().Trim(); }
                      
                        if (displayParts.Count() == 3)
                        {
                            countyDisplay = displayParts[displayParts.Count() - 2].ToString().Replace(",", "").Trim();
                        }
                    }
                    
                    // The first FIPS row whose NAME and STATE_ABBR match case-insensitively, and
                    // whose CO_NAME matches when a county was parsed, drives everything below; if
                    // no row matches, the callback changes nothing.
                    var dr = tb_Fips.Rows.Cast<DataRow>().Where(r => r[ColumnStringDeclarations.NAME].ToSafeString().Equals(cityDisplay, StringComparison.InvariantCultureIgnoreCase) && r[ColumnStringDeclarations.STATE_ABBR].ToSafeString().Equals(stateSelected, StringComparison.InvariantCultureIgnoreCase) && (string.IsNullOrEmpty(countyDisplay) || r["CO_NAME"].ToSafeString().Equals(countyDisplay, StringComparison.InvariantCultureIgnoreCase))).FirstOrDefault();
                    if (dr != null)
                    {
                        // If the FIPS state is not in the state lookup, zip and city are left
                        // unchanged as well. The county is skipped for Canadian addresses and when
                        // no county row shares both the state and the FIPS_CO code.
                        var state = model.Lookups[LookupStringDeclarations.State.ToUpper()].Cast<LookupValue>().FirstOrDefault(l => l.Value != null && l.Value.Equals(dr[ColumnStringDeclarations.STATE_ABBR]));
                        if (state != null)
                        {
                            model.Tables[TableStringDeclarations.PT_MAIN].SetValue<LookupValue>("STATEVALUE", state);
                            var drCounty = allCounty.Rows.Cast<DataRow>().Where(r => r[ColumnStringDeclarations.STATE].Compare(state.Value) && r[ColumnStringDeclarations.FIPS_CO].Compare(dr[ColumnStringDeclarations.FIPS_CO])).FirstOrDefault();
                            if (drCounty != null && !model.IsCanadianAddress)
                            {
                                var lK_CO_NAME = model.Lookups[LookupStringDeclarations.County.ToUpper()].Cast<LookupValue>().FirstOrDefault(l => l.Value != null && l.Value.Equals(drCounty[ColumnStringDeclarations.ID]));
                                model.Tables[TableStringDeclarations.PT_MAIN].SetValue<LookupValue>("COUNTYVALUE", lK_CO_NAME);
                            }

                            // IsStopRaiseChange is raised only around the zip and city writes; the
                            // state and county writes above run without it.
                            Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = true;
                            // The zip already entered is kept when IsUserEnteredZipInSeletedRange
                            // accepts it against the FIPS row's ZIP_CODE and ZIP_CODE_RANGE.
                            // Otherwise the row's ZIP_CODE replaces it; both paths pass through
                            // ToFiveCharZip.
                            if (IsUserEnteredZipInSeletedRange(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.ZIP].GetDecimal().ToFiveCharZip(), dr[ColumnStringDeclarations.ZIP_CODE].GetDecimal().ToFiveCharZip(), dr[ColumnStringDeclarations.ZIP_CODE_RANGE].GetDecimal()))
                            {
                                string zip = Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.ZIP].ToFiveCharZip();
                                model.Tables[TableStringDeclarations.PT_MAIN].SetValue<string>(ColumnStringDeclarations.ZIP, zip);
                            }
                            else
                            {
                                model.Tables[TableStringDeclarations.PT_MAIN].SetValue<string>(ColumnStringDeclarations.ZIP, dr[ColumnStringDeclarations.ZIP_CODE].ToFiveCharZip());
                            }
                            model.Tables[TableStringDeclarations.PT_MAIN].SetValue<string>(ColumnStringDeclarations.CITY, dr[ColumnStringDeclarations.NAME].ToSafeString());
                            // Once a FIPS city has been applied, the city dropdown is hidden and
                            // its selection is cleared.
                            model.IsCityDropDownVisible = false;
                            model.ComboCity = null;
                            Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = false;
                        }
                    }
                };
            }
            // An unknown address disables the home address once more, repeating the rule applied
            // inside the trace scope.
            if (model.IsAddressUnknown)
            {
                model.IsHomeAddressEnabled = false;
                model.IsHomeAddressTexBoxEnabled = false;
            }
            else
            {
                // An existing record (non-empty SQL_PT_MAIN_ID) without a country is treated as
                // domestic, and its COUNTRY is left empty.
                if (string.IsNullOrEmpty(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.COUNTRY].ToSafeString()) && !string.IsNullOrEmpty(Tables[TableStringDeclarations.PT_MAIN]["SQL_PT_MAIN_ID"].ToSafeString()))
                {
                    model.IsInternationalAddress = false;
                }
                else if (string.IsNullOrEmpty(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.COUNTRY].ToSafeString()))
                {
                    // A new record without a country takes the service row's COUNTRY, or 1 when
                    // that is empty; IsInternationalAddress is not assigned on this path.
                    Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.COUNTRY] = string.IsNullOrEmpty(_servicsTableRow[ColumnStringDeclarations.COUNTRY].ToSafeString()) ? 1 : _servicsTableRow[ColumnStringDeclarations.COUNTRY];
                }
                else
                {
                    // Example: an empty service COUNTRY becomes 1, so a patient COUNTRY of 1 is
                    // domestic. A patient COUNTRY equal to CanadaCountryId and different from the
                    // service country runs CanadianAddress and is international; any other value
                    // runs NonCanadianAddress and is international.
                    var serviceCountry = string.IsNullOrEmpty(_servicsTableRow[ColumnStringDeclarations.COUNTRY].ToSafeString()) ? 1 : _servicsTableRow[ColumnStringDeclarations.COUNTRY];
                    if (Convert.ToInt32(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.COUNTRY]) == Convert.ToInt32(serviceCountry))
                    {
                        model.IsInternationalAddress = false;
                    }
                    else
                    {
                        if (Convert.ToInt32(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.COUNTRY]) == CanadaCountryId)
                        {
                            CanadianAddress();
                            model.IsInternationalAddress = true;
                        }
                        else
                        {
                            NonCanadianAddress();
                            model.IsInternationalAddress = true;
                        }
                    }
                }
            }
        }
    }
}
