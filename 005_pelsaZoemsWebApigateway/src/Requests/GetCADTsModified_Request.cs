/*
 * Request for CAD TsModified data, keyed by device name, service id and DispId.
 */
namespace pelsaZo.emsWebApi.gateway.Requests
{
    public class GetCADTsModified_Request : GatewayRequestBase
    {
        public string DeviceName { get; set; }
        public int ServiceId { get; set; }
        public string DispId { get; set; }
    }
}
