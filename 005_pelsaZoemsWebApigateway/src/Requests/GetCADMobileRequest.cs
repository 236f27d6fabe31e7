/*
 * Request for CAD mobile data for a device within a service.
 */
namespace pelsaZo.emsWebApi.gateway.Requests
{
    public class GetCADMobileRequest : GatewayRequestBase
    {
        public string DeviceId { get; set; }
        public int ServiceId { get; set; }
    }
}
