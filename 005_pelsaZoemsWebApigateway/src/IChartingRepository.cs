/*
 * Repository contract for chart operations: upload and close return a GenericReturnType, while
 * image upload, finalize and partial-status updates return nothing.
 */
using pelsaZo.emsWebApi.gateway.DTO;
using pelsaZo.emsWebApi.gateway.Requests;

namespace pelsaZo.emsWebApi.gateway
{
    public interface IChartingRepository
    {

        GenericReturnType UploadChart(UploadChartRequest request);
        void UploadChartImageBin64(UploadChartImageBin64Request request);
        GenericReturnType CloseChart(CloseChartRequest request);
        void FinalizeChart(FinalizeChartRequest request);
        void SetPartialChartStatus(SetPartialChartStatusRequest request);
    }
}
