/*
 * Wraps calls from a mobile client to remote gateway services for patient lookups, chart upload,
 * close and finalize, device status, support tickets, CAD data and document lists. Most methods
 * build a request object and create a gateway service from a controller, passing the shared
 * Communications credentials. They send the request and dispose the service through a using block.
 * Failures are rethrown as ComConfigurationException or Exception. FillLocalSqliteSchemaByVersion
 * instead uses a WCF client from the factory, and each such client gets an EndpointBehavior built
 * from a token, the username and a password. Tokens live in a static TokenData shared by all
 * instances. GetToken refreshes it within two minutes of expiry, and the schema call retries once
 * after a 401.
 */
using System;
using System.Data;
using System.Globalization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using System.Xml.Linq;
using obsaNix;
using pelsaZo.Common.Logger;
using pelsaZo.emsWebApi.gateway;
using pelsaZo.emsWebApi.gateway.DTO;
using pelsaZo.emsWebApi.gateway.Requests;

namespace meldaRel
{
    public class MobileServerService
    {
        /// <summary>
        /// Endpoint configuration name handed to the factory whenever
        /// CreateMobileServiceClientWithHeaders builds a client.
        /// </summary>
        private readonly string _endpointConfigurationName;
        /// <summary>
        /// Service account name used by GenerateNewToken to log in and placed in every
        /// EndpointBehavior, Okta or not.
        /// </summary>
        private readonly string _username;
        /// <summary>
        /// Service account password used by GenerateNewToken and, when Okta is off, given to
        /// EndpointBehavior; with Okta on the literal "NoPassword" is sent instead.
        /// </summary>
        private readonly string _spassword;

        /// <summary>
        /// Builds WCF clients: endpoint-configured ones for the schema call and token-endpoint ones
        /// for GenerateNewToken.
        /// </summary>
        private readonly IMobileServiceClientFactory mobileServiceClientFactory;

        /// <summary>
        /// Source of gateway services for the chart, patient, device, support and document methods;
        /// the GetCAD_ methods use the controller passed as their own argument, not this field.
        /// </summary>
        private readonly IGatewayController _gatewayController;

        /// <summary>
        /// Stores its arguments without checks, so a null factory or controller only fails when a
        /// method first uses it.
        /// </summary>
        internal MobileServerService(string endpointConfigurationName, string username, string spassword,
            IMobileServiceClientFactory mobileServiceClientFactory, IGatewayController gatewayController)
        {
            _endpointConfigurationName = endpointConfigurationName;
            _username = username;
            _spassword = spassword;
            this.mobileServiceClientFactory = mobileServiceClientFactory;
            _gatewayController = gatewayController;
        }

        /// <summary>
        /// The caller's username and password go into the request body, while the gateway itself is
        /// created from Communications.UserCredentials. Unlike most methods here, a failure is
        /// rethrown with a fixed message that keeps the original exception as its inner exception.
        /// </summary>
        internal GenericReturnType CloseChart(string username, string password, long prid, long serviceId,
            string deviceId)
        {
            try
            {
                // The using block disposes the gateway after the call returns or throws, so each
                // call works on a fresh service instance; the other gateway methods follow the
                // same pattern.
                using (var gateway =
                    _gatewayController.CreateChartService(Communications.UserCredentials,
                        Communications.OktaOnlineAuthenticationService))
                {
                    var request = new CloseChartRequest
                    {
                        Username = username,
                        Password = password,
                        Prid = prid,
                        ServiceId = serviceId,
                        DeviceId = deviceId
                    };
                    return gateway.CloseChart(request);
                }

            }
            catch (Exception exception)
            {
                throw new ComConfigurationException(
                    "Uploading the chart was unsuccessful, please retry or contact support.", exception);
            }
        }

