/*
 * Request for the mobile automatic update config, given a service, a version number and a
 * BitVersion.
 */
namespace pelsaZo.emsWebApi.gateway.Requests
{
    public class GetMobileAutomaticUpdateConfigRequest : GatewayRequestBase
    {
        public int ServiceId { get; set; }
        public string VersionNumber { get; set; }
        public string BitVersion { get; set; }
    }
}
