/*
 * Declares reads of immunization and physician arrays by patientId and prid, their deletes by
 * whole object, a max sequence per ptid, a state lookup by country, and a PTMain update.
 */
using pelsaZo.Domain;
namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface IOtherPatientInfoGateway
    {
        OtherPatientInfoImmunization[] GetPatientDetails(decimal patientId, decimal prid);

        OtherPatientInfoPhysician[] GetPatientDetailsPhysician(decimal patientId, decimal prid);

        bool DeletePatientDetails(OtherPatientInfoImmunization otherPatientInfoDetails);

        bool DeletePatientDetailsPhysician(OtherPatientInfoPhysician otherPatientInfoDetails);

        int GetMaxSeq(decimal ptid);

        /// <summary>
        /// immuneStatus is typed as object, so a caller may pass any boxed value, including null.
        /// </summary>
        void UpdatePTMain(decimal ptid, object immuneStatus, string incompleteReason);

        LookupValue[] GetStateLookup(decimal countryId);
    }
}
