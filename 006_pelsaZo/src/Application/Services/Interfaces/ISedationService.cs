/*
 * Declares sedation access. It returns sedation definitions and field names for a scale id, and
 * inserts, reads and deletes sedation scale records for a prid and event.
 */
using System.Collections.Generic;
using pelsaZo.Domain;

namespace pelsaZo.Application.Services.Interfaces
{
    public interface ISedationService
    {
        Sedation[] GetSedationDetails();
        object[] GetSedationFieldNames(int scaleId);
        IEnumerable<Sedation> GetCollection();
        /// <summary>
        /// This method and GetPrSedationScaleDetails take object arguments, so any type compiles.
        /// DeleteSedationDetails takes decimals instead.
        /// </summary>
        bool InsertSedationDetails(object prid, object sedationScaleId, object eventId);
        IEnumerable<Sedation> GetPrSedationScaleDetails(object prid, object eventId);
        bool DeleteSedationDetails(decimal prid, decimal eventId);
    }
}
