using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web.Http;
using System.Xml;
using System.Xml.Linq;
using pelsaZo.Common.Logger;
using pelsaZo.emsWebApi.gateway;
using pelsaZo.emsWebApi.gateway.DTO;
using pelsaZo.emsWebApi.gateway.Requests;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.RESTService;
using pelsaZo.RESTService.ResponseObjects;
using pelsaZo.Sqlitedb.Creation;

namespace meldaRel
{
    /// <summary>
    /// The library's static entry point. It holds the signed-in user, the service and the local
    /// database, and hands each job on: server calls to MobileServerService, the local database to
    /// MobileDatabaseSQLite, the uploaded chart to MobileDataSet and database creation to
    /// SqliteDbCreation. Progress and connection changes are raised as static events.
    /// </summary>
    public static class Communications
    {
        #region Delegates and events

        public delegate void newEMSChartIDHandler(int prid);
        public delegate void statusHandler(int status, string message);
        public delegate void cadDataHandler(DataTable CADData);
        public delegate void cadLostHandler(CadEventArgs e);

        public static event statusHandler ConfigDownloadProgress;
        public static event statusHandler ChartUploadProgress;
        public static event EventHandler updateStarted;
        public static event EventHandler updateFinished;
        public static event cadDataHandler updatedCADData;
        public static event cadLostHandler commCADLost;
        public static event EventHandler commCADOpen;
        public static event newEMSChartIDHandler newEMSChartPRID;
        public static event EventHandler commOpened;
        public static event EventHandler commLost;

        #endregion

        #region Settings and state

        /// <summary>
        /// Endpoint configuration name of the SOAP mobile service in the application config.
        /// </summary>
        private const string EndpointName = "XMLBasedMobileComm";

        /// <summary>
        /// Schema version asked of the server when the local database is created.
        /// </summary>
        private const string SchemaVersion = "4.0";

        /// <summary>
        /// Status code of a configuration update refused because the service's baseline is locked.
        /// </summary>
        private const int BaseLineVersionLockedStatus = 423;

        /// <summary>
        /// Privileges (SEC_ROLE_PRIV.PRIV_ID) that open the dispatch list and partial chart upload.
        /// </summary>
        private const int CadPrivilege = 28;
        private const int PartialUploadPrivilege = 29;

        public static IConnectionManager ConnectionManager { get; set; }

        public static int CurrentUserID { get; set; }

        /// <summary>
        /// The user's password in the encrypted form that the server checks.
        /// </summary>
        public static string CurrentPassword { get; set; }

        /// <summary>
        /// Name of the signed-in user, which the SOAP calls sign in with; without it the name the
        /// local USERS table holds for CurrentUserID.
        /// </summary>
        public static string CurrentUserName { get; set; }

        public static int CurrentServiceID { get; set; }

        public static UserCredentials UserCredentials { get; set; }

        /// <summary>
        /// Set by the program; every gateway service asks it whether an Okta sign-in is needed.
        /// </summary>
        public static IOktaOnlineAuthenticationService OktaOnlineAuthenticationService { get; set; }

        private static GatewayConfiguration gatewayConfiguration;
        private static ISendHttpRequest sendHttpRequest;
        private static IGatewayController gatewayController;

        /// <summary>
        /// Gateway for the calls whose caller gives none, built from BaseSynchronizationUrl.
        /// </summary>
        private static IGatewayController Gateway
        {
            get
            {
                if (gatewayController == null)
                {
                    gatewayConfiguration = new GatewayConfiguration();
                    // SupportService reads BaseSynchronizationUrl as it stands, so it is filled in here.
                    gatewayConfiguration.GetSynchronizationUrl();
                    sendHttpRequest = new SendHttpRequest();
                    gatewayController = new GatewayController(gatewayConfiguration, sendHttpRequest);
                }
                return gatewayController;
            }
        }

        /// <summary>
        /// Identifies this machine to the server until the local database holds a registered id.
        /// </summary>
        private static string MachineId
        {
            get { return Environment.MachineName; }
        }

        private static string ClientVersion
        {
            get { return (Assembly.GetEntryAssembly() ?? typeof(Communications).Assembly).GetName().Version.ToString(); }
        }

