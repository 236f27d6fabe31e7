/*
 * One upload step: takes a HandlerConfiguration and returns a HandlerResponse.
 */
namespace pelsaZo.UploadChartEngine
{
    public interface IChartUpload_Handler
    {
        HandlerResponse Handle(HandlerConfiguration sender);
    }
}