        /// <summary>
        /// Searches by name; dob and ssn are optional and go into the request as null when not
        /// given.
        /// </summary>
        internal GenericReturnType GetPatientDetails2(string lname, string fname, DateTime? dob, int serviceId,
            string deviceId, string ssn = null)
        {
            try
            {
                using (var gateway =
                    _gatewayController.CreatePatientService(Communications.UserCredentials,
                        Communications.OktaOnlineAuthenticationService))
                {
                    var request = new GetPatientDetails2Request
                    {
                        LastName = lname,
                        FirstName = fname,
                        DOB = dob,
                        SSN = ssn,
                        ServiceId = serviceId,
                        DeviceId = deviceId
                    };
                    return gateway.GetPatientDetails2(request);
                }

            }
            catch (Exception exception)
            {
                // Only the message is carried over, so the original exception type and stack trace
                // are lost and the caller sees every failure as ComConfigurationException.
                throw new ComConfigurationException(exception.Message);
            }
        }

        /// <summary>
        /// Fetches a patient record by patient id for the given service and device.
        /// </summary>
        internal GenericReturnType GetPatientInfo2(int serviceID, int ptid, string deviceID)
        {
            try
            {
                using (var gateway =
                    _gatewayController.CreatePatientService(Communications.UserCredentials,
                        Communications.OktaOnlineAuthenticationService))
                {
                    var request = new GetPatientInfo2Request
                    {
                        ServiceId = serviceID,
                        PatientId = ptid,
                        DeviceId = deviceID
                    };
                    return gateway.GetPatientInfo2(request);
                }
            }
            catch (Exception exception)
            {
                throw new ComConfigurationException(exception.Message);
            }
        }

        /// <summary>
        /// DLLversion defaults to an empty string, and that value is sent as it is rather than
        /// omitted.
        /// </summary>
        internal GenericReturnType GetPatientDataSet2(int serviceID, int ptid, int userID, string deviceID,
            string DLLversion = "")
        {
            try
            {
                using (var gateway =
                    _gatewayController.CreatePatientService(Communications.UserCredentials,
                        Communications.OktaOnlineAuthenticationService))
                {
                    var request = new GetPatientDataSet2Request
                    {
                        ServiceId = serviceID,
                        PatientId = ptid,
                        UserId = userID,
                        DeviceId = deviceID,
                        DLLVersion = DLLversion
                    };
                    return gateway.GetPatientDataSet2(request);
                }
            }
            catch (System.Web.Http.HttpResponseException ex)
            {
                // HTTP response failures and task cancellations leave with their own types, so
                // callers can tell them apart; only other exception types are turned into
                // ComConfigurationException below.
                throw ex;
            }
            catch (TaskCanceledException tex)
            {
                throw tex;
            }
            catch (Exception exception)
            {
                throw new ComConfigurationException(exception.Message);
            }
        }

        /// <summary>
        /// The dispatch time is passed on as a string without parsing, and the gateway's int result
        /// is returned unchanged.
        /// </summary>
        internal int IsSubscriber(int patientId, string dispatchDateTime, int serviceId)
        {
            try
            {
                using (var gateway =
                    _gatewayController.CreatePatientService(Communications.UserCredentials,
                        Communications.OktaOnlineAuthenticationService))
                {
                    var request = new IsSubscriberRequest
                    {
                        PatientId = patientId,
                        DispatchDateTime = dispatchDateTime,
                        ServiceId = serviceId
                    };
                    return gateway.IsSubscriber(request);
                }
            }
            catch (Exception exception)
            {
                throw new ComConfigurationException(exception.Message);
            }
        }

