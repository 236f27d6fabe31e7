using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System.Collections.Generic;

namespace pelsaZo.Application.Services.Interfaces
{
	/// <summary>
	/// This service handles the get and save methods of chart details
	/// </summary>
	public interface ICBDefaultService
	{
		/// <summary>
		/// To get the Page Id from PCR_PAGES_SP table
		/// </summary>
		/// <param name="pageDisplayName">Page Display Name</param>
		decimal GetSelectedPageId(string pageDisplayName);

		/// <summary>
		/// Get the TableRow of AG_LOOKUPS_SP
		/// </summary>
		/// <param name="tableName">TableName</param>
		/// <param name="criteria">Criteria for Select</param>
		TableRow GetTableRow(string tableName, Dictionary<string, object> criteria);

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
		/// To get the Values for given pageId
		/// </summary>
		/// <param name="selectedPageId">Selected Page Id</param>
		CBDefault[] GetValuesForSelectedId(int selectedPageId);

		/// <summary>
		/// To get the Roles for CBDefault Users
		/// </summary>
		CBDefault[] GetCBDefaultRole();

		/// <summary>
		/// To get the Previous Selection Page Name
		/// </summary>
		/// <param name="selectedPageId">Selected Page id</param>
		/// <returns>Previous Selected Page Name</returns>
		string GetPreviousSelectedPageName(int selectedPageId);
    }
}
