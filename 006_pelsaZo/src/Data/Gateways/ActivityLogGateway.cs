/*
 * Reads a patient's activity log, deletes single activities, and handles form signatures, all
 * through one IDatabase. Almost every command text comes from GatewayQueriesResource; two inline
 * SQL texts are used only to clean up the first/last vitals rows. Reading maps each activity row
 * into vitals, advanced-vital and procedure parts, runs two extra queries per row, builds field
 * labels from static tables keyed by procedure name and field, and sorts the result by display
 * time. DeleteActivity runs a fixed sequence of deletes, some chosen by procedure name, then
 * removes the shared rows; the first/last vitals cleanup has to come after the vitals row is gone.
 * The remaining methods each run one command per call, except the three-argument DeleteSignature,
 * which runs two.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using pelsaZo.Application;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Data;
using System.Linq;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using telviRo.Data.Gateways;

namespace pelsaZo.Data.Gateways
{
    /// <summary>
    /// Holds no state beyond the injected database, so one instance can serve any number of
    /// patients. The static label tables below are shared by every instance and are only read after
    /// type initialization.
    /// </summary>
    class ActivityLogGateway : IActivityLogGateway
    {
        /// <summary>
        /// Every command in this class, reads and deletes alike, is created from this single
        /// connection abstraction.
        /// </summary>
        private IDatabase database;

        /// <summary>
        /// Stores the database as given; each public method builds its commands from it on demand.
        /// </summary>
        public ActivityLogGateway(IDatabase database)
        {
            this.database = database;
        }

        /// <summary>
        /// Maps each row of the GetActivities query into an Activity whose BasicVital,
        /// AdvancedVital and Procedure parts all take their identifiers from columns 0–2. For every
        /// row, two further commands run (qualifier and ECG method strings), so N rows cost 2N+1
        /// commands. Procedure field labels come from GetLabel, with column 16 as the procedure
        /// name and column 21 (Field3Value) as the action, and then get ":" appended, so a field
        /// with no label reads ":". Crew is column 30, a space, then column 29, trimmed; a null
        /// part concatenates as empty and Trim drops the spare space.
        /// </summary>
        public Activity[] GetAllActivities(decimal patientId)
        {
            // The tracer is disposed when the block exits, including on an exception. DisplayTime
            // is formatted and parsed with the current culture, whose date separator replaces '/'
            // in both directions, so the round trip matches. Times are kept only to the minute,
            // and OrderBy is a stable sort, so activities within the same minute keep the query's
            // row order. ToArray materializes every row, and its per-row queries, inside the
            // tracer scope.
            using (var tracer = new Tracer("ActivityLogGateway-GetAllActivities"))
            {
                // The sort parses the formatted "MM/dd/yyyy HH:mm" string back to a DateTime, so
                // activities are ordered by time. Rows with a null time get an
                // empty string and sort first.
                return database.CreateCommand(GatewayQueriesResource.GetActivities)
                          .AddParameter("@PRID", DbType.Int32, patientId)
                          .AsResult(d => new Activity
                          {
                              PRId = d.GetValue<decimal>(1),
                              EventId = d.GetValue<decimal>(2),
                              BasicVital = new BasicVital
                              {
                                  VitalsId = d.GetValue<long>(0),
                                  PRId = d.GetValue<decimal>(1),
                                  EventId = d.GetValue<decimal>(2),
                                  DisplayTime = d.IsDBNull(3) ? string.Empty : d.GetDateTime(3).ToString("MM/dd/yyyy HH:mm"),
                                  HeartRate = d.GetValue<string>(4),
                                  BloodPressureSystolic = d.GetValue<string>(5),
                                  BloodPressureDiastolic = d.GetValue<string>(6),
                                  SAO2 = d.GetValue<string>(7),
                                  Respiration = d.GetValue<string>(8),
                                  EffortString = d.GetValue<string>(9),
                                  GCSM = d.GetValue<decimal>(10),
                                  GCSV = d.GetValue<decimal>(11),
                                  GCSE = d.GetValue<decimal>(12),
                                  Pain = d.GetValue<decimal?>(13),
                                  Comments = GetVitalsComment(d.GetValue<string>(14) != null ? d.GetValue<string>(14) : "",
                                                                 d.GetValue<string>(17) != null ? d.GetValue<string>(17) : "",
                                                                 d.GetValue<string>(34) != null ? d.GetValue<string>(34) : "",
                                                                 d.GetValue<string>(35) != null ? d.GetValue<string>(35) : ""),
                                  QualifierString = GetQualififerString(d.GetValue<decimal>(1), d.GetValue<decimal>(2)),
                                  Score = GetGcsScore(d.GetValue<decimal?>(10), d.GetValue<decimal?>(11), d.GetValue<decimal?>(12)),
                                  ECGMethodString = GetECGMethodString(d.GetValue<decimal>(1), d.GetValue<decimal>(2)),
                                  MAP = d.GetValue<decimal?>(33)
                              },
                              AdvancedVital = new AdvancedVital
                              {
                                  VitalsId = (int)d.GetValue<long>(0),
                                  PRId = d.GetValue<decimal>(1),
                                  EventId = d.GetValue<decimal>(2),
                                  CO2ET = d.GetValue<string>(15)
                              },
                              Procedure = new Procedure
                              {
                                  VitalsId = (int)d.GetValue<long>(0),
                                  PRId = d.GetValue<decimal>(1),
                                  EventId = d.GetValue<decimal>(2),
                                  Name = d.GetValue<string>(16),
                                  DispName = d.GetValue<string>(16),  //Report - Also to ensure Cardiac's DispName to display properly
                                  Seq = d.GetValue<decimal>(36),     // Integrate Critical Care -->seq
                                  Attempts = d.GetValue<string>(18),
                                  AttemptsLabel = GetLabelExtra("Attempts", d.GetValue<string>(18)) + ":",
                                  Field1Value = d.GetValue<string>(19),
                                  Field1Label = GetLabel(d.GetValue<string>(16), "FIELD1", d.GetValue<string>(21)) + ":",
                                  Field2Value = d.GetValue<string>(20),
                                  Field2Label = GetLabel(d.GetValue<string>(16), "FIELD2", d.GetValue<string>(21)) + ":",
                                  Field3Value = d.GetValue<string>(21),
                                  Field3Label = GetLabel(d.GetValue<string>(16), "FIELD3", d.GetValue<string>(21)) + ":",
                                  Field4Value = d.GetValue<string>(22),
                                  Field4Label = GetLabel(d.GetValue<string>(16), "FIELD4", d.GetValue<string>(21)) + ":",
                                  Field5Value = d.GetValue<string>(23),
                                  Field5Label = GetLabel(d.GetValue<string>(16), "FIELD5", d.GetValue<string>(21)) + ":",
                                  Field6Value = d.GetValue<string>(24),
                                  Field6Label = GetLabel(d.GetValue<string>(16), "FIELD6", d.GetValue<string>(21)) + ":",
                                  Field7Value = d.GetValue<string>(25),
                                  Field7Label = GetLabel(d.GetValue<string>(16), "FIELD7", d.GetValue<string>(21)) + ":",
                                  Field8Value = d.GetValue<string>(26),
                                  Field8Label = GetLabel(d.GetValue<string>(16), "FIELD8", d.GetValue<string>(21)) + ":",
                                  Response = d.GetValue<string>(27),
                                  Successful = d.GetValue<string>(28),
                                  SuccessfulLabel = GetLabelExtra("Successful", d.GetValue<string>(28)) + ":",
                                  Crew = (d.GetValue<string>(30) + " " + d.GetValue<string>(29)).Trim()
                              },
                              Time = d.GetValue<DateTime>(31)
                          }).OrderBy(o => string.IsNullOrEmpty(o.BasicVital.DisplayTime) ? DateTime.MinValue : DateTime.ParseExact(o.BasicVital.DisplayTime, "MM/dd/yyyy HH:mm", CultureInfo.CurrentCulture)).ToArray();
            }

        }

        //This method will return the datatable with procedures
        public DataTable GetPertinentProcedure(decimal? patientId, decimal eventId)
        {
            // Returns the raw DataTable instead of mapped objects, so callers read columns by the
            // names the GetPertinentNegativeProcedure query gives them. A null patientId is handed
            // to the @PRID parameter as is.
            return this.database.CreateCommand(GatewayQueriesResource.GetPertinentNegativeProcedure)
                .AddParameter("@PRID", DbType.Int32, patientId)
                .AddParameter("@EVENTID", DbType.Int32, eventId)
                .AsDataTable();
        }

        /// <summary>
        /// Builds one comment text from four parts. Vital and procedure comments are joined by a
        /// space, and the pain scale and pain quality comments each follow a "\n\r" break. Callers
        /// pass "" in place of null columns.
        /// </summary>
        private string GetVitalsComment(string vitalComments, string ProcedureComment, string PainScaleComment, string PainQualityComment)
        {
            // The builder gets a single Append, so it only collects the concatenated text.
            StringBuilder sb = new StringBuilder();
            // Each part is trimmed before joining. With vital "a", procedure "", scale "" and
            // quality "q", the text is "a \n\r\n\rq": the inner breaks stay even when a part is
            // empty.
            sb.Append(vitalComments.ToSafeString().Trim() + " " + ProcedureComment.ToSafeString().Trim() + "\n\r" + PainScaleComment.ToSafeString().Trim() + "\n\r" + PainQualityComment.ToSafeString().Trim());
            // The final Trim removes whitespace, including the \r and \n breaks, at both ends.
            // Four empty parts give " \n\r\n\r", which trims to "". Only "5" in the pain scale
            // gives " \n\r5\n\r", which trims to "5".
            return sb.ToSafeString().Trim();
        }

        /// <summary>
        /// Called once per activity row from GetAllActivities. It returns every first-column string
        /// the GetQualififerString query yields for this PRID and event, joined by the Join
        /// extension with ",\n" as separator.
        /// </summary>
        private string GetQualififerString(decimal? prid, decimal? eventId)
        {
            // ToList reads all rows before joining, so the reader is finished before the string is
            // built.
            return this.database.CreateCommand(GatewayQueriesResource.GetQualififerString)
                 .AddParameter("@PRID", DbType.Int32, prid)
                .AddParameter("@EVENTID", DbType.Int32, eventId)
                .AsResult(r => r.GetValue<string>(0)).ToList().Join(",\n");
        }

        /// <summary>
        /// Same pattern as GetQualififerString with the GetECGMethodString query: one command per
        /// activity row, and the strings are joined with ",\n".
        /// </summary>
        private string GetECGMethodString(decimal? prid, decimal? eventId)
        {
            return this.database.CreateCommand(GatewayQueriesResource.GetECGMethodString)
                 .AddParameter("@PRID", DbType.Int32, prid)
                .AddParameter("@EVENTID", DbType.Int32, eventId)
                .AsResult(r => r.GetValue<string>(0)).ToList().Join(",\n");
        }

        /// <summary>
        /// Returns the sum of the three components, or null. GetAllActivities passes columns 10, 11
        /// and 12 (GCSM, GCSV, GCSE) in that order. Only the sum is returned, so which argument
        /// holds which component does not change the result.
        /// </summary>
        private decimal? GetGcsScore(decimal? gcsE, decimal? gcsV, decimal? gcsW)
        {
            // These start at 0, and TryParse also writes 0 on failure, so an unparsable component
            // ends up as 0.
            int eScore = 0;
            int vScore = 0;
            int mScore = 0;
            // Each decimal is turned into text and parsed as an integer. A value whose text is not
            // a plain integer fails to parse and leaves its score at 0.
            Int32.TryParse(gcsE.ToSafeString(), out eScore);
            Int32.TryParse(gcsV.ToSafeString(), out vScore);
            Int32.TryParse(gcsW.ToSafeString(), out mScore);

            // All three must be non-zero. With E=4, V=5 and M=6 the result is 15; with any
            // component zero or unparsable the method returns null instead of a partial sum.
            if (eScore != 0 && vScore != 0 && mScore != 0)
            {
                if (!String.IsNullOrEmpty(gcsE.ToSafeString()) || !String.IsNullOrEmpty(gcsV.ToSafeString()) || !String.IsNullOrEmpty(gcsW.ToSafeString()))
                {
                    // The int sum is converted to a nullable decimal so it fits the Score
                    // property.
                    return (eScore + vScore + mScore).GetNullableDecimal();
                }
            }

            // Reached whenever any component is zero, null or not parsable as an integer.
            return null;
        }

        /// <summary>
        /// Returns the label only when the paired value is non-empty, otherwise "".
        /// GetAllActivities uses it for "Attempts" and "Successful" and appends ":", so attempts
        /// "2" gives "Attempts:" and a null or empty value gives ":".
        /// </summary>
        public static string GetLabelExtra(string label, string condition)
        {
            // Both null and "" count as no value.
            if (string.IsNullOrEmpty(condition))
            {
                return string.Empty;
            }
            return label;
        }

        /// <summary>
        /// Removes one activity for its PRID and event. First come the deletes chosen by procedure
        /// name, then the rows every activity shares: vitals, first/last vitals, procedure, pain
        /// quality, pain scale, labs and rhythm. The return value reflects only the last command:
        /// true when at least one rhythm row was deleted. The results of every earlier step are
        /// discarded.
        /// </summary>
        public bool DeleteActivity(Activity activityDetails)
        {
            // The tracer scope covers the whole delete sequence and is disposed even if a command
            // throws partway.
            using (var tracer = new Tracer("ActivityLogGateway-DeleteActivity"))
            {
                // Each helper compares Procedure.Name to a constant with case-sensitive ==, and
                // more than one can match. An Intubation activity runs the complication, airway
                // complication, airway failure and intubation deletes. An Operations activity runs
                // both the safety-brief and the JC time-out deletes.
                DeleteComplications(activityDetails);
                DeleteAirwayComplications(activityDetails);
                DeleteAirwayFailure(activityDetails);
                DeleteFetalAssessment(activityDetails);
                DeleteIntubation(activityDetails);
                DeleteRegistryCandidate(activityDetails);
                DeleteImmobilization(activityDetails);
                DeleteVentilators(activityDetails);
                DeleteWoundCare(activityDetails);
                DeleteCriticalCare(activityDetails);
                DeleteSafetyBrief(activityDetails);
                DeleteJCTimeOut(activityDetails);
               DeleteBloodProduct(activityDetails);
                DeletePrNegativeMedication(activityDetails);
                DeletePrNegativeProcedure(activityDetails);

                //Delete the Basic Vitals
                database.CreateCommand(GatewayQueriesResource.DeleteActivityVitalQuery)
                        .AddParameter("@PRID", DbType.Int32, activityDetails.BasicVital.PRId)
                        .AddParameter("@EVENTID", DbType.Int32, activityDetails.BasicVital.EventId)
                        .AsNonQuery();
                // Must run after the vitals delete above: it counts the vitals still left for the
                // PRID, and run earlier it would still see the row being removed.
                DeleteVitalFirstLast(activityDetails);
                //Delete the Procedure
                database.CreateCommand(GatewayQueriesResource.DeleteActivityProcedureQuery)
                        .AddParameter("@PRID", DbType.Int32, activityDetails.BasicVital.PRId)
                        .AddParameter("@EVENTID", DbType.Int32, activityDetails.BasicVital.EventId)
                        .AsNonQuery();
                //Delete the PainQuality
                database.CreateCommand(GatewayQueriesResource.DeleteActivityPainQuality)
                        .AddParameter("@PRID", DbType.Int32, activityDetails.BasicVital.PRId)
                        .AddParameter("@EVENTID", DbType.Int32, activityDetails.BasicVital.EventId)
                        .AsNonQuery();
                //Delete the PainScale
                database.CreateCommand(GatewayQueriesResource.DeleteActivityPainScale)
                       .AddParameter("@PRID", DbType.Int32, activityDetails.BasicVital.PRId)
                       .AddParameter("@EVENTID", DbType.Int32, activityDetails.BasicVital.EventId)
                       .AsNonQuery();
                //Delete the PRLabs
                database.CreateCommand(GatewayQueriesResource.DeleteActivityPRLabs)
                       .AddParameter("@PRID", DbType.Int32, activityDetails.BasicVital.PRId)
                       .AddParameter("@EVENTID", DbType.Int32, activityDetails.BasicVital.EventId)
                       .AsNonQuery();
                //Delete Vitals Rhythms
                return database.CreateCommand(GatewayQueriesResource.DeleteVitalsRhythm)
                            .AddParameter("@PRID", DbType.Int32, activityDetails.BasicVital.PRId)
                            .AddParameter("@EVENTID", DbType.Int32, activityDetails.BasicVital.EventId)
                            .AsNonQuery() >= 1;
            }
        }

        /// <summary>
        /// Clears the first/last vitals rows only once the PRID has no vitals left. It returns true
        /// when vitals remain and nothing is attempted; it returns false only when a delete was
        /// tried and removed no rows. DeleteActivity ignores the result.
        /// </summary>
        private bool DeleteVitalFirstLast(Activity activityDetails)
        {
            bool isDeleted = true;
            // The count is taken over the whole PRID, not the event, so deleting one of several
            // activities leaves the first/last rows in place.
            if (database.CreateCommand("select count(*) from pr_Vitals where prid = @PRID" )
                        .AddParameter("@PRID", DbType.Int32, activityDetails.BasicVital.PRId).AsScalar<int>() == 0)
            {
                // Runs only when the count is 0, and removes the PRID's first/last rows for every
                // event.
                isDeleted = database.CreateCommand("delete from pr_vitals_firstlast where  prid = @PRID")
                            .AddParameter("@PRID", DbType.Int32, activityDetails.BasicVital.PRId)
                            .AsNonQuery() >= 1;
            }

                return isDeleted;
        }

        /// <summary>
        /// Each of these type-specific helpers returns false without touching the database when the
        /// procedure name does not match. When it does match, it returns whether at least one row
        /// was deleted.
        /// </summary>
        private bool DeleteWoundCare(Activity activityDetails)
        {
            // An exact, case-sensitive match; a name differing only in case skips this delete.
            if (activityDetails.Procedure.Name == StringDeclarations.WoundCare)
            {
                //Delete the Wound care activity
                return database.CreateCommand(GatewayQueriesResource.DeleteActivityWoundCareQuery)
                             .AddParameter("@PRID", DbType.Int32, activityDetails.Procedure.PRId)
                             .AddParameter("@EVENTID", DbType.Int32, activityDetails.Procedure.EventId)
                             .AsNonQuery() >= 1;
            }
            return false;
        }

        /// <summary>
        /// Keyed by the procedure's own PRId and EventId, which GetAllActivities fills from the
        /// same columns as BasicVital's.
        /// </summary>
        private bool DeleteVentilators(Activity activityDetails)
        {
            if (activityDetails.Procedure.Name == StringDeclarations.Ventilator)
            {
                return database.CreateCommand(GatewayQueriesResource.DeleteActivityVentilatorQuery)
                             .AddParameter("@PRID", DbType.Int32, activityDetails.Procedure.PRId)
                             .AddParameter("@EVENTID", DbType.Int32, activityDetails.Procedure.EventId)
                             .AsNonQuery() >= 1;
            }
            return false;
        }

        /// <summary>
        /// Same pattern: one delete, run only for the Immobilization procedure name.
        /// </summary>
        private bool DeleteImmobilization(Activity activityDetails)
        {
            if (activityDetails.Procedure.Name == StringDeclarations.Immobilization)
            {
                return database.CreateCommand(GatewayQueriesResource.DeleteActivityImmobilizationQuery)
                             .AddParameter("@PRID", DbType.Int32, activityDetails.Procedure.PRId)
                             .AddParameter("@EVENTID", DbType.Int32, activityDetails.Procedure.EventId)
                             .AsNonQuery() >= 1;
            }
            return false;
        }

        /// <summary>
        /// Registry-candidate rows are tied to the HospitalNotify procedure name, so only that
        /// activity type removes them.
        /// </summary>
        private bool DeleteRegistryCandidate(Activity activityDetails)
        {
            if (activityDetails.Procedure.Name == StringDeclarations.HospitalNotify)
            {
                return database.CreateCommand(GatewayQueriesResource.DeleteActivityRegistryCandidateQuery)
                             .AddParameter("@PRID", DbType.Int32, activityDetails.Procedure.PRId)
                             .AddParameter("@EVENTID", DbType.Int32, activityDetails.Procedure.EventId)
                             .AsNonQuery() >= 1;
            }
            return false;
        }

        /// <summary>
        /// Runs only for Intubation. DeleteAirwayComplications and DeleteAirwayFailure also match
        /// this name, so one intubation activity triggers all three.
        /// </summary>
        private bool DeleteIntubation(Activity activityDetails)
        {
            if (activityDetails.Procedure.Name == StringDeclarations.Intubation)
            {
                return database.CreateCommand(GatewayQueriesResource.DeleteActivityIntubationQuery)
                             .AddParameter("@PRID", DbType.Int32, activityDetails.Procedure.PRId)
                             .AddParameter("@EVENTID", DbType.Int32, activityDetails.Procedure.EventId)
                             .AsNonQuery() >= 1;
            }
            return false;
        }

        /// <summary>
        /// Fetal assessment rows are removed only when the procedure name is Childbirth.
        /// </summary>
        private bool DeleteFetalAssessment(Activity activityDetails)
        {
            if (activityDetails.Procedure.Name == StringDeclarations.Childbirth)
            {
                return database.CreateCommand(GatewayQueriesResource.DeleteActivityFetalAssessmentQuery)
                             .AddParameter("@PRID", DbType.Int32, activityDetails.Procedure.PRId)
                             .AddParameter("@EVENTID", DbType.Int32, activityDetails.Procedure.EventId)
                             .AsNonQuery() >= 1;
            }
            return false;
        }

        /// <summary>
        /// The complication table is shared by many procedure types, so one delete serves every
        /// name in this list.
        /// </summary>
        private bool DeleteComplications(Activity activityDetails)
        {
            // Adding a procedure type that stores complications means adding its name here as
            // well, or its complication rows stay after the activity is deleted.
            if (activityDetails.Procedure.Name == StringDeclarations.Medication
                || activityDetails.Procedure.Name == StringDeclarations.WastedMedication
                || activityDetails.Procedure.Name == StringDeclarations.Airway
                || activityDetails.Procedure.Name == StringDeclarations.Intubation
                || activityDetails.Procedure.Name == StringDeclarations.Cardiac
                || activityDetails.Procedure.Name == StringDeclarations.InitiateIV
                || activityDetails.Procedure.Name == StringDeclarations.Childbirth
                || activityDetails.Procedure.Name == StringDeclarations.Drain
                || activityDetails.Procedure.Name == StringDeclarations.Extrication
                || activityDetails.Procedure.Name == StringDeclarations.Immobilization
                || activityDetails.Procedure.Name == StringDeclarations.Rescue
                || activityDetails.Procedure.Name == StringDeclarations.Titrate
                || activityDetails.Procedure.Name == StringDeclarations.Ventilator
                || activityDetails.Procedure.Name == StringDeclarations.WoundCare
                || activityDetails.Procedure.Name == StringDeclarations.CriticalCare
                || activityDetails.Procedure.Name == StringDeclarations.Labs
                || activityDetails.Procedure.Name == StringDeclarations.BloodAdministration)
            {
                // Deletes by PRID and event, so every complication row of this activity goes in
                // one command.
                return database.CreateCommand(GatewayQueriesResource.DeleteActivityComplicationQuery)
                             .AddParameter("@PRID", DbType.Int32, activityDetails.Procedure.PRId)
                             .AddParameter("@EVENTID", DbType.Int32, activityDetails.Procedure.EventId)
                             .AsNonQuery() >= 1;
            }
            return false;
        }

        /// <summary>
        /// Airway and Intubation share the airway-complication table.
        /// </summary>
        private bool DeleteAirwayComplications(Activity activityDetails)
        {
            if (activityDetails.Procedure.Name == StringDeclarations.Airway
                || activityDetails.Procedure.Name == StringDeclarations.Intubation)
            {
                return database.CreateCommand(GatewayQueriesResource.DeleteActivityAirwayComplicationQuery)
                             .AddParameter("@PRID", DbType.Int32, activityDetails.Procedure.PRId)
                             .AddParameter("@EVENTID", DbType.Int32, activityDetails.Procedure.EventId)
                             .AsNonQuery() >= 1;
            }
            return false;
        }

        /// <summary>
        /// Same name test as DeleteAirwayComplications, against the airway-failure table.
        /// </summary>
        private bool DeleteAirwayFailure(Activity activityDetails)
        {
            if (activityDetails.Procedure.Name == StringDeclarations.Airway
                || activityDetails.Procedure.Name == StringDeclarations.Intubation)
            {
                return database.CreateCommand(GatewayQueriesResource.DeleteActivityAirwayFailureQuery)
                             .AddParameter("@PRID", DbType.Int32, activityDetails.Procedure.PRId)
                             .AddParameter("@EVENTID", DbType.Int32, activityDetails.Procedure.EventId)
                             .AsNonQuery() >= 1;
            }
            return false;
        }

        //for blood product
        private bool DeleteBloodProduct(Activity activityDetails)
        {
            // Runs only for the BloodAdministration name, which also appears in the
            // DeleteComplications list, so a blood administration activity clears both tables.
            if ((activityDetails.Procedure.Name == StringDeclarations.BloodAdministration))
            {
                return database.CreateCommand(GatewayQueriesResource.DeleteBloodProductQuery)
                             .AddParameter("@PRID", DbType.Int32, activityDetails.Procedure.PRId)
                             .AddParameter("@EVENTID", DbType.Int32, activityDetails.Procedure.EventId)
                             .AsNonQuery() >= 1;
            }
            return false;
        }

        /// <summary>
        /// Critical-care rows are matched by PRID and sequence instead of event.
        /// </summary>
        private bool DeleteCriticalCare(Activity activityDetails)
        {
            if ((activityDetails.Procedure.Name == StringDeclarations.CriticalCare))
            {
                // The sequence is Field5Value (column 23 in GetAllActivities), which the
                // critical-care label table names "Sequence". The string value is handed to an
                // Int32 parameter.
                return database.CreateCommand(GatewayQueriesResource.DeleteCriticalCareQuery)
                             .AddParameter("@PRID", DbType.Int32, activityDetails.Procedure.PRId)
                             .AddParameter("@SEQID", DbType.Int32, activityDetails.Procedure.Field5Value)
                             .AsNonQuery() >= 1;
            }
            return false;
        }

        //Pertinent Neg Meds
        private bool DeletePrNegativeMedication(Activity activityDetails)
        {
            // The pertinent-negative medication and procedure helpers share DeletePrNegativeQuery.
            // Both take the event from the Activity itself rather than from Procedure;
            // GetAllActivities fills both from column 2.
            if ((activityDetails.Procedure.Name == StringDeclarations.PertinentNegativeMedication))
            {
                return database.CreateCommand(GatewayQueriesResource.DeletePrNegativeQuery)
                             .AddParameter("@PRID", DbType.Int32, activityDetails.Procedure.PRId)
                             .AddParameter("@EVENTID", DbType.Int32, activityDetails.EventId)
                             .AsNonQuery() >= 1;
            }
            return false;
        }

        //Pertinent Neg procedures
        private bool DeletePrNegativeProcedure(Activity activityDetails)
        {
            // Same query as DeletePrNegativeMedication, chosen by the PertinentNegativeProcedure
            // name.
            if ((activityDetails.Procedure.Name == StringDeclarations.PertinentNegativeProcedure))
            {
                return database.CreateCommand(GatewayQueriesResource.DeletePrNegativeQuery)
                             .AddParameter("@PRID", DbType.Int32, activityDetails.Procedure.PRId)
                             .AddParameter("@EVENTID", DbType.Int32, activityDetails.EventId)
                             .AsNonQuery() >= 1;
            }
            return false;
        }

        private bool DeleteSafetyBrief(Activity activityDetails)
        {
            //For checking SafetyBrief, procedure name == operations because same table that is previously used to store operations record is used to store safety brief.
            if ((activityDetails.Procedure.Name == StringDeclarations.Operations))
            {
                // Matches the same Operations name as DeleteJCTimeOut, so both deletes run for one
                // operations activity.
                return database.CreateCommand(GatewayQueriesResource.DeleteSafetyBriefQuery)
                             .AddParameter("@PRID", DbType.Int32, activityDetails.Procedure.PRId)
                             .AddParameter("@EVENTID", DbType.Int32, activityDetails.Procedure.EventId)
                             .AsNonQuery() >= 1;
            }
            return false;
        }

        //Deleting JcTimeOut Procedures
        private bool DeleteJCTimeOut(Activity activityDetails)
        {
            // The condition is identical to DeleteSafetyBrief's; only the query differs.
            if ((activityDetails.Procedure.Name == StringDeclarations.Operations))
            {
                return database.CreateCommand(GatewayQueriesResource.DeleteJCTimeOutQuery)
                             .AddParameter("@PRID", DbType.Int32, activityDetails.Procedure.PRId)
                             .AddParameter("@EVENTID", DbType.Int32, activityDetails.Procedure.EventId)
                             .AsNonQuery() >= 1;
            }
            return false;
        }

        /// <summary>
        /// Each of these tables maps an upper-case "FIELDn" key to the label for one procedure
        /// type. A field missing from a table gets no label, which GetAllActivities renders as ":".
        /// Here FIELD2 and FIELD8 have no airway label.
        /// </summary>
        static Dictionary<string, string> airwayProcedureDictionary = new Dictionary<string, string>()
        {       
                    { "FIELD1", "Flow" },
                    { "FIELD3", "Action" },
                    { "FIELD4", "Pressure" },
                    { "FIELD5", "Inspiratory Pressure" },
                    { "FIELD6", "Expiratory Pressure" },
                    { "FIELD7", "Via" }   
        };

        /// <summary>
        /// Drain labels cover FIELD1 through FIELD6.
        /// </summary>
        static Dictionary<string, string> drainProcedureDictionary = new Dictionary<string, string>()
        {         
                    { "FIELD1", "Size" },
                    { "FIELD2", "Suction" },
                    { "FIELD3", "Action" },
                    { "FIELD4", "Side" },
                    { "FIELD5", "Size Unit" },
                    { "FIELD6", "Depth" }
        };

        /// <summary>
        /// Childbirth labels stop at FIELD4; FIELD5 to FIELD8 stay unlabeled.
        /// </summary>
        static Dictionary<string, string> childBirthProcedureDictionary = new Dictionary<string, string>()
        {
                    { "FIELD1", "Contractions Frequency" },
                    { "FIELD2", "Contractions Duration" },
                    { "FIELD3", "Action" },
                    { "FIELD4", "Fetal HR" }
        };

        /// <summary>
        /// Only FIELD1 and FIELD3 are labeled for hospital notify.
        /// </summary>
        static Dictionary<string, string> hospitalNotifyProcedureDictionary = new Dictionary<string, string>()
        {
                    { "FIELD1", "Alert Type" },
                    { "FIELD3", "Method" }
        };
     
        /// <summary>
        /// Intubation labels cover FIELD1 through FIELD6.
        /// </summary>
        static Dictionary<string, string> intubationProcedureDictionary = new Dictionary<string, string>()
        {
                    { "FIELD1", "Size" },
                    { "FIELD2", "Distance" },
                    { "FIELD3", "Method" },
                    { "FIELD4", "Verification" },
                    { "FIELD5", "RSI Protocol" },
                    { "FIELD6", "Secured Via" }
        };

        /// <summary>
        /// IV labels cover only the first three fields.
        /// </summary>
        static Dictionary<string, string> ivProcedureDictionary = new Dictionary<string, string>()
        {
                    { "FIELD1", "Site" },
                    { "FIELD2", "Gauge" },
                    { "FIELD3", "Type" }
        };

        /// <summary>
        /// Medical consult labels cover only the first three fields.
        /// </summary>
        static Dictionary<string, string> medicalConsultProcedureDictionary = new Dictionary<string, string>()
        {
                    { "FIELD1", "MD" },
                    { "FIELD2", "Command Facility" },
                    { "FIELD3", "Method" }
        };

        /// <summary>
        /// Shared by the medication and wasted-medication entries of procedureDictionary, so a
        /// change here affects both. FIELD4 is unlabeled.
        /// </summary>
        static Dictionary<string, string> medicationProcedureDictionary = new Dictionary<string, string>()
        {
                    { "FIELD1", "Dose/Rate" },
                    { "FIELD2", "Route" },
                    { "FIELD3", "Medication" },
                    { "FIELD5", "Lot#" },
                    { "FIELD6", "Unit" },
                    {"FIELD7", "Witness 1" },
                    {"FIELD8", "Witness 2" }
        };

        /// <summary>
        /// Labels FIELD1 and FIELD3 only.
        /// </summary>
        static Dictionary<string, string> immobilizationProcedureDictionary = new Dictionary<string, string>()
        {      
                    { "FIELD1", "Option" },
                    { "FIELD3", "Action" }
        };

        /// <summary>
        /// Rescue labels cover FIELD1 through FIELD5.
        /// </summary>
        static Dictionary<string, string> rescueProcedureDictionary = new Dictionary<string, string>()
        {        
                    { "FIELD1", "Hydraulics" },
                    { "FIELD2", "Tools" },
                    { "FIELD3", "Types" },
                    { "FIELD4", "Rehabs" },
                    { "FIELD5", "Activations" }
        };

        /// <summary>
        /// FIELD5 has no titrate label.
        /// </summary>
        static Dictionary<string, string> titrateProcedureDictionary = new Dictionary<string, string>()
        {         
                    { "FIELD1", "Medication Name" },
                    { "FIELD2", "Dose" },
                    { "FIELD3", "Route" },
                    { "FIELD4", "Medication ID" },
                    { "FIELD6", "Unit" }
        };

        /// <summary>
        /// Wound care labels only FIELD3.
        /// </summary>
        static Dictionary<string, string> woundCareProcedureDictionary = new Dictionary<string, string>()
        {
                    { "FIELD3", "Action" }
        };

        /// <summary>
        /// The ventilator's action is labeled on FIELD5, not FIELD3.
        /// </summary>
        static Dictionary<string, string> ventilatorProcedureDictionary = new Dictionary<string, string>()
        {
                    { "FIELD5", "Action" }
        };

        static Dictionary<string, string> CriticalCareProcedureDictionary = new Dictionary<string, string>()
        {
                    { "FIELD3", "Action" },
                    { "FIELD5", "Sequence" }
        };

        /// <summary>
        /// Cardiac labels depend on the action, the upper-cased Field3 value, rather than only on
        /// the field. For FIELD4, "DEFIBRILLATION" gives "Defib Type", and both pacing actions give
        /// "HR".
        /// </summary>
        static Dictionary<string, string> cardiacField4Label = new Dictionary<string, string>()
        {
                    { "DEFIBRILLATION", "Defib Type" },
                    { "INTERNAL PACING", "HR" },
                    { "EXTERNAL PACING", "HR" }
        };

        /// <summary>
        /// FIELD5 labels by cardiac action. "CPR" gives "Type"; an action not listed gives no
        /// FIELD5 label.
        /// </summary>
        static Dictionary<string, string> cardiacField5Label = new Dictionary<string, string>()
        {
                    { "12-LEAD EKG", "Lead Change" },
                    { "CARDIOVERSION", "Energy Setting" },
                    { "DEFIBRILLATION", "Energy Setting" },
                    { "INTERNAL PACING", "Energy Setting" },
                    { "CPR", "Type" },
                    { "MECHANICAL CPR", "Type" },
                    { "EXTERNAL PACING", "Energy Setting" }
        };

        /// <summary>
        /// FIELD6 labels by cardiac action. "CPR" has no entry here, unlike "MECHANICAL CPR".
        /// </summary>
        static Dictionary<string, string> cardiacField6Label = new Dictionary<string, string>()
        {
                    { "CARDIOVERSION", "Type" },
                    { "DEFIBRILLATION", "Type" },
                    { "INTERNAL PACING", "Pacing Mode" },
                    { "MECHANICAL CPR", "Compression Rate" },
                    { "EXTERNAL PACING", "Pacing Mode" }
        };

        /// <summary>
        /// Static fields are initialized in declaration order, so the three action tables must be
        /// declared above this one; declared below it, they would still be null when added here.
        /// </summary>
        static Dictionary<string, Dictionary<string, string>> cardiacLabel = new Dictionary<string, Dictionary<string, string>>()
        {
                    { "FIELD4", cardiacField4Label },
                    { "FIELD5", cardiacField5Label },
                    { "FIELD6", cardiacField6Label }
        };
        /// <summary>
        /// Operations labels only FIELD3, as "Action".
        /// </summary>
        static Dictionary<string, string> OperationProcedureDictionary = new Dictionary<string, string>()
        {
                    { "FIELD3", "Action" }
        };
        /// <summary>
        /// Keys are upper-cased procedure names, matched against procedureName.ToUpper() in
        /// GetLabel. Two entries that upper-case to the same text would make the initializer's Add
        /// throw during type initialization, leaving the whole class unusable. This table must also
        /// stay below every table it references.
        /// </summary>
        static Dictionary<string, Dictionary<string, string>> procedureDictionary = new Dictionary<string, Dictionary<string, string>>()
        {
                    { "AIRWAY", airwayProcedureDictionary },
                    { "CHILDBIRTH", childBirthProcedureDictionary },
                    { "HOSP. NOTIFY", hospitalNotifyProcedureDictionary },
                    { "INTUBATION", intubationProcedureDictionary },
                    { "INITIATE IV", ivProcedureDictionary },
                    { "MEDICAL CONSULT", medicalConsultProcedureDictionary },
                    { LookupStringDeclarations.MEDICATION, medicationProcedureDictionary },
                    { "WASTED MEDICATION", medicationProcedureDictionary },
                    { "DRAIN", drainProcedureDictionary },
                    { StringDeclarations.Immobilization.ToUpper(), immobilizationProcedureDictionary },
                    { StringDeclarations.Rescue.ToUpper(), rescueProcedureDictionary },
                    { StringDeclarations.Titrate.ToUpper(), titrateProcedureDictionary },
                    { StringDeclarations.WoundCare.ToUpper(), woundCareProcedureDictionary },
                    { StringDeclarations.Ventilator.ToUpper(), ventilatorProcedureDictionary },
                    { StringDeclarations.CriticalCare.ToUpper(), CriticalCareProcedureDictionary },
                    { StringDeclarations.Operations.ToUpper(), OperationProcedureDictionary }
        };        
        /// <summary>
        /// Get the procedure field label based on the actions
        /// </summary>
        /// <param name="procedureName"></param>
        /// <param name="fieldname"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static string GetLabel(string procedureName, string fieldname, string action)
        {
            // Empty unless one of the lookups below finds a label.
            string fieldValue = string.Empty;

            // A null or empty procedure or field name returns "" before any ToUpper call.
            if (string.IsNullOrEmpty(procedureName) || string.IsNullOrEmpty(fieldname))
            {
                return fieldValue;
            }

            // Any name containing "CARDIAC", in any case, takes this branch.
            if (procedureName.ToUpper().Contains("CARDIAC"))
            {
                // FIELD3 is labeled "Action" for every cardiac procedure, whatever the action.
                if (fieldname.ToUpper() == "FIELD3")
                {
                    fieldValue = "Action";
                }

                // Needs a non-empty action and an entry in both levels of cardiacLabel. For
                // "Cardiac", "field5" and action "cpr", the lookup is ["FIELD5"]["CPR"], giving
                // "Type". With action "CPR" and FIELD4 there is no entry, and the label stays as
                // it was.
                if (!String.IsNullOrEmpty(action) &&
                    cardiacLabel.ContainsKey(fieldname.ToUpper()) &&
                    cardiacLabel[fieldname.ToUpper()] != null &&
                    cardiacLabel[fieldname.ToUpper()].ContainsKey(action.ToUpper()))
                {
                    fieldValue = cardiacLabel[fieldname.ToUpper()][action.ToUpper()];
                }

            }

            // Checked after the cardiac branch, so a procedure found here overrides any cardiac
            // label. "drain" with "field2" gives "Suction".
            if (procedureDictionary.ContainsKey(procedureName.ToUpper()) &&
                procedureDictionary[procedureName.ToUpper()].ContainsKey(fieldname.ToUpper()))
            {
                fieldValue = procedureDictionary[procedureName.ToUpper()][fieldname.ToUpper()];
            }

            // Returns "" when nothing matched; callers add the ":" suffix themselves.
            return fieldValue;
        }

        /// <summary>
        /// Gets the signature sequece
        /// </summary>
        public decimal? GetSignatureFormSequence(decimal? prid, decimal? formId)
        {
            // The int scalar converts implicitly to decimal? for the return type.
            return database.CreateCommand(GatewayQueriesResource.GetSignatureFormSequence)
                             .AddParameter("@PRID", DbType.Int32, prid)
                             .AddParameter("@FORMID", DbType.Int32, formId)
                             .AsScalar<int>();
        }

        /// <summary>
        /// Same as GetSignatureFormSequence but runs the PDF query.
        /// </summary>
        public decimal? GetPdfSignatureFormSequence(decimal? prid, decimal? formId)
        {
            return database.CreateCommand(GatewayQueriesResource.GetPDFSignatureFormSequence)
                             .AddParameter("@PRID", DbType.Int32, prid)
                             .AddParameter("@FORMID", DbType.Int32, formId)
                             .AsScalar<int>();
        }

        /// <summary>
        /// Form Lookup 
        /// </summary>
        public IEnumerable<LookupValue> GetSavedFormLookup(decimal? prid)
        {
            // Column 0 becomes the display text and column 1 the value, kept as object. ToArray
            // reads every row before returning, so the caller gets a finished array.
            var result = this.database.CreateCommand(GatewayQueriesResource.GetSavedFormLookup)
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsResult(r =>
                      new LookupValue
                      {
                          Display = r.GetValue<string>(0),
                          Value = r.GetValue<object>(1)
                      }).ToArray();

            return result;
        }

        public IEnumerable<LookupValue> GetSavedPdfFormLookup(decimal? prid)
        {
            // Same mapping as GetSavedFormLookup, over the saved PDF forms query.
            var result = this.database.CreateCommand(GatewayQueriesResource.GetSavedPdfFormLookup)
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsResult(r =>
                      new LookupValue
                      {
                          Display = r.GetValue<string>(0),
                          Value = r.GetValue<object>(1)
                      }).ToArray();

            return result;
        }

        public IEnumerable<LookupValue> GetEditedPdfFormLookup(decimal? prid)
        {
            // Same mapping again, over the edited PDF forms query.
            var result = this.database.CreateCommand(GatewayQueriesResource.GetEditedPdfFormLookup)
                .AddParameter("@PRID", DbType.Int32, prid)
                .AsResult(r =>
                      new LookupValue
                      {
                          Display = r.GetValue<string>(0),
                          Value = r.GetValue<object>(1)
                      }).ToArray();

            return result;
        }

        /// <summary>
        /// Non Pdf Forms signatures
        /// </summary>
        public NonPdfSignature[] GetNonPdfSignatures(decimal? prid, decimal? formId, decimal? sequence)
        {
            // IsEnabled is true for any flag value other than 1: a flag of 0 or 2 gives true, and
            // 1 gives false. One NonPdfSignature is built per row, and ToArray reads them all.
            return this.database.CreateCommand(GatewayQueriesResource.GetNonPdfSignature)
                .AddParameter("@PRID", DbType.Int32, prid)
                 .AddParameter("@FORMID", DbType.Int32, formId)
                 .AddParameter("@SEQ", DbType.Int32, sequence)
                .AsResult(r =>
                      new NonPdfSignature
                      {
                          SignatureDate = r.GetValue<DateTime>(0),
                          FormId = r.GetValue<decimal>(1),
                          PRID = r.GetValue<decimal>(2),
                          Signature = r.GetValue<byte[]>(3),
                          SignatureId = r.GetValue<decimal>(4),
                          Sequence = r.GetValue<int>(5),
                          SignatureRowId = r.GetValue<int>(6),
                          IsEnabled = (r.GetValue<int>(7) == 1) ? false : true,
                          ReasonForSigning = r.GetValue<string>(8),
                          NameOfSignatory = r.GetValue<string>(9),
                          RelationshipToPatientOfSignatory = r.GetValue<string>(10),
                          PhoneNumberOfSignatory = r.GetValue<string>(11)

                      }).ToArray();
        }

        /// <summary>
        /// Pdf signture
        /// </summary>
        public PdfSignature GetPdfSignature(decimal? prid, decimal? formId, decimal? sequence)
        {
            // Returns the first matching row, or default when there is none, so callers must
            // handle a missing signature. This query names its form parameter @FORM_ID and sends
            // @SEQ as Int64, unlike the non-PDF methods. IsEnabled uses the same rule as the
            // non-PDF mapping, on column 5.
            return this.database.CreateCommand(GatewayQueriesResource.GetPdfSignature)
                .AddParameter("@PRID", DbType.Int32, prid)
                 .AddParameter("@FORM_ID", DbType.Int32, formId)
                 .AddParameter("@SEQ", DbType.Int64, sequence)
                .AsResult(r =>
                      new PdfSignature
                      {
                          SignatureRowId = r.GetValue<int>(0),
                          PRID = r.GetValue<int>(1),
                          FormId = r.GetValue<int>(2),
                          Signature = r.GetValue<byte[]>(3),
                          SignatureDate = r.GetValue<DateTime>(4),
                          IsEnabled = (r.GetValue<int>(5) == 1) ? false : true,
                          Sequence = r.GetValue<int>(6),
                          SavedSignature = r.GetValue<byte[]>(7),

                      }).FirstOrDefault();
        }

        /// <summary>
        /// Deletes non pdf form signature
        /// </summary>
        public bool DeleteSignature(decimal? formId, decimal? prid, decimal? sequence)
        {
            //First delete from signature table mapping
            this.database.CreateCommand(GatewayQueriesResource.DeleteSignature)
                    .AddParameter("@PRID", DbType.Int32, prid)
                    .AddParameter("@FORMID", DbType.Int32, formId)
                    .AddParameter("@SEQ", DbType.Int32, sequence)
                    .AsNonQuery();

            //delete signature form 

            return this.database.CreateCommand(GatewayQueriesResource.DeleteSignatureForm)
                                .AddParameter("@PRID", DbType.Int32, prid)
                                .AddParameter("@FORMID", DbType.Int32, formId)
                                .AddParameter("@SEQ", DbType.Int32, sequence)
                                .AsNonQuery() >= 1;
        }

        /// <summary>
        /// Deletes Pdf Form Signature
        /// </summary>
        public bool DeletePdfSignature(decimal? formId, decimal? prid, decimal? sequence)
        {
            // Takes formId before prid, the reverse of the read methods, so argument order matters
            // at call sites. True when at least one PDF signature row matched.
            return this.database.CreateCommand(GatewayQueriesResource.DeletePDFSignature)
                         .AddParameter("@PRID", DbType.Int32, prid)
                         .AddParameter("@FORM_ID", DbType.Int32, formId)
                         .AddParameter("@SEQ", DbType.Int32, sequence)
                         .AsNonQuery() >= 1;
        }

        /// <summary>
        /// deletes Non Pdf forms signature by Id
        /// </summary>
        public bool DeleteSignature(decimal? signatureRowId)
        {
            // Deletes one non-PDF signature by its row id, sent as Int64; true when a row was
            // removed.
            return this.database.CreateCommand(GatewayQueriesResource.DeleteSignatureRow)
                         .AddParameter("@ROWID", DbType.Int64, signatureRowId)
                         .AsNonQuery() >= 1;
        }

        /// <summary>
        /// Deletes PDF form signature by Id
        /// </summary>
        public bool DeletePdfSignature(decimal? signatureRowId)
        {
            // PDF counterpart of the row-id delete.
            return this.database.CreateCommand(GatewayQueriesResource.DeletePDFSignatureRow)
                         .AddParameter("@ROWID", DbType.Int64, signatureRowId)
                         .AsNonQuery() >= 1;
        }

        /// <summary>
        /// Deletes all protocols data of a prid
        /// </summary>
        /// <returns>returns true if atleast one record got deleted from database</returns>
        public bool DeleteAllProtocolsData(decimal prid)
        {
            // Removes every protocol row for the PRID in one command; true when anything was
            // deleted.
            return this.database.CreateCommand(GatewayQueriesResource.DeleteAllProtocolsData)
                                .AddParameter("@PRID", DbType.Int64, prid)
                                .AsNonQuery() >= 1;
        }
        /// <summary>
        /// Save pdf signature
        /// </summary>
        public bool SavePdfSignature(TableRow model)
        {
            // Values are read from the TableRow by column name and passed through unconverted, so
            // the row must contain every key used here. PAGE_NUMBER is always 0. The LOCK
            // parameter takes the row's LOCKFORM entry.
            return this.database.CreateCommand(GatewayQueriesResource.InsertPDFSignature)
                    .AddParameter("@SQL_PR_FORMS_CUSTOM_PDF_ID", DbType.Int64, model["SQL_PR_FORMS_CUSTOM_PDF_ID"])
                    .AddParameter("@PRID", DbType.Int64, model["PRID"])
                    .AddParameter("@FORM_ID", DbType.Int64, model["FORM_ID"])
                    .AddParameter("@image", DbType.Binary, model["image"])
                    .AddParameter("@DT", DbType.DateTime, model["DT"])
                    .AddParameter("@LOCK", DbType.Int64, model["LOCKFORM"])
                    .AddParameter("@SEQ", DbType.Int64, model["SEQ"])
                    .AddParameter("@IMAGEDATA", DbType.Binary, model["IMAGEDATA"])
                    .AddParameter("@PAGE_NUMBER", DbType.Int64, 0)
                    .AsNonQuery() > 0;
        }

        /// <summary>
        /// Update pdf signature
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool UpdatePdfSignature(TableRow model)
        {
            // Unlike SavePdfSignature, the three key values are first converted with
            // SafeConvert<int>. The custom-PDF id and page number are not sent, so the update
            // leaves them as they are.
            return this.database.CreateCommand(GatewayQueriesResource.UpdatePDFSignature)
                   .AddParameter("@PRID", DbType.Int64, model["PRID"].SafeConvert<int>())
                   .AddParameter("@FORM_ID", DbType.Int64, model["FORM_ID"].SafeConvert<int>())
                   .AddParameter("@image", DbType.Binary, model["image"])
                   .AddParameter("@DT", DbType.DateTime, model["DT"])
                   .AddParameter("@LOCK", DbType.Int64, model["LOCKFORM"])
                   .AddParameter("@SEQ", DbType.Int64, model["SEQ"].SafeConvert<int>())
                    .AddParameter("@IMAGEDATA", DbType.Binary, model["IMAGEDATA"])
                   .AsNonQuery() > 0;
        }

        /// <summary>
        /// Get the pdf max id
        /// </summary>
        public int GetMaxPdfFormId()
        {
            // Read as object so that an empty result can be caught before conversion.
            object id = this.database.CreateCommand(GatewayQueriesResource.GetMaxPDFSignatureID).AsScalar<object>();

            // An empty text form, as DBNull's is, is treated as no rows and becomes 0.
            if (string.IsNullOrEmpty(id.ToSafeString()))
            {
                id = 0;
            }

            // Convert.ToInt32 accepts the boxed numeric scalar, or the 0 set above.
            return Convert.ToInt32(id);
        }

        /// <summary>
        /// Get Form id
        /// </summary>
        public int GetPdfSignatureFormId(decimal formId, decimal seq, decimal prid)
        {
            // The arguments are converted with SafeConvert<int> but sent as Int64 parameters.
            object id = this.database.CreateCommand(GatewayQueriesResource.GetPDFSignatureFormID)
                .AddParameter("@FORM_ID", DbType.Int64, formId.SafeConvert<int>())
                .AddParameter("@SEQ", DbType.Int64, seq.SafeConvert<int>())
                .AddParameter("@PRID", DbType.Int64, prid.SafeConvert<int>())
                .AsScalar<object>();

            // A missing or DBNull id gives 0, so 0 means "not found" to callers.
            if (string.IsNullOrEmpty(id.ToSafeString()))
            {
                id = 0;
            }

            return Convert.ToInt32(id);
        }
    }
}
