/*
 * Contract for NEMSIS export and validation. Export and Validate take a chart id, user, dataset
 * and schema version and return validation summary records. The NEMSIS service and other
 * collaborators are passed in on each call rather than held. The remaining methods list datasets
 * and versions and check whether a version is supported.
 */
using System.Collections.Generic;
using pelsaZo.Application.ViewModels;

namespace pelsaZo.Application.Services.Interfaces
{
    public interface INemsisExportService
    {
        List<ValidationSummaryRecord> Export(int prid, string dataset, string schemaVersion, object schemaRequest, int userID, INemsisService nemsisService);

        /// <summary>
        /// Unlike Export, the chart and user ids here are decimal rather than int.
        /// </summary>
        List<ValidationSummaryRecord> Validate(decimal prid, decimal userId, string datasetValue, string nemsisVersion,
                                                       IChartService IChartService, INemsisService nemsisService,
                                                        evteZa.BillingCmsLevel.IBillingCmsLevelController billingCmsLevelController);

        IEnumerable<string> GetAvailableVersions();

        string GetVersionForDataset(string dataset);

        IEnumerable<string> GetAvailableDatasets();

        IEnumerable<string> GetAvailableDatasets(ulong prid);

        IEnumerable<string> GetAvailableDatasets(string version);

        IEnumerable<string> GetAvailableVersions(string dataset);

        bool ValidateSupportedSchemaVersion(string version);
        
    }
}
