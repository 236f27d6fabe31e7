using pelsaZo.Application;
using pelsaZo.UploadChartEngine;
using pelsaZo.Framework.Services.Interfaces;
namespace pelsaZo.UploadChartEngine.Handlers
{
    /// <summary>
    /// ChartReady_Handler
    /// This handler is responsible for verifying that the chart is able to be uploaded.
    /// </summary>
    public class ChartReady_Handler : BaseChartUpload_Handler, IChartUpload_Handler
    {
        private IHandlerRepository _handlerRepository;
        public ChartReady_Handler(IHandlerRepository handlerRepository)
        {
            _handlerRepository = handlerRepository;
        }
        public override HandlerResponse Handle(HandlerConfiguration sender)
        {
            if (sender == null)
            {
                return ReponseError(-1);
            }

            var chartId = _handlerRepository.GetChartId(sender.Chart);

            //Verify there are no NFIRS errors.
            var recordSummary = _handlerRepository.GetValidateNfirsSummaryRecord(sender.Chart);
            // NFIRS errors block the upload outright; the user cannot choose to continue.
            if (recordSummary != null && !string.IsNullOrEmpty(recordSummary.Message))
            {
                _handlerRepository.ShowMessage(ShowMessageType.OK, StringDeclarations.Error,
                    recordSummary.Message,
                    CustomDialogIcon.Stop);

                _handlerRepository.Log.Warn("NFIRS Validation has failed.  Correct errors or remove NFIRS.");
                return ReponseError(chartId);
            }

            //Verify that the chart is completed, else alert the user that the chart is incomplete and has to be uploaded partially
            if (!_handlerRepository.ChartComplete(chartId))
            {
                // An incomplete chart that the user accepts skips the local-errors check and goes
                // straight to Upload.
                return HandleIncompleteChartAlert(chartId);
            }

            return ReponseVerifyLocalChartClosedWithoutErrors(chartId);
        }


        /// <summary>
        /// Prompts the user to correct the unfinished chart to continue with the upload.
        /// </summary>
        /// <param name="chartId">The chart identification number</param>
        /// <returns>HandlerResponse:  The response containing the correct NextState and other relevent data</returns>
        public HandlerResponse HandleIncompleteChartAlert(int chartId)
        {
            if (_handlerRepository.ShowMessage(ShowMessageType.YesNo,
                StringDeclarations.Information,
                $"Chart #{chartId} is incomplete.\r\n\r\nDo you want to continue?",
                CustomDialogIcon.Information) == CustomDialogResult.Yes)
            {
                _handlerRepository.Log.Warn($"Chart #{chartId} is incomplete, and upload was continued at user request.");
                return ReponseUpload(chartId);
            }

            _handlerRepository.Log.Warn($"Chart #{chartId} is incomplete, and upload was stopped at user request.");
            return ReponseError(chartId);
        }
    }
}
