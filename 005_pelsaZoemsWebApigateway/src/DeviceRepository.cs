/*
 * Sends a device's status to the synchronization server as a GET request whose path carries the
 * service id and whose query carries every status field. The constructor takes the base address
 * from the gateway configuration once and keeps it in a UriBuilder. Each call rewrites that
 * builder. The authorization string must already be on the request, as DeviceService places it
 * there.
 */
using pelsaZo.emsWebApi.gateway.DTO;
using pelsaZo.emsWebApi.gateway.Requests;
using pelsaZo.RESTService;
using System;
using System.Collections.Specialized;
using System.Web;

namespace pelsaZo.emsWebApi.gateway
{
    public class DeviceRepository : IDeviceRepository
    {
        #region constructors
        public DeviceRepository(IGatewayConfiguration gatewayConfiguration, ISendHttpRequest sendHttpRequest)
        {
            _gatewayConfiguration = gatewayConfiguration ?? throw new ArgumentNullException(nameof(gatewayConfiguration));
            _sendHttpRequest = sendHttpRequest ?? throw new ArgumentNullException(nameof(sendHttpRequest));
            // GetSynchronizationUrl may load the base address from app settings here, so a missing
            // setting makes construction fail rather than the first call.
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
        public void UpdateDeviceStatus(UpdateDeviceStatusRequest request)
        {
            // Setting Path replaces any path the base address had. ServiceId goes both into this
            // path and into the query below.
            _uriBuilder.Path = string.Format("api/V1/Device/{0}/Status", request.ServiceId);
            // ParseQueryString on an empty string gives a collection whose ToString URL-encodes
            // names and values and joins them with '&' in the order they were added.
            NameValueCollection queryParameters = HttpUtility.ParseQueryString(string.Empty);
            queryParameters.Add("deviceId", request.DeviceId);
            queryParameters.Add("serviceId", request.ServiceId.ToString());
            queryParameters.Add("version", request.Version);
            queryParameters.Add("userId", request.UserID.ToString());
            queryParameters.Add("numCharts", request.NumCharts.ToString());
            queryParameters.Add("OS", request.OS);
            queryParameters.Add("lastLoginTime", request.LastLoginTime);
            queryParameters.Add("lastLogoutTime", request.LastLogoutTime);
            // Assigning Query replaces whatever the previous call left on the shared builder.
            _uriBuilder.Query = queryParameters.ToString();
            // The reply is read as GenericReturnType and then discarded, so the caller learns of
            // failure only through an exception from SendGet.
            _sendHttpRequest.SendGet<GenericReturnType>(_uriBuilder.Uri, request.BasicAuthorization, 60);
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
