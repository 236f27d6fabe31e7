/*
 * Builds a lookup list for one state and county code by mapping each row of the GETMCD query to a
 * display text and a value, inside a trace scope.
 */
using System;
using telviRo.Data.Gateways;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework.Data;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;

namespace pelsaZo.Data.Gateways
{
    [Export(typeof(IReferringReceivingGateway))]
    internal class ReferringReceivingGateway : IReferringReceivingGateway
    {
        private IDatabase database;

        [ImportingConstructor]
        public ReferringReceivingGateway(IDatabase database)
        {
            this.database = database;
        }

        public IEnumerable<LookupValue> GetLookupForMcd(string state, decimal county)
        {
            using (new Framework.Tracer("ReferringReceivingGateway-GetLookupForMcd"))
            {
                // ToArray runs the query while the Tracer is still open, so the traced span covers
                // the database call; county is sent as Int32.
                return database.CreateCommand(GatewayQueriesResource.GETMCD)
                             .AddParameter("@STATE", DbType.String, state)
                             .AddParameter("@COUNTY", DbType.Int32, county)
                             .AsResult(l => new LookupValue { Display = l.GetValue<string>(0), Value = l.GetValue(1) })
                             .ToArray();
            }
        }
    }
}
