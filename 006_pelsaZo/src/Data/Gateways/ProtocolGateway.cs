/*
 * Reads protocol tables and lookup rows through a database supplied to the constructor, returning
 * them as data tables or as lookup values.
 */
using System;
using telviRo.Data.Gateways;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework.Data;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace pelsaZo.Data.Gateways
{
	class ProtocolGateway: IProtocolGateway
    {
		private IDatabase database;

		public ProtocolGateway(IDatabase database)
		{
			this.database = database;
		}

		public DataTable ProtocolButtons
		{
			get
			{ 
				// A new command is built on every read of this property, so the table is queried
				// again each time and nothing is cached here.
				return database.CreateCommand(GatewayQueriesResource.GETAllTB_PRPROTOCOL_BUTTON).AsDataTable();
			}
		}

		public DataTable Protocols
		{
			get
			{
				return database.CreateCommand(GatewayQueriesResource.GETTB_PRPROTOCOL).AsDataTable();			}
		}

		public IEnumerable<FilteredLookupValue> GetFilteredLookupFor(string query)
		{
			// The query must return display text first, then value, then criteria; ToArray reads
			// every row before returning.
			return  database.CreateCommand(query).AsResult(r => new FilteredLookupValue
			{
				Display = r.GetValue<string>(0),
				Value = r.GetValue(1),
				Criteria = r.GetValue(2)
			}).ToArray();
		}
	}
}
