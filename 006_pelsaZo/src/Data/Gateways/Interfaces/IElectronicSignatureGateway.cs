/*
 * Declares signature storage per prid: delete all, insert one TableRow, list them, read a full
 * name by user id, and read the latest time.
 */
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System;
using System.Collections.Generic;

namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface IElectronicSignatureGateway
    {
        void DeleteSignatures(decimal prid);

        void InsertSignature(TableRow row);

        List<ElectronicSignature> GetSignatures(decimal prid);

        string GetFullName(decimal userId);

        /// <summary>
        /// Returns a nullable DateTime, so callers handle a record for which no time comes back.
        /// </summary>
        DateTime? GetLatestSignature(decimal prid);
    }
}
