/*
 * Reads and writes notepad rows, and reads background images, through the shared
 * DataContext.Current query builder. Row reads return the first matching row or, when none
 * matches, an empty row shaped like the table, so callers always get a TableRow to fill in. Saves
 * choose between insert and update by checking whether the key already exists, and report success
 * as more than zero affected rows.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using pelsaZo.Data.Repositories;
using pelsaZo.Application.Services.Interfaces;

namespace pelsaZo.Application.Services
{
    public class NotepadService : INotepadService
    {
        public TableRow GetEditableNotepad(decimal? pridObject)
        {
            TableRow tableRow = null;
            if (pridObject.HasValue)
            {
                tableRow = DataContext.Current.Query("PR_INKNOTES")
                    .SelectAllColumns()
                    .Where(new { prID = pridObject.Value }).AsRows().FirstOrDefault();
            }

            // A null id and an id with no matching note both yield an empty PR_INKNOTES row.
            tableRow = tableRow ?? DataContext.Current.Query("PR_INKNOTES").SelectAllColumns().EmptyRow();

            return tableRow;
        }

        public bool SaveNotepad(TableRow row, string tableName, string criteriaColumn)
        {
            int result;
            // Convert.ToDecimal turns a null column value into 0, which is then used as the lookup
            // key.
            var prID = Convert.ToDecimal(row[ColumnStringDeclarations.PRID]);
            // Existence is always checked in PR_INKNOTES by prID. The insert or update itself
            // targets tableName, and updates match on criteriaColumn.
            if (DataContext.Current.Query("PR_INKNOTES")
                    .SelectAllColumns()
                    .Where(new { prID }).AsRows().FirstOrDefault() == null)
            {
                result = DataContext.Current.Query(tableName).Insert(row).AsNonQuery();
            }
            else
            {
                result = DataContext.Current.Query(tableName).Update(row).Where(new Dictionary<string, object> { { criteriaColumn, row[criteriaColumn] } }).AsNonQuery();
            }
            return result > 0;
        }

        public byte[] GetBackgroundImageBytes(int imageId)
        {
            byte[] imageBytes = null;

            TableRow tableRow = null;
            // Ids of zero or less skip the query. The method returns null when there is no id or
            // no row; otherwise the IMAGE column is cast straight to byte[].
            if (imageId > 0)
            {
                tableRow = DataContext.Current.Query("TB_PRINK_NOTES_BACKGROUND")
                    .SelectAllColumns()
                    .Where(new { IMAGEID = imageId }).AsRows().FirstOrDefault();
            }

            if (tableRow != null)
            {
                imageBytes = (byte[])tableRow["IMAGE"];
            }

            return imageBytes;
        }

        public TableRow GetTableRow(string tableName, Dictionary<string, object> criteria)
        {
            TableRow row;
            // An empty criteria dictionary reads the table's first row with no filter.
            if (criteria.Keys.Count > 0)
            {
                row = DataContext.Current.Query(tableName)
                       .SelectAllColumns()
                       .Where(criteria).AsRows().FirstOrDefault();
            }
            else
            {
                row = DataContext.Current.Query(tableName)
                       .SelectAllColumns()
                       .AsRows().FirstOrDefault();
            }

            return row ?? DataContext.Current.Query(tableName).SelectAllColumns().EmptyRow();
        }

        public bool SaveTableRow(TableRow tableRow, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity)
        {
            int result;

            // The upper-cased name is used for both the null check and the update filter, so the
            // row's keys must be upper case.
            var criteriaColumnUpper = criteriaColumn.ToUpper();
            // A null key value means a new row, so it is inserted. When an identity column name is
            // supplied, it is passed to AsNonQuery; otherwise a plain insert runs.
            if (tableRow.Value(criteriaColumnUpper) == null)
            {
                if (string.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                {
                    result = DataContext.Current.Query(tableName).Insert(tableRow).AsNonQuery();
                }
                else
                {
                    result = DataContext.Current.Query(tableName).Insert(tableRow).AsNonQuery(columnToBeUpdatedWithIdentity);
                }
            }
            else
            {
                // Updates the row whose key column equals the row's current key value.
                result = DataContext.Current.Query(tableName).Update(tableRow).Where(new Dictionary<string, object> { { criteriaColumnUpper, tableRow.Value(criteriaColumnUpper) } }).AsNonQuery();
            }

            return result > 0;
        }
    }
}
