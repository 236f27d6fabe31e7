/*
 * Declares data access for crew entries on a record keyed by prid. It covers lookup arrays for
 * roles and users, reads that return Crew objects, and Insert, Update and Delete calls that each
 * return a bool. Every write takes prid next to an id, so a crew row is always addressed within
 * one record.
 */
using pelsaZo.Domain;

namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface ICrewGateway
    {
        LookupValue[] GetCrewRole();

        LookupValue[] GetAllUsers();

        pelsaZo.Domain.Crew GetCrewCertificate(decimal crewId);

        pelsaZo.Domain.Crew GetSelectedCrewUser(decimal prid);

        pelsaZo.Domain.Crew[] GetCrew(decimal prid);

        bool UpdateCrewLevelState(string crewLevel, string levelState, decimal id, decimal prid);

        bool UpdateCrewLevel(string level, decimal id, decimal prid);

        bool UpdateCrewRole(decimal role, decimal id, decimal prid);

        bool InsertCrewLevelState(string crewLevel, decimal id, string levelState, decimal prid);

        bool InsertCrewLevel(string level, decimal id, decimal prid);

        bool InsertCrewRole(decimal role, decimal id, decimal prid);

        bool InsertMultipleCrewRole(decimal role, decimal id, decimal prid);

        bool DeleteMultipleCrewRole(decimal id, decimal prid);

        bool DeleteCrew(decimal id, decimal prid);

        /// <summary>
        /// The five UpdatePrMainCrew methods take the crew value as object, so any boxed value,
        /// including null, compiles. Which values each one accepts is up to the implementation.
        /// </summary>
        bool UpdatePrMainCrew1(object crew1, decimal prid);

        bool UpdatePrMainCrew2(object crew2, decimal prid);

        bool UpdatePrMainCrew3(object crew3, decimal prid);

        bool UpdatePrMainCrew4(object crew4, decimal prid);

        bool UpdatePrMainCrewOther(object crewOther, decimal prid);
    }
}
