/*
 * Declares stroke scale reads returned as DataTables, plus a save and a delete per prid.
 */
using pelsaZo.Domain;
using System.Data;

namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface INeuroGateway
    {
        DataTable GetTBStrokeScaleScoresByScaleID(int scaleID);

        /// <summary>
        /// eventId defaults to 0, so a call that omits it passes 0 rather than null.
        /// SavePrStrokeScales instead takes a nullable eventId with no default.
        /// </summary>
        DataTable GetPrStrokeScalesForChart(decimal prid, decimal eventId = 0);

        void SavePrStrokeScales(decimal prid, decimal? eventId, decimal strokeScaleId);

        void DeletePrStrokeScalesForChart(decimal prid, decimal eventId = 0);
    }
}
