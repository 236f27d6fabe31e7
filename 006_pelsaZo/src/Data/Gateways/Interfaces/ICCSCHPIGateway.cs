/*
 * Data access for other complaints, assessment and disposition lookups and HPI text, keyed mostly
 * by patient record id.
 */
using pelsaZo.Domain;
namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface ICCSCHPIGateway
    {
        /// <summary>
        /// Get Max of otherComplaint
        /// </summary>
        /// <param name="prid">prid</param>        
        /// <returns>max other complaint</returns>
        decimal GetMaxOtherComplaint(decimal prid);
        CCSCHPIComplaint[] GetOtherComplaintDataView(decimal? prid);
        decimal? GetAlsAssess(decimal responseCode);
        string GetInstructionDescription(decimal prid);
        /// <summary>
        /// Takes a nullable outcome id and returns a nullable value.
        /// </summary>
        decimal? GetNemsisDispInfo(decimal? outcomeid);
        /// <summary>
        /// Writes the given HPI text for the patient record and returns no status.
        /// </summary>
        void UpdateHpi(decimal prid, string HPI);
    }
}
