/*
 * Reads and writes patient-chart IV, medication and blood-product entries, and supplies the next
 * sequence numbers for new entries. Most methods run a named query from GatewayQueriesResource or
 * LookupQueriesResource through the injected IDatabase and map each row by column position into
 * PatientChartMedsIV, filling only the fields that view needs. GetBloodAdminSequence and
 * InsertMedsIVDetails also run inline SQL, and GetISCCTVAlue runs whatever query text it is given.
 * Most methods sit inside a Tracer using block, but GetBloodAdminSequence,
 * GetLookupForSiteAdministered and GetISCCTVAlue have none.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using telviRo.Data.Gateways;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Data;
using System.Collections.Generic;

namespace pelsaZo.Data.Gateways
{
    /// <summary>
    /// The same PatientChartMedsIV type carries IV, medication and blood-product rows, so which
    /// properties are set depends on the method that built it.
    /// </summary>
    internal class PatientChartMedsIVGateway : IPatientChartMedsIVGateway
    {
        private IDatabase database;
        public PatientChartMedsIVGateway(IDatabase database) => this.database = database;

        /// <summary>
        /// Scalar read for the chart, typed as long. The IV query text decides what it returns.
        /// </summary>
        public long GetMaxSeq(decimal prid)
        {
            using (new Tracer("PatientChartMedsIVGateway-GetMaxSeq"))
            {
                return database.CreateCommand(GatewayQueriesResource.GetMaxSeqFromIV)
                               .AddParameter("@PRID", DbType.Int32, prid)
                               .AsScalar<long>();
            }
        }

        /// <summary>
        /// Takes no filter, so its result does not depend on any chart.
        /// </summary>
        public decimal GetMaxSeqOriginal()
        {
            using (new Tracer("PatientChartMedsIVGateway-GetMaxSeqOriginal"))
            {
                return database.CreateCommand(GatewayQueriesResource.GetMaxSeqOriginalFromIV).AsScalar<decimal>();
            }
        }

        /// <summary>
        /// Computes the next blood-product sequence for one prid and pta pair. ifnull turns an
        /// empty match into 0 + 1, so the first entry gets 1. Existing sequences 1, 2 and 5 give 6,
        /// because only the maximum counts and gaps are not filled.
        /// </summary>
        public long GetBloodAdminSequence(decimal? prid, decimal? pta)
        {
            return database.CreateCommand("select ifnull(max(SEQ), 0) + 1 as SEQ from PR_BLOOD_PRODUCTS where prid = @PRID and pta = @PTA")
                .AddParameter("@PRID", DbType.Int32, prid)
                .AddParameter("@PTA", DbType.Int32, pta)
                .AsScalar<long>();
        }

        public long GetMaxSeqMeds(decimal prid)
        {
            using (new Tracer("PatientChartMedsIVGateway-GetMaxSeqMeds"))
            {
                return database.CreateCommand(GatewayQueriesResource.GetMaxSeqFromMeds)
                               .AddParameter("@PRID", DbType.Int32, prid)
                               .AsScalar<long>();
            }
        }

        /// <summary>
        /// Prid is copied from the argument rather than read. Column 0 is skipped, and mapping
        /// starts at column 1 with Seq.
        /// </summary>
        public PatientChartMedsIV[] GetPatientChartIV(decimal prid)
        {
            using (new Tracer("PatientChartMedsIVGateway-GetPatientChartMedsIV"))
            {
                return database.CreateCommand(GatewayQueriesResource.GetIVDetails)
                                .AddParameter("@PRID", DbType.Int32, prid)
                                .AsResult(p => new PatientChartMedsIV
                                {
                                    Prid = prid,
                                    Seq = p.GetValue<decimal>(1),
                                    Gauge = p.GetValue<string>(2),
                                    Site = p.GetValue<string>(3),
                                    Solution = p.GetValue<string>(4),
                                    Rate = p.GetValue<string>(5),
                                    DateTime = p.GetValue<DateTime>(6),
                                    PerformedBy = p.GetValue<string>(7),
                                    Outcome = p.GetValue<string>(8)
                                })
                            .ToArray();
            }
        }

        /// <summary>
        /// Materialised with ToArray, so the caller gets a finished array typed as IEnumerable, and
        /// the query does not run again on each enumeration.
        /// </summary>
        public IEnumerable<LookupValue> GetLookupForSiteAdministered(decimal prid)
        {
            return database.CreateCommand(LookupQueriesResource.SITEADMINISTERED)
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsResult(r => new LookupValue
                {
                    Display = r.GetValue<string>(0),
                    Value = r.GetValue<object>(1)

                }).ToArray();
        }

        /// <summary>
        /// Column 10 feeds both DateTime and DateTimeDisplay. The display text is empty when the
        /// column is null; otherwise it is the value formatted as month/day/year with 24-hour hours
        /// and minutes.
        /// </summary>
        public PatientChartMedsIV[] GetBloodProductAdminDetails(decimal prid)
        {
            using (new Tracer("PatientChartMedsIVGateway-GetBloodProductAdminDetails"))
            {
                return database.CreateCommand(GatewayQueriesResource.GetBloodProductAdminDetails)
                                .AddParameter("@PRID", DbType.Int32, prid)
                                .AsResult(p => new PatientChartMedsIV
                                {
                                    Prid = prid,
                                    Seq = p.GetValue<decimal>(1),
                                    Ptverified = p.GetValue<string>(2),
                                    Witness1 = p.GetValue<string>(3),
                                    Witness2 = p.GetValue<string>(4),
                                    BloodProduct = p.GetValue<string>(5),
                                    PerformedBy = p.GetValue<string>(6),
                                    TransConsent = p.GetValue<string>(7),
                                    UnitCompleted = p.GetValue<string>(8),
                                    CrossMatched = p.GetValue<string>(9),
                                    DateTime = p.GetValue<DateTime>(10),
                                    DateTimeDisplay = (p.IsDBNull(10)) ? string.Empty : p.GetValue<DateTime>(10).ToString("MM/dd/yyyy HH:mm")
                                })
                                .ToArray();
            }

        }

        /// <summary>
        /// Medication rows fill MedSeq instead of Seq and skip column 0, in the same way as the IV
        /// rows above.
        /// </summary>
        public PatientChartMedsIV[] GetPatientChartMeds(decimal prid)
        {
            using (new Tracer("PatientChartMedsIVGateway-GetPatientChartMeds"))
            {
                return database.CreateCommand(GatewayQueriesResource.GetMedsDetails)
                                .AddParameter("@PRID", DbType.Int32, prid)
                                .AsResult(p => new PatientChartMedsIV
                                {
                                    Prid = prid,
                                    MedSeq = p.GetValue<decimal>(1),
                                    DateTime = p.GetValue<DateTime>(2),
                                    Medication = p.GetValue<string>(3),
                                    Concentration = p.GetValue<string>(4),
                                    Dose = p.GetValue<string>(5),
                                    IVOtherRoute = p.GetValue<string>(6),
                                    PerformedBy = p.GetValue<string>(7),
                                    Outcome = p.GetValue<string>(8),
                                    Drip = p.GetValue<string>(9),

                                })
                                .ToArray();
            }

        }

        /// <summary>
        /// Returns PatientChartMedsIV objects typed as object[], with only MedSeq and Medication
        /// set, from columns 0 and 1.
        /// </summary>
        public object[] GetMedsIVDetails(decimal prid)
        {
            using (new Tracer("PatientChartMedsIVGateway-GetMedsIVDetails"))
            {
                return database.CreateCommand(GatewayQueriesResource.GetPtaMedsDetails)
                                .AddParameter("@PRID", DbType.Int32, prid)
                                .AsResult(p => new PatientChartMedsIV
                                {
                                    MedSeq = p.GetValue<decimal>(0),
                                    Medication = p.GetValue<string>(1),
                                })
                                .ToArray();
            }

        }

        /// <summary>
        /// Unfiltered list of searchable medications, each reduced to its name and decimal id.
        /// </summary>
        public Meds[] GetMedsIVSearchDetails()
        {
            using (new Tracer("PatientChartMedsIVGateway-GetMedsIVSearchDetails"))
            {
                return database.CreateCommand(GatewayQueriesResource.GetMedsSearchDetailsQuery)
                                .AsResult(p => new Meds
                                {
                                    Name = p.GetValue<string>(0),
                                    Id = p.GetValue<decimal>(1),
                                })
                                .ToArray();
            }

        }

        /// <summary>
        /// Runs the caller's SQL text as-is and returns its single scalar as a decimal, with no
        /// parameters and no Tracer.
        /// </summary>
        public decimal GetISCCTVAlue(string query) => database.CreateCommand(query).AsScalar<decimal>();

        /// <summary>
        /// Adds one PR_PRIOR_MEDS row whose MEDICATION holds the names of all the given items
        /// joined by commas. The method returns true when the insert affects at least one row.
        /// </summary>
        public bool InsertMedsIVDetails(decimal prid, ObservableCollection<object> originalRecord)
        {
            using (new Tracer("PatientChartMedsIVGateway-InsertMedsIVDetails"))
            {
                // Both the next MEDSEQ and the next row id are taken as the table-wide maximum
                // plus one, not per prid; an empty table gives 1 for each. These reads are
                // separate commands from the insert below.
                var Seq = database.CreateCommand("Select CASE WHEN (Max(MEDSEQ) + 1) IS NULL THEN 1 ELSE Max(MEDSEQ) + 1 END From PR_PRIOR_MEDS").AsScalar<decimal>();
                int MaxID = database.CreateCommand("Select CASE WHEN (Max(SQL_PR_PRIOR_MEDS_ID) + 1) IS NULL THEN 1 ELSE Max(SQL_PR_PRIOR_MEDS_ID) + 1 END From PR_PRIOR_MEDS").AsScalar<Int32>();
                string medication = string.Empty;
                // Every element must be a BasePMHXMedsAllergy, or the cast throws. Names A, B and
                // C give "A,B,C". While the text is still empty, each name replaces it, so leading
                // empty names drop out. An empty collection inserts an empty string.
                for (int j = 0; j < originalRecord.Count; j++)
                {
                    medication = (string.IsNullOrEmpty(medication)) ? ((BasePMHXMedsAllergy)originalRecord[j]).Name : medication + "," + ((BasePMHXMedsAllergy)originalRecord[j]).Name;
                }
                return database.CreateCommand(GatewayQueriesResource.InsertPtaMedsDetails)
                                .AddParameter("@SQL_PR_PRIOR_MEDS_ID", DbType.Int32, MaxID)
                                .AddParameter("@MEDSEQ", DbType.Int32, Seq)
                                .AddParameter("@MEDICATION", DbType.String, medication)
                                .AddParameter("@PRID", DbType.Int32, prid)

                                .AsNonQuery() > 0;
            }
        }

        /// <summary>
        /// Returns the raw rows for the sequence as a DataTable, with no mapping to domain objects.
        /// </summary>
        public DataTable GetMedsMedSeq(decimal Seq)
        {
            using (new Tracer("PatientChartMedsIVGateway-GetMedsMedSeq"))
            {
                return database.CreateCommand(GatewayQueriesResource.GetMedSeqDetails)
                                .AddParameter("@SEQ", DbType.Int32, Seq)
                                .AsDataTable();
            }

        }

        /// <summary>
        /// Builds Seq-only PatientChartMedsIV items from column 0 and wraps them in an
        /// ObservableCollection&lt;object&gt;. The list is copied into the collection, so later
        /// changes to the collection do not touch the database.
        /// </summary>
        public ObservableCollection<object> GetIVDetails(decimal prid)
        {
            using (new Tracer("PatientChartMedsIVGateway-GetIVDetails"))
            {
                return new ObservableCollection<object>(database.CreateCommand(GatewayQueriesResource.GetIVComboDetails)
                                                                .AddParameter("@PRID", DbType.Int32, prid)
                                                                .AsResult(p => new PatientChartMedsIV
                                                                {
                                                                    Seq = p.GetValue<decimal>(0),
                                                                })
                                                                .ToList());
            }

        }

    }
}
