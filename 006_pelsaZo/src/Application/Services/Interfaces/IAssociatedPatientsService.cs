using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace pelsaZo.Application.Services.Interfaces
{
    /// <summary>
    /// This service provides the PatientDetails of multiple patients
    /// </summary>
    public interface IAssociatedPatientsService
    {
        /// <summary>
        ///  To get the patientNames
        /// </summary>
        /// <param name="parentPrid">PR_PR_ID Of Parent Chart</param>
        /// <param name="prid">prid</param>
        ObservableCollection<LookupValue> GetPatientsBasedOnDispatchedId(decimal parentPrid, decimal prid);

        /// <summary>
        /// Get the TableRow of PR_ASSOCIATEDPATIENTS_SP
        /// </summary>
        /// <param name="tableName">TableName</param>
        /// <param name="criteria">Criteria for Select</param>
        /// <returns>Util.TableRow</returns>
        TableRow GetTableRow(string tableName, Dictionary<string, object> criteria);

        /// <summary>
        /// Used to get empty table row.
        /// </summary>
        /// <param name="tableName">requested table name</param>
        /// <returns>Returns the empty table row</returns>
        TableRow GetEmptyRow(string tableName);

        /// <summary>
        /// To method to save table record        
        /// </summary>
        /// <param name="tableRow">tableRow data to tbe inserted/updated</param>
        /// <param name="tableName">name of the table</param>
        /// <param name="criteriaColumn">criteria for update</param>
        /// <param name="columnToBeUpdatedWithIdentity">columnToBeUpdatedWithIdentity in case of inser</param>
        /// <returns>success / failure</returns>
        bool SaveTableRow(TableRow tableRow, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity);

        /// <summary>
        /// Used to delete the row from requested table.
        /// </summary>
        /// <param name="tableName">requested table name</param>
        /// <param name="whereClause">where clause</param>
        /// <returns>Returns true if the record is deleted or vice versa.</returns>
        bool DeleteRow(string tableName, string whereClause);

    }
}
