/*
 * Fetches a version's database schema data over HTTP from the configured synchronization URL.
 * GetSchema sends one GET with the version as a query parameter and deserializes the reply into
 * script rows. GetSchemaList puts the version in the path, reads the "script" array of the JSON
 * reply, and retries failed HTTP responses.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using System.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using pelsaZo.RESTService;
using pelsaZo.RESTService.ResponseObjects;

namespace pelsaZo.emsWebApi.gateway
{
    public class SynchronizationGateway : ISynchronizationGateway
    {
        private readonly GatewayConfiguration _gatewayConfiguration;
        private readonly SendHttpRequest _sendHttpRequest;

        public SynchronizationGateway(GatewayConfiguration gatewayConfiguration, string baseUrl)
        {
            _gatewayConfiguration = gatewayConfiguration;
            _sendHttpRequest = new SendHttpRequest();
        }

        public List<SqlScriptRow> GetSchema(string version)
        {
            // Standard Uri resolution applies here: if the base URL has no trailing slash, this
            // relative path replaces the base's last path segment.
            var uri = new Uri(_gatewayConfiguration.GetSynchronizationUrl(), "api/v1/Database/Schema");

            var uriBuilder = new UriBuilder(uri);
            // Starts from the combined URI's existing query so that the version is appended to it;
            // ToString URL-encodes the values.
            var query = HttpUtility.ParseQueryString(uri.Query);

            query.Add("version", version);
            uriBuilder.Query = query.ToString();

            return _sendHttpRequest.SendGetRequest<List<SqlScriptRow>>(uriBuilder.Uri);
        }

        public List<SchemaRow> GetSchemaList(string version)
        {

            var counter = 0;
            var jArray = new JArray();

            try
            {
                // Makes at most three attempts. For example, failures on the first and second
                // attempts each wait one second, and a third failure throws with that response's
                // status code.
                while(counter < 3)
                {
                    try
                    {
                        var uri = new Uri(_gatewayConfiguration.GetSynchronizationUrl(), "api/v1/Database/" + version + "/Schema");
                        // Only HttpResponseException is retried; any other failure leaves the loop
                        // at once and is rewrapped by the outer catch.
                        jArray =(JArray)_sendHttpRequest.SendGetRequest<JObject>(uri)["script"];
                        break;
                    }
                    catch(HttpResponseException ex)
                    {
                        counter++;
                        if(counter >= 3)
                        {
                            throw new HttpResponseException(ex.Response.StatusCode);
                        }
                        Thread.Sleep(1000);
                    }
                }
            }
            catch(HttpResponseException ex)
            {
                // Both catches replace the exception with a plain Exception that carries only the
                // message, so callers get neither the status code nor the original exception type.
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return jArray.ToObject<List<SchemaRow>>();
        }
    }
}
