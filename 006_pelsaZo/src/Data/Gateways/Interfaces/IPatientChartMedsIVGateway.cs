/*
 * Declares reads and writes of IV, medication and blood product entries per prid, plus several
 * sequence-maximum reads.
 */
using pelsaZo.Domain;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface IPatientChartMedsIVGateway
    {
        long GetMaxSeq(decimal prid);

        long GetMaxSeqMeds(decimal prid);

        long GetBloodAdminSequence(decimal? prid, decimal? pta);

        PatientChartMedsIV[] GetPatientChartIV(decimal prid);

        PatientChartMedsIV[] GetBloodProductAdminDetails(decimal prid);

        IEnumerable<LookupValue> GetLookupForSiteAdministered(decimal prid);

        PatientChartMedsIV[] GetPatientChartMeds(decimal prid);

        object[] GetMedsIVDetails(decimal prid);

        Meds[] GetMedsIVSearchDetails();

        /// <summary>
        /// Takes the record as an ObservableCollection of object, the same type GetIVDetails
        /// returns, so a collection read for a prid can be passed back in.
        /// </summary>
        bool InsertMedsIVDetails(decimal prid, ObservableCollection<object> originalRecord);

        DataTable GetMedsMedSeq(decimal medSeq);

        ObservableCollection<object> GetIVDetails(decimal prid);

        decimal GetMaxSeqOriginal();

        /// <summary>
        /// Takes raw query text and returns a single decimal.
        /// </summary>
        decimal GetISCCTVAlue(string query);
    }
}
