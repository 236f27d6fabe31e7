/*
 * Declares scene data access. Main details are saved through a row plus criteria and identity
 * columns. Other agencies and disasters each have a DataTable getter and an editable TableRow
 * getter, and they share the table-agnostic InsertRow and DeleteRow. Other-EMS records are read as
 * observable collections and updated, inserted or deleted by prid and event id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;

namespace pelsaZo.Application.Services.Interfaces
{
    public interface ISceneService
    {
        bool SaveMainDetails(TableRow mainDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity);
        TableRow GetTableRow(string tableName, Dictionary<string, object> criteria);
        DataTable GetOtherAgencies(Nullable<Decimal> prid);
        DataTable GetDisasters(Nullable<Decimal> prid);
        IEnumerable<LookupValue> GetLookupForOtherEms();
        /// <summary>
        /// Unlike most deletes in these contracts, this one and InsertRow take no table name, only
        /// the row.
        /// </summary>
        bool DeleteRow(TableRow row);
        bool InsertRow(TableRow row);
        TableRow GetEditableOtherAgenciesDetails(Nullable<Decimal> prid);
        TableRow GetEditableDisastersDetails(Nullable<Decimal> prid);

        /// <summary>
        /// Takes a non-nullable prid, while GetLookupForOtherEms takes no argument.
        /// </summary>
        IEnumerable<LookupValue> GetLookupForNYcode(decimal prid);

        ObservableCollection<OtherEmsDetail> OtherEmsSearchDetails { get; }
        ObservableCollection<PMHX> GetOtherEmsDetails(decimal? prid);
        /// <summary>
        /// Returns the highest other-EMS event number for a prid as a decimal.
        /// </summary>
        decimal GetMaxOtherEmsEvents(decimal prid);
        ObservableCollection<OtherEmsDetail> GetOtherEmsCollectionDetails(decimal? prid, decimal? eventId);

        /// <summary>
        /// Update and insert take the same fields, except that update adds a non-nullable sqlId.
        /// firstAgencyOnScene is a nullable int, not a decimal.
        /// </summary>
        bool UpdateOtherEmsDetails(decimal? prid, decimal? coded, string name, decimal? UnitId, string AgencyNumber, decimal? TypeofService, decimal sqlId, int? firstAgencyOnScene);
        bool InsertOtherEmsDetails(decimal? prid, decimal? coded, string name, decimal? UnitId, string AgencyNumber, decimal? TypeofService, int? firstAgencyOnScene);
        /// <summary>
        /// Deletes by the prid and eventId pair, both nullable.
        /// </summary>
        bool DeleteOtherEmsDetails(decimal? prid, decimal? eventId);
        ObservableCollection<OtherEmsDetail> GetOtherEmsAgenciesDetails(decimal? prid, decimal? eventId);

        ObservableCollection<OtherEmsDetail> GetEmsNamedetails(decimal? prid, decimal? eventId);
    }
}
