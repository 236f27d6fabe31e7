/*
 * Disposable service contract that mirrors the chart repository, except that finalizing is named
 * Finalize; upload and close return a GenericReturnType, and the other three return nothing.
 */
using System;
using pelsaZo.emsWebApi.gateway.DTO;
using pelsaZo.emsWebApi.gateway.Requests;

namespace pelsaZo.emsWebApi.gateway
{
    public interface IChartingService : IDisposable
    {
        GenericReturnType UploadChart(UploadChartRequest request);
        void UploadChartImageBin64(UploadChartImageBin64Request request);
        void Finalize(FinalizeChartRequest request);
        GenericReturnType CloseChart(CloseChartRequest request);
        void SetPartialChartStatus(SetPartialChartStatusRequest request);
    }
}
