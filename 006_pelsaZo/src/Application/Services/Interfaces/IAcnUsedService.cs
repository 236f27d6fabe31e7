using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System;
using System.Collections.ObjectModel;

namespace pelsaZo.Application.Services.Interfaces
{
    /// <summary>
    /// This service handles the database interactions and business logic behind the used pages in ACN.
    /// </summary>
    public interface IAcnUsedService
    {
        /// <summary>
        /// To Update the MVIDetails
        /// </summary>
        /// <param name="mviDetails">TableRow mviDetails</param>
        /// <param name="criteriaColumn">string criteriaColumn</param>
        /// <param name="tableName">string tableName</param>
        /// <param name="columnToBeUpdatedWithIdentity">string columnToBeUpdatedWithIdentity</param>
        bool SaveMVIDetails(TableRow mviDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity);

        /// <summary>
        /// To get row fom the any table based on PRId
        /// </summary>
        /// <param name="prid">decimal prId</param>
        TableRow GetEditableMVIDetails(decimal? prid);

        /// <summary>
        /// To get row fom the any table based on search criteria
        /// </summary>
        /// <param name="tableName"> String tableName </param>
        /// <param name="criteria"> Dictionary criteria </param>
        TableRow GetTableRow(string tableName, System.Collections.Generic.Dictionary<string, object> criteria);

        /// <summary>
        /// To get data for ACN Phone List View from ACN Phone Table
        /// </summary>
        /// <param name="patientId">decimal patientId</param>
        ObservableCollection<AcnPhoneDetail> GetAcnPhoneDataView(decimal? patientId);

        /// <summary>
        /// To get data for ACN Delta List View from ACN Delta Table
        /// </summary>
        /// <param name="patientId">decimal patientId</param>
        ObservableCollection<AcnDeltaDetail> GetAcnDeltaDataView(decimal? patientId);

        /// <summary>
        /// To get data for ACN Seat Group List View from ACN Seat Table
        /// </summary>
        /// <param name="patientId">decimal patientId</param>
        ObservableCollection<AcnSeatLocation> GetAcnSeatGroupDataView(decimal? patientId);

        /// <summary>
        /// To get max seq from Acn Phone Table
        /// </summary>
        /// <param name="prid">decimal prid</param>
        decimal GetMaxSeq(decimal prid);

        /// <summary>
        /// To get max seq from Acn Delta Table
        /// </summary>
        /// <param name="prid">decimal prid</param>
        decimal GetMaxDeltaSeq(decimal prid);

        /// <summary>
        /// To get max seq from Acn Seat Group Table
        /// </summary>
        /// <param name="prid">decimal prid</param>
        decimal GetMaxSeatGroupSeq(decimal prid);

        /// <summary>
        /// To delete the row from ACN Phone Table based on PRId and sqlId
        /// </summary>
        /// <param name="prid">decimal prid</param>
        /// <param name="sqlId">object sqlId</param>
        bool DeleteTableRowBySqlPhoneId(decimal prid, object sqlId);

        /// <summary>
        /// To delete the row from ACN Delta Table based on PRId and sqlId
        /// </summary>
        /// <param name="prid">decimal prid</param>
        /// <param name="sqlId">object sqlId</param>
        bool DeleteTableRowBySqlDeltaId(decimal prid, object sqlId);

        /// <summary>
        /// To delete the row from ACN Seat Group based on PRId and sqlId
        /// </summary>
        /// <param name="prid">decimal prid</param>
        /// <param name="sqlId">object sqlId</param>
        bool DeleteTableRowBySqlSeatGroupId(decimal prid, object sqlId);
    }
}
