/*
 * Shared base that holds a basic authorization string and a timeout in seconds for each request
 * type that derives from it.
 */
namespace pelsaZo.emsWebApi.gateway.Requests
{
    public class GatewayRequestBase
    {
        public string BasicAuthorization { get; set; }
        public int RequestTimeoutInSeconds { get; set; }
    }
}
