/*
 * Reads and saves times-related rows through DataContext.Current, with no gateway or state.
 * GetTableRow returns the first matching row, or an empty row when none is found, and that row can
 * be edited and passed back to SavePatientDetails. The save inserts when the key column is null
 * and otherwise updates by that key.
 */
using pelsaZo.Data.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;

namespace pelsaZo.Application.Services
{
    public class TimesService : ITimesService
    {

        public TimesService()
        {
        }
        /// <summary>
        /// An empty criteria dictionary reads the first row of the whole table. When no row exists
        /// an empty row with the table's columns is returned instead of null.
        /// </summary>
        public TableRow GetTableRow(String tableName, Dictionary<String, Object> criteria)
        {
            TableRow tableRow;
            if (criteria.Keys.Count > 0)
            {
                tableRow = DataContext.Current.Query(tableName).SelectAllColumns().Where(criteria).AsRows().FirstOrDefault();
            }
            else
            {
                tableRow = DataContext.Current.Query(tableName).SelectAllColumns().AsRows().FirstOrDefault();
            }
            if (tableRow != null)
            {
                return tableRow;
            }
            return DataContext.Current.Query(tableName).SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// A null value in the upper-cased key column means a new row, e.g. a null "PRID" triggers
        /// an insert. This method takes no lock.
        /// </summary>
        public Boolean SavePatientDetails(TableRow patientDetails, String criteriaColumn, String tableName, String columnToBeUpdatedWithIdentity)
        {
            int iRowsAffected;
            if (patientDetails.Value(criteriaColumn.ToUpper()) == null)
            {
                if (String.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                {
                    iRowsAffected = DataContext.Current.Query(tableName).Insert(patientDetails).AsNonQuery();
                }
                else
                {
                    // When an identity column name is supplied, the insert overload that receives
                    // it is used.
                    iRowsAffected = DataContext.Current.Query(tableName).Insert(patientDetails).AsNonQuery(columnToBeUpdatedWithIdentity);
                }
            }
            else
            {
                // Updates the rows whose key column equals the row's key value. Returns true only
                // if at least one row was affected.
                iRowsAffected = DataContext.Current.Query(tableName).Update(patientDetails).Where(new Dictionary<string, object>() { { criteriaColumn.ToUpper(), patientDetails.Value(criteriaColumn.ToUpper()) } }).AsNonQuery();
            }
            return iRowsAffected > 0;
        }
    }
}
