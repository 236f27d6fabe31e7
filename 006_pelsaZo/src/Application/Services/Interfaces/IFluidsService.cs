using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System.Collections.Generic;

namespace pelsaZo.Application.Services.Interfaces
{
	/// <summary>
	/// This service handles the Fluids screen interactions with the server or local database.
	/// </summary>
	public interface IFluidsService
	{
		/// <summary>
		/// To get the TableRow of PR_FLUIDS.
		/// </summary>
		TableRow GetEditableFluids(decimal? prid);

		/// <summary>
		/// To get the TableRow of PT_MAIN.
		/// </summary>
		TableRow GetEditablePTMain(decimal? ptid);

		/// <summary>
		/// To save the table.
		/// </summary>
		/// <param name="row">row to be saved</param>
		/// <param name="tableName">table name</param>
		/// <param name="criteriaColumn">criteria column name</param>
		/// <param name="columnToBeUpdatedWithIdentity">identity column name</param>
		bool SaveFluids(TableRow row, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity);

		/// <summary>
		/// Get the TableRow of PR_FLUIDS
		/// </summary>
		/// <param name="tableName">TableName</param>
		/// <param name="criteria">Criteria for Select</param>
		TableRow GetTableRow(string tableName, Dictionary<string, object> criteria);

		/// <summary>
		/// To get the fluids intake collection
		/// </summary>
		IEnumerable<Fluid> GetFluidsIntakeCollection(decimal? cmdfacId);

        /// <summary>
        /// To get the Fluids Ooutput collection.
        /// </summary>
		IEnumerable<Fluid> GetFluidsOutputCollection(decimal? cmdfacId);
    }
}
