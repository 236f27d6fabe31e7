// Stand-in for nemsis3WS.NEMSISService (the maker's NEMSIS library, absent): the schematron check. It runs the compiled
// schematron stylesheets (.xsl/.xslt, XSLT 1.0, giving SVRL) found in the schematronFileDirectory setting (its version
// subfolder when there is one) and adds their findings to the report; it talks to no server.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Xsl;
using nemsis3Transfer;

namespace nemsis3WS
{
    /// <summary>Checks an export document against the schematron rules.</summary>
    public class NEMSISService
    {
        /// <summary>
        /// Adds a LocalSchematron node to results.ReportDocument for each failed assert or report of each stylesheet
        /// (role containing "WARN" gives WARNING, any other ERROR; the rule id is the node's id). With no stylesheet
        /// there, a warning says the rules were not checked.
        /// </summary>
        public void ValidateSchematron(NEMSISXMLDocument document, NEMSISResults results)
        {
            var report = new XmlDocument();
            report.LoadXml(results.ReportDocument.ValidationXML);
            var folder = NEMSISXMLDocument.VersionFolder(ConfigurationManager.AppSettings["schematronFileDirectory"] ?? "./SCHEMATRON/", document.SchemaVersion);
            var files = Directory.Exists(folder)
                ? Directory.GetFiles(folder).Where(f => f.EndsWith(".xsl", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".xslt", StringComparison.OrdinalIgnoreCase)).ToArray()
                : new string[0];
            if (files.Length == 0)
            {
                NEMSISXMLDocument.AddFinding(report, "LocalSchematron", "WARNING", null, "No compiled schematron stylesheet for NEMSIS " + document.SchemaVersion + " in " + folder + ": the schematron rules were not checked.");
            }

            foreach (var file in files)
            {
                try
                {
                    var stylesheet = new XslCompiledTransform();
                    stylesheet.Load(file);
                    var svrl = new XmlDocument();
                    using (var writer = svrl.CreateNavigator().AppendChild())
                    {
                        stylesheet.Transform(document, writer);
                    }

                    foreach (XmlElement finding in svrl.SelectNodes("//*[local-name()='failed-assert' or local-name()='successful-report']"))
                    {
                        var text = finding.SelectSingleNode("*[local-name()='text']");
                        var type = finding.GetAttribute("role").IndexOf("WARN", StringComparison.OrdinalIgnoreCase) >= 0 ? "WARNING" : "ERROR";
                        NEMSISXMLDocument.AddFinding(report, "LocalSchematron", type, finding.GetAttribute("id"), (text ?? finding).InnerText.Trim());
                    }
                }
                catch (Exception ex)
                {
                    NEMSISXMLDocument.AddFinding(report, "LocalSchematron", "ERROR", null, "The schematron stylesheet " + Path.GetFileName(file) + " could not be run: " + ex.Message);
                }
            }

            results.ReportDocument.ValidationXML = report.OuterXml;
        }
    }
}