        /// <summary>
        /// Called once with the cached token and, if the server answers with status 401, once more
        /// with a freshly generated one. Any other nonzero status throws. Client creation sits
        /// outside the try, so a failure while building the client or fetching its first token
        /// escapes without being wrapped.
        /// </summary>
        internal MobileServer.GenericReturnType FillLocalSqliteSchemaByVersion(string deviceID,
            string sourceVersion = "4.0")
        {
            var client = CreateMobileServiceClientWithHeaders();
            try
            {
                ((ICommunicationObject)client).Open();
                // The result carries its own StatusCode, and 0 means success; transport failures
                // arrive as exceptions instead.
                var result = client.FillLocalSqliteSchemaByVersion(deviceID, sourceVersion);

                //sometimes token gets expired we need to generate new one.
                if (result.StatusCode == (int)System.Net.HttpStatusCode.Unauthorized)
                {
                    // The new token is cached and sent by a new client, whose header carries it.
                    TokenData = GenerateNewToken();
                    ((ICommunicationObject)client).Close();
                    // The retry happens only once, and a second 401 falls through to the status
                    // check below and throws.
                    client = CreateMobileServiceClientWithHeaders();
                    ((ICommunicationObject)client).Open();

                    result = client.FillLocalSqliteSchemaByVersion(deviceID, sourceVersion);
                }

                // The exception thrown here is caught by the catch below, which aborts the
                // still-open client and rewraps the same message.
                if (result.StatusCode != 0)
                {
                    throw new ComConfigurationException(result.StatusMessage);
                }
                ((ICommunicationObject)client).Close();

                return result;
            }
            catch (Exception exception)
            {
                // Abort tears the channel down at once and also works on a faulted channel, where
                // Close would throw.
                client.Abort();
                throw new ComConfigurationException(exception.Message);
            }
        }

        /// <summary>
        /// sourceVersion defaults to "3.0" here, while the schema call defaults to "4.0". The
        /// request expects serviceId as a string, so the int is converted with ToString.
        /// </summary>
        internal GenericReturnType UploadChart(string chartXML, string deviceID, int serviceId,
            string sourceVersion = "3.0")
        {
            try
            {
                using (var gateway =
                    _gatewayController.CreateChartService(Communications.UserCredentials,
                        Communications.OktaOnlineAuthenticationService))
                {
                    var request = new UploadChartRequest
                    {
                        ChartXml = chartXML,
                        DeviceId = deviceID,
                        SourceVersion = sourceVersion,
                        ServiceId = serviceId.ToString()
                    };
                    return gateway.UploadChart(request);
                }
            }
            catch (Exception exception)
            {
                throw new ComConfigurationException(exception.Message);
            }
        }

        /// <summary>
        /// Returns nothing, so a failed finalize can only be noticed through the exception.
        /// </summary>
        internal void Finalize(int serviceId, ulong webPrid)
        {
            try
            {
                using (var gateway =
                    _gatewayController.CreateChartService(Communications.UserCredentials,
                        Communications.OktaOnlineAuthenticationService))
                {
                    var request = new FinalizeChartRequest
                    {
                        ServiceId = serviceId,
                        WebPrid = webPrid
                    };
                    gateway.Finalize(request);
                }
            }
            catch (Exception exception)
            {
                throw new ComConfigurationException(exception.Message);
            }
        }

        /// <summary>
        /// Sets or clears the partial-chart flag for the chart identified by webPrid.
        /// </summary>
        internal void SetPartialChartStatus(int serviceId, long webPrid, bool isPartialChart)
        {
            try
            {
                using (var gateway =
                    _gatewayController.CreateChartService(Communications.UserCredentials,
                        Communications.OktaOnlineAuthenticationService))
                {
                    var request = new SetPartialChartStatusRequest
                    {
                        WebPrid = webPrid,
                        IsPartialChart = isPartialChart,
                        ServiceId = serviceId
                    };
                    gateway.SetPartialChartStatus(request);
                }
            }
            catch (Exception exception)
            {
                throw new ComConfigurationException(exception.Message);
            }
        }

