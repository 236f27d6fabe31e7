/*
 * Builds the HandlerResponse values that every upload handler returns. UploadChartEngine reads
 * NextState from each response to pick the next handler, and its loop ends on Error or Complete.
 * The Error, Upload and VerifyLocalChartClosedWithoutErrors builders set ServerPrid to -1 and
 * leave UploadSuccess false. Only the VerifyChartClosed and Complete builders carry a server id
 * and set UploadSuccess.
 */
namespace pelsaZo.UploadChartEngine.Handlers
{
    /// <summary>
    /// BaseChartUpload handler.
    /// </summary>
    public class BaseChartUpload_Handler : IChartUpload_Handler
    {
        /// <summary>
        /// Initializes an instance for BaseChart
        /// </summary>
        public virtual HandlerResponse Handle(HandlerConfiguration sender)
        {
            // NextState defaults to Error here, so a handler that does not override Handle stops
            // the engine loop.
            return new HandlerResponse();
        }

        /// <summary>
        /// Handler response.
        /// </summary>
        /// <param name="chartId">The Chart ID</param>
        /// <returns>The Error responses</returns>
        public HandlerResponse ReponseError(int? chartId)
        {
            return new HandlerResponse { LocalPrid = chartId, ServerPrid = -1, NextState = UploadStateType.Error };
        }

        public HandlerResponse ReponseUpload(int? chartId)
        {
            return new HandlerResponse { LocalPrid = chartId, ServerPrid = -1, NextState = UploadStateType.Upload };
        }

        public HandlerResponse ReponseVerifyLocalChartClosedWithoutErrors(int? chartId)
        {
            return new HandlerResponse { LocalPrid = chartId, ServerPrid = -1, NextState = UploadStateType.VerifyLocalChartClosedWithoutErrors };
        }

        public HandlerResponse ResponseVerifyChartClosed(int? chartId, int? serverPrid)
        {
            // ChartUpload_Handler returns this once UploadChart reports no exception. The engine
            // then runs ChartComplete_Handler, which reads ServerPrid from LastHandlerResponse.
            return new HandlerResponse { ServerPrid = serverPrid, LocalPrid = chartId, NextState = UploadStateType.VerifyChartClosed, UploadSuccess = true };
        }

        public HandlerResponse ResponseComplete(int? chartId, int? serverPrid)
        {
            return new HandlerResponse { LocalPrid = chartId, ServerPrid = serverPrid, NextState = UploadStateType.Complete, UploadSuccess = true };
        }
    }
}
