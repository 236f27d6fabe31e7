/*
 * Declares toolbox access: patient details, Broselow data chosen by color id or by height and
 * weight, report lookups by table and field names, and a patient-detail saver. It also exposes a
 * connection-closing call and a string of report XSL data.
 */
using System.Collections.Generic;
using System.Data;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;

namespace pelsaZo.Application.Services.Interfaces
{
    public interface IToolboxService
    {
        TableRow GetPatientDetails(decimal? ptid);
        IEnumerable<BroselowToolModel> GetAllProcedureSectionData(decimal colorId);
        DataTable GetDataTable(string tableName, Dictionary<string, object> criteria);

        /// <summary>
        /// Height and weight are both passed as decimals.
        /// </summary>
        BroselowColorModel GetBroselowColorModel(decimal height,decimal weight);
        IEnumerable<ReportData> GetReportData();
        TableRow GetReportFieldsForSType(string lookupTable);
        TableRow GetReportValueForSType(string tableName, string field, string value);
        ReportData GetReportValue(string tableName, string whereField, string nameField, string value);
        ReportData GetReportValue(string tableName, string value);
        /// <summary>
        /// Returns a bool despite the Get prefix. customWhere and fieldValue are passed as plain
        /// strings.
        /// </summary>
        bool GetReportValueForTypeCWithCustomWhere(string tableName, string whereColumn, string value, string customWhere, string fieldValue);
        bool SavePatientDetails(TableRow patientDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity);

        TableRow GetEditablePatientDetailsPRMain(decimal? patientId);
        /// <summary>
        /// Returns void, so callers get no result from closing.
        /// </summary>
        void CloseDatabaseConnection();

        string GetMedicalReportXslData();
    }
}
