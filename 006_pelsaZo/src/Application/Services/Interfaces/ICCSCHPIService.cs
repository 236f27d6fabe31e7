using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace pelsaZo.Application.Services.Interfaces
{
	/// <summary>
	/// This service handles the queueing of the questions and control measures
	/// depending upon the answers provided.
	/// </summary>
	public interface ICCSCHPIService
	{
		/// <summary>
		/// To update the Main Details.
		/// </summary>
		/// <param name="mainDetails">TableRow mainDetails</param>
		/// <param name="criteriaColumn">string criteriaColumn</param>
		/// <param name="tableName">string tableName</param>
		/// <param name="columnToBeUpdatedWithIdentity">string columnToBeUpdatedWithIdentity</param>
		bool SaveMainDetails(TableRow mainDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity);

		/// <summary>
		/// To get the TableRow of PR_MAIN.
		/// </summary>
		/// <param name="prid">prid</param>
		TableRow GetEditableMainDetails(decimal? prid);

		/// <summary>
		/// To get the TableRow of PR_INJURY_LOCATION
		/// </summary>
		/// <param name="prid">PRID</param>
		TableRow GetEditableInjuryLocationDetails(decimal? prid);

		/// <summary>
		/// To get the TableRow of PR_INSTRUCTION.
		/// </summary>
		/// <param name="prid">prid</param>
		TableRow GetEditableInstruction(decimal? prid);

		/// <summary>
		/// Used to get dispatch action.
		/// </summary>
		decimal? GetNemsisDispInfo(decimal? outcomeid);

		/// <summary>
		/// Used to get injury location details.
		/// </summary>
		DataTable GetInjuryLocation(decimal? prid);

		/// <summary>
		/// Used to get instruction details.
		/// </summary>
		DataTable GetInstruction(decimal? prid);

		/// <summary>
		/// Used to delete Injury Location.
		/// </summary>
		bool DeleteInjuryLocation(TableRow row);

		/// <summary>
		/// Used to Insert Injury Location.
		/// </summary>
		bool InsertInjuryLocation(TableRow row);

		/// <summary>
		/// Used to delete Instruction.
		/// </summary>
		bool DeleteInstruction(TableRow row);

		/// <summary>
		/// Used to Insert Instruction.
		/// </summary>
		bool InsertInstruction(TableRow row);

		/// <summary>
		/// Get the TableRow of AG_SERVICES
		/// </summary>
		/// <param name="tableName">TableName</param>
		/// <param name="criteria">Criteria for Select</param>
		TableRow GetTableRow(string tableName, Dictionary<string, object> criteria);

		/// <summary>
		/// To get the other complaints count
		/// </summary>
		decimal GetMaxOtherComplaint(decimal prid);

		/// <summary>
		/// To get Otther Complaint Detais
		/// </summary>
		/// <param name="patientId">patientId</param>
		ObservableCollection<CCSCHPIComplaint> GetOtherComplaintDataView(decimal? patientId);

		/// <summary>
		/// To delete the row from PR_CC_SCH_PI_OCOMPLAINT_WEB_SP
		/// </summary>
		/// <param name="prid">prid</param>
		/// <param name="sqlId">Id</param>
		bool DeleteTableRowBySqlOtherComplaintId(decimal prid, object sqlId);

		/// <summary>
		/// Used to get the Als details.
		/// </summary>
		/// <param name="responseCode">Response code</param>
		decimal? GetAlsAssess(decimal responseCode);

		/// <summary>
		/// To get the instruction description.
		/// </summary>
		/// <param name="prid">Current PRID</param>
		string GetInstructionDescription(decimal prid);

		/// <summary>
		/// To Update HPI.
		/// </summary>
		void UpdateHpi(decimal prid, string HPI);
	}
}
