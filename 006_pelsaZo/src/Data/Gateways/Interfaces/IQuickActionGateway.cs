/*
 * Declares quick action reads per prid: button details by action or id, count and latest date for
 * a procedure and action pair, a max vitals event id, and history.
 */
using pelsaZo.Domain;
using System;
using System.Collections.Generic;

namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface IQuickActionGateway
    {
        QuickActionButton[] GetQuickActionDetails(decimal actionId, decimal prid);

        QuickActionButton[] GetQuickActionDetailsByID(decimal Id, decimal prid);

        decimal GetCountPerProcedure(decimal prid, string procedureName, string procedureAction);

        /// <summary>
        /// Returns a nullable DateTime, so a pair with no stored date can come back as null.
        /// </summary>
        DateTime? GetMaxDatePerProcedure(decimal prid, string procedureName, string procedureAction);

        decimal GetMaxEventIdPrVitals(decimal prid);

        IEnumerable<QuickActionHistoryButton> GetQuickActionHistory(decimal prid, string procedureName, string procedureAction, string comments);
    }
}
