using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace pelsaZo.Application.Services
{
    /// <summary>
    /// Billing data of a chart: insurance rows (PT_BILLING), the notice of privacy practices
    /// (PT_NPP), the primary payment method (PR_PAYMENT) and the transport reasons (PR_PCS_REASON).
    /// Generic row reads and writes go through DataContext.Current, the list queries through the
    /// gateway.
    /// </summary>
    class BillingInformationService : IBillingInformationService
    {
        IBillingInformationGateway _billingInformationGateway;

        public BillingInformationService(IBillingInformationGateway billingInformationGateway)
        {
            _billingInformationGateway = billingInformationGateway;
        }

        /// <summary>
        /// A null value in criteriaColumn inserts the row; any other value updates the rows whose
        /// criteriaColumn equals it.
        /// </summary>
        public bool SavePatientDetails(TableRow patientDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity)
        {
            int recordsAffected;
            if (patientDetails.Value(criteriaColumn.ToUpper()) == null)
            {
                recordsAffected = string.IsNullOrEmpty(columnToBeUpdatedWithIdentity)
                    ? DataContext.Current.Query(tableName).Insert(patientDetails).AsNonQuery()
                    : DataContext.Current.Query(tableName).Insert(patientDetails).AsNonQuery(columnToBeUpdatedWithIdentity);
            }
            else
            {
                recordsAffected = DataContext.Current.Query(tableName).Update(patientDetails).Where(new Dictionary<string, object>() { { criteriaColumn.ToUpper(), patientDetails.Value(criteriaColumn.ToUpper()) } }).AsNonQuery();
            }
            return recordsAffected > 0;
        }

        /// <summary>
        /// billingId is the SQL_PT_BILLING_ID of the insurance row (PatientBillingDetails.BillingId).
        /// </summary>
        public bool DeleteBillingDetails(decimal billingId)
        {
            return DataContext.Current.Query(TableStringDeclarations.PT_BILLING)
                .Delete().Where(new Dictionary<string, object> { { "SQL_PT_BILLING_ID", billingId } })
                .AsNonQuery() > 0;
        }

        /// <summary>
        /// The insurance row with that SQL_PT_BILLING_ID, or an empty PT_BILLING row for a new one.
        /// </summary>
        public TableRow GetEditableBillingDetails(decimal? billingId)
        {
            var details = billingId.HasValue
                ? DataContext.Current.Query(TableStringDeclarations.PT_BILLING).SelectAllColumns().Where(new Dictionary<string, object> { { "SQL_PT_BILLING_ID", billingId.Value } }).AsRows().FirstOrDefault()
                : null;

            return details ?? DataContext.Current.Query(TableStringDeclarations.PT_BILLING).SelectAllColumns().EmptyRow();
        }

        public TableRow GetEditableNppDetails(decimal? prid)
        {
            return GetEditableRow(TableStringDeclarations.PT_NPP, prid);
        }

        public TableRow GetEditablePatientRecordDetails(decimal? prid)
        {
            return GetEditableRow(TableStringDeclarations.PR_MAIN, prid);
        }

        public TableRow GetPrimaryPaymentDetails(decimal? prid)
        {
            return GetEditableRow(TableStringDeclarations.PR_PAYMENT, prid);
        }

        public IEnumerable<LookupValue> GetInsuredDetails(decimal? prid)
        {
            return _billingInformationGateway.GetInsuredDetails(prid);
        }

        public IEnumerable<LookupValue> GetPriorAuthorizationDetails(decimal? prid)
        {
            return _billingInformationGateway.GetPriorAuthorizationDetails(prid);
        }

        public IEnumerable<PatientBillingDetails> GetBillingInformation(decimal? prid)
        {
            return _billingInformationGateway.GetBillingInformation(prid);
        }

        public DataTable GetNPPHistoryInformation(decimal? ptid)
        {
            return _billingInformationGateway.GetNPPHistoryInformation(ptid);
        }

        public void InsertPaymentDetails(decimal? prid, object primaryPaymentMethod)
        {
            _billingInformationGateway.InsertPaymentDetails(prid, primaryPaymentMethod);
        }

        public void UpdatePaymentDetails(decimal? prid, object primaryPaymentMethod)
        {
            _billingInformationGateway.UpdatePaymentDetails(prid, primaryPaymentMethod);
        }

        /// <summary>
        /// The target table is taken from the row itself. True only when a row was affected.
        /// </summary>
        public bool DeleteRow(TableRow row)
        {
            return DataContext.Current.Query(row.TableName).Delete(row).AsNonQuery() > 0;
        }

        public TableRow GetEditablePCSReason(decimal? prid)
        {
            return GetEditableRow(TableStringDeclarations.PR_PCS_REASON, prid);
        }

        public DataTable GetPCSReason(decimal? prid)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_PCS_REASON).SelectAllColumns().Where(new { PRID = prid.Value }).AsTable();
        }

        public bool InsertPCSReason(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_PCS_REASON).Insert(row).AsNonQuery() > 0;
        }

        public bool DeletePCSReason(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_PCS_REASON).Delete(row).AsNonQuery() > 0;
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
