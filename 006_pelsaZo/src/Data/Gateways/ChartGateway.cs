using telviRo.Data.Gateways;
using pelsaZo.Application;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Data;
using System.Linq;

namespace pelsaZo.Data.Gateways
{
    /// <summary>
    /// This class provides data access object for Charts
    /// </summary>
    internal class ChartGateway : IChartGateway
    {
        /// <summary>
        /// The database
        /// </summary>
        private IDatabase database;
        /// <summary>
        /// This field holds the value of the locking field in the PR_MAIN table
        /// </summary>
        private string _lockedValue = "9";

        /// <summary>
        /// This field holds the query to Get the record of Charts where user is
        /// current user 
        /// Note: do not add &$#44840 otherwise right tick marks will be replaceed during multileveling.
        /// </summary>
        private const string GetChartsQuery = @"SELECT        m.PRID,
         strftime('%m/%d/%Y', m.DT_DISP) AS Date, 
		strftime('%H:%M', m.DT_DISP) AS Time, 
        CASE 
	WHEN m.REF_TYPE = 1 THEN mm.LOCATION 
	        WHEN m.REF_TYPE = 2 THEN h.NAME 
	        WHEN m.REF_TYPE NOT IN (1, 2) THEN a.ADDRESS
        END AS Location, 
        m.CC, COALESCE(pt.LNAME,'') || ', ' || COALESCE(pt.FNAME,'') as PT_Name, m.DISPID, m.PTID , 
       RC.REQACTIONDESC AS ROOMASSIGNED,
       RC.ISRESPONSED AS ISRESPONSED,
       RC.ISREASSIGNED AS ISREASSIGNED, 
        ER.REQACTIONDESC AS PRIDERChatCount ,m.evteza_prid AS IsPartial, m.rec_id as RECHOSPID ,
       m.LOCKLEVEL AS LOCKLEVEL
FROM PR_MAIN AS m 
LEFT JOIN PT_MAIN pt ON pt.PTID = m.PTID
LEFT JOIN PR_MAIN mm ON mm.PRID = m.PARENT_PRID
LEFT JOIN HOSPITAL h ON h.HOSP_ID = m.REF_ID
LEFT JOIN (SELECT PRID, CAST(ADDR1 AS NVARCHAR(500)) AS ADDRESS FROM PR_ADDRESS WHERE REFREC = 1) a ON a.PRID = m.PARENT_PRID
LEFT JOIN REQUESTRESPONSE_COMMANDS RC 
ON SUBSTR(RC.REQACTIONDESC, 0, CHARINDEX('|', RC.REQACTIONDESC)) = m.PRID AND RC.REQACTION = 'ASSIGNROOM'LEFT JOIN REQUESTRESPONSE_COMMANDS ER 
ON SUBSTR(ER.REQACTIONDESC, 0, CHARINDEX('|', ER.REQACTIONDESC)) = m.PRID AND ER.REQACTION = 'ERCHAT' 
WHERE @USER_ID IN (m.CREW1, m.CREW2, m.CREW3, m.CREW4)
ORDER BY m.DT_DISP DESC";

        /// <summary>
        /// This field holds the query to Get the record of Charts for privillege user i.e Admin user
        /// Note: do not add &$#44840 otherwise right tick marks will be replaceed during multileveling
        /// The replacement is being done in SqliteDatabasePartialImpl by searching for that entity.  So
        /// it will not find it.  Thus, right tick "marks" will not match the expected entity.
        /// Don't do it.
        /// </summary>
        private const string GetAllChartsQuery = @"SELECT        m.PRID, 
        strftime('%m/%d/%Y', m.DT_DISP) AS Date,  
		strftime('%H:%M', m.DT_DISP) AS Time, 
        CASE 
	WHEN m.REF_TYPE = 1 THEN mm.LOCATION 
	        WHEN m.REF_TYPE = 2 THEN h.NAME 
	        WHEN m.REF_TYPE NOT IN (1, 2) THEN a.ADDRESS
        END AS Location, 
        m.CC, COALESCE(pt.LNAME,'') || ', ' || COALESCE(pt.FNAME,'') as PT_Name, m.DISPID, m.PTID , 
       RC.REQACTIONDESC AS ROOMASSIGNED,
       RC.ISRESPONSED AS ISRESPONSED,
       RC.ISREASSIGNED AS ISREASSIGNED ,
       ER.REQACTIONDESC AS PRIDERChatCount, m.evteza_prid AS IsPartial, m.rec_id as RECHOSPID ,
       m.LOCKLEVEL AS LOCKLEVEL
FROM PR_MAIN AS m 
LEFT JOIN PT_MAIN pt ON pt.PTID = m.PTID
LEFT JOIN PR_MAIN mm ON mm.PRID = m.PARENT_PRID
LEFT JOIN HOSPITAL h ON h.HOSP_ID = m.REF_ID
LEFT JOIN (SELECT PRID, CAST(ADDR1 AS NVARCHAR(500)) AS ADDRESS FROM PR_ADDRESS WHERE REFREC = 1) a ON a.PRID = m.PARENT_PRID
LEFT JOIN REQUESTRESPONSE_COMMANDS RC 
ON SUBSTR(RC.REQACTIONDESC, 0, CHARINDEX('|', RC.REQACTIONDESC)) = m.PRID AND RC.REQACTION = 'ASSIGNROOM' LEFT JOIN REQUESTRESPONSE_COMMANDS ER 
ON SUBSTR(ER.REQACTIONDESC, 0, CHARINDEX('|', ER.REQACTIONDESC)) = m.PRID AND ER.REQACTION = 'ERCHAT' 
ORDER BY m.DT_DISP DESC";


