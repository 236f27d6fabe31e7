/*
 * Declares generic lookup and table reads: named lookup types, raw query text with optional
 * parameters, whole tables filtered by a column-to-value dictionary, and single TableRow fetches.
 */
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System.Collections.Generic;
using System.Data;

namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface ILookupGateway
    {
        IEnumerable<LookupValue> GetLookupFor(string lookupType);

        IEnumerable<FilteredLookupValue> GetFilteredLookupFor(string lookupType);

        IEnumerable<LookupValue> GetFilteredLookupForOtherRefRec(string lookupType);

        IEnumerable<LookupValue> GetLookupFromQuery(string lookupQuery);

        /// <summary>
        /// This overload passes inputParameters as a name-to-value dictionary alongside the query,
        /// instead of carrying values inside the query text.
        /// </summary>
        IEnumerable<LookupValue> GetLookupFromQuery(string lookupQuery, Dictionary<string, object> inputParameters);

        Dictionary<string, string> LookupQueries { get; }

        DataTable GetDataTable(string tableName, Dictionary<string, object> criteria);

        DataTable GetDataTable(string query);

        TableRow GetTableRow(string tableName, Dictionary<string, object> conditions);

        IEnumerable<MultiSelectionTable> GetTableFromQuery(string lookupQuery);

        IEnumerable<MultiSelectionTable> GetPertinentTableFromQuery(string lookupQuery);

        /// <summary>
        /// Returns the id as a string, although many other ids in these contracts are decimal.
        /// </summary>
        string GetLookupId(string tableName, string columnName, string value);
    }
}
