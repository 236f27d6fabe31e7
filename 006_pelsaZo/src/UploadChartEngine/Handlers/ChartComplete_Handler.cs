using pelsaZo.UploadChartEngine;
using pelsaZo.Wrappers;
using pelsaZo.Framework.Services.Interfaces;
namespace pelsaZo.UploadChartEngine.Handlers
{
    public class ChartComplete_Handler : BaseChartUpload_Handler, IChartUpload_Handler
    {
        #region Data Members

        private IHandlerRepository _handlerRepository;

        #endregion

        #region Initializations

        /// <summary>
        /// Initializes an instance of ChartComplete_Handler
        /// </summary>
        public ChartComplete_Handler(IHandlerRepository handlerRepository)
        {
            _handlerRepository = handlerRepository;
        }
        #endregion

        #region Implementation

        /// <summary>
        /// Handler which completes the chart
        /// </summary>
        /// <param name="sender">The HanderConfiguration definition object.</param> 
        /// <returns>The HanderResponse definition object, which contains the appropriate response to the
        /// four possible choices.  
        /// One:  Completed chart successfully that is without errors.
        /// Two:  Completes with errors, which is Chart is complete with overndaing validation errors.
        /// Three:  Uploaded the chart, but CloseChart Failed.
        /// Four:  The Chart was completed from the server with errors.</returns>
        public override HandlerResponse Handle(HandlerConfiguration sender)
        {
            // Each branch below replaces this value.
            var result = new HandlerResponse();
            if (sender == null)
            {
                return ReponseError(-1);
            }

            int chartId = _handlerRepository.GetChartId(sender.Chart);
            
            //No close chart work required to perform on the server, locally a 
            //change should still occur for telling the user that the chart
            //should be uploaded, if they care enoguh to do so.
            if (_handlerRepository.GetCloseChartAccess(chartId) == CloseChartResultType.NotAccessed)
            {
                CompleteChart(chartId);
                return ResponseComplete(sender.LocalPrid, sender.ServerPrid);
            }

            // Uses the server id from the previous handler response. This calls the repository
            // directly, so the ToggleForceCloseChartResult override in CloseChart below never
            // applies here. Value throws if that id is null.
            var closeChartResults = _handlerRepository.CloseChart(sender.LastHandlerResponse.ServerPrid.Value);

            // Negative status means the web call itself failed, which is different from the server
            // reporting validation errors.
            if (closeChartResults.StatusCode < 0)
            {
                result = HandleAlertCloseChartCallFailure(sender.LocalPrid.Value, chartId, closeChartResults);
            }
            else if (!string.IsNullOrEmpty(closeChartResults.Status) && closeChartResults.Status.ToUpper() == "FAIL")
            {
                result = HandleAlertCloseChartSuccessWithMessages(sender.LocalPrid.Value, chartId, closeChartResults);
            }
            else
            {
                CompleteChart(chartId);
                result = ResponseComplete(sender.LocalPrid, sender.ServerPrid);
            }

            return result;
        }

        /// <summary>
        /// Alerts the user that the close chart web call failed.
        /// </summary>
        /// <param name="localPrid">Local ChartId.</param>
        /// <param name="serverPrid">Server ChartId.</param>
        /// <param name="closeChartResults">The CloseChart results object.</param>
        /// <returns>HandlerResponse:  indicates whether the handler was sucessfully executed.</returns>
        public HandlerResponse HandleAlertCloseChartCallFailure(int localPrid, int serverPrid, CloseChartResults closeChartResults)
        {
            // The "serverPrid" argument passed here is the id read from the chart, which is the
            // server id after UpdateChartPrid has run.
            if (_handlerRepository.ShowMessage(ShowMessageType.OkCancel, $"Chart #{serverPrid} could not validated by the server.", "Do you want to continue with the upload to the web?\r\n\r\nClick Ok to upload to the web, ignoring any validation errors which may exist.\r\nClick Cancel to try the upload at a later time.", CustomDialogIcon.Exclamation)
                == CustomDialogResult.Ok)
            {
                CompleteChartWithErrors(serverPrid);
                return ResponseComplete(localPrid, serverPrid);
            }

            RevertChartToPartialUpload(serverPrid, closeChartResults);
            return ReponseError(serverPrid);
        }

