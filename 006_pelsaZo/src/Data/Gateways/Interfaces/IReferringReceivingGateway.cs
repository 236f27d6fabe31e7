/*
 * Returns lookup values filtered by a state string and a decimal county.
 */
using pelsaZo.Domain;
using System.Collections.Generic;

namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface IReferringReceivingGateway
    {
        IEnumerable<LookupValue> GetLookupForMcd(string state, decimal county);
    }
}