        /// <summary>
        /// Initializes a new instance of the <see cref="ChartGateway"/> class.
        /// </summary>
        /// <param name="database">The database.</param>
        public ChartGateway(IDatabase database)
        {
            this.database = database;
        }

        /// <summary>
        /// This method gets the API summary given the PRIDs
        /// </summary>
        /// <param name="PRIDs">PRIDS are PR_MAIN table record ids</param>
        /// <returns>RestAPI response which contains patient details</returns>
        public string GetAPICount(string PRIDs)
        {
            // Both settings are read from the application configuration on every call.
            string restAPIUrl = ConfigurationManager.AppSettings.Get("RestAPIURL");
            string encodedBasicAuthKey = ConfigurationManager.AppSettings.Get("EncodedBasicKey");
            string response = string.Empty;
            // With no ids, URL or key the web service is not called and an empty string is
            // returned, which the caller treats as a failed response.
            if (string.IsNullOrEmpty(PRIDs) || string.IsNullOrEmpty(restAPIUrl) || string.IsNullOrEmpty(encodedBasicAuthKey))
            {
                return response;
            }

            try
            {
                // Any failure of the call is logged and swallowed, so the caller gets an empty
                // string instead of an exception.
                RestClient restClient = new RestClient();
                response = restClient.SummarySearchByPRIDLIST(PRIDs, restAPIUrl, encodedBasicAuthKey);
            }
            catch (Exception e)
            {
                LogManager.GetLogger(LogType.FILE).Error("Could not get the response from SummarySearch API for PRIDs " + PRIDs + ".", e);
            }

            return response;
        }

        /// <summary>
        /// This method returns collection of Charts
        /// </summary>
        /// <param name="isPrivilageUser"></param>
        /// <param name="hospitalDashboardSupport"></param>
        /// <returns>ChartCollection.</returns>
        public ObservableCollection<Chart> GetCharts(bool isPrivilageUser, bool hospitalDashboardSupport)
        {
            using ( Tracer tracer = new Tracer("ChartGateway-GetCharts"))
            {
                string prids = string.Empty;
                string query = string.Empty;
                if (isPrivilageUser)
                {
                    query = GetAllChartsQuery;
                }
                else
                {
                    query = GetChartsQuery;
                }
                ObservableCollection<Chart> charts = new ObservableCollection<Chart>(
                    database.CreateCommand(query)
                                   .AddParameter("@USER_ID", DbType.UInt64, OptiMobileContext.Current.CurrentUser.UserId)
                                .AsResult<Chart>(d => new Chart
                                {
                                    ChartId = d.GetValue<decimal>(0),
                                    Date = d.GetValue<string>(1),
                                    Time = d.GetValue<string>(2).ToSafeString().Trim() == "00:00:00" ? string.Empty : d.GetValue<string>(2),
                                    Location = d.GetValue<string>(3),
                                    Complaint = d.GetValue<string>(4),
                                    PatientName = d.GetValue<string>(5).ToSafeString().Trim() == "," ? string.Empty : d.GetValue<string>(5),
                                    DispatchId = d.GetValue<string>(6),
                                    PTID = d.GetValue<decimal>(7),
                                    AssignRoom = d.GetValue<string>(8).ToSafeString().Trim() == "" ? string.Empty : d.GetValue<string>(8).Split('|')[1],
                                    IsAssignRoomResponded = Convert.ToBoolean(d.GetValue<object>(9) != null ? d.GetValue<bool>(9) : false),
                                    IsReAssignRoom = Convert.ToBoolean(d.GetValue<object>(10) != null ? d.GetValue<bool>(10) : false),
                                    UnreadMobileMessageCount = Convert.ToInt64(d.GetValue<string>(11).ToSafeString().Trim() == "" ? "0" : d.GetValue<string>(11).Split('|')[1]),
                                    TotalMessageCount = Convert.ToInt64(d.GetValue<string>(11).ToSafeString().Trim() == "" ? "0" : d.GetValue<string>(11).Split('|')[2]),
                                    IsPartial = Convert.ToBoolean(d.GetValue<object>(12) != null ? d.GetValue<object>(12) : 0),
                                    RecHospId = d.GetValue<decimal>(13),
                                    IsLocked = d.GetValue<decimal>(14) == Convert.ToDecimal(9)
                                }
                ).ToList());
                // Upload dates and web service counts are fetched only when the hospital dashboard
                // is supported; otherwise the counts stay as read from the local chat commands.
                if (hospitalDashboardSupport)
                {
                    // Update the collection
                    charts.ForEach(c => { c.DateUploaded = GetDateUploaded(c.ChartId); });
                    // The web service call depends on the ids from this list, so the list must be
                    // filled before the ids are joined.
                    prids = MakePRIDsString(charts); // Takein the prid's, convert them to a string
                    string response = GetAPICount(prids); // and then send it on the the restAPI
                    // This overwrites the locally read message counts with the web service values
                    // for every chart.
                    GetCharts(response, charts); // Then update the collction we retrived earlier with the new values
                }

                return charts;
            }
        }

