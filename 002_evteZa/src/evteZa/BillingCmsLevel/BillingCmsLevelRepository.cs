/*
 * Loads everything the CMS level rules need for one chart into DataTables and wraps them in a
 * CmsServiceChart. CreateCmsServiceChart resolves the chart's service id first, then runs one
 * query per table through GetDataTable, which opens and closes the connection around each query.
 * Most query methods log an error and return null rather than throwing, so the chart's properties
 * see null tables. An exception that escapes the build is wrapped in BillingCmsLevelException. The
 * chart id is written into most SQL text directly, the response code lookup uses a parameter, and
 * GetAls2Meds picks its SQL by the connection type.
 */
using pelsaZo.Common.Logger;
using pelsaZo.Framework.Data.Sqlite;
using System;
using System.Data;
using pelsaZo.BillingCmsLevel;

namespace evteZa.BillingCmsLevel
{
    public class BillingCmsLevelRepository : IBillingCmsLevelRepository
    {
        private readonly IConnectionManager _connectionManager;
        /// <summary>
        /// Set once from the connection manager's runtime type. It selects the SQL form in
        /// GetAls2Meds.
        /// </summary>
        private readonly bool _isSqlLite;

        public BillingCmsLevelRepository(IConnectionManager connectionManager)
        {
            _connectionManager = connectionManager;
            _isSqlLite = _connectionManager is ConnectionManagerSQLite;
        }

        /// <summary>
        /// The service id is fetched first because the crew, billing and response-code queries
        /// filter on it. If that lookup fails they run with -1.
        /// </summary>
        public ICmsServiceChart CreateCmsServiceChart(int prid)
        {
            try
            {
                var serviceId = GetChartServiceId(prid);

                return new CmsServiceChart
                {
                    AlsCrews = GetAlsCrew(serviceId, prid),
                    AlsResponse = GetAlsResponseCode(GetChartResponseCodeId(prid)),
                    AlsPage2 = GetAlsPage2(prid),
                    PrVitalsAssessedBy = GetAssessedByFromPrVitals(prid),
                    CmsRecord = GetCmsRecord(prid),
                    EkgProcedures = GetEkgProcedures(prid),
                    HrMethods = GetHrMethod(prid),
                    NabcProcedures = GetNabcProc(prid),
                    Procedures = GetPrProcedures(prid),
                    ServiceBilling = GetServiceBillingRecord(serviceId),
                    TbPrResponseCodes = GetChartResponseCode(serviceId, prid),
                    Units = GetUnitTypeRecord(prid),
                    Als2Meds = GetAls2Meds(prid),
                };
            }
            catch (Exception e)
            {
                // The original exception is kept as the inner exception.
                throw new BillingCmsLevelException("CmsServiceChart could not be created.", e);
            }
        }

        /// <summary>
        /// Joins the staffing flags, crew slots, modes, unit type, interfacility flag and schedule
        /// name for the chart. CmsServiceChart reads only row 0. Because the WHERE filters on
        /// t4.prid, a chart whose schedule, interfacility, unit or unit type row has no match
        /// yields an empty table, not a row of nulls.
        /// </summary>
        public DataTable GetCmsRecord(int prid)
        {
            var query =
                "SELECT t4.*, sc.name AS SchedName " +
                "FROM tb_prsched sc " +
                " LEFT JOIN (SELECT t3.*, ih.is_interfacility " +
                           "FROM tb_prih ih " +
                            " LEFT JOIN (SELECT t2.*, ut.name AS UnitTypeName " +
                                       "FROM tb_unit_type ut " +
                                       "LEFT JOIN (SELECT t1.*, u.unit_type " +
                                                  "FROM units u " +
                                                  "LEFT JOIN (SELECT " +
                                                                "tb.name, " +
                                                                "tb.is_cct, " +
                                                                "tb.is_als, " +
                                                                "tb.is_bls, " +
                                                                "pr.ref_type, " +
                                                                "pr.rec_type, " +
                                                                "pr.response_code, " +
                                                                "pr.crew1, " +
                                                                "pr.crew2, " +
                                                                "pr.crew3, " +
                                                                "pr.crew4, " +
                                                                "pr.ptid, " +
                                                                "pr.unit_id, " +
                                                                "pr.service_id, " +
                                                                "pr.ref_mode AS refmode, " +
                                                                "pr.rec_mode AS recmode, " +
                                                                "pr.prid, " +
                                                                "pr.unit_staff, " +
                                                                "pr.sched, " +
                                                               "pr.ih " +
                                                                "FROM tb_unit_staffing tb " +
                                                                "LEFT JOIN v_pr_main_parent pr " +
                                                                "ON tb.id = pr.unit_staff " +
                                                            ") t1 ON t1.unit_id = u.unit_id " +
                                                ") t2 ON ut.id = t2.unit_type " +
                                ") t3 ON t3.ih = ih.id " +
                        ") t4 ON sc.id = t4.sched " +

                $" WHERE t4.prid = {prid} ";

            try
            {
                return GetDataTable(query);
            }
            catch (Exception e)
            {
                LogManager.GetLogger(LogType.FILE).Error(nameof(GetCmsRecord), e);
            }
            return null;
        }

