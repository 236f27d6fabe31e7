/*
 * Device key request; unlike most requests here, its ServiceId is a string.
 */
namespace pelsaZo.emsWebApi.gateway.Requests
{
    public class GetDeviceKeyRequest : GatewayRequestBase
    {
        public string DeviceId { get; set; }
        public string ServiceId { get; set; }
    }
}
