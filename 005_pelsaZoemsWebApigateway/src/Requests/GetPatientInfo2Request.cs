/*
 * Request for one patient's info by service, patient and device.
 */
namespace pelsaZo.emsWebApi.gateway.Requests
{
    public class GetPatientInfo2Request : GatewayRequestBase
    {
        public int ServiceId { get; set; }
        public int PatientId { get; set; }
        public string DeviceId { get; set; }
    }
}
