/*
 * Contract for the data side of NFIRS. It covers lookup arrays for codes, places and street parts,
 * and single-row reads of a chart's main record, address and hospital. It also supplies the ids of
 * the current service and user. Select, Save and Delete handle a PR_NFIRSTableSchema keyed by
 * prid.
 */
using pelsaZo.Data;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Data;

namespace pelsaZo.Application.Services.Interfaces
{
    /// <summary>
    /// NFIRS Update Service Interface
    /// </summary>
    public interface INFIRS_Service
    {
        /// <summary>
        /// PR_FIREIncident Tool Tip For actions token Codes
        /// </summary>
        /// <param name="refId"></param>
        /// <returns></returns>
        int? GetActionsTakenCode(int refId);

        /// <summary>
        /// Returns arrays rather than sequences, so callers can index and count the lookup values
        /// directly.
        /// </summary>
        pelsaZo.Domain.LookupValue[] GetActionsTakenCodes();

        pelsaZo.Domain.LookupValue[] GetBoxBookNumbers();

        pelsaZo.Domain.LookupValue[] GetCitiesAndTowns();

        long? GetFDID() ;

        pelsaZo.Domain.LookupValue[] GetIncidents();

        pelsaZo.Data.Repositories.TableRow GetHospital(long? hosp_id);

        pelsaZo.Domain.LookupValue[] GetLocationTypes();

        /// <summary>
        /// The return type is a non-nullable long, so an outcome cannot yield a null code.
        /// </summary>
        long GetOutcomeNfirsCode(int outcomeId);

        pelsaZo.Data.Repositories.TableRow GetPrAddress(long? prid, int? refRec);

        pelsaZo.Domain.LookupValue[] GetPropertyTypes();
        
        /// <summary>
        /// PR_FIREIncident property use Id
        /// </summary>
        /// <param name="refId"></param>
        /// <returns></returns>
        int? GetPropertyUseId(int refId);

        pelsaZo.Data.Repositories.TableRow GetPrMain(long? prid);

        long GetServiceId();

        pelsaZo.Domain.LookupValue[] GetStates();

        pelsaZo.Domain.LookupValue[] GetStreetCodes();

        pelsaZo.Domain.LookupValue[] GetStreetTypes();

        long GetUserId();

        /// <summary>
        /// Takes a FIPS place value and returns the matching ZIP code as a string.
        /// </summary>
        string GetZIPCodeBy(string fipsPlace);

        /// <summary>
        /// Save reports success as a bool, while Delete returns nothing and Select returns a single
        /// schema for the given prid.
        /// </summary>
        bool Save(PR_NFIRSTableSchema prNFIRS);

        void Delete(long prid);

        PR_NFIRSTableSchema Select(long prid);
    }
}
