/*
 * Checks the database schema and contents through DataContext.Current.Database. It tests whether
 * tables and columns exist and whether tables hold rows, by running INFORMATION_SCHEMA or SELECT 1
 * queries and counting returned rows. Array overloads loop over the single-name checks and collect
 * the names that failed into out lists. Names are spliced into SQL text, so string values are
 * quote-escaped and table identifiers bracket-quoted first. A static mobile export gateway is also
 * kept for running arbitrary SQL and gathering error messages.
 */
using pelsaZo.Data.Repositories;
using pelsaZo.Framework.Data.Gateway;
using System;
using System.Collections.Generic;

namespace pelsaZo.Application.Services
{
    public static class TestingService
    {
        /// <summary>
        /// Throws when no database is set up. Otherwise it substitutes the escaped name into the
        /// query and returns true if INFORMATION_SCHEMA.TABLES returned any row.
        /// </summary>
        public static bool TableExists(String tableName)
        {
            if (DataContext.Current.Database == null) { throw new Exception("Database not setup"); }

            return DataContext.Current.Database.CreateCommand(@"
                SELECT 1
                FROM INFORMATION_SCHEMA.TABLES
                WHERE TABLE_NAME = ':TABLENAME'".Replace(":TABLENAME", EscapeLiteral(tableName))).AsDataTable().Rows.Count > 0 ? true : false;
        }

        /// <summary>
        /// Checks each name in turn; missingTables lists the names not found in order, and the
        /// result is true only if the list is empty.
        /// </summary>
        public static bool TableExists(String[] tableNames, out List<String> missingTables)
        {
            if (DataContext.Current.Database == null) { throw new Exception("Database not setup"); }

            missingTables = new List<String>();

            foreach (String table in tableNames)
            {
                if (!TableExists(table))
                {
                    missingTables.Add(table);
                }
            };

            return missingTables.Count == 0 ? true : false;
        }

        /// <summary>
        /// Each entry must be "TABLE COLUMN TYPE" separated by single spaces. The dataType part is
        /// required by the split but not used in the query.
        /// </summary>
        public static Boolean ColumnExists(String[] parameters, out List<Tuple<String, String>> missing)
        {
            if (DataContext.Current.Database == null) { throw new Exception("Database not setup"); }

            missing = new List<Tuple<String, String>>();

            foreach (String param in parameters)
            {
                try
                {
                    // An entry with fewer than three parts throws IndexOutOfRangeException, which
                    // the catch below records.
                    String[] parts = param.Split(' ');

                    String name = parts[0];
                    String column = parts[1];

                    String dataType = parts[2];

                    if (!ColumnExists(name, column, dataType)) { missing.Add(new Tuple<string, string>(name, column)); }
                }
                catch (Exception ex)
                {
                    // A failing entry is recorded as (whole entry, exception message), e.g. a
                    // missing table adds ("T C int", "Table doesn't exist").
                    missing.Add(new Tuple<string, string>(param, ex.Message));
                }
            }

            return missing.Count == 0;
        }
        /// <summary>
        /// Throws "Table doesn't exist" instead of returning false when the table itself is absent.
        /// </summary>
        public static bool ColumnExists(String tableName, String columnName, String dataType)
        {
            if (DataContext.Current.Database == null) { throw new Exception("Database not setup"); }

            if (TableExists(tableName))
            {
                return DataContext.Current.Database.CreateCommand(@"
                    SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS
                    WHERE TABLE_NAME = ':TABLENAME' AND 
                    COLUMN_NAME = ':COLUMNNAME'".Replace(":TABLENAME", EscapeLiteral(tableName)).Replace(":COLUMNNAME", EscapeLiteral(columnName))).AsDataTable().Rows.Count > 0;
            }
            else
            {
                throw new Exception("Table doesn't exist");
            }
        }

        public static bool ColumnExists(String tableName, String column, String dataType, out List<String> missingColumns) {
            if (DataContext.Current.Database == null) { throw new Exception("Database not setup"); }

            missingColumns = new List<String>();

            if (!ColumnExists(tableName, column, dataType)) { missingColumns.Add(tableName); }



            return missingColumns.Count == 0;
        }

        /// <summary>
        /// Runs SELECT 1 against the bracket-quoted table and returns true if at least one row
        /// comes back; a missing table throws.
        /// </summary>
        public static bool HasRows(String tableName)
        {
            if (DataContext.Current.Database == null) { throw new Exception("Database not setup"); }

            if (TableExists(tableName))
            {
                return DataContext.Current.Database.CreateCommand(@"SELECT 1 FROM :TABLENAME".Replace(":TABLENAME", QuoteIdentifier(tableName))).AsDataTable().Rows.Count > 0;
            }
            else
            {
                throw new Exception("Table doesn't exist");
            }
        }

        /// <summary>
        /// A missing table throws from the single-table HasRows and is not caught, so it ends the
        /// loop.
        /// </summary>
        public static Boolean HasRows(String[] tableNames, out List<String> missingRows)
        {
            if (DataContext.Current.Database == null) { throw new Exception("Database not setup"); }

            missingRows = new List<String>();

            foreach (String table in tableNames)
            {
                if (!HasRows(table))
                {
                    missingRows.Add(table);
                }
            };

            return missingRows.Count == 0;
        }

        /// <summary>
        /// Doubles single quotes so a name can sit inside a SQL string literal, e.g. O'Brien
        /// becomes O''Brien; null is returned unchanged.
        /// </summary>
        private static String EscapeLiteral(String value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Wraps the name in brackets and doubles any closing bracket, e.g. a]b becomes [a]]b].
        /// Null becomes [].
        /// </summary>
        private static String QuoteIdentifier(String value)
        {
            return "[" + (value ?? String.Empty).Replace("]", "]]") + "]";
        }

/// <summary>
/// Created once, when the class is first used, from the database current at that moment, and shared
/// by all later calls.
/// </summary>
static IMobileExportGateway gateway = new MobileExportGateway(DataContext.Current.Database);

        public static void AddParameter(String key, String value)
        {
        }

        public static void SetPersistentParameters(bool value)
        {
        }

        /// <summary>
        /// Runs the SQL with no parameters. Any exception is caught and recorded as "name:message"
        /// in errorMsg, and false is returned. Success returns true and adds nothing.
        /// </summary>
        public static Boolean QueryMobileGateway(String sql, String name, List<String> errorMsg)
        {
            try
            {
                gateway.ExecuteParameterQuery(sql, (Dictionary<String, String>)null);
            }
            catch (Exception ex)
            {
                errorMsg.Add(name + ":" + ex.Message);
                return false;
            }
            return true;
        }
    }
}
