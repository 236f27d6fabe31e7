/*
 * Declares reads of procedure data by color id, a color model chosen by height and weight, report
 * data and report XSL text, plus a connection close.
 */
using pelsaZo.Domain;

namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface IToolboxGateway
    {
        BroselowToolModel[] GetAllProcedureSectionData(decimal colorId);

        BroselowColorModel GetBroselowColorModel(decimal height, decimal weight);

        ReportData[] GetReportData();

        ReportData GetReportValue(string tableName, string whereField, string nameField, string value);

        ReportData GetReportValue(string tableName, string value);

        /// <summary>
        /// Returns a bool for a table, column and value check that also takes a customWhere string
        /// and a fieldValue.
        /// </summary>
        bool GetReportValueForTypeCWithCustomWhere(string tableName, string whereColumn, string value, string customWhere, string fieldValue);

        void CloseDatabaseConnection();

        string GetMedicalReportXslData();
    }
}
