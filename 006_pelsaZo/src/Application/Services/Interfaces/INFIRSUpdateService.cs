/*
 * Contract for assembling an NFIRS record for a chart. Address parts and an actions-taken code are
 * settable properties, and the setter methods fill them from raw strings or ids. Create,
 * CreateOrUpdateNFIRS or Update then produce the result.
 */
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Data;
using System.Collections.Generic;

namespace pelsaZo.Application.Services.Interfaces
{
    public interface INFIRSUpdateService
    {
        int? ActionsTakenCode { get; set; }
        string ApartmentNumber { get; set; }
        string CrossStreets { get; set; }
        string City { get; set; }

        string MilePost { get; set; }
        LookupValue Prefix { get; set; }
        string State { get; set; }
        string Street { get; set; }
        LookupValue StreetType { get; set; }

        LookupValue Suffix { get; set; }
        string ZipCode { get; set; }


        long? GetFDID();

        void SetPropertyUse(int refId, int a);

        void SetDefaultActionsTakenCode(int? prMainOutcome, int prMainIH, int prMainUnitStaff);

        void SetState(string stateName);

        void StreetAddress(string addressLine);

        /// <summary>
        /// Takes an address already split into parts, while StreetAddress takes the whole line as
        /// one string.
        /// </summary>
        void Parse_StreetAddress(string[] parts);

        void Create(Dictionary<string, TableRow> Tables);

        PR_NFIRSTableSchema CreateOrUpdateNFIRS(Dictionary<string, TableRow> Tables);

        /// <summary>
        /// FDID is nullable, matching the nullable value that GetFDID returns.
        /// </summary>
        PR_NFIRSTableSchema Update(long prid, long serviceId, long userId, long? FDID);


    }
}
