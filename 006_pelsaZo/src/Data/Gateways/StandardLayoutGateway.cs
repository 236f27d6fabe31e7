/*
 * Reads one sequence value for a given prid through the injected IDatabase and returns it as a
 * decimal. The prid is bound as a 32-bit integer parameter, and the call runs inside a Tracer
 * scope.
 */
using System;
using pelsaZo.Framework.Data;
using pelsaZo.Data.Gateways.Interfaces;
using System.Data;
using pelsaZo.Domain;
using telviRo.Data.Gateways;
using pelsaZo.Framework;

namespace pelsaZo.Data.Gateways
{
    class StandardLayoutGateway : IStandardLayoutGateway
    {

        IDatabase database;
        public StandardLayoutGateway(IDatabase database)
        {
            this.database = database;
        }

        public decimal GetNextSeq(decimal prid)
        {
            using (new Tracer("StandardLayoutGateway-GetMaxSeq"))
            {
                return Convert.ToDecimal(database.CreateCommand(GatewayQueriesResource.GetMaxSeqFromPRLABS)
                   .AddParameter("@PRID", DbType.Int32, prid)
                   .AsScalar<decimal>());
            }
        }
    }
}
