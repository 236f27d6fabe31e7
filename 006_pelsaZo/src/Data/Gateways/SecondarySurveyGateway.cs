/*
 * Reads and clears a chart's secondary-survey exam data through the injected IDatabase, keyed by a
 * PRID value and, for many calls, a SEQ number. Each read builds a command from a named
 * GatewayQueriesResource query or inline SQL and binds @PRID, @SEQ or @LOCATION_ID as Int32. It
 * maps every row by column ordinal into FilteredLookupValue, MultiSelectionTable,
 * AssessmentFindings, InjuryAssessment or LookupValue, and materializes the result into a list or
 * array. Deletes and the one insert report success as an affected-row count above zero. The
 * database handle is the only state shared across calls.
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
    /// Holds no per-call state, so one instance can serve any number of charts; every method works
    /// only through the stored database handle.
    /// </summary>
    internal class SecondarySurveyGateway : ISecondarySurveyGateway
    {
        /// <summary>
        /// Set once in the constructor and never reassigned; every command in this class is created
        /// from it.
        /// </summary>
        private readonly IDatabase database;

        /// <summary>
        /// Stores the handle without a null check, so a null database only surfaces as a failure on
        /// the first method call.
        /// </summary>
        public SecondarySurveyGateway(IDatabase database)
        {
            this.database = database;
        }

        /// <summary>
        /// Returns the first column of each row as an untyped object; the decimal chartId and seq
        /// are bound as DbType.Int32 parameters.
        /// </summary>
        public IEnumerable<object> GetBodyExamAssessent(decimal chartId, decimal seq)
        {
            return database.CreateCommand(GatewayQueriesResource.GetBodyExamAssessent)
                .AddParameter("@PRID", DbType.Int32, chartId)
                .AddParameter("@SEQ", DbType.Int32, seq)
                .AsResult(r => r.GetValue<object>(0)).ToList();
        }

        /// <summary>
        /// ASSESS_DT is stamped with the local clock at the moment of the call, not a value from
        /// the caller. Returns true when at least one row was written, and false when the insert
        /// affected zero rows.
        /// </summary>
        public bool InsertDefaults(decimal cmdfacId, decimal chartId, decimal seq)
        {
            return database.CreateCommand(GatewayQueriesResource.InsertAssessmentDefaults)
                .AddParameter("@PRID", DbType.Int32, chartId)
                .AddParameter("@ASSESS_DT", DbType.DateTime, System.DateTime.Now)
                .AddParameter("@CMDFAC_ID", DbType.Int32, cmdfacId)
                .AddParameter("@SEQ", DbType.Int32, seq)
                .AsNonQuery() > 0;
        }

        /// <summary>
        /// Takes only the facility id, with no chart or SEQ, and hands each row to
        /// CreateFilteredLookupValueForDefaultBodyExams for mapping.
        /// </summary>
        public IEnumerable<FilteredLookupValue> GetDefaultBodyExamAssessent(decimal cmdfacId)
        {
            return database.CreateCommand(GatewayQueriesResource.GetDefaultsExamAssessment)
                .AddParameter("@CMDFAC_ID", DbType.Int32, cmdfacId)
                .AsResult(r => CreateFilteredLookupValueForDefaultBodyExams(r)).ToList();
        }

        /// <summary>
        /// Expects column 0 value, 1 criteria, 2 display text and 3 an optional custom id. Present
        /// and NotPresent are fixed at 1 and 0 rather than read from the row.
        /// </summary>
        private FilteredLookupValue CreateFilteredLookupValueForDefaultBodyExams(IDataReader r)
        {
            var lookupValue = new FilteredLookupValue()
            {
                Value = r.GetValue<object>(0),
                Criteria = r.GetValue<object>(1),
                Display = r.GetValue<object>(2).ToString(),
                Present = 1,
                NotPresent = 0
            };

            // Column 3 is read as a nullable long and widened to decimal when it holds a value;
            // for example 42L becomes 42m. A database null leaves CustomIdCmdFac explicitly null.
            if (r.GetValue<long?>(3).HasValue)
            {
                long? coditionValue = r.GetValue<long?>(3);
                lookupValue.CustomIdCmdFac = System.Convert.ToDecimal(coditionValue);
            }
            else
            {
                lookupValue.CustomIdCmdFac = null;
            }

            return lookupValue;
         }

        /// <summary>
        /// Maps four columns: findings text, location id, findings id and a decimal SEQ, so rows
        /// from several sequences stay distinguishable to the caller.
        /// </summary>
        public IEnumerable<AssessmentFindings> GetBodyFindings(decimal patientId, decimal seq)
        {
            return database.CreateCommand(GatewayQueriesResource.GetBodyFindings)
                .AddParameter("@PRID", DbType.Int32, patientId)
                .AddParameter("@SEQ", DbType.Int32, seq)
                .AsResult(r => new AssessmentFindings()
                {
                    Findings = r.GetValue<string>(0),
                    LocationId = r.GetValue<object>(1),
                    FindingsId = r.GetValue<object>(2),
                    Seq = r.GetValue<decimal>(3)
                }).ToList();
        }


        /// <summary>
        /// Column 3 is not read. The FieldCount test reads the custom id from column 4 only when
        /// the result has more than four columns, while Seq is always taken from column 5.
        /// </summary>
        public IEnumerable<FilteredLookupValue> GetBodyAssessments(decimal patientId, decimal seq)
        {
            return database.CreateCommand(GatewayQueriesResource.GetBodyAssessments)
                .AddParameter("@PRID", DbType.Int32, patientId)
                .AddParameter("@SEQ", DbType.Int32, seq)
                .AsResult(r => new FilteredLookupValue()
                {
                    Display = r.GetValue<object>(0).ToString(),
                    Value = r.GetValue<object>(1),
                    Criteria = r.GetValue<object>(2),
                    CustomIdCmdFac = r.FieldCount > 4 ? r.GetValue<decimal?>(4): default(decimal?),
                    Seq = r.GetValue<decimal>(5)
                }).ToList();
        }

        /// <summary>
        /// Rows come back flagged Present = 1 and NotPresent = 0, the opposite of the flags set by
        /// GetPertinentSkinAssessments. Unlike the body queries, this one has no SEQ filter.
        /// </summary>
        public IEnumerable<FilteredLookupValue> GetSkinAssessments(decimal patientId)
        {
            return database.CreateCommand(GatewayQueriesResource.GetSkinAssessments)
                .AddParameter("@PRID", DbType.Int32, patientId)
                .AsResult(r => new FilteredLookupValue()
                {
                    Display = r.GetValue<object>(0).ToString(),
                    Value = r.GetValue<object>(1),
                    Criteria = r.GetValue<object>(2),
                    Present = 1,
                    NotPresent = 0
                }).ToList();
        }


        /// <summary>
        /// Runs the same GetSkinAssessments query but maps into MultiSelectionTable. Column 1 must
        /// convert to decimal for Id, whereas the FilteredLookupValue version keeps it as an
        /// object.
        /// </summary>
        public List<MultiSelectionTable> GetSkinAssessmentsMultiSelectionTable(decimal patientId)
        {
            return database.CreateCommand(GatewayQueriesResource.GetSkinAssessments)
                .AddParameter("@PRID", DbType.Int32, patientId)
                .AsResult(r => new MultiSelectionTable()
                {
                    Name = r.GetValue<object>(0).ToString(),
                    Id = r.GetValue<decimal>(1),
                    Present = 1,
                    NotPresent = 0
                }).ToList();
        }

        /// <summary>
        /// Same shape as GetSkinAssessments, but each row is flagged NotPresent = 1 and Present =
        /// 0.
        /// </summary>
        public IEnumerable<FilteredLookupValue> GetPertinentSkinAssessments(decimal patientId)
        {
            return database.CreateCommand(GatewayQueriesResource.GetPertinentSkinAssessments)
                .AddParameter("@PRID", DbType.Int32, patientId)
                .AsResult(r => new FilteredLookupValue()
                {
                    Display = r.GetValue<object>(0).ToString(),
                    Value = r.GetValue<object>(1),
                    Criteria = r.GetValue<object>(2),
                    NotPresent = 1,
                    Present = 0
                }).ToList();
        }

        /// <summary>
        /// Mirrors GetSkinAssessmentsMultiSelectionTable against the pertinent query, with the
        /// Present and NotPresent flags flipped.
        /// </summary>
        public List<MultiSelectionTable> GetPertinentSkinAssessmentsMultiSelectionTable(decimal patientId)
        {
            return database.CreateCommand(GatewayQueriesResource.GetPertinentSkinAssessments)
                .AddParameter("@PRID", DbType.Int32, patientId)
                .AsResult(r => new MultiSelectionTable()
                {
                    Name = r.GetValue<object>(0).ToString(),
                    Id = r.GetValue<decimal>(1),
                    NotPresent = 1,
                    Present = 0
                }).ToList();
        }

        /// <summary>
        /// Maps display, value and criteria like the skin reads and flags every row Present = 1,
        /// NotPresent = 0.
        /// </summary>
        public IEnumerable<FilteredLookupValue> GetExtremitiesAssessments(decimal patientId)
        {
            return database.CreateCommand(GatewayQueriesResource.GetExtremitiesAssessments)
                .AddParameter("@PRID", DbType.Int32, patientId)
                .AsResult(r => new FilteredLookupValue()
                {
                    Display = r.GetValue<object>(0).ToString(),
                    Value = r.GetValue<object>(1),
                    Criteria = r.GetValue<object>(2),
                    Present = 1,
                    NotPresent = 0
                }).ToList();
        }


        /// <summary>
        /// Pertinent counterpart of GetExtremitiesAssessments; the only mapping difference is the
        /// flipped Present and NotPresent flags.
        /// </summary>
        public IEnumerable<FilteredLookupValue> GetPertinentExtremitiesAssessments(decimal patientId)
        {
            return database.CreateCommand(GatewayQueriesResource.GetPertinentExtremitiesAssessments)
                .AddParameter("@PRID", DbType.Int32, patientId)
                .AsResult(r => new FilteredLookupValue()
                {
                    Display = r.GetValue<object>(0).ToString(),
                    Value = r.GetValue<object>(1),
                    Criteria = r.GetValue<object>(2),
                    NotPresent = 1,
                    Present = 0
                }).ToList();
        }


        /// <summary>
        /// Uses the same column layout as GetBodyAssessments, with the custom id guarded by
        /// FieldCount and Seq taken from column 5, but flags every row NotPresent = 1, Present = 0.
        /// </summary>
        public IEnumerable<FilteredLookupValue> GetPertinentBodyAssessments(decimal patientId, decimal seq)
        {
            return database.CreateCommand(GatewayQueriesResource.GetPertinentBodyAssessments)
                .AddParameter("@PRID", DbType.Int32, patientId)
                .AddParameter("@SEQ", DbType.Int32, seq)
                .AsResult(r => new FilteredLookupValue()
                {
                    Display = r.GetValue<object>(0).ToString(),
                    Value = r.GetValue<object>(1),
                    Criteria = r.GetValue<object>(2),
                    CustomIdCmdFac = r.FieldCount > 4 ? r.GetValue<decimal?>(4) : default(decimal?),
                    NotPresent = 1,
                    Present = 0,
                    Seq = r.GetValue<decimal>(5)
                }).ToList();
        }


        /// <summary>
        /// Column 0 is checked with IsDBNull first, so a missing assessment time becomes null
        /// instead of a read error. Columns 1 to 5 stay untyped objects, and columns 6 to 8 must
        /// convert to decimal.
        /// </summary>
        public IEnumerable<InjuryAssessment> GetInjuryAssessments(decimal patientId, decimal seq)
        {
            return database.CreateCommand(GatewayQueriesResource.GetInjuryAssessments)
                .AddParameter("@PRID", DbType.Int32, patientId)
                .AddParameter("@SEQ", DbType.Int32, seq)
                .AsResult(r => new InjuryAssessment()
                {
                    AssessmentDateTime = r.IsDBNull(0) ? null : (System.DateTime?) r.GetDateTime(0),
                    Area = r.GetValue<object>(1),
                    Subarea = r.GetValue<object>(2),
                    Assessments = r.GetValue<object>(3),
                    Burns = r.GetValue<object>(4),
                    Findings = r.GetValue<object>(5),
                    LocationId = r.GetValue<decimal>(6),
                    PRID = r.GetValue<decimal>(7),
                    Seq = r.GetValue<decimal>(8)
                }).ToList();
        }


        /// <summary>
        /// Uses exactly the mapping of GetInjuryAssessments, only against the pertinent query, so a
        /// column change to one usually needs the same change in the other.
        /// </summary>
        public IEnumerable<InjuryAssessment> GetPertinentInjuryAssessments(decimal patientId, decimal seq)
        {
            return database.CreateCommand(GatewayQueriesResource.GetPertinentInjuryAssessments)
                .AddParameter("@PRID", DbType.Int32, patientId)
                .AddParameter("@SEQ", DbType.Int32, seq)
                .AsResult(r => new InjuryAssessment()
                {
                    AssessmentDateTime = r.IsDBNull(0) ? null : (System.DateTime?)r.GetDateTime(0),
                    Area = r.GetValue<object>(1),
                    Subarea = r.GetValue<object>(2),
                    Assessments = r.GetValue<object>(3),
                    Burns = r.GetValue<object>(4),
                    Findings = r.GetValue<object>(5),
                    LocationId = r.GetValue<decimal>(6),
                    PRID = r.GetValue<decimal>(7),
                    Seq = r.GetValue<decimal>(8)
                }).ToList();
        }


        /// <summary>
        /// Narrows to a single location. Columns 6 and 7 are skipped, so LocationId and PRID keep
        /// their default values, and Seq is read from column 8 as int rather than decimal.
        /// </summary>
        public IEnumerable<InjuryAssessment> GetInjuryAssessmentDetails(decimal patientId, decimal locationId, decimal seq)
        {
            return database.CreateCommand(GatewayQueriesResource.GetInjuryAssessmentDetails)
                .AddParameter("@PRID", DbType.Int32, patientId)
                .AddParameter("@LOCATION_ID", DbType.Int32, locationId)
                .AddParameter("@SEQ", DbType.Int32, seq)
                .AsResult(r => new InjuryAssessment()
                {
                    AssessmentDateTime = r.IsDBNull(0) ? null : (System.DateTime?)r.GetDateTime(0),
                    Area = r.GetValue<object>(1),
                    Subarea = r.GetValue<object>(2),
                    Assessments = r.GetValue<object>(3),
                    Burns = r.GetValue<object>(4),
                    Findings = r.GetValue<object>(5),
                    Seq = r.GetValue<int>(8)
                }).ToList();
        }


        /// <summary>
        /// Here columns 6 and 7 fill Present and NotPresent from the row itself instead of fixed
        /// constants. LocationId, PRID and Seq are not set at all.
        /// </summary>
        public IEnumerable<InjuryAssessment> GetPertinentInjuryAssessmentDetails(decimal patientId, decimal locationId, decimal seq)
        {
            return database.CreateCommand(GatewayQueriesResource.GetPertinentInjuryAssessmentDetails)
                .AddParameter("@PRID", DbType.Int32, patientId)
                .AddParameter("@LOCATION_ID", DbType.Int32, locationId)
                .AddParameter("@SEQ", DbType.Int32, seq)
                .AsResult(r => new InjuryAssessment()
                {
                    AssessmentDateTime = r.IsDBNull(0) ? null : (System.DateTime?)r.GetDateTime(0),
                    Area = r.GetValue<object>(1),
                    Subarea = r.GetValue<object>(2),
                    Assessments = r.GetValue<object>(3),
                    Burns = r.GetValue<object>(4),
                    Findings = r.GetValue<object>(5),
                    Present = r.GetValue<object>(6),
                    NotPresent = r.GetValue<object>(7)
                }).ToList();
        }


        /// <summary>
        /// Filters by SEQ only, across all locations. It expects thirteen columns: 0 to 7 as in the
        /// per-location pertinent read, then location id, PRID and Seq (both read as int), exam
        /// value and facility id.
        /// </summary>
        public IEnumerable<InjuryAssessment> GetPertinentInjuryAssessmentDetailsBySeq(decimal patientId, decimal seq)
        {
            return database.CreateCommand(GatewayQueriesResource.GetPertinentInjuryAssessmentDetailsBySeq)
                .AddParameter("@PRID", DbType.Int32, patientId)
                .AddParameter("@SEQ", DbType.Int32, seq)
                .AsResult(r => new InjuryAssessment()
                {
                    AssessmentDateTime = r.IsDBNull(0) ? null : (System.DateTime?)r.GetDateTime(0),
                    Area = r.GetValue<object>(1),
                    Subarea = r.GetValue<object>(2),
                    Assessments = r.GetValue<object>(3),
                    Burns = r.GetValue<object>(4),
                    Findings = r.GetValue<object>(5),
                    Present = r.GetValue<object>(6),
                    NotPresent = r.GetValue<object>(7),

                    LocationId = r.GetValue<decimal>(8),
                    PRID = r.GetValue<int>(9),
                    Seq = r.GetValue<int>(10),
                    ExamValue = r.GetValue<decimal>(11),
                    CmdFacId = r.GetValue<decimal>(12)
                }).ToList();
        }


        /// <summary>
        /// Matches the pertinent BySeq read without the Present and NotPresent columns. Every later
        /// ordinal therefore shifts down by two, for example Seq at 8 instead of 10.
        /// </summary>
        public IEnumerable<InjuryAssessment> GetInjuryAssessmentDetailsBySeq(decimal patientId, decimal seq)
        {
            return database.CreateCommand(GatewayQueriesResource.GetInjuryAssessmentDetailsBySeq)
                .AddParameter("@PRID", DbType.Int32, patientId)
                .AddParameter("@SEQ", DbType.Int32, seq)
                .AsResult(r => new InjuryAssessment()
                {
                    AssessmentDateTime = r.IsDBNull(0) ? null : (System.DateTime?)r.GetDateTime(0),
                    Area = r.GetValue<object>(1),
                    Subarea = r.GetValue<object>(2),
                    Assessments = r.GetValue<object>(3),
                    Burns = r.GetValue<object>(4),
                    Findings = r.GetValue<object>(5),

                    LocationId = r.GetValue<decimal>(6),
                    PRID = r.GetValue<int>(7),
                    Seq = r.GetValue<int>(8),
                    ExamValue = r.GetValue<decimal>(9),
                    CmdFacId = r.GetValue<decimal>(10)
                }).ToList();
        }


        /// <summary>
        /// Removes injury rows for the chart across all SEQ values. A false result means only that
        /// no row matched, not that the command failed.
        /// </summary>
        public bool DeleteInjuryAssessment(decimal? patientId)
        {
            return database.CreateCommand("DELETE FROM PR_INJURY_ASSESSMENT WHERE PRID = @PRID")
                           .AddParameter("@PRID", DbType.Int32, patientId)
                           .AsNonQuery() > 0;
        }

        /// <summary>
        /// Clears PR_EXAM for every SEQ of the chart; the overload that takes seq limits the delete
        /// to one sequence.
        /// </summary>
        public bool DeleteBodyAssessments(decimal? patientId)
        {
            return database.CreateCommand("DELETE FROM PR_EXAM WHERE PRID = @PRID")
                           .AddParameter("@PRID", DbType.Int32, patientId)
                           .AsNonQuery() > 0;
        }

        /// <summary>
        /// Works on PR_EXAM_NEGATIVE, the table paired with PR_EXAM for pertinent entries, and
        /// clears all of its SEQ values for the chart.
        /// </summary>
        public bool DeletePertinentBodyAssessments(decimal? prid)
        {
            return database.CreateCommand("DELETE FROM PR_EXAM_NEGATIVE WHERE PRID = @PRID")
                           .AddParameter("@PRID", DbType.Int32, prid)
                           .AsNonQuery() > 0;
        }


        /// <summary>
        /// Deletes only the rows for this one sequence, leaving other SEQ values of the same chart
        /// in place.
        /// </summary>
        public bool DeleteBodyAssessments(decimal? patientId, decimal seq)
        {
            return database.CreateCommand("DELETE FROM PR_EXAM WHERE PRID = @PRID AND SEQ = @SEQ")
                           .AddParameter("@PRID", DbType.Int32, patientId)
                           .AddParameter("@SEQ", DbType.Int32, seq)
                           .AsNonQuery() > 0;
        }


        /// <summary>
        /// Limits the delete to one SEQ in PR_EXAM_NEGATIVE, matching the scoped PR_EXAM delete
        /// above.
        /// </summary>
        public bool DeletePertinentBodyAssessments(decimal? patientId, decimal seq)
        {
            return database.CreateCommand("DELETE FROM PR_EXAM_NEGATIVE WHERE PRID = @PRID AND SEQ = @SEQ")
                           .AddParameter("@PRID", DbType.Int32, patientId)
                           .AddParameter("@SEQ", DbType.Int32, seq)
                           .AsNonQuery() > 0;
        }

        /// <summary>
        /// Clears PR_EXAM_DRAWING for the chart. There is no SEQ overload, so drawings for every
        /// sequence go together.
        /// </summary>
        public bool DeleteBodyAnnotations(decimal? patientId)
        {
            return database.CreateCommand("DELETE FROM PR_EXAM_DRAWING WHERE PRID = @PRID")
                           .AddParameter("@PRID", DbType.Int32, patientId)
                           .AsNonQuery() > 0;
        }

        /// <summary>
        /// Clears PR_EXAM_FINDINGS across all sequences for the chart.
        /// </summary>
        public bool DeleteBodyFindings(decimal? patientId)
        {
            return database.CreateCommand("DELETE FROM PR_EXAM_FINDINGS WHERE PRID = @PRID")
                           .AddParameter("@PRID", DbType.Int32, patientId)
                           .AsNonQuery() > 0;
        }


        /// <summary>
        /// Scoped variant that keeps findings belonging to other SEQ values.
        /// </summary>
        public bool DeleteBodyFindings(decimal? patientId, decimal seq)
        {
            return database.CreateCommand("DELETE FROM PR_EXAM_FINDINGS WHERE PRID = @PRID AND SEQ = @SEQ")
                           .AddParameter("@PRID", DbType.Int32, patientId)
                           .AddParameter("@SEQ", DbType.Int32, seq)
                           .AsNonQuery() > 0;
        }


        /// <summary>
        /// Runs the three deletes in a fixed order, and each runs whatever the earlier ones
        /// returned. The non-short-circuit &amp; then yields true only if every table lost at least
        /// one row. For example, 2 burns, 0 annotations and 1 exam burn give false even though 3
        /// rows were removed.
        /// </summary>
        public bool DeleteBurnAssessments(decimal? patientId)
        {
            var burnResponse = database.CreateCommand("DELETE FROM PR_BURNS WHERE PRID = @PRID")
                           .AddParameter("@PRID", DbType.Int32, patientId)
                           .AsNonQuery() > 0;
            var annotationResponse = database.CreateCommand("DELETE FROM PR_BURNS_ANNOTATION WHERE PRID = @PRID")
                           .AddParameter("@PRID", DbType.Int32, patientId)
                           .AsNonQuery() > 0;


            var examBurnResponse = database.CreateCommand("DELETE FROM PR_EXAM_BURNS WHERE PRID = @PRID")
                           .AddParameter("@PRID", DbType.Int32, patientId)
                           .AsNonQuery() > 0;

            return burnResponse & annotationResponse & examBurnResponse;
        }


        /// <summary>
        /// Touches only PR_EXAM_BURNS, unlike DeleteBurnAssessments, which also clears PR_BURNS and
        /// PR_BURNS_ANNOTATION.
        /// </summary>
        public bool DeleteBurnExaminationDetails(decimal? patientId)
        {
            return database.CreateCommand("DELETE FROM PR_EXAM_BURNS WHERE PRID = @PRID")
                           .AddParameter("@PRID", DbType.Int32, patientId)
                           .AsNonQuery() > 0;
        }


        /// <summary>
        /// Matches locationId against the NEMSIS_EXAM_AREA column, so only that area's burn exam
        /// rows for the chart are removed.
        /// </summary>
        public bool DeleteBurnExaminationDetails(decimal? patientId, decimal? locationId)
        {
            return database.CreateCommand("DELETE FROM PR_EXAM_BURNS WHERE PRID = @PRID AND NEMSIS_EXAM_AREA = @LOCATION_ID")
                           .AddParameter("@PRID", DbType.Int32, patientId)
                           .AddParameter("@LOCATION_ID", DbType.Int32, locationId)
                           .AsNonQuery() > 0;
        }

        /// <summary>
        /// Clears every annotation type for the chart. The overload with a type string removes a
        /// single type.
        /// </summary>
        public bool DeleteBurnAnnotations(decimal? patientId)
        {
            return database.CreateCommand("DELETE FROM PR_BURNS_ANNOTATION WHERE PRID = @PRID")
                           .AddParameter("@PRID", DbType.Int32, patientId)
                           .AsNonQuery() > 0;
        }


        /// <summary>
        /// The type is bound as a String parameter and must equal the stored TYPE value exactly for
        /// rows to match.
        /// </summary>
        public bool DeleteBurnAnnotations(decimal? patientId, string type)
        {
            return database.CreateCommand("DELETE FROM PR_BURNS_ANNOTATION WHERE PRID = @PRID AND TYPE = @TYPE")
                           .AddParameter("@PRID", DbType.Int32, patientId)
                           .AddParameter("@TYPE", DbType.String, type)
                           .AsNonQuery() > 0;
        }


        /// <summary>
        /// Clears PR_BURNS alone; annotations and exam burn rows are left untouched.
        /// </summary>
        public bool DeleteBurns(decimal? patientId)
        {
            return database.CreateCommand("DELETE FROM PR_BURNS WHERE PRID = @PRID")
                           .AddParameter("@PRID", DbType.Int32, patientId)
                           .AsNonQuery() > 0;
        }

        /// <summary>
        /// Executes caller-supplied SQL text with no parameters bound. Column 0 must be a string
        /// for Display, and column 1 becomes Value; the result is an array rather than a list.
        /// </summary>
        public IEnumerable<LookupValue> GetLookup(string query)
        {
            return
               database.CreateCommand(query)
                   .AsResult(
                       r =>
                       new LookupValue { Display = r.GetValue<string>(0), Value = r.GetValue(1) }).ToArray();
        }

        /// <summary>
        /// Returns the highest SEQ found in any of the three exam tables, not a row count. For
        /// example, maxima of 3 in PR_EXAM, 5 in findings and 2 in PR_EXAM_NEGATIVE give 5. The
        /// union drops duplicate maxima, which cannot change the outer max.
        /// </summary>
        public int GetTotalAssessments(decimal patientId)
        {
            return database.CreateCommand("select max(SEQ) from (select max(seq) as SEQ from pr_exam where prid = @PRID union select max(seq) as SEQ from PR_EXAM_FINDINGS where prid = @PRID union select max(seq) as SEQ from PR_EXAM_NEGATIVE where prid = @PRID)")
                .AddParameter("@PRID", DbType.Int32, patientId)
                .AsScalar<int>();
        }
    }
}
