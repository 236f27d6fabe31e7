// Stand-in for the cloud EKG data classes (emc.windows.chart.ekg.v1.common.dto): the JSON shapes of the api/v2/Ekg routes.
using System;
using System.Collections.Generic;

namespace emc.windows.chart.ekg.v1.common.dto
{
    public class PageResult<T>
    {
        public int? RowCount { get; set; }
        public int? TotalCount { get; set; }
        public List<T> Rows { get; set; }
    }

    public class EkgResponseRow
    {
        public int ID { get; set; }
        public string PT_NAME { get; set; }
        public string DEVICE_TYPE { get; set; }
        public string PCPRID { get; set; }
        public DateTime? POWER_ON { get; set; }
        public string MONITOR_SERIAL { get; set; }
        public long? PRID { get; set; }
        public List<string> EventUrls { get; set; }
        public List<string> ReportUrls { get; set; }
    }

    public class EventRow
    {
        public int ID { get; set; }
        public DateTime? DT_DEVICE { get; set; }
        public int? SELECTED { get; set; }
        public string COMMENTS { get; set; }
        public string BP_S { get; set; }
        public string BP_D { get; set; }
        public string BP_M { get; set; }
        public string EVENT_TYPE { get; set; }
        public string HR { get; set; }
        public string PROCEDURE { get; set; }
        public string RESP { get; set; }
        public string ETCO2 { get; set; }
        public string SPCO { get; set; }
        public string SPMET { get; set; }
        public string TEMP { get; set; }
        public string TEMPDEGREE { get; set; }
        public string TEMPMETHOD { get; set; }
        public string FIELD1 { get; set; }
        public string FIELD2 { get; set; }
        public string FIELD3 { get; set; }
        public string FIELD4 { get; set; }
        public string FIELD5 { get; set; }
        public string FIELD6 { get; set; }
        public string FIELD7 { get; set; }
        public string FIELD8 { get; set; }
    }

    public class ReportRow
    {
        public string DESCRIPTION { get; set; }
        public string REPORT_TYPE { get; set; }
        public List<ReportImage> Image { get; set; }
    }

    public class ReportImage
    {
        public byte[] BLOB_DATA { get; set; }
        public string FILE_NAME { get; set; }
        public string REF_COL1_VALUE { get; set; }
    }
}
