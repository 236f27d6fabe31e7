using pelsaZo.UploadChartEngine;
using pelsaZo.Framework.Services.Interfaces;
namespace pelsaZo.UploadChartEngine.Handlers
{    
    /// <summary>
    /// ChartUpload_Handler
    /// </summary>
    public class ChartUpload_Handler : BaseChartUpload_Handler, IChartUpload_Handler
    {
        private IHandlerRepository _handlerRepository;

        /// <summary>
        /// Initializes an instance of Chart Upload class.
        /// </summary>
        /// <param name="handlerRepository"></param>
        public ChartUpload_Handler(IHandlerRepository handlerRepository)
        {
            _handlerRepository = handlerRepository;  
        }

        /// <summary>
        /// This performs the actual upload data to the server handler.
        /// </summary>
        /// <param name="sender">The HandlerConfiguration object that contains the data structure
        /// outlining all the description to interface with the upload data character upload chart.</param>
        /// <returns>A HandlerResponse containing the results of processing for uploading to the server</returns>
        public override HandlerResponse Handle(HandlerConfiguration sender)
        {
            HandlerResponse returnObject = null;
            if(sender == null)
            {
                // Unlike the other handlers, this one returns null for a missing configuration,
                // which makes the engine loop throw.
                return returnObject;
            }

            int chartId = 0;
            try
            {
                chartId = _handlerRepository.GetChartId(sender.Chart);

                //Remove any previous issue about this, and recreate the issue 
                _handlerRepository.UpdateCloseChartValidationIssue(chartId, string.Empty);

                // Cleared around ResetUploadStatus, then set again before the upload starts.
                _handlerRepository.ChartUploading = false;
                _handlerRepository.ResetUploadStatus(chartId);
                    
                _handlerRepository.ChartUploading = true;
                _handlerRepository.HideChartBeingUploaded(chartId);
                
                System.Exception exception = _handlerRepository.UploadChart(chartId, sender.ParentWindow);

                //If no problems occurred during upload continue with success
                if (exception == null)
                {
                    //Step 3:  Update the Chart ID with the Server ID
                    int serverChartId =
                        _handlerRepository.UpdateChartPrid(sender.Chart);

                    _handlerRepository.Log.Info($"The local chart #{chartId} is being updated to chart #{serverChartId}.");
                    _handlerRepository.ResetPrid();
                    returnObject = ResponseVerifyChartClosed(chartId, serverChartId);
                }
                else
                {
                    //Upload of the chart has failed notify user and provide a reason.
                    string title = $"Chart #{chartId} could not be uploaded.";
                    _handlerRepository.ShowMessage(ShowMessageType.OK,
                        title,
                        exception.Message,
                        CustomDialogIcon.Exclamation);

                    _handlerRepository.Log.Error(title, exception);
                    returnObject = ReponseError(chartId);
                }

                return returnObject;

            }
            catch(System.Exception ex)
            {
                // chartId stays 0 if GetChartId threw.
                _handlerRepository.Log.Error($"Upload the Chart #{chartId} encountered an internal error and could not be completed.", ex);
                    returnObject = ReponseError(chartId);
                return returnObject;
            }
        }
    }
}
