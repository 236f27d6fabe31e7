using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace pelsaZo.Application.Services.Interfaces
{
	/// <summary>
	/// This service handles the get and save methods of chart details
	/// </summary>
	public interface IChartService
	{
		/// <summary>
		/// To get list of charts.
		/// </summary>
		ObservableCollection<Chart> GetCharts { get; }

		/// <summary>
		/// To get details about a chart
		/// </summary>
		ChartDetails GetChartDetails(decimal chartId);

		/// <summary>
		/// To get details about a patient within a chart
		/// </summary>
		PatientDetails GetPatientDetails(decimal chartId);

		/// <summary>
		/// To get the unit type
		/// </summary>
		decimal GetLightsValueOnUnitID(int unitId);

		/// <summary>
		/// To get the unit type
		/// </summary>
		decimal GetUnitType(decimal? prid);

		/// <summary>
		/// To get the system and impression for a cache for each category
		/// </summary>
		DataTable GetSystemAndImpressionForCategory(decimal categoryID);

		/// <summary>
		/// To get an editable record for details about a patient within a chart
		/// </summary>
		TableRow GetEditablePatientDetails(decimal? patientId);

		/// <summary>
		/// To get an editable record for details about a patient within a chart
		/// </summary>
		PatientDetails GetEditablePatientDetailsForToolbox(decimal patientId);

		/// <summary>
		/// To get an editable record for details about a patient within a chart
		/// </summary>
		TableRow GetEditablePatientDetailsPRMain(decimal? patientId);

		/// <summary>
		/// To save patient details
		/// </summary>
		bool SavePatientDetails(TableRow patientDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity);

		/// <summary>
		/// This service can be used to execute any sql query
		/// The query is expected to return any kind of data and is presented
		/// to the class in the form of Lookup
		/// value.. to be used for AP TextBox and ComboBox
		/// </summary>
		IEnumerable<LookupValue> GetLookupFromQuery(string lookupQuery);

		/// <summary>
		/// To method to get CAD details based on dispatchRecordId.
		/// </summary>
		/// <param name="dispatchRecordID">dispatch record id</param>
		DataTable GetCADDetails(string dispatchRecordID);

		/// <summary>
		/// To get CAD Last Update Timestamp.
		/// </summary>
		DateTime? GetCADLastUpdate(string dispatchRecordID);

		/// <summary>
		/// This service can be used to execute any sql query
		/// The query is expected to return any kind of data and is presented
		/// to the class in the form of Lookup
		/// value.. to be used for AP TextBox and ComboBox
		/// </summary>
		IEnumerable<LookupValue> GetLookupFromQuery(string lookupQuery, Dictionary<string, object> inputParameters);

		/// <summary>
		/// Get the TableRow of AG_LOOKUPS_SP
		/// </summary>
		/// <param name="tableName">TableName</param>
		/// <param name="criteria">Criteria for Select</param>
		TableRow GetTableRow(string tableName, Dictionary<string, object> criteria);

		/// <summary>
		/// Get the TableRow of AG_LOOKUPS_SP
		/// </summary>
		/// <param name="tableName">TableName</param>
		/// <param name="criteria">Criteria for Select</param>
		TableRow[] GetTableRows(string tableName, Dictionary<string, object> criteria);

		/// <summary>
		/// To method to save table record        
		/// </summary>
		/// <param name="tableRow">tableRow data to tbe inserted/updated</param>
		/// <param name="tableName">name of the table</param>
		/// <param name="criteriaColumn">criteria for update</param>
		/// <param name="columnToBeUpdatedWithIdentity">columnToBeUpdatedWithIdentity in case of inser</param>
		/// <returns>success / failure</returns>
		bool SaveTableRow(TableRow tableRow, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity = null);

		/// <summary>
		/// To save hospital
		/// </summary>
		void SaveHospital(TableRow hospital);

		/// <summary>
		/// Get the DataTable for the given table.
		/// Can be used for get multiple records.
		/// </summary>
		/// <param name="tableName">TableName</param>
		/// <param name="criteria">Criteria for Select</param>
		DataTable GetDataTable(string tableName, Dictionary<string, object> criteria);

		/// <summary>
		/// Method to delete an Sirens custom Unit Type.
		/// </summary>
		bool DeleteRow(TableRow tableRow, string tableName);

		/// <summary>
		/// Method to insert an Sirens custom Unit Type record.
		/// </summary>
		bool InsertRow(TableRow tableRow, string tableName);

		/// <summary>
		/// This method creates a blank tablerow with requested columns.
		/// </summary>
		/// <param name="tableName">requested table name</param>
		/// <param name="columns">requested columns</param>
		/// <returns>Returns a TableRow</returns>
		TableRow GetBlankTableRow(string tableName, string[] columns = null);

		/// <summary>
		/// gets the datatable of unittypes
		/// </summary>
		DataTable DataTableUnitType { get; }

		/// <summary>
		/// To get the all the units of units creen
		/// </summary>
		DataTable DataTableUnits { get; }

		/// <summary>
		/// To get an editable record for EKG Attachment.
		/// </summary>
		TableRow GetEditableAttachmentDetails(decimal? patientId = null);

		/// <summary>
		/// To get EKG Attachment Data.
		/// </summary>
		/// <param name="prid"></param>
		ObservableCollection<EkgImportAttachment> GetEkgImportAttachment(decimal prid);

		/// <summary>
		/// To get EKG Attachment Content.
		/// </summary>
		byte[] GetAttachmentContent(decimal id);

		/// <summary>
		/// To delete EKG Attachment.
		/// </summary>
		decimal DeleteEkgImportAttachment(decimal id, decimal deletedFlag, decimal userId, DateTime recordDate);

		/// <summary>
		/// Delete Table Row By Whereclause
		/// </summary>
		/// <param name="tableName">tableName</param>
		/// <param name="whereClause">whereClause</param>
		bool DeleteRow(string tableName, string whereClause);

		/// <summary>
		/// Used to get the Als details.
		/// </summary>
		/// <param name="responseCode">Als code</param>
		decimal? GetAlsAssess(decimal responseCode);
        
		/// <summary>
		/// To check if current user can see chart diagnosis
		/// </summary>
		bool HasChartDiagnosisPermission(decimal userId);

        /// <summary>
        /// To get details about CloseConnection.
        /// </summary>
        void CloseConnection();

        /// <summary>
        /// To get details about OpenConnection.
        /// </summary>
        void OpenConnection();

        /// <summary>
        /// To get the patientNames
        /// </summary>
        /// <param name="parentPrid">PR_PR_ID Of Parent Chart</param>
        /// <param name="prid">prid</param>
        ObservableCollection<LookupValue> GetPatientsBasedOnParentPridId(decimal parentPrid, decimal prid);

		/// <summary>
		/// To get the TableRow sf PR_MAIN
		/// </summary>
		/// <param name="tableName">TableName</param>
		/// <param name="columns">String array of columns</param>
		/// <param name="criteria">Criteria for Select</param>
		TableRow GetTableRow(string tableName, string[] columns, Dictionary<string, object> criteria);

		/// <summary>
		/// Used to get lookup for given type.
		/// </summary>
		IEnumerable<LookupValue> GetLookupFor(string lookupType);

		/// <summary>
		/// Used to get lookup for given type.
		/// </summary>
		IEnumerable<LookupValue> GetFilteredLookupFor(string lookupType);

		/// <summary>
		/// To update the prid for number generated.
		/// </summary>
		void UpdatePrId(string tableName, int oldPrId, int newPrid);

		/// <summary>
		/// To update the parentprid for number generated.
		/// </summary>
		void UpdateParentPrId(int oldParentPrId, int newParentPrid);

		/// <summary>
		/// To get the chart count based on the patientid value.
		/// </summary>
		int GetPatientChartCount(decimal ptid);

		/// <summary>
		/// To update the pridvalue to 0 on deleting the chart.
		/// </summary>
		void UpdateParentPridAfterDeletionChart(decimal prid);

		/// <summary>
		/// To get the payment details from table.
		/// </summary>
		/// /// <param name="prid">current chart id</param>
		/// <param name="primaryPaymentMethod">payment method</param>
		void InsertPaymentDetails(decimal? prid, object primaryPaymentMethod);

        /// <summary>
        /// To get the single value from database
        /// </summary>
        /// <param name="query">query to execute</param>
        /// <returns>Db Value.</returns>
        bool GetValueFromQuery(string query);

		/// <summary>
		/// Method to get multiple records from the table
		/// </summary>
		/// <param name="tableName">table name</param>
		/// <param name="prid">od of the chart</param>
		/// <param name="lookupName">lookup name</param>
		/// <returns>records from table</returns>
		IEnumerable<MultiSelectionTable> GetTableRecord(string tableName, decimal? prid, string lookupName);

		/// <summary>
		/// To save the PR negative response.
		/// </summary>
		/// <param name="row">Data to be saved.</param>
		/// <param name="tableName">name of the table.</param>
		/// <param name="criteriaColumn">criteria column name.</param>
		/// <param name="columnToBeUpdatedWithIdentity">column with identity element.</param>
		/// <returns>row saved state.</returns>
		bool SavePRNegative(TableRow row, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity);

		/// <summary>
		/// Method to get multiple records from the pertinent servie table
		/// </summary>
		/// <param name="tableName">table name</param>
		/// <param name="prid">od of the chart</param>
		/// <param name="lookupName">lookup name</param>
		/// <returns>records from table</returns>
		IEnumerable<MultiSelectionTable> GetPertinentTableRecord(string tableName, decimal? prid, string lookupName);

		/// <summary>
		/// Method to get multiple records from the pertinent servie table
		/// </summary>
		/// <param name="tableName">table name</param>
		/// <param name="prid">of the chart</param>
		/// <param name="lookupName">lookup name</param>
		/// <returns>records from table</returns>
		IEnumerable<MultiSelectionTable> GetNeuroMentalPertinentTableRecordV2(string tableName, decimal? prid, string lookupName, string criteria);
        
        /// <summary>
        /// Method to get multiple records from the pertinent servie table
        /// </summary>
        /// <param name="tableName">table name</param>
        /// <param name="prid">of the chart</param>
        /// <param name="lookupName">lookup name</param>
        /// <returns>records from table</returns>
        IEnumerable<MultiSelectionTable> GetNeuroMentalPertinentTableRecordV3(string tableName, decimal? prid, string lookupName, string criteria); // Rev 3.9.0
        
        /// <summary>
		/// Method to get multiple records from the pertinent services table unconsious people
		/// </summary>
		/// <param name="tableName">table name</param>
		/// <param name="prid">od of the chart</param>
		/// <param name="bodyPart">body exam</param>
		/// <param name="lookupName">lookup name</param>
		/// <returns>records from table</returns>
		IEnumerable<MultiSelectionTable> GetExamHeartTonePertinentTableRecord(string tableName, decimal? prid, int bodyPart, string lookupName);

		/// <summary>
		/// Gets the lookup collection for table lookups
		/// </summary>
		/// <param name="query">lookup query</param>
		/// <returns>Returns the lookup values as an enumerable</returns>
		IEnumerable<LookupValue> GetLookup(string query);

        /// <summary>
        /// To update values into the Assign Room Table.
        /// </summary>
        /// <param name="RESPACTION">Response action</param>
        /// <param name="RESPACTIONDESC">Response action description</param>
        /// <param name="REQUESTEDBY">Requested By</param>
        void UpdateAssignRoom(string RESPACTION, string RESPACTIONDESC, string REQUESTEDBY);

        /// <summary>
        /// Used to get assign details for chart title.
        /// </summary>
        /// <param name="prid">current chart prid.</param>
        /// <returns>Returns dataTable.</returns>
        DataTable GetAssignRoomForChartTitle(decimal? prid);

        /// <summary>
        /// To get the crew members.
        /// </summary>
        /// <param name="prid">current chart prid.</param>
        /// <returns> Returns data table.</returns>
        DataTable GetCrewMembers(decimal? prid);

        /// <summary>
        /// To get mobile sign on details.
        /// </summary>
        /// <returns>Returns mobile sign on details.</returns>
        string GetMobileSignOnPath();

        /// <summary>
        ///  Method to Lock the chart.
        /// </summary>
        void LockChart(decimal prid);

        /// <summary>
        ///  Method to Save Upload Date.
        /// </summary>
        void SetUploadDate(decimal prid, DateTime uploadDate);

        /// <summary>
        /// Method to get First on Scene Details.
        /// </summary>
        int GetFirstOnScene(decimal prid);

        /// <summary>
        /// To get expiration days from xml.
        /// </summary>
        /// <returns>Returns expiration days.</returns>
        int GetExpirationDays();

        /// <summary>
        /// To keep the chart.
        /// </summary>
        /// <returns>Returns true or false.</returns>
        bool GetKeepCharts();

        /// <summary>
        /// To get the show locked charts.
        /// </summary>
        /// <returns>Returns true or false.</returns>
        bool GetShowLockedCharts();

        /// <summary>
        /// To get the nemsis validation enabled flag.
        /// </summary>
        bool GetNEMSISValidationEnabled();

        /// <summary>
        /// To update the nemsis validation enabled flag.
        /// </summary>
        void UpdateWindowsValidationStatus(decimal prid, decimal status);

        /// <summary>
        /// To update the validation issue on close chart.
        /// </summary>
        void UpdateWindowsNemsisValidationStatus(decimal prid);

		/// <summary>
		/// To update the validation issue on close chart.
		/// </summary>
		void UpdateCloseChartValidationIssue(int prid, string status);

		/// <summary>
		/// To Log Local Data Validation Errors
		/// </summary>
		/// <param name="prid">PRID of Chart</param>
		/// <param name="ruleId">RuleID on which Validation Error is Logged</param>
		/// <param name="actionId">ActionID of Rule on which Validation Error is Logged</param>
		/// <param name="errorMessage">Error Msg of Validation</param>
		void LogLocalChartDataValidationErrors(decimal prid, string ruleId, string actionId, string errorMessage, int serviceId);

		/// <summary>
		/// To Clear Local Data Validation Errors
		/// </summary>
		void DeleteLocalChartDataValidationErrors(decimal prid);

        /// <summary>
        /// To get value of close chart validation issue column from pr_main table.
        /// </summary>
        /// <param name="prid">Current Prid.</param>
        /// <returns>Returns column value</returns>
        string GetCloseChartValidationIssue(int prid);

        /// <summary>
        /// To check if a particular FireExam exists for the chart a certain body part
        /// </summary>
        bool HasExamValue(string tableName, decimal prid, decimal? examValue);

        /// <summary>
        /// Reports whether fire reports are turned on for the given service id.
        /// </summary>
        bool IsFireReportsEnabled(int serviceId);

        /// <summary>
        /// Works out the NEMSIS pick list version from two assessment extension values.
        /// </summary>
        string GetNemsisPickListVersion(int dpAssessExt, int prAssessExt);
    }
}
