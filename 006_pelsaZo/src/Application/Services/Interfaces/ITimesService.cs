/*
 * Declares times access, which is just a generic table-row reader and a patient-detail saver
 * taking a row, criteria column, table name and identity column.
 */
using System.Collections.Generic;
using pelsaZo.Data.Repositories;

namespace pelsaZo.Application.Services.Interfaces
{
    public interface ITimesService
    {
        TableRow GetTableRow(string tableName, Dictionary<string, object> criteria);

        bool SavePatientDetails(TableRow patientDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity);
    }
}
