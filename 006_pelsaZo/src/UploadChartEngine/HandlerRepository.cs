using System;
using System.Collections.Generic;
using System.Linq;
using pelsaZo.Application;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Services;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Wrappers;
using log4net;
namespace pelsaZo.UploadChartEngine
{
    /// <summary>
    /// This class houses the majority of business knowledge to facilitate chart upload.
    /// This class could easily be reduced to a static class, but some storage of state 
    /// was introduced so external controllers and handlers would not have to be concerned with 
    /// the state information.  
    /// Consider these classes internal and are not to be used by anyone other than the handlers
    /// that are just concerned with the code of the handeling the workflow.
    /// </summary>
    public class HandlerRepository : IHandlerRepository
    {
        #region Data Members

        private ChartUploadStatusController _uploadStatusController;
        private readonly IChartService _chartService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly Wrappers.Communications _communications;

        /// <summary>
        /// Close chart executed successfully.
        /// </summary>
        public const int CloseChartExecutionSuccess = 1;

        /// <summary>
        /// Close chart was not accessed.
        /// </summary>
        public const int CloseChartNotAccessed = 0;

        /// <summary>
        /// Close chart execution failed.
        /// </summary>
        public const int CloseChartExecutionFailed = -1;

        #endregion

        #region Constructor

        /// <summary>
        /// Intialize an instance of the Uploading process.
        /// </summary>
        /// <param name="uploadStatusController">Upload satus controller that will be used to upload the chart.</param>
        /// <param name="chartService">Chart Service.</param>
        /// <param name="log">Log4Net Log.</param>
        /// <param name="messageBoxservice">Messagebox service implementation.</param>
        /// <param name="communications">Communications module.</param>
        public HandlerRepository(ChartUploadStatusController uploadStatusController, IChartService chartService, ILog log, IMessageBoxService messageBoxservice, Communications communications)
        {
            _uploadStatusController = uploadStatusController;
            _chartService = chartService;
            _messageBoxService = messageBoxservice;
            _communications = communications;
            Log = log;
        }
        #endregion
        #region Properties

        /// <summary>
        /// Sets or gets the logger.
        /// </summary>
        public ILog Log { get; set; }

        /// <summary>
        /// Gets and Sets the Chart uploading state.
        /// </summary>
        public bool ChartUploading
        {
            // The uploading flag lives in the shared application context, not in this instance, so
            // every repository sees the same value.
            get { return OptiMobileContext.Current.IsChartUploading; }
            set { OptiMobileContext.Current.IsChartUploading = value; }
        }
        
        #endregion

        #region Public Methods

        /// <summary>
        /// Checks for whether the upload has started or if the upload has finished the process.
        /// </summary>
        /// <param name="chartId">The Chart Id being checked for completion.</param>
        /// <returns>true if the chart has 100% complete, otherwise false.  </returns>
        public bool ChartComplete(int chartId)
        {
            var optiMobileContext = OptiMobileContext.Current;
            // A missing context, a missing dictionary or an empty one all count as not complete.
            if (optiMobileContext?.ChartsPrintUploadStatus?.Any() != true)
            {
                return false;
            }

            // A dictionary with entries but none for this chart counts as not complete.
            // A status of 2 means not complete; every other value counts as complete.
            return OptiMobileContext.Current.ChartsPrintUploadStatus.ContainsKey(chartId)
                && OptiMobileContext.Current.ChartsPrintUploadStatus[chartId] != 2;
        }

        /// <summary>
        /// Gets the Chart ID from the chart.
        /// </summary>
        /// <param name="chart">Chart</param>
        /// <returns>The Chart ID</returns>
        public int GetChartId(Chart chart)
        {
            return chart.ChartId.GetInt();
        }

        /// <summary>
        /// Resets the upload status for a particular record.
        /// </summary>
        /// <param name="prid">Prid</param>
        /// <returns>true if the status has been reset; otherwise false.</returns>
        public bool ResetUploadStatus(int prid)
        {
            // The connection is closed only on the normal path; if the lookup or save throws, it
            // stays open.
            _chartService.OpenConnection();
            var currentRow = _chartService.GetTableRow(TableStringDeclarations.PR_MAIN, new Dictionary<string, object>
            {
                { ColumnStringDeclarations.PRID, prid}
            });
            // Clearing PARTIAL_CHART before each upload keeps a flag left by an earlier failed
            // lock from sticking to the new attempt.
            currentRow["PARTIAL_CHART"] = null;
            var showResult = _chartService.SaveTableRow(currentRow, TableStringDeclarations.PR_MAIN,
                currentRow.IdentityColumn, string.Empty);
            _chartService.CloseConnection();
            return showResult;
        }

        /// <summary>
        /// Hides the Chart from the listviews
        /// </summary>
        /// <param name="chartId">The chart id to be hidden.</param>
        public void HideChartBeingUploaded(int chartId)
        {
            // Only charts other than the one being uploaded are hidden and marked as uploading.
            OptiMobileContext.Current.ChartViewModels.Keys.Cast<ChartViewModel>().ForEach(
                m =>
                {
                    if (OptiMobileContext.Current.ChartViewModels[m].GetDecimal() != chartId)
                    {
                        m.ShowHide(false);
                        m.IsChartUploading = true;
                    }

                });
        }
         
