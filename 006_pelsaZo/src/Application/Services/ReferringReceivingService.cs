/*
 * Reads and writes rows of the referring/receiving tables. It talks to the database through
 * DataContext.Current query chains and uses the injected gateway only for the MCD lookup. Generic
 * GetTableRow and SaveTableRow take a table name and work with any table. Four groups of methods
 * (response mode, transport mode, destination basis and hospital capability) each handle one fixed
 * table keyed by prid. In each group an editable single row, a full DataTable, an insert and a
 * delete follow the same pattern. Reads fall back to an empty row rather than returning null, so
 * an edit form always has a row to bind to.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;

namespace pelsaZo.Application.Services
{
    internal class ReferringReceivingService: IReferringReceivingService
    {
        /// <summary>
        /// Used only by GetLookupForMcd.
        /// </summary>
        IReferringReceivingGateway referringReceivingGateway;
        /// <summary>
        /// Instance-level lock object, so saves are serialized only among callers that share this
        /// service instance.
        /// </summary>
        private readonly Object _lockSaveTableRow = new Object();

        public ReferringReceivingService(IReferringReceivingGateway referringReceivingGateway)
        {
            this.referringReceivingGateway = referringReceivingGateway;
        }

        /// <summary>
        /// Returns the first matching row, or an empty row with the table's columns when nothing
        /// matches; the result is never null.
        /// </summary>
        public TableRow GetTableRow(String tableName, Dictionary<String, Object> criteria)
        {
            TableRow tableRow;
            // An empty criteria dictionary means no filter, so the first row of the whole table is
            // taken.
            if(criteria.Keys.Count > 0)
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
            // Fallback when no row was found, giving callers a blank row whose columns can be
            // filled in and then passed to SaveTableRow.
            return DataContext.Current.Query(tableName).SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// Inserts when the row's key column has no value and updates otherwise, returning true
        /// when at least one row was affected.
        /// </summary>
        public bool SaveTableRow(TableRow tableRow, String tableName, String criteriaColumn, String columnToBeUpdatedWithIdentity)
        {
            // Holds the lock across both the insert-or-update decision and the write, so two
            // concurrent saves on this instance cannot interleave.
            lock (_lockSaveTableRow)
            {
                int iRowsAffected;
                // Column names are read upper-cased: for criteriaColumn "prid" the value of "PRID"
                // is checked, and null here means a new row.
                if (tableRow.Value(criteriaColumn.ToUpper()) == null)
                {
                    // With no identity column given, a plain insert is run; otherwise the overload
                    // taking the identity column name is used.
                    if(String.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                    {
                        iRowsAffected = DataContext.Current.Query(tableName).Insert(tableRow).AsNonQuery();
                    }
                    else
                    {
                        iRowsAffected = DataContext.Current.Query(tableName).Insert(tableRow).AsNonQuery(columnToBeUpdatedWithIdentity);
                    }
                }
                else
                {
                    // Updates only the rows whose key column equals the row's current key value,
                    // e.g. WHERE PRID = 42 when the row holds 42.
                    iRowsAffected = DataContext.Current.Query(tableName).Update(tableRow).Where(new Dictionary<string, object>() { { criteriaColumn.ToUpper(), tableRow.Value(criteriaColumn.ToUpper()) } }).AsNonQuery();
                }
                // Zero rows affected, such as an update whose key matched nothing, yields false.
                return iRowsAffected > 0;
            }
        }

        public IEnumerable<LookupValue> GetLookupForMcd(String state, Decimal county)
        {
            return referringReceivingGateway.GetLookupForMcd(state, county);
        }

        /// <summary>
        /// Returns true when the insert affected at least one row.
        /// </summary>
        public Boolean InsertRefModeDescriptor(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_RESPONSEMODE_DESCR).Insert(row).AsNonQuery() > 0 ? true : false;
        }

        /// <summary>
        /// Deletes whatever the query layer matches for this row and reports true when at least one
        /// row was removed.
        /// </summary>
        public Boolean DeleteRefModeDescriptor(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_RESPONSEMODE_DESCR).Delete(row).AsNonQuery() > 0 ? true : false;
        }

        /// <summary>
        /// A null prid skips the query entirely and returns an empty row; otherwise the first row
        /// for that prid is returned, or an empty row if there is none.
        /// </summary>
        public TableRow GetEditableRefModeDescriptors(Decimal? prid)
        {
            TableRow detailsRow = null;
            if (prid != null) { detailsRow = DataContext.Current.Query(TableStringDeclarations.PR_RESPONSEMODE_DESCR).SelectAllColumns().Where(new { prid = prid.Value }).AsRows().FirstOrDefault(); }
            if (detailsRow == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PR_RESPONSEMODE_DESCR).SelectAllColumns().EmptyRow();
            }
            return detailsRow;
        }

        /// <summary>
        /// prid must have a value, because prid.Value throws InvalidOperationException on null.
        /// Every row for that prid comes back as a DataTable.
        /// </summary>
        public DataTable GetRefModeDescriptors(Decimal? prid)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_RESPONSEMODE_DESCR)
                .SelectAllColumns().Where(new { prid = prid.Value })
                .AsTable();
        }

        /// <summary>
        /// Same editable-row pattern as GetEditableRefModeDescriptors, applied to the transport
        /// mode table.
        /// </summary>
        public TableRow GetEditableTransportModeDescriptors(Decimal? prid)
        {
            TableRow detailsRow = null;
            if (prid != null) { detailsRow = DataContext.Current.Query(TableStringDeclarations.PR_TRANSPORTMODE_DESCR).SelectAllColumns().Where(new { prid = prid.Value }).AsRows().FirstOrDefault(); }
            if (detailsRow == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PR_TRANSPORTMODE_DESCR).SelectAllColumns().EmptyRow();
            }
            return detailsRow;
        }

        /// <summary>
        /// prid must be non-null here as well.
        /// </summary>
        public DataTable GetTransportModeDescriptors(Decimal? prid)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_TRANSPORTMODE_DESCR)
                .SelectAllColumns().Where(new { prid = prid.Value })
                .AsTable();
        }

        public Boolean InsertTransportModeDescriptor(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_TRANSPORTMODE_DESCR).Insert(row).AsNonQuery() > 0 ? true : false;
        }

        public Boolean DeleteTransportModeDescriptor(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_TRANSPORTMODE_DESCR).Delete(row).AsNonQuery() > 0 ? true : false;
        }

        /// <summary>
        /// Same editable-row pattern, applied to the destination basis table.
        /// </summary>
        public TableRow GetEditableDestinationBasis(Decimal? prid)
        {
            TableRow detailsRow = null;
            if (prid != null) { detailsRow = DataContext.Current.Query(TableStringDeclarations.PR_DESTINATION_BASIS).SelectAllColumns().Where(new { prid = prid.Value }).AsRows().FirstOrDefault(); }
            if (detailsRow == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PR_DESTINATION_BASIS).SelectAllColumns().EmptyRow();
            }
            return detailsRow;
        }

        /// <summary>
        /// Returns all destination basis rows for the prid, which must be non-null.
        /// </summary>
        public DataTable GetDestinationBasis(Decimal? prid)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_DESTINATION_BASIS)
                .SelectAllColumns().Where(new { prid = prid.Value })
                .AsTable();
        }

        public Boolean InsertDestinationBasis(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_DESTINATION_BASIS).Insert(row).AsNonQuery() > 0 ? true : false;
        }

        public Boolean DeleteDestinationBasis(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_DESTINATION_BASIS).Delete(row).AsNonQuery() > 0 ? true : false;
        }

        /// <summary>
        /// Same editable-row pattern, applied to the hospital capability table.
        /// </summary>
        public TableRow GetEditableHospitalCapability(Decimal? prid)
        {
            TableRow detailsRow = null;
            if (prid != null) { detailsRow = DataContext.Current.Query(TableStringDeclarations.PR_HOSPITAL_CAPABILITY).SelectAllColumns().Where(new { prid = prid.Value }).AsRows().FirstOrDefault(); }
            if (detailsRow == null)
            {
                return DataContext.Current.Query(TableStringDeclarations.PR_HOSPITAL_CAPABILITY).SelectAllColumns().EmptyRow();
            }
            return detailsRow;
        }

        /// <summary>
        /// Returns all hospital capability rows for the prid, which must be non-null.
        /// </summary>
        public DataTable GetHospitalCapability(Decimal? prid)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_HOSPITAL_CAPABILITY)
                .SelectAllColumns().Where(new { prid = prid.Value })
                .AsTable();
        }

        /// <summary>
        /// Returns true when the insert affected at least one row.
        /// </summary>
        public Boolean InsertHospitalCapability(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_HOSPITAL_CAPABILITY).Insert(row).AsNonQuery() > 0 ? true : false;
        }

        /// <summary>
        /// Returns true when at least one hospital capability row was deleted.
        /// </summary>
        public Boolean DeleteHospitalCapability(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_HOSPITAL_CAPABILITY).Delete(row).AsNonQuery() > 0 ? true : false;
        }
    }
}
