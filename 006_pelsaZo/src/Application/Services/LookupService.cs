/*
 * Passes lookup requests from the application layer straight to the ILookupGateway given at
 * construction. Each method forwards its arguments and returns the gateway's result unchanged,
 * except the criteria overload of GetFilteredLookupFor, which filters the results in memory. The
 * service keeps no state of its own beyond the gateway reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;
using LookupValue = pelsaZo.Domain.LookupValue;

namespace pelsaZo.Application.Services
{
    internal class LookupService : ILookupService
    {
        ILookupGateway gateway;
        public LookupService(ILookupGateway gateway)
        {
            this.gateway = gateway;
        }

        public IEnumerable<LookupValue> GetLookupFor(string lookupType)
        {
            return gateway.GetLookupFor(lookupType);
        }

        public IEnumerable<LookupValue> GetFilteredLookupFor(string lookupType, object criteria)
        {
            // Fetches every filtered value for the type, keeps those whose
            // Criteria.Compare(criteria) returns true, and materializes the result with ToArray.
            // This means Compare runs once here rather than on every enumeration by the caller.
            return gateway.GetFilteredLookupFor(lookupType).Where(l => l.Criteria.Compare(criteria)).ToArray();
        }

        public IEnumerable<FilteredLookupValue> GetFilteredLookupFor(string lookupType)
        {
            // Unlike the overload above, this one applies no criteria and returns the gateway's
            // filtered values as they are.
            return gateway.GetFilteredLookupFor(lookupType);
        }
        public IEnumerable<LookupValue> GetFilteredLookupForOtherRefRec(string lookupType)
        {
            return gateway.GetFilteredLookupForOtherRefRec(lookupType);
        }
        public IEnumerable<LookupValue> GetLookupFromQuery(string lookupQuery)
        {
            return gateway.GetLookupFromQuery(lookupQuery);
        }

        public IEnumerable<LookupValue> GetLookupFromQuery(string lookupQuery, Dictionary<string, object> inputParameters)
        {
            return gateway.GetLookupFromQuery(lookupQuery, inputParameters);
        }

        public IEnumerable<Domain.MultiSelectionTable> GetTableFromQuery(string lookupQuery)
        {
            return gateway.GetTableFromQuery(lookupQuery);
        }

        public IEnumerable<Domain.MultiSelectionTable> GetPertinentTableFromQuery(string lookupQuery)
        {
            return gateway.GetPertinentTableFromQuery(lookupQuery);
        }

        public string GetLookupId(string tableName, string columnName, string value)
        {
            return gateway.GetLookupId(tableName, columnName, value);
        }

        public Data.Repositories.TableRow GetTableRow(string tableName, Dictionary<string, object> conditions)
        {
              return  gateway.GetTableRow(tableName, conditions);              
        }

    }
}
