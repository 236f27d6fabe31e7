using System.Collections.Generic;
using pelsaZo.Data;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;

namespace pelsaZo.Application.Services.Interfaces
{
    /// <summary>
    /// Reads and saves the narrative of a chart and its pertinent negatives.
    /// </summary>
    public interface INarrativeService
    {

        /// <summary>
        /// To get the editable Narrative fields.
        /// </summary>
        /// <param name="pridObject"></param>
        /// <returns>TableRow object containing the narrative fields</returns>
        TableRow GetEditableNarrative(decimal? pridObject);

        /// <summary>
        /// Save the Narrative data.
        /// </summary>
        /// <param name="row"></param>
        /// <returns>boolean</returns>
        bool SaveNarrative(TableRow row, string criteriaColumn);

        /// <summary>
        /// Get the data from the tableName specified for criteria passed
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="criteria"></param>
        /// <returns></returns>
        TableRow GetTableRow(string tableName, Dictionary<string, object> criteria);

        /// <summary>
        /// Save/Update the row of type TableRow, upto the Update Service.
        /// </summary>
        /// <param name="tableRow"></param>
        /// <param name="tableName"></param>
        /// <param name="criteriaColumn"></param>
        /// <param name="columnToBeUpdatedWithIdentity"></param>
        /// <returns></returns>
        bool SaveTableRow(TableRow tableRow, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity);

        /// <summary>
        /// Returns the pertinent negative choices for the lookup, each marked by what the chart has
        /// already saved in the table.
        /// </summary>
        IEnumerable<MultiSelectionTable> GetPertinentTableRecord(string tableName, decimal? prid, string lookupName);

        /// <summary>
        /// Saves a pertinent negative row, with the same table, criteria and identity column scheme
        /// as SaveTableRow.
        /// </summary>
        bool SavePRNegative(TableRow row, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity);
    }
}
