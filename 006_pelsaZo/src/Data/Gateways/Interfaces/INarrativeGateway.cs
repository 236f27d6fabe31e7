/*
 * Returns MultiSelectionTable rows for a table name, an optional prid and a lookup name.
 */
using System;
using System.Collections.Generic;
using pelsaZo.Domain;

namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface INarrativeGateway
    {
        IEnumerable<MultiSelectionTable> GetPertinentTableRecord(String tableName, Decimal? prid, String lookupName);
    }
}
