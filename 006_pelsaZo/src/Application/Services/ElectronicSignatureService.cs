/*
 * Passes the insert, delete, list and latest-signature requests for a record id straight to the
 * injected gateway, adding no logic of its own.
 */
using System;
using System.Collections.Generic;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;

namespace pelsaZo.Application.Services
{
    public class ElectronicSignatureService: IElectronicSignatureService
    {
        private IElectronicSignatureGateway electronicSignatureGateway;

        public ElectronicSignatureService(IElectronicSignatureGateway electronicSignatureGateway)
        {
            this.electronicSignatureGateway = electronicSignatureGateway;
        }

        public void InsertSignature(TableRow row)
        {
            this.electronicSignatureGateway.InsertSignature(row);
        }

        /// <summary>
        /// Only the id is passed, so the gateway decides which of the signatures stored under it
        /// are removed.
        /// </summary>
        public void DeleteSignature(decimal prid)
        {
            this.electronicSignatureGateway.DeleteSignatures(prid);
        }

        public List<ElectronicSignature> GetSignatures(decimal prid)
        {
            return this.electronicSignatureGateway.GetSignatures(prid);
        }

        public DateTime? GetLatestSignature(decimal prid)
        {
            return electronicSignatureGateway.GetLatestSignature(prid);
        }
    }
}
