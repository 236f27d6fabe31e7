/*
 * Billing data access keyed by patient record id: insured, prior authorization and billing detail
 * lookups, plus inserting or updating the payment method.
 */
using System.Collections.Generic;

using System.Data;

using pelsaZo.Domain;

namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface IBillingInformationGateway
    {
        IEnumerable<LookupValue> GetInsuredDetails(decimal? prid);
        IEnumerable<LookupValue> GetPriorAuthorizationDetails(decimal? prid);
        IEnumerable<PatientBillingDetails> GetBillingInformation(decimal? prid);
        void InsertPaymentDetails(decimal? prid, object primaryPaymentMethod);
        void UpdatePaymentDetails(decimal? prid, object primaryPaymentMethod);
        /// <summary>
        /// Takes a ptid rather than a prid, unlike the other members here.
        /// </summary>
        DataTable GetNPPHistoryInformation(decimal? ptid);
    }
}
