/*
 * Support ticket submission data: requestor, define id and level, the question, contact details
 * and method, OS, module, device and mobile environment; it does not derive from
 * GatewayRequestBase.
 */
namespace pelsaZo.emsWebApi.gateway.Requests
{
    public class SubmitSupportTicketRequest
    {
        public int RequestorId { get; set; }
        public int DefineId { get; set; }
        public string DefineLevel { get; set; }
        public string Question { get; set; }
        public string Email { get; set; }
        public string ContactMethod { get; set; }
        public string PhoneNumber { get; set; }
        public string OS { get; set; }
        public int Module { get; set; }
        public string DeviceId { get; set; }
        public string MobileEnvironment { get; set; }
    }
}
