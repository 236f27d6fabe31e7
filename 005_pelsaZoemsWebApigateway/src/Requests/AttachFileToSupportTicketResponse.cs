/*
 * Result of a file attachment: the raw response text, the ticket id, status code and message as
 * strings, and a bool success flag.
 */
namespace pelsaZo.emsWebApi.gateway.Requests
{
    public class AttachFileToSupportTicketResponse
    {
        public string RawResponse  { get; set; }
        public string TicketId { get; set; }
        public string StatusCode { get; set; }
        public string StatusMessage { get; set; }
        public bool Successful { get; set; }
    }
}
