/*
 * Reads and writes "other EMS" entries tied to a record identified by prid, and builds lookup
 * lists from LookupQueriesResource queries, all through the injected IDatabase. Readers map
 * columns by position into PMHX, OtherEmsDetail or LookupValue and materialize the rows into
 * arrays before returning. Several readers take a display name from the first non-null of three
 * columns. The insert, update and delete methods send absent nullable inputs as database NULL and
 * report success as at least one affected row. Most methods run inside a Tracer scope that ends
 * after the command has finished.
 */
using telviRo.Data.Gateways;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework.Data;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System;

namespace pelsaZo.Data.Gateways
{
    [Export(typeof(ISceneGateway))]
    internal class SceneGateway : ISceneGateway
    {
        /// <summary>
        /// Assigned once in the importing constructor and used by every method.
        /// </summary>
        private IDatabase database;

        [ImportingConstructor]
        public SceneGateway(IDatabase database)
        {
            this.database = database;
        }

        /// <summary>
        /// One entry per row for the given prid: column 0 is the display text and column 1 is kept
        /// as an untyped value.
        /// </summary>
        public IEnumerable<LookupValue> GetLookupForNYcode(decimal prid)
        {
            return database.CreateCommand(LookupQueriesResource.NYLOCCODE)
                             .AddParameter("@PRID", DbType.Int32, prid)
                             .AsResult(r => new LookupValue { Display = r.GetValue<string>(0), Value = r.GetValue<object>(1) })
                             .ToArray();
        }

        public PMHX[] GetOtherEmsDetails(decimal? prid)
        {
            using (new Framework.Tracer("SceneGateway-GetOtherEmsDetails"))
            {
                // Column 4 stays nullable as EventId. A null prid is passed to @PRID as given, and
                // all rows are collected before the tracer scope ends.
                var result = database.CreateCommand(GatewayQueriesResource.GetOtherEmsDetails)
                              .AddParameter("@PRID", DbType.Int32, prid)
                              .AsResult(p => new PMHX
                              {
                                  Icd9Id = p.GetValue<int>(0),
                                  Prid = p.GetValue<decimal>(1),
                                  Name = p.GetValue<string>(2),
                                  Id = p.GetValue<decimal>(3),
                                  EventId = p.GetValue<decimal?>(4),
                              }).ToList();

                if (result == null)
                {
                    result = new List<PMHX>();
                }

                return result.ToArray();
            }
        }

        public OtherEmsDetail[] GetOtherEmsSearchDetails()
        {
            using (new Framework.Tracer("SceneGateway-GetOtherEmsSearchDetails"))
            {
                using (new Framework.Tracer("Other EMS Search Details"))
                {
                    // Runs the same OTHEREMS query as GetLookupForOtherEms but types the columns:
                    // column 1 becomes a decimal Id and column 2 becomes Scode text.
                    return database.CreateCommand(LookupQueriesResource.OTHEREMS)
                               .AsResult(p => new OtherEmsDetail
                               {
                                   Name = p.GetValue<string>(0),
                                   Id = p.GetValue<decimal>(1),
                                   Scode = p.GetValue<string>(2),
                               }).ToArray();
                }
            }
        }

        /// <summary>
        /// Column 2 is carried as FilterValue next to display column 0 and value column 1, with
        /// both values left untyped.
        /// </summary>
        public IEnumerable<LookupValue> GetLookupForOtherEms() 
        {
            return database.CreateCommand(LookupQueriesResource.OTHEREMS)
                            .AsResult(r => new LookupValue 
                            {
                                Display = r.GetValue<string>(0),
                                Value = r.GetValue<object>(1),
                                FilterValue=r.GetValue<object>(2)
                            }).ToArray();
        }

        /// <summary>
        /// The int scalar widens to decimal on return.
        /// </summary>
        public decimal GetMaxOtherEmsEvents(decimal prid)
        {
            using (new Framework.Tracer("SceneGateway-GetMaxOtherEmsEvents"))
            {
                return database.CreateCommand(GatewayQueriesResource.GetMaxOtherEmsEvents)
                                .AddParameter("@PRID", DbType.Int32, prid)
                                .AsScalar<int>();
            }
        }

