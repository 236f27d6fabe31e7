/*
 * Request for the document list of a service and device.
 */
namespace pelsaZo.emsWebApi.gateway.Requests
{
    public class GetDocumentListRequest : GatewayRequestBase
    {
        public int ServiceId { get; set; }
        public string DeviceId { get; set; }
    }
}
