using pelsaZo.Data;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System.Collections.Generic;

namespace pelsaZo.Application.Services.Interfaces
{
    /// <summary>
    /// PatientChartsEnzymesService deals with patient chart data with lab enzyme data
    /// </summary>
    public interface IPatientChartsEnzymesService 
    {

        /// <summary>
        /// Get the data from the tableName specified for criteria passed
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="criteria"></param>
        /// <returns></returns>
        TableRow GetTableRow(string tableName, Dictionary<string, object> criteria);

        /// <summary>
        /// Returns the lab values row for the presentation.
        /// </summary>
        TableRow GetLabsData(decimal prid);
    }
}
