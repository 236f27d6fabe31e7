/*
 * Request for a patient data set, keyed by service, patient, user, device and DLLVersion.
 */
namespace pelsaZo.emsWebApi.gateway.Requests
{
    public class GetPatientDataSet2Request : GatewayRequestBase
    {
        public int ServiceId { get; set; }
        public int PatientId { get; set; }
        public int UserId { get; set; }
        public string DeviceId { get; set; }
        public string DLLVersion { get; set; }
    }
}
