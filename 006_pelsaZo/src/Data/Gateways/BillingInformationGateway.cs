/*
 * Reads and updates a patient's billing data. It covers insured and prior-authorization lookups,
 * full billing rows, NPP history as a DataTable, and the primary payment method. Each method runs
 * one named query from GatewayQueriesResource inside a Tracer scope, binding a single record id
 * (PRID, or PTID for history). The readers turn rows into arrays of LookupValue or
 * PatientBillingDetails. The two payment methods pick an insert or an update query and leave it to
 * the caller to know whether a row already exists. The injected IDatabase is the only shared
 * state.
 */
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Data;
using telviRo.Data.Gateways;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace pelsaZo.Data.Gateways
{
    internal class BillingInformationGateway : IBillingInformationGateway
    {
        private IDatabase database;

        #region CONSTRUCTORS

        public BillingInformationGateway(IDatabase database)
        {
            this.database = database;
        }

        #endregion  // CONSTRUCTORS
        #region GetInsuredDetails
        public IEnumerable<LookupValue> GetInsuredDetails(decimal? prid)
        {
            // Column 0 gives the display text. Column 1 is kept as an untyped object, so callers
            // must convert it to whatever type they need. The nullable prid is bound as Int32.
            using (new Tracer("BillingInformationGateway-GetInsuredDetails"))
            {

                return database
                    .CreateCommand(GatewayQueriesResource.GetInsuredDetails)
                    .AddParameter("@PRID", DbType.Int32, prid)
                    .AsResult(p => new LookupValue
                    {
                        Display = p.GetValue<string>(0),
                        Value = p.GetValue<object>(1)

                    }).ToArray();
            }
        }
        #endregion
        #region GetPriorAuthorizationDetails
        public IEnumerable<LookupValue> GetPriorAuthorizationDetails(decimal? prid)
        {
            // Uses the same two-column mapping as GetInsuredDetails, applied to the
            // prior-authorization query.
            using (new Tracer("BillingInformationGateway-GetPriorAuthorizationDetails"))
            {

                return database
                    .CreateCommand(GatewayQueriesResource.GetPriorAuthorizationDetails)
                    .AddParameter("@PRID", DbType.Int32, prid)
                    .AsResult(p => new LookupValue
                    {
                        Display = p.GetValue<string>(0),
                        Value = p.GetValue<object>(1)
                    }).ToArray();
            }
        }
        #endregion
        #region GetBillingInformation
        public IEnumerable<PatientBillingDetails> GetBillingInformation(decimal? prid)
        {
            // Maps columns by position, 0 through 10, so the query's column order must match these
            // indexes. Column 0 is read as a 64-bit integer and narrowed to int for BillingId.
            // Active, PatientRecordId and PatientId are read as nullable decimals, so a missing
            // value stays null.
            using (new Tracer("BillingInformationGateway-GetBillingInformation"))
            {

                return database
                    .CreateCommand(GatewayQueriesResource.GetBillingInformation)
                     .AddParameter("@PRID", DbType.Int32, prid)
                    .AsResult(p => new PatientBillingDetails
                    {
                        BillingId = (int)p.GetValue<long>(0),
                        Active = p.GetValue<decimal?>(1),
                        Company = p.GetValue<string>(2),
                        CompanyCodedName = p.GetValue<string>(3),
                        GroupNumber = p.GetValue<string>(4),
                        Id = p.GetValue<string>(5),
                        InsuredName = p.GetValue<string>(6),
                        Priority = p.GetValue<string>(7),
                        PatientRecordId = p.GetValue<decimal?>(8),
                        PatientId = p.GetValue<decimal?>(9),
                        GroupName = p.GetValue<string>(10),


                    }).ToArray();

            }
        }
        #endregion
        #region GetNPPHistoryInformation
        public DataTable GetNPPHistoryInformation(decimal? ptid)
        {
            // Keyed by the patient id (PTID) rather than the record id, and the rows come back as
            // a DataTable without mapping.
            using (new Tracer("BillingInformationGateway-GetNPPHistoryInformation"))
            {
                return
                    database.CreateCommand(GatewayQueriesResource.GetNPPHistoryInformation)
                    .AddParameter("@PTID", DbType.Int32, ptid)
                   .AsDataTable();


            }
        }
        #endregion
        #region InsertPrimaryPayMethodValue
        public void InsertPaymentDetails(decimal? prid, object primaryPaymentMethod)
        {
            using (new Tracer("BillingInformationGateway-InsertPaymentDetails"))
            {

                // The affected-row count from AsNonQuery is thrown away, so the caller cannot tell
                // whether the insert wrote a row. The payment method arrives as an object and is
                // bound as Int32.
                database
                    .CreateCommand(GatewayQueriesResource.InsertPrimaryPayMethod)
                    .AddParameter("@PRID", DbType.Int32, prid)
                    .AddParameter("@PRIMARYPAYMENTMETHOD", DbType.Int32, primaryPaymentMethod)
                    .AsNonQuery();

            }
        }
        #endregion
        #region UpdatePrimaryPayMethodValue
        public void UpdatePaymentDetails(decimal? prid, object primaryPaymentMethod)
        {
            using (new Tracer("BillingInformationGateway-UpdatePaymentDetails"))
            {

                // Binds the same two parameters as InsertPaymentDetails but runs the update query.
                // Its row count is also discarded, so an update that matches no PRID fails
                // silently.
                database
                    .CreateCommand(GatewayQueriesResource.UpdatePrimaryPayMethod)
                    .AddParameter("@PRID", DbType.Int32, prid)
                    .AddParameter("@PRIMARYPAYMENTMETHOD", DbType.Int32, primaryPaymentMethod)
                    .AsNonQuery();

            }
        }
        #endregion
    }
}
