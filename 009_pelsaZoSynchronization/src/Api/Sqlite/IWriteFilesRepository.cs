/*
 * Writes a table's full list of JSON rows out either as templates or as print documents.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace pelsaZo.Synchronization.Api.Sqlite
{
    public interface IWriteFilesRepository
    {
        void WriteTemplates(List<JObject> allRows, string tableName);
        void WritePrintDocuments(List<JObject> allRows, string tableName);
    }
}
