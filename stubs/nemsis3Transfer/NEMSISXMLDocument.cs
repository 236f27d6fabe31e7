// Stand-in for nemsis3Transfer.NEMSISXMLDocument (the maker's NEMSIS library, absent): the export document and its XSD
// check against the schema files found in the xsdFileDirectory setting (its version subfolder when there is one).
using System.Configuration;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace nemsis3Transfer
{
    /// <summary>The EMS dataset XML of one chart, loaded for validation.</summary>
    public class NEMSISXMLDocument : XmlDocument
    {
        /// <summary>Loads the dataset XML; of the other arguments the stand-in keeps only the version (it picks the schema folder).</summary>
        public NEMSISXMLDocument(string dataset, int requestType, string emsDataSetXml, int prid, string schemaVersion)
        {
            this.SchemaVersion = schemaVersion;
            this.LoadXml(emsDataSetXml);
        }

        internal string SchemaVersion { get; private set; }

        /// <summary>
        /// Validates the document against every .xsd in the XSD folder. With no schema there, a warning says the
        /// document was not checked, and the check counts as passed.
        /// </summary>
        public LocalReportDocument ValidateXSD()
        {
            var report = new XmlDocument();
            report.AppendChild(report.CreateElement("ValidationReport"));
            var folder = VersionFolder(ConfigurationManager.AppSettings["xsdFileDirectory"] ?? "./XSD/", this.SchemaVersion);
            var files = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.xsd") : new string[0];
            bool passed = true;
            if (files.Length == 0)
            {
                AddFinding(report, "LocalValidation", "WARNING", null, "No XSD schema for NEMSIS " + this.SchemaVersion + " in " + folder + ": the document was not checked against a schema.");
            }
            else
            {
                try
                {
                    var schemas = new XmlSchemaSet();
                    foreach (var file in files)
                    {
                        schemas.Add(null, file);
                    }

                    this.Schemas = schemas;
                    this.Validate((sender, e) =>
                    {
                        passed &= e.Severity == XmlSeverityType.Warning;
                        AddFinding(report, "LocalValidation", e.Severity == XmlSeverityType.Warning ? "WARNING" : "ERROR", null, e.Message);
                    });
                }
                catch (XmlSchemaException ex)
                {
                    passed = false;
                    AddFinding(report, "LocalValidation", "ERROR", null, "The XSD schema in " + folder + " could not be loaded: " + ex.Message);
                }
            }

            return new LocalReportDocument { ValidationPassed = passed, ValidationXML = report.OuterXml };
        }

        /// <summary>The version's subfolder of folder when it exists (for example ./XSD/3.4.0/), else folder.</summary>
        internal static string VersionFolder(string folder, string schemaVersion)
        {
            var versionFolder = Path.Combine(folder, schemaVersion ?? string.Empty);
            return Directory.Exists(versionFolder) && !string.IsNullOrEmpty(schemaVersion) ? versionFolder : folder;
        }

        /// <summary>Appends a finding node (LocalValidation or LocalSchematron) to a report's root.</summary>
        internal static void AddFinding(XmlDocument report, string kind, string type, string ruleId, string message)
        {
            var node = report.CreateElement(kind);
            node.SetAttribute("TYPE", type);
            if (!string.IsNullOrEmpty(ruleId))
            {
                node.SetAttribute("RULEID", ruleId);
            }

            node.InnerText = message;
            report.DocumentElement.AppendChild(node);
        }
    }
}
