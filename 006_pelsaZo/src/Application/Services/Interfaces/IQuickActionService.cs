/*
 * Declares quick-action access. It reads and saves generic table rows, fetches QuickActionButton
 * arrays for a prid, returns the highest vitals event id as a decimal, and lists history entries
 * filtered by procedure name, action and comments.
 */
using System.Collections.Generic;
using pelsaZo.Domain;
using pelsaZo.Data.Repositories;

namespace pelsaZo.Application.Services.Interfaces
{
    public interface IQuickActionService
    {

        TableRow GetTableRow(string tableName, Dictionary<string, object> criteria);

        bool SaveTableRow(TableRow tableRow, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity);

        QuickActionButton[] GetQuickActionDetails(decimal actionId, decimal prid);
        /// <summary>
        /// Matches GetQuickActionDetails except that the first argument is named Id rather than
        /// actionId.
        /// </summary>
        QuickActionButton[] GetQuickActionDetailsByID(decimal Id, decimal prid);
        decimal GetMaxEventIdPrVitals(decimal prid);
        IEnumerable<QuickActionHistoryButton> GetQuickActionHistory(decimal prid, string procedureName, string procedureAction, string comments);
    }
}
