/*
 * Request that sets or clears a chart's partial status, keyed by WebPrid and service id.
 */
namespace pelsaZo.emsWebApi.gateway.Requests
{
    public class SetPartialChartStatusRequest : GatewayRequestBase
    {
        public bool IsPartialChart { get; set; }
        public long WebPrid { get; set; }
        public int ServiceId { get; set; }
    }
}
