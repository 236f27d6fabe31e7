/*
 * Passes NFIRS lookup, code and record requests through to the injected gateway, copying returned
 * lookup sequences into arrays for the caller. Save adds a decision of its own: it selects by PrId
 * first and then inserts or updates. GetUserId reads the current user from the ambient context
 * instead of the gateway.
 */
using System;
using System.Linq;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework.Data;
using pelsaZo.Data.Repositories;
using pelsaZo.Application.Services.Interfaces;

namespace pelsaZo.Application.Services
{
    public class NFIRSService : INFIRS_Service
    {
        private INFIRSGateway _nfirsGateway;

        public NFIRSService(INFIRSGateway nfirsGateway)
        {
            // A missing gateway is rejected at construction, so every later method can call it
            // without a null check.
            _nfirsGateway = nfirsGateway ?? throw new ArgumentNullException(nameof(nfirsGateway));
        }

        public int? GetActionsTakenCode(int refId)
        {
            return _nfirsGateway.GetActionsTakenCode(refId);
        }

        public LookupValue[] GetActionsTakenCodes()
        {
            // ToArray copies the gateway's sequence into a new array, so each caller gets a fixed
            // snapshot; the other lookup methods do the same.
            return _nfirsGateway.GetActionsTakenCodes().ToArray();
        }

        public LookupValue[] GetBoxBookNumbers()
        {
            return _nfirsGateway.GetBoxBookNumbers().ToArray();
        }

        public long? GetFDID()
        {
            return _nfirsGateway.GetFDID();
        }

        public TableRow GetHospital(long? hosp_id)
        {
            return _nfirsGateway.GetHospital(hosp_id);
        }

        public LookupValue[] GetIncidents()
        {
            return _nfirsGateway.GetIncidents().ToArray();
        }

        public LookupValue[] GetCitiesAndTowns()
        {
            return _nfirsGateway.GetCityAndTowns().ToArray();
        }

        public LookupValue[] GetLocationTypes()
        {
            return _nfirsGateway.GetLocationTypes().ToArray();
        }

        public TableRow GetPrAddress(long? prid, int? refRec)
        {
            return _nfirsGateway.GetPrAddress(prid, refRec);
        }

        public LookupValue[] GetPropertyTypes()
        {
            return _nfirsGateway.GetPropertyTypes().ToArray();
        }

        public int? GetPropertyUseId(int refId)
        {
            // The gateway value is converted with the GetInt extension before being returned as a
            // nullable int.
            return _nfirsGateway.GetPropertyUseId(refId).GetInt();
        }

        public TableRow GetPrMain(long? prid)
        {
            return _nfirsGateway.GetPrMain(prid);
        }

        public long GetUserId()
        {
            // The user id comes from the current context's user, not from the gateway.
            return (long)OptiMobileContext.Current.CurrentUser?.UserId;
        }

        public long GetOutcomeNfirsCode(int outcomeId)
        {
            return _nfirsGateway.GetOutcomeNfirsCode(outcomeId);
        }

        public LookupValue[] GetStates()
        {
            return _nfirsGateway.GetStates().ToArray();
        }

        public long GetServiceId()
        {
            return _nfirsGateway.GetServiceId();
        }

        public LookupValue[] GetStreetCodes()
        {
            return _nfirsGateway.GetStreetCodes().ToArray();
        }

        public LookupValue[] GetStreetTypes()
        {
            return _nfirsGateway.GetStreetTypes().ToArray();
        }

        public string GetZIPCodeBy(string fipsPlace)
        {
            return _nfirsGateway.GetZIPCodeBy(fipsPlace);
        }

        public Boolean Save(PR_NFIRSTableSchema prNFIRS)
        {
            // A null record is rejected before any gateway call is made.
            if (prNFIRS == null)
            {
                throw new ArgumentNullException("prNFIRS", "prNFIRS cannot be null");
            }
            bool isSaveSuccessful = false;
            // Existence is decided by selecting on PrId: no row means Insert, any row means
            // Update. The returned flag is the gateway's own result for whichever call ran.
            if(_nfirsGateway.Select(prNFIRS.PrId) == null)
            {
                isSaveSuccessful = _nfirsGateway.Insert(prNFIRS);

            }
            else
            {
                isSaveSuccessful = _nfirsGateway.Update(prNFIRS);
            }
            return isSaveSuccessful;
        }

        public void Delete(long prid)
        {
            _nfirsGateway.Delete(prid);
        }

        public PR_NFIRSTableSchema Select(long prid)
        { 
            return _nfirsGateway.Select(prid);
        }
    }
}
