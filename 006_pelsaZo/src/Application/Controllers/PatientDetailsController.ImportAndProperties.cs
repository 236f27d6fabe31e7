/*
 * Backs the patient details screen with change handlers and computed properties on the PT_MAIN
 * dynamic table. When a tracked field on an imported patient is edited, it compares the stored
 * import values with the current row and asks the user whether to overwrite them; if the user
 * declines, it writes the imported value back with change notification switched off. The
 * same-residence handler either copies a relative's address into the patient or clears it, then
 * raises notifications for every address field. The shared flags PatientUpdated,
 * sameResidenceChanged and the ImportPatientchangedDetails list carry the user's answer across
 * calls, so one answer can cover later edits. Other helpers register computed properties that map
 * stored codes to LookupValue entries and derive label visibility and enabled state from numeric
 * settings on the service row.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Services.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Data;

namespace pelsaZo.Application.Controllers
{
    public partial class PatientDetailsController : Controller
    {
        /// <summary>
        /// Handles a property change on the patient. Each time it runs, it reloads the import
        /// snapshot and counts how many fields differ from the current PT_MAIN row. Only then does
        /// it decide whether to prompt. Yes records the property and marks the patient as updated.
        /// No restores that one property from the snapshot. The return value is PatientUpdated,
        /// which holds across calls and also changes in onSameResidenceChanged.
        /// </summary>
        private bool importPatientDetailsOverwrite(object source, System.ComponentModel.PropertyChangedEventArgs args)
        {
            object PatientMatchDetails = null;
            int count = 0;

            // The snapshot is read again on every change, so the count below always compares
            // against what is stored now for this PTID rather than an earlier copy.
            ImportPtDetails = patientInformationService.GetImportPatientdetails(patientsDetails.PTID.GetDecimal());

            // Properties outside PatientRelatedDetails skip all of the logic below, and the method
            // only returns the current PatientUpdated flag.
            if (PatientRelatedDetails.Contains(args.PropertyName.ToSafeString()))
            {
                //Count how many fields are edited in Patient.
                for (int i = 0; i < ImportPtDetails.PropertyNames.Length; i++)
                {
                    // The original value from the import is compared with the live PT_MAIN column
                    // of the same name as text. Values that render to the same string therefore
                    // count as unchanged even if their types differ.
                    object ImportValue = ImportPtDetails.GetOriginalValue(ImportPtDetails.PropertyNames[i]);
                    PatientMatchDetails = Tables[TableStringDeclarations.PT_MAIN][ImportPtDetails.PropertyNames[i]];
                    if (ImportValue.ToSafeString() != PatientMatchDetails.ToSafeString())
                    {
                        count++;
                    }
                }

                //Gives the prompt message for the only field which is changed by the Field Medic based on the Command Center.
                //If more than one field is changed it gives prompt message only once and this occurrence is recorded with
                //the help of ImportPatientchangedDetails.
                if ((count == 1 && !ImportPatientchangedDetails.Contains(args.PropertyName.ToSafeString())) || (count > 1 && ImportPatientchangedDetails.Count==0))
                {
                    // The enclosing test only prompts in two cases. With count 1, it prompts if
                    // that property has not been recorded yet. With count 3, it prompts only if
                    // nothing has been recorded yet, so a second differing field gets no second
                    // prompt. Once the user has answered Yes, PatientUpdated is true and no prompt
                    // appears at all.
                    if (!PatientUpdated)
                    {
                        if (messageBoxService.ShowYesNo("Information", MessageDeclarations.ImportPatientOverwrite, CustomDialogIcon.Information) == CustomDialogResult.Yes)
                        {
                            // Adding the name only when it is absent keeps the list free of
                            // duplicates. PatientUpdated is also set only on that first add.
                            if (!ImportPatientchangedDetails.Contains(args.PropertyName.ToSafeString()))
                            {
                                ImportPatientchangedDetails.Add(args.PropertyName.ToSafeString());
                                PatientUpdated = true;
                            }
                        }
                        else
                        {
                            var currentValue = ImportPtDetails[args.PropertyName].ToSafeString();

                            //In order to avoid calling PropertyChnged event for each property while resetting.
                            //PropertyChnaged events are fired manually using RaisePropertyChanged for each property.
                            switch (args.PropertyName.ToSafeString())
                            {
                                // Each restore case follows the same order: suspend change
                                // raising, write the imported value, raise a single notification
                                // for that column, then resume. Resuming at the end of every case
                                // lets later user edits report changes normally again.
                                case ColumnStringDeclarations.FNAME:
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = true;
                                    Tables[TableStringDeclarations.PT_MAIN][args.PropertyName] = ImportPtDetails[args.PropertyName].ToSafeString();
                                    model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.FNAME);
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = false;
                                    count = 0; //In order to avoid popup message.
                                    break;

                                case ColumnStringDeclarations.LNAME:
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = true;
                                    Tables[TableStringDeclarations.PT_MAIN][args.PropertyName] = ImportPtDetails[args.PropertyName].ToSafeString();
                                    model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.LNAME);
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = false;
                                    count = 0; //In order to avoid popup message.
                                    break;

                                case ColumnStringDeclarations.MNAME:
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = true;
                                    Tables[TableStringDeclarations.PT_MAIN][args.PropertyName] = ImportPtDetails[args.PropertyName].ToSafeString();
                                    model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.MNAME);
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = false;
                                    count = 0; //In order to avoid popup message.
                                    break;

                                case ColumnStringDeclarations.ADDR1:
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = true;
                                    Tables[TableStringDeclarations.PT_MAIN][args.PropertyName] = ImportPtDetails[args.PropertyName].ToSafeString();
                                    model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.ADDR1);
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = false;
                                    count = 0; //In order to avoid popup message.
                                    break;

                                case ColumnStringDeclarations.ADDR2:
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = true;
                                    Tables[TableStringDeclarations.PT_MAIN][args.PropertyName] = ImportPtDetails[args.PropertyName].ToSafeString();
                                    model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.ADDR2);
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = false;
                                    count = 0; //In order to avoid popup message.
                                    break;
                                case ColumnStringDeclarations.ALT_HOME_RESIDENCE:
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = true;
                                    // The lookup list is cleared and reloaded from lookupService
                                    // before the value is written back. This way the restored code
                                    // is matched against a freshly loaded list.
                                    model.Lookups[LookupStringDeclarations.ALTHOMERESIDENCE.ToUpper()].Clear();
                                    model.Lookups[LookupStringDeclarations.ALTHOMERESIDENCE.ToUpper()].AddRange(lookupService.GetLookupFor(LookupStringDeclarations.ALTHOMERESIDENCE.ToUpper()));
                                    Tables[TableStringDeclarations.PT_MAIN][args.PropertyName] = ImportPtDetails[args.PropertyName].ToSafeString();
                                    model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.ALT_HOME_RESIDENCE);
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = false;
                                    count = 0; //In order to avoid popup message.
                                    break;
                                case ColumnStringDeclarations.AGE:
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = true;
                                    Tables[TableStringDeclarations.PT_MAIN][args.PropertyName] = ImportPtDetails[args.PropertyName].ToSafeString();
                                    model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.AGE);
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = false;
                                    count = 0; //In order to avoid popup message.
                                    break;

                                case ColumnStringDeclarations.DOB:
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = true;
                                    // DOB is assigned as the raw imported object rather than its
                                    // string form, so it keeps its type. STATE, COUNTY, COUNTRY,
                                    // ZIP and SEX are assigned the same way.
                                    Tables[TableStringDeclarations.PT_MAIN][args.PropertyName] = ImportPtDetails[args.PropertyName];
                                    model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.DOB);
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = false;
                                    count = 0; //In order to avoid popup message.
                                    break;

                                case ColumnStringDeclarations.SSN:
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = true;
                                    Tables[TableStringDeclarations.PT_MAIN][args.PropertyName] = ImportPtDetails[args.PropertyName].ToSafeString();
                                    model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.SSN);
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = false;
                                    count = 0; //In order to avoid popup message.
                                    break;
                                case ColumnStringDeclarations.STATE:
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = true;
                                    model.Lookups[LookupStringDeclarations.State.ToUpper()].Clear();
                                    model.Lookups[LookupStringDeclarations.State.ToUpper()].AddRange(lookupService.GetLookupFor(LookupStringDeclarations.State.ToUpper()));
                                    Tables[TableStringDeclarations.PT_MAIN][args.PropertyName] = ImportPtDetails[args.PropertyName];
                                    // Instead of raising a STATE notification, STATEVALUE is set
                                    // to the first lookup entry whose Value equals the imported
                                    // STATE, ignoring case. For example, an imported "tx" selects
                                    // an entry with Value "TX". If nothing matches, STATEVALUE is
                                    // set to null.
                                    model.Tables[TableStringDeclarations.PT_MAIN].SetValue("STATEVALUE", (model.Lookups[LookupStringDeclarations.State.ToUpper()].Cast<LookupValue>().FirstOrDefault(l => l.Value.ToSafeString().Equals(ImportPtDetails[ColumnStringDeclarations.STATE].ToSafeString(), StringComparison.InvariantCultureIgnoreCase))));
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = false;
                                    count = 0; //In order to avoid popup message.
                                    break;

                                case ColumnStringDeclarations.COUNTY:
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = true;
                                    model.Lookups[LookupStringDeclarations.County.ToUpper()].Clear();
                                    model.Lookups[LookupStringDeclarations.County.ToUpper()].AddRange(lookupService.GetLookupFor(LookupStringDeclarations.County.ToUpper()));
                                    Tables[TableStringDeclarations.PT_MAIN][args.PropertyName] = ImportPtDetails[args.PropertyName];
                                    model.Tables[TableStringDeclarations.PT_MAIN].SetValue("COUNTYVALUE", (model.Lookups[LookupStringDeclarations.County.ToUpper()].Cast<LookupValue>().FirstOrDefault(l => l.Value.ToSafeString().Equals(ImportPtDetails[ColumnStringDeclarations.COUNTY].ToSafeString(), StringComparison.InvariantCultureIgnoreCase))));
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = false;
                                    count = 0; //In order to avoid popup message.
                                    break;
                                case ColumnStringDeclarations.COUNTRY:
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = true;
                                    model.Lookups[LookupStringDeclarations.Country.ToUpper()].Clear();
                                    model.Lookups[LookupStringDeclarations.Country.ToUpper()].AddRange(lookupService.GetLookupFor(LookupStringDeclarations.Country.ToUpper()));
                                    Tables[TableStringDeclarations.PT_MAIN][args.PropertyName] = ImportPtDetails[args.PropertyName];
                                    model.Tables[TableStringDeclarations.PT_MAIN].SetValue("COUNTRYVALUE", (model.Lookups[LookupStringDeclarations.Country.ToUpper()].Cast<LookupValue>().FirstOrDefault(l => l.Value.ToSafeString().Equals(ImportPtDetails[ColumnStringDeclarations.COUNTRY].ToSafeString(), StringComparison.InvariantCultureIgnoreCase))));
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = false;
                                    break;
                                case ColumnStringDeclarations.CITY:
                                    var cityValue = model.Lookups[LookupStringDeclarations.ALLCITYFROMTB_PRCITY.ToUpper()].Cast<LookupValue>().FirstOrDefault(l => l.Value.ToSafeString().Equals(ImportPtDetails[ColumnStringDeclarations.CITY].ToSafeString(), StringComparison.InvariantCultureIgnoreCase));

                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = true;
                                    Tables[TableStringDeclarations.PT_MAIN][args.PropertyName] = ImportPtDetails[args.PropertyName].ToSafeString();
                                    model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.CITY);
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = false;
                                    break;

                                case ColumnStringDeclarations.ZIP:
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = true;
                                    Tables[TableStringDeclarations.PT_MAIN][args.PropertyName] = ImportPtDetails[args.PropertyName];
                                    model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.ZIP);
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = false;
                                    break;

                                case ColumnStringDeclarations.SEX:
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = true;
                                    model.Lookups[LookupStringDeclarations.Gender.ToUpper()].Clear();
                                    model.Lookups[LookupStringDeclarations.Gender.ToUpper()].AddRange(lookupService.GetLookupFor(LookupStringDeclarations.Gender.ToUpper()));
                                    Tables[TableStringDeclarations.PT_MAIN][args.PropertyName] = ImportPtDetails[args.PropertyName];
                                    model.Tables[TableStringDeclarations.PT_MAIN].SetValue("SEXVALUE", (model.Lookups[LookupStringDeclarations.Gender.ToUpper()].Cast<LookupValue>().FirstOrDefault(l => l.Value.ToSafeString().Equals(ImportPtDetails[ColumnStringDeclarations.SEX].ToSafeString(), StringComparison.InvariantCultureIgnoreCase))));
                                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = false;


                                    break;
                            }

                            // After a No, the flag is false again, so the next qualifying edit can
                            // prompt once more.
                            PatientUpdated = false;
                        }
                    }
                }
            }
            // The result is the shared flag, not only the outcome of this call. It can be true
            // from an earlier Yes or from onSameResidenceChanged.
            return PatientUpdated;

        }

        /// <summary>
        /// Reacts to the same-residence checkbox. For rows where PT_FROM_WEB is "1", it asks before
        /// overwriting unless an earlier Yes already covers it. For any other row, it applies the
        /// change directly. When the change is applied, the address is filled from
        /// relativesPatientDetails if the box is checked and cleared if it is not. Notifications
        /// are then raised so bound fields refresh.
        /// </summary>
        private void onSameResidenceChanged(object source, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // The gate comes from the chart model's state gate manager and is disposed by the
            // using block. With no ChartModel, the gate is null and the wait is skipped.
            using (StateBlockingGate gate = model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();
                //Bool Flag is handled, in order to avoid crash. Since
                //It was called twice, during scan and load field medic details.
                //1. Added Not equal to FM check in Tables, in order to avoid field medic and How Account Paid crash.
                if (Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PT_FROM_WEB].ToSafeString() == "1")
                {
                    //Confirmation box for Same As Body Residence, based on the CCMED's residence fields are loaded to Patient's.
                    if (!PatientUpdated && !sameResidenceChanged)
                    {
                        // A Yes is stored in the shared PatientUpdated flag. That also suppresses
                        // later overwrite prompts in importPatientDetailsOverwrite.
                        if (messageBoxService.ShowYesNo("Information", MessageDeclarations.ImportPatientOverwrite, CustomDialogIcon.Information) == CustomDialogResult.Yes)
                        {
                            PatientUpdated = true;
                        }
                        else
                        {
                            //Means user clicked No button.
                            PatientUpdated = false;
                            // While the checkbox is flipped back, sameResidenceChanged is true. If
                            // the flip raises this handler again, the nested call skips the
                            // prompt. Because PatientUpdated is false, that nested call also
                            // neither copies nor clears the address.
                            sameResidenceChanged = true;
                            Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = true;
                            // Toggling the box undoes the user's click, restoring the state it had
                            // before the declined change.
                            if (model.IsSameResidenceChecked)
                            {
                                model.IsSameResidenceChecked = false;
                            }
                            else
                            {
                                model.IsSameResidenceChecked = true;
                            }
                            Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = false;
                            sameResidenceChanged = false;
                        }
                    }
                }
                else //Loading field medic
                {
                    // Rows not marked "1" in PT_FROM_WEB never prompt. The flag is set to true and
                    // stays true after this call returns.
                    PatientUpdated = true;
                }
                if (PatientUpdated)
                {
                    if (model.IsSameResidenceChecked)
                    {
                        // With no relative details loaded, checking the box leaves the address
                        // columns as they are, but the notifications below are still raised.
                        if (relativesPatientDetails != null)
                        {
                            Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.COUNTRY] = relativesPatientDetails.Country;
                            Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.ADDR1] = relativesPatientDetails.Address1;
                            Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.ADDR2] = relativesPatientDetails.Address2;
                            Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.CITY] = relativesPatientDetails.City;
                            Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.STATE] = relativesPatientDetails.State;
                            // The relative's zip code is passed through ToFiveCharZip before it is
                            // stored.
                            Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.ZIP] = relativesPatientDetails.Zip.ToFiveCharZip();
                            Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.COUNTY] = relativesPatientDetails.County;

                        }
                    }
                    else
                    {
                        // Unchecking clears every address column to null. Country is the
                        // exception: it falls back to a default rather than being cleared.
                        Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.ADDR1] = null;
                        Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.ADDR2] = null;                        
                        Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.CITY] = null;
                        Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.STATE] = null;
                        Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.ZIP] = null;
                        Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.COUNTY] = null;
                        //Country Standard will be "1" (Since United States ID is 1).
                        Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.COUNTRY] = string.IsNullOrEmpty(_servicsTableRow[ColumnStringDeclarations.COUNTRY].ToSafeString()) ? (object)1 : _servicsTableRow[ColumnStringDeclarations.COUNTRY];
                        model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent("COUNTRYVALUE");
                    }

                    // The columns above were assigned directly, so each one and the derived
                    // STATEVALUE, COUNTYVALUE and COUNTRYVALUE properties are raised explicitly to
                    // refresh anything bound to them.
                    model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.ADDR1);
                    model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.ADDR2);
                    model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.CITY);
                    model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.STATE);
                    model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent("STATEVALUE");
                    model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.ZIP);
                    model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent(ColumnStringDeclarations.COUNTY);
                    model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent("COUNTYVALUE");
                    model.Tables[TableStringDeclarations.PT_MAIN].RaisePropertyChangedEvent("COUNTRYVALUE");
                    // The city selection is synced last, after CITY holds its final copied or
                    // cleared value.
                    SetCityComboSelectedItemIfExist(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.CITY].ToSafeString());

                }
            }
        }
        /// <summary>
        /// Short form that forwards to the full overload with null for dependentProperties and
        /// nullValue.
        /// </summary>
        protected void AddPropertyForMultipleSelection(TableDynamicList tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
        {
            AddPropertyForMultipleSelection(tables, tableName, propertyName, lookupType, lookupForProperty, null, null);
        }
        /// <summary>
        /// Registers an IEnumerable property on the named table that presents a delimited code
        /// string as a list of lookup entries. For example, if the stored text holds "A", "B" and
        /// an unknown "Z" joined by the delimiter, the getter returns the entries for A and B only.
        /// Setting that list back writes "A", the delimiter, then "B", so "Z" is dropped.
        /// </summary>
        protected void AddPropertyForMultipleSelection(TableDynamicList tables, string tableName, string propertyName, string lookupType, string lookupForProperty, string[] dependentProperties, object nullValue)
        {
            // Table and lookup keys are upper-cased before use. propertyName and lookupForProperty
            // are used exactly as given.
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();
            tables.GetValue<TableDynamicModel>(tableName).Property(propertyName, typeof(IEnumerable),
                     () =>
                     {
                         // The getter reads from the controller's Tables on every call, not from
                         // the tables argument. An empty or missing stored value yields an empty
                         // list.
                         string multiValue = Tables[tableName].Value<object>(lookupForProperty).ToSafeString();
                         if (string.IsNullOrEmpty(multiValue))
                             return new List<LookupValue>();
                         // Empty segments are removed and each code is trimmed before lookup.
                         // Codes with no matching entry are filtered out rather than returned as
                         // null.
                         return multiValue.Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries).Select(v => v.Trim())
                                                  .Select(v => model.Lookups[lookupType].FirstOrDefault(l => (l as LookupValue).Value.Compare(v))).Where(l => l != null).ToArray();
                     },
                     (s) =>
                     {
                         // A null list stores an empty string. Entries with a null Value are
                         // skipped before joining.
                         Tables[tableName][lookupForProperty] = s != null ? (s as IEnumerable).Cast<LookupValue>().Select(l => l.Value).Where(v => v != null).Select(v => v.ToString()).Join(StringDeclarations.StringDelimiter) : string.Empty;
                     });
        }
        /// <summary>
        /// Registers a LookupValue property on the table. The getter returns the first lookup entry
        /// whose Value compares equal to the stored code. Setting null leaves the stored code
        /// unchanged, because the column is written back with its own value. Unlike the
        /// multiple-selection helper, lookupType is used exactly as given, without upper-casing.
        /// </summary>
        private void AddPropertyForComboBox(TableDynamicList tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
        {
            tables[tableName].Property(propertyName, typeof(LookupValue),
                     () =>
                     {
                         return model.Lookups[lookupType].Where(l => (l as LookupValue).Value.Compare(Tables[tableName][lookupForProperty])).FirstOrDefault();
                     },
                     (s) =>
                     {
                         Tables[tableName][lookupForProperty] = s != null ? (s as LookupValue).Value : Tables[tableName][lookupForProperty];
                     });

        }

        /// <summary>
        /// Same getter as the private overload. Setting null stores nullValue instead of keeping
        /// the old code, so the caller decides what a cleared selection writes.
        /// </summary>
        protected void AddPropertyForComboBox(TableDynamicList tables, string tableName, string propertyName, string lookupType, string lookupForProperty, string[] dependentProperties, object nullValue)
        {
            tables[tableName].Property(propertyName, typeof(LookupValue),
                     () =>
                     {
                         return model.Lookups[lookupType].Where(l => (l as LookupValue).Value.Compare(Tables[tableName][lookupForProperty])).FirstOrDefault();

                     },
                     (s) =>
                     {
                         Tables[tableName][lookupForProperty] = s != null ? (s as LookupValue).Value : nullValue;
                     });
        }

        /// <summary>
        /// Registers read-only computed properties on PT_MAIN and sets the model's visibility
        /// flags, based on whether this is a patient and on settings from the service row. Settings
        /// are parsed as integers. Under isLabelVisible, 1 or 2 means visible; under
        /// isControlEnabled, only 1 means enabled. A missing or non-numeric setting parses to 0 and
        /// so hides or disables.
        /// </summary>
        private void AddProperty()
        {
            Func<string, bool> isLabelVisible = (p) =>
            {
                var settingVal = 0;
                // If TryParse fails, settingVal is 0, so a value such as "yes" counts as off.
                int.TryParse(_servicsTableRow[p].ToSafeString(), out settingVal);
                return settingVal == 1 || settingVal == 2;
            };
            Func<string, bool> isControlEnabled = (p) =>
            {
                var settingVal = 0;
                int.TryParse(_servicsTableRow[p].ToSafeString(), out settingVal);
                return settingVal == 1;
            };
            //Property for service.
            if (patientsDetails.IsPatient)
            {
                // The setters are empty lambdas, so these properties can only be read and always
                // reflect the service row at the moment they are read.
                model.Tables[TableStringDeclarations.PT_MAIN].Property<bool>("IsServicePatientLabelVisible",
                    () =>
                    {
                        return isLabelVisible(ColumnStringDeclarations.PR_PT_ID);
                    },
                    (s) => { });
                model.Tables[TableStringDeclarations.PT_MAIN].Property<bool>("IsPatientRunIdLabelVisible",
                    () =>
                    {
                        return isLabelVisible(ColumnStringDeclarations.PR_PTRUN_ID);
                    },
                    (s) => { });
                // An empty label setting falls back to the fixed text. Otherwise the label gets "
                // :" appended, so "Run No" becomes "Run No :".
                model.Tables[TableStringDeclarations.PT_MAIN].Property<string>("ServicePatientIdLabel",
                             () => { return string.IsNullOrEmpty(_servicsTableRow[ColumnStringDeclarations.PR_PT_ID_LABEL].ToSafeString()) ? "Service Patient Id :" : string.Format("{0} :", _servicsTableRow[ColumnStringDeclarations.PR_PT_ID_LABEL].ToSafeString()); },
                             (s) => { });
                model.Tables[TableStringDeclarations.PT_MAIN].Property<string>("PatientRunIdLabel",
                             () => { return string.IsNullOrEmpty(_servicsTableRow[ColumnStringDeclarations.PR_PTRUN_ID_LABEL].ToSafeString()) ? "Patient Run Id :" : string.Format("{0} :", _servicsTableRow[ColumnStringDeclarations.PR_PTRUN_ID_LABEL].ToSafeString()); },
                             (s) => { });

                // The triage color is shown only when both DP_TRIAGE and MASS_CAS are "1" after
                // trimming. If either is anything else, it is hidden.
                if (Tables[TableStringDeclarations.TB_DATAPOINTS]["DP_TRIAGE"].ToSafeString().Trim().Equals("1") && Tables[TableStringDeclarations.PR_MAIN]["MASS_CAS"].ToSafeString().Trim().Equals("1"))
                {
                    model.IsTriageColorVisible = true;
                }
                else
                {
                    model.IsTriageColorVisible = false;
                }
                if (_servicsTableRow["PR_PTRESIDENT"].ToSafeString().Trim().Equals("1"))
                {
                    model.IsResidentVisible = true;
                }
                else
                {
                    model.IsResidentVisible = false;
                }
                // The patient and non-patient branches set these three flags to opposite values:
                // patients hide relatives and show the transfer address and patient fields.
                model.IsRelativeVisible = false;
                model.IsTransferAddressVisible = true;
                model.IsPatientFieldVisible = true;
            }
            else
            {
                //Patient Id and Run Id
                model.Tables[TableStringDeclarations.PT_MAIN].Property<bool>("IsServicePatientLabelVisible",
                    () =>
                    {
                        // For non-patients, both label properties are registered to always return
                        // false, so the patient-related settings are never consulted.
                        return false;
                    },
                    (s) => { });
                model.Tables[TableStringDeclarations.PT_MAIN].Property<bool>("IsPatientRunIdLabelVisible",
                    () =>
                    {
                        return false;
                    },
                    (s) => { });
                model.IsRelativeVisible = true;
                model.IsTransferAddressVisible = false;
                model.IsPatientFieldVisible = false;
            }
            // These enabled-state properties are registered for both patients and non-patients,
            // and each becomes true only when its setting parses to exactly 1.
            model.Tables[TableStringDeclarations.PT_MAIN].Property<bool>("IsBloodTypeEnabled", () => { return isControlEnabled(ColumnStringDeclarations.PR_PTBLOOD_TYPE); }, (s) => { });
            model.Tables[TableStringDeclarations.PT_MAIN].Property<bool>("IsCitizenEnabled", () => { return isControlEnabled(ColumnStringDeclarations.PR_PTCITIZENSHIP); }, (s) => { });
            model.Tables[TableStringDeclarations.PT_MAIN].Property<bool>("IsDriverLicense", () => { return isControlEnabled("PR_PTDRIVERS_LICENSE"); }, (s) => { });
        }
    }
}
