/*
 * Exposes protocols and their buttons as get-only DataTables, plus a filtered lookup that takes
 * query text.
 */
using pelsaZo.Domain;
using System.Collections.Generic;
using System.Data;

namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface IProtocolGateway
    {
        DataTable ProtocolButtons { get; }

        DataTable Protocols { get; }

        IEnumerable<FilteredLookupValue> GetFilteredLookupFor(string query);
    }
}
