/*
 * Reads and writes medication and IV chart rows for a patient record keyed by prid, all through
 * the injected IDatabase. Most methods build one command from a named GatewayQueriesResource query
 * and bind a parameter. They then turn the result into domain objects by column ordinal, or return
 * a scalar, a DataTable or a row count. The database reference is the only shared state and no
 * method calls another, so they can run in any order. InsertMedsIVDetails is the one write path:
 * it derives its own next keys with inline SQL before inserting a single comma-joined medication
 * row.
 */
namespace pelsaZo.Data.Gateways
{
    using System;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Linq;
    using telviRo.Data.Gateways;
    using pelsaZo.Data.Gateways.Interfaces;
    using pelsaZo.Domain;
    using pelsaZo.Framework;
    using pelsaZo.Framework.Data;

    /// <summary>
    /// Defines the <see cref="AcnPhoneCallbackGateway" />
    /// </summary>
    internal class AcnPhoneCallbackGateway : IAcnPhoneCallbackGateway
    {
        /// <summary>
        /// Defines the database
        /// </summary>
        private IDatabase database;

        /// <summary>
        /// Initializes a new instance of the <see cref="AcnPhoneCallbackGateway"/> class.
        /// </summary>
        /// <param name="database">The database<see cref="IDatabase"/></param>
        public AcnPhoneCallbackGateway(IDatabase database)
        {
            // Holds the only state this gateway keeps; every method below issues its commands
            // through this instance.
            this.database = database;
        }

        /// <summary>
        /// The GetMaxSeq
        /// </summary>
        /// <param name="prid">The prid<see cref="decimal"/></param>
        /// <returns>The <see cref="decimal"/></returns>
        public decimal GetMaxSeq(decimal prid)
        {
            // The Tracer is created before the command and disposed when the using block exits,
            // after the scalar has been read, so it spans the whole query.
            using (new Tracer("PatientChartMedsIVGateway-GetMaxSeq"))
            {
                // Returns the scalar from the GetMaxSeqFromIV query for one prid; the decimal prid
                // is bound with DbType.Int64.
                return this.database.CreateCommand(GatewayQueriesResource.GetMaxSeqFromIV).AddParameter("@PRID", DbType.Int64, prid).AsScalar<decimal>();
            }
        }

        /// <summary>
        /// The GetMaxSeqOriginal
        /// </summary>
        /// <returns>The <see cref="decimal"/></returns>
        public decimal GetMaxSeqOriginal()
        {
            using (new Tracer("PatientChartMedsIVGateway-GetMaxSeqOriginal"))
            {
                // Binds no parameter at all, so no prid narrows this query the way it does in
                // GetMaxSeq.
                return this.database.CreateCommand(GatewayQueriesResource.GetMaxSeqOriginalFromIV).AsScalar<decimal>();
            }
        }

        /// <summary>
        /// The GetMaxSeqMeds
        /// </summary>
        /// <param name="prid">The prid<see cref="decimal"/></param>
        /// <returns>The <see cref="decimal"/></returns>
        public decimal GetMaxSeqMeds(decimal prid)
        {
            using (new Tracer("PatientChartMedsIVGateway-GetMaxSeqMeds"))
            {
                // Same shape as GetMaxSeq but runs the meds query instead of the IV one.
                return this.database.CreateCommand(GatewayQueriesResource.GetMaxSeqFromMeds).AddParameter("@PRID", DbType.Int64, prid).AsScalar<decimal>();
            }
        }

        /// <summary>
        /// The GetPatientChart
        /// </summary>
        /// <param name="prid">The prid<see cref="decimal"/></param>
        /// <returns>The <see cref="PatientChartMedsIV[]"/></returns>
        public PatientChartMedsIV[] GetPatientChartIV(decimal prid)
        {
            using (new Tracer("PatientChartMedsIVGateway-GetPatientChartMedsIV"))
            {
                // Maps each row by ordinal: column 0 is not read, columns 1 to 8 fill the IV
                // fields, and Prid is copied from the argument rather than read from the row.
                // Reordering the query's columns would shift these fields without error. ToArray
                // reads every row before the tracer is disposed.
                return database.CreateCommand(GatewayQueriesResource.GetIVDetails)
                               .AddParameter("@PRID", DbType.Int64, prid).AsResult(p => new PatientChartMedsIV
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
                               }).ToArray();
            }
        }

