/*
 * Device status update: device, service, version, user, chart count, OS, and the last login and
 * logout times, which are carried as strings rather than DateTime.
 */
namespace pelsaZo.emsWebApi.gateway.Requests
{
    public class UpdateDeviceStatusRequest : GatewayRequestBase
    {
        public string DeviceId { get; set; }
        public int ServiceId { get; set; }
        public string Version { get; set; }
        public int UserID { get; set; }
        public int NumCharts { get; set; }
        public string OS { get; set; }
        public string LastLogoutTime { get; set; }
        public string LastLoginTime { get; set; }
    }
}
