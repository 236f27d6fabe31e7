/*
 * Subscriber check request; the dispatch date and time is passed as a string, not a DateTime.
 */
namespace pelsaZo.emsWebApi.gateway.Requests
{
    public class IsSubscriberRequest : GatewayRequestBase
    {
        public int PatientId { get; set; }
        public string DispatchDateTime { get; set; }
        public int ServiceId { get; set; }
    }
}
