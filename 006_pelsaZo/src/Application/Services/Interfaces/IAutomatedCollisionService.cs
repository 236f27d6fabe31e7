using pelsaZo.Data.Repositories;

namespace pelsaZo.Application.Services.Interfaces
{
    /// <summary>
    /// This service handles the database interactions and business logic behind the automated collisions pages.
    /// </summary>
    public interface IAutomatedCollisionService
    {
        /// <summary>
        /// To Update the MVIDetails
        /// </summary>
        /// <param name="mviDetails">TableRow mviDetails</param>
        /// <param name="criteriaColumn">string criteriaColumn</param>
        /// <param name="tableName">string tableName</param>
        /// <param name="columnToBeUpdatedWithIdentity">string columnToBeUpdatedWithIdentity</param>
        bool SaveMVIDetails(TableRow mviDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity);

        /// <summary>
        /// To get row fom the any table based on PRId
        /// </summary>
        /// <param name="prid">decimal prId</param>
        TableRow GetEditableMVIDetails(decimal? prid);
    }
}
