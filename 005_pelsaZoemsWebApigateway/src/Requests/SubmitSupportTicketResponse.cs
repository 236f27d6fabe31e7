/*
 * Result of a ticket submission; all four fields are strings, including Successful, unlike the
 * bool in the attachment response.
 */
namespace pelsaZo.emsWebApi.gateway.Requests
{
    public class SubmitSupportTicketResponse
    {
        public string TicketId { get; set; }
        public string StatusCode { get; set; }
        public string StatusMessage { get; set; }
        public string Successful { get; set; }
    }
}
