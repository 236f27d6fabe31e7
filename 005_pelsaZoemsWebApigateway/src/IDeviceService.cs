/*
 * Disposable service contract for updating device status, returning nothing.
 */
using System;
using pelsaZo.emsWebApi.gateway.Requests;

namespace pelsaZo.emsWebApi.gateway
{
    public interface IDeviceService : IDisposable
    {
        void UpdateDeviceStatus(UpdateDeviceStatusRequest request);
    }
}