        /// <summary>
        /// Response is json response, deserialize into patient object, and update your observable collection with total and unread message count. You can use PatientRsp object here for deserialization
        /// </summary>
        /// <param name="response">The response.</param>
        /// <param name="charts">The charts.</param>
        private void GetCharts(string response, ObservableCollection<Chart> charts)
        {
            // Received blank response which means issue with server. Setting total and unread message count off all the charts to 0.
            if (string.IsNullOrEmpty(response))
            {
                // Every chart gets zero counts when the response is empty, so stale local counts
                // are not shown.
                foreach (var chart in charts)
                {
                    LogManager.GetLogger(LogType.FILE).Debug("Received no response. Setting patient's TotalMessageCount and UnreadMobileMessageCount to 0.");
                    chart.TotalMessageCount = 0;
                    chart.UnreadMobileMessageCount = 0;
                }
            }

            // An empty response still reaches the deserializer; Newtonsoft.Json returns null for
            // it, so the block below is skipped and the zeros set above remain.
            var patientRes = JsonConvert.DeserializeObject<PatientRsp>(response);
            if (patientRes != null)
            {
                foreach (var patient in charts)
                {
                    // A chart missing from the response gets 0; if the response lists an id more
                    // than once, only the first match is used.
                    patient.TotalMessageCount = (from x in patientRes.value
                                                 where (decimal)x.ID == patient.ChartId
                                                 select x.MessageCount).DefaultIfEmpty(0).First();

                    patient.UnreadMobileMessageCount = (from x in patientRes.value
                                                        where (decimal)x.ID == patient.ChartId
                                                        select x.UnreadMobileMessageCount).DefaultIfEmpty(0).First();
                }
            }
        }

        /// <summary>
        /// This private mehtod is used to create a list of prids used to search in charts.
        /// </summary>
        /// <param name="charts">
        /// Observable list of charts.
        /// </param>
        /// <returns>
        /// String value of list of prids for queries searching for charts with prids defined in the input string.
        /// </returns>
        private string MakePRIDsString(ObservableCollection<Chart> charts)
        {
            string stringOfPRIDS = string.Empty;
            foreach (Chart c in charts)
            {
                // Each id is followed by a comma, so charts 12, 15 give "12,15," before the
                // trailing comma is removed.
                stringOfPRIDS = stringOfPRIDS + c.ChartId.ToString() + ",";
            }

            // Remove the last comma to avoid errors returned from when accessing the restapi
            int lastChar = stringOfPRIDS.LastIndexOf(",");
            // An empty chart list leaves no comma, so the string stays empty and the web service
            // is not called.
            if (lastChar != -1)
            {
                stringOfPRIDS = stringOfPRIDS.Remove(lastChar, ",".Length).Insert(lastChar, "");
            }

            return stringOfPRIDS;
        }

