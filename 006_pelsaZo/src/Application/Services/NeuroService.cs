/*
 * Passes stroke-scale reads, saves and deletes straight through to the neuro gateway it receives
 * in the constructor; it holds no other state and adds no checks.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Gateways.Interfaces;
using System.Data;

namespace pelsaZo.Application.Services
{
    public class NeuroService : INeuroService
    {
        private INeuroGateway _neuroGateway;
        public NeuroService(INeuroGateway neuroGateway) {
            _neuroGateway = neuroGateway;
        }

        public DataTable GetTBStrokeScaleScoresByScaleID(int scaleID) {
            return _neuroGateway.GetTBStrokeScaleScoresByScaleID(scaleID);
        }
        
        /// <summary>
        /// An omitted eventId is passed on as 0, while SavePrStrokeScales takes a nullable event id
        /// instead.
        /// </summary>
        public DataTable GetPrStrokeScalesForChart(decimal prid, decimal eventId = 0) {
            return _neuroGateway.GetPrStrokeScalesForChart(prid, eventId);
        }
        
        public void SavePrStrokeScales(decimal prid, decimal? eventId, decimal strokeScaleId) {
            _neuroGateway.SavePrStrokeScales(prid, eventId, strokeScaleId);
        }
        
        public void DeletePrStrokeScalesForChart(decimal prid, decimal eventId = 0) {
            _neuroGateway.DeletePrStrokeScalesForChart(prid, eventId);
        }
    }
}
