/*
 * Writes the patient-detail edits held in the controller's row tables and model back through
 * patientInformationService, and checks single fields before a save. Email and phone lists are
 * reconciled against snapshot copies: snapshot entries missing from the current collection are
 * deleted, entries with id 0 are inserted and entries with a positive id are updated. Barrier,
 * race and DNR selections arrive as one delimited string in a shared row and are diffed against an
 * old array and a table of stored rows. Phone, race and DNR saves also copy a first value into the
 * PT_MAIN row and resave it after reloading its SQL key. Cancel closes the model, asking first
 * only when the main or relatives row is marked updated.
 */
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Application.Views;
using pelsaZo.Application.Views.ValidationRules;
using pelsaZo.RESTService;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Net.Http;
using pelsaZo.Library;
using Funq;
using System.Net.Http.Headers;
namespace pelsaZo.Application.Controllers
{
    public partial class PatientDetailsController : Controller
    {
        #region Save Methods
        /// <summary>
        /// Runs in three passes: deletions, then inserts, then updates. blankRowPrPTEMAIL is one
        /// shared row reused for every item, so it is cleared before each fill to stop a previous
        /// item's columns leaking into the next save.
        /// </summary>
        private void SaveEmailDetails()
        {
            // If either the snapshot or the current collection is null, nothing is deleted,
            // inserted or updated.
            if (copyOfCollectionEmail != null && model.CollectionEmail != null)
            {
                foreach (var item in copyOfCollectionEmail)
                {
                    // A count of zero means the snapshot id no longer appears in the current list.
                    // For example, snapshot ids {5, 7} and current ids {5, 0} delete only 7.
                    if (model.CollectionEmail.Count(o => o.EmailDetailsId == item.EmailDetailsId) == 0)
                    {
                        patientInformationService.DeleteEmailDetails(item.EmailDetailsId);
                    }
                }
                // Id 0 marks an address added in the view. Its PTID comes from the PT_MAIN row and
                // its PRID from chartDetails, not from the item.
                foreach (var emailDetail in model.CollectionEmail.Where(o => o.EmailDetailsId == 0))
                {
                    ClearRow(blankRowPrPTEMAIL);
                    blankRowPrPTEMAIL[ColumnStringDeclarations.PTID] = Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID];
                    blankRowPrPTEMAIL[ColumnStringDeclarations.PRID] = chartDetails.PRID;
                    blankRowPrPTEMAIL["EMAIL"] = emailDetail.EmailAddress;
                    blankRowPrPTEMAIL[ColumnStringDeclarations.EMAIL_TYPE] = emailDetail.EmailTypeValue;
                    // The key column is null for inserts. For updates below, it carries the
                    // existing id; its name is also passed to SavePatientDetails as the key.
                    blankRowPrPTEMAIL[ColumnStringDeclarations.SQL_PR_PT_EMAIL_ID] = null;
                    // The sequence is requested once per new row inside the loop, after any
                    // earlier rows in the same loop have already been saved.
                    blankRowPrPTEMAIL[ColumnStringDeclarations.SEQ] = patientInformationService.GetMaxEmailIdSeq(chartDetails.PRID, Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID].SafeConvert<decimal>());
                    patientInformationService.SavePatientDetails(blankRowPrPTEMAIL, ColumnStringDeclarations.SQL_PR_PT_EMAIL_ID, TableStringDeclarations.PR_PT_EMAIL);
                }
                // Existing entries keep their own PTID and PRID from the item rather than taking
                // the current chart's values.
                foreach (var emailDetail in model.CollectionEmail.Where(o => o.EmailDetailsId > 0))
                {
                    ClearRow(blankRowPrPTEMAIL);
                    blankRowPrPTEMAIL[ColumnStringDeclarations.PTID] = emailDetail.Ptid;
                    blankRowPrPTEMAIL[ColumnStringDeclarations.PRID] = emailDetail.Prid;
                    blankRowPrPTEMAIL["EMAIL"] = emailDetail.EmailAddress;
                    blankRowPrPTEMAIL[ColumnStringDeclarations.EMAIL_TYPE] = emailDetail.EmailTypeValue;
                    blankRowPrPTEMAIL[ColumnStringDeclarations.SQL_PR_PT_EMAIL_ID] = emailDetail.EmailDetailsId;
                    Dictionary<string, object> emailParameters = new Dictionary<string, object>();
                    emailParameters.Add(ColumnStringDeclarations.SQL_PR_PT_EMAIL_ID, emailDetail.EmailDetailsId);
                    // The stored row is read back by its id, so an update writes the sequence the
                    // database already holds instead of a new one.
                    TableRow emailRow = patientInformationService.GetTableRow(TableStringDeclarations.PR_PT_EMAIL, emailParameters);
                    blankRowPrPTEMAIL[ColumnStringDeclarations.SEQ] = emailRow.Value(ColumnStringDeclarations.SEQ);
                    patientInformationService.SavePatientDetails(blankRowPrPTEMAIL, ColumnStringDeclarations.SQL_PR_PT_EMAIL_ID, TableStringDeclarations.PR_PT_EMAIL);
                }
            }
        }
        /// <summary>
        /// Reconciles phone rows the same way as emails. Then, whether or not the collections were
        /// present, it rebuilds the PT_MAIN phone field from the stored phone rows.
        /// </summary>
        private void SavePhoneDetails()
        {
            if (copyOfCollectionPhone != null && model.CollectionPhone != null)
            {
                foreach (var item in copyOfCollectionPhone)
                {
                    if (model.CollectionPhone.Count(o => o.PhoneDetailsId == item.PhoneDetailsId) == 0)
                    {
                        patientInformationService.DeletePhoneDetails(item.PhoneDetailsId);
                    }
                }
                foreach (var phonedetail in model.CollectionPhone.Where(o => o.PhoneDetailsId == 0))
                {
                    ClearRow(blankRowPrPTPHONE);
                    blankRowPrPTPHONE[ColumnStringDeclarations.PTID] = Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID];
                    blankRowPrPTPHONE[ColumnStringDeclarations.PRID] = chartDetails.PRID;
                    // The phone type goes into the NEMSIS3 column, and a null number becomes the
                    // ToSafeString result rather than null.
                    blankRowPrPTPHONE["PHONE_NUMBER"] = phonedetail.PhoneNumber.ToSafeString();
                    blankRowPrPTPHONE[ColumnStringDeclarations.NEMSIS3] = phonedetail.PhoneTypeValue;
                    blankRowPrPTPHONE[ColumnStringDeclarations.SQL_PR_PT_PHONE_ID] = null;
                    // For phones, the next sequence is stored in the ID column; emails use SEQ
                    // instead.
                    blankRowPrPTPHONE[ColumnStringDeclarations.ID] = patientInformationService.GetMaxphoneNumberSeq(chartDetails.PRID, Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID].SafeConvert<decimal>());
                    patientInformationService.SavePatientDetails(blankRowPrPTPHONE, ColumnStringDeclarations.SQL_PR_PT_PHONE_ID, TableStringDeclarations.PR_PT_PHONE);
                }
                foreach (var phonedetail in model.CollectionPhone.Where(o => o.PhoneDetailsId > 0))
                {
                    ClearRow(blankRowPrPTPHONE);
                    blankRowPrPTPHONE[ColumnStringDeclarations.PTID] = phonedetail.Ptid;
                    blankRowPrPTPHONE[ColumnStringDeclarations.PRID] = phonedetail.Prid;
                    blankRowPrPTPHONE["PHONE_NUMBER"] = phonedetail.PhoneNumber.ToSafeString();
                    blankRowPrPTPHONE[ColumnStringDeclarations.NEMSIS3] = phonedetail.PhoneTypeValue;
                    blankRowPrPTPHONE[ColumnStringDeclarations.SQL_PR_PT_PHONE_ID] = phonedetail.PhoneDetailsId;
                    // As with email updates, phone updates write the stored sequence back, so the
                    // ID column keeps its value.
                    blankRowPrPTPHONE[ColumnStringDeclarations.ID] = phonedetail.PhoneDetailsSeq;
                    patientInformationService.SavePatientDetails(blankRowPrPTPHONE, ColumnStringDeclarations.SQL_PR_PT_PHONE_ID, TableStringDeclarations.PR_PT_PHONE);
                }
            }

            // This part runs outside the null guard above. Convert.ToDecimal requires PTID to hold
            // a convertible value.
            decimal ptid = Convert.ToDecimal(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID]);
            DataTable phoneTable = patientInformationService.GetPhoneInformationDetails(ptid);
            string firstPhone = string.Empty;
            string delimitedString = null;
            // Appends each stored number followed by the delimiter. With rows "555", "" and "777"
            // and delimiter D, the result is "555DD777D"; splitting with RemoveEmptyEntries gives
            // ["555", "777"], so the first phone is "555".
            foreach (DataRow rowPH in phoneTable.Rows)
            {
                delimitedString = delimitedString + rowPH["PHONE_NUMBER"].ToSafeString() + StringDeclarations.StringDelimiter;
            }
            // delimitedString stays null only when no phone rows exist; PT_MAIN is then left
            // unchanged. If every stored number is empty, firstPhone is null and PHONE is cleared.
            if (delimitedString != null)
            {
                firstPhone = delimitedString.Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PHONE] = firstPhone != null ? firstPhone.ToSafeString() : null;
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("PTID", Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID]);
                // The stored PT_MAIN row is fetched by PTID so its SQL_PT_MAIN_ID can be copied
                // into the in-memory row before the save keyed on that column.
                TableRow tableRow = patientInformationService.GetTableRow("PT_MAIN", parameters);
                Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.SQL_PT_MAIN_ID] = tableRow.Value("SQL_PT_MAIN_ID").ToSafeString();
                patientInformationService.SavePatientDetails(Tables[TableStringDeclarations.PT_MAIN], ColumnStringDeclarations.SQL_PT_MAIN_ID, TableStringDeclarations.PT_MAIN, ColumnStringDeclarations.PTID);
            }
        }
        /// <summary>
        /// The PR_BARRIERS row's CODE column holds the current selection as a delimited string.
        /// Stored rows not in it are deleted, and codes absent from oldBarriers are inserted.
        /// </summary>
        private void SaveBarrierDetails(string[] oldBarriers)
        {
            string[] barriers = null;
            // PRID is set before the guard, so the shared row is updated even when nothing is
            // saved.
            Tables[TableStringDeclarations.PR_BARRIERS][ColumnStringDeclarations.PRID] = chartDetails.PRID;
            barriers = Tables[TableStringDeclarations.PR_BARRIERS][ColumnStringDeclarations.CODE].ToSafeString().Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            if (barriers != null && allBarriersToCareTable != null && Tables[TableStringDeclarations.PR_BARRIERS] != null && oldBarriers != null)
            {
                // Each stored barrier whose CODE is not selected is deleted through the shared
                // row. For example, stored codes A and B with selection "A" delete B's SQL id.
                foreach (DataRow item in allBarriersToCareTable.Rows)
                {
                    if (!barriers.Contains(item[ColumnStringDeclarations.CODE].ToSafeString()))
                    {
                        Tables[TableStringDeclarations.PR_BARRIERS][ColumnStringDeclarations.SQL_PR_BARRIERS_ID] = item[ColumnStringDeclarations.SQL_PR_BARRIERS_ID];
                        patientInformationService.DeleteBarriers(Tables[TableStringDeclarations.PR_BARRIERS]);
                    }
                }
                // Only codes that were not in oldBarriers are inserted. For example, old {A} and
                // current {A, C} insert C once.
                foreach (var item in barriers)
                {
                    if (!oldBarriers.Contains(item))
                    {
                        // CODE is overwritten per insert, so after the loop the shared row holds
                        // the last inserted code instead of the delimited list, and its SQL id
                        // holds the last deleted row's id.
                        Tables[TableStringDeclarations.PR_BARRIERS][ColumnStringDeclarations.CODE] = item;
                        patientInformationService.InsertBarriers(Tables[TableStringDeclarations.PR_BARRIERS]);
                    }
                }
            }
        }
        /// <summary>
        /// Same delete-then-insert diff as barriers, keyed on RACE_ID. Between the two passes, the
        /// first selected race is written to PT_MAIN and that row is resaved.
        /// </summary>
        private void SaveRaceDetails(string[] oldRacevalue)
        {
            string[] RaceValue = null;
            Tables[TableStringDeclarations.PR_PTRACE][ColumnStringDeclarations.PRID] = chartDetails.PRID;
            RaceValue = Tables[TableStringDeclarations.PR_PTRACE][ColumnStringDeclarations.RACE_ID].ToSafeString().Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            if (RaceValue != null && allRaceValueTable != null && Tables[TableStringDeclarations.PR_PTRACE] != null && oldRacevalue != null)
            {
                foreach (DataRow item in allRaceValueTable.Rows)
                {
                    if (!RaceValue.Contains(item[ColumnStringDeclarations.RACE_ID].ToSafeString()))
                    {
                        Tables[TableStringDeclarations.PR_PTRACE][ColumnStringDeclarations.SQL_PR_PT_RACE_ID] = item[ColumnStringDeclarations.SQL_PR_PT_RACE_ID];
                        patientInformationService.DeleteRaces(Tables[TableStringDeclarations.PR_PTRACE]);
                    }
                }
                string firstRace = string.Empty;
                // An empty selection yields null here, which clears the PT_MAIN RACE field.
                firstRace = RaceValue.FirstOrDefault();
                Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.RACE] = firstRace != null ? firstRace.ToSafeString() : null;
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("PTID", Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID]);
                TableRow tableRow = patientInformationService.GetTableRow("PT_MAIN", parameters);
                Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.SQL_PT_MAIN_ID] = tableRow.Value("SQL_PT_MAIN_ID").ToSafeString();
                patientInformationService.SavePatientDetails(Tables[TableStringDeclarations.PT_MAIN], ColumnStringDeclarations.SQL_PT_MAIN_ID, TableStringDeclarations.PT_MAIN, ColumnStringDeclarations.PTID);
                // New races are inserted only after PT_MAIN has been saved; RACE_ID on the shared
                // row ends holding the last inserted value.
                foreach (var item in RaceValue)
                {
                    if (!oldRacevalue.Contains(item))
                    {
                        Tables[TableStringDeclarations.PR_PTRACE][ColumnStringDeclarations.RACE_ID] = item;
                        patientInformationService.InsertRaces(Tables[TableStringDeclarations.PR_PTRACE]);
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors SaveRaceDetails for DNR entries. The selection is read from the ID column, and
        /// the first entry is copied to the PT_MAIN DNR field.
        /// </summary>
        private void SaveDnrDetails(string[] oldDnrvalue)
        {
            string[] DnrValue = null;
            Tables[TableStringDeclarations.PR_DNR][ColumnStringDeclarations.PRID] = chartDetails.PRID;
            DnrValue = Tables[TableStringDeclarations.PR_DNR][ColumnStringDeclarations.ID].ToSafeString().Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            if (DnrValue != null && allDnrValueTable != null && Tables[TableStringDeclarations.PR_DNR] != null && oldDnrvalue != null)
            {
                foreach (DataRow item in allDnrValueTable.Rows)
                {
                    if (!DnrValue.Contains(item[ColumnStringDeclarations.ID].ToSafeString()))
                    {
                        Tables[TableStringDeclarations.PR_DNR][ColumnStringDeclarations.SQL_PR_DNR_ID] = item[ColumnStringDeclarations.SQL_PR_DNR_ID];
                        patientInformationService.DeleteDnr(Tables[TableStringDeclarations.PR_DNR]);
                    }
                }
                string firstDnr = string.Empty;
                // An empty selection gives null, so the PT_MAIN DNR field is cleared.
                firstDnr = DnrValue.FirstOrDefault();
                Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.DNR] = firstDnr != null ? firstDnr.ToSafeString() : null;
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("PTID", Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID]);
                TableRow tableRow = patientInformationService.GetTableRow("PT_MAIN", parameters);
                Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.SQL_PT_MAIN_ID] = tableRow.Value("SQL_PT_MAIN_ID").ToSafeString();
                patientInformationService.SavePatientDetails(Tables[TableStringDeclarations.PT_MAIN], ColumnStringDeclarations.SQL_PT_MAIN_ID, TableStringDeclarations.PT_MAIN, ColumnStringDeclarations.PTID);
                foreach (var item in DnrValue)
                {
                    if (!oldDnrvalue.Contains(item))
                    {
                        Tables[TableStringDeclarations.PR_DNR][ColumnStringDeclarations.ID] = item;
                        patientInformationService.InsertDnr(Tables[TableStringDeclarations.PR_DNR]);
                    }
                }
            }
        }
        /// <summary>
        /// Fails when exactly one of AGE and AGE_TYPE is empty. Both empty or both filled pass.
        /// This check reads model.Tables, while the saves above use Tables.
        /// </summary>
        private bool ValidAge()
        {
            bool isValid = true;
            string ageValue = model.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.AGE].ToSafeString();
            string AgeType = model.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.AGE_TYPE].ToSafeString();
            if ((!string.IsNullOrEmpty(ageValue) && string.IsNullOrEmpty(AgeType)) || (string.IsNullOrEmpty(ageValue) && !string.IsNullOrEmpty(AgeType)))
            {
                messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.MissingAgeInfo, CustomDialogIcon.Warning);
                isValid = false;
            }
            return isValid;
        }

        /// <summary>
        /// Returns true, after showing a message, when more than one race is selected and any of
        /// them contains NOTAPPLICABLE_RACE. A single selection never triggers it. It also sets
        /// PRID on the shared race row.
        /// </summary>
        private bool ValidRaceDetails()
        {
            bool result = false;
            string[] RaceValue = null;
            Tables[TableStringDeclarations.PR_PTRACE][ColumnStringDeclarations.PRID] = chartDetails.PRID;
            RaceValue = Tables[TableStringDeclarations.PR_PTRACE][ColumnStringDeclarations.RACE_ID].ToSafeString().Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            if (RaceValue != null && RaceValue.Count() > 1)
            {
                // Contains is a substring test on each selected value, not an equality test.
                result = RaceValue.Where(x => x.Contains(NOTAPPLICABLE_RACE)).Any();
                if (result)
                {
                    messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.ValidNotApplicable, CustomDialogIcon.Information);
                }
            }
            return result;
        }

        private bool IsHumanBodyTypeChanged()
        {
            return IsGenderOrAgeChanged();
        }

        /// <summary>
        /// Derives the body type from the current sex and an age in days built from AGE, AGE_TYPE
        /// and DOB, and reports whether it differs from originalBodyType.
        /// </summary>
        private bool IsGenderOrAgeChanged()
        {
            bool bodyTypeChanged = false;
            var gender = Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.SEX].ToSafeString();
            var ageInDays = OptiMobileContext.GetDayFromPtMain(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.AGE],
                Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.AGE_TYPE].ToSafeString(),
                Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.DOB]);
            if (originalBodyType != GetBodyType(gender, ageInDays))
            {
                bodyTypeChanged = true;
            }
            return bodyTypeChanged;
        }

        /// <summary>
        /// Divides the age in days by 365. For example, 500 days is about 1.37 years and gives "I",
        /// and 3000 days is about 8.2 years and gives "C". A null or negative age makes both
        /// comparisons false, so the result falls through to gender, with "F" and "MtF" giving "F"
        /// and everything else "M".
        /// </summary>
        internal static string GetBodyType(string pGender, double? ageInDays)
        {
            double? ageInYears = (ageInDays.HasValue ? ageInDays.Value / 365 : (double?)null);
            if (ageInYears >= 0 && ageInYears < 2) return "I";
            if (ageInYears > 0 && ageInYears < 15) return "C";
            if (pGender == "F" || pGender == "MtF") return "F";
            return "M";
        }
        /// <summary>
        /// A date of birth at or after the current local time fails. A null DOB converts to
        /// DateTime.MinValue and passes, while a value that cannot be converted makes
        /// Convert.ToDateTime throw.
        /// </summary>
        private bool IsValidDOB()
        {

            DateTime dateOfBirth = Convert.ToDateTime(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.DOB]);
            var hours = DateTime.Now.Subtract(dateOfBirth);
            if (hours.TotalHours <= 0)
            {
                messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.ValidDateOfBirth, CustomDialogIcon.Information);
                return false;
            }
            return true;
        }

        private bool IsValidZIPCode()
        {
            // The Canadian format is chosen only by IsCanadianAddress; otherwise the US format is
            // checked.
            if (!(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.ZIP].ToSafeString()).IsValidZipCode(model.IsCanadianAddress ? ZipCodeType.Canada : ZipCodeType.Usa))
            {
                messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.ValidPostalCode, CustomDialogIcon.Information);
                return false;
            }
            return true;
        }

        private bool IsValidSSN()
        {
            // The SSN text is validated by the static rule, and a null value is passed as its
            // ToSafeString form.
            if (!pelsaZo.Application.Views.ValidationRules.SSNValidationRule.Validate(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.SSN].ToSafeString()))
            {
                messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.ValidSSN, CustomDialogIcon.Information);
                return false;
            }
            return true;
        }
        private bool IsvalidPhoneNumber()
        {
            // The condition reduces to "not international, or Canadian", so other international
            // addresses skip the phone format check and pass.
            if ((!model.IsInternationalAddress) || (model.IsInternationalAddress && model.IsCanadianAddress))
            {
                if (!PhoneNumberValidationRule.Validate(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PHONE].ToSafeString()))
                {
                    messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.ValidPhoneNumber, CustomDialogIcon.Information);
                    return false;
                }
            }
            return true;
        }
        #endregion
        #region Other

        private void CancelCommand(PatientDetailsViewModel patientDetailsViewModel)
        {
            // The prompt appears only when the PT_MAIN or PT_RELATIVES row state is Updated.
            // Answering No leaves the window open without discarding anything.
            if (Tables[TableStringDeclarations.PT_MAIN].RowState == TableRowState.Updated || Tables[TableStringDeclarations.PT_RELATIVES].RowState == TableRowState.Updated)
            {
                CustomDialogResult result = messageBoxService.ShowYesNo(StringDeclarations.WindowClose, MessageDeclarations.WindowCancel, CustomDialogIcon.Question);
                if (result == CustomDialogResult.Yes)
                {
                    model.Close();
                }
            }
            else
            {
                model.Close();
            }
        }
        #endregion
    }
}
