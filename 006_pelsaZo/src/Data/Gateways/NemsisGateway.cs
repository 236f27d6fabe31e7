/*
 * Writes one NEMSIS log message row for a report. The command text comes from
 * GatewayQueriesResource, each argument is bound as a named parameter, and a creation timestamp is
 * added, before the command runs as a non-query.
 */
using System;
using System.Data;
using telviRo.Data.Gateways;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Framework.Data;

namespace pelsaZo.Data.Gateways
{
    public class NemsisGateway : INemsisGateway
    {
        /// <summary>
        /// Command factory for the insert, supplied by the caller through the constructor.
        /// </summary>
        private IDatabase database;

        public NemsisGateway(IDatabase database)
        {
            this.database = database;
        }

        public bool InsertNemsisLogMessage(decimal prid, string ruleID, decimal userID, string dataset, string nemsisVersion, string reportText, string type, decimal serviceID, string reportType, string requestType)
        {
            // Parameter names must match the placeholders in the InsertNEMSISLogMessage resource
            // text. DATE_CREATED is stamped with the current time converted to UTC at the moment
            // of the call.
            var records = database.CreateCommand(GatewayQueriesResource.InsertNEMSISLogMessage)
                                                 .AddParameter("@PRID", DbType.Int32, prid)
                                                 .AddParameter("@RULE_ID", DbType.String, ruleID)
                                                 .AddParameter("@USER_ID", DbType.Int32, userID)
                                                 .AddParameter("@DATASET", DbType.String, dataset)
                                                 .AddParameter("@NEMSIS_VERSION", DbType.String, nemsisVersion)
                                                 .AddParameter("@REPORT_TEXT", DbType.String, reportText)
                                                 .AddParameter("@TYPE", DbType.String, type)
                                                 .AddParameter("@SERVICE_ID", DbType.Decimal, serviceID)
                                                 .AddParameter("@REPORT_TYPE", DbType.String, reportType)
                                                 .AddParameter("@REQUEST_TYPE", DbType.String, requestType)
                                                 .AddParameter("@DATE_CREATED", DbType.DateTime, DateTime.Now.ToUniversalTime())
                                                 .AsNonQuery();

            // AsNonQuery returns the number of affected rows, so any positive count counts as
            // success.
            return records > 0;
        }
    }
}
