namespace meldaRel.MobileServer {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class MobileServiceClient : System.ServiceModel.ClientBase<IMobileService>, IMobileService, IMobileServiceClient
    {
        
        public MobileServiceClient()
        {
        }
        
        public MobileServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }
        
        public MobileServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public MobileServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public MobileServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
        
        public string GetServiceList_S(int userID, int source)
        {
            return base.Channel.GetServiceList_S(userID, source);
        }
        
        public System.Threading.Tasks.Task<string> GetServiceList_SAsync(int userID, int source)
        {
            return base.Channel.GetServiceList_SAsync(userID, source);
        }
        
        public int GetUserID_S(string username, string password)
        {
            return base.Channel.GetUserID_S(username, password);
        }
        
        public System.Threading.Tasks.Task<int> GetUserID_SAsync(string username, string password)
        {
            return base.Channel.GetUserID_SAsync(username, password);
        }
        
        public string GetServiceListAll_S(string username, string password, string timeStamp)
        {
            return base.Channel.GetServiceListAll_S(username, password, timeStamp);
        }
        
        public System.Threading.Tasks.Task<string> GetServiceListAll_SAsync(string username, string password, string timeStamp)
        {
            return base.Channel.GetServiceListAll_SAsync(username, password, timeStamp);
        }
        
        public string GetUserListAll_S(string username, string password, string timeStamp)
        {
            return base.Channel.GetUserListAll_S(username, password, timeStamp);
        }
        
        public System.Threading.Tasks.Task<string> GetUserListAll_SAsync(string username, string password, string timeStamp)
        {
            return base.Channel.GetUserListAll_SAsync(username, password, timeStamp);
        }
        
        public string ConfigurationUpdatesTablet_S(string username, string password, string timestamp, int serviceID, string lastTable)
        {
            return base.Channel.ConfigurationUpdatesTablet_S(username, password, timestamp, serviceID, lastTable);
        }
        
        public System.Threading.Tasks.Task<string> ConfigurationUpdatesTablet_SAsync(string username, string password, string timestamp, int serviceID, string lastTable)
        {
            return base.Channel.ConfigurationUpdatesTablet_SAsync(username, password, timestamp, serviceID, lastTable);
        }
        
        public string ConfigurationUserUpdatesTablet_S(string username, string password, string timestamp)
        {
            return base.Channel.ConfigurationUserUpdatesTablet_S(username, password, timestamp);
        }
        
        public System.Threading.Tasks.Task<string> ConfigurationUserUpdatesTablet_SAsync(string username, string password, string timestamp)
        {
            return base.Channel.ConfigurationUserUpdatesTablet_SAsync(username, password, timestamp);
        }
        
        public string GetPatientDetails2_S(int serviceID, string lname, string fname, System.DateTime dob, string ssn, string deviceID)
        {
            return base.Channel.GetPatientDetails2_S(serviceID, lname, fname, dob, ssn, deviceID);
        }
        
        public System.Threading.Tasks.Task<string> GetPatientDetails2_SAsync(int serviceID, string lname, string fname, System.DateTime dob, string ssn, string deviceID)
        {
            return base.Channel.GetPatientDetails2_SAsync(serviceID, lname, fname, dob, ssn, deviceID);
        }
        
        public string GetPatientDataSet2_S(int serviceID, int ptid, int userID, string deviceID, string DLLversion)
        {
            return base.Channel.GetPatientDataSet2_S(serviceID, ptid, userID, deviceID, DLLversion);
        }
        
        public System.Threading.Tasks.Task<string> GetPatientDataSet2_SAsync(int serviceID, int ptid, int userID, string deviceID, string DLLversion)
        {
            return base.Channel.GetPatientDataSet2_SAsync(serviceID, ptid, userID, deviceID, DLLversion);
        }
        
        public string GetPatientInfo2_S(int serviceID, int ptid, string deviceID)
        {
            return base.Channel.GetPatientInfo2_S(serviceID, ptid, deviceID);
        }
        
        public System.Threading.Tasks.Task<string> GetPatientInfo2_SAsync(int serviceID, int ptid, string deviceID)
        {
            return base.Channel.GetPatientInfo2_SAsync(serviceID, ptid, deviceID);
        }
        
