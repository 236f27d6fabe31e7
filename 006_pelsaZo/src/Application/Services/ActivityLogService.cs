/*
 * Serves the activity log and custom-form screens of a patient record: it loads activities,
 * rewrites their stored codes into display text, and reads or writes form, signature, vitals and
 * generic table rows. Most reads and writes go straight through the ambient DataContext.Current
 * query builder, while activity, signature and saved-form listing is handed to the injected
 * gateway. GetAllActivities is the main path: the gateway's array passes through
 * UpdateActivityRecord, which picks a per-procedure helper by the normalized procedure name. Each
 * helper swaps code fields for lookup display strings through GetDisplayValueById, or fills extra
 * fields from a detail table. The injected connection manager is used only by GetMaxID.
 */
using pelsaZo.Domain;
using pelsaZo.Application.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Framework.Data.Sqlite;
using System.Collections.ObjectModel;

namespace pelsaZo.Application.Services
{
    /// <summary>
    /// Holds no state besides its four injected collaborators; every method that builds a query
    /// reads DataContext.Current at the moment it is called, not at construction.
    /// </summary>
    class ActivityLogService : IActivityLogService
    {
        /// <summary>
        /// Source of activity lists, signatures, sequences and saved-form lookups, and of the
        /// delete and save operations this class forwards without change.
        /// </summary>
        IActivityLogGateway activityLogGateway;
        /// <summary>
        /// Used only by RepeatVital, to load the vitals record it copies and to save the copy.
        /// </summary>
        IVitalService vitalService;
        /// <summary>
        /// Lookup provider behind GetDisplayValueById; it is queried afresh for every field that
        /// gets translated.
        /// </summary>
        ILookupGateway lookupservice;
        /// <summary>
        /// Public, and read only by GetMaxID, which runs a raw scalar query on it instead of going
        /// through DataContext.Current.
        /// </summary>
        public IConnectionManager _connectionManager;

        /// <summary>
        /// Stores the collaborators without null checks, so a missing one only surfaces when a
        /// method that uses it runs.
        /// </summary>
        public ActivityLogService(IActivityLogGateway activityLogGateway, IVitalService vitalService, ILookupGateway lookupservice, IConnectionManager connectionManager)
        {
            _connectionManager = connectionManager;
            this.activityLogGateway = activityLogGateway;
            this.vitalService = vitalService;
            this.lookupservice = lookupservice;
        }

        /// <summary>
        /// The Activity objects from the gateway are modified in place before being wrapped, so
        /// once this returns their code fields hold display text rather than the stored codes.
        /// </summary>
        public ObservableCollection<Activity> GetAllActivities(decimal patientId)
        {
            return new ObservableCollection<Activity>(UpdateActivityRecord(activityLogGateway.GetAllActivities(patientId)).ToList());
        }

        /// <summary>
        /// Returns the first PR_FORMS_CUSTOM row for the patient, or an empty row with that table's
        /// columns when patientId is null or nothing matches, so the result is never null when the
        /// empty-row call succeeds.
        /// </summary>
        public TableRow GetEditableForms(decimal? patientId)
        {
            TableRow tempRow = null;
            if (patientId.HasValue)
            {
                tempRow = DataContext.Current.Query(TableStringDeclarations.PR_FORMS_CUSTOM).SelectAllColumns().Where(new { PRID = patientId.Value }).AsRows().FirstOrDefault();
            }

            if (tempRow == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PR_FORMS_CUSTOM).SelectAllColumns().EmptyRow();
            }

            return tempRow;
        }

        public DataTable GetPertinentProcedure(decimal? patientId, decimal eventId)
        {
            return activityLogGateway.GetPertinentProcedure(patientId, eventId);
        }

        #region Pdf Forms
        /// <summary>
        /// Same pattern for the PDF forms table: first row by PRID, otherwise an empty row of that
        /// table's shape.
        /// </summary>
        public TableRow GetEditablePdfForms(decimal? patientId)
        {
            TableRow tempRow = null;
            if (patientId.HasValue)
            {
                tempRow = DataContext.Current.Query(TableStringDeclarations.PR_FORMS_CUSTOM_PDF).SelectAllColumns().Where(new { PRID = patientId.Value }).AsRows().FirstOrDefault();
            }

            if (tempRow == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PR_FORMS_CUSTOM_PDF).SelectAllColumns().EmptyRow();
            }

