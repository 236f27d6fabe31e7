using System.Collections.Generic;
using System.Data;

namespace pelsaZo.Framework.Data.Gateway
{
    /// <summary>
    /// Runs the export's SQL against the local database.
    /// </summary>
    public interface IMobileExportGateway
    {
        DataTable ExecuteParameterQuery(string sql, Dictionary<string, string> parameters);
    }
}
