/*
 * Chart close request with credentials, a Prid, a service id and a device id, plus the base
 * authorization and timeout.
 */
namespace pelsaZo.emsWebApi.gateway.Requests
{
    public class CloseChartRequest : GatewayRequestBase
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public long Prid { get; set; }
        public long ServiceId { get; set; }
        public string DeviceId { get; set; }
    }
}
