/*
 * Implements IChartService by passing many chart, patient, lookup and attachment calls straight to
 * the injected gateways and services, and by running generic table reads and writes itself through
 * DataContext.Current queries. Each row-reading overload takes its own lock. The save methods
 * choose between insert, update and delete from whether the key column, and in one case a CODE
 * column, holds a value. Settings such as chart expiry, chart keeping and NEMSIS validation are
 * read from the application settings first, then from the first row of a service configuration
 * table. Failures there are logged and turned into defaults. Some members also read
 * OptiMobileContext.Current for the signed-in user or the open chart view models.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Data;
using System.Linq;

namespace pelsaZo.Application.Services
{
    public class PatientRecordService : IChartService
    {
        /// <summary>
        /// The constructor sets these collaborators and nothing else does; many public members are
        /// one-line delegations to them.
        /// </summary>
        private IUserGateway userGateway;
        private IChartGateway chartGateway;
        private ILookupService lookupService;
        private IPatientInformationService patientInformationService;

        /// <summary>
        /// Each lock object guards only its own overload, so two calls to the same overload run one
        /// at a time, while different overloads can still run at once against DataContext.Current.
        /// </summary>
        private readonly object _lockGetTableRow = new object();
        private readonly object _lockGetTableRowColumns = new object();
        private readonly object _lockGetTableRows = new object();
        private readonly object _lockGetTableRowsColumns = new object();

        public PatientRecordService(IUserGateway userGateway, IChartGateway chartGateway, IPatientInformationService patientInformationService, ILookupService lookupService)
        {
            this.userGateway = userGateway;
            this.chartGateway = chartGateway;
            this.patientInformationService = patientInformationService;
            this.lookupService = lookupService;
        }

        public void InsertPaymentDetails(decimal? prid, object primaryPaymentMethod)
        {
            this.chartGateway.InsertPaymentDetails(prid, primaryPaymentMethod);
        }

        public bool HospitalDashboardSupportEnabled { get; set; }
        /// <summary>
        /// Two gateway calls run on every read of this property: first whether the current user may
        /// read all charts, then the chart fetch with that answer and
        /// HospitalDashboardSupportEnabled. Cache the result if it is read repeatedly.
        /// </summary>
        public ObservableCollection<Chart> GetCharts
        {
            get
            {
                var showAllCharts = this.userGateway.CanUserReadAllCharts(OptiMobileContext.Current.CurrentUser.UserId);

                return this.chartGateway.GetCharts(showAllCharts, HospitalDashboardSupportEnabled);
            }
        }

        /// <summary>
        /// Builds a new object with only PRID set, without querying any gateway or the database.
        /// </summary>
        public ChartDetails GetChartDetails(decimal chartId)
        {
            var chartDetails = new ChartDetails()
            {
                PRID = chartId
            };

            return chartDetails;
        }

        public PatientDetails GetPatientDetails(decimal chartId)
        {
            return this.patientInformationService.GetPatientDetails(chartId);
        }

        public TableRow GetEditablePatientDetails(decimal? patientId)
        {
            return this.patientInformationService.GetEditablePatientDetails(patientId);
        }

        public TableRow GetEditablePatientDetailsPRMain(decimal? patientId)
        {
            return this.patientInformationService.GetEditablePatientDetailsPRMain(patientId);
        }


        public bool SavePatientDetails(TableRow patientDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity)
        {
            return this.patientInformationService.SavePatientDetails(patientDetails, criteriaColumn, tableName, columnToBeUpdatedWithIdentity);
        }

        public IEnumerable<LookupValue> GetLookupFromQuery(string lookupQuery)
        {
            return this.lookupService.GetLookupFromQuery(lookupQuery);
        }

        public IEnumerable<LookupValue> GetLookupFromQuery(string lookupQuery, Dictionary<string, object> inputParameters)
        {
            return this.lookupService.GetLookupFromQuery(lookupQuery, inputParameters);
        }

        public IEnumerable<MultiSelectionTable> GetTableFromQuery(string lookupQuery)
        {
            return this.lookupService.GetTableFromQuery(lookupQuery);
        }
        public IEnumerable<MultiSelectionTable> GetTableRecord(string tableName, decimal? prid, string lookupName)
        {
            return this.patientInformationService.GetTableRecord(tableName, prid, lookupName);
        }
        public IEnumerable<MultiSelectionTable> GetPertinentTableRecord(string tableName, decimal? prid, string lookupName)
        {
            return this.patientInformationService.GetPertinentTableRecord(tableName, prid, lookupName);
        }
        public IEnumerable<MultiSelectionTable> GetNeuroMentalPertinentTableRecordV2(string tableName, decimal? prid, string lookupName, string criteria)
        {
            return this.patientInformationService.GetNeuroMentalPertinentTableRecordV2(tableName, prid, lookupName, criteria);
        }
        public IEnumerable<MultiSelectionTable> GetNeuroMentalPertinentTableRecordV3(string tableName, decimal? prid, string lookupName, string criteria)
        {
            return this.patientInformationService.GetNeuroMentalPertinentTableRecordV3(tableName, prid, lookupName, criteria);
        }
        public IEnumerable<MultiSelectionTable> GetExamHeartTonePertinentTableRecord(string tableName, decimal? prid, int bodyPart, string lookupName)
        {
            return this.patientInformationService.GetExamHeartTonePertinentTableRecord(tableName, prid, bodyPart, lookupName);
        }

        /// <summary>
        /// criteria must not be null, because its Keys are read. An empty dictionary means no
        /// filter, so the first row of the table is returned. When nothing matches, an empty
        /// all-columns row is returned instead of null, so callers can fill it and save it.
        /// </summary>
        public TableRow GetTableRow(string tableName, Dictionary<string, object> criteria)
        {
            lock (_lockGetTableRow)
            {
                TableRow row = null;
                if (criteria.Keys.Count > 0)
                    row = DataContext.Current.Query(tableName).SelectAllColumns().Where(criteria).AsRows().FirstOrDefault();
                else
                    row = DataContext.Current.Query(tableName).SelectAllColumns().AsRows().FirstOrDefault();

                return row == null ? DataContext.Current.Query(tableName).SelectAllColumns().EmptyRow() : row;
            }
        }

        /// <summary>
        /// Unlike the overload without columns, this path can return null when no row matches.
        /// </summary>
        public TableRow GetTableRow(string tableName, string[] columns, Dictionary<string, object> criteria)
        {
            lock (_lockGetTableRowColumns)
            {
                if (columns != null && columns.Count() > 0)
                {
                    TableRow row = null;
                    if (criteria.Keys.Count > 0)
                        row = DataContext.Current.Query(tableName).Select(columns).Where(criteria).AsRows().FirstOrDefault();
                    else
                        row = DataContext.Current.Query(tableName).Select(columns).AsRows().FirstOrDefault();

                    return row;
                }
                else
                {
                    // This call runs while _lockGetTableRowColumns is held, so it also takes
                    // _lockGetTableRow, nesting the two locks in that order.
                    return GetTableRow(tableName, criteria);
                }
            }
        }

        /// <summary>
        /// As with GetTableRow, an empty criteria dictionary reads every row of the table, and a
        /// null criteria throws. When nothing matches, the result is an empty array, not null.
        /// </summary>
        public TableRow[] GetTableRows(string tableName, Dictionary<string, object> criteria)
        {
            lock (_lockGetTableRows)
            {
                TableRow[] row = null;
                if (criteria.Keys.Count > 0)
                    row = DataContext.Current.Query(tableName).SelectAllColumns().Where(criteria).AsRows().ToArray();
                else
                    row = DataContext.Current.Query(tableName).SelectAllColumns().AsRows().ToArray();

                return row;
            }
        }

        /// <summary>
        /// Unlike the overload without columns, a null or empty columns array does not fall back to
        /// all columns. It returns null, so callers must check for it.
        /// </summary>
        public TableRow[] GetTableRows(string tableName, string[] columns, Dictionary<string, object> criteria)
        {
            lock (_lockGetTableRowsColumns)
            {
                if (columns != null && columns.Count() > 0)
                {
                    TableRow[] row = null;
                    if (criteria.Keys.Count > 0)
                        row = DataContext.Current.Query(tableName).Select(columns).Where(criteria).AsRows().ToArray();
                    else
                        row = DataContext.Current.Query(tableName).Select(columns).AsRows().ToArray();

                    return row;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns true only when at least one row was affected. A blank criteriaColumn skips the
        /// database entirely and returns false.
        /// </summary>
        public bool SaveTableRow(TableRow tableRow, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity)
        {
            int queryResult = 0;
            if (!string.IsNullOrWhiteSpace(criteriaColumn))
            {
                // A null key value means a new record, so the row is inserted; otherwise the
                // existing record whose key equals that value is updated. For example, a row with
                // PRID null is inserted, and a row with PRID 42 updates the record where PRID is
                // 42. The column name is upper-cased before lookup.
                if (tableRow.Value(criteriaColumn.ToUpper()) == null)
                {
                    // When an identity column is named, the AsNonQuery overload that takes that
                    // column name is used for the insert.
                    if (string.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                        queryResult = DataContext.Current.Query(tableName).Insert(tableRow).AsNonQuery();
                    else
                        queryResult = DataContext.Current.Query(tableName).Insert(tableRow).AsNonQuery(columnToBeUpdatedWithIdentity);
                }
                else
                {
                    queryResult = DataContext.Current.Query(tableName).Update(tableRow).Where(new Dictionary<string, object> { { criteriaColumn.ToUpper(), tableRow.Value(criteriaColumn.ToUpper()) } }).AsNonQuery();
                }
            }

            return queryResult > 0;
        }

        /// <summary>
        /// Only inserts and never updates. The row is written when no HOSPITAL record has the same
        /// HOSP_ID and the HOSP_ID parses to a number above zero. A HOSP_ID of "0", or a
        /// non-numeric one, leaves hosp_id at 0, so nothing is saved.
        /// </summary>
        public void SaveHospital(TableRow hospital)
        {
            var existingHospitalRow = DataContext.Current.Query(TableStringDeclarations.HOSPITAL).SelectAllColumns().Where(new { HOSP_ID = hospital[ColumnStringDeclarations.HOSP_ID] }).AsRows().FirstOrDefault();
            Decimal.TryParse(hospital?[ColumnStringDeclarations.HOSP_ID]?.ToSafeString(), out decimal hosp_id);
            if (existingHospitalRow == null && hosp_id > 0)
                DataContext.Current.Query(TableStringDeclarations.HOSPITAL).Insert(hospital).AsNonQuery();
        }

        /// <summary>
        /// The CODE column decides the action. A null key with a CODE is inserted. A null key
        /// without a CODE does nothing. A present key with a CODE is updated. A present key with a
        /// null CODE is deleted. For example, key 7 with CODE cleared deletes the record whose key
        /// is 7. The result is true when any row was affected.
        /// </summary>
        public bool SavePRNegative(TableRow row, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity)
        {
            int queryResult = 0;
            if (row.Value(criteriaColumn.ToUpper()) == null)
            {
                if (row.Value("CODE") != null)
                {
                    if (string.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                        queryResult = DataContext.Current.Query(tableName).Insert(row).AsNonQuery();
                    else
                        queryResult = DataContext.Current.Query(tableName).Insert(row).AsNonQuery(columnToBeUpdatedWithIdentity);
                }
                else
                    queryResult = 0;
            }
            else if (row.Value("CODE") != null)
            {
                queryResult = DataContext.Current.Query(tableName).Update(row).Where(new Dictionary<string, object> { { criteriaColumn, row.Value(criteriaColumn.ToUpper()) } }).AsNonQuery();
            }
            else
            {
                queryResult = DataContext.Current.Query(tableName).Delete(row).Where(new Dictionary<string, object> { { criteriaColumn, row.Value(criteriaColumn.ToUpper()) } }).AsNonQuery();
            }

            return queryResult > 0;
        }

        /// <summary>
        /// Unlike GetTableRow, the criteria are always passed to Where, even when the dictionary is
        /// empty.
        /// </summary>
        public DataTable GetDataTable(string tableName, Dictionary<string, object> criteria)
        {
            return DataContext.Current.Query(tableName).SelectAllColumns().Where(criteria).AsTable();
        }

        /// <summary>
        /// Matches on whatever the TableRow carries, with no separate criteria, and reports true
        /// when at least one row was removed.
        /// </summary>
        public bool DeleteRow(TableRow tableRow, string tableName)
        {
            return DataContext.Current.Query(tableName).Delete(tableRow).AsNonQuery() > 0;
        }

        /// <summary>
        /// Reports true when at least one row was inserted. No identity column is read back, unlike
        /// the save methods.
        /// </summary>
        public bool InsertRow(TableRow tableRow, string tableName)
        {
            return DataContext.Current.Query(tableName).Insert(tableRow).AsNonQuery() > 0;
        }

        public void LockChart(decimal prid)
        {
            this.chartGateway.LockChart(prid);
        }

        public void SetUploadDate(decimal prid, DateTime uploadDate)
        {
            this.chartGateway.SetUploadDate(prid, uploadDate);
        }

        /// <summary>
        /// A null columns array selects every column. Any other array, even an empty one, is passed
        /// to Select as it is.
        /// </summary>
        public TableRow GetBlankTableRow(string tableName, string[] columns)
        {
            if (columns == null)
            {
                return DataContext.Current.Query(tableName).SelectAllColumns().EmptyRow();
            }
            return DataContext.Current.Query(tableName).Select(columns).EmptyRow();
        }

        /// <summary>
        /// Read through from the chart gateway on each access; nothing is stored here.
        /// </summary>
        public DataTable DataTableUnitType
        {
            get
            {
                return this.chartGateway.DataTableUnitType;
            }
        }
        public DataTable DataTableUnits
        {
            get
            {
                return this.chartGateway.DataTableUnits;
            }
        }

        public TableRow GetEditableAttachmentDetails(decimal? patientId)
        {
            return this.patientInformationService.GetEditableAttachmentDetails(patientId);
        }
        public ObservableCollection<EkgImportAttachment> GetEkgImportAttachment(decimal prid)
        {
            return this.patientInformationService.GetEkgImportAttachment(prid);
        }

        /// <summary>
        /// Returns the raw stored bytes of the attachment with the given id, as the patient
        /// information service supplies them.
        /// </summary>
        public byte[] GetAttachmentContent(decimal id)
        {
            return this.patientInformationService.GetAttachmentContent(id);
        }

        public decimal DeleteEkgImportAttachment(decimal id, decimal deletedFlag, decimal userId, DateTime recordDate)
        {
            return this.patientInformationService.DeleteEkgImportAttachment(id, deletedFlag, userId, recordDate);
        }

        /// <summary>
        /// The where clause is passed as a string straight to the chart gateway, so callers build
        /// the condition text themselves.
        /// </summary>
        public bool DeleteRow(string tableName, string whereClause)
        {
            return this.chartGateway.DeleteRow(tableName, whereClause);
        }
        public decimal? GetAlsAssess(decimal responseCode)
        {
            return this.chartGateway.GetAlsAssess(responseCode);
        }

        /// <summary>
        /// The gateway result is turned into a bool with Convert.ToBoolean.
        /// </summary>
        public bool HasChartDiagnosisPermission(decimal userId)
        {
            return Convert.ToBoolean(this.chartGateway.HasChartDiagnosisPermission(userId));
        }

        /// <summary>
        /// Both connection methods only forward to the chart gateway, so callers decide when the
        /// gateway connection is opened and closed.
        /// </summary>
        public void CloseConnection()
        {
            this.chartGateway.CloseConnection();
        }

        public void OpenConnection()
        {
            this.chartGateway.OpenConnection();
        }

        /// <summary>
        /// Wraps the gateway's result in a new ObservableCollection so the caller gets a bindable
        /// collection.
        /// </summary>
        public ObservableCollection<LookupValue> GetPatientsBasedOnParentPridId(decimal parentPrid, decimal prid)
        {
            var collection = this.chartGateway.GetPatientsBasedOnParentPridId(parentPrid, prid);

            return new ObservableCollection<LookupValue>(collection);
        }

        public IEnumerable<LookupValue> GetLookupFor(string lookupType)
        {
            return this.lookupService.GetLookupFor(lookupType);
        }

        public IEnumerable<LookupValue> GetFilteredLookupFor(string lookupType)
        {
            return this.lookupService.GetFilteredLookupFor(lookupType);
        }

        public IEnumerable<LookupValue> GetLookup(string query)
        {
            return this.chartGateway.GetLookup(query);
        }

        public DataTable GetCADDetails(string dispatchRecordID)
        {
            return this.chartGateway.GetCADDetails(dispatchRecordID);
        }

        public DateTime? GetCADLastUpdate(string dispatchRecordID)
        {
            return this.chartGateway.GetCADLastUpdate(dispatchRecordID);
        }

        /// <summary>
        /// Moves rows of the given table from the old PRID to the new one through the chart
        /// gateway; UpdateParentPrId does the same for parent links.
        /// </summary>
        public void UpdatePrId(string tableName, int oldPrId, int newPrid)
        {
            this.chartGateway.UpdatePrId(tableName, oldPrId, newPrid);
        }

        public void UpdateParentPrId(int oldParentPrId, int newParentPrid)
        {
            this.chartGateway.UpdateParentPrId(oldParentPrId, newParentPrid);
        }

        public int GetFirstOnScene(decimal prid)
        {
            return this.chartGateway.GetFirstOnScene(prid);
        }

        public int GetPatientChartCount(decimal ptid)
        {
            return this.chartGateway.GetPatientChartCount(ptid);
        }

        public decimal GetLightsValueOnUnitID(int unitId)
        {
            return this.chartGateway.GetLightsValueOnUnitID(unitId);
        }

        public DataTable GetSystemAndImpressionForCategory(decimal categoryID)
        {
            return this.chartGateway.GetSystemAndImpressionForCategory(categoryID);
        }

        /// <summary>
        /// Despite the Editable name, this returns the same PatientDetails that GetPatientDetails
        /// does, looked up by patientId.
        /// </summary>
        public PatientDetails GetEditablePatientDetailsForToolbox(decimal patientId)
        {
            return this.patientInformationService.GetPatientDetails(patientId);
        }

        /// <summary>
        /// Open chart view models are updated in memory first, each given the deleted PRID and its
        /// own stored value, and then the gateway updates the stored records. The screens and the
        /// database therefore both reflect the removal of the parent chart.
        /// </summary>
        public void UpdateParentPridAfterDeletionChart(decimal prid)
        {
            OptiMobileContext.Current.ChartViewModels.ForEach(k => (k.Key as ChartViewModel).UpdateParentPrid(prid, k.Value.GetDecimal()));
            this.chartGateway.UpdateParentPridAfterDeletionChart(prid);
        }

        /// <summary>
        /// Runs the query text as a command and reads the first value as an int. Any positive count
        /// or value gives true, and zero or less gives false.
        /// </summary>
        public bool GetValueFromQuery(string query)
        {
            return (DataContext.Current.Database.CreateCommand(query).AsScalar<int>() > 0);
        }
        public decimal GetUnitType(decimal? prid)
        {
            return this.chartGateway.GetUnitType(prid);
        }
        public void UpdateAssignRoom(string RESPACTION, string RESPACTIONDESC, string REQUESTEDBY)
        {
            this.chartGateway.UpdateAssignRoom(RESPACTION, RESPACTIONDESC, REQUESTEDBY);
        }

        public DataTable GetAssignRoomForChartTitle(decimal? prid)
        {
            return this.patientInformationService.GetAssignRoomForChartTitle(prid);
        }
        public DataTable GetCrewMembers(decimal? prid)
        {
            return this.patientInformationService.GetCrewMembers(prid);
        }

        public string GetMobileSignOnPath()
        {
            return this.chartGateway.GetMobileSignOn();
        }

        /// <summary>
        /// A missing setting or one that is not an integer gives 0. For example, "30" gives 30, and
        /// "abc" gives 0.
        /// </summary>
        public int GetExpirationDays()
        {
            var setting = GetConfigurationSetting("ExpirationDays", ColumnStringDeclarations.KEEPCHARTS_EXPIRATION_DAYS);
            if (!int.TryParse(setting.ToSafeString(), out int expirationDays))
                return 0;

            return expirationDays;
        }

        /// <summary>
        /// The setting is an ID from the keep-charts lookup table. A value of 1 or 2 returns true;
        /// 0, any other number, or a missing value returns false.
        /// </summary>
        public bool GetKeepCharts()
        {
            var setting = GetConfigurationSettingLookupTable("KeepCharts", ColumnStringDeclarations.KEEPCHARTS, TableStringDeclarations.TB_MOBILE_KEEPCHARTS, "ID");
            if (!int.TryParse(setting, out int keepCharts))
                return false;

            if (keepCharts == 0) //Never keep
                return false;

            if (keepCharts == 1 || keepCharts == 2) //Keep until reupload / keep until lock
                return true;

            return false;
        }

        /// <summary>
        /// Reads the same setting as GetKeepCharts, but only 1 returns true. With 2, charts are
        /// kept but locked ones are hidden; with 0 or other values, both methods return false.
        /// </summary>
        public bool GetShowLockedCharts()
        {
            var setting = GetConfigurationSettingLookupTable("KeepCharts", ColumnStringDeclarations.KEEPCHARTS, TableStringDeclarations.TB_MOBILE_KEEPCHARTS, "ID");
            if (!int.TryParse(setting, out int keepCharts))
                return false;

            if (keepCharts == 1) //Keep until reupload
                return true;

            if (keepCharts == 2) //keep until lock
                return false;

            return false;
        }

        /// <summary>
        /// Only an exact integer value of 1 enables validation. A missing value, 0, or text that is
        /// not a number leaves it off.
        /// </summary>
        public bool GetNEMSISValidationEnabled()
        {
            var setting = GetConfigurationSetting("ValidateNEMSIS", ColumnStringDeclarations.NEMSIS_VALIDATION_ENABLED);
            if (!int.TryParse(setting, out int nemsisValidation))
                return false;

            return nemsisValidation == 1;
        }

        /// <summary>
        /// The application setting wins when it is non-empty. Otherwise the named column is read
        /// from the first row of the service configuration table. When neither has a value, or any
        /// exception occurs, the result is null and the exception is logged, so callers fall back
        /// to their defaults.
        /// </summary>
        private string GetConfigurationSetting(string appConfigName, string serviceColumnName)
        {
            try
            {
                string setting = ConfigurationManager.AppSettings.Get(appConfigName);
                if (!string.IsNullOrEmpty(setting))
                    return setting;

                setting = DataContext.Current.Query(TableStringDeclarations.SERVICE_MDT_CONFIG).Select(serviceColumnName).AsRows().FirstOrDefault()?[serviceColumnName].ToSafeString();
                if (!string.IsNullOrEmpty(setting))
                    return setting;

                return null;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Error(nameof(GetConfigurationSetting), ex);
                return null;
            }
        }

        /// <summary>
        /// The application setting is returned as it is, but a database value is mapped through the
        /// lookup service into the ID of the matching entry in lookupTableName. Both sources
        /// therefore need to yield the same kind of ID. Whitespace-only values count as missing
        /// here, and any exception is logged and returns null.
        /// </summary>
        private string GetConfigurationSettingLookupTable(string appConfigName, string serviceColumnName, string lookupTableName, string lookupColumnName)
        {
            try
            {
                string setting = ConfigurationManager.AppSettings.Get(appConfigName);
                if (!string.IsNullOrWhiteSpace(setting))
                    return setting;

                setting = DataContext.Current.Query(TableStringDeclarations.SERVICE_MDT_CONFIG).Select(serviceColumnName).AsRows().FirstOrDefault()[serviceColumnName].ToSafeString();
                if (string.IsNullOrWhiteSpace(setting))
                    return null;

                setting = lookupService.GetLookupId(lookupTableName, lookupColumnName, setting);
                return string.IsNullOrWhiteSpace(setting) ? null : setting;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger().Error(nameof(GetConfigurationSettingLookupTable), ex);
                return null;
            }
        }

        /// <summary>
        /// The validation status methods below only forward to the chart gateway, which stores the
        /// status or issue text for the given PRID.
        /// </summary>
        public void UpdateWindowsValidationStatus(decimal prid, decimal status)
        {
            this.chartGateway.UpdateWindowsValidationStatus(prid, status);
        }

        public void UpdateCloseChartValidationIssue(int prid, string status)
        {
            this.chartGateway.UpdateCloseChartValidationIssue(prid, status);
        }

        public string GetCloseChartValidationIssue(int prid)
        {
            return this.chartGateway.GetCloseChartValidationIssue(prid);
        }

        public void UpdateWindowsNemsisValidationStatus(decimal prid)
        {
            this.chartGateway.UpdateWindowsNemsisValidationStatus(prid);
        }

        /// <summary>
        /// Records one validation failure for the chart with its rule, action, message and service.
        /// DeleteLocalChartDataValidationErrors removes every such entry for a PRID.
        /// </summary>
        public void LogLocalChartDataValidationErrors(decimal prid, string ruleId, string actionId, string errorMessage, int serviceId)
        {
            this.chartGateway.LogLocalChartDataValidationErrors(prid, ruleId, actionId, errorMessage, serviceId);
        }

        public void DeleteLocalChartDataValidationErrors(decimal prid)
        {
            this.chartGateway.DeleteLocalChartDataValidationErrors(prid);
        }

        /// <summary>
        /// Loads PRID and EXAM_VALUE_ID for every row of the table and filters them in memory. Both
        /// sides are compared as strings through ToSafeString, so numeric formatting must match.
        /// For example, PRID 12 matches a stored "12".
        /// </summary>
        public bool HasExamValue(string tableName, decimal prid, decimal? examValue)
        {
            return DataContext.Current.Query(tableName).Select(ColumnStringDeclarations.PRID, ColumnStringDeclarations.EXAM_VALUE_ID).AsRows()
                .Where(e => e[ColumnStringDeclarations.PRID].ToSafeString().Equals(prid.ToSafeString()) && e[ColumnStringDeclarations.EXAM_VALUE_ID].ToSafeString().Equals(examValue.ToSafeString())).Count() > 0;
        }

        /// <summary>
        /// All four conditions must hold. NFIRS support comes from the "AllowNFIRSSupport"
        /// application setting when it is "true" in any case, and otherwise from the gateway.
        /// Auto-creating incidents from CAD must be off, the user must have NFIRS rights for this
        /// service, and Windows NFIRS must be enabled. For example, support on with auto-create on
        /// still returns false.
        /// </summary>
        public bool IsFireReportsEnabled(int serviceId)
        {
            // The current user ID is converted to Int32 for the privilege check, which throws if
            // it is outside the Int32 range.
            int userId = Convert.ToInt32(OptiMobileContext.Current.CurrentUser.UserId);
            bool nFIRSSupport = (ConfigurationManager.AppSettings.AllKeys.Contains("AllowNFIRSSupport") && ConfigurationManager.AppSettings["AllowNFIRSSupport"].ToString().ToUpper() == "TRUE") ? true : this.chartGateway?.GetFireReportsEnabled() ?? false;
            bool nFIRSAutoCreateIncidentsFromCAD = this.chartGateway?.GetNFIRSAutoCreateIncidentsFromCAD() ?? false;
            bool showNFIRS = this.chartGateway.GetUserPrivsForNFIRS(userId, serviceId);
            bool showNFIRSFromConfig = this.chartGateway.GetNFIRSEnabledForWindows();

            return nFIRSSupport && !nFIRSAutoCreateIncidentsFromCAD && showNFIRS == true && showNFIRSFromConfig == true;
        }

        /// <summary>
        /// The data point assessment value decides first, and the PRID one matters only when the
        /// former is 2. Traced: 2 and 3 gives V3, 2 and 6 gives V3.5, 2 and 1 falls through to V2,
        /// 4 gives V3, 7 gives V3.5, and 1 gives V2.
        /// </summary>
        public string GetNemsisPickListVersion(int dpAssessExt, int prAssessExt)
        {
            if (dpAssessExt == 2)
            {
                if (prAssessExt == 3 || prAssessExt == 4)
                {
                    return "V3";
                }    
                else if (prAssessExt >= 5)
                {
                    return "V3.5";
                }       
            }
            else if (dpAssessExt == 3 || dpAssessExt == 4)
            {
                return "V3";
            }
            else if (dpAssessExt >= 5)
            {
                return "V3.5";
            }
            return "V2";
        }
    }
}
