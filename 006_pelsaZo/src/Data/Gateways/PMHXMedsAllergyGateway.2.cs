/*
 * Reads and writes history (PMHX), medication and allergy entries keyed by a prid, plus the
 * emergency info and last oral intake on the PRMain row, all through an injected IDatabase. Each
 * public method opens a Tracer scope, builds one command from a resource query or inline SQL,
 * binds its parameters, and maps result columns by position onto PMHX, Meds, Allergy,
 * BasePMHXMedsAllergy or LookupValue objects. The two layout probes tell callers which family of
 * methods applies: normal or ICD9 history, simple or extended medications. Each insert first reads
 * the next key as the table's maximum plus one, then inserts with that key. Writes report success
 * as at least one affected row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using telviRo.Data.Gateways;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Data;

namespace pelsaZo.Data.Gateways
{
    /// <summary>
    /// Implements IPMHXMedsAllergyGateway with no caching, so every call runs its queries again and
    /// no call depends on an earlier one.
    /// </summary>
    class PMHXMedsAllergyGateway : IPMHXMedsAllergyGateway
    {
        /// <summary>
        /// The only state the gateway holds; every command in the class is created from it.
        /// </summary>
        private readonly IDatabase database;

        /// <summary>
        /// No null check is made here, so a null database only surfaces when the first method
        /// creates a command.
        /// </summary>
        public PMHXMedsAllergyGateway(IDatabase database)
        {
            this.database = database;
        }

        #region Layout

        /// <summary>
        /// Returns the raw scalar of the PMHX layout query, not a bool, so callers see the exact
        /// number. IsExtendedLayout differs because it collapses its value to a flag.
        /// </summary>
        public decimal IsICD9Layout()
        {
            using (new Tracer("PMHXMedsAllergyGateway-IsICD9Layout"))
            {
                return database.CreateCommand(GatewayQueriesResource.GetPMHXLayoutQuery).AsScalar<decimal>();
            }
        }

        public bool IsExtendedLayout()
        {
            using (new Tracer("PMHXMedsAllergyGateway-IsExtendedLayout"))
            {
                // Any value above zero means extended: 1 gives true, while 0 or a negative number
                // gives false.
                return database.CreateCommand(GatewayQueriesResource.GetMedsLayoutQuery).AsScalar<decimal>() > 0;
            }
        }

        #endregion Layout

        #region Display PMHX Details

        /// <summary>
        /// Normal layout rows: column 0 fills PmhxId, column 1 Name and column 2 Id. Prid is copied
        /// from the argument instead of being read from the row. ToArray returns the full set of
        /// rows as an array.
        /// </summary>
        public PMHX[] GetPMHXDetailsForNormalLayout(decimal prid)
        {
            using (new Tracer("PMHXMedsAllergyGateway-GetPMHXDetailsForNormalLayout"))
            {
                return
                    database.CreateCommand(GatewayQueriesResource.GetPMHXDetailsForNormalLayoutQuery)
                        .AddParameter("@PRID", DbType.Int32, prid)
                        .AsResult(p => new PMHX
                        {
                            PmhxId = p.GetValue<int>(0),
                            Name = p.GetValue<string>(1),
                            Id = p.GetValue<decimal>(2),
                            Prid = prid
                        })
                        .ToArray();
            }
        }

        /// <summary>
        /// Builds one list from three queries run in sequence and appended in order: full ICD9
        /// rows, then short ICD9 rows, then non-coded history rows. Example: 2 full, 1 short and 3
        /// non-coded rows give an array of 6, with the full rows first. The non-coded rows put the
        /// history key in Icd9Id and always carry Id -99 and an empty Icd9Type, which sets them
        /// apart from the coded rows.
        /// </summary>
        public PMHX[] GetPMHXDetailsForIcd9Layout(decimal prid)
        {
            using (new Tracer("PMHXMedsAllergyGateway-GetPMHXDetailsForIcd9Layout"))
            {
                List<PMHX> initialList = database.CreateCommand(GatewayQueriesResource.GetPMHXDetailsForICD9LayoutQuery)
                        .AddParameter("@PRID", DbType.Int32, prid)
                        .AsResult(p => new PMHX
                        {
                            Icd9Id = p.GetValue<long>(0),
                            Name = p.GetValue<string>(1),
                            Id = p.GetValue<decimal>(2),
                            Icd9Type = p.GetValue<string>(3)
                        })
                        .ToList();

            // Ensures AddRange below has a list to append to even when the first query yields
            // null.
            if(initialList == null)
			{
                initialList = new List<PMHX>();
			}
                // Same four-column shape as the first query, except that column 2 is read as int
                // rather than decimal.
                var icd9ShortDetails = database.CreateCommand(GatewayQueriesResource.GetPMHXDetailsForICD9ShortLayoutQuery)
                                        .AddParameter("@PRID", DbType.Int32, prid)
                                        .AsResult(p => new PMHX
                                        {
                                            Icd9Id = p.GetValue<long>(0),
                                            Name =p.GetValue<string>(1),
                                            Id = p.GetValue<int>(2),
                                            Icd9Type = p.GetValue<string>(3)
                                        })
                                        .ToList();

                // Selects the rows with coded = -99 for this prid and emits the constants -99 and
                // '' as columns 2 and 3, so the same four-field mapping fits. Here prid is written
                // into the SQL text through ToString instead of being bound as @PRID.
                var nonCodedDetails = database.CreateCommand($@"SELECT sql_pt_pmhx_id,PMHX_NAME,-99,'' from pt_pmhx where coded=-99 and pt_pmhx.prid = {prid.ToString()}")
                                        .AsResult(p => new PMHX
                                        {
                                            Icd9Id = p.GetValue<long>(0),
                                            Name = p.GetValue<string>(1),
                                            Id = p.GetValue<long>(2),
                                            Icd9Type = p.GetValue<string>(3)
                                        })
                                        .ToList();

			// Each append is skipped when its query gave null, so a missing result set shortens
			// the list instead of throwing.
			if (icd9ShortDetails != null)
			{
                initialList.AddRange(icd9ShortDetails);
			}

			if (nonCodedDetails != null)
			{
                initialList.AddRange(nonCodedDetails);
			}

            return initialList.ToArray();
            }
        }

        /// <summary>
        /// Search methods take no prid and return the whole catalogue to pick from; this one fills
        /// only Name and Id.
        /// </summary>
        public PMHX[] GetPMHXSearchDetailsForNormalLayout()
        {
            using (new Tracer("PMHXMedsAllergyGateway-GetPMHXSearchDetailsForNormalLayout"))
            {
                return
                    database.CreateCommand(GatewayQueriesResource.GetPMHXSearchDetailsForNormalLayoutQuery)
                        .AsResult(p => new PMHX
                        {
                            Name = p.GetValue<string>(0),
                            Id = p.GetValue<decimal>(1)
                        })
                        .ToArray();
            }
        }

        /// <summary>
        /// Tags every row with Icd9Type "T", so rows from this catalogue can be told apart from the
        /// "F" and "S" rows of the two ICD9 searches.
        /// </summary>
        public PMHX[] GetPMHXSearchDetailsForICD10Layout()
        {
            using (new Tracer("PMHXMedsAllergyGateway-GetPMHXSearchDetailsForICD10Layout"))
            {
                var res = database
                            .CreateCommand(GatewayQueriesResource.GetPMHXSearchDetailsForICD10Layout)
                            .AsResult(p => new PMHX
                            {
                                Name = p.GetValue<string>(0),
                                Id = p.GetValue<int>(1),
                                Icd9Type = "T"
                            })
                            .ToArray();

                return res;
            }
        }

        /// <summary>
        /// Fills the most fields of any search method: ParentId, Scode and Hidden are read as well,
        /// and every row is tagged "F". The inner Tracer opens a second scope inside the method's
        /// own scope.
        /// </summary>
        public PMHX[] GetPMHXSearchDetailsForIcd9Layout()
        {
            using (new Tracer("PMHXMedsAllergyGateway-GetPMHXSearchDetailsForIcd9Layout"))
            {
                using (new Tracer("PMHX Search Details"))
                {
                    return
                        database.CreateCommand(GatewayQueriesResource.GetPMHXSearchDetailsForICD9LayoutQuery)
                            .AsResult(p => new PMHX
                            {
                                Icd9Id = p.GetValue<long>(0),
                                Id = p.GetValue<decimal>(1),
                                ParentId = p.GetValue<decimal>(2),
                                Scode = p.GetValue<string>(3),
                                Name = p.GetValue<string>(4),
                                Hidden = p.GetValue<decimal>(5),
                                Icd9Type = "F"
                            })
                            .ToArray();
                }
            }
        }
        /// <summary>
        /// Short catalogue: the column order differs from the full search (Scode first, Id third
        /// and read as int), and every row is tagged "S".
        /// </summary>
        public PMHX[] GetPMHXSearchDetailsForIcd9LayoutShort()
        {
            using (new Tracer("PMHXMedsAllergyGateway-GetPMHXSearchDetailsForIcd9Layout"))
            {
                return
                    database.CreateCommand(GatewayQueriesResource.GetPMHXSearchDetailsForICD9ShortLayoutQuery)
                        .AsResult(p => new PMHX
                        {
                            Scode = p.GetValue<string>(0),
                            Name = p.GetValue<string>(1),
                            Id = p.GetValue<int>(2),
                            Icd9Type = "S"
                        })
                        .ToArray();
            }
        }
        #endregion Display PMHX Details

        #region Display Meds Details

        /// <summary>
        /// Simple layout medication rows for one prid; as in the normal history layout, Prid comes
        /// from the argument, not from the row.
        /// </summary>
        public Meds[] GetMedsDetailsForSimpleLayout(decimal prid)
        {
            using (new Tracer("PMHXMedsAllergyGateway-GetMedsDetailsForSimpleLayout"))
            {
                return
                    database.CreateCommand(GatewayQueriesResource.GetMedsDetailsForSimpleLayoutQuery)
                        .AddParameter("@PRID", DbType.Int32, prid)
                        .AsResult(p => new Meds
                        {
                            MedsId = p.GetValue<long>(0),
                            Name = p.GetValue<string>(1),
                            Id = p.GetValue<long>(2),
                            Prid= prid
                        })
                        .ToArray();
            }
        }

        /// <summary>
        /// Extended rows read nine columns by position, and here Prid and Ptid come from the row
        /// itself. Dose passes through GetNullableDecimalValue, so an empty dose stays null instead
        /// of failing a decimal read.
        /// </summary>
        public Meds[] GetMedsDetailsForExtendedLayout(decimal prid)
        {
            using (new Tracer("PMHXMedsAllergyGateway-GetMedsDetailsForExtendedLayout"))
            {
                return
                    database.CreateCommand(GatewayQueriesResource.GetMedsDetailsForExtendedLayoutQuery)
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
                            RouteName = p.GetValue<string>(8)
                        })
                        .ToArray();
            }
        }

        /// <summary>
        /// Returns null when the field's ToSafeString text is null or empty. Any other value is
        /// converted with GetDecimal.
        /// </summary>
        private static decimal? GetNullableDecimalValue(object field)
        {
            if (String.IsNullOrEmpty(field.ToSafeString()))
                return null;

            return field.GetDecimal();
        }

        /// <summary>
        /// All three medication search lists that follow share one shape: Name from column 0 and Id
        /// from column 1.
        /// </summary>
        public Meds[] GetMedsSearchDetails()
        {
            using (new Tracer("PMHXMedsAllergyGateway-GetMedsSearchDetails"))
            {
                return
                    database.CreateCommand(GatewayQueriesResource.GetMedsSearchDetailsQuery)
                        .AsResult(p => new Meds
                        {
                            Name =p.GetValue<string>(0),
                            Id = p.GetValue<decimal>(1)
                        })
                        .ToArray();
            }
        }

        public Meds[] GetMedsDoseUnitSearchDetails()
        {
            using (new Tracer("PMHXMedsAllergyGateway-GetMedsDoseUnitSearchDetails"))
            {
                return
                    database.CreateCommand(GatewayQueriesResource.GetMedsDoseUnitSearchDetailsQuery)
                        .AsResult(p => new Meds
                        {
                            Name = p.GetValue<string>(0),
                            Id = p.GetValue<decimal>(1)
                        })
                        .ToArray();
            }
        }

        public Meds[] GetMedsRouteSearchDetails()
        {
            using (new Tracer("PMHXMedsAllergyGateway-GetMedsRouteSearchDetails"))
            {
                return
                    database.CreateCommand(GatewayQueriesResource.GetMedsRouteSearchDetailsQuery)
                        .AsResult(p => new Meds
                        {
                            Name = p.GetValue<string>(0),
                            Id = p.GetValue<decimal>(1)
                        })
                        .ToArray();
            }
        }

        #endregion Display Meds Details

        #region Display Allergy Details

        /// <summary>
        /// Allergy rows for one prid. The column order differs from the history queries: Name comes
        /// first and the allergy key, AllergyId, comes last.
        /// </summary>
        public Allergy[] GetAllergyDetails(decimal prid)
        {
            using (new Tracer("PMHXMedsAllergyGateway-GetAllergyDetails"))
            {
                return
                    database.CreateCommand(GatewayQueriesResource.GetAllergyDetailsQuery)
                    .AddParameter("@PRID", DbType.Int32, prid)
                        .AsResult(p => new Allergy
                        {
                            Name = p.GetValue<string>(0),
                            Id = p.GetValue<decimal>(1),
                            AllergyId = p.GetValue<long>(2)
                        })
                        .ToArray();
            }
        }

        public Allergy[] GetAllergySearchDetails()
        {
            using (new Tracer("PMHXMedsAllergyGateway-GetAllergySearchDetails"))
            {
                return
                    database.CreateCommand(GatewayQueriesResource.GetAllergySearchDetailsQuery).AsResult(p => new Allergy
                        {
                            Name = p.GetValue<string>(0),
                            Id = p.GetValue<decimal>(1)
                        })
                        .ToArray();
            }
        }

        #endregion Display Allergy Details

        #region Emergency Info / PRMain

        /// <summary>
        /// EmergencyInfo is read as a plain object, which leaves its type to the caller; the last
        /// oral intake is read as a nullable date. FirstOrDefault gives null when no row matches
        /// the prid, and any rows after the first are ignored.
        /// </summary>
        public BasePMHXMedsAllergy GetEmergencyInfoFromPRMain(decimal prid)
        {
            using (new Tracer("PMHXMedsAllergyGateway-GetEmergencyInfoFromPRMain"))
            {
                return
                        database.CreateCommand(GatewayQueriesResource.GetEmergencyInfoFromPrMainQuery)
                        .AddParameter("@PRID", DbType.Int32, prid)
                            .AsResult(p => new BasePMHXMedsAllergy
                            {
                                EmergencyInfo = p.GetValue<object>(0),
                                LASTORALINTAKE = p.GetValue<DateTime?>(1)
                            })
                        .FirstOrDefault();
            }
        }

        #endregion Emergency Info / PRMain

        #region Insert PMHX Details

        /// <summary>
        /// Runs two commands in order: read the next key, then insert with it. Returns true only
        /// when the insert affects at least one row.
        /// </summary>
        public bool InsertPMHXDetailsForNormalLayout(decimal prid, decimal coded, string name)
        {
            using (new Tracer("PMHXMedsAllergyGateway-InsertPMHXDetailsForNormalLayout"))
            {
                long maxPMHX_ID = this.GetNext_SQL_PT_PMHX_ID();
                return
                    database.CreateCommand(GatewayQueriesResource.InsertPMHXDetailsForNormalLayoutQuery)
                        .AddParameter("@SQL_PT_PMHX_ID", DbType.Int32, maxPMHX_ID)
                        .AddParameter("@PRID", DbType.Int32, prid)
                        .AddParameter("@CODED", DbType.Int32, coded)
                        .AddParameter("@PMHX_NAME", DbType.String, name)
                        .AsNonQuery() > 0;
            }
        }

        /// <summary>
        /// The next key is the current maximum plus one, and ifnull turns an empty table's null
        /// maximum into 0. A maximum of 41 gives 42; an empty table gives 1. The other key helpers
        /// in this class follow the same rule for their own tables.
        /// </summary>
        private long GetNext_SQL_PT_PMHX_ID()
        {
            long maxPMHX_ID = database.CreateCommand("select ifnull(Max(SQL_PT_PMHX_ID), 0) + 1 From PT_PMHX").AsScalar<long>();
            return maxPMHX_ID;
        }
        #endregion Insert PMHX Details

        #region Delete PMHX Details

        /// <summary>
        /// A key that matches no row makes this return false rather than throw.
        /// </summary>
        public bool DeletePMHXDetailsForNormalLayout(long pmhxId)
        {
            using (new Tracer("PMHXMedsAllergyGateway-DeletePMHXDetailsForNormalLayout"))
            {
                return
                    database.CreateCommand(GatewayQueriesResource.DeletePMHXDetailsForNormalLayoutQuery)
                        .AddParameter("@SQL_PT_PMHX_ID", DbType.Int64, pmhxId)
                        .AsNonQuery()>0;
            }
        }

        /// <summary>
        /// Removes every normal-layout history entry for the prid in one command. prId is nullable
        /// and is bound exactly as given.
        /// </summary>
        public bool DeleteAllPMHXDetailsForNormalLayout(decimal? prId)
        {
            using (new Tracer("PMHXMedsAllergyGateway-DeleteAllPMHXDetailsForNormalLayout"))
            {
                return database.CreateCommand(GatewayQueriesResource.DeleteAllPMHXDetailsForNormalLayout)
                .AddParameter("@PRID", DbType.Int32, prId)
                .AsNonQuery() > 0;
            }
        }

        #endregion Delete PMHX Details

        #region Insert Meds Details

        public bool InsertMedsDetailsForSimpleLayout(decimal prid, decimal coded, string name)
        {
            using (new Tracer("PMHXMedsAllergyGateway-InsertMedsDetailsForSimpleLayout"))
            {
                // The key is read from PT_MEDS before the insert; both medication insert methods
                // share this helper.
                long maxMeds_ID = this.GetNextSQL_PT_MEDS_ID();
                return
                    database.CreateCommand(GatewayQueriesResource.InsertMedsDetailsForSimpleLayoutQuery)
                        .AddParameter("@SQL_PT_MEDS_ID", DbType.Int32, maxMeds_ID)
                        .AddParameter("@PRID", DbType.Int32, prid)
                        .AddParameter("@CODED", DbType.Int32, coded)
                        .AddParameter("@MED_NAME", DbType.String, name)
                        .AsNonQuery() > 0;
            }
        }

        /// <summary>
        /// Every argument is typed object so callers can pass null. GetFieldValue turns each null
        /// into DBNull.Value, so that column is written as SQL NULL. prid is the one value bound
        /// directly, without that conversion.
        /// </summary>
        public bool InsertMedsDetailsForExtendedLayout(
            object name,
            object coded,
            object dose,
            object doseUnit,
            object prid,
            object route)
        {
            using (new Tracer("PMHXMedsAllergyGateway-InsertMedsDetailsForExtendedLayout"))
            {
                long maxMeds_ID = this.GetNextSQL_PT_MEDS_ID();
                return
                    database.CreateCommand(GatewayQueriesResource.InsertMedsDetailsForExtendedLayoutQuery)
                        .AddParameter("@SQL_PT_MEDS_ID", DbType.Int32, maxMeds_ID)
                        .AddParameter("@MED_NAME", DbType.String, GetFieldValue(name))
                        .AddParameter("@CODED", DbType.Int32, GetFieldValue(coded))
                        .AddParameter("@DOSE", DbType.Decimal, GetFieldValue(dose))
                        .AddParameter("@DOSEUNIT", DbType.Int32, GetFieldValue(doseUnit))
                        .AddParameter("@PRID", DbType.Int32, prid)
                        .AddParameter("@ROUTE", DbType.Int32, GetFieldValue(route))
                        .AsNonQuery() > 0;
            }
        }

        private long GetNextSQL_PT_MEDS_ID()
        {
            long maxMeds_ID = database.CreateCommand("select ifnull(Max(SQL_PT_MEDS_ID), 0) + 1 From PT_MEDS").AsScalar<long>();
            return maxMeds_ID;
        }
        #endregion Insert Meds Details

        #region Update Meds Details
        /// <summary>
        /// Updates the row named by medsId, with the same null handling as the extended insert;
        /// medsId itself is bound without conversion. Returns false when no row has that key.
        /// </summary>
        public bool UpdateMedsDetailsForExtendedLayout(
           object medsId,
           object name,
           object coded,
           object dose,
           object doseUnit,
           object route)
        {
            using (new Tracer("PMHXMedsAllergyGateway-UpdateMedsDetailsForExtendedLayout"))
            {
                return
                    database.CreateCommand(GatewayQueriesResource.UpdateMedsDetailsForExtendedLayoutQuery)
                        .AddParameter("@SQL_PT_MEDS_ID", DbType.Int32, medsId)
                        .AddParameter("@MED_NAME", DbType.String, GetFieldValue(name))
                        .AddParameter("@CODED", DbType.Int32, GetFieldValue(coded))
                        .AddParameter("@DOSE", DbType.Decimal, GetFieldValue(dose))
                        .AddParameter("@DOSEUNIT", DbType.Int32, GetFieldValue(doseUnit))
                        .AddParameter("@ROUTE", DbType.Int32, GetFieldValue(route))
                        .AsNonQuery() > 0;
            }
        }

        #endregion Update Meds Details

        #region Delete Meds Details

        public bool DeleteMedsDetailsForSimpleLayout(long medsId)
        {
            using (new Tracer("PMHXMedsAllergyGateway-DeleteMedsDetailsForSimpleLayout"))
            {
                return
                    database.CreateCommand(GatewayQueriesResource.DeleteMedsDetailsForSimpleLayoutQuery)
                        .AddParameter("@SQL_PT_MEDS_ID", DbType.Int32, medsId)
                        .AsNonQuery()>0;
            }
        }

        /// <summary>
        /// Clears every simple-layout medication entry for the prid; returns false when there was
        /// nothing to delete.
        /// </summary>
        public bool DeleteAllMedsDetailsForSimpleLayout(decimal? prid)
        {
            using (new Tracer("PMHXMedsAllergyGateway-DeleteAllMedsDetailsForSimpleLayout"))
            {
                return database.CreateCommand(GatewayQueriesResource.DeleteAllMedsDetailsForSimpleLayoutQuery)
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsNonQuery() > 0;
            }
        }

        /// <summary>
        /// Clears every ICD9-layout history entry for the prid in one command; returns false when
        /// none existed.
        /// </summary>
        public bool DeleteAllPMHXDetailsForICD9Layout(decimal? prid)
        {
            using (new Tracer("PMHXMedsAllergyGateway-DeleteAllPMHXDetailsForICD9Layout"))
            {
                 return database.CreateCommand(GatewayQueriesResource.DeleteAllPMHXDetailsForICD9LayoutQuery)
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsNonQuery() > 0;
            }
        }

        #endregion Delete Meds Details

        #region Insert Allergy Details

        /// <summary>
        /// Same order as the other inserts: read the next key, then insert with it, here using the
        /// PT_ALLERGIES key.
        /// </summary>
        public bool InsertAllergyDetails(decimal prid, decimal coded, string name)
        {
            using (new Tracer("PMHXMedsAllergyGateway-InsertAllergyDetails"))
            {
                long maxAllergies_ID = this.GetNextSQL_PT_ALLERGIES_ID();
                return
                    database.CreateCommand(GatewayQueriesResource.InsertAllergyDetailsQuery)
                        .AddParameter("@SQL_PT_ALLERGIES_ID", DbType.Int32, maxAllergies_ID)
                        .AddParameter("@PRID", DbType.Int32, prid)
                        .AddParameter("@CODED", DbType.Int32, coded)
                        .AddParameter("@ALLERGY_NAME", DbType.String, name)
                        .AsNonQuery() > 0;
            }
        }

        private long GetNextSQL_PT_ALLERGIES_ID()
        {
            long allergies_ID = database.CreateCommand("select ifnull(Max(SQL_PT_ALLERGIES_ID), 0) + 1 From PT_ALLERGIES").AsScalar<long>();
            return allergies_ID;
        }
        #endregion Insert Allergy Details

        #region Delete Allergy Details

        public bool DeleteAllergyDetails(long allergyId)
        {
            using (new Tracer("PMHXMedsAllergyGateway-DeleteAllergyDetails"))
            {
                return database.CreateCommand(GatewayQueriesResource.DeleteAllergyDetailsQuery)
                .AddParameter("@SQL_PT_ALLERGIES_ID", DbType.Int32, allergyId)
                .AsNonQuery() > 0;
            }
        }

        /// <summary>
        /// Removes all allergy entries for the prid; a prid with no entries gives false.
        /// </summary>
        public bool DeleteAllAllergyDetails(decimal? prid)
        {
            using (new Tracer("PMHXMedsAllergyGateway-DeleteAllAllergyDetails"))
            {
                return database.CreateCommand(GatewayQueriesResource.DeleteAllAllergyDetailsQuery)
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsNonQuery() > 0;
            }
        }

        #endregion Delete Allergy Details

        #region ICD9

        public bool InsertPMHXDetailsForICD9Layout(decimal prid, decimal id, string icd9Type)
        {
            using (new Tracer("PMHXMedsAllergyGateway-InsertPMHXDetailsForICD9Layout"))
            {
                long maxPMHX_ID = this.GetNext_SQL_PT_PMHX_ICD9_ID();
                return
                    database.CreateCommand(GatewayQueriesResource.InsertPMHXDetailsForICD9LayoutQuery)
                        .AddParameter("@SQL_PT_PMHX_ICD9_ID", DbType.Int32, maxPMHX_ID)
                        .AddParameter("@PRID", DbType.Int32, prid)
                        .AddParameter("@ID", DbType.Int32, id)
                        .AddParameter("@TYPE", DbType.String, icd9Type)
                        .AsNonQuery() > 0;
            }
        }

        private long GetNext_SQL_PT_PMHX_ICD9_ID()
        {
            long maxPMHX_ID = database.CreateCommand("select ifnull(Max(SQL_PT_PMHX_ICD9_ID), 0) + 1 From PT_PMHX_ICD9").AsScalar<long>();
            return maxPMHX_ID;
        }

        public bool DeletePMHXDetailsForICD9Layout(long icd9Id)
        {
            using (new Tracer("PMHXMedsAllergyGateway-DeletePMHXDetailsForICD9Layout"))
            {
                return
                    database.CreateCommand(GatewayQueriesResource.DeletePMHXDetailsForICD9LayoutQuery)
                        .AddParameter("@SQL_PT_PMHX_ICD9_ID", DbType.Int64, icd9Id)
                        .AsNonQuery()>0;
            }
        }

        public bool DeletePMHXDetailsForNone(decimal Id)
        {
            using (new Tracer("PMHXMedsAllergyGateway-DeletePMHXDetailsForNone"))
            {
                return
                    database.CreateCommand(GatewayQueriesResource.DeletePMHXDetailsForNone)
                        .AddParameter("@ID", DbType.Int32, Id)
                        .AsNonQuery()>0;
            }
        }

        #endregion ICD9

        /// <summary>
        /// Writes the emergency info and last oral intake for the prid's row. A null emergencyInfo
        /// or lastOralIntake is sent as SQL NULL through GetFieldValue.
        /// </summary>
        public bool UpdatePRMainForPMHX(object emergencyInfo, DateTime? lastOralIntake, decimal prid)
        {
            using (new Tracer("PMHXMedsAllergyGateway-UpdatePRMainForPMHX"))
            {
                return
                    database.CreateCommand(GatewayQueriesResource.UpdatePrMainForPMHXQuery)
                        .AddParameter("@EMERG_INFO_FORM", DbType.Int32, GetFieldValue(emergencyInfo))
                        .AddParameter("@LASTORALINTAKE", DbType.DateTime, GetFieldValue(lastOralIntake))
                        .AddParameter("@PRID", DbType.Int32, prid)
                        .AsNonQuery()>0;
            }
        }

        /// <summary>
        /// Maps null to DBNull.Value, the ADO.NET marker for SQL NULL. Every other value passes
        /// through unchanged, so for example 0 is still written as 0.
        /// </summary>
        private static object GetFieldValue(object field)
        {
            return field ?? DBNull.Value;
        }

        /// <summary>
        /// Picks one of three lookup queries by exact, case-sensitive match on lookupType. Any
        /// other value, including null, leaves the query as string.Empty, and that is still passed
        /// to CreateCommand.
        /// </summary>
        public IEnumerable<LookupValue> GetLookupFor(string lookupType)
        {
            using (new Tracer("PMHXMedsAllergyGateway-GetLookupFor"))
            {
                string query = string.Empty;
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
                }

                // Each row becomes a LookupValue, with display text from column 0 and the value,
                // left untyped as object, from column 1.
                return
                    database
                        .CreateCommand(query)
                        .AsResult(r => new LookupValue
                        {
                            Display = r.GetValue<string>(0),
                            Value = r.GetValue<object>(1)
                        })
                        .ToArray();
            }
        }
    }
}
