using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace pelsaZo.Application.Services
{
    /// <summary>
    /// Chief complaint, history and disposition data of a chart: PR_MAIN, the injury locations,
    /// the discharge instructions and the other complaints. Generic row reads and writes go through
    /// DataContext.Current, the lookups and counters through the gateway.
    /// </summary>
    class CCSCHPIService : ICCSCHPIService
    {
        ICCSCHPIGateway _ccschpiGateway;

        public CCSCHPIService(ICCSCHPIGateway ccschpiGateway)
        {
            _ccschpiGateway = ccschpiGateway;
        }

        /// <summary>
        /// A null value in criteriaColumn inserts the row; any other value updates the rows whose
        /// criteriaColumn equals it.
        /// </summary>
        public bool SaveMainDetails(TableRow mainDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity)
        {
            int recordsAffected;
            if (mainDetails.Value(criteriaColumn.ToUpper()) == null)
            {
                recordsAffected = string.IsNullOrEmpty(columnToBeUpdatedWithIdentity)
                    ? DataContext.Current.Query(tableName).Insert(mainDetails).AsNonQuery()
                    : DataContext.Current.Query(tableName).Insert(mainDetails).AsNonQuery(columnToBeUpdatedWithIdentity);
            }
            else
            {
                recordsAffected = DataContext.Current.Query(tableName).Update(mainDetails).Where(new Dictionary<string, object>() { { criteriaColumn.ToUpper(), mainDetails.Value(criteriaColumn.ToUpper()) } }).AsNonQuery();
            }
            return recordsAffected > 0;
        }

        public TableRow GetEditableMainDetails(decimal? prid)
        {
            return GetEditableRow(TableStringDeclarations.PR_MAIN, prid);
        }

        public TableRow GetEditableInjuryLocationDetails(decimal? prid)
        {
            return GetEditableRow(TableStringDeclarations.PR_INJURY_LOCATION, prid);
        }

        public TableRow GetEditableInstruction(decimal? prid)
        {
            return GetEditableRow(TableStringDeclarations.PR_DISPO_INSTRUCTIONS, prid);
        }

        public decimal? GetNemsisDispInfo(decimal? outcomeid)
        {
            return _ccschpiGateway.GetNemsisDispInfo(outcomeid);
        }

        public DataTable GetInjuryLocation(decimal? prid)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_INJURY_LOCATION).SelectAllColumns().Where(new { PRID = prid.Value }).AsTable();
        }

        public DataTable GetInstruction(decimal? prid)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_DISPO_INSTRUCTIONS).SelectAllColumns().Where(new { PRID = prid.Value }).AsTable();
        }

        public bool DeleteInjuryLocation(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_INJURY_LOCATION).Delete(row).AsNonQuery() > 0;
        }

        public bool InsertInjuryLocation(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_INJURY_LOCATION).Insert(row).AsNonQuery() > 0;
        }

        public bool DeleteInstruction(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_DISPO_INSTRUCTIONS).Delete(row).AsNonQuery() > 0;
        }

        public bool InsertInstruction(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_DISPO_INSTRUCTIONS).Insert(row).AsNonQuery() > 0;
        }

        /// <summary>
        /// First match, or the first row when criteria is empty, else an empty row shaped like the
        /// table.
        /// </summary>
        public TableRow GetTableRow(string tableName, Dictionary<string, object> criteria)
        {
            var row = criteria.Keys.Count > 0 ? DataContext.Current.Query(tableName).SelectAllColumns().Where(criteria).AsRows().FirstOrDefault() : DataContext.Current.Query(tableName).SelectAllColumns().AsRows().FirstOrDefault();

            return row ?? DataContext.Current.Query(tableName).SelectAllColumns().EmptyRow();
        }

        public decimal GetMaxOtherComplaint(decimal prid)
        {
            return _ccschpiGateway.GetMaxOtherComplaint(prid);
        }

        public ObservableCollection<CCSCHPIComplaint> GetOtherComplaintDataView(decimal? patientId)
        {
            return new ObservableCollection<CCSCHPIComplaint>(_ccschpiGateway.GetOtherComplaintDataView(patientId));
        }

        /// <summary>
        /// The other complaints are keyed by SEQ within the chart, so SEQ and PRID are matched.
        /// </summary>
        public bool DeleteTableRowBySqlOtherComplaintId(decimal prid, object sqlId)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_COMPLAINT)
                .Delete().Where(new Dictionary<string, object>
                {
                    { ColumnStringDeclarations.SEQ, sqlId },
                    { ColumnStringDeclarations.PRID, prid }
                })
                .AsNonQuery() > 0;
        }

        public decimal? GetAlsAssess(decimal responseCode)
        {
            return _ccschpiGateway.GetAlsAssess(responseCode);
        }

        public string GetInstructionDescription(decimal prid)
        {
            return _ccschpiGateway.GetInstructionDescription(prid);
        }

        public void UpdateHpi(decimal prid, string HPI)
        {
            _ccschpiGateway.UpdateHpi(prid, HPI);
        }

        /// <summary>
        /// The stored row of the chart, or an empty row shaped like the table when prid is null or
        /// nothing is stored.
        /// </summary>
        private static TableRow GetEditableRow(string tableName, decimal? prid)
        {
            var details = prid.HasValue
                ? DataContext.Current.Query(tableName).SelectAllColumns().Where(new { PRID = prid.Value }).AsRows().FirstOrDefault()
                : null;

            return details ?? DataContext.Current.Query(tableName).SelectAllColumns().EmptyRow();
        }
    }
}