        /// <summary>
        /// This method retuened the check wheather hospotdahboard is enabled or not
        /// </summary>
        /// <returns>true or false</returns>
        public bool GetHospitalDashboardSupportEnabled()
        {
            // The hospital dashboard counts as enabled when any services_modules row has module id
            // 44; unlike the fire reports check, a query error is not caught here.
            return database.CreateCommand(string.Format("SELECT count(1) from services_modules where module_id = {0}", 44)).AsScalar<Int32>()>0;
        }

        /// <summary>
        /// Are FireReports enabled
        /// </summary>
        /// <returns>True, false</returns>
        public bool GetFireReportsEnabled()
        {
            try
            {
                // Fire reports count as enabled when any row has module id 46; any error turns
                // them off.
                return database.CreateCommand(string.Format("SELECT count(1) from services_modules where module_id = {0}", 46)).AsScalar<Int32>() > 0;
            }
            catch (Exception e)
            {
                LogManager.GetLogger(LogType.FILE).Error("Attempt to determin if FireReports are enabled failed.  NFIRS pages are being turned off by default.", e);
                return false;
            }
        }

        /// <summary>
        /// Gets the service identifier of the defined PRID
        /// </summary>
        /// <param name="prid">The PRID</param>
        /// <returns>The service identifier of the chart</returns>
        public decimal? GetServiceID(decimal? prid)
        {
            return this.database.CreateCommand(GatewayQueriesResource.GetChartServiceID)
                    .AddParameter("@PRID", DbType.Int32, prid)
                    .AsScalar<decimal>();
        }

        /// <summary>
        /// This method validates if the user has privillege to use nfirs settings from Group Security
        /// </summary>
        /// <param name="userId">User Id.</param>
        /// <param name="serviceId">Service Id.</param>
        /// <returns>Ture or False.</returns>
        public bool GetUserPrivsForNFIRS(int userId, int serviceId)
        {
            string expectedPrivsString = "FireIncidentAdd_S";

            string type = "S"; // The type is always S
            // The returned privilege string is upper-cased here and lower-cased again below, so
            // the comparison ignores case.
            var result = database.CreateCommand(GatewayQueriesResource.GETUSERPRIVS)
                                 .AddParameter("@USERID", DbType.Int32, userId)
                                 .AddParameter("@SERVICEID", DbType.Int32, serviceId)
                                 .AddParameter("@SERVICETYPE", DbType.String, type)
                                 .AddParameter("@PRIVS", DbType.String, expectedPrivsString)
                                 .AsScalar<String>().ToSafeString().ToUpper();

            // A missing privilege comes back as an empty string, which never matches.
            bool groupSecurityHasNfirsEnabled = !string.IsNullOrEmpty(result) && result.ToLower().Trim() == expectedPrivsString.ToLower();
            return groupSecurityHasNfirsEnabled;
        }

        /// <summary>
        /// This method validates if Page Configurations has allowed fire reports on windows.
        /// </summary>
        /// <returns>True or False.</returns>
        public bool GetNFIRSEnabledForWindows()
        {
            bool allowedFireReports = false;
            try
            {
                // Only the first row of SERVICE_MDT_CONFIG is read; a value above zero allows fire
                // reports.
                allowedFireReports = database.CreateCommand("SELECT ALLOW_FIRE_INCIDENT FROM SERVICE_MDT_CONFIG ").AsScalar<decimal>() > decimal.Zero;
            }
            catch (Exception e)
            {
                LogManager.GetLogger(LogType.FILE).Error("Attempt to determine if FireReports are allowed for Windows users failed.  NFIRS pages are being turned off by default.", e);
                allowedFireReports = false;
            }

            return allowedFireReports;
        }

        /// <summary>
        /// This method checks if the fire report wil be created by CAD imports.
        /// </summary>
        /// <returns>True or false.</returns>
        public bool GetNFIRSAutoCreateIncidentsFromCAD()
        {
            bool allowedAutoCreation = false;
            try
            {
                // The LIKE pattern has no wildcards, so it matches only that exact setting name,
                // ignoring case for ASCII letters in SQLite.
                allowedAutoCreation = database.CreateCommand("SELECT AUTO_CAD_INCIDENTS from TB_PAGE_CONFIG_SETTING where name like 'PersonnelReportingToFireStation'").AsScalar<decimal>() > decimal.Zero;
            }
            catch (Exception e)
            {
                LogManager.GetLogger(LogType.FILE).Error("Attempt to determine if FireReports are created automatically by CAD record imports failed.  NFIRS pages are being turned off by default.", e);
                allowedAutoCreation = false;
            }

            return allowedAutoCreation;
        }

