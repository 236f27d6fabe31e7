// Stand-in for evteZaDBSQLite.pelsaZoDB (the maker's NEMSIS data access for this program, absent): reads the chart's rows
// from the local SQLite database through the program's export gateway.
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace evteZaDBSQLite
{
    /// <summary>Reads a chart through the export gateway: every table with a PRID column, its rows for that PRID.</summary>
    public class pelsaZoDB : IevteZaDB
    {
        private const string ChartTablesQuery =
            "SELECT m.name AS NAME FROM sqlite_master m JOIN pragma_table_info(m.name) c " +
            "WHERE m.type = 'table' AND upper(c.name) = 'PRID' ORDER BY m.name";

        /// <summary>
        /// The program's gateway (pelsaZo.Framework.Data.Gateway.MobileExportGateway, whose assembly sits above this
        /// library), bound by its method ExecuteParameterQuery(string sql, Dictionary&lt;string, string&gt; parameters).
        /// </summary>
        private readonly dynamic gateway;

        public pelsaZoDB(string schemaVersion, object gateway)
        {
            this.SchemaVersion = schemaVersion;
            this.gateway = gateway;
        }

        public string SchemaVersion { get; private set; }

        public DataSet GetChart(int prid)
        {
            var parameters = new Dictionary<string, string> { { "@PRID", prid.ToString(CultureInfo.InvariantCulture) } };
            var chart = new DataSet("Chart");
            DataTable tables = this.gateway.ExecuteParameterQuery(ChartTablesQuery, null);
            foreach (DataRow table in tables.Rows)
            {
                var name = (string)table["NAME"];
                DataTable rows = this.gateway.ExecuteParameterQuery("SELECT * FROM [" + name + "] WHERE PRID = @PRID", parameters);
                if (rows.Rows.Count > 0)
                {
                    rows = rows.DataSet == null ? rows : rows.Copy();
                    rows.TableName = name;
                    chart.Tables.Add(rows);
                }
            }

            return chart;
        }
    }
}
