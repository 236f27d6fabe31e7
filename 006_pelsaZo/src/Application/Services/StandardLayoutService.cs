/*
 * Reads, saves and deletes patient lab rows in PR_LABS directly through DataContext.Current,
 * filtered by PRID with an optional SEQ or PTA. Single-row readers return the first match or an
 * empty PR_LABS row, while the DataView readers expose every matching row. Saving inserts when
 * SQL_PR_LABS_ID is null and updates otherwise, and the next sequence number comes from the
 * injected IStandardLayoutGateway. A generic GetTableRow and SavePatientDetails apply the same
 * first-row and insert-or-update rules to any named table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;

namespace pelsaZo.Application.Services
{
	internal class StandardLayoutService : IStandardLayoutService
    {
        /// <summary>
        /// Used only by GetNextSeq; everything else queries DataContext.Current directly.
        /// </summary>
        private IStandardLayoutGateway standardLayoutGateway;

        public StandardLayoutService(IStandardLayoutGateway standardLayoutGateway)
        {
            this.standardLayoutGateway = standardLayoutGateway;
        }

        /// <summary>
        /// Matches both SEQ and PRID, so only that one sequence's lab row is considered.
        /// </summary>
        public TableRow GetLabsData(decimal prid, decimal seq)
        {
            TableRow labsData = null;
            labsData = DataContext.Current
                                .Query(TableStringDeclarations.PR_LABS)
                                .SelectAllColumns()
                                .Where(new Dictionary<string, object>
                                    {
                                                 { ColumnStringDeclarations.SEQ, seq},
                                                 { ColumnStringDeclarations.PRID, prid}
                                    })
                                 .AsRows().FirstOrDefault();
            if (labsData != null)
            {
                return labsData;
            }
            // With no match, an empty PR_LABS row is returned so the caller can fill and save it
            // as a new record.
            return DataContext.Current.Query(TableStringDeclarations.PR_LABS)
                .SelectAllColumns()
                .EmptyRow();
        }

        /// <summary>
        /// Without seq, this returns whichever PR_LABS row for the patient AsRows yields first,
        /// which may belong to any sequence.
        /// </summary>
        public TableRow GetLabsData(decimal prid)
        {
            TableRow labsData = null;
            labsData = DataContext.Current
                                .Query(TableStringDeclarations.PR_LABS)
                                .SelectAllColumns()
                                .Where(new Dictionary<string, object>
                                    {
                                                 { ColumnStringDeclarations.PRID, prid}
                                    })
                                 .AsRows().FirstOrDefault();
            if (labsData != null)
            {
                return labsData;
            }
            return DataContext.Current.Query(TableStringDeclarations.PR_LABS)
                .SelectAllColumns()
                .EmptyRow();
        }


        /// <summary>
        /// Returns the DefaultView of the whole result table, so the view holds every row matching
        /// both SEQ and PRID.
        /// </summary>
        public System.Data.DataView GetLabsDataASDataView(decimal prid, decimal seq)
        {
            return DataContext.Current
                                .Query(TableStringDeclarations.PR_LABS)
                                .SelectAllColumns()
                                .Where(new Dictionary<string, object>
                                    {
                                                 { ColumnStringDeclarations.SEQ, seq},
                                                 { ColumnStringDeclarations.PRID, prid}
                                    })
                                 .AsTable().DefaultView;
        }

        /// <summary>
        /// Filters by PTA instead of SEQ, keeping every PR_LABS row for that patient and PTA value.
        /// </summary>
        public System.Data.DataView GetLabsDataASDataViewForSecLab(decimal prid, decimal pta)
        {
            return DataContext.Current
                                .Query(TableStringDeclarations.PR_LABS)
                                .SelectAllColumns()
                                .Where(new Dictionary<string, object>
                                    {
                                                 { ColumnStringDeclarations.PTA, pta},
                                                 { ColumnStringDeclarations.PRID, prid}
                                    })
                                 .AsTable().DefaultView;
        }

        public System.Data.DataView GetLabsDataASDataView(decimal prid)
        {
            return DataContext.Current
                                .Query(TableStringDeclarations.PR_LABS)
                                .SelectAllColumns()
                                .Where(new Dictionary<string, object>
                                    {
                                                 { ColumnStringDeclarations.PRID, prid}
                                    })
                                 .AsTable().DefaultView;
        }

        /// <summary>
        /// The SQL_PR_LABS_ID value decides between an insert and an update, and the method returns
        /// true when one or more rows were affected.
        /// </summary>
        public bool SaveTableRow(TableRow row)
        {
            // A null id marks a row that has not been stored yet, so it is inserted.
            if (row.Value(ColumnStringDeclarations.SQL_PR_LABS_ID) == null)
            {
                var insertQuery = DataContext.Current.Query(TableStringDeclarations.PR_LABS).Insert(row);
                int rowsInserted = insertQuery.AsNonQuery();
                return rowsInserted > 0;
            }

            // Update is issued without a Where clause here, so matching the stored row is left
            // entirely to the Update call and the row's contents.
            var updateQuery = DataContext.Current.Query(TableStringDeclarations.PR_LABS).Update(row);
            int rowsUpdated = updateQuery.AsNonQuery();
            return rowsUpdated > 0;
        }

        public bool DeleteTableRow(TableRow row)
        {
            var query = DataContext.Current.Query(TableStringDeclarations.PR_LABS).Delete(row);
            int rowsAffected = query.AsNonQuery();
            return rowsAffected > 0;
        }

        /// <summary>
        /// Delete(null) carries no row, so the Where dictionary alone selects the rows. Every
        /// PR_LABS row with both the given SEQ and PRID is removed.
        /// </summary>
        public bool DeleteTableRowBySeq(decimal prid, decimal seq)
        {
            var query = DataContext.Current.Query(TableStringDeclarations.PR_LABS).Delete(null).
                                            Where(new Dictionary<string, object>
                                            {                
                                                 { ColumnStringDeclarations.SEQ, seq},
                                                 { ColumnStringDeclarations.PRID, prid}
                                            });
            int rowsAffected = query.AsNonQuery();
            return rowsAffected > 0;
        }

        /// <summary>
        /// Removes PR_LABS rows whose SQL_PR_LABS_ID and PRID both match; it returns false when
        /// nothing was deleted.
        /// </summary>
        public bool DeleteTableRowBySqlLabId(decimal prid, decimal sqlLabId)
        {
            var query = DataContext.Current.Query(TableStringDeclarations.PR_LABS).Delete(null).
                                            Where(new Dictionary<string, object>
                                            {
                                                 { "SQL_PR_LABS_ID", sqlLabId},
                                                 { ColumnStringDeclarations.PRID, prid}
                                            });
            int rowsAffected = query.AsNonQuery();
            return rowsAffected > 0;
        }

        /// <summary>
        /// The sequence value is calculated by the gateway for the given prid.
        /// </summary>
        public decimal GetNextSeq(decimal prid)
        {
            return standardLayoutGateway.GetNextSeq(prid);
        }
        #region Secondary Survey...

        /// <summary>
        /// Same rule as the secondary-survey GetTableRow: an empty criteria dictionary reads the
        /// first row of the whole table, and no match yields an empty row of that table.
        /// </summary>
        public TableRow GetTableRow(string tableName, Dictionary<string, object> criteria)
        {
            TableRow row;
            if (criteria.Keys.Count > 0)
            {
                row = DataContext.Current.Query(tableName)
                                           .SelectAllColumns()
                                           .Where(criteria)
                                           .AsRows().FirstOrDefault();
            }
            else
            {
                row = DataContext.Current.Query(tableName)
                                           .SelectAllColumns()
                                           .AsRows().FirstOrDefault();
            }

            if (row != null)
            {
                return row;
            }

            return DataContext.Current.Query(tableName)
                  .SelectAllColumns()
                  .EmptyRow();
        }

        /// <summary>
        /// The criteria column comes before the table name in this signature, the reverse of the
        /// secondary-survey SaveTableRow.
        /// </summary>
        public bool SavePatientDetails(TableRow patientDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity)
        {
            int result = 0;
            // The column name is upper-cased with the current culture's rules before the row is
            // read and before the update filter is built.
            if (patientDetails.Value(criteriaColumn.ToUpper()) == null)
            {

                // Only a non-empty identity column name selects the AsNonQuery overload that takes
                // that column name; null and "" take the plain insert.
                if (string.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                {
                    result = DataContext.Current.Query(tableName)
                                 .Insert(patientDetails)
                                 .AsNonQuery();
                }
                else
                {
                    result = DataContext.Current.Query(tableName)
                                 .Insert(patientDetails)
                                 .AsNonQuery(columnToBeUpdatedWithIdentity);
                }
            }
            else
            {
                // Updates only the rows whose criteria column equals the row's current value in
                // that column.
                result = DataContext.Current.Query(tableName)
                                 .Update(patientDetails)
                                 .Where(new Dictionary<string, object>
                                              {
                                   {criteriaColumn.ToUpper(), patientDetails.Value(criteriaColumn.ToUpper())}
                                              })
                                 .AsNonQuery();
            }

            // True when the insert or update reported at least one affected row.
            return result > 0;
        }

        #endregion
    }
}
