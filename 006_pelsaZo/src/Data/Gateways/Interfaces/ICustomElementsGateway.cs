/*
 * Declares reads and writes for configurable custom elements grouped by a dataset name: configs,
 * their value, not-value and pertinent-negative lists, and per-chart result rows returned as
 * TableRow sequences.
 */
using pelsaZo.Data.Repositories;
using System.Collections.Generic;

namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface ICustomElementsGateway
    {
        void DeleteCustomResultRows(decimal chartPrid, string dataset);

        IEnumerable<string> GetAvailableDatasets();

        IEnumerable<TableRow> GetCustomConfig(string dataset);

        IEnumerable<TableRow> GetCustomConfigValues(decimal customConfigId);

        IEnumerable<TableRow> GetCustomConfigNotValues(decimal customConfigId);

        IEnumerable<TableRow> GetCustomConfigPertNeg(decimal customConfigId);

        IEnumerable<TableRow> GetCustomResultValues(decimal prid, decimal customConfigId);

        /// <summary>
        /// Returns an int, while InsertCustomResultValueRow and GetCustomResultId use a decimal
        /// result id, so a caller chaining them converts between the two. mapToNemsis3 is nullable,
        /// so a row can be written without it.
        /// </summary>
        int InsertCustomResultRow(decimal customConfigId, decimal chartPrid, string dataset, string version, string elementNumber, decimal? mapToNemsis3);

        void InsertCustomResultValueRow(decimal resultId, decimal chartPrid, string resultText, string column, decimal groupId, decimal customConfigId);

        decimal GetCustomResultId(decimal chartPrid, string dataset, decimal customConfigId);

        string LookupPertNegValue(decimal pertNegValue);

        string LookupNotValue(decimal notValue);
    }
}
