/*
 * Sends authorization calls to a remote API whose base address comes from the injected gateway
 * configuration, using the injected HTTP sender. Each call builds its own address with new
 * Uri(base, relative), so no request state is kept between calls. The typed reply from the sender
 * is returned unchanged.
 */
using pelsaZo.RESTService;
using pelsaZo.RESTService.RequestObjects;
using pelsaZo.RESTService.ResponseObjects;
using System;

namespace pelsaZo.emsWebApi.gateway
{
    /// <summary>
    /// The AuthorizationGateway class is used for communication with the EvteZa API server. This class is used for authorization
    /// related methods.
    /// </summary>
    public class AuthorizationGateway : IAuthorizationGateway
    {
        private readonly IGatewayConfiguration _gatewayConfiguration;
        private readonly ISendHttpRequest _sendHttpRequest;
        /// <summary>
        /// Constructor
        /// </summary>        
        public AuthorizationGateway(IGatewayConfiguration gatewayConfiguration, ISendHttpRequest sendHttpRequest)
        {
            _gatewayConfiguration = gatewayConfiguration;
            _sendHttpRequest = sendHttpRequest;
        }

        /// <summary>
        /// Posts the username and the already encrypted password as the request body. The relative
        /// path is resolved against the base address by standard Uri rules, so a base whose path
        /// lacks a trailing slash loses its last segment.
        /// </summary>
        public AuthorizationResponse GetAuthorization(string username, string encryptedPwd)
        {
            var uri = new Uri(_gatewayConfiguration.GetSynchronizationUrl(), "api/v1/authorization");
            var authorizationRequest = new AuthorizationRequest()
            {
                username = username, encryptedPwd = encryptedPwd
            };
            return _sendHttpRequest.SendPostRequest<AuthorizationResponse>(uri, authorizationRequest);
        }

        /// <summary>
        /// The service id is formatted into the path, so serviceId 12 gives
        /// api/V1/Authorization/12/Online. The call is a GET with no body.
        /// </summary>
        public AuthorizationServiceResponse CheckAuthorizationServiceStatus(int serviceId)
        {
            var uri = new Uri(_gatewayConfiguration.GetSynchronizationUrl(), string.Format("api/V1/Authorization/{0}/Online", serviceId));
            return _sendHttpRequest.SendGetRequest<AuthorizationServiceResponse>(uri);
        }
    }

    /// <summary>
    /// Reply shape for the online status check; OnlineEnabled is filled from the response that
    /// CheckAuthorizationServiceStatus reads.
    /// </summary>
    public class AuthorizationServiceResponse
    {
        public bool OnlineEnabled { get; set; }

    }
}
