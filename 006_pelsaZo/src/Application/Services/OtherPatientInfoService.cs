/*
 * Reads, saves and deletes a patient's immunization and physician entries. List reads, deletes,
 * sequence numbers, state lookups and main-record updates pass straight to the injected gateway.
 * The two list reads are filtered again in memory to the requested patient id. Generic row reads
 * and saves skip the gateway and run through the shared DataContext.Current query builder against
 * a table the caller names. A save inserts when the row's key column is null and updates by that
 * key otherwise.
 */
using System.Collections.ObjectModel;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System;

namespace pelsaZo.Application.Services
{
    public class OtherPatientInfoService : IOtherPatientInfoService
    {
        /// <summary>
        /// Set once by the constructor and used by every method that does not build its own query.
        /// </summary>
        private IOtherPatientInfoGateway otherPatientInfoGateway;
        public OtherPatientInfoService(IOtherPatientInfoGateway otherPatientInfoGateway)
        {
            this.otherPatientInfoGateway = otherPatientInfoGateway;
        }
        public ObservableCollection<OtherPatientInfoImmunization> GetPatientDetails(decimal patientId, decimal prid)
        {
            // The gateway already receives patientId, yet the result is filtered again on Ptid. A
            // row with Ptid 7 returned for a request with patientId 5 is dropped. prid reaches
            // only the gateway and plays no part in the filter.
            return new ObservableCollection<OtherPatientInfoImmunization>(otherPatientInfoGateway.GetPatientDetails(patientId, prid).ToList().Where(o => o.Ptid == patientId));
        }
        public ObservableCollection<OtherPatientInfoPhysician> GetPatientPhysicianDetails(decimal patientId, decimal prId)
        {
            return new ObservableCollection<OtherPatientInfoPhysician>(otherPatientInfoGateway.GetPatientDetailsPhysician(patientId, prId).ToList().Where(o => o.Ptid == patientId));
        }

        public bool SavePatientDetails(TableRow patientDetails, string criteriaColumn, string tableName)
        {
            // Passing null as the identity column makes a new row go through the plain AsNonQuery
            // insert.
            return SavePatientDetails(patientDetails, criteriaColumn, tableName, null);
        }
        public bool SavePatientDetails(TableRow patientDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity)
        {
            int count;
            // The key column name is upper-cased before the lookup, so "ptid" and "PTID" read the
            // same value. A null key means the row is inserted. Any other value updates the rows
            // whose key column equals that value.
            if (patientDetails.Value(criteriaColumn.ToUpper()) == null)
            {
                if (string.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                {
                    count = DataContext.Current.Query(tableName).Insert(patientDetails).AsNonQuery();
                }
                else
                {
                    // A non-empty identity column name selects the AsNonQuery overload that takes
                    // that column name.
                    count = DataContext.Current.Query(tableName).Insert(patientDetails).AsNonQuery(columnToBeUpdatedWithIdentity);
                }
            }
            else
            {
                count = DataContext.Current.Query(tableName).Update(patientDetails).
                    Where(new System.Collections.Generic.Dictionary<string, object> { { criteriaColumn.ToUpper(), patientDetails.Value(criteriaColumn.ToUpper()) } }).AsNonQuery();
            }
            // Success means at least one row was affected, so an update that matches no row
            // returns false.
            return count > 0;
        }

        public TableRow GetTableRow(string tableName, System.Collections.Generic.Dictionary<string, object> criteria)
        {
            TableRow dataRow = null;
            // An empty criteria dictionary returns the first row of the whole table with no
            // filter. A null dictionary throws here on Keys.
            if (criteria.Keys.Count > 0)
            {
                dataRow = DataContext.Current.Query(tableName).SelectAllColumns().Where(criteria).AsRows().FirstOrDefault();
            }
            else
            {
                dataRow = DataContext.Current.Query(tableName).SelectAllColumns().AsRows().FirstOrDefault();
            }
            if (dataRow != null) return dataRow;
            // When nothing matches, an empty row built from the table's columns is returned, so
            // callers always get a non-null row.
            return DataContext.Current.Query(tableName).SelectAllColumns().EmptyRow();
        }

        public bool DeletePatientDetails(OtherPatientInfoImmunization otherPatientInfo)
        {
            return otherPatientInfoGateway.DeletePatientDetails(otherPatientInfo);
        }

        public bool DeletePatientDetailsPhysician(OtherPatientInfoPhysician otherPatientInfo)
        {
            return otherPatientInfoGateway.DeletePatientDetailsPhysician(otherPatientInfo);
        }

        public int GetMaxSeq(decimal ptid)
        {
            return otherPatientInfoGateway.GetMaxSeq(ptid);
        }
        public void UpdatePTMain(decimal ptid, object immuneStatus, string incompleteReason)
        {
            otherPatientInfoGateway.UpdatePTMain(ptid, immuneStatus, incompleteReason);
        }

        public pelsaZo.Domain.LookupValue[] GetStateLookup(decimal CountryId)
        {
            return otherPatientInfoGateway.GetStateLookup(CountryId);
        }
    }
}
