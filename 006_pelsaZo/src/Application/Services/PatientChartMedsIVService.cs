/*
 * Backs the meds, IV and blood-product chart views. Generic row reads and saves, and the deletes
 * of single IV, medication and blood-product rows, are built directly on DataContext.Current. List
 * reads, sequence numbers, lookups and the insert of med/IV detail rows go through the injected
 * gateway. The typed list reads are narrowed again in memory so that only entries whose Prid
 * matches the requested id remain. A save inserts when the row's key column is null and otherwise
 * updates by that key.
 */
using System.Collections.Generic;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;

namespace pelsaZo.Application.Services
{
    public class PatientChartMedsIVService : IPatientChartMedsIVService
    {
        /// <summary>
        /// Set once by the constructor and used by every method below that is not built on
        /// DataContext.Current.
        /// </summary>
        private IPatientChartMedsIVGateway patientChartMedsIVGateway;
        public PatientChartMedsIVService(IPatientChartMedsIVGateway patientChartMedsIVGateway)
        {
            this.patientChartMedsIVGateway = patientChartMedsIVGateway;
        }

        public TableRow GetTableRow(string tableName, System.Collections.Generic.Dictionary<string, object> criteria)
        {
            TableRow dataRow = null;
            // An empty criteria dictionary yields the first row of the whole table. If nothing is
            // found, an empty row with the table's columns is returned instead of null.
            if (criteria.Keys.Count > 0)
            {
                dataRow = DataContext.Current.Query(tableName).SelectAllColumns().Where(criteria).AsRows().FirstOrDefault();
            }
            else
            {
                dataRow = DataContext.Current.Query(tableName).SelectAllColumns().AsRows().FirstOrDefault();
            }
            if (dataRow != null) return dataRow;
            return DataContext.Current.Query(tableName).SelectAllColumns().EmptyRow();
        }