        /// <summary>
        /// Returns data table with unit_type of current service
        /// </summary>
        /// <value>
        /// The unit_type of current service.
        /// </value>
        public DataTable DataTableUnitType
        {
            get
            {
                using (new Tracer("ChartGateway-GetDataTableUnitType"))
                {
                    return this.database.CreateCommand(GatewayQueriesResource.GetDataTableUnitType).AsDataTable();
                }
            }
        }

        /// <summary>
        /// Returns data table with the units of current service
        /// </summary>
        /// <value>The units of current service.</value>
        public DataTable DataTableUnits
        {
            get
            {
                using (new Tracer("ChartGateway-GetDataTableUnits"))
                {
                    return this.database.CreateCommand(GatewayQueriesResource.GetUnitsForService).AsDataTable();
                }
            }
        }

        /// <summary>
        /// This method gets the Date Uploaded from Database
        /// </summary>
        /// <param name="chartId">ChartID</param>
        /// <returns>Date UpLoaded.</returns>
        private DateTime? GetDateUploaded(Decimal chartId)
        {
            try
            {
                // A failed lookup is logged and gives null, so one bad chart does not stop the
                // chart list from loading.
                return this.database.CreateCommand(string.Format("select dt_uploaded from pr_main where prid={0}", chartId)).AsScalar<DateTime?>();
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.FILE).Error("GetDateUploaded", ex);
                return null;
            }
        }

        /// <summary>
        /// This method is used to delete a record in the db
        /// </summary>
        /// <param name="tableName">Table Name</param>
        /// <param name="whereClause">WHURE Clause</param>
        /// <returns>True or false.</returns>
        public bool DeleteRow(string tableName, string whereClause)
        {
            // The table name and clause are pasted into the text as given, so callers must pass
            // valid SQL. Returns true only when at least one row was removed.
            return database.CreateCommand("Delete from " + tableName + " where " + whereClause).AsNonQuery() > 0;
        }

        /// <summary>
        /// This method returns the ALS assess value in case if response code is 3
        /// </summary>
        /// <param name="responsecode">RespCode</param>
        /// <returns>ALSassessValue</returns>
        public decimal? GetAlsAssess(decimal responsecode)
        {
            return this.database.CreateCommand(GatewayQueriesResource.GetAlsAssess)
                   .AddParameter("@ID", DbType.Int32, responsecode)
                   .AsScalar<int?>();
        }

        /// <summary>
        /// This method gets the emchartspermission value
        /// </summary>
        /// <param name="userId">User Id</param>
        /// <returns>User Chart Permissions for Primary Diagnosis</returns>
        public decimal HasChartDiagnosisPermission(decimal userId)
        {
            return this.database.CreateCommand(GatewayQueriesResource.HasChartDiagnosisPermission)
                   .AddParameter("@USER_ID", DbType.Int32, userId)
                   .AsScalar<decimal>();
        }

        /// <summary>
        /// Closes the connection.
        /// </summary>
        public void CloseConnection()
        {
            database.CloseConnection();
        }

        /// <summary>
        /// Opens the connection.
        /// </summary>
        public void OpenConnection()
        {
            database.OpenConnection();
        }

        /// <summary>
        /// This method gets the combobox for patients on contact info page
        /// </summary>
        /// <param name="parent_prid">Parent Prid</param>
        /// <param name="prid">PrId</param>
        /// <returns>The patients as lookup values.</returns>
        public IEnumerable<LookupValue> GetPatientsBasedOnParentPridId(decimal parent_prid, decimal prid)
        {
            using (new Tracer("AssociatedPatientsGateway-GetPatientsBasedOnDispatchedId"))
            {
                return this.database.CreateCommand(GatewayQueriesResource.GetPatientBasedOnDispatchedId)
                    .AddParameter("@PARENT_PRID", DbType.Int32, parent_prid)
                    .AddParameter("@PRID", DbType.String, prid)
                    .AsResult(
                        d => new LookupValue
                        {
                            Display = d.GetValue<string>(0).ToSafeString().Trim() == "," ? string.Empty : d.GetValue<string>(0),
                            Value = d.GetValue<decimal>(1)
                        }
                    ).ToArray();
            }
        }

        /// <summary>
        /// This method is used to update the PrID
        /// </summary>
        /// <param name="tableName">Table Name</param>
        /// <param name="oldPrId">Old PrID</param>
        /// <param name="newPrid">New Prid</param>
        public void UpdatePrId(string tableName, int oldPrId, int newPrid)
        {
            // Every row of the given table with the old id is moved to the new id; the values are
            // integers written directly into the text.
            database.CreateCommand("Update " + tableName + " set PRID = " + newPrid.ToString() + " where PRID = " + oldPrId.ToString()).AsNonQuery();
        }

