/*
 * Serves user reads and updates to the application layer, mostly by forwarding each call unchanged
 * to the IUserGateway passed to the constructor and returning its result. GetAllUsers works
 * differently: it reads the shared DataStore cache first and goes to the gateway only when the
 * cache returns null. It then stores what the gateway gives, so later calls can skip the gateway.
 */
using System.Data;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework.Cache;

namespace pelsaZo.Application.Services
{
   public class UserService : IUserService
   {
      private IUserGateway _userGateway;

      public UserService(IUserGateway userGateway)
      {
         _userGateway = userGateway;
      }

      public User[] GetAllUsers()
      {
         // No key is passed, so the cache entry is chosen only by the User[] type argument.
         User[] ListofUsers = DataStore.Current.GetObjectFromCache<User[]>();
         // Only null triggers a load; a cached empty array is returned as is, without querying the
         // gateway.
         if (ListofUsers == null)
         {
            ListofUsers = _userGateway.GetAllUsers();
            // After this, calls return the stored array instead of reading the gateway again.
            DataStore.Current.AddIntoCache(ListofUsers);
         }

         return ListofUsers;
      }


      public bool GetServiceRalberenTenantLinkByServiceId(int serviceId)
      {
         return _userGateway.GetServiceRalberenTenantLinkByServiceId(serviceId);
      }

      public bool GetUserRalberenTenantLinkByUsername(string username)
      {
         return _userGateway.GetUserRalberenTenantLinkByUsername(username);
      }


      public bool UpdateLoggedinUser(decimal userId)
      {
         return _userGateway.UpdateLoggedinUser(userId);
      }

      public bool UpdateLoggedOutUser(decimal userId)
      {
         return _userGateway.UpdateLoggedOutUser(userId);
      }

      public DataTable GetSelectedRequest(string REQACTION)
      {
         return _userGateway.GetSelectedRequest(REQACTION);
      }

      public bool UpdateNotificationResponse(string RESPACTIONDESC, string RESPACTION)
      {
         return _userGateway.UpdateNotificationResponse(RESPACTIONDESC, RESPACTION);
      }

      public bool UpdateAssignRoomDetails(string RESPACTIONDESC, string RESPACTION)
      {
         return _userGateway.UpdateAssignRoomDetails(RESPACTIONDESC, RESPACTION);
      }

      public System.Data.DataTable GetAssignRoomDetails(string REQACTION)
      {
         return _userGateway.GetAssignRoomDetails(REQACTION);
      }


     public DataTable GetLastDBSyncDate()
      {
         return _userGateway.GetLastDBSyncDate();
      }

      public bool IsOktaEnabledForService(int serviceId)
      {
         return _userGateway.isOktaEnabledForService(serviceId);
      }

      

   }
}
