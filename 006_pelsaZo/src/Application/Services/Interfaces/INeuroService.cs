using pelsaZo.Data.Repositories;
using System.Data;

namespace pelsaZo.Application.Services.Interfaces
{
    /// <summary>
    /// Reads and stores stroke scale scores for a chart.
    /// </summary>
    public interface INeuroService
    {
        /// <summary>
        /// Gets list of Neurological scale scores by 
        /// </summary>
        /// <param name="scaleID"></param>
        /// <returns></returns>
        DataTable GetTBStrokeScaleScoresByScaleID(int scaleID);

        /// <summary>
        /// An eventId of 0, the default, means the scales not tied to an event.
        /// </summary>
        DataTable GetPrStrokeScalesForChart(decimal prid, decimal eventId = 0);

        /// <summary>
        /// Adds a stroke scale score to the chart; a null eventId stores it without an event.
        /// </summary>
        void SavePrStrokeScales(decimal prid, decimal? eventId, decimal strokeScaleId);

        /// <summary>
        /// Deletes the scales for the chart and event; the default of 0 targets the entries with no
        /// event.
        /// </summary>
        void DeletePrStrokeScalesForChart(decimal prid, decimal eventId = 0);
    }
}
