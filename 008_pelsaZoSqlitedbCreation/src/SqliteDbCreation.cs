/*
 * Creates a new SQLite database and fills it with schema DDL fetched from a synchronization
 * gateway. The constructor sets the logger and gateway; Create then builds the database, fetches
 * the schema rows for a version and passes them to ProcessSchema, which runs each row's commands
 * in order. The logger, database and gateway are static, so each new instance replaces them for
 * every instance.
 */
using System;
using System.Collections.Generic;
using log4net;
using pelsaZo.Framework.Data.Sqlite;
using meldaRel;
using pelsaZo.emsWebApi.gateway;
using pelsaZo.RESTService.ResponseObjects;


namespace pelsaZo.Sqlitedb.Creation
{
    public class SqliteDbCreation
    {
        private static ILog _log = LogManager.GetLogger(typeof(SqliteDbCreation));
        /// <summary>
        /// Each DDL row is split on a newline followed by GO, so "CREATE A\nGO\nCREATE B" yields
        /// two commands.
        /// </summary>
        private const string _commandSeparator = "\nGO";
        private static IMobileDatabase _database;
        private static ISynchronizationGateway _synchronizationGateway;

        public SqliteDbCreation(string loggerType, string baseURL)
        {
            _log = LogManager.GetLogger(loggerType);
            _synchronizationGateway = new SynchronizationGateway(new GatewayConfiguration(), baseURL);
        }

        public void Create(IConnectionManager connectionManager, string version)
        {
            _database = CreateNewDatabase(connectionManager);
            _database.Create(true);
            var databaseSchema = _synchronizationGateway.GetSchema(version);
            ProcessSchema(connectionManager, databaseSchema);
        }

        public static void ProcessSchema(IConnectionManager connectionManager, List<SqlScriptRow> databaseSchema)
        {
            foreach (var row in databaseSchema)
            {
                var commandStrings = row.Ddl.Split(new[] { _commandSeparator }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var commandString in commandStrings)
                {
                    var commandText = commandString.Trim();
                    // Pieces that are only whitespace after trimming are skipped.
                    if (!string.IsNullOrWhiteSpace(commandText))
                    {
                        try
                        {
                            DataAccessHelper.ExecuteNonQuery(connectionManager, commandText);
                        }
                        catch (Exception error)
                        {
                            _log.Error("LoadDBSchema Error with DDL: " + row.Ddl + " " + error.Message, error);
                            // The break skips the rest of this row's commands only; the outer loop
                            // still processes the next row.
                            break;
                        }
                    }
                }
            }
        }

        private static IMobileDatabase CreateNewDatabase(IConnectionManager connectionManager)
        {
            return new MobileDatabaseSQLite(connectionManager);
        }
    }
}
