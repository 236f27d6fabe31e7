/*
 * Service contract for a device key lookup whose method returns nothing.
 */
using pelsaZo.emsWebApi.gateway.Requests;

namespace pelsaZo.emsWebApi.gateway
{
    public interface IDeviceKeyService
    {
        void GetDeviceKey(GetDeviceKeyRequest request);
    }
}