        public DataTable GetDataTable(string sql)
        {
            // The connection is opened and closed for each query; CloseConnection runs even
            // if Fill throws.
            _connectionManager.OpenConnection();

            var ds = new DataSet();
            try
            {
                var dataAdapter = _connectionManager.CreateDataAdapter(sql, _connectionManager);
                dataAdapter.Fill(ds);
            }
            finally
            {
                _connectionManager.CloseConnection();
            }

            // Only the first result set is returned. Each caller issues a single SELECT.
            return ds.Tables[0];
        }

        /// <summary>
        /// All columns of the service's billing row. The chart reads emergency_criteria and
        /// als1_ivmeds from row 0.
        /// </summary>
        public DataTable GetServiceBillingRecord(int serviceId)
        {
            try
            {
                var sql = string.Format("select * from services_billing where service_id = {0}", serviceId);

                return GetDataTable(sql);
            }
            catch (Exception e)
            {
                LogManager.GetLogger(LogType.FILE).Error(nameof(GetServiceBillingRecord), e);
            }
            return null;
        }

        /// <summary>
        /// DISTINCT collapses rows with identical field1 to field4 and procedure values, so
        /// GetChartProcedures sees each combination once.
        /// </summary>
        public DataTable GetPrProcedures(int prid)
        {
            var query =
                $"SELECT DISTINCT proc.field1, proc.field2, proc.field3, proc.field4, proc.procedure FROM pr_procedures proc " +
                "WHERE prid = " + prid;

            try
            {
                return GetDataTable(query);
            }
            catch (Exception e)
            {
                LogManager.GetLogger(LogType.FILE).Error(nameof(GetPrProcedures), e);
            }
            return null;
        }

        /// <summary>
        /// One row per distinct rhythm event that has a vs_rhy value or a coded rhythm meeting the
        /// listed conditions. Any row makes the chart add "3-Lead EKG". Filtering on v.prid keeps
        /// only rows where the vitals join matched.
        /// </summary>
        public DataTable GetEkgProcedures(int prid)
        {
            var query =
                $"SELECT DISTINCT(eventId) " +
                $"   FROM tb_prrhythm t LEFT JOIN pr_vitals v " +
                $"   ON v.rhy_id = t.id " +
                $"   WHERE " +
                $"   (v.vs_rhy IS NOT NULL OR (v.rhy_coded = 1 AND v.rhy_id <> 0 AND ( t.nhtsa_vital > 0 OR t.cmdfac_id <> 0 )))" +
                $"  AND v.prid = {prid}";

            try
            {
                return GetDataTable(query);
            }
            catch (Exception e)
            {
                LogManager.GetLogger(LogType.FILE).Error(nameof(GetEkgProcedures), e);
            }
            return null;
        }

