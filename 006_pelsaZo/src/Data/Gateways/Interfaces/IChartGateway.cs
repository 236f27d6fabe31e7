using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace pelsaZo.Data.Gateways.Interfaces
{
    /// <summary>
    /// the interface a chart class must implement
    /// </summary>
    public interface IChartGateway
    {
        /// <summary>
        /// Retrieves all the charts for the user privileges and 
        /// hospital dashboard supportenabled or not.
        /// </summary>
        /// <param name="isPrivilegeUser">user privileges</param>
        /// <param name="hospitalDashboardSupport">hospitaldashboard enabled or not</param>
        /// <returns>collection of charts</returns>
        ObservableCollection<Chart> GetCharts(bool isPrivilegeUser, bool hospitalDashboardSupport);

        /// <summary>
        /// datatable of tblUnitType 
        /// </summary>
        DataTable DataTableUnitType { get; }

        /// <summary>
        /// datatable of tblUnits
        /// </summary>
        DataTable DataTableUnits { get; }

        /// <summary>
        /// Returns the lights value for a unit.
        /// </summary>
        decimal GetLightsValueOnUnitID(int unitId);

        /// <summary>
        /// Returns the systems and impressions for a category.
        /// </summary>
        DataTable GetSystemAndImpressionForCategory(decimal categoryID);

        /// <summary>
        /// Deletes rows in the named table matched by a raw where clause.
        /// </summary>
        bool DeleteRow(string tableName, string whereClause);
        /// <summary>
        /// Pairs with OpenConnection; callers that open the connection should close it.
        /// </summary>
        void CloseConnection();
        /// <summary>
        /// Returns the charts linked to a parent chart.
        /// </summary>
        IEnumerable<LookupValue> GetPatientsBasedOnParentPridId(decimal parentPrid, decimal prid);
        /// <summary>
        /// Returns the ALS assessment value for a response code; null is a possible result.
        /// </summary>
        decimal? GetAlsAssess(decimal responseCode);
        /// <summary>
        /// Returns the CAD details for a dispatch record.
        /// </summary>
        DataTable GetCADDetails(string dispatchRecordID);
        /// <summary>
        /// Returns the last CAD update time; null when there is none.
        /// </summary>
        DateTime? GetCADLastUpdate(string dispatchRecordID);

        /// <summary>
        /// Determines if chart diagnosis permission exists
        /// </summary>
        /// <param name="userId">Used to determine admin/dispatch privileges</param>
        /// <returns>0: failed; 1: sucess</returns>
        decimal HasChartDiagnosisPermission(decimal userId);

        /// <summary>
        /// Update the supplied table with the new prid
        /// </summary>
        /// <param name="tableName">Table  name to update the prid in</param>
        /// <param name="oldPrId">Old prid</param>
        /// <param name="newPrid">New prid</param>
        void UpdatePrId(string tableName, int oldPrId, int newPrid);

        /// <summary>
        /// Lock the chart for user specificcally in Portrait
        /// </summary>
        /// <param name="prid">prid to be lock</param>
        void LockChart(decimal prid);

        /// <summary>
        /// Set upload date in mobile to determine whether the chart is uploaded or not
        /// </summary>
        /// <param name="prid">prid of the chart</param>
        /// <param name="uploadDate">date and time to be set as uploaded</param>
        void SetUploadDate(decimal prid, DateTime uploadDate);
        /// <summary>
        /// Opens the gateway connection; pair each call with CloseConnection.
        /// </summary>
        void OpenConnection();
        /// <summary>
        /// Moves child charts from the old parent prid to the new one.
        /// </summary>
        void UpdateParentPrId(int oldParentPrId, int newParentPrid);
        /// <summary>
        /// Returns the unit type for a chart.
        /// </summary>
        decimal GetUnitType(decimal? prid);
        /// <summary>
        /// Counts the charts for one patient.
        /// </summary>
        int GetPatientChartCount(decimal ptid);
        /// <summary>
        /// Updates the linked charts' parent prid after a chart is deleted.
        /// </summary>
        void UpdateParentPridAfterDeletionChart(decimal parent_prid);
        /// <summary>
        /// Inserts the payment method for a chart; the method is passed untyped.
        /// </summary>
        void InsertPaymentDetails(decimal? prid, object primaryPaymentMethod);
        /// <summary>
        /// Runs the given query and returns lookup values.
        /// </summary>
        IEnumerable<LookupValue> GetLookup(string query);
        /// <summary>
        /// Updates the room assignment action and records who requested it.
        /// </summary>
        void UpdateAssignRoom(string RESPACTION, string RESPACTIONDESC, string REQUESTEDBY);
        /// <summary>
        /// Returns the mobile sign-on value.
        /// </summary>
        string GetMobileSignOn();
        /// <summary>
        /// Returns the first-on-scene value for a chart.
        /// </summary>
        int GetFirstOnScene(decimal prid);

        /// <summary>
        /// Stores the Windows validation status for a chart.
        /// </summary>
        void UpdateWindowsValidationStatus(decimal prid, decimal status);

        /// <summary>
        /// Updates the chart's NEMSIS validation status.
        /// </summary>
        void UpdateWindowsNemsisValidationStatus(decimal prid);

        /// <summary>
        /// Stores the validation issue status found when the chart is closed.
        /// </summary>
        void UpdateCloseChartValidationIssue(int prid, string status);

        /// <summary>
        /// Returns the validation issue status stored when the chart was closed.
        /// </summary>
        string GetCloseChartValidationIssue(int prid);

        /// <summary>
        /// Reads the setting for hospital dashboard support.
        /// </summary>
        bool GetHospitalDashboardSupportEnabled();

        /// <summary>
        /// Get Fire Reports Enabled Setting
        /// </summary>
        bool GetFireReportsEnabled();

        /// <summary>
        /// Get Auto Create NFIRS Incident Setting
        /// </summary>
        bool GetNFIRSAutoCreateIncidentsFromCAD();

        /// <summary>
        /// Get NFIRS Enabled Setting
        /// </summary>
        bool GetNFIRSEnabledForWindows();

        /// <summary>
        /// Checks whether the user has NFIRS privileges for the given service.
        /// </summary>
        bool GetUserPrivsForNFIRS(int userId, int serviceId);

        /// <summary>
        /// Records one validation error for the chart together with its rule and action ids.
        /// </summary>
        void LogLocalChartDataValidationErrors(decimal prid, string ruleId, string actionId, string errorMessage, int serviceId);

        /// <summary>
        /// Removes every stored validation error for the chart.
        /// </summary>
        void DeleteLocalChartDataValidationErrors(decimal prid);
    }
}
