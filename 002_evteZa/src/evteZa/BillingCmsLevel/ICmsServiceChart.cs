/*
 * Contract for chart data: the settable DataTables the repository fills, plus the read-only values
 * derived from them that GetCmsLevel and CreateListofAlsProcedures consume. Most derived members
 * are text compared exactly, not parsed numbers.
 */
using System.Collections.Generic;
using System.Data;

namespace evteZa.BillingCmsLevel
{
    public interface ICmsServiceChart
    {
        DataTable ServiceBilling { get; set; }
        DataTable TbPrResponseCodes { get; set; }
        DataTable CmsRecord { get; set; }
        DataTable Procedures { get; set; }
        DataTable EkgProcedures { get; set; }
        DataTable AlsResponse { get; set; }
        DataTable Als2Meds { get; set; }
        DataTable AlsCrews { get; set; }
        DataTable HrMethods { get; set; }
        DataTable NabcProcedures { get; set; }
        DataTable Units { get; set; }
        DataTable PrVitalsAssessedBy { get; set; }
        DataTable AlsPage2 { get; set; }
        string EmergencyCriteria { get; }
        string UnitStaffingLevel { get; }
        bool HasAlsAssess { get; }
        bool IsEmergencyState { get; }
        string RefMode { get; }
        string RecMode { get; }
        List<string> CrewIds { get; }
        bool IsAls { get; }
        bool IsEr { get; }
        bool IsBls { get; }
        bool IsCct { get; }
        DataTable ChartResponseCode { get; set; }
        bool HasAlsResponseCode { get; set; }
        bool HasIvMedication { get; }
        bool MedsGiven { get; }
        string UnitStaffingName { get; }
        string UnitType { get; }
        string ServiceId { get; }
        string ScheduleName { get; }
        string ResponseCode { get; }

        /// <summary>
        /// CmsServiceChart builds a new list on every read and returns null on failure. GetCmsLevel
        /// reads it once into a local.
        /// </summary>
        List<string> GetChartProcedures { get; }
    }
}
