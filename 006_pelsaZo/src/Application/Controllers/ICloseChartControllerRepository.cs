/*
 * Declares the operations a chart-closing flow depends on: loading the current chart, fetching
 * NEMSIS reports and validation results, recording local validation errors, updating validation
 * status, locking, uploading through a handler configuration, and deleting or closing the chart
 * page.
 */
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.UploadChartEngine;
using System.Collections.Generic;

namespace pelsaZo.Application.Controllers
{
    public interface ICloseChartControllerRepository
    {
        bool KeepCharts { get; }
        void CloseChartPage(decimal prid);
        void DeleteChart(Chart chart);
        Chart GetCurrentChart(decimal prid);
        (Dictionary<string, List<string>> NemsisResultSets, List<string> NemsisReports) GetNemsisReports(ChartDetails chartDetails);
        List<ValidationSummaryRecord> GetNemsisValidationResults(decimal prid, decimal userId, string dataset, string version);
        /// <summary>
        /// Unlike the other members, which key charts by a decimal id, this one takes a long, so
        /// callers must convert.
        /// </summary>
        void LockChart(long prid);
        void UpdatePatientCareTab();
        void UpdateWindowsValidationStatus(decimal prid, bool hasErrors, CloseChartViewModel closeChartViewModel);
        void DeleteLocalChartDataValidationErrors(decimal prid);
        void LogLocalChartDataValidationErrors(decimal prid, string ruleId, string actionId, string errorMessage, int serviceId);
        HandlerResponse UploadChart(HandlerConfiguration configuration);
        void RejectInvalidNemsisConfigurations(List<string> allDatasets);
    }
}