        public bool SavePatientDetails(TableRow patientDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity)
        {
            int count;
            // The key column name is upper-cased for both the lookup and the update filter. A null
            // key inserts the row. Any other value updates the rows whose key equals it.
            if (patientDetails.Value(criteriaColumn.ToUpper()) == null)
            {
                if (string.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                {
                    count = DataContext.Current.Query(tableName).Insert(patientDetails).AsNonQuery();
                }
                else
                {
                    // A non-empty identity column name selects the AsNonQuery overload that takes
                    // that name.
                    count = DataContext.Current.Query(tableName).Insert(patientDetails).AsNonQuery(columnToBeUpdatedWithIdentity);
                }
            }
            else
            {
                count = DataContext.Current.Query(tableName).Update(patientDetails).
                    Where(new System.Collections.Generic.Dictionary<string, object> { { criteriaColumn.ToUpper(), patientDetails.Value(criteriaColumn.ToUpper()) } }).AsNonQuery();
            }
            // Returns true when at least one row was affected, so an update that matches nothing
            // returns false.
            return count > 0;
        }

        public bool DeleteTableRowBySqlIVId(decimal prid, object sqlIVId)
        {
            // The criteria combine SEQ with PRID, so a row is removed only when both match. The
            // same SEQ under another PRID is left alone. Delete gets null and the where clause
            // alone picks the rows.
            Dictionary<string, object> clause = new Dictionary<string, object>();
            clause.Add("SEQ", sqlIVId);
            clause.Add(ColumnStringDeclarations.PRID, prid);
            return DataContext.Current.Query(TableStringDeclarations.PR_PRIOR_IVS).Delete(null).Where(clause).AsNonQuery() > 0;
        }

        public bool DeleteTableRowBySqlMedsId(decimal prid, object sqlMedsId)
        {
            Dictionary<string, object> clause = new Dictionary<string, object>();
            // Medication rows are keyed by MEDSEQ rather than SEQ, together with PRID.
            clause.Add("MEDSEQ", sqlMedsId);
            clause.Add(ColumnStringDeclarations.PRID, prid);
            return DataContext.Current.Query(TableStringDeclarations.PR_PRIOR_MEDS).Delete(null).Where(clause).AsNonQuery() > 0;
        }

        public bool DeleteTableRowBySqlBloodProductId(decimal prid, object BloodProductSeq)
        {
            Dictionary<string, object> clause = new Dictionary<string, object>();
            // Blood-product rows use SEQ plus PRID, the same pair as IV rows, but in their own
            // table.
            clause.Add("SEQ", BloodProductSeq);
            clause.Add(ColumnStringDeclarations.PRID, prid);
            return DataContext.Current.Query(TableStringDeclarations.PR_BLOOD_PRODUCTS).Delete(null).Where(clause).AsNonQuery() > 0;
        }

        public long GetMaxSeq(decimal prid)
        {
            return patientChartMedsIVGateway.GetMaxSeq(prid);
        }

        public decimal GetMaxSeqOriginal()
        {
            return patientChartMedsIVGateway.GetMaxSeqOriginal();
        }

        /// <summary>
        /// Both ids are nullable and are passed to the gateway unchanged, nulls included.
        /// </summary>
        public long GetBloodAdminSequence(decimal? prid, decimal? pta)
        {
            return patientChartMedsIVGateway.GetBloodAdminSequence(prid,pta);
        }
        public long GetMaxSeqMeds(decimal prid)
        {
            return patientChartMedsIVGateway.GetMaxSeqMeds(prid);
        }
        public ObservableCollection<PatientChartMedsIV> GetIVDataASDataView(decimal patientId)
        {
            // Each gateway entry's Prid is compared with the argument, and entries for any other
            // Prid are dropped.
            return new ObservableCollection<PatientChartMedsIV>(patientChartMedsIVGateway.GetPatientChartIV(patientId).ToList().Where(o => o.Prid == patientId));
        }

        public ObservableCollection<PatientChartMedsIV> GetBloodProductAdminASDataView(decimal patientId)
        {
            return new ObservableCollection<PatientChartMedsIV>(
                    patientChartMedsIVGateway.GetBloodProductAdminDetails(patientId).ToList().Where(o => o.Prid == patientId));
        }

        public ObservableCollection<PatientChartMedsIV> GetMedsDataASDataView(decimal patientId)
        {
            return new ObservableCollection<PatientChartMedsIV>(patientChartMedsIVGateway.GetPatientChartMeds(patientId).ToList().Where(o => o.Prid == patientId));
        }
        public ObservableCollection<object> GetMedsIVDetails(decimal prid)
        {

            // Unlike the typed reads above, this result is copied into the collection without an
            // in-memory Prid filter.
            return new ObservableCollection<object>(patientChartMedsIVGateway.GetMedsIVDetails(prid).ToList());
        }
        public ObservableCollection<Meds> MedsIVSearchDetails
        {
            get
            {
                // Every read of this property calls the gateway again and builds a new collection.
                var medsSearchDetails = patientChartMedsIVGateway.GetMedsIVSearchDetails().ToList();
                return new ObservableCollection<Meds>(medsSearchDetails);
            }
        }

        public bool InsertMedsIVDetails(decimal prid, ObservableCollection<object> originalRecord)
        {
            return patientChartMedsIVGateway.InsertMedsIVDetails(prid, originalRecord);
        }

        public DataTable GetMedsMedSeq(decimal medSeq)
        {
            return patientChartMedsIVGateway.GetMedsMedSeq(medSeq);
        }

        public ObservableCollection<object> GetIVDetails(decimal prid)
        {
            // The gateway's collection is returned as is, without being copied into a new one.
            return patientChartMedsIVGateway.GetIVDetails(prid); ;
        }
        public IEnumerable<LookupValue> GetLookupForSiteAdministered(decimal prid)
        {
            return patientChartMedsIVGateway.GetLookupForSiteAdministered(prid);
        }

        public decimal GetISCCTVAlue(string query)
        {
            // The query string is handed to the gateway unchanged.
            return patientChartMedsIVGateway.GetISCCTVAlue(query);
        }


    }
}
