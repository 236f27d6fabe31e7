/*
 * Writes audit log rows by running one of two insert queries from GatewayQueriesResource, with
 * parameters bound from an AuditModel. Both methods bind the same six fields in the same order:
 * user, timestamp, template, PRID, PTID and device. They report success as whether the database
 * counted more than zero affected rows. The injected IDatabase is the only state.
 */
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Data;
using telviRo.Data.Gateways;
using System.Data;

namespace pelsaZo.Data.Gateways
{
    internal class AuditGateway : IAuditGateway
    {
        private IDatabase database;

        #region CONSTRUCTORS

        public AuditGateway(IDatabase database)
        {
            this.database = database;
        }
        #endregion  // CONSTRUCTORS

        #region PUBLIC METHODS
        /// <summary>
        /// To add audit logs
        /// </summary>
        /// <param name="model">audit model</param>
        /// <returns> returns insert confirmation</returns>
        public bool InsertAudit(AuditModel model)
        {
            // The model's fields go straight into typed parameters, with PRID and PTID bound as
            // Int32. Returns false when the insert reports zero affected rows.
            return database.CreateCommand(GatewayQueriesResource.InsertAudit)
               .AddParameter("@USER_ID", DbType.Int32, model.UserId)
               .AddParameter("@DT", DbType.DateTime, model.DT)
               .AddParameter("@TEMPLATE", DbType.String, model.Template)
               .AddParameter("@PRID", DbType.Int32, model.PRID)
               .AddParameter("@PTID", DbType.Int32, model.PTID)
               .AddParameter("@DEVICE_ID", DbType.String, model.DeviceId)
               .AsNonQuery() > 0;
        }

        /// <summary>
        /// To add audit logs for chart delete
        /// </summary>
        /// <param name="model">audit model</param>
        /// <returns> returns insert confirmation</returns>
        public bool InsertAuditForChartDelete(AuditModel model)
        {
            // Differs from InsertAudit in two ways. It uses the chart-delete query, and it binds
            // @PRID and @PTID through the AddParameter overload that takes an extra true argument.
            // The other four parameters are bound the same way as in InsertAudit.
            return database.CreateCommand(GatewayQueriesResource.InsertAuditForChartDelete)
               .AddParameter("@USER_ID", DbType.Int32, model.UserId)
               .AddParameter("@DT", DbType.DateTime, model.DT)
               .AddParameter("@TEMPLATE", DbType.String, model.Template)
               .AddParameter("@PRID", DbType.Int32, true, model.PRID)
               .AddParameter("@PTID", DbType.Int32, true, model.PTID)
               .AddParameter("@DEVICE_ID", DbType.String, model.DeviceId)
               .AsNonQuery() > 0;
        }
        #endregion  // PUBLIC METHODS
    }
}