        /// <summary>
        /// Alerts the user that the close chart webcall succeeded, but the chart is incomplete
        /// with errors.
        /// </summary>
        /// <param name="localPrid">Local ChartId.</param>
        /// <param name="serverPrid">Server ChartId.</param>
        /// <param name="closeChartResults">The CloseChart results object.</param>
        /// <returns>HandlerResponse:  indicates whether the handler was sucessfully executed.</returns>
        public HandlerResponse HandleAlertCloseChartSuccessWithMessages(int localPrid, int serverPrid, CloseChartResults closeChartResults)
        {
            var returnValue = new HandlerResponse();
            if (_handlerRepository.ShowMessage(ShowMessageType.OkCancel, $"Chart #{serverPrid} chart contains some errors.", "Do you want to continue with the upload to the web?\r\n\r\nClick Ok to upload to the web where you can address the errors.\r\nClick Cancel to return to evteZa for Windows where you can address the errors in the chart before attempting to upload again.", CustomDialogIcon.Exclamation) == CustomDialogResult.Ok)
            {
                CompleteChartWithErrors(serverPrid);
                returnValue = ResponseComplete(localPrid, serverPrid);
            }
            else
            {
                RevertChartToPartialUpload(serverPrid, closeChartResults);
                returnValue = ReponseError(serverPrid);
            }

            // Errors are recorded whether the user chooses to continue or to cancel.
            _handlerRepository.LogCloseChartErrors(serverPrid, closeChartResults);
            return returnValue;
        }

        /// <summary>
        /// Execute the process of calling on to another working component that opens the chart, and talls the server
        /// what the workable partial chart status is, and then re-closes the chart for additional editing.
        /// </summary>
        /// <param name="servrPrid">The chart to close on the server</param>
        /// <returns>The CloseChart results of the call to close chart.  Unless the setting in the app.config
        /// than the chart process will be intercepted and fed false data.</returns>
        public CloseChartResults CloseChart(int servrPrid)
        {
            CloseChartResults closeChartResults = null;
            // Any non-blank setting replaces the web call: a positive number forces a "Fail"
            // result and anything else forces "Success"; ParseError is always set.
            var compareValue = System.Configuration.ConfigurationManager.AppSettings["ToggleForceCloseChartResult"];
            if (string.IsNullOrWhiteSpace(compareValue))
            {
                closeChartResults = _handlerRepository.CloseChart(servrPrid);
            }
            else
            {
                int success = 0;
                int.TryParse(compareValue, out success);
                _handlerRepository.Log.Debug($"Close Chart result is being forced to the value {success}.");
                closeChartResults = new CloseChartResults
                {
                    StatusCode = success > 0 ? 1 : 0,
                    Status = success > 0 ? "Fail" : "Success",
                    ParseError = true,
                    StatusMessage = "Un-parsable result data"
                };
            }

            return closeChartResults;
        }

        public void CompleteChart(int chartId)
        {
            _handlerRepository.SetUploadDate(chartId);
        }

        public void CompleteChartWithErrors(int chartId)
        {
            _handlerRepository.Log.Warn(
                $"CloseChart has finished with errors for chart #{chartId} and the user has decided to complete the chart");
            _handlerRepository.Log.Info($"Chart #{chartId} can be edited server side.");
            _handlerRepository.SetUploadDate(chartId);
        }

        public void RevertChartToPartialUpload(int chartId, CloseChartResults closeChartResults)
        {
            _handlerRepository.Log.Info($"CloseChart failed and chart #{chartId} is being converted to a partial upload.");
            _handlerRepository.Log.Info($"Chart #{chartId} will not be deleted locally.");
            // Marking the chart as partial on the server means the local copy is kept for editing.
            _handlerRepository.SetPartialChartStatus(chartId, true);
            _handlerRepository.LogCloseChartErrors(chartId, closeChartResults);
        }
        #endregion
    }
}
