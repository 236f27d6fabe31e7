/*
 * Looks up a user's service list by sending a GET, through the injected HTTP sender, to a
 * user-specific path under the configured synchronization URL, and returns the reply as a
 * DataTable.
 */
using System;
using System.Data;
using pelsaZo.RESTService;

namespace pelsaZo.emsWebApi.gateway
{
    public class UserGateway : IUserGateway
    {
        private readonly IGatewayConfiguration _gatewayConfiguration;
        private readonly ISendHttpRequest _sendHttpRequest;

        public UserGateway(IGatewayConfiguration gatewayConfiguration, ISendHttpRequest sendHttpRequest)
        {
            _gatewayConfiguration = gatewayConfiguration;
            _sendHttpRequest = sendHttpRequest;
        }

        public DataTable GetUserServiceList(int userId)
        {
            // For example, user id 42 gives the relative path api/v1/User/42/servicelist.
            var uri = new Uri(_gatewayConfiguration.GetSynchronizationUrl(), string.Format("api/v1/User/{0}/servicelist", userId));
            return _sendHttpRequest.SendGetRequest<DataTable>(uri);
        }
    }
}
