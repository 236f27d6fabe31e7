/*
 * Replaces a COLUMN_NAME of exactly "procedure" with "[procedure]" in the row, so the bracketed
 * name is what later steps receive; all other names pass through.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Data;

namespace pelsaZo.Synchronization.Api
{
    public class TbRptColumnsPersistanceRepository : PersistDataRepository, IPersistDataRepository
    {
        public TbRptColumnsPersistanceRepository(System.Data.IDbConnection connection) : base(connection)
        {

        }

        public override void CorrectRowFormat(string tableName, JObject row)
        {

            string colName = null;

            if (row.ContainsKey("COLUMN_NAME") && row["COLUMN_NAME"] != null)
                colName = row["COLUMN_NAME"].ToString();

            // Equals here is ordinal and case-sensitive, so "Procedure" or "PROCEDURE" are left
            // unbracketed.
            if (!string.IsNullOrWhiteSpace(colName) && colName.Equals("procedure"))
                row["COLUMN_NAME"] = "[procedure]";

        }
    }
}
