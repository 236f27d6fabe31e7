/*
 * Chart finalize request identified by a service id and an unsigned WebPrid.
 */
namespace pelsaZo.emsWebApi.gateway.Requests
{
    public class FinalizeChartRequest : GatewayRequestBase
    {
        public int ServiceId { get; set; }
        public ulong WebPrid { get; set; }
    }
}
