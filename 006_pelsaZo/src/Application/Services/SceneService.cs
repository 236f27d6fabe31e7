/*
 * Serves scene screens in two ways. Generic row reads and saves run through DataContext.Current.
 * The "other EMS" and lookup work is delegated to the injected scene gateway. Fixed-table methods
 * cover the other agencies and disaster tables, keyed by prid. Row-level insert and delete take
 * the target table from the row itself. Gateway results that feed the UI are wrapped in new
 * ObservableCollection instances, so each call hands back a separate collection.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace pelsaZo.Application.Services
{
    class SceneService : ISceneService
    {
        /// <summary>
        /// Handles every other-EMS, max-event and lookup call; the table-based methods do not use
        /// it.
        /// </summary>
        ISceneGateway sceneGateway;

        public SceneService(ISceneGateway sceneGateway)
        {
            this.sceneGateway = sceneGateway;
        }

        /// <summary>
        /// Decides insert versus update by whether the key column's value renders as an empty
        /// string. Unlike the null test in the other services' save methods, a key stored as an
        /// empty string also leads to an insert.
        /// </summary>
        public Boolean SaveMainDetails(TableRow mainDetails, String criteriaColumn, String tableName, String columnToBeUpdatedWithIdentity)
        {
            int iRowsAffected;
            // Column names are upper-cased before lookup, so "prid" reads the "PRID" value.
            if (String.IsNullOrEmpty(mainDetails.Value(criteriaColumn.ToUpper()).ToString()))
            {
                if (String.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                {
                    iRowsAffected = DataContext.Current.Query(tableName).Insert(mainDetails).AsNonQuery();
                }
                else
                {
                    // The insert overload that receives the identity column name is used only when
                    // one is supplied.
                    iRowsAffected = DataContext.Current.Query(tableName).Insert(mainDetails).AsNonQuery(columnToBeUpdatedWithIdentity);
                }
            }
            else
            {
                // Updates the rows whose upper-cased key column equals the row's key value.
                iRowsAffected = DataContext.Current.Query(tableName).Update(mainDetails).Where(new Dictionary<string, object>() { { criteriaColumn.ToUpper(), mainDetails.Value(criteriaColumn.ToUpper()) } }).AsNonQuery();
            }
            // Returns false when no row was affected, including an update that matched nothing.
            return iRowsAffected > 0;
        }

        /// <summary>
        /// Returns the first matching row, or an unfiltered first row when criteria is empty. When
        /// nothing is found it returns an empty row with the table's columns instead of null.
        /// </summary>
        public TableRow GetTableRow(String tableName, Dictionary<String, Object> criteria)
        {
            TableRow tableRow;
            if (criteria.Keys.Count > 0)
            {
                tableRow = DataContext.Current.Query(tableName).SelectAllColumns().Where(criteria).AsRows().FirstOrDefault();
            }
            else
            {
                tableRow = DataContext.Current.Query(tableName).SelectAllColumns().AsRows().FirstOrDefault();
            }
            if (tableRow != null)
            {
                return tableRow;
            }
            return DataContext.Current.Query(tableName).SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// prid must have a value, since prid.Value throws on null. All other-agency rows for it
        /// come back as a DataTable.
        /// </summary>
        public DataTable GetOtherAgencies(Decimal? prid)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_OTHER_AGENCIES)
                .SelectAllColumns().Where(new { prid = prid.Value })
                .AsTable();
        }
        /// <summary>
        /// Delegates to the gateway for the highest other-EMS event value for the prid.
        /// </summary>
        public Decimal GetMaxOtherEmsEvents(Decimal prid)
        {
            return sceneGateway.GetMaxOtherEmsEvents(prid);
        }

        /// <summary>
        /// Targets the table named by row.TableName, so one method serves any table. Returns true
        /// when at least one row was deleted.
        /// </summary>
        public Boolean DeleteRow(TableRow row)
        {
            return DataContext.Current.Query(row.TableName).Delete(row).AsNonQuery() > 0 ? true : false;
        }

        /// <summary>
        /// Inserts into row.TableName and returns true when at least one row was written.
        /// </summary>
        public Boolean InsertRow(TableRow row)
        {
            return DataContext.Current.Query(row.TableName).Insert(row).AsNonQuery() > 0 ? true : false;
        }

        /// <summary>
        /// A null prid skips the query. Both a null prid and a prid with no row return an empty
        /// other-agencies row for editing.
        /// </summary>
        public TableRow GetEditableOtherAgenciesDetails(Decimal? prid)
        {
            TableRow detailsRow = null;
            if (prid != null) { detailsRow = DataContext.Current.Query(TableStringDeclarations.PR_OTHER_AGENCIES).SelectAllColumns().Where(new { prid = prid.Value }).AsRows().FirstOrDefault(); }
            if (detailsRow == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PR_OTHER_AGENCIES).SelectAllColumns().EmptyRow();
            }
            return detailsRow;
        }

        /// <summary>
        /// Returns all disaster rows for the prid, which must be non-null.
        /// </summary>
        public DataTable GetDisasters(Decimal? prid)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_DISASTER)
                .SelectAllColumns().Where(new { prid = prid.Value })
                .AsTable();
        }

        /// <summary>
        /// Same editable-row pattern as GetEditableOtherAgenciesDetails, applied to the disaster
        /// table.
        /// </summary>
        public TableRow GetEditableDisastersDetails(Decimal? prid)
        {
            TableRow detailsRow = null;
            if (prid != null) { detailsRow = DataContext.Current.Query(TableStringDeclarations.PR_DISASTER).SelectAllColumns().Where(new { prid = prid.Value }).AsRows().FirstOrDefault(); }
            if (detailsRow == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PR_DISASTER).SelectAllColumns().EmptyRow();
            }
            return detailsRow;
        }

        public IEnumerable<LookupValue> GetLookupForNYcode(Decimal prid)
        {
            return sceneGateway.GetLookupForNYcode(prid);
        }

        public IEnumerable<LookupValue> GetLookupForOtherEms()
        {
            return sceneGateway.GetLookupForOtherEms();
        }

        /// <summary>
        /// Copies the gateway result into a new ObservableCollection so UI bindings get change
        /// notifications.
        /// </summary>
        public ObservableCollection<PMHX> GetOtherEmsDetails(Decimal? prid)
        {
            return new ObservableCollection<PMHX>(sceneGateway.GetOtherEmsDetails(prid));
        }

        /// <summary>
        /// Each get queries the gateway again and builds a fresh collection, so reading the
        /// property twice costs two queries and yields two distinct collections.
        /// </summary>
        public ObservableCollection<OtherEmsDetail> OtherEmsSearchDetails
        {
            get
            {
                return new ObservableCollection<OtherEmsDetail>(sceneGateway.GetOtherEmsSearchDetails().ToList());
            }
        }

        /// <summary>
        /// Passes every field straight to the gateway, which reports success as a boolean.
        /// </summary>
        public Boolean InsertOtherEmsDetails(Decimal? prid, Decimal? coded, String name, Decimal? UnitId, String AgencyNumber, Decimal? TypeofService, Int32? firstAgencyOnScene)
        {
            return sceneGateway.InsertOtherEmsDetails(prid, coded, name, UnitId, AgencyNumber, TypeofService, firstAgencyOnScene);
        }

        /// <summary>
        /// Same as the insert, plus sqlId, which is passed to the gateway alongside the other
        /// fields.
        /// </summary>
        public Boolean UpdateOtherEmsDetails(Decimal? prid, Decimal? coded, String name, Decimal? UnitId, String AgencyNumber, Decimal? TypeofService, Decimal sqlId, Int32? firstAgencyOnScene)
        {
            return sceneGateway.UpdateOtherEmsDetails(prid, coded, name, UnitId, AgencyNumber, TypeofService, sqlId, firstAgencyOnScene);
        }

        /// <summary>
        /// Removes the other-EMS entry identified by prid and eventId via the gateway.
        /// </summary>
        public Boolean DeleteOtherEmsDetails(Decimal? prid, Decimal? eventId)
        {
            return sceneGateway.DeleteOtherEmsDetails(prid, eventId);
        }

        /// <summary>
        /// Each of these three readers wraps the gateway's prid/eventid result in a new
        /// ObservableCollection.
        /// </summary>
        public ObservableCollection<OtherEmsDetail> GetOtherEmsCollectionDetails(Decimal? prid, Decimal? eventid)
        {
            return new ObservableCollection<OtherEmsDetail>(sceneGateway.GetOtherEmsCollectionDetails(prid, eventid));
        }

        public ObservableCollection<OtherEmsDetail> GetOtherEmsAgenciesDetails(Decimal? prid, Decimal? eventid)
        {
            return new ObservableCollection<OtherEmsDetail>(sceneGateway.GetOtherEmsAgenciesDetails(prid, eventid));
        }

        public ObservableCollection<OtherEmsDetail> GetEmsNamedetails(Decimal? prid, Decimal? eventid)
        {
            return new ObservableCollection<OtherEmsDetail>(sceneGateway.GetEmsNamedetails(prid, eventid));
        }
    }
}
