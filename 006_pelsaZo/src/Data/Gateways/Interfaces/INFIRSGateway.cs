/*
 * Declares the reads and writes behind an NFIRS record: lookup lists, FDID and service id,
 * hospital, address and main rows as TableRow, and Insert, Update, Select and Delete of a
 * PR_NFIRSTableSchema. Ids here are long rather than decimal.
 */
using System.Collections.Generic;
using pelsaZo.Domain;
using pelsaZo.Data.Repositories;
using pelsaZo.Framework.Data;

namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface INFIRSGateway
    {
        IEnumerable<LookupValue> GetActionsTakenCodes();

        IEnumerable<LookupValue> GetBoxBookNumbers();

        IEnumerable<LookupValue> GetCityAndTowns();

        long? GetFDID();

        TableRow GetHospital(long? hosp_id);

        IEnumerable<LookupValue> GetIncidents();

        IEnumerable<LookupValue> GetLocationTypes();

        long GetOutcomeNfirsCode(int outcomeId);

        IEnumerable<LookupValue> GetPropertyTypes();

        TableRow GetPrAddress(long? prid, int? refRec);

        TableRow GetPrMain(long? prid);

        long GetServiceId();

        IEnumerable<LookupValue> GetStates();

        IEnumerable<LookupValue> GetStreetCodes();

        IEnumerable<LookupValue> GetStreetTypes();

        string GetZIPCodeBy(string fipsPlace);

        bool Insert(PR_NFIRSTableSchema prNFIRS);

        bool Update(PR_NFIRSTableSchema prNFIRS);

        /// <summary>
        /// Delete returns void, while Insert and Update return bool. A caller can learn that a
        /// delete failed only if the implementation throws.
        /// </summary>
        void Delete(long prid);

        PR_NFIRSTableSchema Select(long prid);

        int? GetActionsTakenCode(int refId);

        int? GetPropertyUseId(int refId);
    }
}
