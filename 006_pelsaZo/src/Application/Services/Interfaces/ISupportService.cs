/*
 * Declares support access: contact options, saving a ticket for a user, and a decimal ServiceId.
 */
using pelsaZo.Domain;

namespace pelsaZo.Application.Services.Interfaces
{
    public interface ISupportService
    {
        PreferredContactOption[] GetContactOptions();
        bool SaveSupportTicket(User user, Support support);
        decimal ServiceId { get; }
    }
}
