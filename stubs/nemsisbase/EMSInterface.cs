// Stand-in for nemsisbase.EMSInterface (the maker's NEMSIS library, absent): the builder of a chart's EMS dataset XML.
// It does not map charts to NEMSIS elements; it writes the chart's rows as plain XML, one element per table row and
// one child per filled column, under an EMSDataSet root in the NEMSIS namespace.
using System;
using System.Data;
using System.Globalization;
using System.Xml;
using evteZaDBSQLite;

namespace nemsisbase
{
    /// <summary>Builds the EMS dataset document of one chart for a dataset and NEMSIS version.</summary>
    public abstract class EMSInterface
    {
        private const string NemsisNamespace = "http://www.nemsis.org";

        private readonly string dataset;
        private readonly string schemaVersion;
        private readonly int userID;
        private readonly int? identifier;
        private XmlDocument document;

        protected EMSInterface(string dataset, string schemaVersion, int userID, int? identifier)
        {
            this.dataset = dataset;
            this.schemaVersion = schemaVersion;
            this.userID = userID;
            this.identifier = identifier;
        }

        /// <summary>Builds the document from the chart's rows; a chart with no PR_MAIN row is logged as an error and builds nothing.</summary>
        public GenerationLogger EMSDataSetCustom(int prid, IevteZaDB db)
        {
            var log = new GenerationLogger();
            this.document = null;
            DataSet chart = db.GetChart(prid);
            if (!chart.Tables.Contains("PR_MAIN"))
            {
                log.Error(string.Format(CultureInfo.InvariantCulture, "No chart with PRID {0} was found for the {1} {2} export.", prid, this.dataset, this.schemaVersion));
                return log;
            }

            var doc = new XmlDocument();
            var root = doc.CreateElement("EMSDataSet", NemsisNamespace);
            root.SetAttribute("dataset", this.dataset);
            root.SetAttribute("version", this.schemaVersion);
            root.SetAttribute("userID", this.userID.ToString(CultureInfo.InvariantCulture));
            if (this.identifier.HasValue)
            {
                root.SetAttribute("identifier", this.identifier.Value.ToString(CultureInfo.InvariantCulture));
            }

            doc.AppendChild(root);
            var report = doc.CreateElement("PatientCareReport", NemsisNamespace);
            report.SetAttribute("PRID", prid.ToString(CultureInfo.InvariantCulture));
            root.AppendChild(report);
            foreach (DataTable table in chart.Tables)
            {
                foreach (DataRow row in table.Rows)
                {
                    var element = doc.CreateElement(XmlConvert.EncodeLocalName(table.TableName), NemsisNamespace);
                    foreach (DataColumn column in table.Columns)
                    {
                        if (row[column] != DBNull.Value)
                        {
                            var field = doc.CreateElement(XmlConvert.EncodeLocalName(column.ColumnName), NemsisNamespace);
                            field.InnerText = Format(row[column]);
                            element.AppendChild(field);
                        }
                    }

                    report.AppendChild(element);
                }
            }

            this.document = doc;
            return log;
        }

        /// <summary>The built document's XML, or null before a chart was built.</summary>
        public string GetDocumentElementString()
        {
            return this.document == null ? null : this.document.DocumentElement.OuterXml;
        }

        private static string Format(object value)
        {
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            }

            if (value is byte[])
            {
                return Convert.ToBase64String((byte[])value);
            }

            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
