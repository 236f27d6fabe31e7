using System.Collections.Generic;
using pelsaZo.Data;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;

namespace pelsaZo.Application.Services.Interfaces
{
    /// <summary>
    /// Holds the notepad settings and background image for a chart.
    /// </summary>
    public interface INotepadService
    {
        /// <summary>
        /// Get editable defaults for the Notepad
        /// </summary>
        /// <param name="pridObject"></param>
        /// <returns></returns>
        TableRow GetEditableNotepad(decimal? pridObject);

        /// <summary>
        /// Save notepad settings for a user
        /// </summary>
        /// <param name="row">
        /// PRID
        /// USER_ID
        /// LASTUSED_COLOUR
        /// LASTUSED_FONT
        /// LASTUSED_USERSTAMP
        /// </param>
        /// <returns></returns>
        bool SaveNotepad(TableRow row, string tableName, string criteriaColumn);

        /// <summary>
        /// Returns the raw bytes of the stored background image.
        /// </summary>
        byte[] GetBackgroundImageBytes(int imageId);

        TableRow GetTableRow(string tableName, Dictionary<string, object> criteria);

        /// <summary>
        /// Saves a row, writing any new identity into the named column.
        /// </summary>
        bool SaveTableRow(TableRow tableRow, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity);
    }
}
