/*
 * Request for attaching a file, as raw bytes plus a name, to a ticket.
 */
namespace pelsaZo.emsWebApi.gateway.Requests
{
    public class AttachFileToSupportTicketRequest
    {
        public int TicketId { get; set; }
        public byte[] FileContent { get; set; }
        public string FileName { get; set; }
    }
}
