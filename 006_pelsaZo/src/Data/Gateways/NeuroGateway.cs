/*
 * Reads and writes stroke scale records through an injected database wrapper. Each method takes a
 * query text from GatewayQueriesResource, builds a command, binds named parameters and then either
 * returns the result rows as a DataTable or runs the command without returning anything.
 */
using telviRo.Data.Gateways;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Framework.Data;
using System.Data;

namespace pelsaZo.Data.Gateways
{
    public class NeuroGateway : INeuroGateway
    {
        /// <summary>
        /// Set once by the constructor. Every method sends its command through it, and the class
        /// keeps no other state.
        /// </summary>
        private IDatabase _database;

        public NeuroGateway(IDatabase database)
        {
            _database = database;
        }

        public DataTable GetTBStrokeScaleScoresByScaleID(int scaleID)
        {
            return _database.CreateCommand(GatewayQueriesResource.GetTBStrokeScaleScoresByScaleIDQuery).AddParameter("@STROKESCALEID", DbType.Int64, scaleID).AsDataTable();
        }

        public DataTable GetPrStrokeScalesForChart(decimal prid, decimal eventId = 0)
        {
            return _database.CreateCommand(GatewayQueriesResource.GetPrStrokeScalesForChartQuery)
                 .AddParameter("@PRID", DbType.Int64, prid)
                 .AddParameter("@EVENTID", DbType.Int64, eventId).AsDataTable();
        }

        /// <summary>
        /// Runs the command only for its effect. Nothing from the command, not even an affected-row
        /// count, reaches the caller.
        /// </summary>
        public void SavePrStrokeScales(decimal prid, decimal? eventId, decimal strokeScaleId)
        {
             _database.CreateCommand(GatewayQueriesResource.SavePrStrokeScalesQuery)
                 .AddParameter("@PRID", DbType.Int32, prid)
                 .AddParameter("@EVENTID", DbType.Int32, eventId)
                 .AddParameter("@STROKE_SCALE_ID", DbType.Int32, strokeScaleId).AsNonQuery();
        }

        public void DeletePrStrokeScalesForChart(decimal prid, decimal eventId = 0)
        {
            _database.CreateCommand(GatewayQueriesResource.DeletePrStrokeScalesForChartQuery)
                 .AddParameter("@PRID", DbType.Int32, prid)
                 .AddParameter("@EVENTID", DbType.Int32, eventId).AsNonQuery();
        }

    }
}
