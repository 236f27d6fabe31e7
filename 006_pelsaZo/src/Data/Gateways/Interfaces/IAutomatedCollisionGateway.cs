using System.Collections.Generic;

using pelsaZo.Domain;

namespace pelsaZo.Data.Gateways.Interfaces
{
    /// <summary>
    /// Billing data that the automated collision (ACN) page reads and writes.
    /// </summary>
    public interface IAutomatedCollisionGateway
    {
        IEnumerable<LookupValue> GetInsuredDetails(decimal? prid);
        IEnumerable<PatientBillingDetails> GetBillingInformation(decimal? prid);
        void InsertPaymentDetails(decimal? prid, object primaryPaymentMethod);
        void UpdatePaymentDetails(decimal? prid, object primaryPaymentMethod);
    }
}