        public string GetCensusTract_S(string address1, string address2, string city, string state, string zip)
        {
            return base.Channel.GetCensusTract_S(address1, address2, city, state, zip);
        }
        
        public System.Threading.Tasks.Task<string> GetCensusTract_SAsync(string address1, string address2, string city, string state, string zip)
        {
            return base.Channel.GetCensusTract_SAsync(address1, address2, city, state, zip);
        }
        
        public string CloseChart_S(string username, string password, long prid, long serviceId, string deviceId)
        {
            return base.Channel.CloseChart_S(username, password, prid, serviceId, deviceId);
        }
        
        public System.Threading.Tasks.Task<string> CloseChart_SAsync(string username, string password, long prid, long serviceId, string deviceId)
        {
            return base.Channel.CloseChart_SAsync(username, password, prid, serviceId, deviceId);
        }
        
        public string GetDatabaseDate()
        {
            return base.Channel.GetDatabaseDate();
        }
        
        public System.Threading.Tasks.Task<string> GetDatabaseDateAsync()
        {
            return base.Channel.GetDatabaseDateAsync();
        }
        
        public GenericReturnType ValidateUser(string username, string spassword)
        {
            return base.Channel.ValidateUser(username, spassword);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> ValidateUserAsync(string username, string spassword)
        {
            return base.Channel.ValidateUserAsync(username, spassword);
        }
        
        public int GetUserID(string username, byte[] password)
        {
            return base.Channel.GetUserID(username, password);
        }
        
        public System.Threading.Tasks.Task<int> GetUserIDAsync(string username, byte[] password)
        {
            return base.Channel.GetUserIDAsync(username, password);
        }
        
        public string EncryptPassword(string password)
        {
            return base.Channel.EncryptPassword(password);
        }
        
        public System.Threading.Tasks.Task<string> EncryptPasswordAsync(string password)
        {
            return base.Channel.EncryptPasswordAsync(password);
        }
        
        public System.Xml.Linq.XElement GetServiceListAll(string username, string password, string timeStamp)
        {
            return base.Channel.GetServiceListAll(username, password, timeStamp);
        }
        
        public System.Threading.Tasks.Task<System.Xml.Linq.XElement> GetServiceListAllAsync(string username, string password, string timeStamp)
        {
            return base.Channel.GetServiceListAllAsync(username, password, timeStamp);
        }
        
        public System.Xml.Linq.XElement GetUserListAll(string username, string password, string timeStamp)
        {
            return base.Channel.GetUserListAll(username, password, timeStamp);
        }
        
        public System.Threading.Tasks.Task<System.Xml.Linq.XElement> GetUserListAllAsync(string username, string password, string timeStamp)
        {
            return base.Channel.GetUserListAllAsync(username, password, timeStamp);
        }
        
        public System.Data.DataTable GetServiceList(int userID, int source)
        {
            return base.Channel.GetServiceList(userID, source);
        }
        
        public System.Threading.Tasks.Task<System.Data.DataTable> GetServiceListAsync(int userID, int source)
        {
            return base.Channel.GetServiceListAsync(userID, source);
        }
        
        public string[] GetServiceNames(string serviceIDs)
        {
            return base.Channel.GetServiceNames(serviceIDs);
        }
        
        public System.Threading.Tasks.Task<string[]> GetServiceNamesAsync(string serviceIDs)
        {
            return base.Channel.GetServiceNamesAsync(serviceIDs);
        }
        
        public GenericReturnType FillLocalSchema(string deviceID)
        {
            return base.Channel.FillLocalSchema(deviceID);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> FillLocalSchemaAsync(string deviceID)
        {
            return base.Channel.FillLocalSchemaAsync(deviceID);
        }
        
        public GenericReturnType FillLocalSchemaByVersion(string deviceID, string version)
        {
            return base.Channel.FillLocalSchemaByVersion(deviceID, version);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> FillLocalSchemaByVersionAsync(string deviceID, string version)
        {
            return base.Channel.FillLocalSchemaByVersionAsync(deviceID, version);
        }
        
        public GenericReturnType FillLocalSqliteSchemaByVersion(string deviceID, string version)
        {
            return base.Channel.FillLocalSqliteSchemaByVersion(deviceID, version);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> FillLocalSqliteSchemaByVersionAsync(string deviceID, string version)
        {
            return base.Channel.FillLocalSqliteSchemaByVersionAsync(deviceID, version);
        }
        
        public GenericReturnType GetPopulateTables(int serviceID, string table)
        {
            return base.Channel.GetPopulateTables(serviceID, table);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> GetPopulateTablesAsync(int serviceID, string table)
        {
            return base.Channel.GetPopulateTablesAsync(serviceID, table);
        }
        
        public GenericReturnType GetPopulateNEMSISTables(int serviceID, string table)
        {
            return base.Channel.GetPopulateNEMSISTables(serviceID, table);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> GetPopulateNEMSISTablesAsync(int serviceID, string table)
        {
            return base.Channel.GetPopulateNEMSISTablesAsync(serviceID, table);
        }
        
        public GenericReturnType FillLocalTables(int serviceID, System.Data.DataTable tables)
        {
            return base.Channel.FillLocalTables(serviceID, tables);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> FillLocalTablesAsync(int serviceID, System.Data.DataTable tables)
        {
            return base.Channel.FillLocalTablesAsync(serviceID, tables);
        }
        
        public GenericReturnType FillLocalTables2(int serviceID, System.Data.DataTable tables, string deviceID)
        {
            return base.Channel.FillLocalTables2(serviceID, tables, deviceID);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> FillLocalTables2Async(int serviceID, System.Data.DataTable tables, string deviceID)
        {
            return base.Channel.FillLocalTables2Async(serviceID, tables, deviceID);
        }
        
        public GenericReturnType FillLocalTables3(int serviceID, System.Data.DataTable tables, string deviceID)
        {
            return base.Channel.FillLocalTables3(serviceID, tables, deviceID);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> FillLocalTables3Async(int serviceID, System.Data.DataTable tables, string deviceID)
        {
            return base.Channel.FillLocalTables3Async(serviceID, tables, deviceID);
        }
        
        public GenericReturnType GetDocumentList(int serviceID, string deviceID)
        {
            return base.Channel.GetDocumentList(serviceID, deviceID);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> GetDocumentListAsync(int serviceID, string deviceID)
        {
            return base.Channel.GetDocumentListAsync(serviceID, deviceID);
        }
        
        public GenericReturnType GetDocumentListByParent(int serviceID, string deviceID, int parentID)
        {
            return base.Channel.GetDocumentListByParent(serviceID, deviceID, parentID);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> GetDocumentListByParentAsync(int serviceID, string deviceID, int parentID)
        {
            return base.Channel.GetDocumentListByParentAsync(serviceID, deviceID, parentID);
        }
        
        public GenericReturnType GetDocumentData(int docID, string deviceID, int serviceID)
        {
            return base.Channel.GetDocumentData(docID, deviceID, serviceID);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> GetDocumentDataAsync(int docID, string deviceID, int serviceID)
        {
            return base.Channel.GetDocumentDataAsync(docID, deviceID, serviceID);
        }
        
        public GenericReturnType FinalizeLocalDatabase(string deviceID)
        {
            return base.Channel.FinalizeLocalDatabase(deviceID);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> FinalizeLocalDatabaseAsync(string deviceID)
        {
            return base.Channel.FinalizeLocalDatabaseAsync(deviceID);
        }
        
        public GenericReturnType RegisterDevice(string deviceName, string deviceID, int serviceID, int createdBy, string lastOS, string lastVersion)
        {
            return base.Channel.RegisterDevice(deviceName, deviceID, serviceID, createdBy, lastOS, lastVersion);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> RegisterDeviceAsync(string deviceName, string deviceID, int serviceID, int createdBy, string lastOS, string lastVersion)
        {
            return base.Channel.RegisterDeviceAsync(deviceName, deviceID, serviceID, createdBy, lastOS, lastVersion);
        }
        
        public int GetIDFromDevice(string deviceID, int serviceID)
        {
            return base.Channel.GetIDFromDevice(deviceID, serviceID);
        }
        
        public System.Threading.Tasks.Task<int> GetIDFromDeviceAsync(string deviceID, int serviceID)
        {
            return base.Channel.GetIDFromDeviceAsync(deviceID, serviceID);
        }
        
        public void LogFailure(string code, string[] messages)
        {
            base.Channel.LogFailure(code, messages);
        }
        
        public System.Threading.Tasks.Task LogFailureAsync(string code, string[] messages)
        {
            return base.Channel.LogFailureAsync(code, messages);
        }
        
        public GenericReturnType GetPatientDetails(int serviceID, string lname, string fname, System.DateTime dob, string deviceID)
        {
            return base.Channel.GetPatientDetails(serviceID, lname, fname, dob, deviceID);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> GetPatientDetailsAsync(int serviceID, string lname, string fname, System.DateTime dob, string deviceID)
        {
            return base.Channel.GetPatientDetailsAsync(serviceID, lname, fname, dob, deviceID);
        }
        
        public GenericReturnType GetPatientDetails2(int serviceID, string lname, string fname, System.DateTime dob, string ssn, string deviceID)
        {
            return base.Channel.GetPatientDetails2(serviceID, lname, fname, dob, ssn, deviceID);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> GetPatientDetails2Async(int serviceID, string lname, string fname, System.DateTime dob, string ssn, string deviceID)
        {
            return base.Channel.GetPatientDetails2Async(serviceID, lname, fname, dob, ssn, deviceID);
        }
        
        public GenericReturnType GetPatientInfo(int serviceID, int ptid)
        {
            return base.Channel.GetPatientInfo(serviceID, ptid);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> GetPatientInfoAsync(int serviceID, int ptid)
        {
            return base.Channel.GetPatientInfoAsync(serviceID, ptid);
        }
        
        public GenericReturnType GetPatientInfo2(int serviceID, int ptid, string deviceID)
        {
            return base.Channel.GetPatientInfo2(serviceID, ptid, deviceID);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> GetPatientInfo2Async(int serviceID, int ptid, string deviceID)
        {
            return base.Channel.GetPatientInfo2Async(serviceID, ptid, deviceID);
        }
        
        public int IsSubscriber(int ptid, string dtDisp)
        {
            return base.Channel.IsSubscriber(ptid, dtDisp);
        }
        
        public System.Threading.Tasks.Task<int> IsSubscriberAsync(int ptid, string dtDisp)
        {
            return base.Channel.IsSubscriberAsync(ptid, dtDisp);
        }
        
        public GenericReturnType GetPatientDataSet(int serviceID, int ptid, int userID)
        {
            return base.Channel.GetPatientDataSet(serviceID, ptid, userID);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> GetPatientDataSetAsync(int serviceID, int ptid, int userID)
        {
            return base.Channel.GetPatientDataSetAsync(serviceID, ptid, userID);
        }
        
        public GenericReturnType GetPatientDataSet2(int serviceID, int ptid, int userID, string deviceID, string DLLVersion)
        {
            return base.Channel.GetPatientDataSet2(serviceID, ptid, userID, deviceID, DLLVersion);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> GetPatientDataSet2Async(int serviceID, int ptid, int userID, string deviceID, string DLLVersion)
        {
            return base.Channel.GetPatientDataSet2Async(serviceID, ptid, userID, deviceID, DLLVersion);
        }
        
        public GenericReturnType UploadChart(string chartXML, string deviceID, string sourceVersion)
        {
            return base.Channel.UploadChart(chartXML, deviceID, sourceVersion);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> UploadChartAsync(string chartXML, string deviceID, string sourceVersion)
        {
            return base.Channel.UploadChartAsync(chartXML, deviceID, sourceVersion);
        }
        
        public GenericReturnType UploadChartBySource(string chartXML, string deviceID, string source, string sourceVersion)
        {
            return base.Channel.UploadChartBySource(chartXML, deviceID, source, sourceVersion);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> UploadChartBySourceAsync(string chartXML, string deviceID, string source, string sourceVersion)
        {
            return base.Channel.UploadChartBySourceAsync(chartXML, deviceID, source, sourceVersion);
        }
        
        public string FinalizeUpload(int serviceID, int webPRID)
        {
            return base.Channel.FinalizeUpload(serviceID, webPRID);
        }
        
        public System.Threading.Tasks.Task<string> FinalizeUploadAsync(int serviceID, int webPRID)
        {
            return base.Channel.FinalizeUploadAsync(serviceID, webPRID);
        }
        
        public string FinalizeUpload64(int serviceID, ulong webPRID)
        {
            return base.Channel.FinalizeUpload64(serviceID, webPRID);
        }
        
        public System.Threading.Tasks.Task<string> FinalizeUpload64Async(int serviceID, ulong webPRID)
        {
            return base.Channel.FinalizeUpload64Async(serviceID, webPRID);
        }
        
        public string TimeTest(string timestamp)
        {
            return base.Channel.TimeTest(timestamp);
        }
        
        public System.Threading.Tasks.Task<string> TimeTestAsync(string timestamp)
        {
            return base.Channel.TimeTestAsync(timestamp);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UploadChartImageBinResponse IMobileService.UploadChartImageBin(FileTransferRequest request)
        {
            return base.Channel.UploadChartImageBin(request);
        }
        
        public void UploadChartImageBin(string UTCOffSet, string deviceID, string imageColumnName, int newPRID, int origPRID, System.Data.DataTable tableData, byte[] Data)
        {
            FileTransferRequest inValue = new FileTransferRequest();
            inValue.UTCOffSet = UTCOffSet;
            inValue.deviceID = deviceID;
            inValue.imageColumnName = imageColumnName;
            inValue.newPRID = newPRID;
            inValue.origPRID = origPRID;
            inValue.tableData = tableData;
            inValue.Data = Data;
            ((IMobileService)(this)).UploadChartImageBin(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<UploadChartImageBinResponse> IMobileService.UploadChartImageBinAsync(FileTransferRequest request)
        {
            return base.Channel.UploadChartImageBinAsync(request);
        }
        
        public System.Threading.Tasks.Task<UploadChartImageBinResponse> UploadChartImageBinAsync(string UTCOffSet, string deviceID, string imageColumnName, int newPRID, int origPRID, System.Data.DataTable tableData, byte[] Data)
        {
            FileTransferRequest inValue = new FileTransferRequest();
            inValue.UTCOffSet = UTCOffSet;
            inValue.deviceID = deviceID;
            inValue.imageColumnName = imageColumnName;
            inValue.newPRID = newPRID;
            inValue.origPRID = origPRID;
            inValue.tableData = tableData;
            inValue.Data = Data;
            return ((IMobileService)(this)).UploadChartImageBinAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UploadChartImageBin64Response IMobileService.UploadChartImageBin64(FileTransferRequest64 request)
        {
            return base.Channel.UploadChartImageBin64(request);
        }
        
        public void UploadChartImageBin64(string UTCOffSet64, string deviceID64, string imageColumnName64, ulong newPRID64, ulong origPRID64, System.Data.DataTable tableData64, byte[] Data64)
        {
            FileTransferRequest64 inValue = new FileTransferRequest64();
            inValue.UTCOffSet64 = UTCOffSet64;
            inValue.deviceID64 = deviceID64;
            inValue.imageColumnName64 = imageColumnName64;
            inValue.newPRID64 = newPRID64;
            inValue.origPRID64 = origPRID64;
            inValue.tableData64 = tableData64;
            inValue.Data64 = Data64;
            ((IMobileService)(this)).UploadChartImageBin64(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<UploadChartImageBin64Response> IMobileService.UploadChartImageBin64Async(FileTransferRequest64 request)
        {
            return base.Channel.UploadChartImageBin64Async(request);
        }
        
        public System.Threading.Tasks.Task<UploadChartImageBin64Response> UploadChartImageBin64Async(string UTCOffSet64, string deviceID64, string imageColumnName64, ulong newPRID64, ulong origPRID64, System.Data.DataTable tableData64, byte[] Data64)
        {
            FileTransferRequest64 inValue = new FileTransferRequest64();
            inValue.UTCOffSet64 = UTCOffSet64;
            inValue.deviceID64 = deviceID64;
            inValue.imageColumnName64 = imageColumnName64;
            inValue.newPRID64 = newPRID64;
            inValue.origPRID64 = origPRID64;
            inValue.tableData64 = tableData64;
            inValue.Data64 = Data64;
            return ((IMobileService)(this)).UploadChartImageBin64Async(inValue);
        }
        
        public void UpdateDeviceStatus(string deviceID, int serviceID, string version, int userID, int numCharts, string OS, string lastLogoutTime, string lastLoginTime)
        {
            base.Channel.UpdateDeviceStatus(deviceID, serviceID, version, userID, numCharts, OS, lastLogoutTime, lastLoginTime);
        }
        
        public System.Threading.Tasks.Task UpdateDeviceStatusAsync(string deviceID, int serviceID, string version, int userID, int numCharts, string OS, string lastLogoutTime, string lastLoginTime)
        {
            return base.Channel.UpdateDeviceStatusAsync(deviceID, serviceID, version, userID, numCharts, OS, lastLogoutTime, lastLoginTime);
        }
        
        public GenericReturnType StartConfigurationUpdates(string deviceID, int serviceID, string nextScript, string timestamp)
        {
            return base.Channel.StartConfigurationUpdates(deviceID, serviceID, nextScript, timestamp);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> StartConfigurationUpdatesAsync(string deviceID, int serviceID, string nextScript, string timestamp)
        {
            return base.Channel.StartConfigurationUpdatesAsync(deviceID, serviceID, nextScript, timestamp);
        }
        
        public GenericReturnType StartSqliteConfigurationUpdates(string deviceID, int serviceID, string nextScript, string timestamp)
        {
            return base.Channel.StartSqliteConfigurationUpdates(deviceID, serviceID, nextScript, timestamp);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> StartSqliteConfigurationUpdatesAsync(string deviceID, int serviceID, string nextScript, string timestamp)
        {
            return base.Channel.StartSqliteConfigurationUpdatesAsync(deviceID, serviceID, nextScript, timestamp);
        }
        
        public GenericReturnType ContinueConfigurationUpdates(string deviceID, int serviceID, string timestamp)
        {
            return base.Channel.ContinueConfigurationUpdates(deviceID, serviceID, timestamp);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> ContinueConfigurationUpdatesAsync(string deviceID, int serviceID, string timestamp)
        {
            return base.Channel.ContinueConfigurationUpdatesAsync(deviceID, serviceID, timestamp);
        }
        
        public GenericReturnType ContinueConfigurationUpdates2(string deviceID, int serviceID, string timestamp, string clientVersion)
        {
            return base.Channel.ContinueConfigurationUpdates2(deviceID, serviceID, timestamp, clientVersion);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> ContinueConfigurationUpdates2Async(string deviceID, int serviceID, string timestamp, string clientVersion)
        {
            return base.Channel.ContinueConfigurationUpdates2Async(deviceID, serviceID, timestamp, clientVersion);
        }
        
        public GenericReturnType SubmitSupportTicket(System.Data.DataTable dtSupportInfo)
        {
            return base.Channel.SubmitSupportTicket(dtSupportInfo);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> SubmitSupportTicketAsync(System.Data.DataTable dtSupportInfo)
        {
            return base.Channel.SubmitSupportTicketAsync(dtSupportInfo);
        }
        
        public GenericReturnType SubmitSupportTicket2(System.Data.DataTable dtSupportInfo, string deviceName)
        {
            return base.Channel.SubmitSupportTicket2(dtSupportInfo, deviceName);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> SubmitSupportTicket2Async(System.Data.DataTable dtSupportInfo, string deviceName)
        {
            return base.Channel.SubmitSupportTicket2Async(dtSupportInfo, deviceName);
        }
        
        public GenericReturnType GetCensusTract(string address1, string address2, string city, string state, string zip)
        {
            return base.Channel.GetCensusTract(address1, address2, city, state, zip);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> GetCensusTractAsync(string address1, string address2, string city, string state, string zip)
        {
            return base.Channel.GetCensusTractAsync(address1, address2, city, state, zip);
        }
        
        public double SpeedTest(string xml)
        {
            return base.Channel.SpeedTest(xml);
        }
        
        public System.Threading.Tasks.Task<double> SpeedTestAsync(string xml)
        {
            return base.Channel.SpeedTestAsync(xml);
        }
        
        public bool AttachSupportDoc(int ticket_id, byte[] newfile, string filename)
        {
            return base.Channel.AttachSupportDoc(ticket_id, newfile, filename);
        }
        
        public System.Threading.Tasks.Task<bool> AttachSupportDocAsync(int ticket_id, byte[] newfile, string filename)
        {
            return base.Channel.AttachSupportDocAsync(ticket_id, newfile, filename);
        }
        
        public string GetMobileAutomaticUpdateConfig(int serviceId, System.Version version, string bitVersion)
        {
            return base.Channel.GetMobileAutomaticUpdateConfig(serviceId, version, bitVersion);
        }
        
        public System.Threading.Tasks.Task<string> GetMobileAutomaticUpdateConfigAsync(int serviceId, System.Version version, string bitVersion)
        {
            return base.Channel.GetMobileAutomaticUpdateConfigAsync(serviceId, version, bitVersion);
        }
        
        public string GetMobileExportDataPath(System.Version version)
        {
            return base.Channel.GetMobileExportDataPath(version);
        }
        
        public System.Threading.Tasks.Task<string> GetMobileExportDataPathAsync(System.Version version)
        {
            return base.Channel.GetMobileExportDataPathAsync(version);
        }
        
        public System.Data.DataTable GetNemsisExportBinariesData(System.Version version)
        {
            return base.Channel.GetNemsisExportBinariesData(version);
        }
        
        public System.Threading.Tasks.Task<System.Data.DataTable> GetNemsisExportBinariesDataAsync(System.Version version)
        {
            return base.Channel.GetNemsisExportBinariesDataAsync(version);
        }

        public System.Data.DataTable GetNemsisFieldMeta()
        {
            return base.Channel.GetNemsisFieldMeta();
        }

        public System.Threading.Tasks.Task<System.Data.DataTable> GetNemsisFieldMetaAsync()
        {
            return base.Channel.GetNemsisFieldMetaAsync();
        }

        public System.Data.DataTable GetStateData(System.Version version, string dataSet)
        {
            return base.Channel.GetStateData(version, dataSet);
        }
        
        public System.Threading.Tasks.Task<System.Data.DataTable> GetStateDataAsync(System.Version version, string dataSet)
        {
            return base.Channel.GetStateDataAsync(version, dataSet);
        }
        
        public bool GetNemsisValidationEnabled(int serviceID)
        {
            return base.Channel.GetNemsisValidationEnabled(serviceID);
        }
        
        public System.Threading.Tasks.Task<bool> GetNemsisValidationEnabledAsync(int serviceID)
        {
            return base.Channel.GetNemsisValidationEnabledAsync(serviceID);
        }
        
        public System.Data.DataTable GetNemsisExportValidationData(System.Version version)
        {
            return base.Channel.GetNemsisExportValidationData(version);
        }
        
        public System.Threading.Tasks.Task<System.Data.DataTable> GetNemsisExportValidationDataAsync(System.Version version)
        {
            return base.Channel.GetNemsisExportValidationDataAsync(version);
        }
        
        public decimal GetPRCustomResultId()
        {
            return base.Channel.GetPRCustomResultId();
        }
        
        public System.Threading.Tasks.Task<decimal> GetPRCustomResultIdAsync()
        {
            return base.Channel.GetPRCustomResultIdAsync();
        }
        
        public GenericReturnType CloseChart(string username, byte[] password, long prid, long serviceId, string deviceId)
        {
            return base.Channel.CloseChart(username, password, prid, serviceId, deviceId);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> CloseChartAsync(string username, byte[] password, long prid, long serviceId, string deviceId)
        {
            return base.Channel.CloseChartAsync(username, password, prid, serviceId, deviceId);
        }
        
        public GenericReturnType ConfigurationUpdatesTablet(string username, string password, string timestamp, int serviceID, string lastTable)
        {
            return base.Channel.ConfigurationUpdatesTablet(username, password, timestamp, serviceID, lastTable);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> ConfigurationUpdatesTabletAsync(string username, string password, string timestamp, int serviceID, string lastTable)
        {
            return base.Channel.ConfigurationUpdatesTabletAsync(username, password, timestamp, serviceID, lastTable);
        }
        
        public GenericReturnType ConfigurationUserUpdatesTablet(string username, string password, string timestamp)
        {
            return base.Channel.ConfigurationUserUpdatesTablet(username, password, timestamp);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> ConfigurationUserUpdatesTabletAsync(string username, string password, string timestamp)
        {
            return base.Channel.ConfigurationUserUpdatesTabletAsync(username, password, timestamp);
        }
        
        public string UploadChartTabletTest(string chartXML, string deviceID, string source, string sourceVersion)
        {
            return base.Channel.UploadChartTabletTest(chartXML, deviceID, source, sourceVersion);
        }
        
        public System.Threading.Tasks.Task<string> UploadChartTabletTestAsync(string chartXML, string deviceID, string source, string sourceVersion)
        {
            return base.Channel.UploadChartTabletTestAsync(chartXML, deviceID, source, sourceVersion);
        }
        
        public string SubmitTicketTablet(string username, string password, string SupportRequest)
        {
            return base.Channel.SubmitTicketTablet(username, password, SupportRequest);
        }
        
        public System.Threading.Tasks.Task<string> SubmitTicketTabletAsync(string username, string password, string SupportRequest)
        {
            return base.Channel.SubmitTicketTabletAsync(username, password, SupportRequest);
        }
        
        public string SubmitErrorTablet(string username, string password, int serviceID, int userID, string XMLData, string errorMessage)
        {
            return base.Channel.SubmitErrorTablet(username, password, serviceID, userID, XMLData, errorMessage);
        }
        
        public System.Threading.Tasks.Task<string> SubmitErrorTabletAsync(string username, string password, int serviceID, int userID, string XMLData, string errorMessage)
        {
            return base.Channel.SubmitErrorTabletAsync(username, password, serviceID, userID, XMLData, errorMessage);
        }
        
        public GenericReturnType GetCAD_Summary(int ServiceID)
        {
            return base.Channel.GetCAD_Summary(ServiceID);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> GetCAD_SummaryAsync(int ServiceID)
        {
            return base.Channel.GetCAD_SummaryAsync(ServiceID);
        }
        
        public GenericReturnType GetCAD_Tablet(string username, string password, int ServiceID)
        {
            return base.Channel.GetCAD_Tablet(username, password, ServiceID);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> GetCAD_TabletAsync(string username, string password, int ServiceID)
        {
            return base.Channel.GetCAD_TabletAsync(username, password, ServiceID);
        }
        
        public string GetCAD_TabletS(string username, string password, int ServiceID)
        {
            return base.Channel.GetCAD_TabletS(username, password, ServiceID);
        }
        
        public System.Threading.Tasks.Task<string> GetCAD_TabletSAsync(string username, string password, int ServiceID)
        {
            return base.Channel.GetCAD_TabletSAsync(username, password, ServiceID);
        }
        
        public GenericReturnType GetCAD_Mobile(string deviceID, int ServiceID)
        {
            return base.Channel.GetCAD_Mobile(deviceID, ServiceID);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> GetCAD_MobileAsync(string deviceID, int ServiceID)
        {
            return base.Channel.GetCAD_MobileAsync(deviceID, ServiceID);
        }
        
        public GenericReturnType GetCAD_Row(string deviceID, int serviceID, string dispID)
        {
            return base.Channel.GetCAD_Row(deviceID, serviceID, dispID);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> GetCAD_RowAsync(string deviceID, int serviceID, string dispID)
        {
            return base.Channel.GetCAD_RowAsync(deviceID, serviceID, dispID);
        }
        
        public GenericReturnType GetCAD_TSModified(string deviceID, int serviceID, string dispID)
        {
            return base.Channel.GetCAD_TSModified(deviceID, serviceID, dispID);
        }
        
        public System.Threading.Tasks.Task<GenericReturnType> GetCAD_TSModifiedAsync(string deviceID, int serviceID, string dispID)
        {
            return base.Channel.GetCAD_TSModifiedAsync(deviceID, serviceID, dispID);
        }
        
        System.ServiceModel.Description.ServiceEndpoint IMobileServiceClient.Endpoint
        {
            get
            {
                return base.Endpoint;
            }
        }
    }
}
