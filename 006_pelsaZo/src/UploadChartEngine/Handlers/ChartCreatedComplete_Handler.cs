/*
 * Decides whether a chart may move on to the upload step, based on the validation status stored
 * for it locally. The engine runs it after ChartReady_Handler, and its Upload response leads to
 * ChartUpload_Handler.
 */
using pelsaZo.UploadChartEngine;
using pelsaZo.Framework.Services.Interfaces;

namespace pelsaZo.UploadChartEngine.Handlers
{
    /// <summary>
    /// ChartCreatedComplete_Handler
    /// </summary>
    public class ChartCreatedComplete_Handler : BaseChartUpload_Handler, IChartUpload_Handler
    {
        private IHandlerRepository _handlerRepository;
        public ChartCreatedComplete_Handler(IHandlerRepository handlerRepository)
        {
            _handlerRepository = handlerRepository; 
        }

        public override HandlerResponse Handle(HandlerConfiguration sender)
        {
            if (sender == null)
            {
                return ReponseError(-1);
            }

            var localChartId = _handlerRepository.GetChartId(sender.Chart);

            // In HandlerRepository, a missing row or a value of 0 gives NotAccessed, a negative
            // value gives AccessedWithErrors and a positive one gives AccessedWithoutErrors. Only
            // the negative case asks the user: a value of -1 prompts, while 0 or 1 goes straight
            // to Upload.
            if (_handlerRepository.GetCloseChartAccess(localChartId) == CloseChartResultType.AccessedWithErrors)
            {
                if (_handlerRepository.ShowMessage(ShowMessageType.YesNo, $"Chart #{localChartId} has unresolved issues.", $"Chart #{localChartId} still contains unresolved issues.\r\nYou can continue to upload the chart and then fix the issues when it’s uploaded to the web.  Do you want to continue?", CustomDialogIcon.Information) == CustomDialogResult.No)
                {
                    _handlerRepository.Log.Warn($"Upload of Chart# {localChartId} stopped at user request. Unresolved issues detected.");
                    // An Error response ends the engine loop, so the chart is not uploaded.
                    return ReponseError(localChartId);
                }

                _handlerRepository.Log.Warn($"Upload of Chart# {localChartId} continued with errors at user request.");
                return ReponseUpload(localChartId);
            }

            return ReponseUpload(localChartId);
        }
    }
}
