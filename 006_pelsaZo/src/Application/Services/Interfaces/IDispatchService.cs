using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace pelsaZo.Application.Services.Interfaces
{
	/// <summary>
	/// This service handles the collection of NEMSIS and CAD Custom Elments
	/// </summary>
	public interface IDispatchService
	{
		/// <summary>
		/// To get the CAD service file details.
		/// </summary>
		TableRow Services { get; }

		/// <summary>
		/// To get the Dispatch Call Details
		/// </summary>
		ObservableCollection<DispatchCallDetails> AllDispatchCallDetails { get; }

		/// <summary>
		/// To check whether CAD is enabled.
		/// </summary>
		bool IsCADEnabled();

		/// <summary>
		/// To get the PR_MAIN details
		/// </summary>
		TableRow PRMainDetails { get; }

		/// <summary>
		/// To save the dispatch chart into PR_ tables
		/// </summary>
		/// <param name="prMain">Row of PR_MAIN TABLE</param>
		/// <param name="prAddressRef">Row of PR_ADDRESS TABLE</param>
		/// <param name="prAddressRec">Row of PR_ADDRESS TABLE</param>
		/// <param name="ptMain">Row for PT_MAIN TABLE</param>
		/// <returns>Returns true if save is successful.</returns>
		bool SaveChart(TableRow prMain, TableRow prAddressRef, TableRow prAddressRec, TableRow ptMain);

        /// <summary>
        /// To save recommended facilities.
        /// </summary>
        void SaveRecommendedFacilities(TableRow prMain, DataTable prRecommendedFacilities);

        /// <summary>
        /// To get the dispatch call details.
        /// </summary>
        /// <param name="dispatchId">DispatchId Fetched From ParentDispatch</param>
        bool GetDispatchDetailsFromPRMain(string dispatchId);

		/// <summary>
		/// To Save CAD Audit in local.
		/// </summary>
		void SaveAuditCAD(string description);

		/// <summary>
		/// Method to get PT Main Table.
		/// </summary>
		TableRow GetTableRow(string tableName);

		/// <summary>
		/// To save hospital
		/// </summary>
		void SaveHospital(TableRow hospital);

		/// <summary>
		/// To check unit type is enabled.
		/// </summary>
		bool IsDefaultUnitFilterEnabled();

		/// <summary>
		/// To check unit type is enabled.
		/// </summary>
		bool IsDefaultBaseFilterEnabled();

		/// <summary>
		/// To get import fields
		/// </summary>
		HashSet<string> GetImportFields(string dispId, string serviceId);

		/// <summary>
		/// Builds one DispatchCallDetails from a data row, in the context of the given service id.
		/// </summary>
		DispatchCallDetails GetDispatchCallDetails(DataRow dr, string serviceId);

		/// <summary>
		/// Converts a state value to its abbreviation.
		/// </summary>
		string GetStateAbbr(string state);
    }
}
