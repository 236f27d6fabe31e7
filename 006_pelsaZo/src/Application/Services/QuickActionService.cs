/*
 * Reads and saves quick-action data for a procedure record. Button definitions, action history and
 * the highest vitals event id come from the injected gateway. Generic row reads and saves against
 * a table the caller names run directly through DataContext.Current. A save inserts when the row's
 * key column is null and otherwise updates the rows matching that key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;

namespace pelsaZo.Application.Services
{
    class QuickActionService : IQuickActionService
    {
        private IQuickActionGateway gateway;

        public QuickActionService(IQuickActionGateway gateway)
        {
            this.gateway = gateway;
        }

        public TableRow GetTableRow(string tableName, System.Collections.Generic.Dictionary<string, object> criteria)
        {
            TableRow dataRow = null;
            // With no criteria keys, the first row of the whole table is returned.
            if (criteria.Keys.Count > 0)
            {
                dataRow = DataContext.Current.Query(tableName).SelectAllColumns().Where(criteria).AsRows().FirstOrDefault();
            }
            else
            {
                dataRow = DataContext.Current.Query(tableName).SelectAllColumns().AsRows().FirstOrDefault();
            }
            if (dataRow != null) return dataRow;
            // When no row matches, an empty row built from the table's columns is returned, so
            // callers always get a non-null row.
            return DataContext.Current.Query(tableName).SelectAllColumns().EmptyRow();
        }

        public bool SaveTableRow(TableRow tableRow, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity)
        {
            int count;
            // The criteria column is upper-cased for both the read and the update filter. A null
            // key inserts the row, and any other value updates by that key.
            if (tableRow.Value(criteriaColumn.ToUpper()) == null)
            {
                if (string.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                {
                    count = DataContext.Current.Query(tableName).Insert(tableRow).AsNonQuery();
                }
                else
                {
                    // A non-empty identity column name selects the AsNonQuery overload that takes
                    // that name.
                    count = DataContext.Current.Query(tableName).Insert(tableRow).AsNonQuery(columnToBeUpdatedWithIdentity);
                }
            }
            else
            {
                count = DataContext.Current.Query(tableName).Update(tableRow).
                    Where(new System.Collections.Generic.Dictionary<string, object> { { criteriaColumn.ToUpper(), tableRow.Value(criteriaColumn.ToUpper()) } }).AsNonQuery();
            }
            // Returns true only when the insert or update affected at least one row.
            return count > 0;
        }
        public QuickActionButton[] GetQuickActionDetails(decimal actionId, decimal prid)
        {
            // actionId and prid are forwarded unchanged.
            return gateway.GetQuickActionDetails(actionId, prid);
        }
        public QuickActionButton[] GetQuickActionDetailsByID(decimal Id, decimal prid)
        {
            // Takes an Id rather than an actionId and passes both values to a separate gateway
            // call.
            return gateway.GetQuickActionDetailsByID(Id, prid);
        }

        public decimal GetMaxEventIdPrVitals(decimal prid)
        {
            return gateway.GetMaxEventIdPrVitals(prid);
        }

        public IEnumerable<QuickActionHistoryButton> GetQuickActionHistory(decimal prid, string procedureName, string procedureAction, string comments)
        {
            // All four arguments are forwarded unchanged to the gateway.
            return gateway.GetQuickActionHistory(prid,procedureName,procedureAction,comments);
        }
    }
}
