/*
 * Contract that returns a user's service list as a DataTable, given the user id.
 */
using System.Data;

namespace pelsaZo.emsWebApi.gateway
{
    public interface IUserGateway
    {
        DataTable GetUserServiceList(int userId);
    }
}
