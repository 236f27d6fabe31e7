/*
 * Supplies what the SQLite deletion handler needs: a connection for transactions, a reusable
 * delete command, per-row parameter binding, and reading and clearing queued deletes by table
 * name.
 */
using System.Collections.Generic;
using System.Data;
using pelsaZo.Synchronization.Api.Sqlite;

namespace pelsaZo.Synchronization.Api
{
    public interface IDeleteDataRepository
    {
        IDbConnection Connection { get; }

        IDbCommand CreateDelete(SqliteTable sqliteTable);
        int DeleteRowsFromCodeTableDeletes(string tableName);
        SqliteTable GetSqliteTable(string tableName);
        IEnumerable<object> GetRowsFromCodeTableDeletes(string tableName);
        void SetParameters(IDbCommand command, SqliteTable sqliteTable, object row);
    }
}
