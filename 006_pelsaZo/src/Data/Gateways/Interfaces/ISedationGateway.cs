/*
 * Declares sedation scale reads, field names per int scaleId, and an insert and a delete per prid
 * and event.
 */
using pelsaZo.Domain;
using System.Collections.Generic;
namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface ISedationGateway
    {
        Sedation[] GetSedationDetails();
        object[] GetSedationFieldNames(int scaleId);

        IEnumerable<Sedation> GetCollection();

        /// <summary>
        /// Insert takes all three values as object, while Delete takes decimal prid and eventId.
        /// </summary>
        bool InsertSedationDetails(object prid, object sedationScaleId, object eventId);

        IEnumerable<Sedation> GetPrSedationScaleDetails(object prid, object eventId);

        bool DeleteSedationDetails(decimal prid, decimal eventId);
    }
}
