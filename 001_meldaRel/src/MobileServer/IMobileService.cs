namespace meldaRel.MobileServer {
    using System.Data;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="MobileServer.IMobileService")]
    public interface IMobileService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetServiceList_S", ReplyAction="http://tempuri.org/IMobileService/GetServiceList_SResponse")]
        string GetServiceList_S(int userID, int source);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetServiceList_S", ReplyAction="http://tempuri.org/IMobileService/GetServiceList_SResponse")]
        System.Threading.Tasks.Task<string> GetServiceList_SAsync(int userID, int source);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetUserID_S", ReplyAction="http://tempuri.org/IMobileService/GetUserID_SResponse")]
        int GetUserID_S(string username, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetUserID_S", ReplyAction="http://tempuri.org/IMobileService/GetUserID_SResponse")]
        System.Threading.Tasks.Task<int> GetUserID_SAsync(string username, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetServiceListAll_S", ReplyAction="http://tempuri.org/IMobileService/GetServiceListAll_SResponse")]
        string GetServiceListAll_S(string username, string password, string timeStamp);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetServiceListAll_S", ReplyAction="http://tempuri.org/IMobileService/GetServiceListAll_SResponse")]
        System.Threading.Tasks.Task<string> GetServiceListAll_SAsync(string username, string password, string timeStamp);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetUserListAll_S", ReplyAction="http://tempuri.org/IMobileService/GetUserListAll_SResponse")]
        string GetUserListAll_S(string username, string password, string timeStamp);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetUserListAll_S", ReplyAction="http://tempuri.org/IMobileService/GetUserListAll_SResponse")]
        System.Threading.Tasks.Task<string> GetUserListAll_SAsync(string username, string password, string timeStamp);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/ConfigurationUpdatesTablet_S", ReplyAction="http://tempuri.org/IMobileService/ConfigurationUpdatesTablet_SResponse")]
        string ConfigurationUpdatesTablet_S(string username, string password, string timestamp, int serviceID, string lastTable);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/ConfigurationUpdatesTablet_S", ReplyAction="http://tempuri.org/IMobileService/ConfigurationUpdatesTablet_SResponse")]
        System.Threading.Tasks.Task<string> ConfigurationUpdatesTablet_SAsync(string username, string password, string timestamp, int serviceID, string lastTable);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/ConfigurationUserUpdatesTablet_S", ReplyAction="http://tempuri.org/IMobileService/ConfigurationUserUpdatesTablet_SResponse")]
        string ConfigurationUserUpdatesTablet_S(string username, string password, string timestamp);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/ConfigurationUserUpdatesTablet_S", ReplyAction="http://tempuri.org/IMobileService/ConfigurationUserUpdatesTablet_SResponse")]
        System.Threading.Tasks.Task<string> ConfigurationUserUpdatesTablet_SAsync(string username, string password, string timestamp);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetPatientDetails2_S", ReplyAction="http://tempuri.org/IMobileService/GetPatientDetails2_SResponse")]
        string GetPatientDetails2_S(int serviceID, string lname, string fname, System.DateTime dob, string ssn, string deviceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetPatientDetails2_S", ReplyAction="http://tempuri.org/IMobileService/GetPatientDetails2_SResponse")]
        System.Threading.Tasks.Task<string> GetPatientDetails2_SAsync(int serviceID, string lname, string fname, System.DateTime dob, string ssn, string deviceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetPatientDataSet2_S", ReplyAction="http://tempuri.org/IMobileService/GetPatientDataSet2_SResponse")]
        string GetPatientDataSet2_S(int serviceID, int ptid, int userID, string deviceID, string DLLversion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetPatientDataSet2_S", ReplyAction="http://tempuri.org/IMobileService/GetPatientDataSet2_SResponse")]
        System.Threading.Tasks.Task<string> GetPatientDataSet2_SAsync(int serviceID, int ptid, int userID, string deviceID, string DLLversion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetPatientInfo2_S", ReplyAction="http://tempuri.org/IMobileService/GetPatientInfo2_SResponse")]
        string GetPatientInfo2_S(int serviceID, int ptid, string deviceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetPatientInfo2_S", ReplyAction="http://tempuri.org/IMobileService/GetPatientInfo2_SResponse")]
        System.Threading.Tasks.Task<string> GetPatientInfo2_SAsync(int serviceID, int ptid, string deviceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetCensusTract_S", ReplyAction="http://tempuri.org/IMobileService/GetCensusTract_SResponse")]
        string GetCensusTract_S(string address1, string address2, string city, string state, string zip);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetCensusTract_S", ReplyAction="http://tempuri.org/IMobileService/GetCensusTract_SResponse")]
        System.Threading.Tasks.Task<string> GetCensusTract_SAsync(string address1, string address2, string city, string state, string zip);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/CloseChart_S", ReplyAction="http://tempuri.org/IMobileService/CloseChart_SResponse")]
        string CloseChart_S(string username, string password, long prid, long serviceId, string deviceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/CloseChart_S", ReplyAction="http://tempuri.org/IMobileService/CloseChart_SResponse")]
        System.Threading.Tasks.Task<string> CloseChart_SAsync(string username, string password, long prid, long serviceId, string deviceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetDatabaseDate", ReplyAction="http://tempuri.org/IMobileService/GetDatabaseDateResponse")]
        string GetDatabaseDate();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetDatabaseDate", ReplyAction="http://tempuri.org/IMobileService/GetDatabaseDateResponse")]
        System.Threading.Tasks.Task<string> GetDatabaseDateAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/ValidateUser", ReplyAction="http://tempuri.org/IMobileService/ValidateUserResponse")]
        GenericReturnType ValidateUser(string username, string spassword);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/ValidateUser", ReplyAction="http://tempuri.org/IMobileService/ValidateUserResponse")]
        System.Threading.Tasks.Task<GenericReturnType> ValidateUserAsync(string username, string spassword);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetUserID", ReplyAction="http://tempuri.org/IMobileService/GetUserIDResponse")]
        int GetUserID(string username, byte[] password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetUserID", ReplyAction="http://tempuri.org/IMobileService/GetUserIDResponse")]
        System.Threading.Tasks.Task<int> GetUserIDAsync(string username, byte[] password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/EncryptPassword", ReplyAction="http://tempuri.org/IMobileService/EncryptPasswordResponse")]
        string EncryptPassword(string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/EncryptPassword", ReplyAction="http://tempuri.org/IMobileService/EncryptPasswordResponse")]
        System.Threading.Tasks.Task<string> EncryptPasswordAsync(string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetServiceListAll", ReplyAction="http://tempuri.org/IMobileService/GetServiceListAllResponse")]
        System.Xml.Linq.XElement GetServiceListAll(string username, string password, string timeStamp);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetServiceListAll", ReplyAction="http://tempuri.org/IMobileService/GetServiceListAllResponse")]
        System.Threading.Tasks.Task<System.Xml.Linq.XElement> GetServiceListAllAsync(string username, string password, string timeStamp);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetUserListAll", ReplyAction="http://tempuri.org/IMobileService/GetUserListAllResponse")]
        System.Xml.Linq.XElement GetUserListAll(string username, string password, string timeStamp);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetUserListAll", ReplyAction="http://tempuri.org/IMobileService/GetUserListAllResponse")]
        System.Threading.Tasks.Task<System.Xml.Linq.XElement> GetUserListAllAsync(string username, string password, string timeStamp);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetServiceList", ReplyAction="http://tempuri.org/IMobileService/GetServiceListResponse")]
        System.Data.DataTable GetServiceList(int userID, int source);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetServiceList", ReplyAction="http://tempuri.org/IMobileService/GetServiceListResponse")]
        System.Threading.Tasks.Task<System.Data.DataTable> GetServiceListAsync(int userID, int source);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetServiceNames", ReplyAction="http://tempuri.org/IMobileService/GetServiceNamesResponse")]
        string[] GetServiceNames(string serviceIDs);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetServiceNames", ReplyAction="http://tempuri.org/IMobileService/GetServiceNamesResponse")]
        System.Threading.Tasks.Task<string[]> GetServiceNamesAsync(string serviceIDs);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/FillLocalSchema", ReplyAction="http://tempuri.org/IMobileService/FillLocalSchemaResponse")]
        GenericReturnType FillLocalSchema(string deviceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/FillLocalSchema", ReplyAction="http://tempuri.org/IMobileService/FillLocalSchemaResponse")]
        System.Threading.Tasks.Task<GenericReturnType> FillLocalSchemaAsync(string deviceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/FillLocalSchemaByVersion", ReplyAction="http://tempuri.org/IMobileService/FillLocalSchemaByVersionResponse")]
        GenericReturnType FillLocalSchemaByVersion(string deviceID, string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/FillLocalSchemaByVersion", ReplyAction="http://tempuri.org/IMobileService/FillLocalSchemaByVersionResponse")]
        System.Threading.Tasks.Task<GenericReturnType> FillLocalSchemaByVersionAsync(string deviceID, string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/FillLocalSqliteSchemaByVersion", ReplyAction="http://tempuri.org/IMobileService/FillLocalSqliteSchemaByVersionResponse")]
        GenericReturnType FillLocalSqliteSchemaByVersion(string deviceID, string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/FillLocalSqliteSchemaByVersion", ReplyAction="http://tempuri.org/IMobileService/FillLocalSqliteSchemaByVersionResponse")]
        System.Threading.Tasks.Task<GenericReturnType> FillLocalSqliteSchemaByVersionAsync(string deviceID, string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetPopulateTables", ReplyAction="http://tempuri.org/IMobileService/GetPopulateTablesResponse")]
        GenericReturnType GetPopulateTables(int serviceID, string table);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetPopulateTables", ReplyAction="http://tempuri.org/IMobileService/GetPopulateTablesResponse")]
        System.Threading.Tasks.Task<GenericReturnType> GetPopulateTablesAsync(int serviceID, string table);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetPopulateNEMSISTables", ReplyAction="http://tempuri.org/IMobileService/GetPopulateNEMSISTablesResponse")]
        GenericReturnType GetPopulateNEMSISTables(int serviceID, string table);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetPopulateNEMSISTables", ReplyAction="http://tempuri.org/IMobileService/GetPopulateNEMSISTablesResponse")]
        System.Threading.Tasks.Task<GenericReturnType> GetPopulateNEMSISTablesAsync(int serviceID, string table);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/FillLocalTables", ReplyAction="http://tempuri.org/IMobileService/FillLocalTablesResponse")]
        GenericReturnType FillLocalTables(int serviceID, System.Data.DataTable tables);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/FillLocalTables", ReplyAction="http://tempuri.org/IMobileService/FillLocalTablesResponse")]
        System.Threading.Tasks.Task<GenericReturnType> FillLocalTablesAsync(int serviceID, System.Data.DataTable tables);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/FillLocalTables2", ReplyAction="http://tempuri.org/IMobileService/FillLocalTables2Response")]
        GenericReturnType FillLocalTables2(int serviceID, System.Data.DataTable tables, string deviceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/FillLocalTables2", ReplyAction="http://tempuri.org/IMobileService/FillLocalTables2Response")]
        System.Threading.Tasks.Task<GenericReturnType> FillLocalTables2Async(int serviceID, System.Data.DataTable tables, string deviceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/FillLocalTables3", ReplyAction="http://tempuri.org/IMobileService/FillLocalTables3Response")]
        GenericReturnType FillLocalTables3(int serviceID, System.Data.DataTable tables, string deviceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/FillLocalTables3", ReplyAction="http://tempuri.org/IMobileService/FillLocalTables3Response")]
        System.Threading.Tasks.Task<GenericReturnType> FillLocalTables3Async(int serviceID, System.Data.DataTable tables, string deviceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetDocumentList", ReplyAction="http://tempuri.org/IMobileService/GetDocumentListResponse")]
        GenericReturnType GetDocumentList(int serviceID, string deviceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetDocumentList", ReplyAction="http://tempuri.org/IMobileService/GetDocumentListResponse")]
        System.Threading.Tasks.Task<GenericReturnType> GetDocumentListAsync(int serviceID, string deviceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetDocumentListByParent", ReplyAction="http://tempuri.org/IMobileService/GetDocumentListByParentResponse")]
        GenericReturnType GetDocumentListByParent(int serviceID, string deviceID, int parentID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetDocumentListByParent", ReplyAction="http://tempuri.org/IMobileService/GetDocumentListByParentResponse")]
        System.Threading.Tasks.Task<GenericReturnType> GetDocumentListByParentAsync(int serviceID, string deviceID, int parentID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetDocumentData", ReplyAction="http://tempuri.org/IMobileService/GetDocumentDataResponse")]
        GenericReturnType GetDocumentData(int docID, string deviceID, int serviceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetDocumentData", ReplyAction="http://tempuri.org/IMobileService/GetDocumentDataResponse")]
        System.Threading.Tasks.Task<GenericReturnType> GetDocumentDataAsync(int docID, string deviceID, int serviceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/FinalizeLocalDatabase", ReplyAction="http://tempuri.org/IMobileService/FinalizeLocalDatabaseResponse")]
        GenericReturnType FinalizeLocalDatabase(string deviceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/FinalizeLocalDatabase", ReplyAction="http://tempuri.org/IMobileService/FinalizeLocalDatabaseResponse")]
        System.Threading.Tasks.Task<GenericReturnType> FinalizeLocalDatabaseAsync(string deviceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/RegisterDevice", ReplyAction="http://tempuri.org/IMobileService/RegisterDeviceResponse")]
        GenericReturnType RegisterDevice(string deviceName, string deviceID, int serviceID, int createdBy, string lastOS, string lastVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/RegisterDevice", ReplyAction="http://tempuri.org/IMobileService/RegisterDeviceResponse")]
        System.Threading.Tasks.Task<GenericReturnType> RegisterDeviceAsync(string deviceName, string deviceID, int serviceID, int createdBy, string lastOS, string lastVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetIDFromDevice", ReplyAction="http://tempuri.org/IMobileService/GetIDFromDeviceResponse")]
        int GetIDFromDevice(string deviceID, int serviceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetIDFromDevice", ReplyAction="http://tempuri.org/IMobileService/GetIDFromDeviceResponse")]
        System.Threading.Tasks.Task<int> GetIDFromDeviceAsync(string deviceID, int serviceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/LogFailure", ReplyAction="http://tempuri.org/IMobileService/LogFailureResponse")]
        void LogFailure(string code, string[] messages);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/LogFailure", ReplyAction="http://tempuri.org/IMobileService/LogFailureResponse")]
        System.Threading.Tasks.Task LogFailureAsync(string code, string[] messages);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetPatientDetails", ReplyAction="http://tempuri.org/IMobileService/GetPatientDetailsResponse")]
        GenericReturnType GetPatientDetails(int serviceID, string lname, string fname, System.DateTime dob, string deviceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetPatientDetails", ReplyAction="http://tempuri.org/IMobileService/GetPatientDetailsResponse")]
        System.Threading.Tasks.Task<GenericReturnType> GetPatientDetailsAsync(int serviceID, string lname, string fname, System.DateTime dob, string deviceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetPatientDetails2", ReplyAction="http://tempuri.org/IMobileService/GetPatientDetails2Response")]
        GenericReturnType GetPatientDetails2(int serviceID, string lname, string fname, System.DateTime dob, string ssn, string deviceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetPatientDetails2", ReplyAction="http://tempuri.org/IMobileService/GetPatientDetails2Response")]
        System.Threading.Tasks.Task<GenericReturnType> GetPatientDetails2Async(int serviceID, string lname, string fname, System.DateTime dob, string ssn, string deviceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetPatientInfo", ReplyAction="http://tempuri.org/IMobileService/GetPatientInfoResponse")]
        GenericReturnType GetPatientInfo(int serviceID, int ptid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetPatientInfo", ReplyAction="http://tempuri.org/IMobileService/GetPatientInfoResponse")]
        System.Threading.Tasks.Task<GenericReturnType> GetPatientInfoAsync(int serviceID, int ptid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetPatientInfo2", ReplyAction="http://tempuri.org/IMobileService/GetPatientInfo2Response")]
        GenericReturnType GetPatientInfo2(int serviceID, int ptid, string deviceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetPatientInfo2", ReplyAction="http://tempuri.org/IMobileService/GetPatientInfo2Response")]
        System.Threading.Tasks.Task<GenericReturnType> GetPatientInfo2Async(int serviceID, int ptid, string deviceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/IsSubscriber", ReplyAction="http://tempuri.org/IMobileService/IsSubscriberResponse")]
        int IsSubscriber(int ptid, string dtDisp);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/IsSubscriber", ReplyAction="http://tempuri.org/IMobileService/IsSubscriberResponse")]
        System.Threading.Tasks.Task<int> IsSubscriberAsync(int ptid, string dtDisp);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetPatientDataSet", ReplyAction="http://tempuri.org/IMobileService/GetPatientDataSetResponse")]
        GenericReturnType GetPatientDataSet(int serviceID, int ptid, int userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetPatientDataSet", ReplyAction="http://tempuri.org/IMobileService/GetPatientDataSetResponse")]
        System.Threading.Tasks.Task<GenericReturnType> GetPatientDataSetAsync(int serviceID, int ptid, int userID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetPatientDataSet2", ReplyAction="http://tempuri.org/IMobileService/GetPatientDataSet2Response")]
        GenericReturnType GetPatientDataSet2(int serviceID, int ptid, int userID, string deviceID, string DLLVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetPatientDataSet2", ReplyAction="http://tempuri.org/IMobileService/GetPatientDataSet2Response")]
        System.Threading.Tasks.Task<GenericReturnType> GetPatientDataSet2Async(int serviceID, int ptid, int userID, string deviceID, string DLLVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/UploadChart", ReplyAction="http://tempuri.org/IMobileService/UploadChartResponse")]
        GenericReturnType UploadChart(string chartXML, string deviceID, string sourceVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/UploadChart", ReplyAction="http://tempuri.org/IMobileService/UploadChartResponse")]
        System.Threading.Tasks.Task<GenericReturnType> UploadChartAsync(string chartXML, string deviceID, string sourceVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/UploadChartBySource", ReplyAction="http://tempuri.org/IMobileService/UploadChartBySourceResponse")]
        GenericReturnType UploadChartBySource(string chartXML, string deviceID, string source, string sourceVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/UploadChartBySource", ReplyAction="http://tempuri.org/IMobileService/UploadChartBySourceResponse")]
        System.Threading.Tasks.Task<GenericReturnType> UploadChartBySourceAsync(string chartXML, string deviceID, string source, string sourceVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/FinalizeUpload", ReplyAction="http://tempuri.org/IMobileService/FinalizeUploadResponse")]
        string FinalizeUpload(int serviceID, int webPRID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/FinalizeUpload", ReplyAction="http://tempuri.org/IMobileService/FinalizeUploadResponse")]
        System.Threading.Tasks.Task<string> FinalizeUploadAsync(int serviceID, int webPRID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/FinalizeUpload64", ReplyAction="http://tempuri.org/IMobileService/FinalizeUpload64Response")]
        string FinalizeUpload64(int serviceID, ulong webPRID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/FinalizeUpload64", ReplyAction="http://tempuri.org/IMobileService/FinalizeUpload64Response")]
        System.Threading.Tasks.Task<string> FinalizeUpload64Async(int serviceID, ulong webPRID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/TimeTest", ReplyAction="http://tempuri.org/IMobileService/TimeTestResponse")]
        string TimeTest(string timestamp);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/TimeTest", ReplyAction="http://tempuri.org/IMobileService/TimeTestResponse")]
        System.Threading.Tasks.Task<string> TimeTestAsync(string timestamp);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/UploadChartImageBin", ReplyAction="http://tempuri.org/IMobileService/UploadChartImageBinResponse")]
        UploadChartImageBinResponse UploadChartImageBin(FileTransferRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/UploadChartImageBin", ReplyAction="http://tempuri.org/IMobileService/UploadChartImageBinResponse")]
        System.Threading.Tasks.Task<UploadChartImageBinResponse> UploadChartImageBinAsync(FileTransferRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/UploadChartImageBin64", ReplyAction="http://tempuri.org/IMobileService/UploadChartImageBin64Response")]
        UploadChartImageBin64Response UploadChartImageBin64(FileTransferRequest64 request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/UploadChartImageBin64", ReplyAction="http://tempuri.org/IMobileService/UploadChartImageBin64Response")]
        System.Threading.Tasks.Task<UploadChartImageBin64Response> UploadChartImageBin64Async(FileTransferRequest64 request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/UpdateDeviceStatus", ReplyAction="http://tempuri.org/IMobileService/UpdateDeviceStatusResponse")]
        void UpdateDeviceStatus(string deviceID, int serviceID, string version, int userID, int numCharts, string OS, string lastLogoutTime, string lastLoginTime);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/UpdateDeviceStatus", ReplyAction="http://tempuri.org/IMobileService/UpdateDeviceStatusResponse")]
        System.Threading.Tasks.Task UpdateDeviceStatusAsync(string deviceID, int serviceID, string version, int userID, int numCharts, string OS, string lastLogoutTime, string lastLoginTime);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/StartConfigurationUpdates", ReplyAction="http://tempuri.org/IMobileService/StartConfigurationUpdatesResponse")]
        GenericReturnType StartConfigurationUpdates(string deviceID, int serviceID, string nextScript, string timestamp);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/StartConfigurationUpdates", ReplyAction="http://tempuri.org/IMobileService/StartConfigurationUpdatesResponse")]
        System.Threading.Tasks.Task<GenericReturnType> StartConfigurationUpdatesAsync(string deviceID, int serviceID, string nextScript, string timestamp);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/StartSqliteConfigurationUpdates", ReplyAction="http://tempuri.org/IMobileService/StartSqliteConfigurationUpdatesResponse")]
        GenericReturnType StartSqliteConfigurationUpdates(string deviceID, int serviceID, string nextScript, string timestamp);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/StartSqliteConfigurationUpdates", ReplyAction="http://tempuri.org/IMobileService/StartSqliteConfigurationUpdatesResponse")]
        System.Threading.Tasks.Task<GenericReturnType> StartSqliteConfigurationUpdatesAsync(string deviceID, int serviceID, string nextScript, string timestamp);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/ContinueConfigurationUpdates", ReplyAction="http://tempuri.org/IMobileService/ContinueConfigurationUpdatesResponse")]
        GenericReturnType ContinueConfigurationUpdates(string deviceID, int serviceID, string timestamp);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/ContinueConfigurationUpdates", ReplyAction="http://tempuri.org/IMobileService/ContinueConfigurationUpdatesResponse")]
        System.Threading.Tasks.Task<GenericReturnType> ContinueConfigurationUpdatesAsync(string deviceID, int serviceID, string timestamp);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/ContinueConfigurationUpdates2", ReplyAction="http://tempuri.org/IMobileService/ContinueConfigurationUpdates2Response")]
        GenericReturnType ContinueConfigurationUpdates2(string deviceID, int serviceID, string timestamp, string clientVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/ContinueConfigurationUpdates2", ReplyAction="http://tempuri.org/IMobileService/ContinueConfigurationUpdates2Response")]
        System.Threading.Tasks.Task<GenericReturnType> ContinueConfigurationUpdates2Async(string deviceID, int serviceID, string timestamp, string clientVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/SubmitSupportTicket", ReplyAction="http://tempuri.org/IMobileService/SubmitSupportTicketResponse")]
        GenericReturnType SubmitSupportTicket(System.Data.DataTable dtSupportInfo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/SubmitSupportTicket", ReplyAction="http://tempuri.org/IMobileService/SubmitSupportTicketResponse")]
        System.Threading.Tasks.Task<GenericReturnType> SubmitSupportTicketAsync(System.Data.DataTable dtSupportInfo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/SubmitSupportTicket2", ReplyAction="http://tempuri.org/IMobileService/SubmitSupportTicket2Response")]
        GenericReturnType SubmitSupportTicket2(System.Data.DataTable dtSupportInfo, string deviceName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/SubmitSupportTicket2", ReplyAction="http://tempuri.org/IMobileService/SubmitSupportTicket2Response")]
        System.Threading.Tasks.Task<GenericReturnType> SubmitSupportTicket2Async(System.Data.DataTable dtSupportInfo, string deviceName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetCensusTract", ReplyAction="http://tempuri.org/IMobileService/GetCensusTractResponse")]
        GenericReturnType GetCensusTract(string address1, string address2, string city, string state, string zip);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetCensusTract", ReplyAction="http://tempuri.org/IMobileService/GetCensusTractResponse")]
        System.Threading.Tasks.Task<GenericReturnType> GetCensusTractAsync(string address1, string address2, string city, string state, string zip);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/SpeedTest", ReplyAction="http://tempuri.org/IMobileService/SpeedTestResponse")]
        double SpeedTest(string xml);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/SpeedTest", ReplyAction="http://tempuri.org/IMobileService/SpeedTestResponse")]
        System.Threading.Tasks.Task<double> SpeedTestAsync(string xml);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/AttachFileToSupportTicket", ReplyAction="http://tempuri.org/IMobileService/AttachSupportDocResponse")]
        bool AttachSupportDoc(int ticket_id, byte[] newfile, string filename);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/AttachFileToSupportTicket", ReplyAction="http://tempuri.org/IMobileService/AttachSupportDocResponse")]
        System.Threading.Tasks.Task<bool> AttachSupportDocAsync(int ticket_id, byte[] newfile, string filename);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetMobileAutomaticUpdateConfig", ReplyAction="http://tempuri.org/IMobileService/GetMobileAutomaticUpdateConfigResponse")]
        string GetMobileAutomaticUpdateConfig(int serviceId, System.Version version, string bitVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetMobileAutomaticUpdateConfig", ReplyAction="http://tempuri.org/IMobileService/GetMobileAutomaticUpdateConfigResponse")]
        System.Threading.Tasks.Task<string> GetMobileAutomaticUpdateConfigAsync(int serviceId, System.Version version, string bitVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetMobileExportDataPath", ReplyAction="http://tempuri.org/IMobileService/GetMobileExportDataPathResponse")]
        string GetMobileExportDataPath(System.Version version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetMobileExportDataPath", ReplyAction="http://tempuri.org/IMobileService/GetMobileExportDataPathResponse")]
        System.Threading.Tasks.Task<string> GetMobileExportDataPathAsync(System.Version version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetNemsisExportBinariesData", ReplyAction="http://tempuri.org/IMobileService/GetNemsisExportBinariesDataResponse")]
        System.Data.DataTable GetNemsisExportBinariesData(System.Version version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetNemsisExportBinariesData", ReplyAction="http://tempuri.org/IMobileService/GetNemsisExportBinariesDataResponse")]
        System.Threading.Tasks.Task<System.Data.DataTable> GetNemsisExportBinariesDataAsync(System.Version version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetNemsisFieldMeta", ReplyAction="http://tempuri.org/IMobileService/GetNemsisFieldMetaResponse")]
        System.Data.DataTable GetNemsisFieldMeta();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetNemsisFieldMeta", ReplyAction="http://tempuri.org/IMobileService/GetNemsisFieldMetaResponse")]
        System.Threading.Tasks.Task<System.Data.DataTable> GetNemsisFieldMetaAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetStateData", ReplyAction="http://tempuri.org/IMobileService/GetStateDataResponse")]
        System.Data.DataTable GetStateData(System.Version version, string dataSet);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetStateData", ReplyAction="http://tempuri.org/IMobileService/GetStateDataResponse")]
        System.Threading.Tasks.Task<System.Data.DataTable> GetStateDataAsync(System.Version version, string dataSet);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetNemsisValidationEnabled", ReplyAction="http://tempuri.org/IMobileService/GetNemsisValidationEnabledResponse")]
        bool GetNemsisValidationEnabled(int serviceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetNemsisValidationEnabled", ReplyAction="http://tempuri.org/IMobileService/GetNemsisValidationEnabledResponse")]
        System.Threading.Tasks.Task<bool> GetNemsisValidationEnabledAsync(int serviceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetNemsisExportValidationData", ReplyAction="http://tempuri.org/IMobileService/GetNemsisExportValidationDataResponse")]
        System.Data.DataTable GetNemsisExportValidationData(System.Version version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetNemsisExportValidationData", ReplyAction="http://tempuri.org/IMobileService/GetNemsisExportValidationDataResponse")]
        System.Threading.Tasks.Task<System.Data.DataTable> GetNemsisExportValidationDataAsync(System.Version version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetPRCustomResultId", ReplyAction="http://tempuri.org/IMobileService/GetPRCustomResultIdResponse")]
        decimal GetPRCustomResultId();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetPRCustomResultId", ReplyAction="http://tempuri.org/IMobileService/GetPRCustomResultIdResponse")]
        System.Threading.Tasks.Task<decimal> GetPRCustomResultIdAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/CloseChart", ReplyAction="http://tempuri.org/IMobileService/CloseChartResponse")]
        GenericReturnType CloseChart(string username, byte[] password, long prid, long serviceId, string deviceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/CloseChart", ReplyAction="http://tempuri.org/IMobileService/CloseChartResponse")]
        System.Threading.Tasks.Task<GenericReturnType> CloseChartAsync(string username, byte[] password, long prid, long serviceId, string deviceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/ConfigurationUpdatesTablet", ReplyAction="http://tempuri.org/IMobileService/ConfigurationUpdatesTabletResponse")]
        GenericReturnType ConfigurationUpdatesTablet(string username, string password, string timestamp, int serviceID, string lastTable);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/ConfigurationUpdatesTablet", ReplyAction="http://tempuri.org/IMobileService/ConfigurationUpdatesTabletResponse")]
        System.Threading.Tasks.Task<GenericReturnType> ConfigurationUpdatesTabletAsync(string username, string password, string timestamp, int serviceID, string lastTable);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/ConfigurationUserUpdatesTablet", ReplyAction="http://tempuri.org/IMobileService/ConfigurationUserUpdatesTabletResponse")]
        GenericReturnType ConfigurationUserUpdatesTablet(string username, string password, string timestamp);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/ConfigurationUserUpdatesTablet", ReplyAction="http://tempuri.org/IMobileService/ConfigurationUserUpdatesTabletResponse")]
        System.Threading.Tasks.Task<GenericReturnType> ConfigurationUserUpdatesTabletAsync(string username, string password, string timestamp);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/UploadChartTabletTest", ReplyAction="http://tempuri.org/IMobileService/UploadChartTabletTestResponse")]
        string UploadChartTabletTest(string chartXML, string deviceID, string source, string sourceVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/UploadChartTabletTest", ReplyAction="http://tempuri.org/IMobileService/UploadChartTabletTestResponse")]
        System.Threading.Tasks.Task<string> UploadChartTabletTestAsync(string chartXML, string deviceID, string source, string sourceVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/SubmitTicketTablet", ReplyAction="http://tempuri.org/IMobileService/SubmitTicketTabletResponse")]
        string SubmitTicketTablet(string username, string password, string SupportRequest);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/SubmitTicketTablet", ReplyAction="http://tempuri.org/IMobileService/SubmitTicketTabletResponse")]
        System.Threading.Tasks.Task<string> SubmitTicketTabletAsync(string username, string password, string SupportRequest);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/SubmitErrorTablet", ReplyAction="http://tempuri.org/IMobileService/SubmitErrorTabletResponse")]
        string SubmitErrorTablet(string username, string password, int serviceID, int userID, string XMLData, string errorMessage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/SubmitErrorTablet", ReplyAction="http://tempuri.org/IMobileService/SubmitErrorTabletResponse")]
        System.Threading.Tasks.Task<string> SubmitErrorTabletAsync(string username, string password, int serviceID, int userID, string XMLData, string errorMessage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetCAD_Summary", ReplyAction="http://tempuri.org/IMobileService/GetCAD_SummaryResponse")]
        GenericReturnType GetCAD_Summary(int ServiceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetCAD_Summary", ReplyAction="http://tempuri.org/IMobileService/GetCAD_SummaryResponse")]
        System.Threading.Tasks.Task<GenericReturnType> GetCAD_SummaryAsync(int ServiceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetCAD_Tablet", ReplyAction="http://tempuri.org/IMobileService/GetCAD_TabletResponse")]
        GenericReturnType GetCAD_Tablet(string username, string password, int ServiceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetCAD_Tablet", ReplyAction="http://tempuri.org/IMobileService/GetCAD_TabletResponse")]
        System.Threading.Tasks.Task<GenericReturnType> GetCAD_TabletAsync(string username, string password, int ServiceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetCAD_TabletS", ReplyAction="http://tempuri.org/IMobileService/GetCAD_TabletSResponse")]
        string GetCAD_TabletS(string username, string password, int ServiceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetCAD_TabletS", ReplyAction="http://tempuri.org/IMobileService/GetCAD_TabletSResponse")]
        System.Threading.Tasks.Task<string> GetCAD_TabletSAsync(string username, string password, int ServiceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetCAD_Mobile", ReplyAction="http://tempuri.org/IMobileService/GetCAD_MobileResponse")]
        GenericReturnType GetCAD_Mobile(string deviceID, int ServiceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetCAD_Mobile", ReplyAction="http://tempuri.org/IMobileService/GetCAD_MobileResponse")]
        System.Threading.Tasks.Task<GenericReturnType> GetCAD_MobileAsync(string deviceID, int ServiceID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetCAD_Row", ReplyAction="http://tempuri.org/IMobileService/GetCAD_RowResponse")]
        GenericReturnType GetCAD_Row(string deviceID, int serviceID, string dispID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetCAD_Row", ReplyAction="http://tempuri.org/IMobileService/GetCAD_RowResponse")]
        System.Threading.Tasks.Task<GenericReturnType> GetCAD_RowAsync(string deviceID, int serviceID, string dispID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetCAD_TSModified", ReplyAction="http://tempuri.org/IMobileService/GetCAD_TSModifiedResponse")]
        GenericReturnType GetCAD_TSModified(string deviceID, int serviceID, string dispID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMobileService/GetCAD_TSModified", ReplyAction="http://tempuri.org/IMobileService/GetCAD_TSModifiedResponse")]
        System.Threading.Tasks.Task<GenericReturnType> GetCAD_TSModifiedAsync(string deviceID, int serviceID, string dispID);
    }
}
