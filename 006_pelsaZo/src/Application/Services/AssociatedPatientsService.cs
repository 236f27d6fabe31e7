namespace pelsaZo.Application.Services
{
    using pelsaZo.Application.Services.Interfaces;
    using pelsaZo.Data.Gateways.Interfaces;
    using pelsaZo.Data.Repositories;
    using pelsaZo.Domain;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Linq;

    /// <summary>
    /// Thin service over the associated-patients gateway plus generic table access through the
    /// shared DataContext; it holds no state beyond the gateway.
    /// </summary>
    internal class AssociatedPatientsService : IAssociatedPatientsService
    {
        /// <summary>
        /// The associated patients gateway
        /// </summary>
        private IAssociatedPatientsGateway associatedPatientsGateway;

        /// <summary>
        /// Initializes a new instance of the <see cref="AssociatedPatientsService"/> class.
        /// </summary>
        /// <param name="associatedPatientsGateway">The associated patients gateway.</param>
        public AssociatedPatientsService(IAssociatedPatientsGateway associatedPatientsGateway)
        {
            this.associatedPatientsGateway = associatedPatientsGateway;
        }

        /// <summary>
        /// Gets the patients based on dispatched identifier.
        /// </summary>
        /// <param name="parent_prid">The parent PRID</param>
        /// <param name="prid">The prId</param>
        /// <returns></returns>
        public ObservableCollection<LookupValue> GetPatientsBasedOnDispatchedId(decimal parent_prid, decimal prid)
        {
            // Wraps the gateway result in a new ObservableCollection so callers can bind to it;
            // changes to the collection are not written back.
            return new ObservableCollection<LookupValue>(this.associatedPatientsGateway.GetPatientsBasedOnDispatchedId(parent_prid, prid));
        }
        /// <summary>
        /// Gets the table row.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="criteria">The criteria.</param>
        /// <returns>
        /// Table Row
        /// </returns>
        public TableRow GetTableRow(string tableName, Dictionary<string, object> criteria)
        {
            TableRow result;

            // With no criteria the query has no filter, so the first row of the whole table is
            // returned rather than nothing.
            if (criteria.Keys.Count > 0)
            {
                result = DataContext.Current
                                .Query(tableName)
                                .SelectAllColumns()
                                .Where(criteria)
                                .AsRows()
                                .FirstOrDefault();
            }
            else
            {
                result = DataContext.Current
                                .Query(tableName)
                                .SelectAllColumns()
                                .AsRows()
                                .FirstOrDefault();
            }

            // A missing row is never reported as null: callers always get a row, either the match
            // or a blank one with the table's columns.
            if (result != null)
                return result;

            return DataContext.Current
                    .Query(tableName)
                    .SelectAllColumns()
                    .EmptyRow();
        }
        /// <summary>
        /// Saves the table row.
        /// </summary>
        /// <param name="tableRow">The table row.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="criteriaColumn">The criteria column.</param>
        /// <param name="columnToBeUpdatedWithIdentity">The column to be updated with identity.</param>
        /// <returns>
        ///   <c>true</c> if the table row was saved; otherwise, <c>false</c>.
        /// </returns>
        public bool SaveTableRow(TableRow tableRow, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity)
        {
            int rowsAffedcted;

            // A null key column means the row has never been stored, so it is inserted; any other
            // value means update the row with that key.
            if (tableRow.Value(criteriaColumn.ToUpper()) == null)
            {
                // The identity overload of AsNonQuery is used only when a column is named to
                // receive the generated key.
                if (String.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                {
                    rowsAffedcted = DataContext.Current
                            .Query(tableName)
                            .Insert(tableRow)
                            .AsNonQuery();
                }
                else
                {
                    rowsAffedcted = DataContext.Current
                            .Query(tableName)
                            .Insert(tableRow)
                            .AsNonQuery(columnToBeUpdatedWithIdentity);
                }
            }
            else
            {
                // The criteria column name is upper-cased both for the lookup and the where
                // clause, so it must match the table's column in upper case.
                rowsAffedcted = DataContext.Current
                                .Query(tableName)
                                .Update(tableRow)
                                .Where(new Dictionary<string, object> { { criteriaColumn.ToUpper(), tableRow.Value(criteriaColumn.ToUpper()) } })
                                .AsNonQuery();
            }

            // Success means at least one row was written; an update whose key matches nothing
            // returns false.
            return rowsAffedcted > 0;
        }
        /// <summary>
        /// Gets the empty row.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns>Empty Table Row</returns>
        public TableRow GetEmptyRow(string tableName)
        {
            return DataContext.Current
                    .Query(tableName)
                    .SelectAllColumns()
                    .EmptyRow();
        }

        /// <summary>
        /// Deletes the row.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="whereClause">The where clause.</param>
        /// <returns>True/False</returns>
        public bool DeleteRow(string tableName, string whereClause)
        {
            return this.associatedPatientsGateway.DeleteRow(tableName, whereClause);
        }
    }
}
