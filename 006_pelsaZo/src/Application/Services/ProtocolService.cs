/*
 * Serves the protocol setup screens. The protocol and button tables come from the injected
 * gateway, and lookups come from the lookup service. Generic row reads, saves, table reads and
 * deletes run directly through DataContext.Current against a table the caller names. A save
 * inserts when the row's key column is null and otherwise updates by that key.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Application.ViewModels;

namespace pelsaZo.Application.Services
{
    class ProtocolService : IProtocolService
    {
        private IProtocolGateway protocol;
        private ILookupService lookupService;

        public ProtocolService(IProtocolGateway protocol, ILookupService lookupService)
        {
            this.protocol = protocol;
            this.lookupService = lookupService;
        }

        /// <summary>
        /// Both properties read the gateway's table on every access.
        /// </summary>
        public DataTable ProtocolButtons { get { return protocol.ProtocolButtons; } }
        public DataTable Protocols { get { return protocol.Protocols; } }

        public IEnumerable<FilteredLookupValue> GetFilteredLookupFor(string query)
        {
            // Cast is lazy, so a lookup item that is not a FilteredLookupValue throws
            // InvalidCastException only when the sequence is enumerated.
            return lookupService.GetFilteredLookupFor(query).Cast<FilteredLookupValue>();
        }

        public TableRow GetTableRow(string tableName, System.Collections.Generic.Dictionary<string, object> criteria)
        {
            TableRow dataRow = null;
            // An empty criteria dictionary takes the first row of the table. A missing match falls
            // back to an empty row with the table's columns.
            if (criteria.Keys.Count > 0)
            {
                dataRow = DataContext.Current.Query(tableName).SelectAllColumns().Where(criteria).AsRows().FirstOrDefault();
            }
            else
            {
                dataRow = DataContext.Current.Query(tableName).SelectAllColumns().AsRows().FirstOrDefault();
            }
            if (dataRow != null) return dataRow;
            return DataContext.Current.Query(tableName).SelectAllColumns().EmptyRow();
        }

        public bool SaveTableRow(TableRow tableRow, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity)
        {
            int count;
            // The upper-cased key column decides the path. A null key inserts the row, optionally
            // through the identity-column overload. Any other value updates the rows where the key
            // equals it.
            if (tableRow.Value(criteriaColumn.ToUpper()) == null)
            {
                if (string.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                {
                    count = DataContext.Current.Query(tableName).Insert(tableRow).AsNonQuery();
                }
                else
                {
                    count = DataContext.Current.Query(tableName).Insert(tableRow).AsNonQuery(columnToBeUpdatedWithIdentity);
                }
            }
            else
            {
                count = DataContext.Current.Query(tableName).Update(tableRow).
                    Where(new System.Collections.Generic.Dictionary<string, object> { { criteriaColumn.ToUpper(), tableRow.Value(criteriaColumn.ToUpper()) } }).AsNonQuery();
            }
            // Returns true only when at least one row was affected.
            return count > 0;
        }

        public DataTable GetDataTable(string tableName, System.Collections.Generic.Dictionary<string, object> criteria)
        {
            // Unlike GetTableRow, this has no empty-criteria branch and returns every matching row
            // as a DataTable.
            return DataContext.Current.Query(tableName).SelectAllColumns().Where(criteria).AsTable();
        }

        public bool DeleteRow(TableRow tableRow, string tableName)
        {
            // The row itself is handed to Delete, and the query builder works out which rows it
            // removes. Success means at least one row was affected.
            return DataContext.Current.Query(tableName).Delete(tableRow).AsNonQuery() > 0;
        }

        public IEnumerable<LookupValue> ProtocolButtonTypes(string lookupName)
        {
            // The lookup name is forwarded unchanged to the lookup service.
            return lookupService.GetLookupFor(lookupName);
        }
    }
}
