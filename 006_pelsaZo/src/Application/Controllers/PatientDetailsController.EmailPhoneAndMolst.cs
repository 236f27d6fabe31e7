/*
 * Supports the patient details screen by building delimiter-joined ID strings from the chosen
 * barrier, race and DNR tables, and by adding, editing and deleting a patient's email addresses
 * and phone numbers. It also manages the MOLST selection and looks up the census tract for the
 * patient's address. Email and phone edits use a shared blank TableRow that is cleared, seeded and
 * accepted, then handed to a dialog controller made by a factory delegate; the result is read back
 * from the same row after ShowNewWindow returns, using the IsSaved column and RowState. The MOLST
 * flow shares lookupForSearch, lookupToSave and originalLookupToSave between SearchMOLSTField and
 * SaveMOLSTDetails: the search snapshots the current selection, and the save deletes that snapshot
 * and inserts the new list. Lookups, relative checkboxes and PT_RELATIVES columns are filled from
 * and written back to model.Tables.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;


using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;

namespace pelsaZo.Application.Controllers
{
    public partial class PatientDetailsController : Controller
    {
        #region Code from PatientDetailsController

        /// <summary>
        /// Set the filtered Barriers from the control
        /// </summary>
        private string GetFilteredBarriers()
        {
            // Rebuilt from scratch on each call and also cached in filterBarriers; every CODE is
            // followed by the delimiter, so codes A and B give "A" + delimiter + "B" + delimiter.
            // A null or empty table yields an empty string.
            this.filterBarriers = string.Empty;
            if (this.allBarriersToCareTable != null)
            {
                foreach (DataRow value in this.allBarriersToCareTable.Rows)
                {
                    this.filterBarriers += value[ColumnStringDeclarations.CODE].ToSafeString() + StringDeclarations.StringDelimiter;
                }
            }

            return this.filterBarriers;
        }

        /// <summary>
        /// Set the filtered Races and Ethinicity from the control
        /// </summary>
        private string GetFilteredRaces()
        {
            // Same pattern as GetFilteredBarriers, but it joins RACE_ID values and caches them in
            // filterRaceValue; a null table gives an empty string.
            this.filterRaceValue = string.Empty;
            if (this.allRaceValueTable != null)
            {
                foreach (DataRow value in this.allRaceValueTable.Rows)
                {
                    this.filterRaceValue += value[ColumnStringDeclarations.RACE_ID].ToSafeString() + StringDeclarations.StringDelimiter;
                }
            }

            return this.filterRaceValue;
        }

        /// <summary>
        /// Set the filtered DNR from the control
        /// </summary>
        private string GetFilteredDnr()
        {
            // Same pattern again, joining the ID column into filterDnrValue, with a delimiter
            // after every value.
            this.filterDnrValue = string.Empty;
            if (this.allDnrValueTable != null)
            {
                foreach (DataRow value in this.allDnrValueTable.Rows)
                {
                    this.filterDnrValue += value[ColumnStringDeclarations.ID].ToSafeString() + StringDeclarations.StringDelimiter;
                }
            }

            return this.filterDnrValue;
        }

        /// <summary>
        /// Procedure to clear the values in the TableRow
        /// </summary>
        private void ClearRow(TableRow tableRow)
        {
            // Blanks every property of the row, IsSaved included, so a value left by an earlier
            // dialog cannot make the next New or Open think the user saved.
            for (int i = 0; i < tableRow.PropertyNames.Count(); i++)
            {
                tableRow[tableRow.PropertyNames[i]] = string.Empty;
            }

            // The row is marked New and then accepted, so any state a dialog sets afterwards can
            // be compared with this baseline.
            tableRow.RowState = TableRowState.New;
            tableRow.AcceptChanges();
        }

        /// <summary>
        /// Activates the creation of the email details command
        /// </summary>
        /// <param name="patientDetailsViewModel">patient detals object</param>
        private void NewEmailDetailsCommand(PatientDetailsViewModel patientDetailsViewModel)
        {
            // The blank email row is shared by New and Open, so it must be cleared before reuse.
            this.ClearRow(this.blankRowPrPTEMAIL);

            // PRID and PTID are seeded before AcceptChanges, so these keys belong to the baseline
            // and only edits made in the dialog change RowState.
            this.blankRowPrPTEMAIL[ColumnStringDeclarations.PRID] = this.chartDetails.PRID;
            this.blankRowPrPTEMAIL[ColumnStringDeclarations.PTID] = this.patientsDetails.PTID;
            this.blankRowPrPTEMAIL.AcceptChanges();

            // The dialog controller is bound to the row itself; the dialog's results come back
            // through this row, not through a return value.
            this.emailInformationController = this.lazyEmailInformationController(this.blankRowPrPTEMAIL);
            this.emailInformationController.ShowNewWindow(this.parentWindow, "Email Information - New");

            // A new email is added only when the dialog marked IsSaved as "True" and the row left
            // Unchanged; cancelling or closing without edits adds nothing. IsSaved is not reset
            // here, but ClearRow blanks it on the next call.
            if (this.blankRowPrPTEMAIL["IsSaved"].ToSafeString() == "True" && this.blankRowPrPTEMAIL.RowState != TableRowState.Unchanged)
            {
                // EmailTypeValue is null when EMAIL_TYPE is empty. EmailType gets the Display of
                // the first lookup entry whose Value prints the same as the stored type, so a
                // stored 2 matches an entry with Value "2"; with no match, ?. leaves EmailType
                // null.
                EmailDetail newEmailDetail = new EmailDetail
                {
                    Prid = this.chartDetails.PRID,
                    Ptid = this.patientsDetails.PTID,
                    EmailAddress = this.blankRowPrPTEMAIL["EMAIL"].ToSafeString(),
                    EmailTypeValue = !string.IsNullOrEmpty(this.blankRowPrPTEMAIL[ColumnStringDeclarations.EMAIL_TYPE].ToSafeString()) ? (decimal?)this.blankRowPrPTEMAIL[ColumnStringDeclarations.EMAIL_TYPE].SafeConvert<decimal>() : (decimal?)null,
                    EmailType = (this.model.Lookups[LookupStringDeclarations.EMAILTYPE].Where(o => ((o as LookupValue).Value.ToSafeString() == this.blankRowPrPTEMAIL[ColumnStringDeclarations.EMAIL_TYPE].ToSafeString())).FirstOrDefault() as LookupValue)?.Display
                };

                // Only the in-memory collection changes here; nothing is written to the service by
                // this method.
                this.model.CollectionEmail.Add(newEmailDetail);
            }
        }

        /// <summary>
        /// Determines whether this instance [can open email details command] and return the value.
        /// </summary>
        /// <param name="patientDetailsViewModel">patient details object</param>
        /// <returns>
        ///   <c>true</c> if this instance [can open email details command]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanOpenEmailDetailsCommand(PatientDetailsViewModel patientDetailsViewModel)
        {
            // Open is allowed only while exactly one email row is selected; a multi-selection
            // disables it even if SelectedEmailDetail is set.
            return this.model.SelectedEmailDetail != null
                && this.model.SelectedEmailEnumerable.Count() == 1;
        }
        /// <summary>
        /// Activates the search command for the MOLST field
        /// </summary>
        /// <param name="patientDetailsViewModel">patient details object</param>
        private void SearchMOLSTField(PatientDetailsViewModel patientDetailsViewModel)
        {
            // When the MOLST row is already Updated, the lists from the earlier unsaved search are
            // kept, so a second search continues from those edits. Otherwise fresh copies are
            // taken from the model.
            if (this.Tables[TableStringDeclarations.PR_PT_MOLST].RowState != TableRowState.Updated)
            {
                this.lookupForSearch = new ObservableCollection<object>(this.model.SearchMOLSTDetails);
                this.lookupToSave = new ObservableCollection<object>(this.model.MOLSTDetails);
            }

            // The current selection is snapshotted into a separate array before the dialog runs;
            // the array keeps the pre-dialog items even if the dialog adds to or removes from
            // lookupToSave.
            this.originalLookupToSave = new object[this.lookupToSave.Count];

            this.lookupToSave.CopyTo(this.originalLookupToSave, 0);

            // The search dialog edits lookupToSave in place; only an explicit true result counts,
            // so null or false leaves the text and row state unchanged.
            bool? result = this.lazySearchController(this.lookupForSearch, this.lookupToSave).ShowWindow(this.parentWindow, "MOLST - Search", false, false);

            if (result.HasValue && result.Value == true && this.lookupToSave != null)
            {
                // The text is rebuilt from names joined by "; ", so names A and B give "A; B". The
                // Updated state is set inside the loop, so an empty selection leaves MOLSTText
                // null and RowState as it was.
                this.model.MOLSTText = null;
                string modified = string.Empty;

                foreach (PMHX lookup in this.lookupToSave)
                {
                    if (string.IsNullOrEmpty(modified))
                    {
                        modified = lookup.Name.ToSafeString();
                    }
                    else
                    {
                        modified = modified + "; " + lookup.Name.ToSafeString();
                    }

                    this.model.MOLSTText = modified.ToSafeString();
                    this.Tables[TableStringDeclarations.PR_PT_MOLST].RowState = TableRowState.Updated;
                }
            }
        }

        /// <summary>
        /// Save the MOLST changes in PRPTMOLST table
        /// </summary>
        /// <param name="originalRecord">original value</param>
        /// <param name="modifiedRecord">modified value</param>
        private void SaveMOLSTDetails(object[] originalRecord, ObservableCollection<object> modifiedRecord)
        {
            // The PTID is copied from PT_MAIN into both the MOLST row and chartDetails before any
            // service call, because InsertMOLST below reads chartDetails.PTID.
            this.Tables[TableStringDeclarations.PR_PT_MOLST][ColumnStringDeclarations.PTID] = this.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID];
            this.chartDetails.PTID = this.Tables[TableStringDeclarations.PR_PT_MOLST][ColumnStringDeclarations.PTID].GetDecimal();
            this.Tables[TableStringDeclarations.PR_PT_MOLST].RowState = TableRowState.Updated;

            using (new Tracer("PatientDetailsController-SaveMOLSTDetails"))
            {
                // Both branches do the same thing: delete every original entry by its Icd9Id, then
                // insert every modified entry by name for the chart's PRID and PTID. Unchanged
                // entries are therefore deleted and inserted again rather than kept.
                if (originalRecord != null && modifiedRecord != null)
                {
                    foreach (PMHX lookup in originalRecord)
                    {
                        this.patientInformationService.DeleteMOLST(lookup.Icd9Id);
                    }

                    foreach (PMHX lookup in modifiedRecord)
                    {
                        this.patientInformationService.InsertMOLST(this.chartDetails.PRID, this.chartDetails.PTID, lookup.Name);
                    }
                }
                else
                {
                    foreach (PMHX lookup in originalRecord)
                    {
                        this.patientInformationService.DeleteMOLST(lookup.Icd9Id);
                    }

                    foreach (PMHX lookup in modifiedRecord)
                    {
                        this.patientInformationService.InsertMOLST(this.chartDetails.PRID, this.chartDetails.PTID, lookup.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Get all MOLST details
        /// </summary>
        private void GetMOLSTDetails()
        {
            // Loads the saved MOLST entries for the chart PRID and the patient's PTID from
            // PT_MAIN, builds the display text from them, and takes the searchable list from the
            // service.
            this.model.MOLSTDetails = this.patientInformationService.GetMOLSTDetails(this.chartDetails.PRID, this.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID].GetDecimal());
            this.model.MOLSTText = this.SetMOLSTText(this.model.MOLSTDetails);
            this.model.SearchMOLSTDetails = this.patientInformationService.MOLSTSearchDetails;
        }

        /// <summary>
        /// Get the dignosis details and return the entire encounter description
        /// </summary>
        /// <param name="modifiedRecord">modified dignosis record</param>
        /// <returns>encounter description</returns>
        private string SetMOLSTText(ObservableCollection<PMHX> modifiedRecord)
        {
            // The text built here uses Scode plus Name joined by ";", unlike SearchMOLSTField,
            // which joins only names with "; "; entries (S1, A) and (S2, B) give "S1 A;S2 B". An
            // empty collection returns an empty string.
            using (new Tracer("FollowupController-SetDignosisText"))
            {
                var encounterDescription = string.Empty;

                foreach (var pmhx in modifiedRecord)
                {
                    string provider = pmhx.Scode + " " + pmhx.Name;
                    if (string.IsNullOrEmpty(encounterDescription))
                    {
                        encounterDescription = provider;
                    }
                    else
                    {
                        encounterDescription = encounterDescription + ";" + provider;
                    }
                }
                return encounterDescription;
            }
        }

        /// <summary>
        /// Gets the census tract.
        /// </summary>
        /// <param name="patientDetailsViewModel">The patient details view model.</param>
        private void GetCensusTract(PatientDetailsViewModel patientDetailsViewModel)
        {
            // Reads the five address parts from the PT_MAIN row, asks meldaRel.Communications for
            // a tract, and stores the result in CENSUS_TRACT.
            string censusTract = null;
            try
            {
                string address = this.model.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.ADDR1].ToSafeString();
                string addr2 = this.model.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.ADDR2].ToSafeString();
                string city = this.model.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.CITY].ToSafeString();
                string state = this.model.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.STATE].ToSafeString();
                string zip = this.model.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.ZIP].ToSafeString();
                censusTract = meldaRel.Communications.GetCensusTract(address, addr2, city, state, zip);
                this.model.Tables[TableStringDeclarations.PT_MAIN].SetValue(ColumnStringDeclarations.CENSUS_TRACT, censusTract);
            }
            catch (Exception ex)
            {
                // Any exception is handled here and not rethrown: the cursor goes back to default,
                // CENSUS_TRACT is cleared to null, and the exception message is shown as
                // information.
                Cursor.Current = Cursors.Default;
                this.model.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.CENSUS_TRACT] = null;
                this.messageBoxService.ShowOk(StringDeclarations.Information, ex.Message, CustomDialogIcon.Information);
            }
        }

        /// <summary>
        /// Opens the email information command.
        /// </summary>
        /// <param name="patientDetailsViewModel">patient details object</param>
        private void OpenEmailDetailsCommand(PatientDetailsViewModel patientDetailsViewModel)
        {
            // Does nothing without a selection. The selected email's type and address are loaded
            // into the cleared row and accepted, so they form the baseline for the dialog.
            if (this.model.SelectedEmailDetail != null)
            {
                this.ClearRow(this.blankRowPrPTEMAIL);

                this.blankRowPrPTEMAIL[ColumnStringDeclarations.EMAIL_TYPE] = this.model.SelectedEmailDetail.EmailTypeValue;
                this.blankRowPrPTEMAIL["EMAIL"] = this.model.SelectedEmailDetail.EmailAddress;

                this.blankRowPrPTEMAIL.AcceptChanges();

                this.emailInformationController = this.lazyEmailInformationController(this.blankRowPrPTEMAIL);
                this.emailInformationController.ShowNewWindow(this.parentWindow, "Email Information - Open/Edit");

                // Edits are applied only when IsSaved is "True" and RowState is exactly Updated,
                // which is stricter than the != Unchanged check used for New. The selected object
                // is updated in place, so the list shows the change without adding or removing an
                // item.
                if (this.blankRowPrPTEMAIL["IsSaved"].ToSafeString() == "True" && this.blankRowPrPTEMAIL.RowState == TableRowState.Updated)
                {
                    this.model.SelectedEmailDetail.EmailAddress = this.blankRowPrPTEMAIL["EMAIL"].ToSafeString();
                    this.model.SelectedEmailDetail.EmailTypeValue = !string.IsNullOrEmpty(this.blankRowPrPTEMAIL[ColumnStringDeclarations.EMAIL_TYPE].ToSafeString()) ? (decimal?)this.blankRowPrPTEMAIL[ColumnStringDeclarations.EMAIL_TYPE].SafeConvert<decimal>() : (decimal?)null;
                    this.model.SelectedEmailDetail.EmailType = (this.model.Lookups[LookupStringDeclarations.EMAILTYPE].Where(o => ((o as LookupValue).Value.ToSafeString() == this.blankRowPrPTEMAIL[ColumnStringDeclarations.EMAIL_TYPE].ToSafeString())).FirstOrDefault() as LookupValue)?.Display;
                }
            }
        }

        /// <summary>
        /// Deletes the email information command.
        /// </summary>
        /// <param name="patientDetailsViewModel">patient details object</param>
        private void DeleteEmailDetailsCommand(PatientDetailsViewModel patientDetailsViewModel)
        {
            // Removal needs a selection and an explicit Yes; any other answer keeps the entry.
            if (this.model.SelectedEmailDetail != null && this.messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation,
                    MessageDeclarations.DeleteRecordMessage, CustomDialogIcon.Information, StringDeclarations.Yes, StringDeclarations.No) == CustomDialogResult.Yes)
            {
                this.model.CollectionEmail.Remove(this.model.SelectedEmailDetail);
            }
        }

        /// <summary>
        /// Determines whether this instance [can delete email details command] and return the value.
        /// </summary>
        /// <param name="patientDetailsViewModel">patient details object</param>
        /// <returns>
        ///   <c>true</c> if this instance [can delete email details command]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanDeleteEmailDetailsCommand(PatientDetailsViewModel patientDetailsViewModel)
        {
            // Same rule as CanOpenEmailDetailsCommand: exactly one selected email.
            return this.model.SelectedEmailDetail != null
                && this.model.SelectedEmailEnumerable.Count() == 1;
        }

        /// <summary>
        /// Activates the creation of the phone details command
        /// </summary>
        /// <param name="patientDetailsViewModel">patient details object</param>
        private void NewPhoneDetailsCommand(PatientDetailsViewModel patientDetailsViewModel)
        {
            // Mirrors NewEmailDetailsCommand for phones, with PHONE_NUMBER as the value and
            // NEMSIS3 as the phone type column.
            this.ClearRow(this.blankRowPrPTPHONE);

            this.blankRowPrPTPHONE[ColumnStringDeclarations.PRID] = this.chartDetails.PRID;
            this.blankRowPrPTPHONE[ColumnStringDeclarations.PTID] = this.patientsDetails.PTID;
            this.blankRowPrPTPHONE.AcceptChanges();

            this.phoneInformationController = this.lazyPhoneInformationController(this.blankRowPrPTPHONE);
            this.phoneInformationController.ShowNewWindow(this.parentWindow, "Phone Information - New");

            // The same IsSaved and RowState gate as for email decides whether a phone entry is
            // created.
            if (this.blankRowPrPTPHONE["IsSaved"].ToSafeString() == "True" && this.blankRowPrPTPHONE.RowState != TableRowState.Unchanged)
            {
                PhoneDetails newPhoneDetail = new PhoneDetails
                {
                    Prid = this.chartDetails.PRID,
                    Ptid = this.patientsDetails.PTID,
                    PhoneNumber = this.blankRowPrPTPHONE["PHONE_NUMBER"].ToSafeString(),
                    PhoneTypeValue = !string.IsNullOrEmpty(this.blankRowPrPTPHONE[ColumnStringDeclarations.NEMSIS3].ToSafeString()) ? (decimal?)this.blankRowPrPTPHONE[ColumnStringDeclarations.NEMSIS3].SafeConvert<decimal>() : (decimal?)null,
                    PhoneNumberType = (this.model.Lookups[LookupStringDeclarations.PHONENUMBERTYPE].Where(o => ((o as LookupValue).Value.ToSafeString() == this.blankRowPrPTPHONE[ColumnStringDeclarations.NEMSIS3].ToSafeString())).FirstOrDefault() as LookupValue)?.Display
                };

                this.model.CollectionPhone.Add(newPhoneDetail);
                // Unlike the email path, IsSaved is reset to false right after adding.
                this.blankRowPrPTPHONE["IsSaved"] = false;
            }
        }

        /// <summary>
        /// Determines whether this instance [can open phone details command]
        /// </summary>
        /// <param name="patientDetailsViewModel">patient details object</param>
        /// <returns>
        ///   <c>true</c> if this instance [can open phone details command]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanOpenPhoneDetailsCommand(PatientDetailsViewModel patientDetailsViewModel)
        {
            // Phone open is enabled only with exactly one selected phone row.
            return this.model.SelectedPhoneDetail != null
                && this.model.SelectedPhoneEnumerable.Count() == 1;
        }

        /// <summary>
        /// Opens the phone details command.
        /// </summary>
        /// <param name="patientDetailsViewModel">patient details object</param>
        private void OpenPhoneDetailsCommand(PatientDetailsViewModel patientDetailsViewModel)
        {
            // Prefills the cleared phone row from the selection and accepts it, so only edits made
            // in the dialog can move RowState to Updated.
            if (this.model.SelectedPhoneDetail != null)
            {
                this.ClearRow(this.blankRowPrPTPHONE);

                this.blankRowPrPTPHONE[ColumnStringDeclarations.NEMSIS3] = this.model.SelectedPhoneDetail.PhoneTypeValue;
                this.blankRowPrPTPHONE["PHONE_NUMBER"] = this.model.SelectedPhoneDetail.PhoneNumber;

                this.blankRowPrPTPHONE.AcceptChanges();

                this.phoneInformationController = this.lazyPhoneInformationController(this.blankRowPrPTPHONE);
                this.phoneInformationController.ShowNewWindow(this.parentWindow, "Phone Information - Open/Edit");
                // Applies the dialog's number and type to the selected phone object in place, only
                // when the dialog saved and the row is Updated.
                if (this.blankRowPrPTPHONE["IsSaved"].ToSafeString() == "True" && this.blankRowPrPTPHONE.RowState == TableRowState.Updated)
                {
                    this.model.SelectedPhoneDetail.PhoneNumber = this.blankRowPrPTPHONE["PHONE_NUMBER"].ToSafeString();
                    this.model.SelectedPhoneDetail.PhoneTypeValue = !string.IsNullOrEmpty(this.blankRowPrPTPHONE[ColumnStringDeclarations.NEMSIS3].ToSafeString()) ? (decimal?)this.blankRowPrPTPHONE[ColumnStringDeclarations.NEMSIS3].SafeConvert<decimal>() : (decimal?)null;
                    this.model.SelectedPhoneDetail.PhoneNumberType = (this.model.Lookups[LookupStringDeclarations.PHONENUMBERTYPE].Where(o => ((o as LookupValue).Value.ToSafeString() == this.blankRowPrPTPHONE[ColumnStringDeclarations.NEMSIS3].ToSafeString())).FirstOrDefault() as LookupValue)?.Display;
                }
            }
        }

        /// <summary>
        /// Deletes the phone information command.
        /// </summary>
        /// <param name="patientDetailsViewModel">patient details  object</param>
        private void DeletePhoneDetailsCommand(PatientDetailsViewModel patientDetailsViewModel)
        {
            // Phone deletion also needs a selection and a confirmed Yes.
            if (this.model.SelectedPhoneDetail != null && this.messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation,
                    MessageDeclarations.DeleteRecordMessage, CustomDialogIcon.Information, StringDeclarations.Yes, StringDeclarations.No) == CustomDialogResult.Yes)
            {
                this.model.CollectionPhone.Remove(this.model.SelectedPhoneDetail);
            }
        }

        /// <summary>
        /// Determines whether this instance [can delete phone details command] and return the value.
        /// </summary>
        /// <param name="patientDetailsViewModel">patient details object</param>
        /// <returns>
        ///   <c>true</c> if this instance [can delete phone details command]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanDeletePhoneDetailsCommand(PatientDetailsViewModel patientDetailsViewModel)
        {
            // Same exactly-one-selection rule as for opening a phone.
            return this.model.SelectedPhoneDetail != null
                && this.model.SelectedPhoneEnumerable.Count() == 1;
        }

        /// <summary>
        /// Activates the visibility of the MOLST field
        /// </summary>
        private void SetMOLSTFieldVisibility()
        {
            // The whole REGION table is read with no filter parameters; the flag starts false and
            // becomes true if any row has REGION_ID "73".
            DataTable dt = patientInformationService.GetDataTable("REGION", new Dictionary<string, object>());

            this.model.IsMOLSTVisible = false;

            foreach (DataRow row in dt.Rows)
            {
                if (row["REGION_ID"].ToSafeString() == "73")
                {
                    this.model.IsMOLSTVisible = true;
                }
            }
        }

        /// <summary>
        /// Set the Relative Values
        /// </summary>
        private void SetRelativeValues()
        {
            // Only an existing patient (non-null PTID) reads the saved flags; any non-zero decimal
            // counts as checked, so 1 or 2 give true and 0 gives false. A new patient starts with
            // both boxes unchecked.
            if (this.patientsDetails.PTID != null)
            {
                this.model.IsSameResidenceChecked = this.Tables[TableStringDeclarations.PT_RELATIVES][ColumnStringDeclarations.SAME_RESIDENCE].GetDecimal() == 0 ? false : true;
                this.model.IsNextInKinChecked = this.Tables[TableStringDeclarations.PT_RELATIVES][ColumnStringDeclarations.NOK].GetDecimal() == 0 ? false : true;

                // Only a positive ReversedRelationship is looked up; the first RELATIONSHIP entry
                // whose Value equals it as a decimal is stored, and null is stored when none
                // matches.
                if (this.patientsDetails.ReversedRelationship > 0)
                {
                    // Sets reversed relationship item for Relative if not null
                    LookupValue selectedReversedRelationship = model.Lookups[LookupStringDeclarations.RELATIONSHIP].Cast<LookupValue>().FirstOrDefault(l => l.Value.GetDecimal() == this.patientsDetails.ReversedRelationship);
                    this.model.Tables[TableStringDeclarations.PT_RELATIVES].SetValue("RELATIONSHIPVALUE", selectedReversedRelationship);
                }
            }
            else
            {
                this.model.IsSameResidenceChecked = false;
                this.model.IsNextInKinChecked = false;
            }
        }

        /// <summary>
        /// Fill the look up dropdown
        /// </summary>
        private void FillLookUps(PatientDetailsViewModel patientDetailsViewModel)
        {
            using (new Tracer("PatientDetailsController-FillLookUps"))
            {
                // HEIGHTUNIT gets two fixed entries before the service lookups run, so an entry
                // under the same key in LookupsRequired would replace it.
                this.model.Lookups[LookupStringDeclarations.HEIGHTUNIT] = new ObservableCollection<object> 
                           {
                                new LookupValue { Display = "in", Value = "in" },
                                new LookupValue { Display = "cm", Value = "cm" }
                           };

                // Each required lookup is stored under its upper-cased key and loaded from the
                // lookup service using its upper-cased value.
                this.LookupsRequired.ForEach(l => this.model.Lookups[l.Key.ToUpper()] = new ObservableCollection<object>(this.lookupService.GetLookupFor(l.Value.ToUpper())));
                // This lookup is reset to an empty collection on every call.
                this.model.Lookups[LookupStringDeclarations.ALLMULTICITYFROMTB_FIPS] = new ObservableCollection<object>();
            }
        }

        /// <summary>
        /// Prepare and fill the relative information
        /// </summary>
        private void FillRelativeInformation()
        {
            using (new Tracer("PatientDetailsController-FillRelativeInformation"))
            {
                //end user does not have ability to set the patient as relative to self so pt_relatives.ptid = pt_relatives.related_ptid of pt_main.ptid
                this.Tables[TableStringDeclarations.PT_RELATIVES][ColumnStringDeclarations.NOK] = this.model.IsNextInKinChecked ? 1 : 0;
                this.Tables[TableStringDeclarations.PT_RELATIVES][ColumnStringDeclarations.PTID] = this.patientsDetails.ParentPtid;
                this.Tables[TableStringDeclarations.PT_RELATIVES][ColumnStringDeclarations.RELATED_PTID] = this.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID];
                // An empty RELATED_TYPE is stored as null; any other value is stored in its string
                // form.
                this.Tables[TableStringDeclarations.PT_RELATIVES][ColumnStringDeclarations.RELATED_TYPE] = !string.IsNullOrEmpty(this.Tables[TableStringDeclarations.PT_RELATIVES][ColumnStringDeclarations.RELATED_TYPE].ToSafeString()) ? this.Tables[TableStringDeclarations.PT_RELATIVES][ColumnStringDeclarations.RELATED_TYPE].ToString() : null;
                this.Tables[TableStringDeclarations.PT_RELATIVES][ColumnStringDeclarations.SAME_RESIDENCE] = this.model.IsSameResidenceChecked ? 1 : 0;
                // PT_FROM_WEB is always written as 0 here.
                this.Tables[TableStringDeclarations.PT_RELATIVES][ColumnStringDeclarations.PT_FROM_WEB] = 0;
            }
        }
        #endregion
    }
}