        /// <summary>
        /// Each empty nullable argument or null string is replaced by DBNull.Value, so that column
        /// is written as NULL; prid is passed as given. Returns true when at least one row is
        /// affected, e.g. 1 &gt; 0.
        /// </summary>
        public bool InsertOtherEmsDetails(decimal? prid, decimal? coded, string name, decimal? UnitId, string AgencyNumber, decimal? TypeofService, int? firstAgencyOnScene)
        {
            using (new Framework.Tracer("SceneGateway-InsertOtherEmsDetails"))
            {
                return (database.CreateCommand(GatewayQueriesResource.InsertOtherEmsDetails)
                              .AddParameter("@PRID", DbType.Int32, prid)
                              .AddParameter("@CODED", DbType.Int32, coded.HasValue? coded : (object)DBNull.Value)
                              .AddParameter("@EMS_NAME", DbType.String, name ?? (object)DBNull.Value)
                              .AddParameter("@UNIT_ID", DbType.Int32, UnitId.HasValue? UnitId : (object)DBNull.Value)
                              .AddParameter("@AGENCY_NUMBER", DbType.String, AgencyNumber ?? (object)DBNull.Value)
                              .AddParameter("@TYPE_OF_SERVICE", DbType.Int32, TypeofService.HasValue ? TypeofService : (object)DBNull.Value) 
                              .AddParameter("@FIRST_AGENCY_ON_SCENE", DbType.Int32, firstAgencyOnScene.HasValue ? firstAgencyOnScene : (object)DBNull.Value))
                             .AsNonQuery() > 0;
            }
        }

        public bool UpdateOtherEmsDetails(decimal? prid, decimal? coded, string name, decimal? UnitId, string AgencyNumber, decimal? TypeofService, decimal sqlId, int? firstAgencyOnScene)
        {
            using (new Framework.Tracer("SceneGateway-UpdateOtherEmsDetails"))
            {
                return database.CreateCommand(GatewayQueriesResource.UpdateOtherEmsDetails)
                                                 .AddParameter("@SQL_PR_OTHER_EMS_ID", DbType.Int32, sqlId)
                                                 .AddParameter("@PRID", DbType.Int32, prid)
                                                 .AddParameter("@CODED", DbType.Int32, coded.HasValue ? coded : (object)DBNull.Value)
                                                 .AddParameter("@EMS_NAME", DbType.String, name ?? (object)DBNull.Value)
                                                 .AddParameter("@UNIT_ID", DbType.Int32, UnitId.HasValue ? UnitId : (object)DBNull.Value)
                                                 .AddParameter("@AGENCY_NUMBER", DbType.String, AgencyNumber ?? (object)DBNull.Value)
                                                 .AddParameter("@TYPE_OF_SERVICE", DbType.Int32, TypeofService.HasValue ? TypeofService : (object)DBNull.Value)
                                                 .AddParameter("@FIRST_AGENCY_ON_SCENE", DbType.Int32, firstAgencyOnScene.HasValue ? firstAgencyOnScene : (object)DBNull.Value)
                                                 .AsNonQuery() > 0;
            }
        }

        /// <summary>
        /// Sends prid and eventId as given and returns false when the command affects no rows.
        /// </summary>
        public bool DeleteOtherEmsDetails(decimal? prid, decimal? eventId)
        {
            using (new Framework.Tracer("SceneGateway-DeleteOtherEmsDetails"))
            { 
                return database.CreateCommand(GatewayQueriesResource.DeleteOtherEmsDetails)
                                .AddParameter("@PRID", DbType.Int32, prid)
                                .AddParameter("@EVENT_ID", DbType.Int32, eventId)
                                .AsNonQuery() > 0;
            }
        }

