using System.Collections.Generic;
using System.Runtime.CompilerServices;
using pelsaZo.UploadChartEngine.Handlers;
namespace pelsaZo.UploadChartEngine
{
    /// <summary>
    /// Configuration lists the Upload handlers that are part of the process to upload the chart, in order for completion.
    /// </summary>
    public class UploadChartConfiguration
    {
        /// <summary>
        /// Gets and Sets the Handlers to utilize for the UploadChart process.
        /// </summary>
        public Dictionary<UploadStateType, IChartUpload_Handler> Handlers { get; set; }

        /// <summary>
        /// Factory method for obtaining all handlers that are to be used in the Chart Creation Process.
        /// </summary>
        /// <returns>A Dictionary of Handlers{T} for processing the creation of a chart.</returns>
        public static Dictionary<UploadStateType, IChartUpload_Handler> GetUploadHandlers(IHandlerRepository repository)
        {
            // Each key is the state that triggers the handler. The handlers run in the order of
            // the states each one returns, not the order they are listed here:
            // VerifyChartComplete, then VerifyLocalChartClosedWithoutErrors or straight to Upload,
            // then VerifyChartClosed, then Complete.
            var returnObject =
                new Dictionary<UploadStateType, IChartUpload_Handler>
                    {
                        {
                            UploadStateType.VerifyChartComplete, new ChartReady_Handler(repository) 
                        },
                        {
                            UploadStateType.VerifyLocalChartClosedWithoutErrors,
                            new ChartCreatedComplete_Handler(repository)
                        },
                        {
                            UploadStateType.Upload, new ChartUpload_Handler(repository)
                        },
                        {
                            UploadStateType.VerifyChartClosed, new ChartComplete_Handler(repository)
                        }
                    };
            return returnObject;
        }
    }
}