        /// <summary>
        /// There is no try/catch here, so errors from gateway creation, encoding or the call reach
        /// the caller with their original types.
        /// </summary>
        internal void UploadChartImageBin64(int serviceId, string UTCOffSet64, string deviceID64,
            string imageColumnName64, ulong newPRID64, ulong origPRID64, DataTable tableData64, byte[] Data64)
        {
            using (var gateway =
                    _gatewayController.CreateChartService(Communications.UserCredentials, Communications.OktaOnlineAuthenticationService))
            {
                // Three bytes encode to four Base64 characters, so the string is about a third
                // longer than the data. A null array makes Convert.ToBase64String throw
                // ArgumentNullException before any request is built.
                string strData64 = Convert.ToBase64String(Data64);
                var request = new UploadChartImageBin64Request
                {
                    ServiceId = serviceId,
                    UtcOffSet64 = UTCOffSet64,
                    DeviceId = deviceID64,
                    ImageColumnName64 = imageColumnName64,
                    NewPrid64 = newPRID64,
                    OrigPrid64 = origPRID64,
                    TableData64 = tableData64,
                    Data64 = strData64
                };
                gateway.UploadChartImageBin64(request);
            }
        }

        internal void UpdateDeviceStatus(string deviceID, int serviceID, string version, int userID, int numCharts,
            string OS, string lastLogoutTime, string lastLoginTime)
        {
            try
            {
                using (var gateway =
                    _gatewayController.CreateDeviceService(Communications.UserCredentials,
                        Communications.OktaOnlineAuthenticationService))
                {
                    // A blank logout time, meaning null, empty or whitespace only, is replaced so
                    // the request never carries an empty value there; the login time is passed on
                    // as given.
                    if (string.IsNullOrWhiteSpace(lastLogoutTime))
                    {
                        // Uses the local clock. Since no culture is passed, each "/" in the format
                        // becomes the current culture's date separator.
                        lastLogoutTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm");
                        LogManager.GetLogger(LogType.FileLog).Warn(
                            "UpdateDeviceStatus is missing a lastLoginTime, setting the time to now.");
                    }

                    var request = new UpdateDeviceStatusRequest
                    {
                        DeviceId = deviceID,
                        ServiceId = serviceID,
                        Version = version,
                        UserID = userID,
                        NumCharts = numCharts,
                        OS = OS,
                        LastLogoutTime = lastLogoutTime,
                        LastLoginTime = lastLoginTime
                    };
                    gateway.UpdateDeviceStatus(request);
                }
            }
            catch (Exception exception)
            {
                throw new ComConfigurationException(exception.Message);
            }
        }

        /// <summary>
        /// The support service is created and used inline, not in a using block. StatusCode is a
        /// string compared with "0", and the throw for a nonzero status is caught below and
        /// rewrapped with the same message.
        /// </summary>
        internal SubmitSupportTicketResponse SubmitSupportTicket(SubmitSupportTicketRequest request)
        {
            try
            {
                var response = _gatewayController.CreateSupportService(Communications.UserCredentials, Communications.OktaOnlineAuthenticationService).SubmitSupportTicket(request);

                if (response.StatusCode != "0")
                {
                    throw new ComConfigurationException(response.StatusMessage);
                }

                return response;
            }
            catch (Exception exception)
            {
                throw new ComConfigurationException(exception.Message);
            }
        }

        /// <summary>
        /// No status check is made, so the response is returned whatever status it reports; only
        /// thrown exceptions are wrapped, with the original kept as inner exception.
        /// </summary>
        internal AttachFileToSupportTicketResponse AttachFileToSupportTicket(
            AttachFileToSupportTicketRequest attachFileToSupportTicketRequest)
        {
            try
            {
                return _gatewayController.CreateSupportService(Communications.UserCredentials, Communications.OktaOnlineAuthenticationService).AttachFileToSupportTicket(attachFileToSupportTicketRequest);
            }
            catch (Exception exception)
            {
                throw new ComConfigurationException("AttachFileToSupportTicket has failed", exception);
            }
        }

