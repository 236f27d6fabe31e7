/*
 * Serves as the patient-record data layer: it reads, inserts, updates and deletes rows in patient
 * and chart tables for callers that hold the IPatientInformationGateway-backed service. Two paths
 * exist side by side. One group of methods hands the call straight to the injected gateway. The
 * other builds queries itself through DataContext.Current with Query, Select/SelectAllColumns,
 * Where and AsRows/AsTable/AsNonQuery. The "GetEditable…" readers return the first matching
 * TableRow, or an EmptyRow over the same column selection when no key is given or nothing matches,
 * so a form can bind to one row either way. SavePatientDetails, SaveRelativeDetails,
 * SAVE_HOSPSTATUS_PR_DETAILS and SavePRNegative then choose insert or update from whether that
 * row's key column is null, and the APGAR helpers split and rejoin one comma-separated column
 * around that round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pelsaZo.Domain;
using pelsaZo.Framework.Data.Metadata;
using pelsaZo.Data.Repositories;
using System.Data;
using System.Collections.ObjectModel;
using pelsaZo.Application;
using pelsaZo.Application.Services.Interfaces;

namespace pelsaZo.Application.Services
{
    /// <summary>
    /// Has no access modifier, so it is internal to its assembly and is reached through
    /// IPatientInformationService; it holds no state besides the gateway, and every DataContext
    /// query reads DataContext.Current at call time.
    /// </summary>
    class PatientInformationService : IPatientInformationService
    {
        /// <summary>
        /// Set once in the constructor and used by every pass-through method; the DataContext-based
        /// methods never touch it.
        /// </summary>
        private pelsaZo.Data.Gateways.Interfaces.IPatientInformationGateway patientInformationGateway;
        /// <summary>
        /// Stores the gateway as given; nothing here checks it, so a null gateway only shows up
        /// when a gateway-backed method is called.
        /// </summary>
        public PatientInformationService(pelsaZo.Data.Gateways.Interfaces.IPatientInformationGateway patientInformationGateway)
        {
            this.patientInformationGateway = patientInformationGateway;
        }

        /// <summary>
        /// prid and ptid are forwarded unchanged, nulls included, so any filtering on missing keys
        /// is the gateway's choice.
        /// </summary>
        public IEnumerable<EmailDetail> GetEmailInformation(decimal? prid, decimal? ptid)
        {
            return this.patientInformationGateway.GetEmailInformation(prid, ptid);
        }

        public PatientDetails GetPatientDetails(decimal patientId)
        {
            return this.patientInformationGateway.GetPatientDetails(patientId);
        }

        /// <summary>
        /// Wraps the gateway result in a new ObservableCollection, which copies the items, so
        /// adding to or removing from the returned collection does not change the gateway's
        /// sequence.
        /// </summary>
        public ObservableCollection<PMHX> GetMOLSTDetails(decimal? prid, decimal? ptid)
        {
            return new ObservableCollection<PMHX>(this.patientInformationGateway.GetMOLSTDetails(prid, ptid));
        }
        /// <summary>
        /// Each read of this property calls the gateway again and builds a fresh collection, so two
        /// reads give two separate instances; cache the value if it is bound or read repeatedly.
        /// </summary>
        public ObservableCollection<PMHX> MOLSTSearchDetails
        {
            get
            {
                return new ObservableCollection<PMHX>(this.patientInformationGateway.GetMOLSTSearchDetails().ToList());
            }
        }
        public PatientNeonatalApgar GetPatientNeonatalApgarDetails(decimal patientId)
        {
            return this.patientInformationGateway.GetPatientNeonatalApgarDetails(patientId);
        }

        /// <summary>
        /// The insert and delete here pass their outcome straight through from the gateway, with no
        /// DataContext query in this class.
        /// </summary>
        public bool InsertMOLST(decimal? prid, decimal? ptid, string name)
        {
            return patientInformationGateway.InsertMOLST(prid, ptid, name);
        }

        public bool DeleteMOLST(long icd9Id)
        {
            return patientInformationGateway.DeleteMOLST(icd9Id);
        }
        /// <summary>
        /// Looks up the PT_MAIN row whose PTID equals patientId and always returns a row. For
        /// example, patientId 42 with a matching record gives that record, and null or an unknown
        /// id gives the EmptyRow over all PT_MAIN columns. Callers can then save it through
        /// SavePatientDetails, which inserts when the key column is null.
        /// </summary>
        public TableRow GetEditablePatientDetails(decimal? patientId)
        {
            TableRow result = default(TableRow);

            // A null id skips the query entirely, so the result stays null and the fallback below
            // supplies the empty row.
            if (patientId != null)
            {
                result = DataContext.Current
                    .Query("PT_MAIN")
                    .SelectAllColumns()
                    .Where(new { PTID = patientId.Value })
                    .AsRows()
                    .FirstOrDefault();
            }

            // No patient found, so return a new table.
            if (result != null)
            {
                return result;
            }
            else
            {
                // The fallback is built with the same SelectAllColumns shape as the lookup, so a
                // found row and a new row carry the same column set.
                return DataContext.Current.Query("PT_MAIN").SelectAllColumns().EmptyRow();
            }
        }

        /// <summary>
        /// Reads only 14 demographic and address columns of the patient row matching ptid, not the
        /// full PT_MAIN row, so a caller writing this row back can only touch those columns.
        /// </summary>
        public TableRow GetImportPatientdetails(decimal? ptid)
        {
            TableRow result = default(TableRow);

            if (ptid != null)
            {
                result = DataContext.Current
                    .Query(TableStringDeclarations.PT_MAIN)
                    .Select(new string[]{
               "FNAME", "LNAME", "MNAME", "DOB", "AGE", "SSN",
               "ADDR1", "ADDR2", "CITY", "STATE", "ZIP", "COUNTY",
               "SEX", "COUNTRY" })
                    .Where(new { PTID = ptid.Value })
                    .AsRows()
                    .FirstOrDefault();
            }

            // No patient found, so return a new table.
            if (result != null)
            {
                return result;
            }
            else
            {
                // The column list is repeated exactly so that the empty row has the same 14
                // columns as a found row; change both lists together or the two cases will differ
                // in shape.
                return DataContext.Current.Query(TableStringDeclarations.PT_MAIN).Select(new string[]{
               "FNAME", "LNAME", "MNAME", "DOB", "AGE", "SSN",
               "ADDR1", "ADDR2", "CITY", "STATE", "ZIP", "COUNTY",
               "SEX", "COUNTRY" }).EmptyRow();
            }

        }
        /// <summary>
        /// Returns only the first PR_PTRACE row for the chart even when several exist;
        /// GetRaceDetails returns them all as a DataTable.
        /// </summary>
        public TableRow GetEditableRaceDetails(decimal? prid)
        {
            TableRow result = default(TableRow);

            if (prid != null)
            {
                result = DataContext.Current
                    .Query(TableStringDeclarations.PR_PTRACE)
                    .SelectAllColumns()
                    .Where(new { PRID = prid.Value })
                    .AsRows()
                    .FirstOrDefault();
            }

            // No record found, so return a new table.
            if (result == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PR_PTRACE).SelectAllColumns().EmptyRow();
            }
            else
            {
                return result;
            }
        }


        /// <summary>
        /// prid must have a value: calling .Value on a null decimal? throws
        /// InvalidOperationException before any query runs. The same precondition holds for every
        /// Get…Details/DataTable reader below that uses .Value without a null check.
        /// </summary>
        public DataTable GetRaceDetails(decimal? prid)
        {
            return DataContext.Current
               .Query(TableStringDeclarations.PR_PTRACE)
                  .SelectAllColumns()
                  .Where(new { PRID = prid.Value })
                  .AsTable();
        }
        /// <summary>
        /// Same first-row-or-EmptyRow pattern as the race reader, applied to PR_DNR keyed by PRID.
        /// </summary>
        public TableRow GetEditableDnrDetails(decimal? prid)
        {
            TableRow result = default(TableRow);

            if (prid != null)
            {
                result = DataContext.Current
                    .Query(TableStringDeclarations.PR_DNR)
                    .SelectAllColumns()
                    .Where(new { PRID = prid.Value })
                    .AsRows()
                    .FirstOrDefault();
            }

            // No record found, so return a new table.
            if (result == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PR_DNR).SelectAllColumns().EmptyRow();
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// Returns every PR_DNR row for the chart; prid must not be null.
        /// </summary>
        public DataTable GetDnrDetails(decimal? prid)
        {
            return DataContext.Current
               .Query(TableStringDeclarations.PR_DNR)
                  .SelectAllColumns()
                  .Where(new { PRID = prid.Value })
                  .AsTable();
        }

        /// <summary>
        /// Delete(row) leaves it to the query layer to decide from the row which record to remove;
        /// the method returns true when at least one row was affected, so a delete that matches
        /// nothing returns false.
        /// </summary>
        public bool DeleteDnr(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_DNR).Delete(row).AsNonQuery() > 0;
        }

        /// <summary>
        /// Insert is unconditional here, with no key-column check as in SavePatientDetails, so
        /// inserting the same row twice adds it twice unless the table rejects it.
        /// </summary>
        public bool InsertDnr(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_DNR).Insert(row).AsNonQuery() > 0;
        }

        /// <summary>
        /// Race rows are deleted and inserted one row at a time, and each call reports success as
        /// more than zero affected rows.
        /// </summary>
        public bool DeleteRaces(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_PTRACE).Delete(row).AsNonQuery() > 0;
        }

        public bool InsertRaces(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_PTRACE).Insert(row).AsNonQuery() > 0;
        }

        /// <summary>
        /// Barriers follow the same first-row-or-EmptyRow pattern keyed by PRID, with
        /// GetBarriersDetails returning the full set.
        /// </summary>
        public TableRow GetEditableBarriersDetails(decimal? prid)
        {
            TableRow result = default(TableRow);

            if (prid != null)
            {
                result = DataContext.Current
                    .Query(TableStringDeclarations.PR_BARRIERS)
                    .SelectAllColumns()
                    .Where(new { PRID = prid.Value })
                    .AsRows()
                    .FirstOrDefault();
            }

            // No record found, so return a new table.
            if (result == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PR_BARRIERS).SelectAllColumns().EmptyRow();
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// prid must have a value or .Value throws before the query is built.
        /// </summary>
        public DataTable GetBarriersDetails(decimal? prid)
        {
            return DataContext.Current
               .Query(TableStringDeclarations.PR_BARRIERS)
                  .SelectAllColumns()
                  .Where(new { PRID = prid.Value })
                  .AsTable();
        }
        /// <summary>
        /// The table name and lookup name are passed through as strings, and the gateway decides
        /// how they are used.
        /// </summary>
        public IEnumerable<MultiSelectionTable> GetTableRecord(string tableName, decimal? prid, string lookupName)
        {
            return this.patientInformationGateway.GetTableRecord(tableName, prid, lookupName);
        }
        public IEnumerable<MultiSelectionTable> GetPertinentTableRecord(string tableName, decimal? prid, string lookupName)
        {
            return this.patientInformationGateway.GetPertinentTableRecord(tableName, prid, lookupName);
        }
        /// <summary>
        /// The V2 and V3 variants take the same arguments plus a criteria string and differ only in
        /// which gateway method they call.
        /// </summary>
        public IEnumerable<MultiSelectionTable> GetNeuroMentalPertinentTableRecordV2(string tableName, decimal? prid, string lookupName, string criteria)
        {
            return this.patientInformationGateway.GetNeuroMentalPertinentTableRecordV2(tableName, prid, lookupName, criteria);
        }
        public IEnumerable<MultiSelectionTable> GetNeuroMentalPertinentTableRecordV3(string tableName, decimal? prid, string lookupName, string criteria)
        {
            return this.patientInformationGateway.GetNeuroMentalPertinentTableRecordV3(tableName, prid, lookupName, criteria);
        }
        /// <summary>
        /// bodyPart is forwarded to the gateway as is, with no range check here.
        /// </summary>
        public IEnumerable<MultiSelectionTable> GetExamHeartTonePertinentTableRecord(string tableName, decimal? prid, int bodyPart, string lookupName)
        {
            return this.patientInformationGateway.GetExamHeartTonePertinentTableRecord(tableName, prid, bodyPart, lookupName);
        }
        /// <summary>
        /// Reads the first PR_BLOB row for the patient, or an EmptyRow when there is none, and in
        /// both cases adds an ATTACHMENTPATH column set to an empty string.
        /// </summary>
        public TableRow GetEditableAttachmentDetails(decimal? patientId)
        {
            TableRow result = default(TableRow);

            if (patientId != null)
            {
                result = DataContext.Current
                    .Query(TableStringDeclarations.PR_BLOB)
                    .SelectAllColumns()
                    .Where(new { PTID = patientId.Value })
                    .AsRows()
                    .FirstOrDefault();
            }

            // The null check must come before Add below, because Add is called on whichever row is
            // chosen; a found row and a new row therefore both come back with ATTACHMENTPATH
            // present and empty.
            result = result == null ? DataContext.Current.Query(TableStringDeclarations.PR_BLOB).SelectAllColumns().EmptyRow() : result;

            // No Attachments found, so return a new table.          
            result.Add(ColumnStringDeclarations.ATTACHMENTPATH, string.Empty);

            return result;
        }

        /// <summary>
        /// Despite the parameter name, the value is matched against the prid column of pr_main, so
        /// pass a chart id here and use GetAssociatedPatientDetailsPRMain to search by ptid.
        /// </summary>
        public TableRow GetEditablePatientDetailsPRMain(decimal? patientId)
        {
            TableRow result = default(TableRow);

            if (patientId != null)
            {
                result = DataContext.Current
                    .Query("pr_main")
                    .SelectAllColumns()
                    .Where(new { prid = patientId.Value })
                    .AsRows()
                    .FirstOrDefault();
            }

            // No patient found, so return a new table.
            if (result != null)
            {
                return result;
            }
            else
            {
                return DataContext.Current.Query("pr_main").SelectAllColumns().EmptyRow();
            }
        }

        /// <summary>
        /// Matches pr_main on ptid and returns only the first chart found when a patient has
        /// several; no ordering is applied, so which one comes first depends on the query layer.
        /// </summary>
        public TableRow GetAssociatedPatientDetailsPRMain(decimal? ptid)
        {
                  TableRow result = default(TableRow);

            if (ptid != null)
            {
                result = DataContext.Current
                    .Query("pr_main")
                    .SelectAllColumns()
                    .Where(new { ptid = ptid.Value })
                    .AsRows()
                    .FirstOrDefault();
            }

            // No patient found, so return a new table.
            if (result != null)
            {
                return result;
            }
            else
            {
                return DataContext.Current.Query("pr_main").SelectAllColumns().EmptyRow();
            }
        }


        /// <summary>
        /// Same first-row-or-EmptyRow pattern for PT_DELIVERY_PRESENTATION keyed by PTID.
        /// </summary>
        public TableRow GetEditableDeliveryPresentation(decimal? ptid)
        {
            TableRow result = default(TableRow);

            if (ptid != null)
            {
                result = DataContext.Current
                    .Query(TableStringDeclarations.PT_DELIVERY_PRESENTATION)
                    .SelectAllColumns()
                    .Where(new { PTID = ptid.Value })
                    .AsRows()
                    .FirstOrDefault();
            }

            // No patient found, so return a new table.
            if (result == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PT_DELIVERY_PRESENTATION).SelectAllColumns().EmptyRow();
            }
            else
            {
                return result;
            }
        }
        /// <summary>
        /// Reads go through the gateway, while DeletePhoneDetails below removes rows directly with
        /// DataContext.
        /// </summary>
        public IEnumerable<PhoneDetails> GetPhoneInformation(decimal? prid, decimal? ptid)
        {
            return this.patientInformationGateway.GetPhoneInformation(prid, ptid);
        }

        /// <summary>
        /// Deletes by the row id column SQL_PR_PT_PHONE_ID and returns true only if a row was
        /// removed, so an id that has already been deleted returns false.
        /// </summary>
        public bool DeletePhoneDetails(decimal phoneDetailsId)
        {
            return DataContext.Current
              .Query(TableStringDeclarations.PR_PT_PHONE)
                  .Delete()
                  .Where(new Dictionary<string, object>() { { ColumnStringDeclarations.SQL_PR_PT_PHONE_ID, phoneDetailsId } })
                  .AsNonQuery() > 0;
        }

        /// <summary>
        /// For each name in patientTables, removes every row whose PTID equals ptid, but only if
        /// the name matches an entry in the metadata list that is flagged as a table. Names that
        /// are unknown or not tables are skipped silently. Row counts are discarded and nothing is
        /// returned, so callers get no report of what was deleted.
        /// </summary>
        public void DeletePatientFromPatientTables(decimal ptid, string[] patientTables)
        {
            patientTables.ForEach(patientTable =>
            {
                // The name match ignores case, so "pt_main" and "PT_MAIN" both pass. Because the
                // check requires IsTable == true, metadata entries flagged otherwise are never
                // deleted from.
                if (OptiMobileContext.Current.MetadataTables.Where(tb => tb.IsTable == true && tb.TableName.Equals(patientTable,
                    StringComparison.InvariantCultureIgnoreCase)).Count() > 0)
                {
                    // Each table is deleted by its own query in array order; a failure partway
                    // leaves the earlier tables already cleared.
                    DataContext.Current
                       .Query(patientTable)
                       .Delete()
                       .Where(new Dictionary<string, object>() { { ColumnStringDeclarations.PTID, ptid } })
                       .AsNonQuery();
                }
            });
        }

        /// <summary>
        /// Same guarded loop as above, but the delete criterion is the PRID column, for tables
        /// keyed by chart rather than by patient.
        /// </summary>
        public void DeletePatientFromPrPatientTables(decimal prid, string[] prPatientTables)
        {
            prPatientTables.ForEach(prPatientTable =>
            {
                if (OptiMobileContext.Current.MetadataTables.Where(tb => tb.IsTable == true && tb.TableName.Equals(prPatientTable,
                    StringComparison.InvariantCultureIgnoreCase)).Count() > 0)
                {
                    DataContext.Current
                       .Query(prPatientTable)
                       .Delete()
                       .Where(new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, prid } })
                       .AsNonQuery();
                }
            });
        }

        /// <summary>
        /// prid-style precondition applies here with ptid: a null ptid throws on .Value.
        /// </summary>
        public DataTable GetDeliveryPresentation(decimal? ptid)
        {
            return DataContext.Current
              .Query(TableStringDeclarations.PT_DELIVERY_PRESENTATION)
                 .SelectAllColumns()
                 .Where(new { PTID = ptid.Value })
                 .AsTable();
        }
        /// <summary>
        /// Maternal disease, delivery complication, tocolytic, membrane and eyecare readers below
        /// all repeat the same pair: a first-row-or-EmptyRow editable reader and a full DataTable
        /// reader keyed by PTID.
        /// </summary>
        public TableRow GetEditableMaternalDisease(decimal? ptid)
        {
            TableRow result = default(TableRow);

            if (ptid != null)
            {
                result = DataContext.Current
                    .Query(TableStringDeclarations.PT_MATERNAL_DISEASE)
                    .SelectAllColumns()
                    .Where(new { PTID = ptid.Value })
                    .AsRows()
                    .FirstOrDefault();
            }

            // No patient found, so return a new table.
            if (result == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PT_MATERNAL_DISEASE).SelectAllColumns().EmptyRow();
            }
            else
            {
                return result;
            }
        }

        public DataTable GetMaternalDisease(decimal? ptid)
        {
            return DataContext.Current
              .Query(TableStringDeclarations.PT_MATERNAL_DISEASE)
                 .SelectAllColumns()
                 .Where(new { PTID = ptid.Value })
                 .AsTable();
        }

        /// <summary>
        /// Returns every PR_PT_PHONE row for the patient across all charts, because only PTID is
        /// filtered.
        /// </summary>
        public DataTable GetPhoneInformationDetails(decimal? ptid)
        {
            return DataContext.Current
              .Query(TableStringDeclarations.PR_PT_PHONE)
                 .SelectAllColumns()
                 .Where(new { PTID = ptid.Value })
                 .AsTable();
        }

        public TableRow GetEditableDeliveryComplications(decimal? ptid)
        {
            TableRow result = default(TableRow);

            if (ptid != null)
            {
                result = DataContext.Current
                    .Query(TableStringDeclarations.PT_DELIVERY_COMP)
                    .SelectAllColumns()
                    .Where(new { PTID = ptid.Value })
                    .AsRows()
                    .FirstOrDefault();
            }

            // No patient found, so return a new table.
            if (result == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PT_DELIVERY_COMP).SelectAllColumns().EmptyRow();
            }
            else
            {
                return result;
            }
        }

        public DataTable GetDeliveryComplications(decimal? ptid)
        {
            return DataContext.Current
              .Query(TableStringDeclarations.PT_DELIVERY_COMP)
                 .SelectAllColumns()
                 .Where(new { PTID = ptid.Value })
                 .AsTable();
        }
        /// <summary>
        /// Only the first PT_NEO_TOCOLYTICS row is returned for editing; the full set comes from
        /// GetNeoTocolytics.
        /// </summary>
        public TableRow GetEditableNeoTocolytics(decimal? ptid)
        {
            TableRow result = default(TableRow);

            if (ptid != null)
            {
                result = DataContext.Current
                    .Query(TableStringDeclarations.PT_NEO_TOCOLYTICS)
                    .SelectAllColumns()
                    .Where(new { PTID = ptid.Value })
                    .AsRows()
                    .FirstOrDefault();
            }

            // No patient found, so return a new table.
            if (result == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PT_NEO_TOCOLYTICS).SelectAllColumns().EmptyRow();
            }
            else
            {
                return result;
            }
        }

        public DataTable GetNeoTocolytics(decimal? ptid)
        {
            return DataContext.Current
              .Query(TableStringDeclarations.PT_NEO_TOCOLYTICS)
                 .SelectAllColumns()
                 .Where(new { PTID = ptid.Value })
                 .AsTable();
        }

        public TableRow GetEditableNeoMembranes(decimal? ptid)
        {
            TableRow result = default(TableRow);

            if (ptid != null)
            {
                result = DataContext.Current
                    .Query(TableStringDeclarations.PT_NEO_MEMBRANES)
                    .SelectAllColumns()
                    .Where(new { PTID = ptid.Value })
                    .AsRows()
                    .FirstOrDefault();
            }

            // No patient found, so return a new table.
            if (result == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PT_NEO_MEMBRANES).SelectAllColumns().EmptyRow();
            }
            else
            {
                return result;
            }
        }
        /// <summary>
        /// Reads the PT_NEONATAL row for the patient; the APGAR rows are looked up separately
        /// through GetEditableNeonatalApgarDetails using a neonatal row id.
        /// </summary>
        public TableRow GetEditableNeonatalDetails(decimal? patientId)
        {
            TableRow result = default(TableRow);

            if (patientId != null)
            {
                result = DataContext.Current
                    .Query(TableStringDeclarations.PT_NEONATAL)
                    .SelectAllColumns()
                    .Where(new { PTID = patientId.Value })
                    .AsRows()
                    .FirstOrDefault();
            }

            // No patient found, so return a new table.
            if (result != null)
            {
                return result;
            }
            else
            {
                return DataContext.Current.Query(TableStringDeclarations.PT_NEONATAL).SelectAllColumns().EmptyRow();
            }
        }
        /// <summary>
        /// Looks up the PT_NEO_APGAR row by NEONATALPTROWID instead of PTID, then splits its APGAR
        /// column into five separate columns so each score can be edited on its own.
        /// SavePatientDetails rejoins them for this table before writing.
        /// </summary>
        public TableRow GetEditableNeonatalApgarDetails(decimal? neonatalRowId)
        {
            TableRow result = default(TableRow);
            // A null id leaves result null so that the EmptyRow fallback below is used.
            if (neonatalRowId != null)
            {
                result = DataContext.Current
                  .Query(TableStringDeclarations.PT_NEO_APGAR)
                  .SelectAllColumns()
                  .Where(new { NEONATALPTROWID = neonatalRowId.Value })
                  .AsRows()
                  .FirstOrDefault();
            }

            // The empty row must be chosen before SetApgarParameters runs, since that helper reads
            // row["APGAR"] and adds columns to the row it is given.
            result = result == null ? DataContext.Current.Query(TableStringDeclarations.PT_NEO_APGAR).SelectAllColumns().EmptyRow() : result;

            // Adds PULSE, RESPIRATION, ACTIVITY, IRRITABILITY and APPEARANCE to the returned row,
            // whether the row was found or is new.
            SetApgarParameters(ref result);
            return result;
        }
        /// <summary>
        /// Splits the APGAR text on commas into exactly five positional values and adds them as
        /// decimal? columns in the order pulse, respiration, activity, irritability, appearance.
        /// For example "2,1,2,0,1" gives PULSE 2, RESPIRATION 1, ACTIVITY 2, IRRITABILITY 0 and
        /// APPEARANCE 1. Any other part count sets all five to null.
        /// </summary>
        private static void SetApgarParameters(ref TableRow row)
        {
            // Returns null when the split did not give five parts or when the part is empty, and
            // otherwise parses the part with Convert.ToDecimal. A non-numeric part such as "x"
            // throws FormatException instead of yielding null.
            Func<bool, int, string[], decimal?> getApgarValue = (partsCorrect, index, parts) =>
            {
                decimal? returnValue = null;
                // The partsCorrect test comes first so that the index is never read from a short
                // array; with "2,1" the && stops before parts[3] would go out of range.
                if (partsCorrect && !string.IsNullOrEmpty(Convert.ToString(parts[index])))
                    returnValue = Convert.ToDecimal(parts[index]);

                return returnValue;
            };
            // Convert.ToString turns a null APGAR into an empty string, and splitting that gives a
            // single empty part, so a new row ends up with all five values null.
            var apgarValues = Convert.ToString(row["APGAR"]).Split(new char[] { ',' });

            // The value is kept as a flag and passed into each call, so a malformed string nulls
            // all five columns together rather than filling some of them.
            bool apgarValuesCorrect = apgarValues.Length == 5;

            // The index order here must match the join order in SetApgarValue, or values would
            // move between columns on every load and save.
            row.Add(ColumnStringDeclarations.PULSE, getApgarValue(apgarValuesCorrect, 0, apgarValues));
            row.Add(ColumnStringDeclarations.RESPIRATION, getApgarValue(apgarValuesCorrect, 1, apgarValues));
            row.Add(ColumnStringDeclarations.ACTIVITY, getApgarValue(apgarValuesCorrect, 2, apgarValues));
            row.Add(ColumnStringDeclarations.IRRITABILITY, getApgarValue(apgarValuesCorrect, 3, apgarValues));
            row.Add(ColumnStringDeclarations.APPEARANCE, getApgarValue(apgarValuesCorrect, 4, apgarValues));
        }
        /// <summary>
        /// Rebuilds the APGAR column from the five split columns, joined with commas in the same
        /// order SetApgarParameters reads them. For example PULSE 2, RESPIRATION null and 1 for the
        /// rest gives "2,,1,1,1", which splits back with RESPIRATION null.
        /// </summary>
        private static void SetApgarValue(ref TableRow row, string tableName)
        {
            // Only the APGAR table is rewritten. The table name is uppercased before the
            // comparison, so the caller's casing does not matter, but a null tableName throws
            // NullReferenceException here.
            if (tableName.ToUpper() == TableStringDeclarations.PT_NEO_APGAR)
                row["APGAR"] = Convert.ToString(row[ColumnStringDeclarations.PULSE]) + "," + Convert.ToString(row[ColumnStringDeclarations.RESPIRATION]) + "," +
                                                        Convert.ToString(row[ColumnStringDeclarations.ACTIVITY]) + "," + Convert.ToString(row[ColumnStringDeclarations.IRRITABILITY]) + "," +
                                                         Convert.ToString(row[ColumnStringDeclarations.APPEARANCE]);
        }

        /// <summary>
        /// Full set of membrane rows for the patient; ptid must have a value.
        /// </summary>
        public DataTable GetNeoMembranes(decimal? ptid)
        {
            return DataContext.Current
              .Query(TableStringDeclarations.PT_NEO_MEMBRANES)
                 .SelectAllColumns()
                 .Where(new { PTID = ptid.Value })
                 .AsTable();
        }
        public TableRow GetEditableNeoEyecare(decimal? ptid)
        {
            TableRow result = default(TableRow);

            if (ptid != null)
            {
                result = DataContext.Current
                    .Query(TableStringDeclarations.PT_NEO_EYECARE)
                    .SelectAllColumns()
                    .Where(new { PTID = ptid.Value })
                    .AsRows()
                    .FirstOrDefault();
            }

            // No patient found, so return a new table.
            if (result == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PT_NEO_EYECARE).SelectAllColumns().EmptyRow();
            }
            else
            {
                return result;
            }
        }
        /// <summary>
        /// Full set of eyecare rows for the patient; ptid must have a value.
        /// </summary>
        public DataTable GetNeoEyecare(decimal? ptid)
        {
            return DataContext.Current
              .Query(TableStringDeclarations.PT_NEO_EYECARE)
                 .SelectAllColumns()
                 .Where(new { PTID = ptid.Value })
                 .AsTable();
        }
        /// <summary>
        /// Looks up one PT_RELATIVES row by its own row id (SQL_PT_RELATIVES_ID), not by patient,
        /// and falls back to an EmptyRow for new relatives.
        /// </summary>
        public TableRow GetEditablePatientRelative(decimal? relativeId)
        {
            TableRow result = default(TableRow);

            if (relativeId != null)
            {
                result = DataContext.Current
                    .Query("PT_RELATIVES")
                    .SelectAllColumns()
                    .Where(new { SQL_PT_RELATIVES_ID = relativeId.Value })
                    .AsRows()
                    .FirstOrDefault();
            }

            // No patient found, so return a new table.
            if (result != null)
            {
                return result;
            }
            else
            {
                return DataContext.Current.Query("PT_RELATIVES").SelectAllColumns().EmptyRow();
            }
        }
        /// <summary>
        /// Delegates with a null identity column, so the insert branch takes the plain AsNonQuery
        /// path.
        /// </summary>
        public bool SavePatientDetails(TableRow patientDetails, string criteriaColumn, string tableName)
        {
            return this.SavePatientDetails(patientDetails, criteriaColumn, tableName, null);
        }
        /// <summary>
        /// Upserts one row. When the criteria column's value is null the row is inserted, and
        /// otherwise the row with that key is updated. For example, a row from
        /// GetEditablePatientDetails with PTID null is inserted, while one with PTID 42 updates
        /// WHERE PTID = 42. Returns true when at least one row was affected.
        /// </summary>
        public bool SavePatientDetails(TableRow patientDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity)
        {
            // Runs before the insert-or-update choice so that for the APGAR table the composite
            // column reflects any edits to the five split columns; for every other table it does
            // nothing.
            SetApgarValue(ref patientDetails, tableName);

            int result;
            // The criteria column name is uppercased for both the lookup and the WHERE key, so
            // callers may pass it in any case, but a null name throws NullReferenceException.
            if (patientDetails.Value(criteriaColumn.ToUpper()) == null)
            {
                // When an identity column name is supplied, the insert uses the AsNonQuery
                // overload that takes that column name; otherwise the plain overload is used.
                if (string.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                    result = DataContext.Current
                        .Query(tableName)
                        .Insert(patientDetails)
                        .AsNonQuery();
                else
                    result = DataContext.Current
                     .Query(tableName)
                     .Insert(patientDetails)
                        .AsNonQuery(columnToBeUpdatedWithIdentity);
            }
            else
            {
                // The update touches only rows whose key equals the row's current key value, so
                // changing the key column on the row before saving redirects the update to that
                // other key.
                result = DataContext.Current
                .Query(tableName)
                .Update(patientDetails)
                .Where(new Dictionary<string, object>() { { criteriaColumn.ToUpper(), patientDetails.Value(criteriaColumn.ToUpper()) } })
                .AsNonQuery();
            }

            // A zero count, for example an update whose key no longer exists, returns false
            // without throwing.
            return result > 0;
        }

        /// EKG Import
        public ObservableCollection<EkgImportAttachment> GetEkgImportAttachment(decimal prid)
        {
            // EKG attachment listing, soft deletion and content retrieval are handled entirely by
            // the gateway; the flag, user id and date are forwarded unchanged.
            return patientInformationGateway.GetEkgImportAttachment(prid);
        }

        public decimal DeleteEkgImportAttachment(decimal id, decimal deletedFlag, decimal userId, System.DateTime recordDate)
        {
            return patientInformationGateway.DeleteEkgImportAttachment(id, deletedFlag, userId, recordDate);
        }

        public byte[] GetAttachmentContent(decimal id)
        {
            return patientInformationGateway.GetAttachmentContent(id);
        }

        /// <summary>
        /// The delivery, maternal, tocolytic, membrane and eyecare Insert/Delete pairs below each
        /// act on a single row of their table and report success as more than zero affected rows.
        /// </summary>
        public bool InsertDeliveryPresentation(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PT_DELIVERY_PRESENTATION).Insert(row).AsNonQuery() > 0;
        }

        public bool DeleteDeliveryPresentation(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PT_DELIVERY_PRESENTATION).Delete(row).AsNonQuery() > 0;
        }

        public bool InsertMaternalDisease(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PT_MATERNAL_DISEASE).Insert(row).AsNonQuery() > 0;
        }

        public bool DeleteMaternalDisease(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PT_MATERNAL_DISEASE).Delete(row).AsNonQuery() > 0;
        }

        public bool InsertDeliveryComplication(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PT_DELIVERY_COMP).Insert(row).AsNonQuery() > 0;
        }

        public bool DeleteDeliveryComplication(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PT_DELIVERY_COMP).Delete(row).AsNonQuery() > 0;
        }
        public bool InsertNeoTocolytics(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PT_NEO_TOCOLYTICS).Insert(row).AsNonQuery() > 0;
        }

        public bool DeleteNeoTocolytics(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PT_NEO_TOCOLYTICS).Delete(row).AsNonQuery() > 0;
        }

        public bool InsertNeoMembranes(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PT_NEO_MEMBRANES).Insert(row).AsNonQuery() > 0;
        }

        public bool DeleteNeoMembranes(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PT_NEO_MEMBRANES).Delete(row).AsNonQuery() > 0;
        }

        public bool InsertNeoEyecare(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PT_NEO_EYECARE).Insert(row).AsNonQuery() > 0;
        }

        public bool DeleteNeoEyecare(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PT_NEO_EYECARE).Delete(row).AsNonQuery() > 0;
        }

        /// <summary>
        /// Delegates with a null identity column, so inserts use the plain AsNonQuery path.
        /// </summary>
        public bool SaveRelativeDetails(TableRow patientRelative, string criteriaColumn, string tableName)
        {
            return this.SaveRelativeDetails(patientRelative, criteriaColumn, tableName, null);
        }
        /// <summary>
        /// Same insert-or-update rule as SavePatientDetails, keyed by whether the uppercased
        /// criteria column is null, but without the APGAR rebuild step.
        /// </summary>
        public bool SaveRelativeDetails(TableRow patientRelative, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity)
        {
            int result;
            if (patientRelative.Value(criteriaColumn.ToUpper()) == null)
            {
                if (string.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                    result = DataContext.Current
                        .Query(tableName)
                        .Insert(patientRelative)
                        .AsNonQuery();
                else
                    result = DataContext.Current
                     .Query(tableName)
                     .Insert(patientRelative)
                        .AsNonQuery(columnToBeUpdatedWithIdentity);
            }
            else
            {
                result = DataContext.Current
                .Query(tableName)
                .Update(patientRelative)
                .Where(new Dictionary<string, object>() { { criteriaColumn.ToUpper(), patientRelative.Value(criteriaColumn.ToUpper()) } })
                .AsNonQuery();
            }

            return result > 0;
        }

        /// <summary>
        /// Deletes only the PT_MAIN row for the patient; rows in other patient tables are removed
        /// separately through DeletePatientFromPatientTables.
        /// </summary>
        public bool DeletePatientDetails(decimal patientId)
        {
            return DataContext.Current
              .Query("PT_MAIN")
                  .Delete()
                  .Where(new Dictionary<string, object>() { { ColumnStringDeclarations.PTID, patientId } })
                  .AsNonQuery() > 0;
        }

        /// <summary>
        /// Deletes by the email row id and returns false when no row had that id.
        /// </summary>
        public bool DeleteEmailDetails(decimal emailDetailsId)
        {
            return DataContext.Current
              .Query(TableStringDeclarations.PR_PT_EMAIL)
                  .Delete()
                  .Where(new Dictionary<string, object>() { { ColumnStringDeclarations.SQL_PR_PT_EMAIL_ID, emailDetailsId } })
                  .AsNonQuery() > 0;
        }

        #region Patient Relatives
        /// <summary>
        /// Relative and APGAR lists come from the gateway; deletes in this region go straight to
        /// the database.
        /// </summary>
        public IEnumerable<PatientDetails> GetRelativeInformation(decimal? prid)
        {
            return this.patientInformationGateway.GetRelativeInformation(prid);
        }

        public IEnumerable<PatientNeonatalApgar> GetNeonatalApgarInformation(decimal? ptid)
        {
            return this.patientInformationGateway.GetNeonatalApgarInformation(ptid);
        }
        /// <summary>
        /// Removes one relative row by its row id.
        /// </summary>
        public bool DeleteRelativeDetails(decimal relativeId)
        {
            return DataContext.Current
              .Query("PT_RELATIVES")
                  .Delete()
                  .Where(new Dictionary<string, object>() { { ColumnStringDeclarations.SQL_PT_RELATIVES_ID, relativeId } })
                  .AsNonQuery() > 0;
        }

        /// <summary>
        /// Removes every PT_RELATIVES row whose RELATED_PTID matches, which can be several rows,
        /// and returns true if any were deleted.
        /// </summary>
        public bool DeleteAssociatedRelativeDetails(decimal relatedPTID)
        {
            return DataContext.Current
              .Query("PT_RELATIVES")
                  .Delete()
                  .Where(new Dictionary<string, object>() { { ColumnStringDeclarations.RELATED_PTID, relatedPTID } })
                  .AsNonQuery() > 0;
        }

        #endregion

        #region NeonatalApgar
        /// <summary>
        /// Deletes a single APGAR row by its row id; the neonatal row it belongs to is left in
        /// place.
        /// </summary>
        public bool DeleteNeonatalApgarDetails(decimal neonatalApgarId)
        {
            return DataContext.Current
              .Query(TableStringDeclarations.PT_NEO_APGAR)
                  .Delete()
                  .Where(new Dictionary<string, object>() { { ColumnStringDeclarations.SQL_PT_NEO_APGAR_ID, neonatalApgarId } })
                  .AsNonQuery() > 0;
        }
        #endregion


        /// <summary>
        /// True when pr_main has at least one row with this ptid; a null ptid returns false without
        /// querying.
        /// </summary>
        public bool IsPatient(decimal? ptid)
        {
            TableRow result = default(TableRow);

            if (ptid != null)
            {
                result = DataContext.Current
                    .Query("pr_main")
                    .SelectAllColumns()
                    .Where(new { ptid = ptid.Value })
                    .AsRows()
                    .FirstOrDefault();
            }

            // Loading all columns of the first match only to test for null works, but any matching
            // row gives the same answer.
            return result != null;
        }

        /// <summary>
        /// Both sequence readers take non-null keys and return whatever the gateway computes.
        /// </summary>
        public decimal GetMaxphoneNumberSeq(decimal prid, decimal ptid)
        {
            return patientInformationGateway.GetMaxphoneNumberSeq(prid, ptid);
        }
        public decimal GetMaxEmailIdSeq(decimal prid, decimal ptid)
        {
            return patientInformationGateway.GetMaxEmailIdSeq(prid, ptid);
        }
        /// <summary>
        /// Returns the first row of tableName matching every criteria entry, or an EmptyRow of the
        /// table when nothing matches. A null criteria throws NullReferenceException at Keys.
        /// </summary>
        public TableRow GetTableRow(string tableName, Dictionary<string, object> criteria)
        {
            TableRow result = default(TableRow);
            // An empty dictionary drops the filter entirely, so the first row of the whole table
            // is returned instead of none.
            if (criteria.Keys.Count > 0)
                result = DataContext.Current
                    .Query(tableName)
                    .SelectAllColumns()
                    .Where(criteria)
                    .AsRows()
                    .FirstOrDefault();
            else
                result = DataContext.Current
                    .Query(tableName)
                    .SelectAllColumns()
                    .AsRows()
                    .FirstOrDefault();

            // No patient found, so return a new table.
            if (result != null)
            {
                return result;
            }
            else
            {
                // The fallback is built over all columns of the same table, so a found row and a
                // new row have the same shape.
                return DataContext.Current.Query(tableName).SelectAllColumns().EmptyRow();
            }
        }
        /// <summary>
        /// Passed straight to the gateway.
        /// </summary>
        public bool IsInjuryAssessmentPerformed(decimal patientId)
        {
            return this.patientInformationGateway.IsInjuryAssessmentPerformed(patientId);
        }
        /// <summary>
        /// Unlike GetTableRow, the criteria is always passed to Where, even when it is empty, so
        /// how an empty dictionary behaves is left to the query layer.
        /// </summary>
        public DataTable GetDataTable(string tableName, Dictionary<string, object> criteria)
        {
            return DataContext.Current
                               .Query(tableName)
                                  .SelectAllColumns()
                                  .Where(criteria)
                                  .AsTable();

        }

        /// <summary>
        /// Both readers here come from the gateway; relatedPrid may be null and is forwarded as is.
        /// </summary>
        public IEnumerable<PatientDetails> GetRelatednokInformation(decimal? relatedPrid)
        {
            return this.patientInformationGateway.GetRelatednokInformation(relatedPrid);
        }

        public LookupValue[] GetRelativeLookup()
        {
            return this.patientInformationGateway.GetRelativeLookup();
        }
        /// <summary>
        /// Same first-row-or-EmptyRow pattern for PR_RESPONSEMODE_DESCR keyed by PRID.
        /// </summary>
        public TableRow GetEditableRefModeDescriptors(decimal? prid)
        {
            TableRow result = default(TableRow);

            if (prid != null)
            {
                result = DataContext.Current
                    .Query(TableStringDeclarations.PR_RESPONSEMODE_DESCR)
                    .SelectAllColumns()
                    .Where(new { PRID = prid.Value })
                    .AsRows()
                    .FirstOrDefault();
            }

            // No row for the chart, so return a new table.
            if (result == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PR_RESPONSEMODE_DESCR).SelectAllColumns().EmptyRow();
            }
            else
            {
                return result;
            }
        }
        /// <summary>
        /// Full set of response-mode rows for the chart; prid must have a value.
        /// </summary>
        public DataTable GetRefModeDescriptors(decimal? prid)
        {
            return DataContext.Current
              .Query(TableStringDeclarations.PR_RESPONSEMODE_DESCR)
                 .SelectAllColumns()
                 .Where(new { PRID = prid.Value })
                 .AsTable();
        }

        /// <summary>
        /// Passed straight to the gateway, which returns the success flag.
        /// </summary>
        public bool UpdateBrachialPulseRecord(decimal? prid)
        {
            return patientInformationGateway.UpdateBrachialPulseRecord(prid);
        }
       
        /// <summary>
        /// Saves a row whose CODE decides the action. With a null key and a CODE it inserts, and
        /// with a null key and no CODE it does nothing and returns false. With a key and a CODE it
        /// updates, and with a key but no CODE it deletes. Clearing CODE on an existing row
        /// therefore removes it.
        /// </summary>
        public bool SavePRNegative(TableRow row, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity)
        {
            int result;
            if (row.Value(criteriaColumn.ToUpper()) == null)
            {
                // The CODE column is read by its literal uppercase name, so the row must carry it
                // under that name.
                if (row.Value("CODE") != null)
                {
                    if (string.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                        result = DataContext.Current
                            .Query(tableName)
                            .Insert(row)
                            .AsNonQuery();
                    else
                        result = DataContext.Current
                         .Query(tableName)
                         .Insert(row)
                            .AsNonQuery(columnToBeUpdatedWithIdentity);
                }
                else
                {
                    // Nothing was written, so the method returns false even though this is an
                    // expected outcome for an empty new entry.
                    result = 0;
                }
            }
            else
            {
                // This branch is reached only when the key column has a value, that is, for a row
                // that already exists.
                if (row.Value("CODE") != null)
                {
                    result = DataContext.Current
                         .Query(tableName)
                         .Update(row)
                         .Where(new Dictionary<string, object>() { { criteriaColumn, row.Value(criteriaColumn.ToUpper()) } })
                         .AsNonQuery();
                }
                else
                {
                    // When CODE has been cleared on an existing row, that row is deleted instead
                    // of being saved with an empty code.
                    result = DataContext.Current
                        .Query(tableName)
                        .Delete(row)
                        .Where(new Dictionary<string, object>() { { criteriaColumn, row.Value(criteriaColumn.ToUpper()) } })
                        .AsNonQuery();
                }
            }

            // True for any insert, update or delete that affected at least one row.
            return result > 0;
        }


        /// <summary>
        /// Barrier rows are removed and added one row at a time, like races and DNR.
        /// </summary>
        public bool DeleteBarriers(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_BARRIERS).Delete(row).AsNonQuery() > 0;
        }

        public bool InsertBarriers(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_BARRIERS).Insert(row).AsNonQuery() > 0;
        }


        /// <summary>
        /// Both DataTable readers here come from the gateway, with prid forwarded unchanged.
        /// </summary>
        public System.Data.DataTable GetAssignRoomForChartTitle(decimal? prid)
        {
            return this.patientInformationGateway.GetAssignRoomForChartTitle(prid);
        }

        public System.Data.DataTable GetCrewMembers(decimal? prid)
        {
            return this.patientInformationGateway.GetCrewMembers(prid);
        }

        /// <summary>
        /// Reads only the PRID, DT_EXPECTED and row-id columns of the first HOSPSTATUS_PR_DETAILS
        /// row for the chart. Despite the parameter name, the value is matched against prid.
        /// </summary>
        public TableRow Get_HOSPSTATUS_PR_DETAILS(decimal? patientId)
        {
               TableRow result = default(TableRow);

            if (patientId != null)
            {
                result = DataContext.Current
                    .Query("HOSPSTATUS_PR_DETAILS")
                    .Select(new string[] { ColumnStringDeclarations.PRID, ColumnStringDeclarations.DT_EXPECTED, ColumnStringDeclarations.SQL_HOSPSTATUS_PR_DETAILS_ID })
                    .Where(new { prid = patientId.Value })
                    .AsRows()
                    .FirstOrDefault();
            }

            // No patient found, so return a new table.
            if (result != null)
            {
                return result;
            }
            else
            {
                // The fallback uses the same three-column selection so that a new row can be saved
                // through SAVE_HOSPSTATUS_PR_DETAILS with the same shape.
                return DataContext.Current.Query("HOSPSTATUS_PR_DETAILS")
                     .Select(new string[] { ColumnStringDeclarations.PRID, ColumnStringDeclarations.DT_EXPECTED, ColumnStringDeclarations.SQL_HOSPSTATUS_PR_DETAILS_ID })
                     .EmptyRow();
            }
        }

        /// <summary>
        /// Same insert-or-update rule as SavePatientDetails: a null uppercased key column inserts
        /// and a present key updates, with no APGAR rebuild.
        /// </summary>
        public bool SAVE_HOSPSTATUS_PR_DETAILS(TableRow patientDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity)
        {
            int result;
            if (patientDetails.Value(criteriaColumn.ToUpper()) == null)
            {
                if (string.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                    result = DataContext.Current
                        .Query(tableName)
                        .Insert(patientDetails)
                        .AsNonQuery();
                else
                    result = DataContext.Current
                     .Query(tableName)
                     .Insert(patientDetails)
                        .AsNonQuery(columnToBeUpdatedWithIdentity);
            }
            else
            {
                result = DataContext.Current
                .Query(tableName)
                .Update(patientDetails)
                .Where(new Dictionary<string, object>() { { criteriaColumn.ToUpper(), patientDetails.Value(criteriaColumn.ToUpper()) } })
                .AsNonQuery();
            }

            // Returns false when no row was inserted or updated.
            return result > 0;
        }
    }
}
