using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace pelsaZo.Application.Services
{
    /// <summary>
    /// Toolbox features of a chart: patient rows, the Broselow tape and the report value lookups.
    /// Patient and report rows are read through DataContext.Current, the Broselow and report
    /// queries through the gateway.
    /// </summary>
    class ToolboxService : IToolboxService
    {
        IToolboxGateway _toolboxGateway;

        public ToolboxService(IToolboxGateway toolboxGateway)
        {
            _toolboxGateway = toolboxGateway;
        }

        /// <summary>
        /// The patient's PT_MAIN row, or an empty row when ptid is null or the patient is not stored.
        /// </summary>
        public TableRow GetPatientDetails(decimal? ptid)
        {
            var details = ptid.HasValue
                ? DataContext.Current.Query(TableStringDeclarations.PT_MAIN).SelectAllColumns().Where(new { PTID = ptid.Value }).AsRows().FirstOrDefault()
                : null;

            return details ?? DataContext.Current.Query(TableStringDeclarations.PT_MAIN).SelectAllColumns().EmptyRow();
        }

        public IEnumerable<BroselowToolModel> GetAllProcedureSectionData(decimal colorId)
        {
            return _toolboxGateway.GetAllProcedureSectionData(colorId);
        }

        public DataTable GetDataTable(string tableName, Dictionary<string, object> criteria)
        {
            return criteria.Keys.Count > 0
                ? DataContext.Current.Query(tableName).SelectAllColumns().Where(criteria).AsTable()
                : DataContext.Current.Query(tableName).SelectAllColumns().AsTable();
        }

        public BroselowColorModel GetBroselowColorModel(decimal height, decimal weight)
        {
            return _toolboxGateway.GetBroselowColorModel(height, weight);
        }

        public IEnumerable<ReportData> GetReportData()
        {
            return _toolboxGateway.GetReportData();
        }

        /// <summary>
        /// The TB_TB row of a code table (ABBR), whose PK_FIELD and NAME_FIELD name the columns
        /// that hold a code's value and its text.
        /// </summary>
        public TableRow GetReportFieldsForSType(string lookupTable)
        {
            return DataContext.Current.Query(TableStringDeclarations.TB_TB).SelectAllColumns()
                .Where(new Dictionary<string, object> { { "ABBR", lookupTable } }).AsRows().FirstOrDefault();
        }

        /// <summary>
        /// The row of tableName whose field equals value, or null.
        /// </summary>
        public TableRow GetReportValueForSType(string tableName, string field, string value)
        {
            return DataContext.Current.Query(tableName).SelectAllColumns()
                .Where(new Dictionary<string, object> { { field, value } }).AsRows().FirstOrDefault();
        }

        public ReportData GetReportValue(string tableName, string whereField, string nameField, string value)
        {
            return _toolboxGateway.GetReportValue(tableName, whereField, nameField, value);
        }

        public ReportData GetReportValue(string tableName, string value)
        {
            return _toolboxGateway.GetReportValue(tableName, value);
        }

        public bool GetReportValueForTypeCWithCustomWhere(string tableName, string whereColumn, string value, string customWhere, string fieldValue)
        {
            return _toolboxGateway.GetReportValueForTypeCWithCustomWhere(tableName, whereColumn, value, customWhere, fieldValue);
        }

        /// <summary>
        /// A null value in criteriaColumn inserts the row; any other value updates the rows whose
        /// criteriaColumn equals it.
        /// </summary>
        public bool SavePatientDetails(TableRow patientDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity)
        {
            int recordsAffected;
            if (patientDetails.Value(criteriaColumn.ToUpper()) == null)
            {
                recordsAffected = string.IsNullOrEmpty(columnToBeUpdatedWithIdentity)
                    ? DataContext.Current.Query(tableName).Insert(patientDetails).AsNonQuery()
                    : DataContext.Current.Query(tableName).Insert(patientDetails).AsNonQuery(columnToBeUpdatedWithIdentity);
            }
            else
            {
                recordsAffected = DataContext.Current.Query(tableName).Update(patientDetails).Where(new Dictionary<string, object>() { { criteriaColumn.ToUpper(), patientDetails.Value(criteriaColumn.ToUpper()) } }).AsNonQuery();
            }
            return recordsAffected > 0;
        }

        /// <summary>
        /// The chart's PR_MAIN row (patientId is the chart's PRID), or an empty row.
        /// </summary>
        public TableRow GetEditablePatientDetailsPRMain(decimal? patientId)
        {
            var details = patientId.HasValue
                ? DataContext.Current.Query(TableStringDeclarations.PR_MAIN).SelectAllColumns().Where(new { PRID = patientId.Value }).AsRows().FirstOrDefault()
                : null;

            return details ?? DataContext.Current.Query(TableStringDeclarations.PR_MAIN).SelectAllColumns().EmptyRow();
        }

        public void CloseDatabaseConnection()
        {
            _toolboxGateway.CloseDatabaseConnection();
        }

        public string GetMedicalReportXslData()
        {
            return _toolboxGateway.GetMedicalReportXslData();
        }
    }
}
