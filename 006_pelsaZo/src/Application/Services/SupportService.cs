/*
 * Support service that builds a fixed list of preferred contact options in memory and passes
 * ticket saving and the service ID lookup straight to the injected support gateway.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;

namespace pelsaZo.Application.Services
{
    internal class SupportService : ISupportService
    {
        private readonly ISupportGateway supportGateway;

        public SupportService(ISupportGateway supportGateway)
        {
            this.supportGateway = supportGateway;
        }
        

        /// <summary>
        /// A new array is built on each call. The entry with Id 2 and an empty name comes first, so
        /// the array order (2, 0, 1) differs from Id order.
        /// </summary>
        public PreferredContactOption[] GetContactOptions()
        {
            return new PreferredContactOption[] 
            {
                new PreferredContactOption { Id = 2, PreferredContactOptionName = string.Empty }, 
                new PreferredContactOption { Id = 0, PreferredContactOptionName = "E-mail" }, 
                new PreferredContactOption { Id = 1, PreferredContactOptionName = "Phone" }
            };
        }

        public bool SaveSupportTicket(User user, Support support)
        {
            return supportGateway.SaveSupportTicket(user, support);
        }

        public decimal ServiceId
        {
            get
            {
                return supportGateway.GetServiceId; 
            }
        }
    }
}
