/*
 * Looks up patients linked through a parent and a child record id, and deletes table rows matching
 * a where clause.
 */
using System.Collections.Generic;

using pelsaZo.Domain;
using pelsaZo.Data.Repositories;

namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface IAssociatedPatientsGateway
    {
        IEnumerable<LookupValue> GetPatientsBasedOnDispatchedId(decimal parentPrid, decimal prid);
        bool DeleteRow(string tableName, string whereClause);
    }
}
