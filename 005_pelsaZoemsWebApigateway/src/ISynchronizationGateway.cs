/*
 * Contract for fetching a version's schema data, either as script rows or as schema rows.
 */
using System.Collections.Generic;
using pelsaZo.RESTService.ResponseObjects;


namespace pelsaZo.emsWebApi.gateway
{
    public interface ISynchronizationGateway
    {
        List<SqlScriptRow> GetSchema(string version);
        List<SchemaRow> GetSchemaList(string version);
    }
}
