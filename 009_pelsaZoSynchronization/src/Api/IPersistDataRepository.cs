/*
 * Lets callers reformat a JSON row for a named table and fetch that table's SQLite metadata.
 */
using pelsaZo.Synchronization.Api.Sqlite;
using Newtonsoft.Json.Linq;

namespace pelsaZo.Synchronization.Api
{
    public interface IPersistDataRepository
    {
        void CorrectRowFormat(string tableName, JObject row);

        SqliteTable GetSqliteTable(string tableName);
    }
}
