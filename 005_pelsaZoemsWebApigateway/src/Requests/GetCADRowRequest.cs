/*
 * Request for one CAD row, keyed by service, dispatch id and device.
 */
namespace pelsaZo.emsWebApi.gateway.Requests
{
    public class GetCADRowRequest : GatewayRequestBase
    {
        public int ServiceId { get; set; }
        public string DispatchId { get; set; }
        public string DeviceId { get; set; }
    }
}
