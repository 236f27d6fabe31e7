/*
 * Declares a save of a Support item with its User, returning a bool, plus a decimal service id
 * property.
 */
using pelsaZo.Domain;

namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface ISupportGateway
    {
        bool SaveSupportTicket(User user, Support support);

        decimal GetServiceId { get; }
    }
}
