using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System;
using System.Collections.Generic;

namespace pelsaZo.Application.Services.Interfaces
{
    /// <summary>
    /// This service handles the electronic signature service.
    /// </summary>
    public interface IElectronicSignatureService
    {
        /// <summary>
        /// Used to insert the signature.
        /// </summary>
        /// <param name="row">Item to be added in database.</param>
        void InsertSignature(TableRow row);

        /// <summary>
        /// Used to delete the signature.
        /// </summary>
        /// <param name="prid">Current chart prid.</param>
        void DeleteSignature(decimal prid);

        /// <summary>
        /// Used to get the signature.
        /// </summary>
        /// <returns>Returns the signatures record.</returns>
        List<ElectronicSignature> GetSignatures(decimal prid);

        /// <summary>
        /// To get the latest signature date.
        /// </summary>
        DateTime? GetLatestSignature(decimal prid);
    }
}
