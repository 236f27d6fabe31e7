/*
 * Queries patient data from the synchronization server: a search by demographics, one patient's
 * info or full data set, and whether a patient is a subscriber. Each method rewrites the path and
 * query of one UriBuilder built from the configured base address. It then sends a GET with the
 * authorization string that PatientService placed on the request. Three methods return the reply
 * as GenericReturnType, while IsSubscriber reads one integer property and falls back to 0.
 */
using pelsaZo.emsWebApi.gateway.DTO;
using pelsaZo.emsWebApi.gateway.Requests;
using pelsaZo.RESTService;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Specialized;
using System.Web;

namespace pelsaZo.emsWebApi.gateway
{
    public class PatientRepository : IPatientRepository
    {
        #region constructors
        public PatientRepository(IGatewayConfiguration gatewayConfiguration, ISendHttpRequest sendHttpRequest)
        {
            _gatewayConfiguration = gatewayConfiguration ?? throw new ArgumentNullException(nameof(gatewayConfiguration));
            _sendHttpRequest = sendHttpRequest ?? throw new ArgumentNullException(nameof(sendHttpRequest));
            // Reads the base address now, possibly from app settings, so a missing address fails
            // construction.
            _uriBuilder = new UriBuilder(_gatewayConfiguration.GetSynchronizationUrl());
        }
        #endregion

        #region properties
        public IGatewayConfiguration GetGatewayConfiguration
        {
            get
            {
                return _gatewayConfiguration;
            }
        }

        public ISendHttpRequest GetSendHttpRequest
        {
            get
            {
                return _sendHttpRequest;
            }
        }
        #endregion
        #region methods
        public GenericReturnType GetPatientDetails2(GetPatientDetails2Request request)
        {
            // The search path carries only the service id. deviceId is always added, while each
            // filter below is added only when present, so an absent filter is left out of the URL
            // entirely.
            _uriBuilder.Path = string.Format("api/V1/Patient/{0}", request.ServiceId);
            NameValueCollection queryParameters = HttpUtility.ParseQueryString(string.Empty);
            queryParameters.Add("deviceId", request.DeviceId);

            if (!string.IsNullOrWhiteSpace(request.LastName))
            {
                queryParameters.Add("lastName", request.LastName);
            }
            if (!string.IsNullOrWhiteSpace(request.FirstName))
            {
                queryParameters.Add("firstName", request.FirstName);
            }
            // DOB is sent as its ToString text, with no explicit format applied.
            if (request.DOB != null)
            {
                queryParameters.Add("dob", request.DOB.ToString());
            }
            if (!string.IsNullOrWhiteSpace(request.SSN))
            {
                queryParameters.Add("socialSecurityNumber", request.SSN);
            }

            // For example, DeviceId "D1", LastName "Smith" and no other filters give the query
            // deviceId=D1&lastName=Smith.
            _uriBuilder.Query = queryParameters.ToString();
            return _sendHttpRequest.SendGet<GenericReturnType>(_uriBuilder.Uri, request.BasicAuthorization, 60);
        }

        public GenericReturnType GetPatientInfo2(GetPatientInfo2Request request)
        {
            // PatientId becomes a path segment under Info, and the query is rebuilt with deviceId
            // alone.
            _uriBuilder.Path = string.Format("api/V1/Patient/{0}/Info/{1}", request.ServiceId, request.PatientId);
            NameValueCollection queryParameters = HttpUtility.ParseQueryString(string.Empty);
            queryParameters.Add("deviceId", request.DeviceId);
            _uriBuilder.Query = queryParameters.ToString();
            return _sendHttpRequest.SendGet<GenericReturnType>(_uriBuilder.Uri, request.BasicAuthorization, 60);
        }

        public GenericReturnType GetPatientDataSet2(GetPatientDataSet2Request request)
        {
            _uriBuilder.Path = string.Format("api/V1/Patient/{0}/Info/{1}/Data", request.ServiceId, request.PatientId);
            NameValueCollection queryParameters = HttpUtility.ParseQueryString(string.Empty);
            queryParameters.Add("userId", request.UserId.ToString());
            queryParameters.Add("deviceId", request.DeviceId);
            queryParameters.Add("DLLVersion", request.DLLVersion);
            _uriBuilder.Query = queryParameters.ToString();
            // The timeout comes from the request's RequestTimeoutInSeconds, which PatientService
            // may set from app settings. The other calls pass a fixed 60 in this slot.
            return _sendHttpRequest.SendGet<GenericReturnType>(_uriBuilder.Uri, request.BasicAuthorization, request.RequestTimeoutInSeconds);
        }

        public int IsSubscriber(IsSubscriberRequest request)
        {
            _uriBuilder.Path = string.Format("api/V1/Patient/{0}/Info/{1}/Subscribed", request.ServiceId, request.PatientId);
            NameValueCollection queryParameters = HttpUtility.ParseQueryString(string.Empty);
            // DispatchDateTime is sent exactly as the caller's string, with no parsing or
            // formatting here.
            queryParameters.Add("dispatchDateTime", request.DispatchDateTime);
            _uriBuilder.Query = queryParameters.ToString();
            JObject json = _sendHttpRequest.SendGet<JObject>(_uriBuilder.Uri, request.BasicAuthorization, 60);

            // A null or empty reply, or one without IsSubscriber, is read as 0.
            if (json == null || string.IsNullOrEmpty(json.ToString()) || !json.ContainsKey("IsSubscriber"))
            {
                return 0;   //Non Subscriber
            }

            // Value<int> converts the token, so a non-numeric value throws rather than falling
            // back to 0.
            return json["IsSubscriber"].Value<int>();
        }
        #endregion

        #region fields
        readonly ISendHttpRequest _sendHttpRequest;
        readonly IGatewayConfiguration _gatewayConfiguration;
        /// <summary>
        /// Every request method changes this one builder, so its Path and Query keep the last
        /// call's values until the next call sets them.
        /// </summary>
        UriBuilder _uriBuilder;
        #endregion
    }
}
