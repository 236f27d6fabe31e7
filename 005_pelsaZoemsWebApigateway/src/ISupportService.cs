/*
 * Support service contract for submitting a ticket and for attaching a file to one, each with its
 * own response type.
 */
using pelsaZo.emsWebApi.gateway.Requests;

namespace pelsaZo.emsWebApi.gateway
{
    public interface ISupportService
    {
        AttachFileToSupportTicketResponse AttachFileToSupportTicket(AttachFileToSupportTicketRequest request);
        SubmitSupportTicketResponse SubmitSupportTicket(SubmitSupportTicketRequest request);
    }
}
