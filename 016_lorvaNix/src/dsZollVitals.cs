using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace lorvaNix
{
    /// <summary>
    /// Vital signs of a ZOLL case, one SecondBySecondTrend row for each second that has readings. Time is seconds from power-on;
    /// the readings are text as the chart takes them.
    /// </summary>
    public class dsZollVitals : DataSet
    {
        public dsZollVitals()
        {
            DataSetName = "dsZollVitals";
            Tables.Add(new SecondBySecondTrendDataTable());
        }

        public SecondBySecondTrendDataTable SecondBySecondTrend
        {
            get { return (SecondBySecondTrendDataTable)Tables["SecondBySecondTrend"]; }
        }

        public class SecondBySecondTrendDataTable : DataTable, IEnumerable<DataRow>
        {
            public SecondBySecondTrendDataTable()
                : base("SecondBySecondTrend")
            {
                Columns.Add("Time", typeof(int));
                foreach (string column in new[] { "Event", "HR", "BP_S", "BP_D", "BP_M", "BP_Method", "Resp", "ET_CO2", "SP_O2", "SP_CO", "SP_MET", "TEMP", "TEMPU" })
                {
                    Columns.Add(column, typeof(string));
                }
                Columns.Add("Selected", typeof(bool));
            }

            public IEnumerator<DataRow> GetEnumerator()
            {
                return Rows.Cast<DataRow>().GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
