/*
 * Reads and writes followup records keyed by a patient record id (PRID). Table-level work
 * (editable rows, saves, row inserts and deletes, DataTable reads) goes straight through the query
 * builder on DataContext.Current. Lists, lookups, sequence numbers, privileges and the ICD-style
 * code operations are passed to the injected IFollowupGateway. The editable-detail getters hand
 * back either the first stored row for the PRID or an empty row shaped like the table, so a form
 * can bind to it either way. The three save methods choose between insert and update by whether
 * the row already carries a value in its criteria column.
 */
using pelsaZo.Application.Services;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Common;
using pelsaZo.Data.Gateways;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace pelsaZo.Application.Services
{
    /// <summary>
    /// Holds no state besides the gateway; each database call opens its query from
    /// DataContext.Current at the time of the call.
    /// </summary>
    class FollowupService : IFollowupService
    {
        /// <summary>
        /// Set once in the constructor and used by every delegating member; a null gateway only
        /// fails when one of those members is called.
        /// </summary>
        IFollowupGateway _followupGateway;

        public FollowupService(IFollowupGateway followupGateway)
        {
            _followupGateway = followupGateway;
        }

        /// <summary>
        /// Returns the first PR_HOSP_UPDATE row whose PRID matches. A null prid skips the lookup
        /// entirely. When prid is 12 and no row exists, FirstOrDefault gives null and the ?? falls
        /// through to an empty row of the same table, which is ready to fill and save as a new
        /// record.
        /// </summary>
        public TableRow GetEditableHospUpdateDetails(decimal? prid)
        {
            var details = prid.HasValue
                ? DataContext.Current.Query(TableStringDeclarations.PR_HOSP_UPDATE).SelectAllColumns().Where(new { PRID = prid.Value }).AsRows().FirstOrDefault()
                : null;

            return details ?? DataContext.Current.Query(TableStringDeclarations.PR_HOSP_UPDATE).SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// Upserts one row into tableName. The criteria column is uppercased before it is read from
        /// the row or used in the WHERE, so the row's keys must match that casing. Returns true
        /// only when at least one row was affected, so an update whose key matches nothing returns
        /// false.
        /// </summary>
        public bool SaveExtRptDetails(TableRow extRptDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity)
        {
            int recordsinserted;
            // A null key value marks the row as new and sends it down the insert path; any
            // non-null value is treated as the key of an existing record.
            if (extRptDetails.Value(criteriaColumn.ToUpper()) == null)
            {
                // With no identity column named, the plain AsNonQuery overload runs; otherwise the
                // column name is passed to the overload that takes it.
                if (string.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                {                    
                    recordsinserted = DataContext.Current.Query(tableName).Insert(extRptDetails).AsNonQuery();
                }
                else
                {
                    recordsinserted = DataContext.Current.Query(tableName).Insert(extRptDetails).AsNonQuery(columnToBeUpdatedWithIdentity);
                }
            }
            else
            {
                // Updates only rows whose criteria column equals this row's value. For example,
                // with criteriaColumn "seq" and a value of 3, the WHERE becomes SEQ = 3.
                recordsinserted= DataContext.Current.Query(tableName).Update(extRptDetails).Where(new System.Collections.Generic.Dictionary<string, object>() { { criteriaColumn.ToUpper(), extRptDetails.Value(criteriaColumn.ToUpper()) } }).AsNonQuery();
            }

            return recordsinserted > 0;
        }

        /// <summary>
        /// Follows the same insert-or-update steps as SaveExtRptDetails: a null criteria value
        /// inserts, a set value updates by that key, and any affected row gives true. A change to
        /// the rule in one save method does not carry over to the others.
        /// </summary>
        public bool SaveHospUpdateDetails(TableRow hospUpdateDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity)
        {
            int recordsinserted;

            if (hospUpdateDetails.Value(criteriaColumn.ToUpper()) == null)
            {
                if (string.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                {                    
                    recordsinserted = DataContext.Current.Query(tableName).Insert(hospUpdateDetails).AsNonQuery();
                }
                else
                {
                    recordsinserted = DataContext.Current.Query(tableName).Insert(hospUpdateDetails).AsNonQuery(columnToBeUpdatedWithIdentity);
                }
                
            }
            else
            {
                recordsinserted= DataContext.Current.Query(tableName).Update(hospUpdateDetails).Where(new System.Collections.Generic.Dictionary<string, object>() { { criteriaColumn.ToUpper(), hospUpdateDetails.Value(criteriaColumn.ToUpper()) } }).AsNonQuery();
            }

            return recordsinserted > 0;
        }

        /// <summary>
        /// Applies the same upsert rule as the other two save methods to the row supplied for the
        /// IL resource system table given by the caller.
        /// </summary>
        public bool SaveILResourceSystem(TableRow hospUpdateDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity)
        {
            int recordsinserted;
            if (hospUpdateDetails.Value(criteriaColumn.ToUpper()) == null)
            {
                if (string.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                {                    
                    recordsinserted = DataContext.Current.Query(tableName).Insert(hospUpdateDetails).AsNonQuery();
                }
                    
                else
                {
                    recordsinserted = DataContext.Current.Query(tableName).Insert(hospUpdateDetails).AsNonQuery(columnToBeUpdatedWithIdentity);
                }
                
            }
            else
            {
                recordsinserted = DataContext.Current.Query(tableName).Update(hospUpdateDetails).Where(new System.Collections.Generic.Dictionary<string, object>() { { criteriaColumn.ToUpper(), hospUpdateDetails.Value(criteriaColumn.ToUpper()) } }).AsNonQuery();
            }

            return recordsinserted > 0;
        }
        
        /// <summary>
        /// Same lookup-or-empty pattern as GetEditableHospUpdateDetails, applied to the
        /// PR_EXT_IL2_RESOURCES_PRID table.
        /// </summary>
        public TableRow GetEditableILResourceDetails(decimal? prid)
        {
            var details = prid.HasValue
                ? DataContext.Current.Query(TableStringDeclarations.PR_EXT_IL2_RESOURCES_PRID).SelectAllColumns().Where(new { PRID = prid.Value }).AsRows().FirstOrDefault()
                : null;

            return details ?? DataContext.Current.Query(TableStringDeclarations.PR_EXT_IL2_RESOURCES_PRID).SelectAllColumns().EmptyRow();
        }


        /// <summary>
        /// With one or more criteria, returns the first matching row. An empty dictionary returns
        /// the first row of the whole table with no filter, and a null dictionary throws on .Keys.
        /// If nothing is found, an empty row of the table is returned instead of null.
        /// </summary>
        public TableRow GetTableRow(string tableName, Dictionary<string, object> criteria)
        {
            var row = criteria.Keys.Count > 0 ? DataContext.Current.Query(tableName).SelectAllColumns().Where(criteria).AsRows().FirstOrDefault() : DataContext.Current.Query(tableName).SelectAllColumns().AsRows().FirstOrDefault();

            if (row != null)
                return row;

            return DataContext.Current.Query(tableName).SelectAllColumns().EmptyRow();
        }


        /// <summary>
        /// Delegates the sequence lookup to the gateway; what it returns for a PRID with no reports
        /// depends on the gateway.
        /// </summary>
        public decimal GetMaxExtRptSeq(decimal prid)
        {
            return _followupGateway.GetMaxExtRptSeq(prid);
        }

        public decimal GetMaxCommentSeq(decimal prid)
        {
            return _followupGateway.GetMaxCommentSeq(prid);

        }

        /// <summary>
        /// The gateway result is materialized and then filtered again with ==, so only items whose
        /// Prid equals patientId reach the new ObservableCollection. Each call builds a fresh
        /// collection, so earlier instances do not see later changes.
        /// </summary>
        public ObservableCollection<ExternalReportData> GetExtRptDataView(decimal? patientId)
        {
            return new ObservableCollection<ExternalReportData>(
                _followupGateway.GetExtRptDataView(patientId).ToList()
                .Where(o => o.Prid == patientId)
            );
        }

        /// <summary>
        /// Same fetch-and-filter steps as GetExtRptDataView, applied to followup comments.
        /// </summary>
        public ObservableCollection<FollowupCommentData> GetFollowupCommentDataView(decimal? patientId)
        {
            return new ObservableCollection<FollowupCommentData>(
                _followupGateway.GetFollowupCommentDataView(patientId).ToList()
                .Where(o => o.Prid == patientId)
            );
        }

        /// <summary>
        /// Deletes from PR_HOSP_UPDATE_REPORTS only where both SEQ and PRID match. A sequence
        /// number that belongs to another patient therefore removes nothing and returns false.
        /// </summary>
        public bool DeleteTableRowBySqlId(decimal prid, object sqlId)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_HOSP_UPDATE_REPORTS)
                .Delete().Where(new Dictionary<string, object>
                { 
                    {"SEQ", sqlId},
                    { ColumnStringDeclarations.PRID, prid }
                })
                .AsNonQuery() > 0;
        }

        /// <summary>
        /// Same two-key delete as DeleteTableRowBySqlId, run against the PR_PT_FOLLOWUP comment
        /// table.
        /// </summary>
        public bool DeleteCommentTableRowBySqlId(decimal prid, object sqlId)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_PT_FOLLOWUP)
                .Delete().Where(new Dictionary<string, object>
                {
                    {"SEQ", sqlId},
                    { ColumnStringDeclarations.PRID, prid }
                })
                .AsNonQuery() > 0;
        }

        /// <summary>
        /// Returns the first PR_HOSP_UPDATE_PROCEDURES row for the PRID, or an empty row. When a
        /// patient has several procedure rows, only one is returned.
        /// </summary>
        public TableRow GetEditableHospitalUpdateDetails(decimal? prid)
        {
            var details = prid.HasValue
                ? DataContext.Current.Query(TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES).SelectAllColumns().Where(new { PRID = prid.Value }).AsRows().FirstOrDefault()
                : null;

            return details ?? DataContext.Current.Query(TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES).SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// Returns the first triage row for the PRID, or an empty row of that table when there is
        /// none or prid is null.
        /// </summary>
        public TableRow GetEditableOhioTriageDetails(decimal? prid)
        {
            var details = prid.HasValue
                ? DataContext.Current.Query(TableStringDeclarations.PR_EXT_EMSIRS2_TRIAGE_PRID).SelectAllColumns().Where(new { PRID = prid.Value }).AsRows().FirstOrDefault()
                : null;

            return details ?? DataContext.Current.Query(TableStringDeclarations.PR_EXT_EMSIRS2_TRIAGE_PRID).SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// Returns the first PR_NEGATIVE row for the PRID regardless of ELEMENT, or an empty row of
        /// that table.
        /// </summary>
        public TableRow GetEditableNotApplicableDetails(decimal? prid)
        {
            var details = prid.HasValue
                ? DataContext.Current.Query(TableStringDeclarations.PR_NEGATIVE).SelectAllColumns().Where(new { PRID = prid.Value }).AsRows().FirstOrDefault()
                : null;

            return details ?? DataContext.Current.Query(TableStringDeclarations.PR_NEGATIVE).SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// Returns the first ED injury row for the PRID, or an empty row of that table.
        /// </summary>
        public TableRow GetEditableEDCauseofInjuryDetails(decimal? prid)
        {
            var details = prid.HasValue
                ? DataContext.Current.Query(TableStringDeclarations.PR_HOSP_UPDATE_ED_INJURY).SelectAllColumns().Where(new { PRID = prid.Value }).AsRows().FirstOrDefault()
                : null;

            return details ?? DataContext.Current.Query(TableStringDeclarations.PR_HOSP_UPDATE_ED_INJURY).SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// Returns the first diagnosis row for the PRID, or an empty row of that table.
        /// </summary>
        public TableRow GetEditableDignosisDetails(decimal? prid)
        {
            var details = prid.HasValue
                ? DataContext.Current.Query(TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS).SelectAllColumns().Where(new { PRID = prid.Value }).AsRows().FirstOrDefault()
                : null;

            return details ?? DataContext.Current.Query(TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS).SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// Filters on both PRID and TYPE. prid.Value throws InvalidOperationException when prid is
        /// null, because no HasValue check is made here.
        /// </summary>
        public DataTable GetProcedures(decimal? prid, string type)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES).SelectAllColumns().Where(new { PRID = prid.Value, TYPE = type }).AsTable();
        }

        /// <summary>
        /// Returns every triage row for the PRID as a DataTable; a null prid throws on .Value.
        /// </summary>
        public DataTable GetOhioTriage(decimal? prid)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_EXT_EMSIRS2_TRIAGE_PRID).SelectAllColumns().Where(new { PRID = prid.Value }).AsTable();
        }

        public DataTable GetNotApplicable(decimal? prid)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_NEGATIVE).SelectAllColumns().Where(new { PRID = prid.Value }).AsTable();
        }

        /// <summary>
        /// Unlike the one-argument overload, this one returns null instead of throwing when prid is
        /// null, so callers must check the result.
        /// </summary>
        public DataTable GetNotApplicable(decimal? prid, string element)
        {
            return prid != null ? DataContext.Current.Query(TableStringDeclarations.PR_NEGATIVE).SelectAllColumns().Where(new { PRID = prid.Value, ELEMENT = element }).AsTable() : null;
        }

        /// <summary>
        /// Returns all ED injury rows for the PRID; a null prid throws on .Value.
        /// </summary>
        public DataTable GetEDCauseofInjury(decimal? prid)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_HOSP_UPDATE_ED_INJURY).SelectAllColumns().Where(new { PRID = prid.Value }).AsTable();
        }

        public DataTable GetDignosis(decimal? prid)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS).SelectAllColumns().Where(new { PRID = prid.Value }).AsTable();
        }

        /// <summary>
        /// Runs exactly the same PR_HOSP_UPDATE_DIAGNOSIS query as GetDignosis.
        /// </summary>
        public DataTable GetEmerDignosis(decimal? prid)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS).SelectAllColumns().Where(new { PRID = prid.Value }).AsTable();
        }

        /// <summary>
        /// Which columns of the row form the delete condition is decided by the query builder's
        /// Delete(row). The result is true when at least one row was removed.
        /// </summary>
        public bool DeleteProcedure(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES).Delete(row).AsNonQuery() > 0;
        }

        public bool DeleteOhioTriage(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_EXT_EMSIRS2_TRIAGE_PRID).Delete(row).AsNonQuery() > 0;
        }

        /// <summary>
        /// Removes every PR_NEGATIVE row for this PRID with the given ELEMENT. The nullable prid is
        /// boxed as it stands into the criteria dictionary.
        /// </summary>
        public bool DeleteNotApplicablebyElement(decimal? prid, string element)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_NEGATIVE)
                .Delete()
                .Where(new Dictionary<string, object>
                {
                    {ColumnStringDeclarations.ELEMENT, element },
                    { ColumnStringDeclarations.PRID, prid }
                })
                .AsNonQuery() > 0;
        }

        public bool DeleteEDCauseofInjury(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_HOSP_UPDATE_ED_INJURY).Delete(row).AsNonQuery() > 0;
        }
        /// <summary>
        /// Each Insert method writes the supplied row unchanged and reports whether at least one
        /// row was inserted.
        /// </summary>
        public bool InsertOhioTriage(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_EXT_EMSIRS2_TRIAGE_PRID).Insert(row).AsNonQuery() > 0;
        }

        public bool InsertNotApplicable(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_NEGATIVE).Insert(row).AsNonQuery() > 0;
        }

        public bool InsertEDCauseofInjury(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_HOSP_UPDATE_ED_INJURY).Insert(row).AsNonQuery() > 0;
        }


        public bool InsertProcedure(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES).Insert(row).AsNonQuery() > 0;
        }


        /// <summary>
        /// The gateway is queried again on every get and the result wrapped in a new collection, so
        /// repeated reads in a binding cost one query each.
        /// </summary>
        public ObservableCollection<PMHX> DignosisSearchDetails
        {
            get { return new ObservableCollection<PMHX>(_followupGateway.GetPMHXSearchDetailsForIcd9Layout().ToList()); }
        }

        /// <summary>
        /// Wraps whatever the gateway returns; primary and secondary diagnoses come from separate
        /// gateway calls.
        /// </summary>
        public ObservableCollection<PMHX> GetPrimaryDignosis(decimal? prid)
        {
            return new ObservableCollection<PMHX>(_followupGateway.GetPrimaryDignosis(prid));
        }

        public ObservableCollection<PMHX> GetSecondaryDignosis(decimal? prid)
        {
            return new ObservableCollection<PMHX>(_followupGateway.GetSecondaryDignosis(prid));
        }

        /// <summary>
        /// Deletes by the numeric code-row id alone, with no PRID check in this layer.
        /// </summary>
        public bool DeleteDignosis(long icd9Id)
        {
            return _followupGateway.DeleteDignosis(icd9Id);
        }

        /// <summary>
        /// The rank passed here is handed to the gateway unchanged.
        /// </summary>
        public bool InsertDignosis(decimal? prid, decimal? id, decimal? rank)
        {
            return _followupGateway.InsertDignosis(prid, id, rank);
        }

        public DataTable GetFollowupCommentsEmailSubscribers(decimal? prid)
        {
            return _followupGateway.GetFollowupCommentsEmailSubscribers(prid);
        }

        /// <summary>
        /// Returns the privilege value as a string from the gateway; interpreting it is left to the
        /// caller.
        /// </summary>
        public string GetPriviledges(decimal? userId, decimal? serviceId, string serviceType, string priviledgeName)
        {
            return _followupGateway.GetPriviledges(userId, serviceId, serviceType, priviledgeName);
        }

        public decimal? GetServiceID(decimal? prid)
        {
            return _followupGateway.GetServiceID(prid);
        }

        public decimal? GetDefaultILResID(decimal? serviceId)
        {
            return _followupGateway.GetDefaultILResID(serviceId);
        }

        /// <summary>
        /// These four gateway calls take no arguments, so whatever scope the fill and delete steps
        /// cover is set inside the gateway.
        /// </summary>
        public bool FillLocationRefTable()
        {
            return _followupGateway.FillLocationRefTable();
        }

        public bool FillLocationRecTable()
        {
            return _followupGateway.FillLocationRecTable();
        }

        public bool DeleteRefRecord()
        {
            return _followupGateway.DeleteRefRecord();
        }

        public bool DeleteRecRecord()
        {
            return _followupGateway.DeleteRecRecord();
        }

        public List<string> GetRefRecLocationStateList(decimal? prId)
        {
            return _followupGateway.GetRefRecLocationStateList(prId);
        }

        public IEnumerable<LookupValue> GetTraumaCodeLookup(decimal? prid)
        {
            return _followupGateway.GetTraumaCodeLookup(prid);
        }

        /// <summary>
        /// Row-based delete on the same diagnosis table that GetEmerDignosis reads.
        /// </summary>
        public bool DeleteEmerDiagnosis(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS).Delete(row).AsNonQuery() > 0;
        }

        /// <summary>
        /// Inserts the row into PR_HOSP_UPDATE_DIAGNOSIS and reports whether any row was written.
        /// </summary>
        public bool InsertEmerDiagnosis(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS).Insert(row).AsNonQuery() > 0;
        }

        public ObservableCollection<PMHX> GetCauseOfInjuryDetails(decimal? prid)
        {
            return new ObservableCollection<PMHX>(_followupGateway.GetCauseOfInjuryDetails(prid));
        }

        /// <summary>
        /// Like DignosisSearchDetails, each get calls the gateway again and returns a new
        /// collection.
        /// </summary>
        public ObservableCollection<PMHX> CauseOfInjurySearchDetails
        {
            get { return new ObservableCollection<PMHX>(_followupGateway.CauseOfInjurySearchDetails().ToList()); }
        }

        public ObservableCollection<PMHX> CauseOfInjurySearchCodesDetails
        {
            get { return new ObservableCollection<PMHX>(_followupGateway.CauseOfInjurySearchCodesDetails().ToList()); }
        }

        /// <summary>
        /// Adds a cause of injury by name rather than by id, unlike the other code inserts here.
        /// </summary>
        public bool InsertCauseOfInjury(decimal? prid, string name)
        {
            return _followupGateway.InsertCauseOfInjury(prid, name);
        }

        public bool DeleteCauseOfInjury(long icd9Id)
        {
            return _followupGateway.DeleteCauseOfInjury(icd9Id);
        }

        /// <summary>
        /// Passes the type filter through to the gateway, which does the selection.
        /// </summary>
        public ObservableCollection<PMHX> GetEDProcDetails(decimal? prid, string Type)
        {
            return new ObservableCollection<PMHX>(_followupGateway.GetEDProcDetails(prid, Type));
        }

        public ObservableCollection<PMHX> EDProcSearchDetails
        {
            get { return new ObservableCollection<PMHX>(_followupGateway.EDProcSearchDetails().ToList()); }
        }

        /// <summary>
        /// The version string is handed to the gateway alongside the id and type.
        /// </summary>
        public bool InsertEDProc(decimal? prid, decimal Id, string Type, string Version)
        {
            return _followupGateway.InsertEDProc(prid, Id, Type, Version);
        }

        /// <summary>
        /// Whether a PRID has a procedure error is decided entirely by the gateway.
        /// </summary>
        public bool HasProcError(decimal? prid)
        {
            return _followupGateway.HasProcError(prid);
        }

        public bool DeleteEDProc(long icd9Id)
        {
            return _followupGateway.DeleteEDProc(icd9Id);
        }


        public ObservableCollection<PMHX> GetEDDiagnosisDetails(decimal? prid, string type)
        {
            return new ObservableCollection<PMHX>(_followupGateway.GetEDDiagnosisDetails(prid, type));
        }

        /// <summary>
        /// A new search list is fetched from the gateway on every property read.
        /// </summary>
        public ObservableCollection<PMHX> EDDiagnosisSearchDetails
        {
            get { return new ObservableCollection<PMHX>(_followupGateway.EDDiagnosisSearchDetails().ToList()); }
        }

        /// <summary>
        /// Here the code id is a string, while InsertEDProc takes a decimal id.
        /// </summary>
        public bool InsertEdDiagnosis(decimal? prid, string Id, string type)
        {
            return _followupGateway.InsertEdDiagnosis(prid, Id, type);
        }

        public bool DeleteEdDiagnosis(long icd9Id)
        {
            return _followupGateway.DeleteEdDiagnosis(icd9Id);
        }
    }
}
