/*
 * Fetches two mobile-update settings from the synchronization server with GET requests. Each
 * request returns one string read from a single named property of the JSON reply. Both methods
 * rewrite the path of a UriBuilder made once from the configured base address. They rely on
 * MobileService having placed the authorization string on the request.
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
    public class MobileRepository : IMobileRepository
    {
        #region constructors
        public MobileRepository(IGatewayConfiguration gatewayConfiguration, ISendHttpRequest sendHttpRequest)
        {
            _gatewayConfiguration = gatewayConfiguration ?? throw new ArgumentNullException(nameof(gatewayConfiguration));
            _sendHttpRequest = sendHttpRequest ?? throw new ArgumentNullException(nameof(sendHttpRequest));
            // Building the UriBuilder here reads the base address, possibly from app settings, so
            // a missing address fails construction.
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
        public string GetMobileAutomaticUpdateConfig(GetMobileAutomaticUpdateConfigRequest request)
        {
            _uriBuilder.Path = string.Format("api/V1/Mobile/{0}/AutomaticUpdate/{1}/Path", request.ServiceId, request.VersionNumber);
            // Parsing starts from the builder's current query, so parameters already on it are
            // kept and bitVersion is added or replaced. The first call sees the base address's own
            // query.
            NameValueCollection query = HttpUtility.ParseQueryString(_uriBuilder.Query);
            query["bitVersion"] = request.BitVersion;
            _uriBuilder.Query = query.ToString();
            JObject json = _sendHttpRequest.SendGet<JObject>(_uriBuilder.Uri, request.BasicAuthorization, 60);

            // A null reply, an empty one or one without the property all give an empty string
            // rather than an exception.
            if (json == null || string.IsNullOrEmpty(json.ToString()) || !json.ContainsKey("GetMobileAutomaticUpdateConfig"))
            {
                return string.Empty;
            }

            // The property's token is converted to a string. For example, a reply whose
            // GetMobileAutomaticUpdateConfig is "abc" returns abc.
            return json["GetMobileAutomaticUpdateConfig"].Value<string>();
        }

        public string GetMobileExportDataPath(GetMobileExportDataPathRequest request)
        {
            // Only the path is set here. The query stays as the builder currently holds it.
            _uriBuilder.Path = string.Format("api/V1/Mobile/{0}/AutomaticUpdate/{1}", request.ServiceId, request.VersionNumber);
            JObject json = _sendHttpRequest.SendGet<JObject>(_uriBuilder.Uri, request.BasicAuthorization, 60);

            // Uses the same fallback as above: a missing reply or property yields an empty string.
            if (json == null || string.IsNullOrEmpty(json.ToString()) || !json.ContainsKey("GetMobileExportDataPath"))
            {
                return string.Empty;
            }

            return json["GetMobileExportDataPath"].Value<string>();
        }
        #endregion

        #region fields
        readonly ISendHttpRequest _sendHttpRequest;
        readonly IGatewayConfiguration _gatewayConfiguration;
        /// <summary>
        /// Both methods change this one builder, so its Path and Query carry over between calls on
        /// the same instance.
        /// </summary>
        UriBuilder _uriBuilder;
        #endregion
    }
}
