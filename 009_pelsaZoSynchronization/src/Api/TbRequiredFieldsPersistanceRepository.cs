/*
 * Adjusts COMP_VALUE of the row in place, depending on FIELD_ID and COMP_OP. For a FIELD_ID listed
 * in _dateColumns, a value containing ":" is cut to its first 10 characters. For any other row
 * whose COMP_OP contains "IN", the comma-separated value is rewritten with each part
 * single-quoted.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace pelsaZo.Synchronization.Api
{
    public class TbRequiredFieldsPersistanceRepository : PersistDataRepository, IPersistDataRepository
    {
        /// <summary>
        /// FIELD_ID values whose COMP_VALUE gets truncated instead of quoted.
        /// </summary>
        List<int> _dateColumns = new List<int>() { 239, 242, 307, 381, 392, 766, 768, 815, 865, 1673, 1690 };
        public TbRequiredFieldsPersistanceRepository(System.Data.IDbConnection connection) : base(connection)
        {

        }

        /// <summary>
        /// The _dateColumns branch takes precedence, so a listed field is never quoted even when
        /// its COMP_OP contains "IN".
        /// </summary>
        public override void CorrectRowFormat(string tableName, JObject row)
        {
            int? fieldId = null;
            // A JSON null yields a null fieldId, which skips the first branch.
            if (row.ContainsKey("FIELD_ID"))
                fieldId = row["FIELD_ID"].Value<int?>();

            string compOp = null;
            if (row.ContainsKey("COMP_OP") && row["COMP_OP"] != null)
                compOp = row["COMP_OP"].ToString();

            string compValue = null;
            if (row.ContainsKey("COMP_VALUE") && row["COMP_VALUE"] != null)
                compValue = row["COMP_VALUE"].ToString();

            if (fieldId.HasValue && _dateColumns.Contains(fieldId.Value))
            {
                // Values without ":" or shorter than 10 characters stay unchanged. A 19-character
                // value containing ":" keeps only characters 0 to 9.
                if (row.ContainsKey("COMP_VALUE") && row["COMP_VALUE"] != null && row["COMP_VALUE"].ToString().Contains(":") && row["COMP_VALUE"].ToString().Length >= 10)
                {
                    row["COMP_VALUE"] = row["COMP_VALUE"].ToString().Substring(0, 10);
                }
            }
            else if (!string.IsNullOrWhiteSpace(compOp) && compOp.Contains("IN") && !string.IsNullOrWhiteSpace(compValue))
            {
                List<string> newIn = new List<string>();
                // "A,B" becomes "'A','B'"; parts are neither trimmed nor escaped.
                foreach (var part in compValue.Split(','))
                {
                    newIn.Add("'" + part + "'");
                }
                row["COMP_VALUE"] = string.Join(",", newIn) ?? "";
            }
        }
    }
}
