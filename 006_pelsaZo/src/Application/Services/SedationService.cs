/*
 * Exposes sedation scale data by forwarding each call unchanged to the injected sedation gateway.
 * No logic, caching or state is added beyond holding that gateway.
 */
using System.Collections.Generic;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;

namespace pelsaZo.Application.Services
{
    public class SedationService : ISedationService
    {
        /// <summary>
        /// The single gateway that every method delegates to.
        /// </summary>
        ISedationGateway sedationGateway;
        public SedationService(ISedationGateway sedationGateway)
        {
            this.sedationGateway = sedationGateway;
        }
        public Sedation[] GetSedationDetails()
        {
            return sedationGateway.GetSedationDetails();
        }

        /// <summary>
        /// Returns the field names the gateway gives for the given scale id.
        /// </summary>
        public object[] GetSedationFieldNames(int scaleId)
        {
            return sedationGateway.GetSedationFieldNames(scaleId);
        }

        public IEnumerable<Sedation> GetCollection()
        {
            return sedationGateway.GetCollection();
        }

        /// <summary>
        /// The ids are typed as object and passed through as-is; the gateway decides how they are
        /// interpreted.
        /// </summary>
        public bool InsertSedationDetails(object prid, object sedationScaleId, object eventId)
        {
            return sedationGateway.InsertSedationDetails(prid, sedationScaleId, eventId);
        }

        public IEnumerable<Sedation> GetPrSedationScaleDetails(object prid, object eventId)
        {
            return sedationGateway.GetPrSedationScaleDetails(prid, eventId);
        }

        /// <summary>
        /// Returns the gateway's result for deleting the sedation rows of a prid and event.
        /// </summary>
        public bool DeleteSedationDetails(decimal prid, decimal eventId)
        {
            return sedationGateway.DeleteSedationDetails(prid, eventId);
        }
    }
}
