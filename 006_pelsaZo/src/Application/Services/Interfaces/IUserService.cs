/*
 * Declares user access: a list of users, per-service and per-user tenant and sign-in checks, login
 * and logout updates by user id, and request, notification and room-assignment data. The last DB
 * sync date is returned as a DataTable.
 */
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System.Data;

namespace pelsaZo.Application.Services.Interfaces
{
    public interface IUserService
    {
        User[] GetAllUsers();

        /// <summary>
        /// The service id is an int here, while user ids elsewhere in this contract are decimal.
        /// </summary>
        bool GetServiceRalberenTenantLinkByServiceId(int serviceId);
        bool GetUserRalberenTenantLinkByUsername(string username);
        bool IsOktaEnabledForService(int serviceId);
        bool UpdateLoggedinUser(decimal userId);
        bool UpdateLoggedOutUser(decimal userId);
        DataTable GetSelectedRequest(string REQACTION);
        bool UpdateNotificationResponse(string RESPACTIONDESC, string RESPACTION);
        bool UpdateAssignRoomDetails(string RESPACTIONDESC, string RESPACTION);
        DataTable GetAssignRoomDetails(string REQACTION);
        DataTable GetLastDBSyncDate();
    }
}
