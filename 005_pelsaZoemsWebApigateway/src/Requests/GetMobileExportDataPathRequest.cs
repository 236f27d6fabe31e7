/*
 * Request for the mobile export data path by service and version number.
 */
namespace pelsaZo.emsWebApi.gateway.Requests
{
    public class GetMobileExportDataPathRequest : GatewayRequestBase
    {
        public int ServiceId { get; set; }
        public string VersionNumber { get; set; }
    }
}
