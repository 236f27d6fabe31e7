/*
 * Repository contract that updates a device's status and returns nothing.
 */
using pelsaZo.emsWebApi.gateway.Requests;

namespace pelsaZo.emsWebApi.gateway
{
    public interface IDeviceRepository
    {
        void UpdateDeviceStatus(UpdateDeviceStatusRequest request);
    }
}
