/*
 * Repository contract that returns a device key string for a request.
 */
using pelsaZo.emsWebApi.gateway.Requests;

namespace pelsaZo.emsWebApi.gateway
{
    public interface IDeviceKeyRepository
    {
        string GetDeviceKey(GetDeviceKeyRequest request);
    }
}
