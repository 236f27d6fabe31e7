/*
 * Fetches a device key as a string through a single GET, building the address on a UriBuilder
 * created once from the configured base address. The reply is returned undecoded, and
 * DeviceKeyService decrypts it.
 */
using pelsaZo.emsWebApi.gateway.Requests;
using pelsaZo.RESTService;
using System;
using System.Web;

namespace pelsaZo.emsWebApi.gateway
{
    public class DeviceKeyRepository : IDeviceKeyRepository
    {
        private readonly ISendHttpRequest _sendHttpRequest;
        private readonly IGatewayConfiguration _gatewayConfiguration;
        private UriBuilder _uriBuilder;

        public IGatewayConfiguration GetGatewayConfiguration
        {
            get { return _gatewayConfiguration; }
        }
        public ISendHttpRequest GetSendHttpRequest
        {
            get { return _sendHttpRequest;  }
        }

        public DeviceKeyRepository(IGatewayConfiguration gatewayConfiguration,
            ISendHttpRequest sendHttpRequest)
        {
            _gatewayConfiguration = gatewayConfiguration ?? throw new ArgumentNullException(nameof(gatewayConfiguration));
            _sendHttpRequest = sendHttpRequest ?? throw new ArgumentNullException(nameof(sendHttpRequest));
            _uriBuilder = new UriBuilder(_gatewayConfiguration.GetSynchronizationUrl());
        }
        public string GetDeviceKey(GetDeviceKeyRequest request)
        {
            // ServiceId 3 and DeviceId d1 give api/V1/DeviceKey/3/GetKey/d1. The empty parsed
            // collection renders as an empty string, so the next two lines only clear any query
            // left on the builder.
            _uriBuilder.Path = "api/V1/DeviceKey/" + request.ServiceId + "/GetKey/" + request.DeviceId;
            var query = HttpUtility.ParseQueryString(string.Empty);            
            _uriBuilder.Query = query.ToString();
            return _sendHttpRequest.SendGet<string>(_uriBuilder.Uri, request.BasicAuthorization, 60);
        }
    }
}
