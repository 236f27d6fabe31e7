/*
 * Answers authorization checks for the application. IsAdmin hands the decimal user id to the
 * IUserGateway supplied through the constructor and returns its answer unchanged, with no caching
 * or checks of its own.
 */
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;
using pelsaZo.RESTService;

namespace pelsaZo.Application.Services.Interfaces
{
   public class AuthorizationService : IAuthorizationService
   {
      private readonly IUserGateway userGateway; 
      private static ISendHttpRequest _sendHttpRequest; 

      public AuthorizationService(IUserGateway userGateway)
      {
         this.userGateway = userGateway; 
      }

      public bool IsAdmin(decimal userId)
      {
         return userGateway.IsAdminUser(userId);
      }

      public bool IsCADManualEnabled()
      {
         throw new System.NotImplementedException();
      }

      public bool CanReadAllCharts(User user)
      {
         throw new System.NotImplementedException();
      }
   }
}
