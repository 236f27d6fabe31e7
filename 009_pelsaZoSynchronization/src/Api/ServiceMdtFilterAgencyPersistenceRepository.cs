/*
 * Before an incoming row is saved, its hospital and EMS filter settings are compared with the
 * stored service_mdt_filter_agency record for the configured service. When either setting differs,
 * the matching local table is emptied and Since is cleared on the synchronization manifests of
 * that name. Hospitals are checked before EMS, and each check runs on its own. Any failure
 * surfaces as a PreSaveProcessingException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Newtonsoft.Json.Linq;
using Dapper;
using pelsaZo.Synchronization.Exceptions;
using pelsaZo.Synchronization.ApiEntities;

namespace pelsaZo.Synchronization.Api
{
    public class ServiceMdtFilterAgencyPersistenceRepository : PersistDataRepository, IPersistDataRepository
    {
        private System.Data.IDbConnection _connection;

        /// <summary>
        /// Must be set before PreSaveProcessing runs, because ServiceId and SynchronizationAttempt
        /// are read from it.
        /// </summary>
        public PersistanceConfiguration PersistanceConfiguration { get; set; }

        public ServiceMdtFilterAgencyPersistenceRepository(System.Data.IDbConnection connection) : base(connection)
        {
            _connection = connection;
        }

        private void ClearLocalHospitals()
        {
            // Deletes every row with no filter, and the scalar result is discarded.
            _connection.ExecuteScalar("DELETE FROM HOSPITAL");
        }

        private void ClearLocalEms()
        {
            _connection.Execute("DELETE FROM EMS");
        }

        /// <summary>
        /// Returns the first matching row as a dynamic object whose columns are read by name, or
        /// null when the service has no row.
        /// </summary>
        public dynamic GetServiceMdtFilterAgeny(int serviceId)
        {
            var parameters = new { service_id = serviceId };

            string sql = "select * from service_mdt_filter_agency where service_id = @service_id";

            IEnumerable<dynamic> result = _connection.Query(sql, parameters, buffered: true);

            if (result != null)
            {
                return result.FirstOrDefault<dynamic>();
            }

            return null;
        }

        public override void PreSaveProcessing(string tableName, JObject row)
        {
            try
            {
                // With no stored filter record there is nothing to compare against, so neither
                // table is reset.
                var serviceMdtFilterAgeny = GetServiceMdtFilterAgeny(PersistanceConfiguration.ServiceId);

                if (serviceMdtFilterAgeny == null)
                {
                    return;
                }

                // The EMS check runs even if the hospital check has just cleared its table.
                ResetHospitalsOnFilterChange(row, serviceMdtFilterAgeny);

                ResetEMSOnFilterChange(row, serviceMdtFilterAgeny);

            }
            catch (Exception e)
            {
                // Exceptions from the two reset methods are already PreSaveProcessingExceptions,
                // so they end up nested one level deeper here.
                throw new PreSaveProcessingException($"PreSaveProcessing encountered an unexpected exception", e);
            }
        }

        private void ResetEMSOnFilterChange(JObject row, dynamic serviceMdtFilterAgeny)
        {
            try
            {
                int? emsMethod = null;

                if (row.ContainsKey("EMS_METHOD"))
                {
                    // A JSON null gives null, and a value that cannot convert to an int throws and
                    // is wrapped below.
                    emsMethod = row["EMS_METHOD"].Value<int?>();
                }

                string emsList = null;

                // A JSON null token is not a C# null, so an explicit null token is checked for
                // separately and leaves the list null.
                if (row.ContainsKey("EMS_LIST") && row["EMS_LIST"] != null && row["EMS_LIST"].Type != JTokenType.Null)
                {
                    emsList = row["EMS_LIST"].ToString();
                }

                // A key missing from the row counts as null, so a stored EMS_METHOD of 1 against
                // an absent key still differs and triggers the reset.
                if (serviceMdtFilterAgeny.EMS_METHOD != emsMethod || serviceMdtFilterAgeny.EMS_LIST != emsList)
                {
                    ClearLocalEms();

                    // ToList is needed because ForEach exists only on List.
                    PersistanceConfiguration.SynchronizationAttempt.Manifests.Where(w => w.Name == "EMS").ToList().ForEach(manifest => {
                        manifest.Since = null;
                    });
                }
            }
            catch (Exception e)
            {
                throw new PreSaveProcessingException($"ResetEMSOnFilterChange encountered an unexpected exception", e);
            }
        }

        private void ResetHospitalsOnFilterChange(JObject row, dynamic serviceMdtFilterAgeny)
        {
            try
            {
                int? hospMethod = null;

                if (row.ContainsKey("HOSP_METHOD"))
                {
                    hospMethod = row["HOSP_METHOD"].Value<int?>();
                }

                string hospList = null;

                if (row.ContainsKey("HOSP_LIST") && row["HOSP_LIST"] != null && row["HOSP_LIST"].Type != JTokenType.Null)
                {
                    hospList = row["HOSP_LIST"].ToString();
                }

                // This applies the same rule as the EMS check, where a difference in either the
                // method or the list clears HOSPITAL.
                if (serviceMdtFilterAgeny.HOSP_METHOD != hospMethod || serviceMdtFilterAgeny.HOSP_LIST != hospList)
                {
                    ClearLocalHospitals();

                    PersistanceConfiguration.SynchronizationAttempt.Manifests.Where(w => w.Name == "HOSPITAL").ToList().ForEach(manifest => {
                        manifest.Since = null;
                    });
                }
            }
            catch (Exception e)
            {
                throw new PreSaveProcessingException($"ResetHospitalsOnFilterChange encountered an unexpected exception", e);
            }

        }
    }
}
