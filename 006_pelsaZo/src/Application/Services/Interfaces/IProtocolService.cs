/*
 * Declares protocol access. Two DataTable properties expose protocols and protocol buttons, and
 * generic members read, save and delete rows named by a table name and a criteria dictionary.
 * Lookups come back as FilteredLookupValue or LookupValue sequences.
 */
using System.Collections.Generic;
using System.Data;
using pelsaZo.Domain;
using pelsaZo.Data.Repositories;

namespace pelsaZo.Application.Services.Interfaces
{
    public interface IProtocolService
    {
        DataTable ProtocolButtons { get; }


        DataTable Protocols { get; }
        IEnumerable<FilteredLookupValue> GetFilteredLookupFor(string query);
        TableRow GetTableRow(string tableName, Dictionary<string, object> criteria);
        bool SaveTableRow(TableRow tableRow, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity);
        DataTable GetDataTable(string tableName, Dictionary<string, object> criteria);
        /// <summary>
        /// Takes the table name separately from the row.
        /// </summary>
        bool DeleteRow(TableRow tableRow, string tableName);

        IEnumerable<LookupValue> ProtocolButtonTypes(string lookupName);
    }
}