        /// <summary>
        /// This method is used to update the Parent_PRid
        /// </summary>
        /// <param name="oldParentPrId">Parent PrID</param>
        /// <param name="newParentPrid">New Parent Pri</param>
        public void UpdateParentPrId(int oldParentPrId, int newParentPrid)
        {
            // Child charts pointing at the old parent are repointed to the new parent.
            database.CreateCommand("Update PR_MAIN set PARENT_PRID = " + newParentPrid.ToString() + " where PARENT_PRID = " + oldParentPrId.ToString()).AsNonQuery();
        }

        /// <summary>
        /// This method locks the chart
        /// </summary>
        /// <param name="prid">PrID</param>
        public void LockChart(decimal prid)
        {
            // The lock value is written as text '9'; GetCharts reads LOCKLEVEL as a decimal and
            // compares it with 9.
            database.CreateCommand(string.Format("Update {0} set LOCKLEVEL = '{1}' where PRID = {2}", TableStringDeclarations.PR_MAIN, this._lockedValue, prid)).AsNonQuery();
        }

        /// <summary>
        /// This method sets the upload date
        /// </summary>
        /// <param name="prid">PrID</param>
        /// <param name="uploadDate">Date</param>
        public void SetUploadDate(decimal prid, DateTime uploadDate)
        {
            // The date is passed as a DateTime parameter, so the stored value does not depend on
            // the machine's regional settings.
            database.CreateCommand(string.Format("Update {0} set DT_UPLOADED = @DT_UPLOADED where PRID = {1}", TableStringDeclarations.PR_MAIN, prid))
                    .AddParameter("@DT_UPLOADED", DbType.DateTime, uploadDate)
                    .AsNonQuery();
        }

        /// <summary>
        /// The method returns the unit type associated with the current PRID
        /// </summary>
        /// <param name="prid">PrID</param>
        /// <returns>The Unit_Type for use with setting up lights and sirens</returns>
        public decimal GetUnitType(decimal? prid)
        {
            // Returns the unit type of the unit attached to the chart through PR_MAIN.unit_id.
            return database.CreateCommand("select u.unit_type from UNITS u, PR_MAIN p where u.unit_id = p.unit_id and p.PRID =" + prid).AsScalar<decimal>();
        }

        /// <summary>
        /// This method returns the patients chart count based on the ptid, ptid is a foreign key used to associate a chart with a patient/ associated patient
        /// </summary>
        /// <param name="ptid">PtId.</param>
        /// <returns>Returns the chart count.</returns>
        public int GetPatientChartCount(decimal ptid)
        {
            // Counts every chart tied to this patient id, including associated patients.
            return database.CreateCommand("Select count(*) from PR_MAIN where PTID = " + ptid.ToString()).AsScalar<int>();
        }

        /// <summary>
        /// Method to retrieve the lights value from the user credentials table based on the unit id
        /// </summary>
        /// <param name="unitId">The unit identifier</param>
        /// <returns>The value of the lights field.</returns>
        public decimal GetLightsValueOnUnitID(int unitId)
        {
            return database.CreateCommand(GatewayQueriesResource.GetLightsValueOnUnitID)
                    .AddParameter("@UNITID", DbType.Int64, unitId)
                    .AsScalar<decimal>();
        }

        /// <summary>
        /// This method is used to get system and impression for the particular category
        /// </summary>
        /// <param name="categoryID">CategryID</param>
        /// <returns>Data Table Object</returns>
        public DataTable GetSystemAndImpressionForCategory(decimal categoryID)
        {
            return this.database.CreateCommand(GatewayQueriesResource.GetSystemAndImpressionForCategory)
                   .AddParameter("@ID", DbType.Int32, categoryID)
                   .AsDataTable();
        }

        /// <summary>
        /// This method is used after the Deletion of Chart, to update the Parent_Prid is the PRid matches
        /// </summary>
        /// <param name="prid">prid of the record which is deleted.</param>
        public void UpdateParentPridAfterDeletionChart(decimal prid)
        {
            this.database.CreateCommand(GatewayQueriesResource.UpdateParentPridAfterDeletionChart)
                        .AddParameter("@PRID", DbType.Int32, prid)
                        .AsNonQuery();
        }

