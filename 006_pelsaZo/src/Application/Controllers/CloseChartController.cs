/*
 * Validates a chart before it is closed and then uploads it. AttachModel must run first: it wires
 * the view model's commands, loads the NEMSIS report configuration and immediately calls Validate.
 * Validate merges NEMSIS schematron results with the failed data validations held by the
 * application-wide validation controller, stores Error records locally and sets the view model's
 * error, warning and success flags. CompleteCommand uploads the chart through the repository and,
 * on success, closes the local page and either locks or deletes the server-numbered chart
 * depending on KeepCharts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using pelsaZo.Application.ViewModels;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.UploadChartEngine;

namespace pelsaZo.Application.Controllers
{
    public class CloseChartController : Controller
    {
        private decimal _prid;
        private decimal _userId;
        /// <summary>
        /// Keyed by the version passed as totalVersion to the NEMSIS lookup; each value lists the
        /// schematron names to run for that version.
        /// </summary>
        private Dictionary<string, List<string>> _nemsisResultSets = new Dictionary<string, List<string>>();
        /// <summary>
        /// Combined NEMSIS and data validation results from the last Validate call.
        /// </summary>
        private List<ValidationSummaryRecord> _resultLogger;
        private Dictionary<string, TableRow> _tables;
        private ICloseChartControllerRepository _closeChartRepository;
        private CloseChartViewModel _closeChartViewModel;
        private ChartDetails _chartDetails;
        private IView _parentWindow;
        private IMessageBoxService _messageBoxService;
        private DataValidationSummaryController _dataValidationSummaryController;
        private ChartViewModel _chartViewModel;
        /// <summary>
        /// True only when loading the NEMSIS reports and rejecting invalid configurations both
        /// succeeded; gates both the NEMSIS lookups in Validate and the messages in
        /// SetChartDisplayMessage.
        /// </summary>
        private bool nemsisIsConfigured;

        public ChartController ChartController { get; set; }

        public CloseChartController(ChartDetails chartDetails, ICloseChartControllerRepository closeChartRepository)
        {
            _closeChartRepository = closeChartRepository;
            _chartDetails = chartDetails;
            // The chart id and current user id are captured once here and reused for every
            // validation and upload in this controller.
            _prid = chartDetails.PRID;
            _userId = OptiMobileContext.Current.CurrentUser.UserId;
        }

        public void AttachModel(CloseChartViewModel viewModel, IMessageBoxService messageBoxService, DataValidationSummaryController dataValidationSummaryController, ChartViewModel chartViewModel, Dictionary<string, TableRow> tables, IView parentWindow)
        {
            _chartViewModel = chartViewModel;
            _closeChartViewModel = viewModel;

            _closeChartViewModel.CompleteCommand = new RelayCommand<CloseChartViewModel>(o => CompleteCommand());
            _closeChartViewModel.JumpToPageCommand = new RelayCommand<object>(JumpToPageCommand);
            _closeChartViewModel.NemsisReports = new List<string>();
            _dataValidationSummaryController = dataValidationSummaryController;
            _messageBoxService = messageBoxService;
            _parentWindow = parentWindow;

            _tables = tables;

            try
            {
                var nemsisReports = _closeChartRepository.GetNemsisReports(_chartDetails);
                _nemsisResultSets = nemsisReports.NemsisResultSets;
                _closeChartViewModel.NemsisReports = nemsisReports.NemsisReports;
                // If this throws, nemsisIsConfigured stays false, although the result sets
                // assigned above are kept.
                _closeChartRepository.RejectInvalidNemsisConfigurations(nemsisReports.NemsisResultSets?.Keys.ToList());
                nemsisIsConfigured = true;
            }
            catch (NemsisConfigurationException exception)
            {
                // Configuration errors show their own message in the report list; any other
                // failure is logged and replaced by a generic message.
                _closeChartViewModel.NemsisReports = new List<string> { exception.Message };
            }
            catch (Exception e)
            {
                LogManager.GetLogger(LogType.FileOnly).Error("NEMSIS is not properly configured on this device.", e);
                _closeChartViewModel.NemsisReports = new List<string> { "NEMSIS is not properly configured on this device, please contact support for assistance." };

            }

            // Weak listener, so the chart view model does not keep this controller alive through
            // its PropertyChanged event.
            AddWeakEventListener(_chartViewModel, OnChartViewModelChangeProperty);
            Validate(nemsisIsConfigured);
        }

        private void OnChartViewModelChangeProperty(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            using (var gate = _chartViewModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                // Waits on the chart's changed-state gate before refreshing the display message;
                // with no chart view model the gate is null and nothing waits.
                gate?.Wait();

                SetChartDisplayMessage();
            }
        }

        public void JumpToPageCommand(object o)
        {
            // Records without both a page group and a page id cannot be navigated to and are
            // ignored; with no ChartController set nothing happens either.
            if (!(o is ValidationSummaryRecord validationSummaryRecord))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(validationSummaryRecord.PageGroupId))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(validationSummaryRecord.PageId))
            {
                return;
            }
            ChartController?.SetSelectedPage2(validationSummaryRecord.PageGroupId, validationSummaryRecord.PageId);
        }

        private void SetPrevalidationProperties()
        {
            // Disables the validate button and clears all result flags while validation runs;
            // SetPostValidationProperties sets them again.
            _closeChartViewModel.ValidateButtonEnabled = false;
            _closeChartViewModel.HasErrors = false;
            _closeChartViewModel.HasWarnings = false;
            _closeChartViewModel.IsSuccess = false;
            _closeChartViewModel.IsProcessing = false;
            _closeChartViewModel.IsResultViewerVisible = false;
        }

        public void Validate(bool nemsisIsConfigured)
        {
            var resultLogger = new List<ValidationSummaryRecord>();

            ResetResultMessages();
            SetPrevalidationProperties();
            if (nemsisIsConfigured)
            {
                foreach (var nemsisResultSet in _nemsisResultSets)
                {
                    var totalVersion = nemsisResultSet.Key;

                    foreach (var schematronName in nemsisResultSet.Value)
                    {
                        // Names are trimmed, so " ruleset " and "ruleset" query the same
                        // schematron.
                        resultLogger.AddRange(_closeChartRepository.GetNemsisValidationResults(_prid, _userId, totalVersion, schematronName.Trim()));
                    }
                }
            }

            var dataValidationResults = GetDataValidationResult();

            if (dataValidationResults.Count > 0)
            {
                LogDataValidationErrors(dataValidationResults);
            }

            _resultLogger = resultLogger.Concat(dataValidationResults).ToList();

            SetPostValidationProperties(_resultLogger);
        }

        private void LogDataValidationErrors(List<ValidationSummaryRecord> validationSummaryRecords)
        {
            // Earlier stored errors for this chart are removed first so the store reflects only
            // the current run; warnings are not stored.
            _closeChartRepository.DeleteLocalChartDataValidationErrors(_prid);

            foreach (var item in validationSummaryRecords.Where(x => x.ResultType.Equals(GenerationLoggerMessageType.Error)).ToList())
            {
                _closeChartRepository.LogLocalChartDataValidationErrors(_prid, item.RuleId, item.ActionId, item.Message, OptiMobileContext.Current.CurrentService.ServiceID);
            }
        }

        public List<ValidationSummaryRecord> GetDataValidationResult()
        {
            var result = new List<ValidationSummaryRecord>();

            // Without a summary controller no data validation results are used; otherwise the
            // shared FailedValidations list is returned.
            if (_dataValidationSummaryController == null) return result;

            result = OptiMobileContext.Current.ValidationController.FailedValidations;

            return result;
        }

        public void ResetResultMessages()
        {
            _closeChartViewModel.Messages = new List<ValidationSummaryRecord>();
        }

        public void SetPostValidationProperties(List<ValidationSummaryRecord> logger)
        {
            // An empty result list gets a single Pass record, which is added to the caller's list
            // as well; it counts as neither error nor warning, so IsSuccess becomes true.
            if (logger.Count == 0)
            {
                logger.Add(new ValidationSummaryRecord { Message = "Success!  There are no mandatory or recommended fields that need to be addressed", ResultType = GenerationLoggerMessageType.Pass});
            }

            // Sorting on a boolean puts false first, so Upload records move to the top; OrderBy is
            // stable, so other records keep their order.
            logger = logger.OrderBy(result => !(result.ResultType == GenerationLoggerMessageType.Upload)).ToList();

            _closeChartViewModel.Messages = logger;
            _closeChartViewModel.HasErrors = logger.Where(nv => nv.ResultType == GenerationLoggerMessageType.Error).Count() > 0;
            _closeChartViewModel.HasWarnings = logger.Where(nv => nv.ResultType == GenerationLoggerMessageType.Warning).Count() > 0;
            _closeChartRepository.UpdateWindowsValidationStatus(_prid, _closeChartViewModel.HasErrors, _closeChartViewModel);
            // Errors block completion outright; warnings alone allow completing with warnings.
            // With one error and two warnings: HasErrors true, IsCompleteWithWarningsAvailable
            // false, ShouldDisplayCompleteAvailable false, IsResultViewerVisible true.
            _closeChartViewModel.IsCompleteWithWarningsAvailable = !_closeChartViewModel.HasErrors && _closeChartViewModel.HasWarnings;
            _closeChartViewModel.IsResultViewerVisible = _closeChartViewModel.HasErrors || _closeChartViewModel.HasWarnings;
            _closeChartViewModel.IsSuccess = !_closeChartViewModel.HasErrors && !_closeChartViewModel.HasWarnings;
            _closeChartViewModel.ValidateButtonEnabled = true;
            _closeChartViewModel.ShouldDisplayCompleteAvailable = !_closeChartViewModel.HasErrors;

            SetChartDisplayMessage();
        }

        public void SetChartDisplayMessage()
        {
            // When NEMSIS is not configured neither the message nor IsCompleteAvailable is
            // changed.
            if (nemsisIsConfigured)
            {
                // IsShowGreen decides whether upload is offered; it is re-evaluated whenever the
                // chart view model raises PropertyChanged.
                if (_chartViewModel.IsShowGreen)
                {
                    _closeChartViewModel.ChartCompleteDisplayMessage =
                        "All mandatory rules have been satisfied. Click the \"Lock and Upload Chart\" button to upload and delete the locked PCR to the web.";
                    _closeChartViewModel.IsCompleteAvailable = true;
                }
                else
                {
                    _closeChartViewModel.ChartCompleteDisplayMessage =
                        "All mandatory rules have been satisfied, but you are off line so uploading the chart is not available.";
                    _closeChartViewModel.IsCompleteAvailable = false;
                }
            }
        }

        private void CompleteCommand()
        {
            var chart = _closeChartRepository.GetCurrentChart(_prid);

            // A missing chart is only logged here; the upload below still runs and any resulting
            // exception is handled by the catch block.
            if (chart == null)
            {
                LogManager.GetLogger(LogType.FileOnly).Error($"Chart# {_prid} was not found in the list of available charts and could not be uploaded.");
            }
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                _closeChartViewModel.IsProcessing = true;
                _closeChartViewModel.ProcessingMessage = @"Processing Upload...";

                var uploadChartHandlerConfiguration = new HandlerConfiguration { Chart = chart, LocalPrid = (int)chart.ChartId, ParentWindow = _parentWindow };
                var response = _closeChartRepository.UploadChart(uploadChartHandlerConfiguration);
                
                // Cleared after the repository call returns, whether or not the upload succeeded.
                OptiMobileContext.Current.IsChartUploading = false;

                if (response.UploadSuccess)
                {
                    _closeChartRepository.UpdatePatientCareTab();
                    //SET THE CHART TO CLOSED AND LOCAL COPY UPLOADED TO THE SERVER
                    _closeChartRepository.CloseChartPage(response.LocalPrid.Value);
                    // After the local page is closed, the chart is looked up again under the
                    // server-assigned PRID, and _prid follows it so later messages use that
                    // number.
                    var serverChart = _closeChartRepository.GetCurrentChart(response.ServerPrid.Value);
                    _prid = response.ServerPrid.Value;

                    // KeepCharts keeps a locked copy on the device; otherwise the uploaded chart
                    // is deleted locally.
                    if (_closeChartRepository.KeepCharts)
                    {
                        _closeChartRepository.LockChart(response.ServerPrid.Value);
                    }
                    else
                    {
                        _closeChartRepository.DeleteChart(serverChart);
                    }

                    _closeChartRepository.UpdatePatientCareTab();
                }
                else
                {
                    _messageBoxService.ShowOk($"Chart# {_prid} was not successfully uploaded.", "This chart has not been locked, fully uploaded or deleted.",
                        CustomDialogIcon.Warning);

                    LogManager.GetLogger(LogType.FileOnly).Warn($"Chart# {_prid} was not successfully uploaded.");
                }

                // Also reset in the finally block, so the processing indicator and the cursor
                // are restored after a failed upload as well.
                _closeChartViewModel.IsProcessing = false;
            }
            catch (Exception exception)
            {
                // Any exception from the lookup, upload or post-upload steps ends here; the user
                // sees the exception message and the full exception is logged.
                _messageBoxService.ShowOk(
                    $"Chart# {_prid} was not successfully uploaded.",
                    "This chart has not been locked, fully uploaded or deleted.\r\n" +
                    exception.Message,
                    CustomDialogIcon.Warning);

                LogManager.GetLogger(LogType.FileOnly).Error($"Chart# {_prid} was not successfully uploaded.", exception);
            }
            finally
            {
                _closeChartViewModel.IsProcessing = false;
                Cursor.Current = Cursors.Default;
            }
        }
    }
}
