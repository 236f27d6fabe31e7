/*
 * Wraps a list of Patient records in a property named value.
 */
using System.Collections.Generic;


namespace pelsaZo.Application
{
    public class PatientRsp
    {
        public List<Patient> value { get; set; }
    }
}
