using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Xml;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data;
using pelsaZo.Domain;
using evteZa.BillingCmsLevel;

namespace pelsaZo.Application.Services.Interfaces
{
    /// <summary>
    /// Finds which NEMSIS reports a chart needs, runs validation and logs validation messages.
    /// </summary>
    public interface INemsisService
    {
        /// <summary>
        /// Gets all the required reports for the current chart
        /// </summary>
        /// <param name="chartDetails"></param>
        /// <returns>Dictionary of string (code) and list of string (reports)</returns>
        (Dictionary<string, List<string>> NemsisResultSets, List<string> NemsisReports) GetNemsisReports(ChartDetails chartDetails);
        /// <summary>
        /// Returns validation results for the chart, dataset and version.
        /// </summary>
        List<ValidationSummaryRecord> GetNemsisValidationResults(decimal prid, decimal userId, string dataset, string version);
        /// <summary>
        /// Writes one validation message node to the log with its chart, user, dataset, version and
        /// service.
        /// </summary>
        void LogNemsisMessage(XmlNode node, decimal prid, decimal userID, string dataset, string nemsisVersion, decimal serviceID)
                                ;
    }
}
