/*
 * Declares the SQLite connection operations. These cover the database file path and connection
 * string, and opening, reusing, re-keying and closing a connection. It also creates commands, data
 * adapters, command builders and parameters, and loads a table into a DataTable from a query and a
 * column list.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

namespace pelsaZo.Framework.Data.Sqlite
{
    public interface IConnectionManager
    {
        string DatabaseFilePath { get; set; }
        bool IsConnectionOpen { get; }
        void CloseConnection();

        string ConnectionString { get; }

        DbConnection GetOpenConnection();
        void ReKeyConnection();
        DbConnection OpenConnection();
        void Dispose();
        DbCommand CreateCommand(DbConnection connection);
        SQLiteCommandBuilder CreateCommandBuilder(DbDataAdapter dataAdapter);
        DbDataAdapter CreateDataAdapter(string commandText, IConnectionManager connection);
        void AddParameter(DbCommand command, string parameterName, object value);
        DataTable GetTable(string tableName, string query, List<DataColumn> allTableColumns);
    }
}
