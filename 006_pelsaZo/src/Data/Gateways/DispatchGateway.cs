/*
 * Answers dispatch configuration questions and writes CAD audit entries through the injected
 * IDatabase. Two checks read the same UNIT_BASE_FILTER setting and decode it as flags. Those two
 * catch any exception, log it to the file logger and return false. The remaining methods each run
 * one resource query with a single bound value and return a scalar, or write one audit row without
 * reporting a result.
 */
using pelsaZo.Application;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Framework;
using pelsaZo.Framework.Data;
using System;
using System.Data;
using telviRo.Data.Gateways;
namespace pelsaZo.Data.Gateways
{
    internal class DispatchGateway : IDispatchGateway
    {
        private IDatabase database;
        /// <summary>
        /// Counts service rows linked to module 28 with define type 'S'; IsCADEnabled treats any
        /// count above zero as enabled.
        /// </summary>
        private const string IsCADEnabledQuery = @"SELECT 
                                                Count(*)
                                          FROM 
                                                services_modules SM 
                                          INNER JOIN 
                                                SERVICES S 
                                          ON 
                                                SM.define_id=S.SERVICE_ID 
                                          WHERE 
                                                SM.define_type = 'S' 
                                          AND 
                                                SM.module_id = 28";

        /// <summary>
        /// Read by both filter checks, which decode the same value in different ways.
        /// </summary>
        private const string UnitBaseFilterQuery = @"SELECT UNIT_BASE_FILTER from SERVICE_MDT_CONFIG";

        public DispatchGateway(IDatabase database)
        {
            this.database = database;
        }

        public bool IsCADEnabled()
        {
            using (new Tracer("DispatchGateway-IsCADEnabled"))
                return (database.CreateCommand(IsCADEnabledQuery).AsScalar<Int32>() > 0);
        }

        public bool IsDefaultUnitFilterEnabled()
        {
            using (new Tracer("DispatchGateway-IsDefaultUnitFilterEnabled"))
            {
                try
                {
                    var unitBaseFilter = database.CreateCommand(UnitBaseFilterQuery).AsScalar<int?>();
                    // The unit filter is on for 1 or 3, and a null setting yields false. For
                    // example, 3 enables both this and the base filter, while 2 enables only the
                    // base filter.
                    return unitBaseFilter.HasValue ? (unitBaseFilter == 1 || unitBaseFilter == 3) : false;
                }
                catch (Exception ex)
                {
                    // Failures are logged and treated as disabled instead of being passed to the
                    // caller.
                    LogManager.GetLogger(LogType.FileLogger).Error("IsDefaultUnnitFilterEnabled", ex);
                    return false;
                }
            }
        }

        public bool IsDefaultBaseFilterEnabled()
        {
            using (new Tracer("DispatchGateway-IsDefaultBaseFilterEnabled"))
            {
                try
                {
                    var unitBaseFilter = database.CreateCommand(UnitBaseFilterQuery).AsScalar<int?>();
                    // The base filter is on for 2 or 3, so the value 3 acts as both flags
                    // combined.
                    return unitBaseFilter.HasValue ? (unitBaseFilter == 2 || unitBaseFilter == 3) : false;
                }
                catch (Exception ex)
                {
                    LogManager.GetLogger(LogType.FileLogger).Error("IsDefaultBaseFilterEnabled", ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns true when the integer scalar for this dispatch id is above zero.
        /// </summary>
        public bool GetDispatchDetailsFromPRMain(string dispatchId)
        {
            return database.CreateCommand(GatewayQueriesResource.GetDispatchDetailsFromPRMain)
                   .AddParameter("@DISPID", DbType.String, dispatchId)
                   .AsScalar<int>() > 0;
        }
        /// <summary>
        /// Stamps the entry with the current user's id, converted to Int32, and the local
        /// DateTime.Now; the value returned by AsNonQuery is ignored.
        /// </summary>
        public void SaveAuditCAD(string description)
        {
            database.CreateCommand(GatewayQueriesResource.SaveAuditCAD)
                .AddParameter("@USER_ID", DbType.Int32, Convert.ToInt32(OptiMobileContext.Current.CurrentUser.UserId))
               .AddParameter("@DT", DbType.DateTime, DateTime.Now)
                .AddParameter("@DESCR", DbType.String, description)
                .AsNonQuery();
        }
        /// <summary>
        /// Returns the scalar string found for state, as the query yields it.
        /// </summary>
        public string FindStateAbbr(string state)
        {
           return database.CreateCommand(GatewayQueriesResource.FindStateAbbr)
                    .AddParameter("@STATE", DbType.String, state)
                   .AsScalar<string>();
        }

    }
}
