/*
 * Request for a CAD summary, keyed only by service id.
 */
namespace pelsaZo.emsWebApi.gateway.Requests
{
    public class GetCADSummaryRequest : GatewayRequestBase
    {
        public int ServiceId { get; set; }
    }
}
