/*
 * Reads a patient record's insured parties and billing rows, and writes its primary payment
 * method, through the injected IDatabase. Each method runs one GatewayQueriesResource query with
 * the nullable prid bound as a 32-bit integer. The two readers map rows by column ordinal, while
 * the two writers run a non-query and discard its count. The methods share only the database
 * reference and need no call order.
 */
namespace pelsaZo.Data.Gateways
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using pelsaZo.Data.Gateways.Interfaces;
    using pelsaZo.Domain;
    using pelsaZo.Framework;
    using pelsaZo.Framework.Data;
    using telviRo.Data.Gateways;
    internal class AutomatedCollisionGateway : IAutomatedCollisionGateway
    {
        private IDatabase database;

        public AutomatedCollisionGateway(IDatabase database)
        {
            this.database = database;
        }

        public IEnumerable<LookupValue> GetInsuredDetails(decimal? prid)
        {
            using (new Tracer("BillingInformationGateway-GetInsuredDetails"))
            {
                // Display comes from column 0 and Value from column 1. Value is kept as object, so
                // its runtime type follows the query's column.
                return database.CreateCommand(GatewayQueriesResource.GetInsuredDetails)
                               .AddParameter("@PRID", DbType.Int32, prid).AsResult<LookupValue>(p => new LookupValue
                               {
                                   Display = p.GetValue<string>(0),
                                   Value = p.GetValue<object>(1)
                               }).ToArray();
            }
        }

        public IEnumerable<PatientBillingDetails> GetBillingInformation(decimal? prid)
        {
            using (new Tracer("BillingInformationGateway-GetBillingInformation"))
            {
                // Maps columns 0 to 8 and column 10 by ordinal, and column 9 is never read.
                // Active, PatientRecordId and PatientId are read as decimal? rather than decimal.
                return database.CreateCommand(GatewayQueriesResource.GetBillingInformation)
                               .AddParameter("@PRID", DbType.Int32, prid).AsResult<PatientBillingDetails>(p => new PatientBillingDetails
                               {
                                   BillingId = p.GetValue<int>(0),
                                   Active = p.GetValue<decimal?>(1),
                                   Company = p.GetValue<string>(2),
                                   CompanyCodedName = p.GetValue<string>(3),
                                   GroupNumber = p.GetValue<string>(4),
                                   Id = p.GetValue<string>(5),
                                   InsuredName = p.GetValue<string>(6),
                                   PatientRecordId = p.GetValue<decimal?>(7),
                                   PatientId = p.GetValue<decimal?>(8),
                                   GroupName = p.GetValue<string>(10)
                               }).ToArray();
            }
        }

        public void InsertPaymentDetails(decimal? prid, object primaryPaymentMethod)
        {
            using (new Tracer("BillingInformationGateway-InsertPaymentDetails"))
            {
                // primaryPaymentMethod arrives as object and is bound as an Int32 parameter
                // without conversion here. The returned count is discarded, so the caller learns
                // nothing of how many rows were written.
                database.CreateCommand(GatewayQueriesResource.InsertPrimaryPayMethod).AddParameter("@PRID", DbType.Int32, prid).AddParameter("@PRIMARYPAYMENTMETHOD", DbType.Int32, primaryPaymentMethod).AsNonQuery();
            }
        }

        public void UpdatePaymentDetails(decimal? prid, object primaryPaymentMethod)
        {
            using (new Tracer("BillingInformationGateway-UpdatePaymentDetails"))
            {
                // Takes the same parameters as InsertPaymentDetails and only the query differs, so
                // the caller chooses between insert and update.
                database.CreateCommand(GatewayQueriesResource.UpdatePrimaryPayMethod).AddParameter("@PRID", DbType.Int32, prid).AddParameter("@PRIMARYPAYMENTMETHOD", DbType.Int32, primaryPaymentMethod).AsNonQuery();
            }
        }
    }
}
