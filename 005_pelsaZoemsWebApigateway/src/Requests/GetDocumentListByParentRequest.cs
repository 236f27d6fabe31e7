/*
 * Request for the document list under a ParentId, for a service and device.
 */
namespace pelsaZo.emsWebApi.gateway.Requests
{
    public class GetDocumentListByParentRequest : GatewayRequestBase
    {
        public int ServiceId { get; set; }
        public string DeviceId { get; set; }
        public int ParentId { get; set; }
    }
}
