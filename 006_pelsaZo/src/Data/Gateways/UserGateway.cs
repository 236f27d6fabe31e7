/*
 * Reads and updates user data through parameterized queries from GatewayQueriesResource: the user
 * list, admin and chart-reading rights, login and logout state, tenant links, request/response
 * command rows and the last sync date. Each boolean result follows one of three rules: a scalar
 * count of at least 1, a non-query that changes at least one row, or a DataTable with at least one
 * row. The remaining methods hand back the raw DataTable for callers to read. The only order of
 * calls inside the class is in UpdateLoggedinUser, which clears before it sets.
 */
using System;
using System.Linq;
using System.Data;
using telviRo.Data.Gateways;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework.Data;

namespace pelsaZo.Data.Gateways
{
    internal class UserGateway : IUserGateway
    {
        /// <summary>
        /// Set once by the constructor and shared by every query method.
        /// </summary>
        private IDatabase _database;

        public UserGateway(IDatabase database)
        {
            _database = database;
        }

        /// <summary>
        /// Columns 0, 1 and 4 are checked for DBNull and map to null, while Password, UserId and
        /// UserName (columns 2, 3, 5) are read with no check, so the query must return values
        /// there.
        /// </summary>
        public User[] GetAllUsers()
        {
            return
                _database.CreateCommand(GatewayQueriesResource.GetAllUsers).AsResult(d => new User
                {
                    FirstName = d.IsDBNull(0) ? null : d.GetString(0),
                    LastName = d.IsDBNull(1) ? null : d.GetString(1),
                    Password = d.GetString(2),
                    UserId = d.GetDecimal(3),
                    Pin = d.IsDBNull(4) ? null : d.GetString(4),
                    UserName = d.GetString(5)
                }).ToArray();
        }
        /// <summary>
        /// Admin when the scalar is 1 or more; a result of 0 gives false. The decimal id is sent as
        /// an Int64 parameter.
        /// </summary>
        public bool IsAdminUser(decimal userId)
        {
            return _database.CreateCommand(GatewayQueriesResource.GetAdminRights)
                .AddParameter("@UserId", DbType.Int64, userId).AsScalar<long>() >= 1;
        }
        /// <summary>
        /// Same rule as IsAdminUser, but the scalar is read as int instead of long.
        /// </summary>
        public bool CanUserReadAllCharts(decimal userId)
        {
            return _database.CreateCommand(GatewayQueriesResource.GetReadAllChartsPrivileged).AddParameter("@UserId", DbType.Int64, userId).AsScalar<int>() >= 1;
        }
        /// <summary>
        /// Returns true when the second command updates at least one row; the clear command's row
        /// count is not used.
        /// </summary>
        public bool UpdateLoggedinUser(decimal userId)
        {
            // Runs first and takes no parameters, so the clear happens before the given user is
            // marked as logged in.
            _database.CreateCommand(GatewayQueriesResource.ClearLoggedinUser).AsNonQuery();
            return _database.CreateCommand(GatewayQueriesResource.UpdateLoggedinUser)
                .AddParameter("@USER_ID", DbType.Int64, userId).AsNonQuery() > 0;
        }
        /// <summary>
        /// True when the logout update changes at least one row for the given user id.
        /// </summary>
        public bool UpdateLoggedOutUser(decimal userId)
        {
            return _database.CreateCommand(GatewayQueriesResource.UpdateLoggedOutUser)
                .AddParameter("@USER_ID", DbType.Int64, userId).AsNonQuery() > 0;

        }

        private const string GetSelectedRequestQuery = @"SELECT * FROM REQUESTRESPONSE_COMMANDS where IsRequested = 0";

        public DataTable GetSelectedRequest(string REQACTION)
        {
            return _database.CreateCommand(GatewayQueriesResource.GetSelectedRequest)
                .AddParameter("@REQACTION", DbType.String, REQACTION).AsDataTable();
        }

        /// <summary>
        /// True when the service has at least one tenant-link row. It runs the same query as
        /// GetServiceRalberenTenantLinkByServiceId.
        /// </summary>
        public bool isOktaEnabledForService(int serviceId)
        {
            DataTable dt =  _database.CreateCommand(GatewayQueriesResource.GetServiceZollTenantLinkByServiceID)
                            .AddParameter("@ServiceID", DbType.Int64, serviceId).AsDataTable();
            if(dt.Rows.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true as soon as any tenant-link row exists for the service id, which is sent as
        /// Int64; the row contents are not read.
        /// </summary>
        public bool GetServiceRalberenTenantLinkByServiceId(int serviceId)
        {
            DataTable dt = _database.CreateCommand(GatewayQueriesResource.GetServiceZollTenantLinkByServiceID)
                            .AddParameter("@ServiceID", DbType.Int64, serviceId).AsDataTable();
            if (dt.Rows.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same existence test as the service lookup, keyed by username instead of service id.
        /// </summary>
        public bool GetUserRalberenTenantLinkByUsername(string username)
        {
            DataTable dt = _database.CreateCommand(GatewayQueriesResource.GetUserZollTenantLinkByUsername)
                            .AddParameter("@Username", DbType.String, username).AsDataTable();
            if(dt.Rows.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends both strings as parameters and returns true when at least one row is updated.
        /// </summary>
        public bool UpdateNotificationResponse(string RESPACTIONDESC, string RESPACTION)
        {
            return _database.CreateCommand(GatewayQueriesResource.UpdateNotificationResponse)
                .AddParameter("@RESPACTIONDESC", DbType.String, RESPACTIONDESC).AddParameter("@RESPACTION", DbType.String, RESPACTION).AsNonQuery() > 0;
        }        
        
        public DataTable GetAssignRoomDetails(string REQACTION)
        {
            return _database.CreateCommand(GatewayQueriesResource.GetAssignRoomDetails)
                .AddParameter("@REQACTION", DbType.String, REQACTION).AsDataTable();
        }

        /// <summary>
        /// Same rule as UpdateNotificationResponse, but runs the assign-room update query.
        /// </summary>
        public bool UpdateAssignRoomDetails(string RESPACTIONDESC, string RESPACTION)
        {
            return _database.CreateCommand(GatewayQueriesResource.UpdateAssignRoom)
                .AddParameter("@RESPACTIONDESC", DbType.String, RESPACTIONDESC).AddParameter("@RESPACTION", DbType.String, RESPACTION).AsNonQuery() > 0;
        }

        /// <summary>
        /// Takes no parameters and returns the sync-date query's result as a DataTable, leaving
        /// callers to read the date from it.
        /// </summary>
        public DataTable GetLastDBSyncDate()
        {
            return _database.CreateCommand(GatewayQueriesResource.LastUpdateSyncDate).AsDataTable();
        }
    }
}
