/*
 * Declares referring and receiving facility data: a generic row reader and saver, plus a lookup
 * selected by state and county. Four sections follow the same pattern of an editable TableRow
 * getter, a DataTable getter and TableRow insert and delete: referral mode descriptors,
 * destination basis, transport mode descriptors and hospital capability.
 */
using System.Collections.Generic;
using System.Data;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;

namespace pelsaZo.Application.Services.Interfaces
{
    public interface IReferringReceivingService
    {
        TableRow GetTableRow(string tableName, Dictionary<string, object> criteria);
        bool SaveTableRow(TableRow tableRow, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity);


        /// <summary>
        /// The state is passed as a string and the county as a decimal.
        /// </summary>
        IEnumerable<LookupValue> GetLookupForMcd(string state, decimal county);

        TableRow GetEditableRefModeDescriptors(decimal? ptid);
        DataTable GetRefModeDescriptors(decimal? ptid);
        bool InsertRefModeDescriptor(TableRow row);
        bool DeleteRefModeDescriptor(TableRow row);
        TableRow GetEditableDestinationBasis(decimal? ptid);
        DataTable GetDestinationBasis(decimal? ptid);
        bool InsertDestinationBasis(TableRow row);
        bool DeleteDestinationBasis(TableRow row);
        TableRow GetEditableTransportModeDescriptors(decimal? ptid);
        DataTable GetTransportModeDescriptors(decimal? ptid);
        bool InsertTransportModeDescriptor(TableRow row);
        bool DeleteTransportModeDescriptor(TableRow row);

        /// <summary>
        /// The parameter is spelled pRID here and prid elsewhere. C# parameter names matter only
        /// when callers use named arguments.
        /// </summary>
        DataTable GetHospitalCapability(decimal? pRID); 
        bool DeleteHospitalCapability(TableRow row);
        bool InsertHospitalCapability(TableRow row);
        TableRow GetEditableHospitalCapability(decimal? prid);

    }
}