        /// <summary>
        /// This method stores the primary payment pethod on Payment info page
        /// </summary>
        /// <param name="prid">The PrId.</param>
        /// <param name="primaryPaymentMethod">The value of payment method.</param>
        public void InsertPaymentDetails(decimal? prid, object primaryPaymentMethod)
        {
            using (new Tracer("ChartGateway-InsertPaymentDetails"))
            {
                this.database.CreateCommand(GatewayQueriesResource.InsertPrimaryPayMethod)
                        .AddParameter("@PRID", DbType.Int32, prid)
                        .AddParameter("@PRIMARYPAYMENTMETHOD", DbType.Int32, primaryPaymentMethod)
                        .AsNonQuery();
            }
        }

        /// <summary>
        /// This method returns for the given query, returns the lookup value from db
        /// </summary>
        /// <param name="query">The query string</param>
        /// <returns>Returns the list of lookup values.</returns>
        public IEnumerable<LookupValue> GetLookup(string query)
        {
            using (new Tracer("ChartGateway-GetLookup"))
            {
                return this.database.CreateCommand(query)
                              .AsResult(r => new LookupValue
                              {
                                  Display = r.GetValue<string>(0),
                                  Value = r.GetValue(1)
                              }).ToArray();
            }
        }

        /// <summary>
        /// Gets the Related CAD Details
        /// </summary>
        /// <param name="dispatchRecordID">The Dispatch record identifier.</param>
        /// <returns>DataTable.</returns>
        public DataTable GetCADDetails(string dispatchRecordID)
        {
            if (string.IsNullOrEmpty(dispatchRecordID))
            {
                return null;
            }

            string queryFormatString = GatewayQueriesResource.GetCADDetails;
            using (new Tracer("ChartGateway-GetCADDetails"))
            {
                return this.database.CreateCommand(queryFormatString)
                .AddParameter("@DISPRECORDID", DbType.String, dispatchRecordID)
               .AsDataTable();
            }
        }