        /// <summary>
        /// The GetPatientChartMeds
        /// </summary>
        /// <param name="prid">The prid<see cref="decimal"/></param>
        /// <returns>The <see cref="PatientChartMedsIV[]"/></returns>
        public PatientChartMedsIV[] GetPatientChartMeds(decimal prid)
        {
            using (new Tracer("PatientChartMedsIVGateway-GetPatientChartMeds"))
            {
                // Meds rows use columns 1 to 9, again skipping column 0, and fill MedSeq rather
                // than Seq; Drip is the extra field this mapping has over the IV one.
                return database.CreateCommand(GatewayQueriesResource.GetMedsDetails)
                               .AddParameter("@PRID", DbType.Int64, prid).AsResult(p => new PatientChartMedsIV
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
                                   Drip = p.GetValue<string>(9)
                               }).ToArray();
            }
        }

        /// <summary>
        /// The GetMedsIVDetails
        /// </summary>
        /// <param name="prid">The prid<see cref="decimal"/></param>
        /// <returns>The <see cref="object[]"/></returns>
        public object[] GetMedsIVDetails(decimal prid)
        {
            using (new Tracer("PatientChartMedsIVGateway-GetMedsIVDetails"))
            {
                // Only MedSeq (column 0) and Medication (column 1) are filled and Prid is left
                // unset. The PatientChartMedsIV[] is returned as object[] through array
                // covariance, so storing an element of another type into the result throws
                // ArrayTypeMismatchException.
                return database.CreateCommand(GatewayQueriesResource.GetPtaMedsDetails)
                               .AddParameter("@PRID", DbType.Int64, prid).AsResult(p => new PatientChartMedsIV
                               {
                                   MedSeq = p.GetValue<decimal>(0),
                                   Medication = p.GetValue<string>(1)
                               }).ToArray();
            }
        }

        /// <summary>
        /// The GetMedsIVSearchDetails
        /// </summary>
        /// <returns>The <see cref="Meds[]"/></returns>
        public Meds[] GetMedsIVSearchDetails()
        {
            using (new Tracer("PatientChartMedsIVGateway-GetMedsIVSearchDetails"))
            {
                // Binds no parameter and reads Name from column 0 and Id from column 1, so the
                // name comes before the id here.
                return database.CreateCommand(GatewayQueriesResource.GetMedsSearchDetailsQuery)
                               .AsResult(p => new Meds
                               {
                                   Name = p.GetValue<string>(0),
                                   Id = p.GetValue<decimal>(1)
                               }).ToArray();
            }
        }

        /// <summary>
        /// The InsertMedsIVDetails
        /// </summary>
        /// <param name="prid">The prid<see cref="decimal"/></param>
        /// <param name="originalRecord">The originalRecord<see cref="ObservableCollection{object}"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool InsertMedsIVDetails(decimal prid, ObservableCollection<object> originalRecord)
        {
            using (new Tracer("PatientChartMedsIVGateway-InsertMedsIVDetails"))
            {
                int id = -1;
                decimal medSeq = -1;
                // The next MEDSEQ is computed across the whole PR_PRIOR_MEDS table, not per prid.
                // On an empty table Max is NULL, NULL + 1 is NULL, and the CASE turns that into 1.
                // With a current maximum of 41 the result is 42.
                medSeq = this.database.CreateCommand("Select CASE WHEN (Max(MEDSEQ) + 1) IS NULL THEN 1 ELSE Max(MEDSEQ) + 1 END From PR_PRIOR_MEDS")
                                  .AsScalar<decimal>();
          

                // The row id is derived the same way but read as int: with a maximum of 7 the new
                // id is 8, and with no rows it is 1. Both keys are read before the insert because
                // they are bound as its parameters.
                id = this.database.CreateCommand("Select CASE WHEN (Max(SQL_PR_PRIOR_MEDS_ID) + 1) IS NULL THEN 1 ELSE Max(SQL_PR_PRIOR_MEDS_ID) + 1 END From PR_PRIOR_MEDS")
                                  .AsScalar<int>(); ;
                string medication = string.Empty;
                // Joins each item's Name with commas, and an empty collection leaves medication as
                // string.Empty. Each item is cast to BasePMHXMedsAllergy, so an item of any other
                // type throws InvalidCastException and a null item throws NullReferenceException.
                for (int i = 0; i < originalRecord.Count; i++)
                {
                    // Because this tests for emptiness rather than for the first index, a null or
                    // empty leading name is dropped. Names "", "A", "B" give "A,B", while "A", "",
                    // "B" give "A,,B".
                    if (string.IsNullOrEmpty(medication))
                    {
                        medication = ((BasePMHXMedsAllergy)originalRecord[i]).Name;
                    }
                    else
                    {
                        medication = medication + "," + ((BasePMHXMedsAllergy)originalRecord[i]).Name;
                    }
                }

                // Inserts one row holding all the joined names and returns true only when
                // AsNonQuery reports a count above zero.
                return this.database.CreateCommand(GatewayQueriesResource.InsertPtaMedsDetails)
                                    .AddParameter("@SQL_PR_PRIOR_MEDS_ID", DbType.Int64, id)
                                    .AddParameter("@MEDSEQ", DbType.Int64, medSeq)
                                    .AddParameter("@MEDICATION", DbType.String, medication)
                                    .AddParameter("@PRID", DbType.Int64, prid)
                                    .AsNonQuery() > 0; 
            }
        }

        /// <summary>
        /// Get meds from Pr_Prior_Meds
        /// </summary>
        /// <param name="Seq">The Seq<see cref="decimal"/></param>
        /// <returns>The <see cref="DataTable"/></returns>
        public DataTable GetMedsMedSeq(decimal Seq)
        {
            using (new Tracer("PatientChartMedsIVGateway-GetMedsMedSeq"))
            {
                // Looks the row up by sequence rather than by prid and returns the untyped
                // DataTable, so no column mapping happens here.
                return this.database.CreateCommand(GatewayQueriesResource.GetMedSeqDetails)
                                .AddParameter("@SEQ", DbType.Int64, Seq)
                                .AsDataTable();
            }
        }

        /// <summary>
        /// The GetIVDetails
        /// </summary>
        /// <param name="prid">The prid<see cref="decimal"/></param>
        /// <returns>The <see cref="ObservableCollection{object}"/></returns>
        public ObservableCollection<object> GetIVDetails(decimal prid)
        {
            using (new Tracer("PatientChartMedsIVGateway-GetIVDetails"))
            {
                // Only Seq, from column 0, is filled on each item. The List<PatientChartMedsIV>
                // passes to the ObservableCollection<object> constructor through IEnumerable
                // covariance and its items are copied, so changes to the returned collection do
                // not reach the database.
                return new ObservableCollection<object>(this.database.CreateCommand(GatewayQueriesResource.GetIVComboDetails)
                               .AddParameter("@PRID", DbType.Int64, prid).AsResult(p => new PatientChartMedsIV
                               {
                                   Seq = p.GetValue<decimal>(0),
                               }).ToList());
            }
        }
    }
}
