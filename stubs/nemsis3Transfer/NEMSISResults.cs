// Stand-in for nemsis3Transfer.NEMSISResults (the maker's NEMSIS library, absent): what one export produced.
using nemsisbase;

namespace nemsis3Transfer
{
    /// <summary>The generation log and validation report of one export of a dataset.</summary>
    public class NEMSISResults
    {
        public NEMSISResults(string dataset, string schemaVersion)
        {
            this.DataSet = dataset;
            this.SchemaVersion = schemaVersion;
            this.Log = new GenerationLogger();
            this.ReportDocument = new LocalReportDocument();
        }

        /// <summary>The dataset exported (for example "STATE" or "BILL").</summary>
        public string DataSet { get; private set; }

        public string SchemaVersion { get; private set; }

        public GenerationLogger Log { get; set; }

        public LocalReportDocument ReportDocument { get; set; }
    }
}
