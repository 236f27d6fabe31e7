/*
 * Patient details search by name, DOB, SSN, service and device; DOB is nullable, so it can be left
 * unset.
 */
using System;

namespace pelsaZo.emsWebApi.gateway.Requests
{
    public class GetPatientDetails2Request : GatewayRequestBase
    {
        public int ServiceId { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public DateTime? DOB { get; set; }
        public string SSN { get; set; }
        public string DeviceId { get; set; }
    }
}
