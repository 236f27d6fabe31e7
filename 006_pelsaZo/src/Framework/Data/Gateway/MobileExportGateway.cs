/*
 * Runs one SQL text through a command from the injected database and returns the rows as a
 * DataTable, binding each dictionary entry by name.
 */
using System.Collections.Generic;
using System.Data;

namespace pelsaZo.Framework.Data.Gateway
{
    /// <summary>
    /// Runs the export's SQL against the local database, each parameter bound by name.
    /// </summary>
    public class MobileExportGateway : IMobileExportGateway
    {
        private readonly IDatabase database;

        public MobileExportGateway(IDatabase database)
        {
            this.database = database;
        }

        public DataTable ExecuteParameterQuery(string sql, Dictionary<string, string> parameters)
        {
            var command = database.CreateCommand(sql);
            // A null dictionary runs the SQL with no parameters; every value, even "5" for a
            // numeric column, is bound as a string.
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    command.AddParameter(parameter.Key, DbType.String, parameter.Value);
                }
            }
            return command.AsDataTable();
        }
    }
}
