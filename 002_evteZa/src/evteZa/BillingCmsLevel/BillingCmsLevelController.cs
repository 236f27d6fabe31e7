/*
 * Works out a chart's CMS billing level code. GetCmsLevel asks the repository to build a chart
 * from the record id, then tests unit type, staffing flags, procedures, assessment and emergency
 * state in a fixed order, returning the first matching CmsCodes value as an int. Two procedure
 * lists drive the ALS decisions. The fixed list built in the constructor gives ALS level 2. The
 * list from CreateListofAlsProcedures, built per chart, gives plain ALS. Only the constructor
 * taking a repository sets _repo and that fixed list, and GetCmsLevel reads both.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace evteZa.BillingCmsLevel
{
    public class BillingCmsLevelController : IBillingCmsLevelController
    {
        private const string _roteryWingAircraftUnitType = "5";
        private const string _fixedWingAircraftUnitType = "6";
        private const string _3LeadEkg = "3-Lead EKG";

        /// <summary>
        /// Procedures whose presence on a chart alone gives ALS level 2 in GetCmsLevel. They are
        /// matched by exact, case-sensitive string equality against GetChartProcedures.
        /// </summary>
        private readonly List<string> _allAlsProcedures;
        private readonly IBillingCmsLevelRepository _repo;

        public BillingCmsLevelController()
        {
        }

        public BillingCmsLevelController(IBillingCmsLevelRepository repo)
        {
            _repo = repo;
            _allAlsProcedures = new List<string>
            {
                "Cardioversion",
                "Central IV",
                "Chest Tube",
                "Combitube",
                "Defibrillation",
                "External Pacing",
                "Internal Pacing",
                "IO",
                "Nasotracheal",
                "Needle Cricothyrotomy",
                "Needle Thoracotomy",
                "Needle Thoracostomy",
                "Orotracheal",
                "Surgical Cricothyroidotomy",
                "King Airway LTD",
                "EOA/EGTA",
                "Tracheostomy Tube",
                "CNS Intraventricular",
                "CNS Epidural",
                "Direct Laryngoscopy",
                "Video Laryngoscopy",
                "Combitube Maintenance",
                "Nasotracheal Maintenance",
                "Endotracheal Maintenance",
                "Pericardiocentesis"
            };
        }

        #region Methords and Functions

        /// <summary>
        /// Rules are checked in this order: aircraft unit types, ALS/CCT/unnamed staffing, BLS
        /// staffing, a staffing and criteria special case, then the not-recorded and not-known
        /// fallbacks.
        /// </summary>
        public int GetCmsLevel(int prId)
        {
            // Ids of zero or below are rejected before any database work.
            if (prId <= 0)
                throw new ArgumentException("PrId must be greater than zero.");

            var chart = _repo.CreateCmsServiceChart(prId);

            var setAls = 0;
            var isEmergencyState = chart.IsEmergencyState;
            var chartProceduresList = chart.GetChartProcedures;
            var hasAlsAssess = chart.HasAlsAssess;
            
            // Aircraft unit types are tested before anything else, so they win over every staffing
            // or procedure rule.
            if (chart.UnitType == _roteryWingAircraftUnitType)
                return (int)CmsCodes.Rotary;

            if (chart.UnitType == _fixedWingAircraftUnitType)
                return (int)CmsCodes.Fixed;

            // A blank staffing name also takes this branch, and every path inside it returns.
            if (chart.IsAls || chart.IsCct || string.IsNullOrWhiteSpace(chart.UnitStaffingName))
            {
                setAls = 1;
                // Three or more qualifying medication rows give ALS level 2. With a null table the
                // null-conditional compares as false and the checks go on.
                if (chart.Als2Meds?.Rows.Count >= 3)
                    return (int)CmsCodes.AlsLevel2;

                // One shared procedure is enough: a chart listing "IO" returns AlsLevel2 here,
                // before the per-chart ALS list is built.
                if (_allAlsProcedures.Intersect(chartProceduresList).Any())
                    return (int)CmsCodes.AlsLevel2;

                // hasIvMedication comes from the chart's service billing flag, so whether an IV
                // medication counts depends on the service.
                var alsProcedures = CreateListofAlsProcedures(chartProceduresList, chart.HasIvMedication);

                if (chartProceduresList.Any(item => alsProcedures.Contains(item)))
                {
                    if (isEmergencyState)
                        return (int) CmsCodes.AlsEmergency;
                    return (int) CmsCodes.Als;
                }

                // With no ALS procedure, an ALS assessment still gives ALS. Otherwise an ALS or
                // CCT unit falls back to a BLS code.
                if (hasAlsAssess)
                {
                    if (isEmergencyState)
                        return (int) CmsCodes.AlsEmergency;
                    return (int) CmsCodes.Als;
                }

                if (isEmergencyState)
                    return (int) CmsCodes.BlsEmergency;
                return (int) CmsCodes.Bls;
            }
            
            // For BLS units a "3-Lead EKG" entry, which the chart adds when rhythm rows exist,
            // raises the level to ALS.
            if (chart.IsBls || setAls == 1)
            {
                if (chartProceduresList.Contains(_3LeadEkg))
                {
                    if (isEmergencyState)
                        return (int) CmsCodes.AlsEmergency;
                    return (int) CmsCodes.Als;
                }

                if (hasAlsAssess)
                {
                    if (isEmergencyState)
                        return (int) CmsCodes.AlsEmergency;
                    return (int) CmsCodes.Als;
                }
                if (isEmergencyState)
                    return (int) CmsCodes.BlsEmergency;
                return (int) CmsCodes.Bls;
            }

            // For this staffing and criteria pair, an emergency trip is ALS emergency only when
            // HasAlsResponseCode is set, otherwise BLS emergency. A non-emergency trip is BLS.
            if (chart.UnitStaffingLevel == "0" && chart.EmergencyCriteria == "3")
            {
                if (isEmergencyState)
                {
                    if (chart.HasAlsResponseCode)
                        return (int) CmsCodes.AlsEmergency;
                    return (int) CmsCodes.BlsEmergency;
                }
                return (int) CmsCodes.Bls;
            }

            if (string.IsNullOrWhiteSpace(chart.UnitStaffingName))
                return (int) CmsCodes.NotRecorded;

            return (int)CmsCodes.NotKnown;
        }

        /// <summary>
        /// Builds a new list on each call, so names added for one chart never carry over to the
        /// next.
        /// </summary>
        public List<string> CreateListofAlsProcedures(List<string> procedures, bool hasIvMedication)
        {
            var alsProcedures = new List<string>
            {
                _3LeadEkg,
                "12-Lead EKG",
                "ALS Assessment",
                "Cardiac Monitor",
                "Cardioversion",
                "Central IV",
                "Cricothyrotomy",
                "Defibrillation",
                "External Pacing",
                "Foley",
                "Internal Pacing",
                "IO",
                "Nasotracheal",
                "Needle Thoracotomy",
                "Needle Thoracostomy",
                "NG Tube",
                "Peripheral IV",
                "Orotracheal",
                "OG Tube",
                "SIO"
            };

            // An "IV Medication" entry on the chart counts as ALS only when the service enables
            // it.
            if (hasIvMedication)
                alsProcedures.Add("IV Medication");

            // "IM Medication" is added only when the chart lists it, so an IM medication on the
            // chart matches here by itself.
            if (procedures.Contains("IM Medication"))
                alsProcedures.Add("IM Medication");

            return alsProcedures;
        }

        #endregion
    }
}
