/*
 * Persists a table's JSON rows and returns an int count; Configure passes a
 * PersistanceConfiguration to the handler.
 */
using System.Collections.Generic;
using pelsaZo.Synchronization.Api;
using Newtonsoft.Json.Linq;

namespace pelsaZo.Synchronization
{
    public interface IDataRowPersistenceHandler
    {
        int PersistRows(List<JObject> allRows, string tableName);

        void Configure(PersistanceConfiguration persistanceConfiguration);
    }
}
