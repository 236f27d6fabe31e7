using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace pelsaZo.Application.Services.Interfaces
{
	/// <summary>
	/// This service handles the queueing of the questions and control measures
	/// depending upon the answers provided.
	/// </summary>
	public interface ICrewService
	{
		/// <summary>
		/// Get the list of Crew Roles
		/// </summary>
		LookupValue[] GetCrewRole();

		/// <summary>
		/// Get all the users
		/// </summary>
		LookupValue[] GetAllUsers();

		/// <summary>
		/// Get the selected Crew Details
		/// </summary>
		Crew GetCrewCertificate(decimal crewId);

		/// <summary>
		/// Get the selected Crew User
		/// </summary>
		Crew GetSelectedCrewUser(decimal prid);

		/// <summary>
		/// Get the list of crew for the given chart
		/// </summary>
		/// <param name="prid">prid of the chart</param>
		/// <returns>List of crew</returns>
		ObservableCollection<Crew> GetCrew(decimal prid);

        /// <summary>
        /// Checks if the given userId is one of the crewmember for the given prid
        /// </summary>
        /// <param name="prid">prid of the chart</param>
        /// <param name="userId">userId of the user</param>
        /// <returns>True if the user is part of crew of the given chart, false otherwise</returns>
        bool IsCrewMember(decimal prid, decimal userId);

        /// <summary>
        /// To update the level state of a crew member
        /// </summary>
        bool UpdateCrewLevelState(string crewLevel, string levelState, decimal id, decimal prid);

        /// <summary>
        /// To update the level of a crew member
        /// </summary>
        bool UpdateCrewLevel(string level, decimal id, decimal prid);

        /// <summary>
        /// To update the role of a crew member
        /// </summary>
        bool UpdateCrewRole(decimal role, decimal id, decimal prid);

        /// <summary>
        /// To delete the multiple roles of a crew member
        /// </summary>
        bool DeleteMultipleCrewRole(decimal id, decimal prid);

        /// <summary>
        /// To insert the level state of a crew member
        /// </summary>
        bool InsertCrewLevelState(string crewLevel, decimal id, string levelState, decimal prid);

        /// <summary>
        /// To insert the level of a crew member
        /// </summary>
        bool InsertCrewLevel(string level, decimal id, decimal prid);

        /// <summary>
        /// To insert the role of a crew member
        /// </summary>
        bool InsertCrewRole(decimal role, decimal id, decimal prid);

        /// <summary>
        /// To insert one of the multiple roles of a crew member
        /// </summary>
        bool InsertMultipleCrewRole(decimal role, decimal id, decimal prid);

        /// <summary>
        /// To delete a crew member from the chart
        /// </summary>
        bool DeleteCrew(decimal id, decimal prid);

        /// <summary>
        /// To update the first crew member in PR_MAIN
        /// </summary>
        bool UpdatePrMainCrew1(object crew1, decimal prid);

        /// <summary>
        /// To update the second crew member in PR_MAIN
        /// </summary>
        bool UpdatePrMainCrew2(object crew2, decimal prid);

        /// <summary>
        /// To update the third crew member in PR_MAIN
        /// </summary>
        bool UpdatePrMainCrew3(object crew3, decimal prid);

        /// <summary>
        /// To update the fourth crew member in PR_MAIN
        /// </summary>
        bool UpdatePrMainCrew4(object crew4, decimal prid);

        /// <summary>
        /// To update the other crew members in PR_MAIN
        /// </summary>
        bool UpdatePrMainCrewOther(object crewOther, decimal prid);

        /// <summary>
        /// Get the TableRow of the given table
        /// </summary>
        /// <param name="tableName">TableName</param>
        /// <param name="criteria">Criteria for Select</param>
        TableRow GetTableRow(string tableName, Dictionary<string, object> criteria);

        /// <summary>
        /// To method to save table record
        /// </summary>
        /// <param name="tableRow">tableRow data to be inserted/updated</param>
        /// <param name="tableName">name of the table</param>
        /// <param name="criteriaColumn">criteria for update</param>
        /// <param name="columnToBeUpdatedWithIdentity">columnToBeUpdatedWithIdentity in case of insert</param>
        /// <returns>success / failure</returns>
        bool SaveTableRow(TableRow tableRow, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity);

        /// <summary>
        /// To delete the row from the given table
        /// </summary>
        /// <param name="tableRow">row to be deleted</param>
        /// <param name="tableName">name of the table</param>
        int DeleteRow(TableRow tableRow, string tableName);
    }
}