        /// <summary>
        /// Gets a validation summary
        /// </summary>
        /// <param name="chart">The chart being uploaded.</param>
        /// <returns>The ValidationSummaryRecord from the given chart.</returns>
        public ValidationSummaryRecord GetValidateNfirsSummaryRecord(Chart chart)
        {
            return ChartValidationService.ValidateNFIRS(GetChartId(chart).ToString(), _chartService);
        }

        /// <summary>
        /// Shows a message prompt dialog box.
        /// </summary>
        /// <param name="messageType">The Message buttons that are to be presented to the user.</param>
        /// <param name="title">The Title of the message being presented to the user</param>
        /// <param name="message">The message to present to the user.</param>
        /// <param name="icon">The icon to place on the message dialog box.</param>
        /// <returns>The dialog result that results from when the user chooses an option.</returns>
        public CustomDialogResult ShowMessage(ShowMessageType messageType, string title, string message, CustomDialogIcon icon)
        {
            var result = CustomDialogResult.Ok;
            switch (messageType)
            {
                case ShowMessageType.OK:
                    result = _messageBoxService.ShowOk(title, message, icon);
                    break;
                case ShowMessageType.OkCancel:
                    result = _messageBoxService.ShowOkCancel(title, message, icon);
                    break;
                case ShowMessageType.YesNo:
                    result = _messageBoxService.ShowYesNo(title, message, icon);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Gets whether the chart can be uploaded to the server without restriction, with restrictions or cannot be uploaded.
        /// As of this time the prior restriction will access to chart upload.
        /// </summary>
        /// <param name="chartId">The chart to evaluate</param>
        /// <returns>1 for execution success, 0 for chart not access, -1 for executed failed.</returns>
        public CloseChartResultType GetCloseChartAccess(int chartId)
        {
            // The stored attribute value is read as a sign: 0 or a missing row means not accessed,
            // negative means errors, positive means no errors.
            var attributeRow = _chartService.GetTableRow(TableStringDeclarations.PR_ATTRIBUTE, new Dictionary<string, object>()
            {
                { ColumnStringDeclarations.PRID, chartId },
                { "ATTRIBUTE", "WINDOWS_VALIDATION_STATUS" }
            });

            var value = attributeRow != null ? attributeRow["VALUE"].GetInt() : 0;
            if (value == 0)
            {
                return CloseChartResultType.NotAccessed;
            }

            if (attributeRow["VALUE"].GetInt() < 0)
            {
                return CloseChartResultType.AccessedWithErrors;
            }

            return CloseChartResultType.AccessedWithoutErrors;
        }

        /// <summary>
        /// Uploads the chart to the server.
        /// </summary>
        /// <param name="chartId">THe chart to upload to the server.</param>
        /// <param name="parentWindow">Parent Window for the upload process, it will be populated with the next
        /// parentChild relationship dialog box for displaying the results of the upload to the user.</param>
        /// <returns>null if there is no problems, otherwise the exection that is created in the processing of the upload process.</returns>
        public Exception UploadChart(int chartId, IView parentWindow)
        {
            Exception returnedException = null;
            _uploadStatusController.UploadChart(chartId, OptiMobileContext.Current.CurrentDatabaseName,
                ref returnedException, parentWindow, $"Chart #{chartId}");

            // The status controller is disposed after one upload, so a second call on the same
            // repository dereferences null at the UploadChart call above; create a new repository
            // for each upload.
            if (_uploadStatusController != null)
            {
                _uploadStatusController.Dispose();
                _uploadStatusController = null;   
            }
            return returnedException;
        }

        /// <summary>
        /// Updates the local chart id to the id obtained as a result of the user succcessfully uploading the chart for the first time.
        /// </summary>
        /// <param name="chart">The current chart whoes ChartId is to be updated locally.</param>
        /// <returns>The updated chart id.</returns>
        public int UpdateChartPrid(Chart chart)
        {
            var currentPrid = GetChartId(chart);
            // NewPrid must hold the server id set by the upload just made; ResetPrid clears it
            // afterwards so a later upload cannot pick up a stale id.
            var webPrid = _communications.NewPrid;
            _chartService.UpdateParentPrId(currentPrid, webPrid);

            //Now loop through all the tables in the DB and update all child records. 
            OptiMobileContext.Current.MetadataTables.Where(tab => tab.IsTable).ForEach(
                t =>
                {
                    if (t.Columns.Exists(c => c.ColumnName.Equals(ColumnStringDeclarations.PRID, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        _chartService.UpdatePrId(t.TableName.ToUpper(), currentPrid, webPrid);
                    }
                });

            //Update the UploadChartStatus dictionary.
            var uploadStatus = OptiMobileContext.Current.ChartsPrintUploadStatus;
            // The status entry moves to the new key under a lock so readers never see the chart
            // missing from the dictionary, or listed under both ids.
            if (uploadStatus.Where(c => c.Key == (int)chart.ChartId).Count() > 0)
            {
                lock (OptiMobileContext.Current.ChartsPrintUploadStatus)
                {
                    var chartStats =
                        uploadStatus.FirstOrDefault(c => c.Key == (int)chart.ChartId);
                    OptiMobileContext.Current.ChartsPrintUploadStatus.Remove(chartStats.Key);
                    OptiMobileContext.Current.ChartsPrintUploadStatus[webPrid] = chartStats.Value;
                }
            }

            //Update the chart and The PRMainDataTable, since the Away tool requires it.
            chart.ChartId = webPrid;
            // Reloaded because the cached PR_MAIN table still holds the old id.
            OptiMobileContext.Current.PrMainDataTable = _chartService.GetDataTable(TableStringDeclarations.PR_MAIN, new Dictionary<string, object>());
            return webPrid;
        }

        /// <summary>
        /// Resets the web chart prid value in the Communication module.  This 
        /// must be reset or some odd things may happen that could cause misses 
        /// identification of the web Chart Id.
        /// </summary>
        public void ResetPrid()
        {
            _communications.NewPrid = 0;
        }

        /// <summary>
        /// Locks and uploads the currently opened chart to the web.
        /// </summary>
        /// <param name="serverPrid">The Chart on the server to Close</param>
        /// <returns>The CloseChart result data structure that contains the status and any errors that occurred during the process</returns>
        public CloseChartResults CloseChart(int serverPrid)
        {
            _chartService.OpenConnection();
            try
            {
               // On any exception the result reports StatusCode -1 with ParseError set, which the
               // caller treats as a failed call.
               return _communications.CloseChart(OptiMobileContext.Current.CurrentUser.UserName, OptiMobileContext.Current.CurrentUser.Password, serverPrid,
                        ApplicationController.GetCurrentServiceID().GetLong(), ApplicationController.DeviceID());
            }
            catch (Exception ex)
            {
                Log.Error("Close Chart has failed with an exception.", ex);
                return new CloseChartResults { StatusCode = CloseChartExecutionFailed, ParseError = true };
            }
            finally
            {
                _chartService.CloseConnection();
            }
        }

        /// <summary>
        /// Updates to the chart that the chart is partially being uploaded.
        /// </summary>
        /// <param name="serverPrid">The server Primary Record ID.</param>
        /// <param name="isPartialChart">The new value for the partial chart item.</param>
        public void SetPartialChartStatus(int serverPrid, bool isPartialChart)
        {
            var totalID = 0;
            // A service id that does not parse as an int is sent as 0.
            int.TryParse(ApplicationController.GetCurrentServiceID(), out totalID);
            _communications.SetPartialChartStatus(totalID, serverPrid, isPartialChart);
        }

        /// <summary>
        /// Logs the close chart errors into a chart attribute record and into a log file.
        /// </summary>
        /// <param name="prid">An Iteration of the records Id</param>
        /// <param name="closeChartResults">The CloseChart results object</param>
        public void LogCloseChartErrors(int prid, CloseChartResults closeChartResults)
        {
            var validationIssue = ExtractCloseChartErrors(closeChartResults);
            _chartService.UpdateCloseChartValidationIssue(prid,validationIssue);
            Log.Error(validationIssue);
        }

        /// <summary>
        /// Extracts all of the errors that occurred during the Close Chart web call into a single string.
        /// </summary>
        /// <param name="closeChartResults">The CloseChart Results object.</param>
        /// <returns>Listing of the error messages.</returns>
        public string ExtractCloseChartErrors(CloseChartResults closeChartResults)
        {
            var errorStringBuilder = new System.Text.StringBuilder("Unable to lock chart due to validation errors.  Please address these and try to upload again, or upload and address these errors on the web.");
            // With ParseError set, Errors is skipped and only the status message is reported.
            if (!closeChartResults.ParseError)
            {
                foreach (var error in closeChartResults.Errors)
                {
                    errorStringBuilder.Append("\r\n• " + error);
                }
            }
            else
            {
                errorStringBuilder.AppendLine($"\r\n• CloseChart was not able to parse the returned data. Status {closeChartResults?.StatusMessage}");
            }

            return errorStringBuilder.ToString();
        }

        /// <summary>
        /// Sets the chart Upload date in the database
        /// </summary>
        /// <param name="serverPrid">The chart id that is being set as the upload date</param>
        public void SetUploadDate(int serverPrid)
        {
            try
            {
                // A failure here is only logged as a warning, so completing a chart never fails
                // because of the upload date.
                _chartService.SetUploadDate(serverPrid, DateTime.Now);
            }
            catch (Exception ex)
            {
                Log.Warn($"Setting the Chart#{serverPrid} has failed", ex);
            }
        }

        /// <summary>
        /// Updates the CloseChart validation issue for the chart.
        /// </summary>
        /// <param name="prid">An Iteration of the records Id</param>
        /// <param name="value">Errors that occurred in the process of the close chart webcall</param>
        public void UpdateCloseChartValidationIssue(int prid, string value)
        {
            _chartService.UpdateCloseChartValidationIssue(prid, value);
        }
        #endregion
    }
}
