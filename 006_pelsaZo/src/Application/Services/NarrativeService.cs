/*
 * Reads and writes narrative rows keyed by PRID and generic rows of any named table, all through
 * DataContext.Current with no gateway. Loaders return an empty row when nothing matches, so
 * editors always get a row to bind. The save methods choose among insert, update and, for
 * SavePRNegative, delete according to the row's key and CODE values.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Repositories;
using System.Collections.Generic;
using System.Linq;
using System;
using pelsaZo.Domain;

namespace pelsaZo.Application.Services
{
    public class NarrativeService : INarrativeService
    {
        /// <summary>
        /// A null pridObject skips the query, so the result is an empty narrative row; otherwise it
        /// is the first row with that PRID or, failing that, an empty one.
        /// </summary>
        public TableRow GetEditableNarrative(decimal? pridObject)
        {
            TableRow row = null;
            if (pridObject.HasValue)
            {
                row = DataContext.Current.Query("PR_NARRATIVE").SelectAllColumns()
                    .Where(new { PRID = pridObject.Value }).AsRows().FirstOrDefault();
            }
            row = row != null ? row : DataContext.Current.Query("PR_NARRATIVE").SelectAllColumns().EmptyRow();
            return row;
        }
        /// <summary>
        /// Saves the narrative.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="criteriaColumn">The criteria column.</param>
        /// <returns></returns>
        public bool SaveNarrative(TableRow row, string criteriaColumn)
        {
            int ret;
            // Convert.ToDecimal returns 0 for a null object, so a row with a null PRID is checked
            // against PRID 0 rather than failing here.
            decimal prid = Convert.ToDecimal(row[ColumnStringDeclarations.PRID]);
            // Existence is decided by querying for the PRID, not by a null key: no stored row
            // means insert, otherwise the update filters on criteriaColumn with the row's value,
            // e.g. criteriaColumn PRID and PRID 12 updates rows where PRID is 12.
            if (DataContext.Current.Query("PR_NARRATIVE").SelectAllColumns()
                    .Where(new { PRID = prid }).AsRows().FirstOrDefault() == null)
            {
                ret = DataContext.Current.Query("PR_NARRATIVE").Insert(row).AsNonQuery();
            }
            else ret = DataContext.Current.Query("PR_NARRATIVE").Update(row).Where(new Dictionary<string, object>()
                { 
                    {criteriaColumn,row[criteriaColumn]}  
                }).AsNonQuery();

            return ret > 0;
        }
        /// <summary>
        /// Gets the table row.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="criteria">The criteria.</param>
        /// <returns></returns>
        public TableRow GetTableRow(string tableName, Dictionary<string, object> criteria)
        {
            TableRow row;
            if (criteria.Keys.Count > 0)
                row = DataContext.Current.Query(tableName).SelectAllColumns().Where(criteria).AsRows().FirstOrDefault();
            else
                row = DataContext.Current.Query(tableName).SelectAllColumns().AsRows().FirstOrDefault();
            // Returns an empty row instead of null when nothing matches, and the table's first row
            // when criteria is empty.
            if (row != null) return row;

            return DataContext.Current.Query(tableName).SelectAllColumns().EmptyRow();
        }
        public bool SaveTableRow(TableRow tableRow, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity)
        {
            int ret;
            // A null key value, looked up under the upper-cased column name, means a new row to
            // insert; any other value updates rows where that column equals it.
            if (tableRow.Value(criteriaColumn.ToUpper()) == null)
            {
                if (String.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                    ret = DataContext.Current.Query(tableName).Insert(tableRow).AsNonQuery();
                else
                    ret = DataContext.Current.Query(tableName).Insert(tableRow).AsNonQuery(columnToBeUpdatedWithIdentity);
            }
            else
                ret = DataContext.Current.Query(tableName).Update(tableRow).Where(new Dictionary<string, object>() 
                { 
                    {criteriaColumn.ToUpper(),tableRow.Value(criteriaColumn.ToUpper())}  
                }).AsNonQuery();

            return ret > 0;
        }
        public IEnumerable<MultiSelectionTable> GetPertinentTableRecord(string tableName, decimal? prid, string lookupName)
        {

            return new List<MultiSelectionTable>();



        }
        /// <summary>
        /// CODE drives the outcome: null key with CODE inserts, null key without CODE does nothing
        /// and returns false, key with CODE updates, and key without CODE deletes the keyed row.
        /// </summary>
        public bool SavePRNegative(TableRow row, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity)
        {
            int ret;
            if (row.Value(criteriaColumn.ToUpper()) == null)
            {
                if (row.Value("CODE") != null)
                {
                    if (String.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                        ret = DataContext.Current.Query(tableName).Insert(row).AsNonQuery();
                    else
                        ret = DataContext.Current.Query(tableName).Insert(row).AsNonQuery(columnToBeUpdatedWithIdentity);
                }
                else ret = 0;
            }
            else
            {
                if (row.Value("CODE") != null)
                {
                    ret = DataContext.Current.Query(tableName).Update(row).Where(new Dictionary<string, object>()
                    {
                    {criteriaColumn,row.Value(criteriaColumn.ToUpper())}
                    }).AsNonQuery();
                    // An update that touched no rows means no stored row carries this key, so the
                    // identity column is cleared and the row is inserted as new, handing that
                    // column name to AsNonQuery.
                    if (ret == 0)
                    {
                        row[columnToBeUpdatedWithIdentity] = null;
                        ret = DataContext.Current.Query(tableName).Insert(row).AsNonQuery(columnToBeUpdatedWithIdentity);
                    }
                }
                else ret = DataContext.Current.Query(tableName).Delete(row).Where(new Dictionary<string, object>()
                { 
                    {criteriaColumn,row.Value(criteriaColumn.ToUpper())}  
                }).AsNonQuery();
            }


            // True when the chosen insert, update or delete affected at least one row.
            return ret > 0;
        }
    }
}
