/*
 * Holds the DataTables loaded for one chart and derives the rule inputs from them on every read,
 * with nothing cached. Most properties read row 0 of CmsRecord, ServiceBilling or Units and
 * compare text such as "1", so a null table gives null or false while an empty one throws.
 * HasAlsAssess, IsEmergencyState and GetChartProcedures combine several tables. The procedure list
 * merges field3 names with entries inferred from the rhythm, heart-rate, airway and medication
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using pelsaZo.Common.Logger;

namespace evteZa.BillingCmsLevel
{
    public class CmsServiceChart : ICmsServiceChart
    {
        #region Properties and Methods

        #region Datatables

        public DataTable ServiceBilling { get; set; }
        public DataTable TbPrResponseCodes { get; set; }
        public DataTable CmsRecord { get; set; }
        public DataTable Procedures { get; set; }
        public DataTable EkgProcedures { get; set; }
        public DataTable AlsResponse { get; set; }
        public DataTable Als2Meds { get; set; }
        public DataTable AlsCrews { get; set; }
        public DataTable HrMethods { get; set; }
        public DataTable NabcProcedures { get; set; }
        public DataTable Units { get; set; }
        public DataTable PrVitalsAssessedBy { get; set; }
        public DataTable AlsPage2 { get; set; }
        public DataTable ChartResponseCode { get; set; }
        #endregion

        /// <summary>
        /// True in two cases. The response code and the ALS assessment are both numbers above 1, or
        /// a vitals assessed_by id matches a crew slot while at least one crew member is
        /// ALS-allowed. Example: response code "4" with assessment "2" gives true, while response
        /// code "1" goes straight to the crew check.
        /// </summary>
        public bool HasAlsAssess
        {
            get
            {
                // A null or non-numeric response code skips the assessment check.
                if (int.TryParse(ResponseCode,out var responseCode))
                {
                    if (responseCode > 1)
                    {
                        var assessment = AlsPage2?.Rows[0]["als_assessment"]?.ToString();
                        // A blank assessment goes on to the crew check below.
                        // Throws if the stored assessment is not a number.
                        if (!string.IsNullOrWhiteSpace(assessment) && int.Parse(assessment) > 1)
                            return true;
                    }
                }

                // A null or empty AlsCrews table means no ALS-allowed crew, so the vitals
                // comparison is skipped.
                if(AlsCrews?.Rows.Count > 0)
                {
                    // Compares the non-blank assessed_by ids with all four crew slots.
                    if (PrVitalsAssessedBy?.Rows.Cast<DataRow>().Select(dr => dr["assessed_by"].ToString())
                        .Where(id => !string.IsNullOrWhiteSpace(id)).ToList()
                        .Intersect(CrewIds).Any() == true)
                        return true;
                }
                
                return false;
            }
        }

        /// <summary>
        /// Decided by the service's emergency_criteria. "1" is always an emergency. "2" is one when
        /// either mode is 2, 3 or 4, and otherwise falls through to the schedule check. "3" follows
        /// IsEr alone. Any other value, null included, uses the schedule check. Example: criteria
        /// "2", both modes "1" and schedule "Unscheduled" gives true.
        /// </summary>
        public bool IsEmergencyState
        {
            get
            {
                switch (EmergencyCriteria)
                {
                    case "1":
                        return true;
                    case "2":
                        if (RefMode == "2" || RefMode == "3" || RefMode == "4"
                                           || RecMode == "2" || RecMode == "3" || RecMode == "4")
                        {
                            return true;
                        }
                        break;
                    case "3":
                        if (IsEr)
                            return true;
                        return false;
                }

                if (ScheduleName == "Unscheduled")
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Row-0 accessors on CmsRecord. Column names match the aliases in GetCmsRecord, and DBNull
        /// values read as empty strings.
        /// </summary>
        public string RefMode => CmsRecord?.Rows[0]["refmode"].ToString();

        public string RecMode => CmsRecord?.Rows[0]["recmode"].ToString();

        public string UnitStaffingLevel => CmsRecord?.Rows[0]["unit_staff"].ToString();

        public string ScheduleName => CmsRecord?.Rows[0]["SchedName"].ToString();

        public string ResponseCode => CmsRecord?.Rows[0]["response_code"].ToString();

        /// <summary>
        /// A new list on each read holding all four slots, blank ones included.
        /// </summary>
        public List<string> CrewIds => new List<string>
        {
            CmsRecord?.Rows[0]["crew1"].ToString(),
            CmsRecord?.Rows[0]["crew2"].ToString(),
            CmsRecord?.Rows[0]["crew3"].ToString(),
            CmsRecord?.Rows[0]["crew4"].ToString()
        };

        /// <summary>
        /// True only for the text "1". DBNull and any other value give false.
        /// </summary>
        public bool IsAls => CmsRecord?.Rows[0]["is_als"].ToString() == "1";

        /// <summary>
        /// Unlike the row-0 accessors, this guards against a null or empty table and returns false
        /// in both cases.
        /// </summary>
        public bool IsEr
        {
            get
            {
                var output = false;
                if (TbPrResponseCodes?.Rows?.Count > 0)
                {
                    output = TbPrResponseCodes?.Rows[0]["er"].ToString() == "1";
                }
                return output;
            }
        }


        public bool IsBls => CmsRecord?.Rows[0]["is_bls"].ToString() == "1";

        public bool IsCct => CmsRecord?.Rows[0]["is_cct"].ToString() == "1";

        /// <summary>
        /// A plain settable flag. The controller reads it only in the staffing and criteria special
        /// case.
        /// </summary>
        public bool HasAlsResponseCode { get; set; }

        public bool HasIvMedication => ServiceBilling?.Rows[0]["als1_ivmeds"].ToString() == "1";

        /// <summary>
        /// True if any row has field2 "1", is not a Medication row and has field3 other than "81".
        /// A null table or a read error such as a missing column gives false.
        /// </summary>
        public bool MedsGiven
        {
            get
            {
                if (Procedures == null)
                    return false;

                try
                {
                    foreach (DataRow item in Procedures.Rows)
                    {
                        if (item["field2"].ToString() == "1" && item["procedure"].ToString() != "Medication" &&
                            item["field3"].ToString() != "81")
                            return true;
                    }
                    return false;
                }
                catch
                {
                    return false;
                }
            }
        }

        public string UnitStaffingName => CmsRecord?.Rows[0]["name"].ToString();

        public string UnitType => Units?.Rows[0]["unit_type"].ToString();

        public string EmergencyCriteria => ServiceBilling?.Rows[0]["emergency_criteria"].ToString();

        public string ServiceId => CmsRecord?.Rows[0]["service_id"].ToString();

        /// <summary>
        /// Starts with every row's field3 and appends inferred names: "3-Lead EKG", "Cardiac
        /// Monitor", one maintenance name per matching airway row, then at most one each of "IO",
        /// "IV Medication" and "IM Medication". Duplicates are kept, so two airway rows of type 1
        /// add "Endotracheal Maintenance" twice. Any exception is logged and null is returned.
        /// </summary>
        public List<string> GetChartProcedures
        {
            get
            {
                var procs = new List<string>();
                try
                {
                    
                    // Without a field3 column the list starts empty. A null Procedures table
                    // throws here and ends in the catch.
                    if (Procedures.Columns.Contains("field3"))
                    {
                        procs = Procedures?.Rows.Cast<DataRow>().Select(dr => dr["field3"]?.ToString()).ToList();

                    }

                    if (EkgProcedures?.Rows.Count > 0)
                    {
                        procs.Add("3-Lead EKG");
                    }

                    if (HrMethods?.Rows.Count > 0)
                    {
                        procs.Add("Cardiac Monitor");
                    }

                    if (NabcProcedures?.Rows.Count > 0)
                    {
                        foreach (DataRow item in NabcProcedures?.Rows)
                        {
                            var airType = item["air_type"].ToString();
                            if (airType == "1")
                            {
                                procs.Add("Endotracheal Maintenance");
                            }

                            if (airType == "2")
                            {
                                procs.Add("Nasotracheal Maintenance");
                            }

                            if (airType == "42")
                            {
                                procs.Add("Combitube Maintenance");
                            }
                        }
                    }

                    // Adds "IO" once for a Medication row with field2 "3", unless field3 already
                    // named IO.
                    if (!procs.Contains("IO"))
                    {
                        foreach (DataRow eventRow in Procedures.Rows)
                        {
                            if (eventRow["field2"].ToString() == "3" && eventRow["procedure"].ToString() == "Medication")
                            {
                                procs.Add("IO");
                                break;

                            }
                        }
                    }

                    // "IV Medication" needs MedsGiven plus a Medication row with field2 "2" or
                    // "12". MedsGiven scans all rows again.
                    if (MedsGiven)
                    {


                        foreach (DataRow eventRow in Procedures?.Rows)
                        {
                            var field2 = eventRow["field2"].ToString();
                            if (field2 == "2" || field2 ==  "12")
                            {
                                if (eventRow["procedure"].ToString() == "Medication")
                                {
                                    procs.Add("IV Medication");
                                    break;
                                }
                            }
                        }
                    }

                    // This is the entry that makes CreateListofAlsProcedures add "IM Medication"
                    // to the ALS list.
                    if (!procs.Contains("IM Medication"))
                    {
                        foreach (DataRow eventRow in Procedures?.Rows)
                        {
                            var field2 = eventRow["field2"].ToString();
                            var field3 = eventRow["field3"].ToString();
                            var procedure = eventRow["procedure"].ToString();
                            if (field2 == "1" && procedure == "Medication" && field3 == "81")
                            {
                                procs.Add("IM Medication");
                                break;
                            }
                        }
                    }
                    return procs;
                }
                catch (Exception e)
                {
                    LogManager.GetLogger(LogType.FILE).Error("CreateProceduresList", e);
                    return null;
                }
            }
        }
        #endregion
    }
}