        public OtherEmsDetail[] GetOtherEmsCollectionDetails(decimal? prid, decimal? eventId)
        {
            using (new Framework.Tracer("SceneGateway-GetOtherEmsCollectionDetails"))
            {
                // Name takes the first non-null of columns 0, 1 and 2, so a row holding null, "A",
                // "B" gets "A". Convert.ToDecimal turns a null prid into 0 before it is sent.
                // Column 8 is read as long and cast to decimal for Id, while columns 6 and 7 stay
                // nullable.
                var result = database.CreateCommand(GatewayQueriesResource.GetOtherEmsCollectionDetails)
                            .AddParameter("@PRID", DbType.Int32, Convert.ToDecimal(prid))
                            .AsResult(p => new OtherEmsDetail
                            {
                                Name = p.GetValue<string>(0) != null ? p.GetValue<string>(0) : (p.GetValue<string>(1) != null ? p.GetValue<string>(1) : p.GetValue<string>(2)),
                                Prid = p.GetValue<decimal>(3),
                                AgencyNumber = p.GetValue<string>(4),
                                TypeOfServiceName = p.GetValue<string>(5),
                                TypeofService = p.GetValue<long?>(6),
                                EventId = p.GetValue<long?>(7),
                                Id = (decimal)p.GetValue<long>(8),
                                FirstAgencyOnSceneName = p.GetValue<string>(9),
                                FirstAgencyOnScene = p.GetValueNullableInt(10)
                            }).ToList();

                if (result == null)
                {
                    result = new List<OtherEmsDetail>();
                }
                return result.ToArray();
            }
        }

        public OtherEmsDetail[] GetEmsNamedetails(decimal? prid, decimal? eventId)
        {
            using (new Framework.Tracer("SceneGateway-GetEmsNamedetails"))
            {
                // Fills only Name, using the same first-non-null choice over columns 0 to 2. prid
                // goes through Convert.ToDecimal, so null becomes 0, while eventId is passed as
                // given.
                var result = database.CreateCommand(GatewayQueriesResource.GetEmsNamedetails)
                            .AddParameter("@PRID", DbType.Int32, Convert.ToDecimal(prid))
                            .AddParameter("@EVENT_ID", DbType.Int32, eventId)
                            .AsResult(p => new OtherEmsDetail
                            {
                                Name = p.GetValue<string>(0) != null ? p.GetValue<string>(0) : (p.GetValue<string>(1) != null ? p.GetValue<string>(1) : p.GetValue<string>(2))
                            }).ToList();

                if (result == null)
                {
                    result = new List<OtherEmsDetail>();
                }
                return result.ToArray();
            }
        }

        public OtherEmsDetail[] GetOtherEmsAgenciesDetails(decimal? prid, decimal? eventId)
        {
            using (new Framework.Tracer("SceneGateway-GetOtherEmsAgenciesDetails"))
            {
                // Id uses column 5 when it is greater than zero and otherwise column 6, so 0 and
                // 17 give 17, and a negative column 5 is also passed over. Scode falls back across
                // columns 8, 9 and 10 in the same way Name does across 0 to 2. SqlId is column 11
                // read as long.
                var result = database.CreateCommand(GatewayQueriesResource.GetOtherEmsAgenciesDetails)
                            .AddParameter("@PRID", DbType.Int32, Convert.ToDecimal(prid))
                            .AddParameter("@EVENT_ID", DbType.Int32, eventId)
                            .AsResult(p => new OtherEmsDetail
                            {
                                Name = p.GetValue<string>(0) != null ? p.GetValue<string>(0) : (p.GetValue<string>(1) != null ? p.GetValue<string>(1) : p.GetValue<string>(2)),
                                Prid = p.GetValue<decimal>(3),
                                EventId = p.GetValue<long?>(4),
                                Id = p.GetValue<decimal>(5) > 0 ? p.GetValue<decimal>(5) : p.GetValue<decimal>(6),
                                AgencyNumber = p.GetValue<string>(7),
                                Scode = p.GetValue<string>(8) != null ? p.GetValue<string>(8) : (p.GetValue<string>(9) != null ? p.GetValue<string>(9) : p.GetValue<string>(10)),
                                SqlId = p.GetValue<long>(11),
                            }).ToList();

                if (result == null)
                {
                    result = new List<OtherEmsDetail>();
                }
                return result.ToArray();
            }
        }
    }
}
