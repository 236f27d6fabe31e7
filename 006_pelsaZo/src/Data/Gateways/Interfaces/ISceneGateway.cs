/*
 * Declares lookups and edits of OtherEms entries on a record, keyed by prid and an event id.
 */
using pelsaZo.Domain;
using System.Collections.Generic;
namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface ISceneGateway
    {
        IEnumerable<LookupValue> GetLookupForNYcode(decimal prid);

        IEnumerable<LookupValue> GetLookupForOtherEms();

        PMHX[] GetOtherEmsDetails(decimal? prid);

        OtherEmsDetail[] GetOtherEmsSearchDetails();

        decimal GetMaxOtherEmsEvents(decimal prid);

        /// <summary>
        /// Update takes a decimal sqlId to pick its row, Insert takes no id, and Delete selects by
        /// prid and eventId. firstAgencyOnScene is a nullable int in both writes.
        /// </summary>
        bool UpdateOtherEmsDetails(decimal? prid, decimal? coded, string name, decimal? UnitId, string AgencyNumber, decimal? TypeofService, decimal sqlId, int? firstAgencyOnScene);

        bool InsertOtherEmsDetails(decimal? prid, decimal? coded, string name, decimal? UnitId, string AgencyNumber, decimal? TypeofService, int? firstAgencyOnScene);

        bool DeleteOtherEmsDetails(decimal? prid, decimal? eventId);

        OtherEmsDetail[] GetOtherEmsCollectionDetails(decimal? prid, decimal? eventId);

        OtherEmsDetail[] GetOtherEmsAgenciesDetails(decimal? prid, decimal? eventId);

        OtherEmsDetail[] GetEmsNamedetails(decimal? prid, decimal? eventId);
    }
}
