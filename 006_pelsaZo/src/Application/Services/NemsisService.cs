/*
 * Prepares NEMSIS export work for a chart and adds detail to validation results. GetNemsisReports
 * pairs each applicable dataset with its version list and adds one progress line per version.
 * GetNemsisValidationResults runs validation through the export service and passes this instance,
 * so that LogNemsisMessage is called back for each failing report node. It then fills each
 * result's Path and Field from the element numbers found in its message. The regex and the
 * fallback label table are static and shared by all instances.
 */
using System;
using System.Collections.Generic;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using System.Linq;
using pelsaZo.Common;
using pelsaZo.Common.RegularExpressions;
using pelsaZo.Domain;
using System.Data;
using pelsaZo.BillingCmsLevel;
using evteZa.BillingCmsLevel;

namespace pelsaZo.Application.Services
{
    public class NemsisService : INemsisService
    {

        private INemsisGateway _nemsisGateway;
        private INemsisExportService _nemsisExportService;
        private IChartService _chartService;
        private IBillingCmsLevelController _billingCmsLevelController;
        /// <summary>
        /// Matches d or e, an upper-case letter, 1 to 25 letters, any single character (the dot is
        /// unescaped) and 1 or 2 digits, as in eVitals.06.
        /// </summary>
        private const string RegExpression = "(d|e)[A-Z][A-Za-z]{1,25}.[0-9]{1,2}";

        public NemsisService(INemsisGateway nemsisGateway, INemsisExportService nemsisExportService, IChartService chartService, IBillingCmsLevelController billingCmsLevelController)
        {
            this._nemsisGateway = nemsisGateway;
            this._nemsisExportService = nemsisExportService;
            this._chartService = chartService;
            this._billingCmsLevelController = billingCmsLevelController;
        }

        public (Dictionary<string, List<string>> NemsisResultSets, List<string> NemsisReports) GetNemsisReports(ChartDetails chartDetails)
        {
            var outputList = new List<string>();
            var versions = new Dictionary<string, List<string>>();

            // A PRID that does not parse as ulong leaves prid at 0.
            ulong.TryParse(chartDetails.PRID.ToString(), out ulong prid);

            var datasets = _nemsisExportService.GetAvailableDatasets(prid).ToList();

            foreach (var dataset in datasets)
            {
                var version = _nemsisExportService.GetVersionForDataset(dataset);
                var list = new List<string>();

                // Example: "3.4.0, 3.5.0" splits into "3.4.0" and " 3.5.0"; the second part keeps
                // its leading space in both the message and the list.
                if (version.Contains(","))
                {
                    var temp = version.Split(',');
                    outputList.Add($"Generating NEMSIS {dataset}-{temp[0]} XML Export");
                    outputList.Add($"Generating NEMSIS {dataset}-{temp[1]} XML Export");
                    list.AddRange(temp);
                }
                else
                {
                    outputList.Add($"Generating NEMSIS {dataset}-{version} XML Export");
                    list.Add(version);
                }

                // Dictionary.Add throws ArgumentException if the same dataset comes back twice.
                versions.Add(dataset, list);
            }

            return (versions, outputList);
        }

        private static readonly MatchExpression matchExpression = new MatchExpression(RegExpression);
        /// <summary>
        /// Maps an element number to label text; used only when the regex finds no element number
        /// in a message.
        /// </summary>
        private static readonly Dictionary<string, List<String>> ValidationMessage = new Dictionary<string, List<String>>
        {
            { "eTimes.13", new List<string>{ "Date Available" } },
            { "eDisposition.12", new List<string>{ "Outcome" } },
            { "eDispatch.01", new List<string>{ "Dispatch Complaint" } },
            { "eResponse.15", new List<string>{ "Unit Staffing Level" } }
        };

        /// <summary>
        /// Example: a message with no element number that contains "Outcome" gets eDisposition.12
        /// from the fallback. The quoted list becomes the filter NEMSIS3_ELEMENTNUMBER in
        /// ('eDisposition.12'), and each matching row adds its PATH and DISP_NAME, joined by CRLF.
        /// Entries with an empty message or a null match list are left unchanged.
        /// </summary>
        public List<ValidationSummaryRecord> GetNemsisValidationResults(decimal prid, decimal userId, string dataset, string version)
        {
            var result = _nemsisExportService.Validate(Convert.ToInt32(prid), Convert.ToInt32(userId), dataset.ToUpper(), version, _chartService, this, _billingCmsLevelController);

            foreach (var entry in result)
            {
                if (!string.IsNullOrEmpty(entry.Message))
                {
                    List<string> matches = matchExpression.EvaluateAll(entry.Message);
                    if (matches?.Count == 0)
                    {
                        foreach (KeyValuePair<string, List<string>> v in ValidationMessage)
                        {
                            foreach (string value in v.Value)
                            {
                                if (entry.Message.Contains(value))
                                {
                                    if (!matches.Contains(v.Key))
                                    {
                                        matches.Add(v.Key);
                                    }
                                }
                            }
                        }
                    }
                    if (matches != null && matches.Any())
                    {
                        for (int i = 0; i < matches.Count; i++)
                        {
                            matches[i] = "'" + matches[i] + "'";
                        }
                        var dr = OptiMobileContext.Current.NemsisValidationDataLocations
                                        .Select("NEMSIS3_ELEMENTNUMBER in (" + string.Join(",", matches) + ")");
                        var path = new List<string>();
                        var field = new List<string>();
                        foreach (var row in dr)
                        {
                            path.Add(row["PATH"].ToString());
                            field.Add(row["DISP_NAME"].ToString());
                        }
                        entry.Path = string.Join("\r\n", path) ?? "";
                        entry.Field = string.Join("\r\n", field) ?? "";
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Nodes with no attributes are not stored. A missing RULEID is stored as empty. TYPE is
        /// read directly, and AddToGenerationLog calls this only for nodes that carry it. The
        /// node's element name and the fixed label SubmitData are stored with the text.
        /// </summary>
        public void LogNemsisMessage(System.Xml.XmlNode node, decimal prid, decimal userId, string dataset, string nemsisVersion, decimal serviceId)
        {
            if (node.Attributes != null && node.Attributes.Count > 0)
            {
                string ruleID = node.Attributes["RULEID"]?.Value ?? string.Empty;
                _nemsisGateway.InsertNemsisLogMessage(prid, ruleID, userId, dataset, nemsisVersion, node.InnerText, node.Attributes["TYPE"].Value, serviceId, node.Name, "SubmitData");
            }
        }

    }
}
