/*
 * Reads and writes sedation scale records through an injected IDatabase. Each method builds one
 * command from a named query resource and binds its parameters. It then either maps result rows by
 * column position into Sedation objects or runs a non-query. Reads call ToArray inside their
 * Tracer scope, so all rows are fetched while the trace is still open. Inserts, deletes and
 * GetPrSedationScaleDetails take a prid and an event id as parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework.Data;
using telviRo.Data.Gateways;
using Newtonsoft.Json;
using pelsaZo.Framework;

namespace pelsaZo.Data.Gateways
{
    public class SedationGateway : ISedationGateway
    {
        /// <summary>
        /// Every method uses this handle, and each call creates its own command from it, so no
        /// command state carries over from one call to the next.
        /// </summary>
        IDatabase database;
        internal SedationGateway(IDatabase database)
        {
            this.database = database;
        }

      
        public Sedation[] GetSedationDetails()
        {
            using (new Tracer("SedationGateway-GetSedationDetails"))
            {
                // Columns are read by ordinal, so the query must return the scale id first and its
                // text second.
                return database.CreateCommand(GatewayQueriesResource.GetSedationScale)
                    .AsResult(p => new Sedation()
                    {
                        ScaleId = p.GetValue<int>(0),
                        RamseyText = p.GetValue<string>(1)
                    }).ToArray();
            }

        }
        public object[] GetSedationFieldNames(int scaleId)
        {
            using (new Tracer("SedationController-GetSedationFieldNames"))
            {
                // Only the first column is mapped, so each Sedation carries just RamseyText. The
                // Sedation array is returned as object[] through array covariance.
                var sdeation = database.CreateCommand(GatewayQueriesResource.GetSedationFieldNames)
                .AddParameter("@ScaleID", DbType.Int32, scaleId)
                .AsResult(p => new Sedation()
                {
                    RamseyText = p.GetValue<string>(0),                 
                }).ToArray();
               return sdeation;
            }            

        }



        public IEnumerable<Sedation> GetCollection()
        {
            using (new Tracer("SedationController-GetCollection"))
            {
                return database.CreateCommand(GatewayQueriesResource.GetSedationScaleAllDetails)
                  .AsResult(p => new Sedation()
                  {
                      Id = p.GetValue<int>(0),
                      Name = p.GetValue<string>(1),
                      FieldName = p.GetValue<string>(2),
                      FieldValue = p.GetValue<string>(3),
                      FieldNumeric = p.GetValue<int>(4),
                      ScaleId = p.GetValue<int>(5)
                  }).ToArray();
            }
        }

        public bool InsertSedationDetails(object prid, object sedationScaleId, object eventId)
        {
            bool result = false;
            using (new Tracer("SedationController-InsertSedationDetails"))
            {
                // The insert counts as success when at least one row is affected. Zero affected
                // rows gives false.
                result = database.CreateCommand(GatewayQueriesResource.InsertedationDetailsQuery)
                   .AddParameter("@PRID", DbType.Int32, prid)
                   .AddParameter("@SEDATIONSCALE_ID", DbType.Int32, sedationScaleId)
                   .AddParameter("@EVENT_ID", DbType.Int32, eventId)
                   .AsNonQuery() >= 1;
            }
            return result;

        }

        public IEnumerable<Sedation> GetPrSedationScaleDetails(object prid, object eventId)
        {
            using (new Tracer("SedationController-GetPrSedationScaleDetails"))
            {
                // Each row supplies only its id and its scale id, in that column order.
                return database.CreateCommand(GatewayQueriesResource.GetPrSedationScaleDetails)
                           .AddParameter("@PRID", DbType.Int32, prid)
                           .AddParameter("@EVENTID", DbType.Int32, eventId)
                            .AsResult(p => new Sedation()
                            {
                                Id = p.GetValue<int>(0),                             
                                ScaleId = p.GetValue<int>(1)
                            }).ToArray();
            }
        }


        public bool DeleteSedationDetails(decimal prid, decimal eventId)
        {
            using (new Tracer("SedationController-DeleteSedationDetails"))
            {
                // The affected-row count is not checked, so true is returned whenever the command
                // does not throw, even if no row matched.
                database.CreateCommand(GatewayQueriesResource.DeleteSedationDetails)
                                .AddParameter("@PRID", DbType.Int32, prid)
                                 .AddParameter("@EVENTID", DbType.Int32, eventId)
                               .AsNonQuery();

            }
            return true;
        }
    }
}