        /// <summary>
        /// A null hr_method counts as 0, so only rows with hr_method 3 and a vs_rhy value are
        /// returned. Any row makes the chart add "Cardiac Monitor".
        /// </summary>
        public DataTable GetHrMethod(int prid)
        {
            var query =
                $"SELECT hr_method FROM pr_vitals WHERE COALESCE(hr_method, 0) = 3 and vs_rhy is not null AND prid = {prid}";

            try
            {
                return GetDataTable(query);
            }
            catch (Exception e)
            {
                LogManager.GetLogger(LogType.FILE).Error(nameof(GetHrMethod), e);
            }
            return null;
        }

        /// <summary>
        /// One air_type per airway row. The chart turns 1, 2 and 42 into maintenance procedure
        /// names and ignores every other value.
        /// </summary>
        public DataTable GetNabcProc(int prid)
        {
            var query =
                $"SELECT air_type FROM pr_nabc WHERE prid = {prid}";

            try
            {
                return GetDataTable(query);

            }
            catch (Exception e)
            {
                LogManager.GetLogger(LogType.FILE).Error(nameof(GetNabcProc), e);
            }
            return null;
        }

        /// <summary>
        /// A row comes back only when the chart's response code belongs to the given service. The
        /// columns are aliased er and als, and IsEr reads er from row 0.
        /// </summary>
        public DataTable GetChartResponseCode(int serviceId, int prid)
        {
            var query =
                $"SELECT rc.emergency_response er, rc.als als FROM pr_main pr " +
                $"INNER JOIN tb_prresponse_codes rc ON rc.id = pr.response_code " +
                $"WHERE pr.prid = {prid} AND rc.service_id = {serviceId} ";

            try
            {
                return GetDataTable(query);
            }
            catch (Exception e)
            {
                LogManager.GetLogger(LogType.FILE).Error(nameof(GetChartResponseCode), e);
            }
            return null;
        }

        /// <summary>
        /// assessed_by ids from vitals with a rhythm recorded, either vs_rhy set or rhy_id above 0.
        /// HasAlsAssess compares them with the crew slots.
        /// </summary>
        public DataTable GetAssessedByFromPrVitals(int prid)
        {
            var query =
                $"SELECT assessed_by FROM pr_vitals WHERE prid = {prid} AND (vs_rhy IS NOT NULL OR COALESCE(rhy_id,0) > 0)";
            try
            {
                return GetDataTable(query);
            }
            catch (Exception e)
            {
                LogManager.GetLogger(LogType.FILE).Error(nameof(GetAssessedByFromPrVitals), e);
            }
            return null;
        }

        /// <summary>
        /// Returns -1 when the query fails or the value does not parse. If the helper returns null,
        /// ToString throws inside the try, and the error is logged before the method returns -1.
        /// </summary>
        public int GetChartServiceId(int prid)
        {
            var query = $"select service_id from pr_main where prid = {prid}";
            try
            {
                var result = DataAccessHelper.ExecuteScalar(_connectionManager, query);
                var serviceNo = 0;

                if (int.TryParse(result.ToString(), out serviceNo))
                {
                    return serviceNo;
                }
            }
            catch (Exception e)
            {
                LogManager.GetLogger(LogType.FILE).Error(nameof(GetChartServiceId), e);
            }
            return -1;
        }

        /// <summary>
        /// Passes prid as a parameter. A null result reaches TryParse as null and returns -1
        /// without logging.
        /// </summary>
        private int GetChartResponseCodeId(int prid)
        {
            try
            {
                var result = DataAccessHelper.ExecuteScalar(_connectionManager, "select response_code from pr_main where prid = @prid",
                    new System.Collections.Generic.List<DatabaseHelperParameter> { new DatabaseHelperParameter("@prid", prid) });
                int code;
                if (int.TryParse(result?.ToString(), out code))
                {
                    return code;
                }
            }
            catch (Exception e)
            {
                LogManager.GetLogger(LogType.FILE).Error(nameof(GetChartResponseCodeId), e);
            }
            return -1;
        }