            return tempRow;
        }

        /// <summary>
        /// Same pattern for the signature table, keyed on PRID.
        /// </summary>
        public TableRow GetEditableSignature(decimal? patientId)
        {
            TableRow tempRow = null;
            if (patientId.HasValue)
            {
                tempRow = DataContext.Current.Query(TableStringDeclarations.PR_FORMS_SIGNATURE).SelectAllColumns().Where(new { PRID = patientId.Value }).AsRows().FirstOrDefault();
            }

            if (tempRow == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PR_FORMS_SIGNATURE).SelectAllColumns().EmptyRow();
            }

            return tempRow;
        }
        #endregion

        /// <summary>
        /// Loads a custom form definition by ID, falling back to an empty row, then adds four
        /// working columns that are not read from the table: BLANKFORM and PRVBLANKFORM start as
        /// null decimals, SAVEDFORM and PRVSAVEDFORM as empty strings.
        /// </summary>
        public TableRow GetEditableCustomForm(decimal? id)
        {
            TableRow tempRow = null;
            if (id.HasValue)
            {
                tempRow = DataContext.Current.Query(TableStringDeclarations.TB_PRFORMS_CUSTOM).SelectAllColumns().Where(new { ID = id.Value }).AsRows().FirstOrDefault();
            }
            tempRow = tempRow != null ? tempRow : DataContext.Current.Query(TableStringDeclarations.TB_PRFORMS_CUSTOM).SelectAllColumns().EmptyRow();
            // These Add calls run on both the loaded and the empty row, so the result carries the
            // four extra columns whether or not the form existed.
            tempRow.Add(ColumnStringDeclarations.BLANKFORM, (decimal?)null);
            tempRow.Add(ColumnStringDeclarations.SAVEDFORM, string.Empty);
            tempRow.Add(ColumnStringDeclarations.PRVSAVEDFORM, string.Empty);
            tempRow.Add(ColumnStringDeclarations.PRVBLANKFORM, (decimal?)null);
            return tempRow;
        }

        /// <summary>
        /// PDF counterpart of GetEditableCustomForm, with the same fallback and the same four added
        /// columns.
        /// </summary>
        public TableRow GetEditableCustomPdfForm(decimal? id)
        {
            TableRow tempRow = null;
            if (id.HasValue)
            {
                tempRow = DataContext.Current.Query(TableStringDeclarations.TB_PRFORM_CUSTOM_PDF).SelectAllColumns().Where(new { ID = id.Value }).AsRows().FirstOrDefault();
            }
            tempRow = tempRow != null ? tempRow : DataContext.Current.Query(TableStringDeclarations.TB_PRFORM_CUSTOM_PDF).SelectAllColumns().EmptyRow();
            tempRow.Add(ColumnStringDeclarations.BLANKFORM, (decimal?)null);
            tempRow.Add(ColumnStringDeclarations.SAVEDFORM, string.Empty);
            tempRow.Add(ColumnStringDeclarations.PRVSAVEDFORM, string.Empty);
            tempRow.Add(ColumnStringDeclarations.PRVBLANKFORM, (decimal?)null);
            return tempRow;
        }

        /// <summary>
        /// Selects only the TEXT column of the custom form; unlike the GetEditable methods it
        /// returns null when formId is null or the form is missing.
        /// </summary>
        public TableRow GetFormText(decimal? formId)
        {
            TableRow tempRow = null;
            if (formId.HasValue)
            {
                tempRow = DataContext.Current.Query(TableStringDeclarations.TB_PRFORMS_CUSTOM).Select(new String[] { StringDeclarations.TEXT }).Where(new { ID = formId.Value }).AsRows().FirstOrDefault();
            }
            return tempRow;
        }

        /// <summary>
        /// Reads the PT_MAIN row whose PTID equals the argument, with an empty-row fallback; the
        /// argument is matched against PTID, not PRID.
        /// </summary>
        public TableRow GetPatientDetails(decimal? patientId)
        {
            TableRow tempRow = null;
            if (patientId.HasValue)
            {
                tempRow = DataContext.Current.Query(TableStringDeclarations.PT_MAIN).SelectAllColumns().Where(new { PTID = patientId.Value }).AsRows().FirstOrDefault();
            }
            if (tempRow == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PT_MAIN).SelectAllColumns().EmptyRow();
            }

            return tempRow;
        }

        /// <summary>
        /// Builds a map from "TABLE-COLUMN" to a value for one record. TB_PRFORMS_CUSTOM_FIELDS
        /// says which table and column hold each field and, optionally, a code table that turns the
        /// stored id into text. Returns null when that metadata cannot be read; otherwise the map
        /// may lack entries, because any field that fails is skipped silently.
        /// </summary>
        public Dictionary<string, string> GetCustomFormResult(decimal? prid, HashSet<string> customMap)
        {
            TableRow[] rows = null;
            try
            {
                // Reads the whole metadata table; the explicit cast needs AsRows to yield an
                // array, and any failure here, the cast included, makes the method return null.
                rows = (TableRow[])DataContext.Current.Query(TableStringDeclarations.TB_PRFORMS_CUSTOM_FIELDS).SelectAllColumns().AsRows();
            }
            catch
            {
                return null;
            }

            if (rows == null)
            {
                return null;
            }

            // Keeps only the fields the caller asked for. The key is built from upper-cased names,
            // so customMap entries must be upper case: TABLE_NAME "pr_main" with COLUMN_NAME
            // "Unit_Ids" matches only "PR_MAIN-UNIT_IDS". This filter sits outside any try, so a
            // null customMap throws.
            rows = rows.Where(r => customMap.Contains(r["TABLE_NAME"].ToSafeString().ToUpper() + "-" + r["COLUMN_NAME"].ToSafeString().ToUpper())).ToArray();

            Dictionary<string, string> resultMap = new Dictionary<string, string>();
            foreach (var r in rows)
            {
                try
                {
                    // The metadata name unit_ids, in any letter case, is read from the column
                    // UNIT_ID instead; the result key still uses the original COLUMN_NAME.
                    string column = r["COLUMN_NAME"].ToSafeString();
                    if (column.ToLower() == "unit_ids")
                    {
                        column = "UNIT_ID";
                    }
                    // Reads the first row of the field's table where PRID equals prid. When no row
                    // matches, FirstOrDefault gives null and the indexer throws, which the catch
                    // below turns into a skipped field.
                    string value = (DataContext.Current.Query(r["TABLE_NAME"].ToSafeString()).Select(new string[] { column }).Where(new { PRID = prid }).AsRows())?.FirstOrDefault()[column].ToSafeString();
                    // A non-null CODE_TABLE means the stored value is an id to translate; without
                    // a CODE_TABLE_COLUMN the field is dropped entirely rather than returned
                    // untranslated.
                    if (r["CODE_TABLE"] != null)
                    {
                        if (r["CODE_TABLE_COLUMN"] == null)
                        {
                            continue;
                        }
                        // The code table's key column defaults to ID unless CODE_TABLE_ID_COLUMN
                        // names another; for example, value "4" with no override reads the code
                        // row where ID is "4" and returns its CODE_TABLE_COLUMN text.
                        var idName = "ID";
                        if (r["CODE_TABLE_ID_COLUMN"] != null)
                            idName = r["CODE_TABLE_ID_COLUMN"].ToSafeString();
                        var codeValue = r["CODE_TABLE_COLUMN"].ToSafeString();
                        var codeColumnValue = (DataContext.Current.Query(r["CODE_TABLE"].ToSafeString()).Select(new string[] { codeValue }).Where(new Dictionary<string, object> { { idName, value } }).AsRows()).FirstOrDefault()[codeValue].ToSafeString();
                        // Keys keep the original casing of TABLE_NAME and COLUMN_NAME, so they can
                        // differ in case from the customMap entry that selected them. A second
                        // metadata row producing the same key makes Add throw and is skipped, so
                        // the first one wins.
                        resultMap.Add(r["TABLE_NAME"].ToSafeString() + "-" + r["COLUMN_NAME"]?.ToString(), codeColumnValue);
                    }
                    else
                    {
                        resultMap.Add(r["TABLE_NAME"].ToSafeString() + "-" + r["COLUMN_NAME"]?.ToString(), value);
                    }
                }
                catch
                {

                }
            }

            return resultMap;
        }

        /// <summary>
        /// Inserts when the row has no value under the upper-cased criteria column, otherwise
        /// updates the records whose criteria column equals that value. With an identity column
        /// named, the insert uses the AsNonQuery overload that takes its name. Returns true only
        /// when at least one row is reported affected.
        /// </summary>
        public bool SaveTable(TableRow row, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity)
        {
            int result;
            // The row is read with criteriaColumn.ToUpper(), while the update's WHERE uses
            // criteriaColumn as given, so the row's keys are expected in upper case.
            if (row.Value(criteriaColumn.ToUpper()) == null)
            {
                if (string.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                {
                    result = DataContext.Current.Query(tableName).Insert(row).AsNonQuery();
                }
                else
                {
                    result = DataContext.Current.Query(tableName).Insert(row).AsNonQuery(columnToBeUpdatedWithIdentity);
                }
            }
            else
            {
                result = DataContext.Current.Query(tableName).Update(row).Where(new Dictionary<string, object>
                {
                    { criteriaColumn, row.Value(criteriaColumn.ToUpper()) }
                }).AsNonQuery();
            }
            return result > 0;
        }

        /// <summary>
        /// Issues one delete per DataRow, removing every record of tableName whose criteriaColumn
        /// equals that row's value, read from the DataRow under the upper-cased column name. An
        /// empty table issues nothing, and affected counts are ignored.
        /// </summary>
        public void DeleteTable(DataTable dt, string tableName, string criteriaColumn)
        {
            foreach (DataRow dr in dt.Rows)
            {
                DataContext.Current.Query(tableName).Delete(null).Where(new Dictionary<string, object>
                {
                    { criteriaColumn, dr[criteriaColumn.ToUpper()] }
                }).AsNonQuery();
            }
        }

        public bool DeleteActivity(Activity activityDetails)
        {
            return activityLogGateway.DeleteActivity(activityDetails);
        }

        /// <summary>
        /// Reads the first SERVICES row; true only when SHOW_REPEAT_VITALS converts to exactly 1.
        /// No row or a null value gives false, while a value Convert.ToDecimal cannot parse throws.
        /// </summary>
        public bool IsShowRepeatVital()
        {
            TableRow tr = DataContext.Current.Query("SERVICES").Select(new string[] { "SHOW_REPEAT_VITALS" }).AsRows().FirstOrDefault();
            return tr != null && tr["SHOW_REPEAT_VITALS"] != null && Convert.ToDecimal(tr["SHOW_REPEAT_VITALS"]) == (decimal)1;
        }

        /// <summary>
        /// Copies the vitals record for eventId into a new record in two saves and returns the new
        /// record's id. The id is cleared, and the first save is given the id column as its
        /// identity column; the new id is then read back from vitalsData, so this depends on
        /// SaveVitals writing it into the row, and decimal.Parse throws if it does not.
        /// </summary>
        public decimal RepeatVital(decimal prid, decimal eventId)
        {
            var vitalsData = vitalService.GetEditableVitals(eventId, prid);
            vitalsData[ColumnStringDeclarations.SQL_PR_VITALS_ID] = null;
            vitalService.SaveVitals(vitalsData, TableStringDeclarations.PR_VITALS,
                       ColumnStringDeclarations.SQL_PR_VITALS_ID, ColumnStringDeclarations.SQL_PR_VITALS_ID);
            // The copy's EVENTID becomes its own new id and DT the current local time. This needs
            // the id from the first save, and the second save, keyed on that id, stores both
            // changes; for example, if the first save yields id 812, EVENTID becomes 812 and 812
            // is returned.
            vitalsData[ColumnStringDeclarations.EVENTID] = decimal.Parse(vitalsData[ColumnStringDeclarations.SQL_PR_VITALS_ID].ToSafeString());
            vitalsData[ColumnStringDeclarations.DT] = DateTime.Now;
            vitalService.SaveVitals(vitalsData, TableStringDeclarations.PR_VITALS,
                       ColumnStringDeclarations.SQL_PR_VITALS_ID);
            return decimal.Parse(vitalsData[ColumnStringDeclarations.SQL_PR_VITALS_ID].ToSafeString());
        }

        /// <summary>
        /// The sequence and saved-form lookup getters below forward to the gateway unchanged.
        /// </summary>
        public decimal? GetSignatureFormSequence(decimal? prid, decimal? formId)
        {

            return activityLogGateway.GetSignatureFormSequence(prid, formId);
        }

        public decimal? GetPdfSignatureFormSequence(decimal? prid, decimal? formId)
        {

            return activityLogGateway.GetPdfSignatureFormSequence(prid, formId);
        }
        public IEnumerable<LookupValue> GetSavedFormLookup(decimal? prid)
        {
            return activityLogGateway.GetSavedFormLookup(prid);
        }

        public IEnumerable<LookupValue> GetSavedPdfFormLookup(decimal? prid)
        {
            return activityLogGateway.GetSavedPdfFormLookup(prid);
        }

        public IEnumerable<LookupValue> GetEditedPdfFormLookup(decimal? prid)
        {
            return activityLogGateway.GetEditedPdfFormLookup(prid);
        }

        /// <summary>
        /// Signature reads, saves and deletes are forwarded to the gateway; each delete has one
        /// overload keyed by form, record and sequence and one keyed by a single signature row id.
        /// </summary>
        public NonPdfSignature[] GetNonPdfSignatures(decimal? prid, decimal? formId, decimal? sequence)
        {
            return activityLogGateway.GetNonPdfSignatures(prid, formId, sequence);
        }

        public PdfSignature GetPdfSignature(decimal? prid, decimal? formId, decimal? sequence)
        {
            return activityLogGateway.GetPdfSignature(prid, formId, sequence);
        }

        public bool DeleteSignature(decimal? formId, decimal? prid, decimal? sequence)
        {
            return activityLogGateway.DeleteSignature(formId, prid, sequence);
        }

        public bool DeletePdfSignature(decimal? formId, decimal? prid, decimal? sequence)
        {
            return activityLogGateway.DeletePdfSignature(formId, prid, sequence);
        }

        public bool DeleteSignature(decimal? signatureRowId)
        {
            return activityLogGateway.DeleteSignature(signatureRowId);
        }

        public bool DeletePdfSignature(decimal? signatureRowId)
        {
            return activityLogGateway.DeletePdfSignature(signatureRowId);
        }

        /// <summary>
        /// Generic read returning all columns of tableName, filtered on each criteria entry, as a
        /// DataTable; the detail-table helpers below use it with EVENTID and PRID.
        /// </summary>
        public DataTable GetDataTable(string tableName, Dictionary<string, object> criteria)
        {
            return DataContext.Current.Query(tableName).SelectAllColumns().Where(criteria).AsTable();
        }

        public bool DeleteAllProtocolsData(decimal prid)
        {
            return activityLogGateway.DeleteAllProtocolsData(prid);
        }

        public bool SavePdfSignature(TableRow model)
        {
            return activityLogGateway.SavePdfSignature(model);
        }

        public int GetMaxPdfFormId()
        {
            return activityLogGateway.GetMaxPdfFormId();
        }

        public int GetPdfSignatureFormId(decimal formId, decimal seq, decimal prid)
        {
            return activityLogGateway.GetPdfSignatureFormId(formId, seq, prid);
        }

        public bool UpdatePdfSignature(TableRow model)
        {
            return activityLogGateway.UpdatePdfSignature(model);
        }

        /// <summary>
        /// Returns the PDF custom form row with this ID, or null when formId is null or nothing
        /// matches; unlike GetEditableCustomPdfForm it adds no working columns and has no empty-row
        /// fallback.
        /// </summary>
        public TableRow GetFormImage(decimal? formId)
        {
            TableRow tempRow = null;
            if (formId.HasValue)
            {
                tempRow = DataContext.Current.Query(TableStringDeclarations.TB_PRFORM_CUSTOM_PDF).SelectAllColumns().Where(new { ID = formId.Value }).AsRows().FirstOrDefault();
            }
            return tempRow;
        }

        /// <summary>
        /// Rewrites each activity in place and returns the same array. The procedure name is
        /// trimmed and stripped of spaces before a case-insensitive match, so "Medical Consult" and
        /// "medicalconsult" both reach ForMedicalConsult, while an unlisted name leaves the
        /// procedure unchanged. Basic vitals are checked separately, so one activity can pass
        /// through a procedure helper and ForBasicVitals.
        /// </summary>
        private Activity[] UpdateActivityRecord(Activity[] activities)
        {

            activities.ForEach(c =>
            {
                if (c.Procedure != null)
                {
                    // Airway has no helper: Field7 is translated through the VIA lookup only when
                    // the subtype in Field3 is exactly Oxygen after removing spaces; this
                    // comparison is case-sensitive, unlike the name match above.
                    if (c.Procedure.Name.ToSafeString().Trim().Replace(" ", "").Equals("Airway", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (c.Procedure.Field3Value.ToSafeString().Trim().Replace(" ", "").Equals("Oxygen", StringComparison.InvariantCulture) && !string.IsNullOrEmpty(c.Procedure.Field7Value.ToSafeString()))
                        {
                            c.Procedure.Field7Value = GetDisplayValueById(LookupStringDeclarations.VIA, c.Procedure.Field7Value.ToSafeString());
                        }
                    }
                    else if (c.Procedure.Name.ToSafeString().Trim().Replace(" ", "").Equals("Cardiac", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ForCardiac(c);
                    }
                    else if (c.Procedure.Name.ToSafeString().Trim().Replace(" ", "").Equals("Hosp.Notify", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Hosp.Notify translates Field1 through the alert-type lookup only when it
                        // is set.
                        if (!string.IsNullOrEmpty(c.Procedure.Field1Value.ToSafeString()))
                        {
                            c.Procedure.Field1Value = GetDisplayValueById(LookupStringDeclarations.ALERTTYPE, c.Procedure.Field1Value.ToSafeString());
                        }
                    }
                    else if (c.Procedure.Name.ToSafeString().Trim().Replace(" ", "").Equals("Intubation", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ForIntubation(c);
                    }
                    else if (c.Procedure.Name.ToSafeString().Trim().Replace(" ", "").Equals("MedicalConsult", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ForMedicalConsult(c);
                    }
                    else if (c.Procedure.Name.ToSafeString().Trim().Replace(" ", "").Equals("Medication", StringComparison.InvariantCultureIgnoreCase) || c.Procedure.Name.ToSafeString().Trim().Replace(" ", "").Equals("WastedMedication", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Medication and WastedMedication share one helper.
                        ForMedication(c);
                    }
                    else if (c.Procedure.Name.ToSafeString().Trim().Replace(" ", "").Equals("Rescue", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ForRescue(c);
                    }
                    else if (c.Procedure.Name.ToSafeString().Trim().Replace(" ", "").Equals("Titrate", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ForTitrate(c);
                    }
                    else if (c.Procedure.Name.ToSafeString().Trim().Replace(" ", "").Equals("Ventilator", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ForVentilator(c);
                    }
                    else if (c.Procedure.Name.ToSafeString().Trim().Replace(" ", "").Equals("Childbirth/OB", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ForChildBirth(c);
                    }
                    else if (c.Procedure.Name.ToSafeString().Trim().Replace(" ", "").Equals("Immobilization", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ForImmobilzation(c);
                    }
                    else if (c.Procedure.Name.ToSafeString().Trim().Replace(" ", "").Equals("WoundCare", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ForWoundCare(c);
                    }
                }

                if (c.BasicVital != null)
                {
                    ForBasicVitals(c);
                }
            });

            return activities;
        }

        /// <summary>
        /// Translates the qualifier code and the three GCS areas E, M and V into text, choosing the
        /// adult or paediatric score table from the patient's age in months. The age comes from
        /// PT_MAIN via the PTID on the activity's PR_MAIN row, which costs two queries for each
        /// activity with vitals, plus one per translated score.
        /// </summary>
        private void ForBasicVitals(Activity c)
        {
            // A qualifier of "0" is not translated, so QualifierString keeps whatever it already
            // held.
            if (!c.BasicVital.Qualifier.ToSafeString().Equals("0"))
            {
                c.BasicVital.QualifierString = GetDisplayValueById(LookupStringDeclarations.QUALIFIER, c.BasicVital.Qualifier.ToSafeString());
            }

            // months stays 0 when no PT_MAIN row is found or the age type is none of h, d, y or m,
            // which selects the paediatric table.
            Int32 months = 0;
            TableRow prRecord = DataContext.Current.Query(TableStringDeclarations.PR_MAIN).SelectAllColumns().Where(new { PRID = c.PRId }).AsRows().FirstOrDefault();
            TableRow ptRecord = DataContext.Current.Query(TableStringDeclarations.PT_MAIN).SelectAllColumns().Where(new { PTID = prRecord["PTID"] }).AsRows().FirstOrDefault();
            if (ptRecord != null)
            {
                var age = ptRecord[ColumnStringDeclarations.AGE].SafeConvert<decimal>();
                var ageType = (ptRecord[ColumnStringDeclarations.AGE_TYPE]).ToSafeString();

                // Converts the age to whole months: hours divide by 720 and days by 30, years
                // multiply by 12, months pass through. Convert.ToInt32 rounds to nearest with ties
                // to even, so 75 days gives 2.5 and then 2 months, and 1,440 hours gives 2.
                if (ageType == "h")
                {
                    months = Convert.ToInt32((age / 720));
                }
                else if (ageType == "d")
                {
                    months = Convert.ToInt32((age / 30));
                }
                else if (ageType == "y")
                {
                    months = Convert.ToInt32(age * 12);
                }
                else if (ageType == "m")
                {
                    months = Convert.ToInt32(age);
                }
            }

            // Only non-negative scores are translated. The adult table needs strictly more than 24
            // months, so a patient of exactly 2 years (24 months) still uses the paediatric table.
            if (c.BasicVital.GCSE >= 0)
            {
                if (months > 24)
                {
                    c.BasicVital.GCSEDisplay = GetDisplayForEMV(TableStringDeclarations.TB_PRGCS_ADULT, "E", c.BasicVital.GCSE);
                }
                else
                {
                    c.BasicVital.GCSEDisplay = GetDisplayForEMV(TableStringDeclarations.TB_PRGCS_PEDI, "E", c.BasicVital.GCSE);
                }
            }

            if (c.BasicVital.GCSM >= 0)
            {
                if (months > 24)
                {
                    c.BasicVital.GCSMDisplay = GetDisplayForEMV(TableStringDeclarations.TB_PRGCS_ADULT, "M", c.BasicVital.GCSM);
                }
                else
                {
                    c.BasicVital.GCSMDisplay = GetDisplayForEMV(TableStringDeclarations.TB_PRGCS_PEDI, "M", c.BasicVital.GCSM);
                }
            }

            if (c.BasicVital.GCSV >= 0)
            {
                if (months > 24)
                {
                    c.BasicVital.GCSVDisplay = GetDisplayForEMV(TableStringDeclarations.TB_PRGCS_ADULT, "V", c.BasicVital.GCSV);
                }
                else
                {
                    c.BasicVital.GCSVDisplay = GetDisplayForEMV(TableStringDeclarations.TB_PRGCS_PEDI, "V", c.BasicVital.GCSV);
                }
            }
        }

        /// <summary>
        /// Finds the first row of the score table whose AREA is areaKey and whose SCORE equals the
        /// value, and returns its NAME; no row or an empty NAME gives an empty string.
        /// </summary>
        private string GetDisplayForEMV(string tableName, string areaKey, object value)
        {
            var rowValue = DataContext.Current.Query(tableName).SelectAllColumns().Where(new { AREA = areaKey, SCORE = value }).AsRows().FirstOrDefault();
            if (rowValue != null && !string.IsNullOrEmpty(rowValue["NAME"].ToSafeString()))
            {
                return rowValue["NAME"].ToSafeString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Field5 "1" becomes "Initiate" and any other non-empty value "Change Settings". With a
        /// positive EventId, the first PR_FETAL_ASSESSMENT row for that event and record supplies
        /// five more translated fields; further rows are ignored.
        /// </summary>
        private void ForChildBirth(Activity c)
        {
            if (!string.IsNullOrEmpty(c.Procedure.Field5Value.ToSafeString()))
            {
                c.Procedure.Field5Value = c.Procedure.Field5Value.ToSafeString().Equals("1") ? "Initiate" : "Change Settings";
            }

            if (c.Procedure.EventId > 0)
            {
                DataTable dt = GetDataTable("PR_FETAL_ASSESSMENT", new Dictionary<string, object> { { "EVENTID", c.Procedure.EventId }, { "PRID", c.Procedure.PRId } });
                if (dt != null && dt.Rows.Count > 0)
                {
                    c.Procedure.ChildBirthVariabilityValue = GetDisplayValueById(LookupStringDeclarations.CHILDBIRTHVARIABILITY, dt.Rows[0]["VARIABLITY"].ToSafeString());
                    c.Procedure.ChildBirthDTRValue = GetDisplayValueById(LookupStringDeclarations.CHILDBIRTHDTR, dt.Rows[0]["DTR"].ToSafeString());
                    c.Procedure.ChildBirthAccelerationValue = GetDisplayValueById(LookupStringDeclarations.ACCELERATIONS, dt.Rows[0]["ACCELERATIONS"].ToSafeString());
                    c.Procedure.ChildBirthDecelerationValue = GetDisplayValueById(LookupStringDeclarations.DECELERATIONS, dt.Rows[0]["DECELERATIONS"].ToSafeString());
                    c.Procedure.ChildBirthUCStrengthValue = GetDisplayValueById(LookupStringDeclarations.CHILDBIRTHUCSTRENGTH, dt.Rows[0]["STRENGTH"].ToSafeString());
                }
            }
        }

        /// <summary>
        /// Same Field5 rule as ForChildBirth; the first PR_VENT row for the event is copied without
        /// lookups into the six ventilator fields.
        /// </summary>
        private void ForVentilator(Activity c)
        {
            if (!string.IsNullOrEmpty(c.Procedure.Field5Value.ToSafeString()))
            {
                c.Procedure.Field5Value = c.Procedure.Field5Value.ToSafeString().Equals("1") ? "Initiate" : "Change Settings";
            }

            if (c.Procedure.EventId > 0)
            {
                DataTable dt = GetDataTable("PR_VENT", new Dictionary<string, object> { { "EVENTID", c.Procedure.EventId }, { "PRID", c.Procedure.PRId } });
                if (dt != null && dt.Rows.Count > 0)
                {
                    c.Procedure.VentilatorRateValue = dt.Rows[0]["RATE"].ToSafeString();
                    c.Procedure.VentilatorFioValue = dt.Rows[0]["FIO2"].ToSafeString();
                    c.Procedure.VentilatorTvValue = dt.Rows[0]["TV"].ToSafeString();
                    c.Procedure.VentilatorPeepValue = dt.Rows[0]["PEEP"].ToSafeString();
                    c.Procedure.VentilatorPipValue = dt.Rows[0]["PIP"].ToSafeString();
                    c.Procedure.VentilatorMVValue = dt.Rows[0]["MV"].ToSafeString();
                }
            }
        }

        /// <summary>
        /// Collects the ID of every site row for the event into a comma list and translates it in
        /// one call; for example, rows with IDs 3 and 7 give "3,7", which becomes their two display
        /// names joined by a comma.
        /// </summary>
        private void ForWoundCare(Activity c)
        {
            if (c.Procedure.EventId > 0)
            {
                DataTable dt = GetDataTable("PR_WOUNDCARE_SITE", new Dictionary<string, object> { { "EVENTID", c.Procedure.EventId }, { "PRID", c.Procedure.PRId } });
                if (dt != null && dt.Rows.Count > 0)
                {
                    var codes = string.Join(",", dt.Rows.Cast<DataRow>().Select(dr => dr["ID"].ToSafeString()));
                    c.Procedure.WoundCareSiteValue = GetDisplayValueById(LookupStringDeclarations.WOUNDCARESITE, codes);
                }
            }
        }

        /// <summary>
        /// Same list-and-translate approach for two tables, sites and assessments, each filling its
        /// own field; a field is left untouched when its table has no rows.
        /// </summary>
        private void ForImmobilzation(Activity c)
        {
            if (c.Procedure.EventId > 0)
            {
                DataTable dt = GetDataTable("PR_IMMOB_SITE", new Dictionary<string, object> { { "EVENTID", c.Procedure.EventId }, { "PRID", c.Procedure.PRId } });
                if (dt != null && dt.Rows.Count > 0)
                {
                    var codes = string.Join(",", dt.Rows.Cast<DataRow>().Select(dr => dr["ID"].ToSafeString()));
                    c.Procedure.ImmobilizationSiteValue = GetDisplayValueById(LookupStringDeclarations.IMMOBSITE, codes);
                }

                dt = GetDataTable("PR_IMMOB_ASSESSMENT", new Dictionary<string, object> { { "EVENTID", c.Procedure.EventId }, { "PRID", c.Procedure.PRId } });
                if (dt != null && dt.Rows.Count > 0)
                {
                    var codes = string.Join(",", dt.Rows.Cast<DataRow>().Select(dr => dr["ID"].ToSafeString()));
                    c.Procedure.ImmobilizationAssessmentValue = GetDisplayValueById(LookupStringDeclarations.IMMOBASSESSMENT, codes);
                }
            }
        }

        /// <summary>
        /// Translates route and dose unit when present, and always clears Field4, even when it was
        /// already empty.
        /// </summary>
        private void ForTitrate(Activity c)
        {
            if (!string.IsNullOrEmpty(c.Procedure.Field3Value.ToSafeString()))
            {
                c.Procedure.Field3Value = GetDisplayValueById(LookupStringDeclarations.TITRATEROUTE, c.Procedure.Field3Value.ToSafeString());
            }

            if (!string.IsNullOrEmpty(c.Procedure.Field6Value.ToSafeString()))
            {
                c.Procedure.Field6Value = GetDisplayValueById(LookupStringDeclarations.DOSEUNIT, c.Procedure.Field6Value.ToSafeString());
            }

            c.Procedure.Field4Value = string.Empty;
        }

        /// <summary>
        /// Each of the five fields goes through its own lookup only when non-empty; an empty field
        /// keeps its value.
        /// </summary>
        private void ForRescue(Activity c)
        {
            if (!string.IsNullOrEmpty(c.Procedure.Field1Value.ToSafeString()))
            {
                c.Procedure.Field1Value = GetDisplayValueById(LookupStringDeclarations.HYDRAULICS, c.Procedure.Field1Value.ToSafeString());
            }

            if (!string.IsNullOrEmpty(c.Procedure.Field2Value.ToSafeString()))
            {
                c.Procedure.Field2Value = GetDisplayValueById(LookupStringDeclarations.RESCUETOOLS, c.Procedure.Field2Value.ToSafeString());
            }

            if (!string.IsNullOrEmpty(c.Procedure.Field3Value.ToSafeString()))
            {
                c.Procedure.Field3Value = GetDisplayValueById(LookupStringDeclarations.RESCUETYPES, c.Procedure.Field3Value.ToSafeString());
            }

            if (!string.IsNullOrEmpty(c.Procedure.Field4Value.ToSafeString()))
            {
                c.Procedure.Field4Value = GetDisplayValueById(LookupStringDeclarations.RESCUEREHABS, c.Procedure.Field4Value.ToSafeString());
            }

            if (!string.IsNullOrEmpty(c.Procedure.Field5Value.ToSafeString()))
            {
                c.Procedure.Field5Value = GetDisplayValueById(LookupStringDeclarations.RESCUEACTIVATIONS, c.Procedure.Field5Value.ToSafeString());
            }
        }

        /// <summary>
        /// Translates route, medication and unit when present, and always clears Field4.
        /// </summary>
        private void ForMedication(Activity c)
        {
            if (!string.IsNullOrEmpty(c.Procedure.Field2Value.ToSafeString()))
            {
                c.Procedure.Field2Value = GetDisplayValueById(LookupStringDeclarations.MEDICATIONROUTE, c.Procedure.Field2Value.ToSafeString());
            }

            if (!string.IsNullOrEmpty(c.Procedure.Field3Value.ToSafeString()))
            {
                c.Procedure.Field3Value = GetDisplayValueById(LookupStringDeclarations.MEDICATION, c.Procedure.Field3Value.ToSafeString());
            }

            if (!string.IsNullOrEmpty(c.Procedure.Field6Value.ToSafeString()))
            {
                c.Procedure.Field6Value = GetDisplayValueById(LookupStringDeclarations.MEDICATIONUNIT, c.Procedure.Field6Value.ToSafeString());
            }

            c.Procedure.Field4Value = string.Empty;
        }

        /// <summary>
        /// Translates the three consult fields through the MD, facility and method lookups, each
        /// only when non-empty.
        /// </summary>
        private void ForMedicalConsult(Activity c)
        {
            if (!string.IsNullOrEmpty(c.Procedure.Field1Value.ToSafeString()))
            {
                c.Procedure.Field1Value = GetDisplayValueById(LookupStringDeclarations.MD, c.Procedure.Field1Value.ToSafeString());
            }

            if (!string.IsNullOrEmpty(c.Procedure.Field2Value.ToSafeString()))
            {
                c.Procedure.Field2Value = GetDisplayValueById(LookupStringDeclarations.FACILITY, c.Procedure.Field2Value.ToSafeString());
            }

            if (!string.IsNullOrEmpty(c.Procedure.Field3Value.ToSafeString()))
            {
                c.Procedure.Field3Value = GetDisplayValueById(LookupStringDeclarations.MDCONSULTMETHOD, c.Procedure.Field3Value.ToSafeString());
            }
        }

        /// <summary>
        /// Translates Field4 to Field6 when set, then, for a positive EventId, fills seven
        /// intubation fields from the first PR_PROC_INTUBATION row. Four go through lookups, the
        /// Sellick value using the same TRANSDUCER lookup as Field5, and three (Mallampati,
        /// laryngoscopic grade, cuff quantity) are copied as stored.
        /// </summary>
        private void ForIntubation(Activity c)
        {
            if (!string.IsNullOrEmpty(c.Procedure.Field4Value.ToSafeString()))
            {
                c.Procedure.Field4Value = GetDisplayValueById(LookupStringDeclarations.VERIFICATION, c.Procedure.Field4Value.ToSafeString());
            }

            if (!string.IsNullOrEmpty(c.Procedure.Field5Value.ToSafeString()))
            {
                c.Procedure.Field5Value = GetDisplayValueById(LookupStringDeclarations.TRANSDUCER, c.Procedure.Field5Value.ToSafeString());
            }

            if (!string.IsNullOrEmpty(c.Procedure.Field6Value.ToSafeString()))
            {
                c.Procedure.Field6Value = GetDisplayValueById(LookupStringDeclarations.SECUREDVIA, c.Procedure.Field6Value.ToSafeString());
            }

            if (c.Procedure.EventId > 0)
            {
                DataTable dt = GetDataTable("PR_PROC_INTUBATION", new Dictionary<string, object> { { "EVENTID", c.Procedure.EventId }, { "PRID", c.Procedure.PRId } });
                if (dt != null && dt.Rows.Count > 0)
                {
                    c.Procedure.IntubationSellickValue = GetDisplayValueById(LookupStringDeclarations.TRANSDUCER, dt.Rows[0]["SELLICK_MANUEVER"].ToSafeString());
                    c.Procedure.IntubationMallampatiValue = dt.Rows[0]["MALLAMPATI"].ToSafeString();
                    c.Procedure.IntubationLaryngoscopicGradeValue = dt.Rows[0]["LARYNGOSCOPIC"].ToSafeString();
                    c.Procedure.IntubationCuffFillValue = GetDisplayValueById(LookupStringDeclarations.CUFFFILLQTY, dt.Rows[0]["CUFF_FILL"].ToSafeString());
                    c.Procedure.IntubationCuffQtyValue = dt.Rows[0]["CUFF_FILL_QUANTITY"].ToSafeString();
                    c.Procedure.IntubationStyletUsedValue = GetDisplayValueById(LookupStringDeclarations.STYLET, dt.Rows[0]["STYLET"].ToSafeString());
                    c.Procedure.IntubationLaryngoscopicBladeValue = GetDisplayValueById(LookupStringDeclarations.LARYGNGOSCOPBLADE, dt.Rows[0]["LARYNGOSCOPIC_BLADE"].ToSafeString());
                }
            }
        }

        /// <summary>
        /// Dispatches on the cardiac subtype in Field3 after removing spaces, matched
        /// case-sensitively; each branch translates only the field that subtype uses, and an
        /// unmatched subtype changes nothing. Defibrillation is the only branch that translates two
        /// fields.
        /// </summary>
        private void ForCardiac(Activity c)
        {
            // Cardioversion translates Field6 with the cardioversion-type lookup, which the
            // Defibrillation branch below uses as well.
            if (c.Procedure.Field3Value.ToSafeString().Trim().Replace(" ", "").Equals("Cardioversion", StringComparison.InvariantCulture))
            {
                if (!string.IsNullOrEmpty(c.Procedure.Field6Value.ToSafeString()))
                {
                    c.Procedure.Field6Value = GetDisplayValueById(LookupStringDeclarations.CARDIACCARDIOVERSIONTYPE, c.Procedure.Field6Value.ToSafeString());
                }
            }
            else if (c.Procedure.Field3Value.ToSafeString().Trim().Replace(" ", "").Equals("ExternalPacing", StringComparison.InvariantCulture) ||
                       c.Procedure.Field3Value.ToSafeString().Trim().Replace(" ", "").Equals("InternalPacing", StringComparison.InvariantCulture))
            {
                if (!string.IsNullOrEmpty(c.Procedure.Field6Value.ToSafeString()))
                {
                    c.Procedure.Field6Value = GetDisplayValueById(LookupStringDeclarations.PACINGMODE, c.Procedure.Field6Value.ToSafeString());
                }
            }
            else if (c.Procedure.Field3Value.ToSafeString().Trim().Replace(" ", "").Equals("CPR", StringComparison.InvariantCulture))
            {
                if (!string.IsNullOrEmpty(c.Procedure.Field5Value.ToSafeString()))
                {
                    c.Procedure.Field5Value = GetDisplayValueById(LookupStringDeclarations.CARDIACCPRTYPE, c.Procedure.Field5Value.ToSafeString());
                }
            }
            else if (c.Procedure.Field3Value.ToSafeString().Trim().Replace(" ", "").Equals("MechanicalCPR", StringComparison.InvariantCulture))
            {
                if (!string.IsNullOrEmpty(c.Procedure.Field5Value.ToSafeString()))
                {
                    c.Procedure.Field5Value = GetDisplayValueById(LookupStringDeclarations.CARDIACMECHANICALCPRTYPE, c.Procedure.Field5Value.ToSafeString());
                }
            }
            else if (c.Procedure.Field3Value.ToSafeString().Trim().Replace(" ", "").Equals("12-LeadEKG", StringComparison.InvariantCulture))
            {
                if (!string.IsNullOrEmpty(c.Procedure.Field5Value.ToSafeString()))
                {
                    c.Procedure.Field5Value = GetDisplayValueById(LookupStringDeclarations.LEAD, c.Procedure.Field5Value.ToSafeString());
                }
            }
            else if (c.Procedure.Field3Value.ToSafeString().Trim().Replace(" ", "").Equals("Defibrillation", StringComparison.InvariantCulture))
            {
                if (!string.IsNullOrEmpty(c.Procedure.Field6Value.ToSafeString()))
                {
                    c.Procedure.Field6Value = GetDisplayValueById(LookupStringDeclarations.CARDIACCARDIOVERSIONTYPE, c.Procedure.Field6Value.ToSafeString());
                }

                if (!string.IsNullOrEmpty(c.Procedure.Field4Value.ToSafeString()))
                {
                    c.Procedure.Field4Value = GetDisplayValueById(LookupStringDeclarations.DEFIBTYPE, c.Procedure.Field4Value.ToSafeString());
                }
            }
        }

        /// <summary>
        /// Translates one code or a comma-separated list: the lookup is fetched, every entry whose
        /// Value string equals one of the parts is kept, and their Display texts are joined with
        /// commas. Output follows the lookup's order, not the input's, and codes with no entry are
        /// dropped; for "7,3" with entry 3 listed before 7, the display of 3 comes first. No match
        /// gives an empty string.
        /// </summary>
        private string GetDisplayValueById(string lookupName, string value)
        {
            var values = lookupservice.GetLookupFor(lookupName).Cast<LookupValue>().Where(l => value.Split(',').Contains(l.Value.ToSafeString()));
            if (values != null)
            {
                return string.Join(",", values.Select(l => l.Display));
            }
            return string.Empty;
        }

        /// <summary>
        /// With isNeedBlank, returns an empty row shaped like the table; otherwise the first row of
        /// the whole table with no filter, or null when the table is empty.
        /// </summary>
        public TableRow GetTableRow(string tableName, bool isNeedBlank)
        {
            if (isNeedBlank)
            {
                return DataContext.Current.Query(tableName).SelectAllColumns().EmptyRow();
            }
            return DataContext.Current.Query(tableName).SelectAllColumns().AsRows().FirstOrDefault();
        }

        /// <summary>
        /// Runs the caller's SQL text as a scalar through the injected connection manager; a null
        /// result converts to 0, and a DBNull result makes Convert.ToDecimal throw.
        /// </summary>
        public decimal GetMaxID(string query)
        {
            return Convert.ToDecimal(DataAccessHelper.ExecuteScalar(_connectionManager, query));
        }
    }
}