        #endregion

        #region Connection and user

        /// <summary>
        /// Writes a trace line of the chart upload to the debug log.
        /// </summary>
        public static void LogPrint(string message)
        {
            LogManager.GetLogger(LogType.Debug).Debug(message);
        }

        /// <summary>
        /// Opens the connection to the mobile service by obtaining its token for the current user;
        /// raises commOpened, or commLost before the failure is rethrown.
        /// </summary>
        public static bool Open()
        {
            try
            {
                Server(null).GetToken();
            }
            catch (Exception)
            {
                commLost?.Invoke(null, EventArgs.Empty);
                throw;
            }
            commOpened?.Invoke(null, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Signs the user in (password in the encrypted form the server keeps) and returns the
        /// services the user may work for. A refused sign-in throws ComAuthenticationException.
        /// </summary>
        public static DataTable VerifyUserAccount(string userName, string password)
        {
            // Gateway builds the configuration and the sender on first use.
            var gateway = Gateway;
            AuthorizationResponse response;
            try
            {
                response = new AuthorizationGateway(gatewayConfiguration, sendHttpRequest).GetAuthorization(userName, password);
            }
            catch (HttpResponseException ex)
            {
                throw new ComAuthenticationException(ex.Response.StatusCode == HttpStatusCode.Unauthorized
                    ? "The user name or password is not valid"
                    : "Remote resources could not be reached to validate the user");
            }
            if (!string.IsNullOrWhiteSpace(response.Message))
            {
                throw new ComAuthenticationException(response.Message);
            }

            CurrentUserID = response.UserId;
            CurrentPassword = password;
            CurrentUserName = userName;
            UserCredentials = new UserCredentials { UserId = response.UserId, Password = password, IsOktaEnabled = response.HasOktaToken, Token = response.Token };
            return new UserGateway(gatewayConfiguration, sendHttpRequest).GetUserServiceList(response.UserId);
        }

        /// <summary>
        /// The server calls for the current user, signed in under CurrentUserName or the name the
        /// local USERS table holds.
        /// </summary>
        private static MobileServerService Server(IGatewayController gateway)
        {
            var userName = CurrentUserName;
            if (userName == null && ConnectionManager != null && File.Exists(ConnectionManager.DatabaseFilePath))
            {
                userName = new MobileDatabaseSQLite(ConnectionManager).GetUsername(CurrentUserID);
            }
            return new MobileServerService(EndpointName, userName, CurrentPassword, new MobileServiceClientFactory(), gateway ?? Gateway);
        }

        /// <summary>
        /// One SOAP call with the token headers; a failure aborts the client and is rethrown.
        /// </summary>
        private static MobileServer.GenericReturnType CallMobileService(Func<IMobileServiceClient, MobileServer.GenericReturnType> call)
        {
            var client = Server(null).CreateMobileServiceClientWithHeaders();
            try
            {
                client.Open();
                var result = call(client);
                client.Close();
                return result;
            }
            catch (Exception)
            {
                client.Abort();
                throw;
            }
        }

        private static MobileServer.GenericReturnType Succeeded(MobileServer.GenericReturnType result)
        {
            if (result.StatusCode != 0)
            {
                throw new ComConfigurationException(result.StatusMessage);
            }
            return result;
        }

        /// <summary>
        /// The rows a gateway call returned as DataSet XML; a failed status throws.
        /// </summary>
        private static DataSet ReadDataSet(GenericReturnType result)
        {
            if (result.StatusCode != 0)
            {
                throw new ComCommunicationsException(result.StatusMessage);
            }
            return ReadDataSet(result.ReturnData);
        }

        private static DataSet ReadDataSet(string xml)
        {
            var dataSet = new DataSet();
            if (!string.IsNullOrWhiteSpace(xml))
            {
                dataSet.ReadXml(new StringReader(xml));
            }
            return dataSet;
        }

        private static DataTable FirstTable(DataSet dataSet)
        {
            return dataSet.Tables.Count > 0 ? dataSet.Tables[0] : new DataTable();
        }

        #endregion

        #region Device

        /// <summary>
        /// Reads the registered id of this device from the local database: the machine id, else the
        /// server's device id.
        /// </summary>
        public static bool TryGetMachineId(IConnectionManager connectionManager, out string deviceId)
        {
            deviceId = null;
            try
            {
                var database = new MobileDatabaseSQLite(connectionManager);
                if (database.DatabaseExists())
                {
                    if (database.ColumnExists("MOBILEDB_INFO", "MACHINEID"))
                    {
                        deviceId = database.GetMachineId();
                    }
                    if (string.IsNullOrWhiteSpace(deviceId))
                    {
                        deviceId = database.Lookup("MOBILEDB_INFO").Select(row => row["DeviceID"].ToString()).FirstOrDefault();
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.FileLog).Error("The machine id could not be read.", ex);
            }
            return !string.IsNullOrWhiteSpace(deviceId);
        }

        /// <summary>
        /// Stores this machine's id in the local database.
        /// </summary>
        public static bool TryUpdateLocalDbMachineId()
        {
            return TryUpdateLocalDbMachineId(ConnectionManager, MachineId);
        }

        private static bool TryUpdateLocalDbMachineId(IConnectionManager connectionManager, string machineId)
        {
            try
            {
                var database = new MobileDatabaseSQLite(connectionManager);
                database.ThrowIfNotExists();
                if (!database.ColumnExists("MOBILEDB_INFO", "MACHINEID"))
                {
                    database.CreateColumn("MOBILEDB_INFO", "MACHINEID", "nvarchar(100)");
                }
                database.SetMachineId(machineId);
                return true;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.FileLog).Error("The machine id could not be stored.", ex);
                return false;
            }
        }

        private static string DeviceId(IConnectionManager connectionManager)
        {
            string deviceId;
            return TryGetMachineId(connectionManager ?? ConnectionManager, out deviceId) ? deviceId : MachineId;
        }

        public static bool RegisterDevice(string deviceName, IConnectionManager connectionManager)
        {
            return RegisterDevice(deviceName, MachineId, connectionManager);
        }

        /// <summary>
        /// Registers the device under the current service; when the local database exists it keeps
        /// the device's id. A refusal throws ComConfigurationException with the server's message.
        /// </summary>
        public static bool RegisterDevice(string deviceName, string deviceId, IConnectionManager connectionManager)
        {
            var result = Succeeded(CallMobileService(client => client.RegisterDevice(deviceName, deviceId, CurrentServiceID, CurrentUserID, Environment.OSVersion.ToString(), ClientVersion)));
            int serverDeviceId;
            if (new MobileDatabaseSQLite(connectionManager).DatabaseExists() && int.TryParse(result.ReturnData, out serverDeviceId))
            {
                connectionManager.ExecuteNonQuery("update MOBILEDB_INFO set DeviceID = @DeviceID",
                    new List<DatabaseHelperParameter> { new DatabaseHelperParameter("@DeviceID", serverDeviceId) });
                return TryUpdateLocalDbMachineId(connectionManager, deviceId);
            }
            return true;
        }

        /// <summary>
        /// Reports this device's version, chart count and the current user's last sign-in and
        /// sign-out.
        /// </summary>
        public static void UpdateDeviceStatus()
        {
            var database = new MobileDatabaseSQLite(ConnectionManager);
            Server(null).UpdateDeviceStatus(DeviceId(ConnectionManager), CurrentServiceID, ClientVersion, CurrentUserID, database.GetChartCount(),
                Environment.OSVersion.ToString(), database.GetLogoutTime(CurrentUserID), database.GetLoginTime(CurrentUserID));
        }

        public static string GetCensusTract(string address1, string address2, string city, string state, string zip)
        {
            return Succeeded(CallMobileService(client => client.GetCensusTract(address1, address2, city, state, zip))).ReturnData;
        }

        #endregion

        #region Local database

        /// <summary>
        /// Recreates the local database from the schema script of the SOAP mobile service.
        /// </summary>
        public static bool CreateDatabase(IConnectionManager connectionManager)
        {
            var deviceId = DeviceId(connectionManager);
            var schema = Server(null).FillLocalSqliteSchemaByVersion(deviceId, SchemaVersion);
            new MobileDatabaseSQLite(connectionManager).Create(true);
            SqliteDbCreation.ProcessSchema(connectionManager, new List<SqlScriptRow> { new SqlScriptRow { Ddl = schema.ReturnData } });
            return DatabaseCreated(connectionManager, deviceId);
        }

        /// <summary>
        /// Recreates the local database from the schema scripts of the synchronization server.
        /// </summary>
        public static bool CreateDatabase_Sync(IConnectionManager connectionManager)
        {
            var deviceId = DeviceId(connectionManager);
            new SqliteDbCreation(LogType.DB.ToString(), ConfigurationManager.AppSettings["BaseSynchronizationUrl"]).Create(connectionManager, SchemaVersion);
            return DatabaseCreated(connectionManager, deviceId);
        }

        /// <summary>
        /// Marks the schema as in place and keeps the device id the old database held.
        /// </summary>
        private static bool DatabaseCreated(IConnectionManager connectionManager, string deviceId)
        {
            connectionManager.ExecuteNonQuery("update MOBILEDB_INFO set DatabaseCreated = 1");
            return TryUpdateLocalDbMachineId(connectionManager, deviceId);
        }

        /// <summary>
        /// True when the schema is in place and no configuration download stopped half-way.
        /// </summary>
        public static bool DatabaseComplete(IConnectionManager connectionManager)
        {
            var database = new MobileDatabaseSQLite(connectionManager);
            if (!database.DatabaseExists())
            {
                return false;
            }
            var info = database.Lookup("MOBILEDB_INFO").FirstOrDefault();
            return info != null && info["DatabaseCreated"].ToString() == "1" && string.IsNullOrWhiteSpace(info["NextTable"].ToString());
        }

        public static bool CADAccessAllowed(IConnectionManager connectionManager, int userId)
        {
            return new MobileDatabaseSQLite(connectionManager).CheckPermission(CadPrivilege, userId);
        }

        public static bool PartialUploadAllowed(IConnectionManager connectionManager, int userID)
        {
            return new MobileDatabaseSQLite(connectionManager).CheckPermission(PartialUploadPrivilege, userID);
        }

        /// <summary>
        /// Starts the configuration download: the server sends the first changed table.
        /// Returns false when there was nothing to take; a locked baseline throws
        /// ComCommunicationsException of type BaseLineVersionLocked.
        /// </summary>
        public static bool StartConfigurationUpdates(IConnectionManager connectionManager)
        {
            var info = new MobileDatabaseSQLite(connectionManager).Lookup("MOBILEDB_INFO").First();
            updateStarted?.Invoke(null, EventArgs.Empty);
            var result = CallMobileService(client => client.StartSqliteConfigurationUpdates(DeviceId(connectionManager), CurrentServiceID,
                info["NextScript"].ToString(), info["LastUpdate"].ToString()));
            return ImportConfiguration(connectionManager, result) > 0;
        }

        /// <summary>
        /// Takes the next table of a started configuration download; true while more remain.
        /// </summary>
        public static bool ContinueConfigDownload(IConnectionManager connectionManager)
        {
            var database = new MobileDatabaseSQLite(connectionManager);
            var info = database.Lookup("MOBILEDB_INFO").First();
            if (!string.IsNullOrWhiteSpace(info["NextTable"].ToString()))
            {
                ImportConfiguration(connectionManager, CallMobileService(client => client.ContinueConfigurationUpdates2(DeviceId(connectionManager),
                    CurrentServiceID, info["LastUpdate"].ToString(), ClientVersion)));
            }
            return !string.IsNullOrWhiteSpace(database.Lookup("MOBILEDB_INFO").First()["NextTable"].ToString());
        }

        /// <summary>
        /// Imports the tables of one configuration reply (DataSet XML) and records the progress the
        /// reply carries (NextTable, PercentComplete, Timestamp) in MOBILEDB_INFO.
        /// </summary>
        private static int ImportConfiguration(IConnectionManager connectionManager, MobileServer.GenericReturnType result)
        {
            if (result.StatusCode == BaseLineVersionLockedStatus)
            {
                throw new ComCommunicationsException(result.StatusMessage, ComCommunicationExceptionType.BaseLineVersionLocked);
            }
            if (result.StatusCode != 0)
            {
                throw new ComCommunicationsException(result.StatusMessage);
            }

            var database = new MobileDatabaseSQLite(connectionManager);
            var progress = result.ReturnDataXML ?? new XElement("Progress");
            var percent = (int?)progress.Element("PercentComplete") ?? 100;
            var imported = 0;
            foreach (DataTable table in ReadDataSet(result.ReturnData).Tables)
            {
                imported += database.ImportLocalDataFromTable(table);
                ConfigDownloadProgress?.Invoke(percent, table.TableName);
            }

            var nextTable = (string)progress.Element("NextTable");
            connectionManager.ExecuteNonQuery("update MOBILEDB_INFO set NextTable = @NextTable, PercentComplete = @PercentComplete, LastUpdate = @LastUpdate",
                new List<DatabaseHelperParameter>
                {
                    new DatabaseHelperParameter("@NextTable", string.IsNullOrWhiteSpace(nextTable) ? null : nextTable),
                    new DatabaseHelperParameter("@PercentComplete", percent),
                    new DatabaseHelperParameter("@LastUpdate", (string)progress.Element("Timestamp") ?? DateTime.Now.ToString("MM.dd.yyyy HH:mm:ss zz"))
                });
            if (string.IsNullOrWhiteSpace(nextTable))
            {
                updateFinished?.Invoke(null, EventArgs.Empty);
            }
            return imported;
        }

        #endregion

        #region Charts

        /// <summary>
        /// Validates the local chart, uploads it (data, then each image column) and finalizes it;
        /// raises newEMSChartPRID with the server's chart id.
        /// </summary>
        public static void UploadChart(int prid, IConnectionManager connectionManager, IGatewayController gatewayController)
        {
            var server = Server(gatewayController);
            var deviceId = DeviceId(connectionManager);
            ChartUploadProgress?.Invoke(10, "Loading chart " + prid);
            using (var chart = new MobileDataSet((ulong)prid, connectionManager))
            {
                chart.ValidateChart();
                var dataSet = chart.GetDataSet();
                new MobileDatabaseSQLite(connectionManager).SpecialCaseCorrectTable(dataSet);

                ChartUploadProgress?.Invoke(30, "Uploading chart " + prid);
                var result = server.UploadChart(dataSet.GetXml(), deviceId, CurrentServiceID);
                ulong newPrid;
                if (result.StatusCode != 0 || !ulong.TryParse(result.ReturnData, out newPrid))
                {
                    throw new ComCommunicationsException("Chart " + prid + " was not accepted: " + result.StatusMessage);
                }

                ChartUploadProgress?.Invoke(60, "Uploading images of chart " + prid);
                foreach (var imageTable in chart.GetImageTables().Where(chart.tableNameList.Contains))
                {
                    var images = chart.LoadTableData(imageTable, (ulong)prid, "R");
                    var blobColumns = images.Columns.Cast<DataColumn>().Where(column => column.DataType == typeof(byte[])).ToList();
                    foreach (DataRow row in images.Rows)
                    {
                        var rowData = images.Clone();
                        blobColumns.ForEach(column => rowData.Columns.Remove(column.ColumnName));
                        rowData.Rows.Add(rowData.Columns.Cast<DataColumn>().Select(column => row[column.ColumnName]).ToArray());
                        foreach (var column in blobColumns.Where(column => row[column] is byte[]))
                        {
                            server.UploadChartImageBin64(CurrentServiceID, chart.GetUTCOffset(), deviceId, column.ColumnName, newPrid, (ulong)prid, rowData, (byte[])row[column]);
                        }
                    }
                }

                server.Finalize(CurrentServiceID, newPrid);
                ChartUploadProgress?.Invoke(100, "Chart " + prid + " uploaded as " + newPrid);
                newEMSChartPRID?.Invoke((int)newPrid);
            }
        }

        public static GenericReturnType CloseChart(string username, string encryptedPass, long prid, long serviceId, string deviceId)
        {
            return Server(null).CloseChart(username, encryptedPass, prid, serviceId, deviceId);
        }

        public static void SetPartialChartStatus(int serviceId, long webPrid, bool isPartialChart)
        {
            Server(null).SetPartialChartStatus(serviceId, webPrid, isPartialChart);
        }

        /// <summary>
        /// The chart as the print report reads it: its tables, the report views and the first and
        /// last vitals, with code table names as NAME attributes.
        /// </summary>
        public static XmlDocument GetXMLDocument(ulong prid, IConnectionManager connectionManager)
        {
            using (var chart = new MobileDataSet(prid, connectionManager))
            {
                chart.InitializeReporting();
                var dataSet = chart.GetDataSet();
                foreach (DataTable view in chart.GetViewData().Tables)
                {
                    dataSet.Tables.Add(view.Copy());
                }
                if (dataSet.Tables.Contains("PR_VITALS"))
                {
                    dataSet.Tables.Add(chart.GetVitalsFirst());
                    dataSet.Tables.Add(chart.GetVitalsLast());
                }
                var document = new XmlDocument();
                document.LoadXml(dataSet.GetXml());
                chart.AddAttributes(document);
                return document;
            }
        }

        /// <summary>
        /// The print report of a chart as HTML, one table for each chart table with rows; a code's
        /// name stands in place of its id.
        /// </summary>
        public static string PrintChart(ulong prid, IConnectionManager connectionManager)
        {
            var html = new StringBuilder("<html><body>");
            foreach (var table in GetXMLDocument(prid, connectionManager).DocumentElement.ChildNodes.OfType<XmlElement>().GroupBy(row => row.Name))
            {
                var columns = table.SelectMany(row => row.ChildNodes.OfType<XmlElement>().Select(cell => cell.Name)).Distinct().ToList();
                html.AppendFormat("<h3>{0}</h3><table><tr>{1}</tr>", WebUtility.HtmlEncode(table.Key), string.Concat(columns.Select(c => "<th>" + WebUtility.HtmlEncode(c) + "</th>")));
                foreach (var row in table)
                {
                    html.Append("<tr>").Append(string.Concat(columns.Select(c =>
                    {
                        var cell = row[c];
                        return "<td>" + WebUtility.HtmlEncode(cell == null ? string.Empty : cell.HasAttribute("NAME") ? cell.GetAttribute("NAME") : cell.InnerText) + "</td>";
                    }))).Append("</tr>");
                }
                html.Append("</table>");
            }
            return html.Append("</body></html>").ToString();
        }

        #endregion

        #region Dispatch

        /// <summary>
        /// Fetches this device's dispatch list and raises updatedCADData and commCADOpen, or
        /// commCADLost with the failure.
        /// </summary>
        public static void RefreshCAD(IConnectionManager connectionManager, IGatewayController gatewayController)
        {
            try
            {
                var dispatches = FirstTable(ReadDataSet(Server(gatewayController).GetCAD_Mobile(DeviceId(connectionManager), CurrentServiceID, gatewayController ?? Gateway)));
                updatedCADData?.Invoke(dispatches);
                commCADOpen?.Invoke(null, new CadEventArgs(dispatches.Rows.Count + " dispatches received"));
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.FileLog).Error("The dispatch list could not be refreshed.", ex);
                commCADLost?.Invoke(new CadEventArgs(ex.InnerException?.Message ?? ex.Message));
            }
        }

        public static DataTable GetCADUpdateStatus(string dispid, IConnectionManager connectionManager, IGatewayController gatewayController)
        {
            return FirstTable(ReadDataSet(Server(gatewayController).GetCAD_TSModified(DeviceId(connectionManager), CurrentServiceID, dispid, gatewayController ?? Gateway)));
        }

        public static DataTable GetCADRow(string dispid, IConnectionManager connectionManager, IGatewayController gatewayController)
        {
            return FirstTable(ReadDataSet(Server(gatewayController).GetCAD_Row(DeviceId(connectionManager), CurrentServiceID, dispid, gatewayController ?? Gateway)));
        }

        #endregion

        #region Patients

        public static DataTable LookupPatientName(string lname)
        {
            return LookupPatient(lname, null, null, null);
        }

        public static DataTable LookupPatientName(string lname, string fname)
        {
            return LookupPatient(lname, fname, null, null);
        }

        public static DataTable LookupPatientName(string lname, string fname, DateTime dob)
        {
            return LookupPatient(lname, fname, dob, null);
        }

        public static DataTable LookupPatientSSN(string ssn)
        {
            return LookupPatient(null, null, null, ssn);
        }

        public static DataTable LookupPatientSSN(string ssn, string lname, string fname)
        {
            return LookupPatient(lname, fname, null, ssn);
        }

        public static DataTable LookupPatientSSN(string ssn, string lname, string fname, DateTime dob)
        {
            return LookupPatient(lname, fname, dob, ssn);
        }

        private static DataTable LookupPatient(string lname, string fname, DateTime? dob, string ssn)
        {
            return FirstTable(ReadDataSet(Server(null).GetPatientDetails2(lname, fname, dob, CurrentServiceID, DeviceId(ConnectionManager), ssn)));
        }

        public static DataSet GetPatientInfo(int ptid, IConnectionManager connectionManager)
        {
            return ReadDataSet(Server(null).GetPatientInfo2(CurrentServiceID, ptid, DeviceId(connectionManager)));
        }

        /// <summary>
        /// Copies a server patient into the local database and links the chart to it: each of the
        /// patient's tables that exists here replaces the local rows of that patient (and chart,
        /// for tables kept by chart).
        /// </summary>
        public static bool ImportPatient(int ptid, int prid, IConnectionManager connectionManager)
        {
            var database = new MobileDatabaseSQLite(connectionManager);
            var patient = ReadDataSet(Server(null).GetPatientDataSet2(CurrentServiceID, ptid, CurrentUserID, DeviceId(connectionManager), ClientVersion));
            foreach (DataTable table in patient.Tables.Cast<DataTable>().Where(t => database.ColumnExists(t.TableName, "PTID")))
            {
                var keys = new List<DatabaseHelperParameter> { new DatabaseHelperParameter("@PTID", ptid), new DatabaseHelperParameter("@PRID", prid) };
                var byChart = database.ColumnExists(table.TableName, "PRID");
                connectionManager.ExecuteNonQuery("DELETE FROM [" + table.TableName + "] WHERE PTID = @PTID" + (byChart ? " AND PRID = @PRID" : string.Empty), keys);
                using (var adapter = connectionManager.CreateDataAdapter("SELECT * FROM [" + table.TableName + "] WHERE 1 = 0", connectionManager))
                {
                    connectionManager.CreateCommandBuilder(adapter);
                    var local = new DataTable(table.TableName);
                    adapter.Fill(local);
                    foreach (DataRow row in table.Rows)
                    {
                        var localRow = local.NewRow();
                        foreach (DataColumn column in local.Columns.Cast<DataColumn>().Where(c => table.Columns.Contains(c.ColumnName)))
                        {
                            localRow[column] = row[column.ColumnName];
                        }
                        localRow["PTID"] = ptid;
                        if (byChart)
                        {
                            localRow["PRID"] = prid;
                        }
                        local.Rows.Add(localRow);
                    }
                    adapter.Update(local);
                }
            }
            connectionManager.ExecuteNonQuery("UPDATE PR_MAIN SET PTID = @PTID WHERE PRID = @PRID",
                new List<DatabaseHelperParameter> { new DatabaseHelperParameter("@PTID", ptid), new DatabaseHelperParameter("@PRID", prid) });
            return true;
        }

        #endregion

        #region Support

        /// <summary>
        /// Submits the ticket, then attaches the file when one is given; returns the ticket number.
        /// </summary>
        public static int SubmitSupportTicket(SubmitSupportTicketRequest submitSupportTicketRequest, AttachFileToSupportTicketRequest attachSupportTicketDocumentRequest)
        {
            var server = Server(null);
            var ticketId = Convert.ToInt32(server.SubmitSupportTicket(submitSupportTicketRequest).TicketId);
            if (attachSupportTicketDocumentRequest?.FileContent != null)
            {
                attachSupportTicketDocumentRequest.TicketId = ticketId;
                server.AttachFileToSupportTicket(attachSupportTicketDocumentRequest);
            }
            return ticketId;
        }

        #endregion
    }
}