        /// <summary>
        /// This method retives the CAD last update time based on the dispatch Record id passed
        /// </summary>
        /// <param name="dispatchRecordID">The DisPatch Record id.</param>
        /// <returns>Returns the Cad last Update</returns>
        public DateTime? GetCADLastUpdate(string dispatchRecordID)
        {
            if (string.IsNullOrEmpty(dispatchRecordID))
            {
                return null;
            }

            string queryFormatString = GatewayQueriesResource.GetCADLastUpdate;
            using (new Tracer("ChartGateway-GetCADLastUpdate"))
            {
                var data = this.database.CreateCommand(queryFormatString)
                .AddParameter("@DISPRECORDID", DbType.String, dispatchRecordID)
               .AsDataTable();

                if (data.Rows.Count > 0)
                {
                    DateTime result;
                    // An unparsable TS_MODIFIED leaves the result as DateTime.MinValue, which is
                    // returned instead of null.
                    DateTime.TryParse(data.Rows[0]["TS_MODIFIED"].ToSafeString(), out result);
                    return result;
                }
                else
                {
                    // Null means no CAD row was found for this dispatch record.
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets the First on scene value for the specific chart
        /// </summary>
        /// <param name="prid">The PRID</param>
        /// <returns>First on scene value for the specific chart.</returns>
        public int GetFirstOnScene(decimal prid)
        {
            return this.database.CreateCommand(GatewayQueriesResource.GetFirstOnSceneByPRID)
                 .AddParameter("PRID", DbType.Int32, prid)
                 .AsScalar<int>();
        }

        /// <summary>
        /// Update the Assignroom response and reassignroom response flag for a particular chart
        /// </summary>
        /// <param name="RESPACTION">Response action</param>
        /// <param name="RESPACTIONDESC">Response action description</param>
        /// <param name="REQUESTEDBY">Requested by</param>
        public void UpdateAssignRoom(string RESPACTION, string RESPACTIONDESC, string REQUESTEDBY)
        {
            using (new Tracer("ChartGateway-UpdateAssignRoom"))
            {
                this.database.CreateCommand(GatewayQueriesResource.UpdateAssignRoom)
                       .AddParameter("@RESPACTION", DbType.String, RESPACTION)
                       .AddParameter("@RESPACTIONDESC", DbType.String, RESPACTIONDESC)
                       .AddParameter("@REQUESTEDBY", DbType.String, REQUESTEDBY)
                       .AsNonQuery();
            }
        }

        /// <summary>
        /// This method is used to get the mobile sign on url based on the service
        /// </summary>
        /// <returns>Returns the Mobile Sign On URL</returns>
        public string GetMobileSignOn()
        {
            string mobileSignOnUrl = string.Empty;
            try
            {
                mobileSignOnUrl = this.database.CreateCommand(GatewayQueriesResource.GetServiceMobileSignOnPath)
                        .AsScalar<string>();
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.FILE).Error("GetMobileSignOn", ex);
            }
            
            // On failure this returns an empty string after logging.
            return mobileSignOnUrl;
        }

        /// <summary>
        ///  This Method is used to save the validation status on the attachments page, with which chart will be uploaded or not from the moblie machine.
        /// </summary>
        /// <param name="prid">The PrId.</param>
        /// <param name="value">The status value.</param>
        public void UpdateWindowsValidationStatus(decimal prid, decimal value)
        {
            using (new Tracer("ChartGateway-UpdateWindowsValidationStatus"))
            {
                // Delete any previously stored windows validation status.
                DeleteRow(TableStringDeclarations.PR_ATTRIBUTE, string.Format("PRID={0} AND ATTRIBUTE='WINDOWS_VALIDATION_STATUS'", prid));
                this.database.CreateCommand(GatewayQueriesResource.UpdateMobileChartStatus)
                        .AddParameter("@VALUE", DbType.String, value)
                        .AddParameter("@PRID", DbType.String, prid)
                        .AddParameter("@DT", DbType.DateTime, DateTime.Now)
                        .AddParameter("@USERID", DbType.String, OptiMobileContext.Current.CurrentUser.UserId)
                        .AsNonQuery();
            }
        }

        /// <summary>
        /// This method is used to update the close chart validation issue
        /// </summary>
        /// <param name="prid">The PrId.</param>
        /// <param name="value">Error Message</param>
        public void UpdateCloseChartValidationIssue(int prid, string value)
        {
            this.database.CreateCommand(GatewayQueriesResource.UpdateCloseChartValidationIssue)
                        .AddParameter("@MESSAGE", DbType.String, value)
                        .AddParameter("@PRID", DbType.Int32, prid)
                        .AsNonQuery();
        }

        /// <summary>
        /// This method is used to get the close chart validation issue
        /// </summary>
        /// <param name="prid">The Prid.</param>
        /// <returns>Returns the Error Message.</returns>
        public string GetCloseChartValidationIssue(int prid)
        {
            return this.database.CreateCommand(GatewayQueriesResource.GetCloseChartValidationIssue)
                        .AddParameter("@PRID", DbType.Int32, prid)
                        .AsScalar<string>();
        }
        /// <summary>
        ///  This method is used to save the validation status on the nemsis validation form. 
        /// </summary>
        /// <param name="prid">The PrId.</param>
        public void UpdateWindowsNemsisValidationStatus(decimal prid)
        {

            this.database.CreateCommand(GatewayQueriesResource.UpdateNemsisValidationStatus)
                    .AddParameter("@PRID", DbType.Int32, prid)
                    .AsNonQuery();
        }

        /// <summary>
        ///  This method is used to upsert validation rule data.
        /// </summary>
        public void LogLocalChartDataValidationErrors(decimal prid, string ruleId, string actionId, string errorMessage, int serviceId)
        {
            // The source id is taken from the first row's ID column; an empty table throws on the
            // row lookup and a null table makes int.Parse throw, so the error is not logged.
            DataTable primaryId = this.database.CreateCommand(GatewayQueriesResource.GetPrSourceIdForMobile).AsDataTable();
            this.database.CreateCommand(GatewayQueriesResource.InsertLocalChartDataValidationErrors)
                  .AddParameter("@PRID", DbType.Int32, prid)
                  .AddParameter("@RULE_ID", DbType.String, ruleId)
                  .AddParameter("@ACTION_ID", DbType.String, actionId)
                  .AddParameter("@ERROR_MESSAGE", DbType.String, errorMessage)
                  .AddParameter("@SERVICE_ID", DbType.Int32, serviceId)
                  .AddParameter("@SOURCE", DbType.Int32, int.Parse(primaryId != null ? primaryId.Rows[0]["ID"].ToSafeString() : null))
                  .AddParameter("@DATE_CREATED", DbType.DateTime, DateTime.Now.ToUniversalTime())
                  .AsNonQuery();
        }

        /// <summary>
        ///  This method is used to delete validation rule data.
        /// </summary>
        public void DeleteLocalChartDataValidationErrors(decimal prid)
        {

            this.database.CreateCommand(GatewayQueriesResource.DeleteLocalChartDataValidationErrors)
                    .AddParameter("@PRID", DbType.Int32, prid)
                    .AsNonQuery();
        }
    }
}
