namespace pelsaZo.Application.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Common.Logger;
    using Data.Repositories;
    using Domain;
    using pelsaZo.emsWebApi.gateway;
    using pelsaZo.Framework.Data.Metadata;
    using pelsaZo.Framework.Data.Sqlite;
    using pelsaZo.Framework.Messaging;
    using pelsaZo.Framework.Services.Interfaces;
    using pelsaZo.UploadChartEngine;
    using Services.Interfaces;
    using ViewModels;
    using Wrappers;
    using static System.Configuration.ConfigurationManager;

    /// <summary>
    /// Contains close chart logic  
    /// </summary>
    /// <seealso cref="pelsaZo.Application.Controllers.ICloseChartControllerRepository" />
    public class CloseChartControllerRepository : ICloseChartControllerRepository
    {
        #region Fields

        /// <summary>
        /// The close chart viewmodel
        /// </summary>
        private CloseChartViewModel _closeChartViewModel;

        /// <summary>
        /// The data validation summary controller
        /// </summary>
        private DataValidationSummaryController _dataValidationSummaryController;

        /// <summary>
        /// The chart viewmodel
        /// </summary>
        private ChartViewModel _chartViewModel;

        /// <summary>
        /// The nemsis export service
        /// </summary>
        private readonly INemsisExportService _nemsisExportService;

        /// <summary>
        /// The nemsis service
        /// </summary>
        private readonly INemsisService _nemsisService;

        /// <summary>
        /// The chart service
        /// </summary>
        private readonly IChartService _chartService;

        /// <summary>
        /// The message box service
        /// </summary>
        private readonly IMessageBoxService _messageBoxService;

        /// <summary>
        /// The lazy load service
        /// </summary>
        private readonly Func<ChartUploadStatusController> _lazyLoadChartUploadStatusController;

        /// <summary>
        /// The connection manager
        /// </summary>
        private readonly IConnectionManager _connectionManager;

        /// <summary>
        /// The gateway controller
        /// </summary>
        private readonly IGatewayController _gatewayController;

        /// <summary>
        /// The messenger
        /// </summary>
        private readonly IMessenger _messenger;

        /// <summary>
        /// The authorization Gateway
        /// </summary>
        private readonly IAuthorizationGateway _authorizationGateway;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="CloseChartControllerRepository" /> class.
        /// </summary>
        /// <param name="chartService">The chart service.</param>
        /// <param name="nemsisExportService">The nemsis export service.</param>
        /// <param name="nemsisService">The nemsis service.</param>
        /// <param name="connectionManager">The connection manager.</param>
        /// <param name="gatewayController">The gateway controller.</param>
        /// <param name="lazyLoadChartUploadStatusController">The lazy load chart upload status controller.</param>
        /// <param name="messenger">The messenger.</param>
        /// <param name="authorizationGateway">The authorization gateway.</param>
        /// <param name="messageBoxService">The message box service.</param>
        public CloseChartControllerRepository(
                                                IChartService chartService, INemsisExportService nemsisExportService,
                                                INemsisService nemsisService, IConnectionManager connectionManager,
                                                IGatewayController gatewayController, Func<ChartUploadStatusController> lazyLoadChartUploadStatusController,
                                                IMessenger messenger, IAuthorizationGateway authorizationGateway, IMessageBoxService messageBoxService)
        {
            this._messenger = messenger;
            this._connectionManager = connectionManager;
            this._gatewayController = gatewayController;
            this._chartService = chartService;
            this._lazyLoadChartUploadStatusController = lazyLoadChartUploadStatusController;
            this._nemsisExportService = nemsisExportService;
            this._nemsisService = nemsisService;
            this._authorizationGateway = authorizationGateway;
            this._messageBoxService = messageBoxService;
        }

        #region Publics

        /// <summary>
        /// Gets a value indicating whether [keep charts].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [keep charts]; otherwise, <c>false</c>.
        /// </value>
        public bool KeepCharts => this._chartService.GetKeepCharts();

        /// <summary>
        /// Rejects the invalid nemsis configurations.
        /// </summary>
        /// <param name="allDatasets">All datasets.</param>
        /// <exception cref="NemsisConfigurationException">NEMSIS Extraction is turned off.</exception>
        public void RejectInvalidNemsisConfigurations(List<string> allDatasets)
        {
            if (allDatasets == null || !allDatasets.Any())
            {
                // A null or empty list is treated as extraction being turned off, so callers never
                // get a silent pass with nothing validated.
                throw new NemsisConfigurationException("NEMSIS Extraction is turned off.");
            }

            // Datasets are checked in list order and the first bad one throws, so later datasets
            // are not checked at all.
            foreach (var dataset in allDatasets)
            {
                this.ValidateNemsisConfiguration(dataset);
            }
        }

        /// <summary>
        /// Validates the nemsis configuration.
        /// </summary>
        /// <param name="dataset">The dataset.</param>
        /// <exception cref="NemsisConfigurationException">NEMSIS Extraction for the dataset {dataset} is not correctly configured for this service. Please contact support.
        /// </exception>
        /// <exception cref="NemsisConfigurationException">NEMSIS Extraction for dataset {dataset} is using version {configVersion} which is not supported. Please contact support.</exception>
        public void ValidateNemsisConfiguration(string dataset)
        {
            // A dataset with no version (null, empty or whitespace) counts as not configured,
            // which is reported separately from a version that is present but unsupported.
            var configVersion = this._nemsisExportService.GetVersionForDataset(dataset);
            if (string.IsNullOrWhiteSpace(configVersion))
            {
                throw new NemsisConfigurationException(
                    $"NEMSIS Extraction for the dataset {dataset} is not correctly configured for this service. Please contact support.");
            }

            // The version is passed exactly as configured; it is not trimmed here, unlike the
            // version given to GetNemsisValidationResults.
            if (!this._nemsisExportService.ValidateSupportedSchemaVersion(configVersion))
            {
                throw new NemsisConfigurationException(
                    $"NEMSIS Extraction for dataset {dataset} is using version {configVersion} which is not supported. Please contact support.");
            }
        }

        /// <summary>
        /// Closes the chart page.
        /// </summary>
        /// <param name="prid">The prid.</param>
        public void CloseChartPage(decimal prid)
        {
            // FirstOrDefault on a dictionary yields a default pair when nothing matches, so Key is
            // null and the cast gives null rather than throwing; only an open chart view is
            // closed.
            var key = OptiMobileContext.Current.ChartViewModels.Where(c => c.Value.Compare(prid)).FirstOrDefault().Key as ChartViewModel;

            if (key != null)
            {
                // The flag is set before Close so the close runs through the invoke path, as this
                // may be called off the UI thread.
                key.IsInvokeRequired = true;
                key.Close();
            }
        }

        /// <summary>
        /// Deletes the chart.
        /// </summary>
        /// <param name="chart">The chart.</param>
        public void DeleteChart(Chart chart)
        {
            // The PR_MAIN row is read before it is deleted, because the EVTEZA_PRID value is
            // needed to re-point child charts and is gone once the row is removed.
            var prMain = this._chartService.GetTableRow(
                TableStringDeclarations.PR_MAIN,
                new Dictionary<string, dynamic> { { ColumnStringDeclarations.PRID, chart.ChartId } });

            // Only a positive EVTEZA_PRID counts as a parent link; zero or below leaves other
            // charts untouched. Both ids are narrowed with Convert.ToInt32, which throws on values
            // beyond Int32 range.
            if (prMain != null && prMain["EVTEZA_PRID"].GetDecimal() > 0)
            {
                this._chartService.UpdateParentPrId(Convert.ToInt32(chart.ChartId), Convert.ToInt32(prMain["EVTEZA_PRID"].GetDecimal()));
            }

            // PR_MAIN is deleted before the metadata-driven pass; RemoveRow may delete it again by
            // PRID, which then finds no row.
            this._chartService.DeleteRow(TableStringDeclarations.PR_MAIN, string.Format(" PRID = {0}", chart.ChartId)); // delete the pr_main row first

            var metadataTables = OptiMobileContext.Current.MetadataTables;

            // With no metadata loaded, only PR_MAIN is removed. Entries that are not tables are
            // skipped.
            metadataTables?.Where(tab => tab.IsTable)
                          .ForEach(t => this.RemoveRow(chart, t));
        }

        /// <summary>
        /// Gets the current chart.
        /// </summary>
        /// <param name="prid">The prid of the chart selected.</param>
        /// <returns>The current chart</returns>
        public Chart GetCurrentChart(decimal prid)
        {
            // Returns null when no loaded chart has this id.
            return this._chartService.GetCharts.FirstOrDefault(chart => chart.ChartId == prid);
        }

        /// <summary>
        /// Gets all available reports for the given prid
        /// </summary>
        /// <param name="chartDetails">The chart details.</param>
        /// <returns>The nemsis reports.</returns>
        public (Dictionary<string, List<string>> NemsisResultSets, List<string> NemsisReports) GetNemsisReports(ChartDetails chartDetails) =>
                this._nemsisService.GetNemsisReports(chartDetails);

        /// <summary>
        /// Gets the nemsis validation results.
        /// </summary>
        /// <param name="prid">The prid.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="dataset">The dataset.</param>
        /// <param name="version">The version.</param>
        /// <returns>The validation summary records.</returns>
        public List<ValidationSummaryRecord> GetNemsisValidationResults(decimal prid, decimal userId, string dataset, string version) =>
                                       this._nemsisService.GetNemsisValidationResults(prid, userId, dataset, version.Trim());

        /// <summary>
        /// Locks the chart.
        /// </summary>
        /// <param name="prid">The prid.</param>
        public void LockChart(long prid) => this._chartService.LockChart(prid);

        /// <summary>
        /// Updates the validation status.
        /// </summary>
        /// <param name="prid">The prid.</param>
        /// <param name="hasErrors">if set to <c>true</c> [has errors].</param>
        /// <param name="closeChartViewModel">The close chart viewmodel.</param>
        public void UpdateWindowsValidationStatus(decimal prid, bool hasErrors, CloseChartViewModel closeChartViewModel)
        {
            // The setting must be exactly the lowercase string "true"; any other value, or a
            // missing key, uses the real validation outcome.
            var toggleCloseChartExecution = AppSettings["ToggleForceCloseChartExecution"];
            if (toggleCloseChartExecution == "true")
            {
                LogManager.GetLogger(LogType.File).Debug("ToggleForceCloseChartExecution is turned on PR_ATTRIBUTE will be set to a true value.");
                this._chartService.UpdateWindowsValidationStatus(prid, 1);
            }
            else
            {
                // The hasErrors parameter is ignored; the status comes from the view model, -1 for
                // errors and 1 for none.
                this._chartService.UpdateWindowsValidationStatus(prid, closeChartViewModel.HasErrors ? -1 : 1);
            }

            // The NEMSIS status is updated in every branch, after the Windows status.
            this._chartService.UpdateWindowsNemsisValidationStatus(prid);
        }

        /// <summary>
        /// Updates the patient care tab.
        /// </summary>
        public void UpdatePatientCareTab()
        {
            this._messenger.Send<object, PatientRecordController>(StringDeclarations.UpdateRecords);
        }

        /// <summary>
        /// Uploads the chart.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <returns>HandlerResponse</returns>
        public HandlerResponse UploadChart(HandlerConfiguration configuration)
        {
            // A new handler repository and engine are built for every upload, so the status
            // controller factory is invoked each time.
            var communication = Communications.GetInstanceOfEmsCommunication(this._connectionManager, this._gatewayController);
            var handlerRepository = new HandlerRepository(
                                                            this._lazyLoadChartUploadStatusController.Invoke(), this._chartService,
                                                            LogManager.GetLogger(LogType.File),
                                                            this._messageBoxService, communication);

            var uploadChartEngine =
                                new pelsaZo.UploadChartEngine.UploadChartEngine(
                                    new UploadChartConfiguration
                                    {
                                        Handlers = UploadChartConfiguration
                                                       .GetUploadHandlers(
                                                           handlerRepository),
                                    });

            return uploadChartEngine.Upload(configuration);
        }
        #endregion

        #region private method

        /// <summary>
        /// Removes the row.
        /// </summary>
        /// <param name="chart">The chart.</param>
        /// <param name="tableMetadata">The table metadata.</param>
        private void RemoveRow(Chart chart, TableMetadata tableMetadata)
        {
            // Tables keyed by PRID delete by chart, unless listed in TablesToDeleteOverridePrid
            // (compared upper case), in which case they fall through to the PTID rules if they
            // have a PTID column.
            if (tableMetadata.Columns.Exists(
                c => c.ColumnName.Equals(
                     ColumnStringDeclarations.PRID,
                     StringComparison.InvariantCultureIgnoreCase))
                && !OptiMobileContext
                    .Current
                    .TablesToDeleteOverridePrid
                    .Contains(tableMetadata.TableName.ToUpper()))
            {
                this._chartService
                            .DeleteRow(tableMetadata.TableName, $" PRID = {chart.ChartId}");
            }
            else if (tableMetadata.Columns.Exists(
                      c => c.ColumnName.Equals(
                        ColumnStringDeclarations.PTID,
                        StringComparison.InvariantCultureIgnoreCase)))
            {
                // Patient-level tables in this list are shared across charts, so they are only
                // cleared once the patient has no charts left. This relies on the chart's own
                // PR_MAIN row already being gone when the count is taken.
                if (OptiMobileContext
                    .Current
                    .TablesToDeleteRelatedToPtid
                    .Select(s => s.ToUpper()).Contains(
                        tableMetadata.TableName.ToUpper()))
                {
                    if (this._chartService
                              .GetPatientChartCount(chart.PTID) <= 0)
                    {
                        this._chartService
                            .DeleteRow(
                                tableMetadata.TableName,
                                $" PTID = {chart.PTID}");
                    }
                }
                else
                {
                    // PTID tables not in the list are deleted for the patient at once, whatever
                    // other charts exist.
                    this._chartService.DeleteRow(
                        tableMetadata.TableName,
                        $" PTID = {chart.PTID}");
                }
            }
        }

        public void DeleteLocalChartDataValidationErrors(decimal prid) =>
            this._chartService.DeleteLocalChartDataValidationErrors(prid);

        public void LogLocalChartDataValidationErrors(decimal prid, string ruleId, string actionId, string errorMessage,
                                                        int serviceId) =>
                                                        _chartService.LogLocalChartDataValidationErrors(prid, ruleId,
                                                                                                        actionId,
                                                                                                        errorMessage,
                                                                                                        serviceId);

        #endregion
    }

    /// <summary>
    /// Nemsis Config exception.
    /// </summary>
    /// <seealso cref="System.Exception" />
    public class NemsisConfigurationException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NemsisConfigurationException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public NemsisConfigurationException(string message) : base(message)
        {
        }
    }
}