        /// <summary>
        /// The serviceID check runs before the try, so it throws ComConfigurationException
        /// directly. Gateway failures become a plain Exception with the original kept as inner
        /// exception.
        /// </summary>
        internal GenericReturnType GetCAD_Summary(int serviceID,
            pelsaZo.emsWebApi.gateway.IGatewayController gatewayController)
        {
            if (serviceID <= 0)
                throw new ComConfigurationException("ServiceID must be greater than 0");

            try
            {
                using (var gateway = gatewayController.CreateCADService(Communications.UserCredentials, Communications.OktaOnlineAuthenticationService))
                {
                    var request = new GetCADSummaryRequest
                    {
                        ServiceId = serviceID
                    };
                    return gateway.GetCADSummary(request);
                }
            }
            catch (Exception exception)
            {
                throw new Exception("GetCAD_Summary threw an exception.", exception);
            }
        }

        /// <summary>
        /// There is no serviceID check here, and failures become ComConfigurationException with
        /// only the message kept.
        /// </summary>
        internal GenericReturnType GetCAD_Mobile(string deviceID, int serviceID,
            pelsaZo.emsWebApi.gateway.IGatewayController gatewayController)
        {
            try
            {
                using (var gateway =
                    gatewayController.CreateCADService(Communications.UserCredentials, Communications.OktaOnlineAuthenticationService))
                {
                    var request = new GetCADMobileRequest
                    {
                        ServiceId = serviceID,
                        DeviceId = deviceID
                    };
                    return gateway.GetCADMobile(request);
                }
            }
            catch (Exception exception)
            {
                throw new ComConfigurationException(exception.Message);
            }
        }

        /// <summary>
        /// There is no argument check here, and failures become a plain Exception that keeps the
        /// original as inner exception.
        /// </summary>
        internal GenericReturnType GetCAD_Row(string deviceID, int serviceID, string dispID,
            pelsaZo.emsWebApi.gateway.IGatewayController gatewayController)
        {
            try
            {
                using (var gateway =
                    gatewayController.CreateCADService(Communications.UserCredentials, Communications.OktaOnlineAuthenticationService))
                {
                    var request = new GetCADRowRequest
                    {
                        ServiceId = serviceID,
                        DispatchId = dispID,
                        DeviceId = deviceID
                    };
                    return gateway.GetCADRow(request);
                }
            }
            catch (Exception exception)
            {
                throw new Exception("GetCAD_Row threw an exception.", exception);
            }
        }

        /// <summary>
        /// The device id is sent in the request's DeviceName field, not a DeviceId field.
        /// </summary>
        internal GenericReturnType GetCAD_TSModified(string deviceID, int serviceID, string dispID,
            pelsaZo.emsWebApi.gateway.IGatewayController gatewayController)
        {
            if (serviceID <= 0)
                throw new ComConfigurationException("ServiceID must be greater than 0");

            try
            {
                using (var gateway =
                    gatewayController.CreateCADService(Communications.UserCredentials, Communications.OktaOnlineAuthenticationService))
                {
                    var request = new GetCADTsModified_Request
                    {
                        ServiceId = serviceID,
                        DeviceName = deviceID,
                        DispId = dispID
                    };
                    return gateway.GetCADTsModified(request);
                }
            }
            catch (Exception exception)
            {
                throw new Exception("GetCAD_TSModified threw an exception.", exception);
            }
        }

        /// <summary>
        /// The checks run in order and the first one that fails throws. For example, serviceID 0
        /// with a blank deviceID reports the ServiceID message. The document service is created
        /// without credential arguments, unlike the other services.
        /// </summary>
        internal GenericReturnType GetDocumentList(string deviceID, int serviceID)
        {
            if (serviceID <= 0)
                throw new ComConfigurationException("ServiceID must be greater than 0");

            if (string.IsNullOrWhiteSpace(deviceID))
                throw new ComConfigurationException("deviceID cannot be null");

            try
            {
                using (var gateway =
                    _gatewayController.CreateDocumentService())
                {
                    var request = new GetDocumentListRequest
                    {
                        ServiceId = serviceID,
                        DeviceId = deviceID 
                    };
                    return gateway.GetDocumentList(request);
                }
            }
            catch (Exception exception)
            {
                throw new Exception("GetDocumentList threw an exception.", exception);
            }
        }

