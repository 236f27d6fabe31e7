using System.Collections.ObjectModel;
using System.Data;

using pelsaZo.Domain;

namespace pelsaZo.Data.Gateways.Interfaces
{
    /// <summary>
    /// Data access for medications, IVs and their sequence numbers on a chart.
    /// </summary>
    public interface IAcnPhoneCallbackGateway
    {
        /// <summary>
        /// Fetch Max Seq
        /// </summary>
        /// <param name="prid">prid</param>
        /// <returns>returns Maxseq id corresponding to prid</returns>
        decimal GetMaxSeq(decimal prid);

        /// <summary>
        /// GetMax Seq Meds
        /// </summary>
        decimal GetMaxSeqMeds(decimal prid);

        /// <summary>
        /// Returns the chart's IV entries.
        /// </summary>
        PatientChartMedsIV[] GetPatientChartIV(decimal prid);

        /// <summary>
        /// Returns the chart's medication entries, using the same element type as the IV list.
        /// </summary>
        PatientChartMedsIV[] GetPatientChartMeds(decimal prid);
        /// <summary>
        /// Fetching MedsIV details
        /// </summary>
        object[] GetMedsIVDetails(decimal prid);

        /// <summary>
        /// Fetching MedsIV Search details
        /// </summary>
        Meds[] GetMedsIVSearchDetails();

        /// <summary>
        /// Updating MedsIV
        /// </summary>
        bool InsertMedsIVDetails(decimal prid, ObservableCollection<object> originalRecord);

        /// <summary>
        /// Fetch MedsID details to update
        /// </summary>
        DataTable GetMedsMedSeq(decimal medSeq);

        /// <summary>
        /// Returns the chart's IV details as untyped objects.
        /// </summary>
        ObservableCollection<object> GetIVDetails(decimal prid);

        /// <summary>
        /// Returns the highest sequence number with no prid filter.
        /// </summary>
        decimal GetMaxSeqOriginal();
    }
}
