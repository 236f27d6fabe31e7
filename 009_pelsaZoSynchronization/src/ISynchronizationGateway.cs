/*
 * Remote reads for synchronization. It lists a service's tables given their last Since times,
 * lists a table's pages, and fetches one page's records as a raw string. Async variants return the
 * raw HttpResponseMessage, and page, pageSize and since are nullable throughout.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using pelsaZo.Synchronization.ApiEntities;

namespace pelsaZo.Synchronization
{
    public interface ISynchronizationGateway
    {
        List<string> GetAllServiceTables(int serviceId, List<SynchronizationTableSince> listOfTableSince, int? pageSize, System.DateTime? since);
        List<string> GetTablePages(int serviceId, string table, int? pageSize, System.DateTime? since);
        string GetTablePageRecords(int serviceId, string table, int? page, int? pageSize, System.DateTime? since);
        Task<HttpResponseMessage> GetTablePagesAsync(int serviceId, string table, int? pageSize, System.DateTime? since);
        Task<HttpResponseMessage> GetAsync(string uri);
    }
}
