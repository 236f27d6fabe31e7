/*
 * When COMP_OP contains "IN" and COMP_VALUE is not blank, rewrites the comma-separated COMP_VALUE
 * of the row in place as a list of single-quoted items; other rows are left unchanged.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace pelsaZo.Synchronization.Api
{
    public class TbRequiredCriteriaPersistanceRepository : PersistDataRepository, IPersistDataRepository
    {
        public TbRequiredCriteriaPersistanceRepository(System.Data.IDbConnection connection) : base(connection)
        {

        }

        public override void CorrectRowFormat(string tableName, JObject row)
        {

            if (row.ContainsKey("FIELD_ID"))
                row["FIELD_ID"].Value<int?>();

            string compOp = null;
            if (row.ContainsKey("COMP_OP") && row["COMP_OP"] != null)
                compOp = row["COMP_OP"].ToString();

            string value = null;
            if (row.ContainsKey("COMP_VALUE") && row["COMP_VALUE"] != null)
                value = row["COMP_VALUE"].ToString();

            // Contains is a case-sensitive substring test, so "NOT IN" also matches but "in" does
            // not.
            if (!string.IsNullOrWhiteSpace(compOp) && compOp.Contains("IN") && !string.IsNullOrWhiteSpace(value))
            {
                List<string> newIn = new List<string>();
                // Parts are not trimmed or escaped. "A,B" becomes "'A','B'", while "A, B" becomes
                // "'A',' B'".
                foreach (var part in value.Split(','))
                {
                    newIn.Add("'" + part + "'");
                }
                row["COMP_VALUE"] = string.Join(",", newIn) ?? "";
            }
        }
    }
}
