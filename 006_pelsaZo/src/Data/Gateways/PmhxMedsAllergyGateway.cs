/*
 * Reads and writes a patient's past medical history (PMHX), medications and allergies through the
 * IDatabase command builder. Each result row is mapped by column position into PMHX, Meds, Allergy
 * or LookupValue objects. IsICD9Layout and IsExtendedLayout read layout settings, and callers use
 * them to choose which read and write methods to call. Each insert first runs a separate
 * max-plus-one query to get the next key, then binds that key into the insert. Nullable values
 * pass through GetFieldValue so they reach the database as DBNull. Every write method returns true
 * when at least one row was affected.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using telviRo.Data.Gateways;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework.Data;

namespace pelsaZo.Data.Gateways
{
    /// <summary>
    /// Each public method builds one command, except GetPMHXDetailsForIcd9Layout and the insert
    /// methods, which run several. All commands go through the single IDatabase held in _database.
    /// </summary>
    class PmhxMedsAllergyGateway : IPMHXMedsAllergyGateway
    {
        /// <summary>
        /// Every query, insert, update and delete in the class runs through this database.
        /// </summary>
        IDatabase _database;
        public PmhxMedsAllergyGateway(IDatabase database)
        {
            _database = database;
        }        
        /// <summary>
        /// Returns the raw scalar rather than a bool, so the caller decides what each layout value
        /// means. IsExtendedLayout, by contrast, collapses its value to true or false.
        /// </summary>
        public decimal IsICD9Layout()
        {            
            return _database.CreateCommand(GatewayQueriesResource.GetPMHXLayoutQuery).AsScalar<decimal>();                                
        }

        /// <summary>
        /// A scalar of 0 or any negative value gives false. A scalar of 1 gives true.
        /// </summary>
        public bool IsExtendedLayout()
        {
            return _database.CreateCommand(GatewayQueriesResource.GetMedsLayoutQuery).AsScalar<decimal>() > 0;
        }

        /// <summary>
        /// The decimal prid is bound as Int32. Prid is copied from the argument rather than read
        /// from the row. Columns are: 0 the row key, 1 the display name, 2 the coded id.
        /// </summary>
        public List<PMHX> GetPMHXDetailsForNormalLayout(decimal prid)
        {
            return _database.CreateCommand(GatewayQueriesResource.GetPMHXDetailsForNormalLayoutQuery)
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsResult(p => new PMHX
                {
                    PmhxId = p.GetValue<int>(0),
                    Name = p.GetValue<string>(1),
                    Id = p.GetValue<decimal>(2),
                    Prid = prid,
                }).ToList();
        }

        /// <summary>
        /// Every row is tagged "T" in Icd9Type, which separates ICD10 search entries from the "F"
        /// and "S" entries produced by the ICD9 search methods. Column 0 is the name and column 1
        /// is the id.
        /// </summary>
        public List<PMHX> GetPMHXSearchDetailsForICD10Layout()
        {                  
            return _database.CreateCommand(GatewayQueriesResource.GetPMHXSearchDetailsForICD10Layout)                                                                                     
                .AsResult(p => new PMHX
                {
                    Name = p.GetValue<string>(0),
                    Id = p.GetValue<int>(1),
                    Icd9Type = "T"
                }).ToList();
        }
        /// <summary>
        /// Merges three result sets into one list, in this order: full ICD9 entries, then
        /// short-code entries, then uncoded pt_pmhx rows. None of these PMHX objects gets Prid set.
        /// Icd9Type comes from column 3 of each row, so callers can tell the sources apart by that
        /// value.
        /// </summary>
        public List<PMHX> GetPMHXDetailsForIcd9Layout(decimal prid)
        {
            var details = _database.CreateCommand(GatewayQueriesResource.GetPMHXDetailsForICD9LayoutQuery)
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsResult(p => new PMHX
                {
                    Icd9Id = p.GetValue<long>(0),
                    Name = p.GetValue<string>(1),
                    Id = p.GetValue<decimal>(2),
                    Icd9Type = p.GetValue<string>(3)
                }).ToList();
            // Same column layout as the first query, except that Id is read as int instead of
            // decimal.
            details.AddRange(_database.CreateCommand(GatewayQueriesResource.GetPMHXDetailsForICD9ShortLayoutQuery)
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsResult(p => new PMHX
                {
                    Icd9Id = p.GetValue<long>(0),
                    Name = p.GetValue<string>(1),
                    Id = p.GetValue<int>(2),
                    Icd9Type = p.GetValue<string>(3)
                }).ToList());
            // Only pt_pmhx rows with coded equal to -99 or -1 are returned. The CASE expression
            // gives Id as -1 when coded is -1 and as -99 otherwise, so Id is one of those two
            // values. The type column is an empty string, and column 0 (the pt_pmhx key) lands in
            // Icd9Id.
            details.AddRange(_database.CreateCommand("SELECT sql_pt_pmhx_id,PMHX_NAME, case when Coded = -1  then coded else -99 end as Id,'' as ICDType from pt_pmhx where (coded=-99 or coded = -1) and pt_pmhx.prid = @PRID")
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsResult(p => new PMHX
                {
                    Icd9Id = p.GetValue<long>(0),
                    Name = p.GetValue<string>(1),
                    Id = p.GetValue<long>(2),
                    Icd9Type = p.GetValue<string>(3)
                }).ToList());

            return details;
        }

        /// <summary>
        /// Search list for the normal layout. Column 0 is the name and column 1 is the id. No
        /// Icd9Type is set.
        /// </summary>
        public List<PMHX> GetPMHXSearchDetailsForNormalLayout()
        {                    
            return _database.CreateCommand(GatewayQueriesResource.GetPMHXSearchDetailsForNormalLayoutQuery)                                                                                     
                .AsResult(p => new PMHX
                {
                    Name = p.GetValue<string>(0),
                    Id = p.GetValue<decimal>(1)
                }).ToList();
        }

        /// <summary>
        /// Reads six columns, including parent id, short code and a hidden flag. Every row is
        /// tagged "F".
        /// </summary>
        public List<PMHX> GetPMHXSearchDetailsForIcd9Layout()
        {                        
            return _database.CreateCommand(GatewayQueriesResource.GetPMHXSearchDetailsForICD9LayoutQuery)                                                                                         
                .AsResult(p => new PMHX
                {
                    Icd9Id = p.GetValue<long>(0),
                    Id = p.GetValue<decimal>(1),
                    ParentId = p.GetValue<decimal>(2),                    
                    Scode = p.GetValue<string>(3),
                    Name = p.GetValue<string>(4),
                    Hidden = p.GetValue<decimal>(5),
                    Icd9Type = "F"
                }).ToList();
        }

        /// <summary>
        /// Column order differs from the full ICD9 search: short code first, then name, then an int
        /// id. Every row is tagged "S".
        /// </summary>
        public List<PMHX> GetPMHXSearchDetailsForIcd9LayoutShort()
        {                       
            return _database.CreateCommand(GatewayQueriesResource.GetPMHXSearchDetailsForICD9ShortLayoutQuery)                                                                                        
                .AsResult(p => new PMHX
                {                    
                    Scode = p.GetValue<string>(0),
                    Name = p.GetValue<string>(1),
                    Id = p.GetValue<int>(2),
                    Icd9Type = "S"
                }).ToList();
        }

        /// <summary>
        /// Column 0 is the meds row key, which DeleteMedsDetailsForSimpleLayout needs later. Prid
        /// is copied from the argument.
        /// </summary>
        public List<Meds> GetMedsDetailsForSimpleLayout(decimal prid)
        {
            return _database.CreateCommand(GatewayQueriesResource.GetMedsDetailsForSimpleLayoutQuery)
                            .AddParameter("@PRID", DbType.Int32, prid)
                            .AsResult(p => new Meds
                            {
                                MedsId = p.GetValue<long>(0),
                                Name = p.GetValue<string>(1),
                                Id = p.GetValue<long>(2),
                                Prid = prid
                            }).ToList();
        }

        /// <summary>
        /// Unlike the simple layout, Prid and Ptid are read from the row (columns 6 and 7) rather
        /// than copied from the argument. Dose goes through GetNullableDecimalValue so that an
        /// empty value becomes null. FrequencyCoded is read directly as decimal?.
        /// </summary>
        public List<Meds> GetMedsDetailsForExtendedLayout(decimal prid)
        {
            return _database.CreateCommand(GatewayQueriesResource.GetMedsDetailsForExtendedLayoutQuery)
                            .AddParameter("@PRID", DbType.Int32, prid)
                            .AsResult(p => new Meds
                            {
                                MedsId = p.GetValue<long>(0),
                                Coded = p.GetValue<decimal>(1),
                                CodedName = p.GetValue<string>(2),
                                Dose = GetNullableDecimalValue(p.GetValue(3)),
                                DoseUnitName = p.GetValue<string>(4),
                                MedName = p.GetValue<string>(5),
                                Prid = p.GetValue<decimal>(6),
                                Ptid = p.GetValue<decimal>(7),
                                RouteName = p.GetValue<string>(8),                                
                                FrequencyCoded = p.GetValue<decimal?>(9),
                                Frequency = p.GetValue<string>(10)
                            }).ToList();
        }

        /// <summary>
        /// If the field's ToSafeString text is null or empty, the result is null. Otherwise the
        /// result is field.GetDecimal(). The field must not itself be a null reference, because
        /// ToSafeString is called on it directly.
        /// </summary>
        private static decimal? GetNullableDecimalValue(object field)
        {
            return String.IsNullOrEmpty(field.ToSafeString()) ? null : (decimal?)field.GetDecimal();                       
        }

        /// <summary>
        /// Medication search entries. Column 0 is the name and column 1 is the id.
        /// </summary>
        public List<Meds> GetMedsSearchDetails()
        {            
            return _database.CreateCommand(GatewayQueriesResource.GetMedsSearchDetailsQuery)                                                                                        
                .AsResult(p => new Meds
                {
                    Name = p.GetValue<string>(0),
                    Id = p.GetValue<decimal>(1)
                }).ToList();
        }

        /// <summary>
        /// Dose-unit choices, in the same name/id column order as the medication search.
        /// </summary>
        public List<Meds> GetMedsDoseUnitSearchDetails()
        {
            return _database.CreateCommand(GatewayQueriesResource.GetMedsDoseUnitSearchDetailsQuery)
                .AsResult(p => new Meds
                {
                    Name = p.GetValue<string>(0),
                    Id = p.GetValue<decimal>(1)
                }).ToList();
        }
        /// <summary>
        /// Route choices, in the same name/id column order.
        /// </summary>
        public List<Meds> GetMedsRouteSearchDetails()
        {
            return _database.CreateCommand(GatewayQueriesResource.GetMedsRouteSearchDetailsQuery)
                .AsResult(p => new Meds
                {
                    Name = p.GetValue<string>(0),
                    Id = p.GetValue<decimal>(1)
                }).ToList();
        }        

        /// <summary>
        /// Column order is reversed compared with the other search lists: id is column 0 and name
        /// is column 1.
        /// </summary>
        public List<Meds> GetMedsFrequencyCodedSearchDetails()
        {
            return _database.CreateCommand(GatewayQueriesResource.GetMedsFrequencyCodedSearchDetailsQuery)
                .AsResult(p => new Meds
                {
                    Id = p.GetValue<decimal>(0),
                    Name = p.GetValue<string>(1)
                }).ToList();
        }

        /// <summary>
        /// Column 2 is the allergies row key, which DeleteAllergyDetails takes to remove a single
        /// allergy.
        /// </summary>
        public List<Allergy> GetAllergyDetails(decimal prid)
        {
            return _database.CreateCommand(GatewayQueriesResource.GetAllergyDetailsQuery)
                            .AddParameter("@PRID", DbType.Int32, prid)
                            .AsResult(p => new Allergy
                            {
                                Name = p.GetValue<string>(0),
                                Id = p.GetValue<decimal>(1),
                                AllergyId = p.GetValue<long>(2),
                            }).ToList();
        }

        public List<Allergy> GetAllergySearchDetails()
        {            
            return _database.CreateCommand(GatewayQueriesResource.GetAllergySearchDetailsQuery)                                                                                        
                .AsResult(p => new Allergy
                {
                    Name = p.GetValue<string>(0),
                    Id = p.GetValue<decimal>(1)
                }).ToList();
        }

        /// <summary>
        /// FirstOrDefault returns null when no row matches the prid, so callers must check for
        /// null. EmergencyInfo is kept as an untyped object. LASTORALINTAKE is read as DateTime? so
        /// a missing intake time can come back.
        /// </summary>
        public BasePMHXMedsAllergy GetEmergencyInfoFromPRMain(decimal prid)
        {
            return _database.CreateCommand(GatewayQueriesResource.GetEmergencyInfoFromPrMainQuery)
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsResult(p => new BasePMHXMedsAllergy
                {
                    EmergencyInfo = p.GetValue<object>(0),
                    LASTORALINTAKE = p.GetValue<DateTime?>(1),
                }).FirstOrDefault();
        }

        public bool InsertPMHXDetailsForNormalLayout(decimal prid, decimal coded, string name)
        {
            long sqlPtPmhxId = GetNext_SQL_PT_PMHX_ID();

            var noRowsAffected = _database.CreateCommand(GatewayQueriesResource.InsertPMHXDetailsForNormalLayoutQuery)
                .AddParameter("@SQL_PT_PMHX_ID", DbType.Int32, sqlPtPmhxId)
                .AddParameter("@PRID", DbType.Int32, prid)
                .AddParameter("@CODED", DbType.Int32, coded)
                .AddParameter("@PMHX_NAME", DbType.String, name)
                .AsNonQuery();

            return noRowsAffected > 0;
        }

        /// <summary>
        /// ifnull turns the MAX of an empty table into 0, so the first key is 1. If the current
        /// maximum is 41, the result is 42.
        /// </summary>
        private long GetNext_SQL_PT_PMHX_ID()
        {
            return _database.CreateCommand("select ifnull(Max(SQL_PT_PMHX_ID), 0) + 1 From PT_PMHX").AsScalar<long>();
        }        
  
        /// <summary>
        /// Removes one normal-layout row by the key read in column 0 of
        /// GetPMHXDetailsForNormalLayout. Unlike the other deletes, the key is bound as Int64.
        /// </summary>
        public bool DeletePMHXDetailsForNormalLayout(long pmhxId)
        {
            var noRowsAffected = _database.CreateCommand(GatewayQueriesResource.DeletePMHXDetailsForNormalLayoutQuery)
                .AddParameter("@SQL_PT_PMHX_ID", DbType.Int64, pmhxId)                
                .AsNonQuery();

            return noRowsAffected > 0;
        }
        /// <summary>
        /// Removes every normal-layout PMHX row for the prid. prId is bound as-is, not through
        /// GetFieldValue.
        /// </summary>
        public bool DeleteAllPMHXDetailsForNormalLayout(decimal? prId)
        {
            var noRowsAffected = _database.CreateCommand(GatewayQueriesResource.DeleteAllPMHXDetailsForNormalLayout)
                .AddParameter("@PRID", DbType.Int32, prId)
                .AsNonQuery();

            return noRowsAffected > 0;
        }

        /// <summary>
        /// Same two-step pattern as the PMHX insert: get the next PT_MEDS key, then insert using
        /// it.
        /// </summary>
        public bool InsertMedsDetailsForSimpleLayout(decimal prid, decimal coded, string name)
        {
            long sqlPtMedsId = GetNextSQL_PT_MEDS_ID();

            var noRowsAffected = _database.CreateCommand(GatewayQueriesResource.InsertMedsDetailsForSimpleLayoutQuery)
                .AddParameter("@SQL_PT_MEDS_ID", DbType.Int32, sqlPtMedsId)
                .AddParameter("@PRID", DbType.Int32, prid)
                .AddParameter("@CODED", DbType.Int32, coded)
                .AddParameter("@MED_NAME", DbType.String, name)
                .AsNonQuery();

            return noRowsAffected > 0;
        }

        /// <summary>
        /// Every optional value except prid goes through GetFieldValue, so a null argument is sent
        /// as DBNull. For example, a null dose stores a NULL dose rather than failing the
        /// conversion.
        /// </summary>
        public bool InsertMedsDetailsForExtendedLayout(object name, object coded, object dose, object doseUnit, object prid, object route, decimal? frequencyCoded)
        {
            long sqlPtMedsId = GetNextSQL_PT_MEDS_ID();

            var noRowsAffected = _database.CreateCommand(GatewayQueriesResource.InsertMedsDetailsForExtendedLayoutQuery)
                .AddParameter("@SQL_PT_MEDS_ID", DbType.Int32, sqlPtMedsId)
                .AddParameter("@MED_NAME", DbType.String, GetFieldValue(name))
                .AddParameter("@CODED", DbType.Int32, GetFieldValue(coded))
                .AddParameter("@DOSE", DbType.Decimal, GetFieldValue(dose))
                .AddParameter("@DOSEUNIT", DbType.Int32, GetFieldValue(doseUnit))
                .AddParameter("@PRID", DbType.Int32, prid)
                .AddParameter("@ROUTE", DbType.Int32, GetFieldValue(route))                
                .AddParameter("@FREQUENCY_CODED", DbType.Int32, GetFieldValue(frequencyCoded))
                .AsNonQuery();

            return noRowsAffected > 0;
        }

        /// <summary>
        /// Same max-plus-one rule as the PMHX key, applied to PT_MEDS.
        /// </summary>
        private long GetNextSQL_PT_MEDS_ID()
        {
            return _database.CreateCommand("select ifnull(Max(SQL_PT_MEDS_ID), 0) + 1 From PT_MEDS").AsScalar<long>();
        }

        /// <summary>
        /// The row is found by medsId alone, so prid is not needed. Nulls are converted to DBNull
        /// in the same way as in InsertMedsDetailsForExtendedLayout.
        /// </summary>
        public bool UpdateMedsDetailsForExtendedLayout(object medsId, object name, object coded, object dose, object doseUnit, object route, decimal? frequencyCoded)
        {
            var noRowsAffected = _database.CreateCommand(GatewayQueriesResource.UpdateMedsDetailsForExtendedLayoutQuery)
                .AddParameter("@SQL_PT_MEDS_ID", DbType.Int32, medsId)
                .AddParameter("@MED_NAME", DbType.String, GetFieldValue(name))
                .AddParameter("@CODED", DbType.Int32, GetFieldValue(coded))
                .AddParameter("@DOSE", DbType.Decimal, GetFieldValue(dose))
                .AddParameter("@DOSEUNIT", DbType.Int32, GetFieldValue(doseUnit))
                .AddParameter("@ROUTE", DbType.Int32, GetFieldValue(route))
                .AddParameter("@FREQUENCY_CODED", DbType.Int32, GetFieldValue(frequencyCoded))
                .AsNonQuery();

            return noRowsAffected > 0;
        }

        /// <summary>
        /// The long key is bound as Int32 here, unlike the Int64 binding in the PMHX deletes.
        /// </summary>
        public bool DeleteMedsDetailsForSimpleLayout(long medsId)
        {
            var noRowsAffected = _database.CreateCommand(GatewayQueriesResource.DeleteMedsDetailsForSimpleLayoutQuery)
                .AddParameter("@SQL_PT_MEDS_ID", DbType.Int32, medsId)                
                .AsNonQuery();

            return noRowsAffected > 0;
        }

        /// <summary>
        /// Removes all meds rows for the prid. The result is false when the patient had none.
        /// </summary>
        public bool DeleteAllMedsDetailsForSimpleLayout(decimal? prid)
        {
            var noRowsAffected = _database.CreateCommand(GatewayQueriesResource.DeleteAllMedsDetailsForSimpleLayoutQuery)
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsNonQuery();

            return noRowsAffected > 0;
        }
        /// <summary>
        /// Clears every ICD9-layout PMHX row for the prid. The result is false when none existed.
        /// </summary>
        public bool DeleteAllPMHXDetailsForICD9Layout(decimal? prid)
        {
            var noRowsAffected = _database.CreateCommand(GatewayQueriesResource.DeleteAllPMHXDetailsForICD9LayoutQuery)
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsNonQuery();

            return noRowsAffected > 0;
        }

        /// <summary>
        /// Same two-step pattern: get the next PT_ALLERGIES key, then insert with it.
        /// </summary>
        public bool InsertAllergyDetails(decimal prid, decimal coded, string name)
        {
            long sqlPtAllergiesId = GetNextSQL_PT_ALLERGIES_ID();

            var noRowsAffected = _database.CreateCommand(GatewayQueriesResource.InsertAllergyDetailsQuery)
                .AddParameter("@SQL_PT_ALLERGIES_ID", DbType.Int32, sqlPtAllergiesId)
                .AddParameter("@PRID", DbType.Int32, prid)
                .AddParameter("@CODED", DbType.Int32, coded)
                .AddParameter("@ALLERGY_NAME", DbType.String, name)
                .AsNonQuery();

            return noRowsAffected > 0;
        }

        /// <summary>
        /// Gives 1 for an empty PT_ALLERGIES table, and otherwise the highest key plus one.
        /// </summary>
        private long GetNextSQL_PT_ALLERGIES_ID()
        {
            return _database.CreateCommand("select ifnull(Max(SQL_PT_ALLERGIES_ID), 0) + 1 From PT_ALLERGIES").AsScalar<long>();
        }

        /// <summary>
        /// Takes the AllergyId read in column 2 of GetAllergyDetails.
        /// </summary>
        public bool DeleteAllergyDetails(long allergyId)
        {
            var noRowsAffected = _database.CreateCommand(GatewayQueriesResource.DeleteAllergyDetailsQuery)
                .AddParameter("@SQL_PT_ALLERGIES_ID", DbType.Int32, allergyId)                
                .AsNonQuery();

            return noRowsAffected > 0;
        }

        /// <summary>
        /// Removes all allergy rows for the prid. The result is false when there were none.
        /// </summary>
        public bool DeleteAllAllergyDetails(decimal? prid)
        {
            var noRowsAffected = _database.CreateCommand(GatewayQueriesResource.DeleteAllAllergyDetailsQuery)
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsNonQuery();

            return noRowsAffected > 0;
        }

        /// <summary>
        /// The id and icd9Type values are the Id and Icd9Type of a chosen search entry ("F", "S" or
        /// "T"), so the row records which source the entry came from.
        /// </summary>
        public bool InsertPMHXDetailsForICD9Layout(decimal prid, decimal id, string icd9Type)
        {
            long sqlPtPmxhIcd9Id = GetNext_SQL_PT_PMHX_ICD9_ID();

            var noRowsAffected = _database.CreateCommand(GatewayQueriesResource.InsertPMHXDetailsForICD9LayoutQuery)
                .AddParameter("@SQL_PT_PMHX_ICD9_ID", DbType.Int32, sqlPtPmxhIcd9Id)
                .AddParameter("@PRID", DbType.Int32, prid)
                .AddParameter("@ID", DbType.Int32, id)
                .AddParameter("@TYPE", DbType.String, icd9Type)
                .AsNonQuery();

            return noRowsAffected > 0;
        }

        /// <summary>
        /// Same max-plus-one rule, applied to PT_PMHX_ICD9.
        /// </summary>
        private long GetNext_SQL_PT_PMHX_ICD9_ID()
        {
            return _database.CreateCommand("select ifnull(Max(SQL_PT_PMHX_ICD9_ID), 0) + 1 From PT_PMHX_ICD9").AsScalar<long>();
        }

        /// <summary>
        /// Takes the Icd9Id of a row from GetPMHXDetailsForIcd9Layout and binds it as Int64.
        /// </summary>
        public bool DeletePMHXDetailsForICD9Layout(long icd9Id)
        {
            var noRowsAffected = _database.CreateCommand(GatewayQueriesResource.DeletePMHXDetailsForICD9LayoutQuery)
                .AddParameter("@SQL_PT_PMHX_ICD9_ID", DbType.Int64, icd9Id)
                .AsNonQuery();

            return noRowsAffected > 0;
        }

        public bool DeletePMHXDetailsForNone(decimal id)
        {
            var noRowsAffected = _database.CreateCommand(GatewayQueriesResource.DeletePMHXDetailsForNone)
                .AddParameter("@ID", DbType.Int32, id)
                .AsNonQuery();

            return noRowsAffected > 0;
        }

        public bool DeletePMHXDetailsForNormalNone(decimal id)
        {
            var noRowsAffected = _database.CreateCommand(GatewayQueriesResource.DeletePMHXDetailsForNormalNone)
                .AddParameter("@ID", DbType.Int32, id)
                .AsNonQuery();

            return noRowsAffected > 0;
        }

        /// <summary>
        /// emergencyInfo and lastOralIntake pass through GetFieldValue, so a null clears the stored
        /// value by writing DBNull. prid is bound directly.
        /// </summary>
        public bool UpdatePRMainForPMHX(object emergencyInfo, DateTime? lastOralIntake, decimal prid)
        {
            var noRowsAffected = _database.CreateCommand(GatewayQueriesResource.UpdatePrMainForPMHXQuery)
                .AddParameter("@EMERG_INFO_FORM", DbType.Int32, GetFieldValue(emergencyInfo))
                .AddParameter("@LASTORALINTAKE", DbType.DateTime, GetFieldValue(lastOralIntake))
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsNonQuery();

            return noRowsAffected > 0;
        }

        /// <summary>
        /// Returns DBNull.Value for null and any other value unchanged. A nullable struct with no
        /// value is boxed to null and therefore also becomes DBNull.
        /// </summary>
        private static object GetFieldValue(object field)
        {
            return field ?? DBNull.Value;
        }

        /// <summary>
        /// Picks a lookup query by exact, case-sensitive match on lookupType. Each row becomes a
        /// LookupValue with column 0 as the display text and column 1 as an untyped value.
        /// </summary>
        public IEnumerable<LookupValue> GetLookupFor(string lookupType)
        {
            var query = string.Empty;

            switch (lookupType)
            {
                case "PERTINENTMEDICATION":
                    query = LookupQueriesResource.PERTINENTMEDICATION;
                    break;
                case "PERTINENTMEDHISTORY":
                    query = LookupQueriesResource.PERTINENTMEDHISTORY;
                    break;
                case "PERTINENTALLERGIES":
                    query = LookupQueriesResource.PERTINENTALLERGIES;
                    break;
                // Any other lookupType leaves query as string.Empty, and that is still passed to
                // CreateCommand.
                default:
                    break;
            }
            // ToArray runs the query and reads every row before returning, so the caller receives
            // a finished array rather than a deferred sequence.
            return _database.CreateCommand(query)
                .AsResult(r => new LookupValue
                {
                    Display = r.GetValue<string>(0),
                    Value = r.GetValue<object>(1)
                }).ToArray();
        }
    }
}