        /// <summary>
        /// Adds a parentID check after the serviceID and deviceID checks. All three run before the
        /// try, so their ComConfigurationException is not wrapped.
        /// </summary>
        internal GenericReturnType GetDocumentListByParent(string deviceID, int serviceID, int parentID)
        {
            if (serviceID <= 0)
                throw new ComConfigurationException("ServiceID must be greater than 0");

            if (string.IsNullOrWhiteSpace(deviceID))
                throw new ComConfigurationException("deviceID cannot be null");

            if (parentID <= 0)
                throw new ComConfigurationException("parentID must be greater than 0");

            try
            {
                using (var gateway =
                    _gatewayController.CreateDocumentService())
                {
                    var request = new GetDocumentListByParentRequest
                    {
                        ServiceId = serviceID,
                        DeviceId = deviceID,
                        ParentId = parentID
                    };
                    return gateway.GetDocumentListByParent(request);
                }
            }
            catch (Exception exception)
            {
                throw new Exception("GetDocumentListByParent threw an exception.", exception);
            }
        }

        /// <summary>
        /// Validates serviceID, then deviceID, then docID, and a zero or negative docID is rejected
        /// before any service is created.
        /// </summary>
        internal GenericReturnType GetDocumentData(int docID, string deviceID, int serviceID)
        {
            if (serviceID <= 0)
                throw new ComConfigurationException("ServiceID must be greater than 0");

            if (string.IsNullOrWhiteSpace(deviceID))
                throw new ComConfigurationException("deviceID cannot be null");

            if (docID <= 0)
                throw new ComConfigurationException("docID must be greater than 0");

            try
            {
                using (var gateway =
                    _gatewayController.CreateDocumentService())
                {
                    var request = new GetDocumentDataRequest
                    {
                        DocId = docID,
                        ServiceId = serviceID,
                        DeviceId = deviceID 
                    };
                    return gateway.GetDocumentData(request);
                }
            }
            catch (Exception exception)
            {
                throw new Exception("GetDocumentData threw an exception.", exception);
            }
        }

        /// <summary>
        /// Builds a client for the configured endpoint and attaches exactly one EndpointBehavior.
        /// If the behavior collection is null, the client is returned without one.
        /// </summary>
        internal IMobileServiceClient CreateMobileServiceClientWithHeaders()
        {
            var client = mobileServiceClientFactory.CreateMobileServiceClient(_endpointConfigurationName);

            // The Contains check by type keeps a second EndpointBehavior from being added if the
            // factory's client already has one.
            if (!EndpointBehaviorsIsNull(client) && !client.Endpoint.EndpointBehaviors.Contains(typeof(EndpointBehavior)))
            {
                // With Okta on, the credentials' own token is used and GetToken is not called, so
                // TokenData is neither read nor refreshed on this path. A null UserCredentials
                // counts as Okta off.
                if (Communications.UserCredentials?.IsOktaEnabled ?? false)
                    client.Endpoint.EndpointBehaviors.Add(new EndpointBehavior(Communications.UserCredentials.Token, _username, "NoPassword"));
                else
                    client.Endpoint.EndpointBehaviors.Add(new EndpointBehavior(GetToken(), _username, _spassword));
            }
            return client;
        }

        /// <summary>
        /// True when the client, its Endpoint or the behavior collection is null; the
        /// null-conditional chain avoids a NullReferenceException.
        /// </summary>
        private bool EndpointBehaviorsIsNull(IMobileServiceClient client)
        {
            return client?.Endpoint?.EndpointBehaviors == null;
        }

        /// <summary>
        /// Static, so one cached token is shared by every instance. It stays null until GetToken or
        /// the 401 retry first stores a token.
        /// </summary>
        private static TokenInfo TokenData { get; set; }