        /// <summary>
        /// Reads the chart's four crew slots from GetCmsRecord, keeps the non-blank ones and
        /// returns those the service marks als_allowed. A query error is swallowed without logging
        /// and gives null, which HasAlsAssess treats as no ALS crew.
        /// </summary>
        public DataTable GetAlsCrew(int serviceId, int prid)
        {
            var record = GetCmsRecord(prid);

            var crews = new System.Collections.Generic.List<string>();

            // A null record makes the whole expression null, so the slot is skipped rather than
            // throwing.
            if (!string.IsNullOrWhiteSpace(record?.Rows[0]["crew1"].ToString()))
            {
                crews.Add(record?.Rows[0]["crew1"].ToString());
            }

            if (!string.IsNullOrWhiteSpace(record?.Rows[0]["crew2"].ToString()))
            {
                crews.Add(record?.Rows[0]["crew2"].ToString());
            }

            if (!string.IsNullOrWhiteSpace(record?.Rows[0]["crew3"].ToString()))
            {
                crews.Add(record?.Rows[0]["crew3"].ToString());
            }

            if (!string.IsNullOrWhiteSpace(record?.Rows[0]["crew4"].ToString()))
            {
                crews.Add(record?.Rows[0]["crew4"].ToString());
            }

            var query =
                $"SELECT user_id " +
                $"FROM service_user " +
                $"WHERE als_allowed > 0 " +
                $"AND service_id = {serviceId} " +
                $"AND user_id IN ({string.Join(",", crews)})";

            try
            {
                return GetDataTable(query);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Called with the chart's response code in CreateCmsServiceChart, so the id matched is the
        /// response code id.
        /// </summary>
        public DataTable GetAlsResponseCode(int responseCode)
        {
            // One row holding the als flag when a response code with this id exists.
            var query =
                $"SELECT tb.als from tb_prresponse_codes tb WHERE tb.id = {responseCode}";

            try
            {
                return GetDataTable(query);
            }
            catch (Exception e)
            {
                LogManager.GetLogger(LogType.FILE).Error(nameof(GetAlsResponseCode), e);
            }
            return null;
        }
        
        /// <summary>
        /// HasAlsAssess parses row 0 of this value as an int and needs it above 1.
        /// </summary>
        public DataTable GetAlsPage2(int prid)
        {
            var query =
                $"SELECT als_assessment FROM pr_main WHERE prid = {prid}";

            try
            {
                return GetDataTable(query);
            }
            catch (Exception e)
            {
                LogManager.GetLogger(LogType.FILE).Error(nameof(GetAlsPage2), e);
            }
            return null;
        }

        /// <summary>
        /// The inner join means a chart whose unit_Id has no units row gives an empty table.
        /// UnitType compares the result with the aircraft constants in the controller.
        /// </summary>
        public DataTable GetUnitTypeRecord(int prid)
        {
            var query =
                $"select u.unit_type from pr_main pr inner join units u on pr.unit_Id = u.unit_id where pr.prid = {prid}";

            try
            {
                return GetDataTable(query);
            }
            catch (Exception e)
            {
                LogManager.GetLogger(LogType.FILE).Error(nameof(GetUnitTypeRecord), e);
            }
            return null;
        }
        
        /// <summary>
        /// One row per Medication event whose field2 is in the listed set and matches a
        /// tb_meds_routes id, and whose field3 matches a tb_meds id. The controller gives ALS level
        /// 2 at three or more rows.
        /// </summary>
        public DataTable GetAls2Meds(int prid)
        {
            var query = "SELECT pr.eventid FROM pr_procedures pr, tb_meds tb, tb_meds_routes mr " +
                        $"WHERE pr.prid = {prid} " +
                        "AND pr.procedure = 'Medication' ";
                
            // The SQLite path compares field2 directly. The other path wraps field2 in isnumber
            // before both comparisons.
            if (_isSqlLite)
            {
                query += "AND pr.field2 IN (2,3,7,12) AND pr.field2 = mr.id AND pr.field3 = tb.id ";
            }
            else
            {
                query += "AND isnumber(pr.field2) IN (2,3,7,12) AND isnumber(pr.field2) = mr.id AND pr.field3 = tb.id ";
            }

            try
            {
                return GetDataTable(query);
            }
            catch (Exception e)
            {
                LogManager.GetLogger(LogType.FILE).Error(nameof(GetAls2Meds), e);
            }
            return null;
        }
    }
}
