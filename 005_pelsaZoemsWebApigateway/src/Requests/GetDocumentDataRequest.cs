/*
 * Request for one document's data by DocId, service and device.
 */
namespace pelsaZo.emsWebApi.gateway.Requests
{
    public class GetDocumentDataRequest : GatewayRequestBase
    {
        public int DocId { get; set; }
        public int ServiceId { get; set; }
        public string DeviceId { get; set; }
    }
}