        /// <summary>
        /// Returns the cached token while it is still valid and logs in again otherwise. A token
        /// without an expiry is never treated as expired here, so only a 401 retry replaces it.
        /// </summary>
        public string GetToken()
        {
            //When value is not cached or it will expire in less than two minutes, generate a new one
            if (TokenData == null || IsExpired(TokenData.Expiration))
                TokenData = GenerateNewToken();

            return TokenData.Token;
        }

        /// <summary>
        /// Pairs a token string with its optional expiry, held in UTC once parsed.
        /// </summary>
        private class TokenInfo
        {
            public string Token { get; set; }

            /// <summary>
            /// Null when ExpiryDate is missing or fails to parse.
            /// </summary>
            public DateTime? Expiration { get; set; }
        }

        /// <summary>
        /// Treats a token as expired from two minutes before its stated expiry. For example, with
        /// an expiry of 10:00 UTC the threshold is 9:58, so at 9:58:30 the comparison gives 1 and
        /// the method returns true.
        /// </summary>
        private bool IsExpired(DateTime? expirationTime)
        {
            //null should not exist
            if (!expirationTime.HasValue)
                return false;

            DateTime nowTimeUTC = GetUTCTime();

            //the token expiration time as UTC
            DateTime expirationTimeUTC = expirationTime.Value.AddMinutes(-2);//remove two minutes, quite lengthy operations could be -
                                                                             // -performed with a token that will expire in less than 2 minutes

            return DateTime.Compare(nowTimeUTC, expirationTimeUTC) >= 0;
        }

        /// <summary>
        /// Wraps DateTime.UtcNow so IsExpired compares against UTC, matching the UTC-converted
        /// expiry.
        /// </summary>
        private DateTime GetUTCTime()
        {
            return DateTime.UtcNow;
        }

        /// <summary>
        /// A missing document or a missing Token element is fatal. A missing or malformed
        /// ExpiryDate is not.
        /// </summary>
        private static TokenInfo GetTokenInfoFromXElement(XElement xml)
        {
            if (xml == null || xml.Element("Token") == null)
                throw new ComConfigurationException("Server validation error, please contact your administrator");

            string token = xml.Element("Token").Value;

            //Not a fatal exception, just if one value is wrong ignore it, leave it to null instead of breaking the entire call 
            DateTime? expirationTime = null;
            if (xml.Element("ExpiryDate") != null)
            {
                try
                {
                    // Parses the round-trip "O" format with the invariant culture and converts the
                    // result to UTC, so it compares with GetUTCTime. Any parse failure is
                    // swallowed and leaves the expiry null.
                    expirationTime =
                        DateTime.ParseExact(xml.Element("ExpiryDate").Value, "O", CultureInfo.InvariantCulture)
                            .ToUniversalTime();
                }
                catch { }
            }

            return new TokenInfo { Token = token, Expiration = expirationTime };
        }

        /// <summary>
        /// Logs in to the token endpoint with the configured service username and password. The
        /// result is returned, not stored; its callers (GetToken, the retry after a 401) save it to TokenData.
        /// </summary>
        private TokenInfo GenerateNewToken()
        {
            // Uses the fixed token endpoint, not the configured one. The client is created outside
            // the try, so a failure to create it escapes unwrapped.
            var client = mobileServiceClientFactory.CreateMobileServiceClientForToken();
            try
            {
                ((ICommunicationObject)client).Open();
                // Logs in with the service account, not with the per-call username and password
                // some methods receive.
                var result = client.ValidateUser(_username, _spassword);

                if (result.StatusCode != 0)
                {
                    throw new ComConfigurationException(result.StatusMessage);
                }
                ((ICommunicationObject)client).Close();

                // Parsing happens after Close, and any error it raises still goes through the
                // catch below and is rewrapped as ComConfigurationException.
                return GetTokenInfoFromXElement(result.ReturnDataXML);
            }
            catch (Exception exception)
            {
                client.Abort();
                throw new ComConfigurationException(exception.Message);
            }
        }
    }
}
