/*
 * Declares user reads, permission checks returned as bools, login and logout updates by userId,
 * and request and room reads and updates keyed by action strings.
 */
using pelsaZo.Domain;
using System.Data;

namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface IUserGateway
    {
        User[] GetAllUsers();

        bool IsAdminUser(decimal userId);

        bool CanUserReadAllCharts(decimal userId);

        bool UpdateLoggedinUser(decimal userId);

        bool UpdateLoggedOutUser(decimal userId);

        DataTable GetSelectedRequest(string REQACTION);

        bool GetServiceRalberenTenantLinkByServiceId(int serviceId);

        bool GetUserRalberenTenantLinkByUsername(string username);

        bool UpdateNotificationResponse(string RESPACTIONDESC, string REQACTION);

        bool UpdateAssignRoomDetails(string RESPACTIONDESC, string RESPACTION);

        DataTable GetAssignRoomDetails(string REQACTION);

        DataTable GetLastDBSyncDate();

        /// <summary>
        /// Service checks take an int serviceId, unlike the decimal user ids used elsewhere in this
        /// contract.
        /// </summary>
        bool isOktaEnabledForService(int serviceId);
    }
}
