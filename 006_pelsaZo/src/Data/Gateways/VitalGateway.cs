/*
 * Reads and writes patient-record data for vitals, medications, procedures, pain scales and pick
 * lists through one injected IDatabase. Each method builds a command, binds named parameters and
 * turns the result into one of four shapes: an array or collection, a DataTable, a scalar, or an
 * affected-row test. No method calls another, and the database handle is the only shared state, so
 * callers need no particular call order. SQL comes from resource strings, from inline text, or
 * from text the caller supplies or whose column names it splices in. Row mappers read columns by
 * position, so their order must match the selected columns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using telviRo.Data.Gateways;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework.Data;

namespace pelsaZo.Data.Gateways
{
    /// <summary>
    /// Implements IVitalGateway and holds no state beyond the database handle.
    /// </summary>
    internal class VitalGateway : IVitalGateway
    {
        /// <summary>
        /// Assigned once in the constructor and used by every method. It is not checked for null,
        /// so a null handle throws only when the first query runs.
        /// </summary>
        private IDatabase _database;
        public VitalGateway(IDatabase database)
        {
            _database = database;
        }

        /// <summary>
        /// Maps each row to a Medications object by column position 0 to 16 and marks it
        /// DataRowState.Unchanged, the loaded-but-not-edited state. Column 14 is read as text and
        /// converted with Convert.ToDecimal, so a crew id of "12" becomes 12m, while non-numeric
        /// text throws FormatException as the array is built. Both ids are bound as Int64.
        /// </summary>
        public Medications[] GetMedications(decimal eventId, decimal prid)
        {

            return _database.CreateCommand(GatewayQueriesResource.GetMedicationQuery)
                            .AddParameter("@EventId", DbType.Int64, eventId)
                            .AddParameter("@PRID", DbType.Int64, prid)

                            .AsResult(m => new Medications
                            {
                                Medication = m.GetValue<string>(0),
                                Dose = m.GetValue<string>(1),
                                Unit = m.GetValue<string>(2),
                                Route = m.GetValue<string>(3),
                                Sequence = m.GetValue<decimal>(4),
                                Lot = m.GetValue<string>(5),
                                Witness1 = m.GetValue<string>(6),
                                Witness2 = m.GetValue<string>(7),
                                Comments = m.GetValue<string>(8),
                                Response = m.GetValue<decimal>(9),
                                MedField = m.GetValue<string>(10),
                                Wasted = m.GetValue<string>(11),
                                Authorization = m.GetValue<decimal>(12),
                                Id = m.GetValue<int>(13),
                                CrewId = Convert.ToDecimal(m.GetValue<string>(14)),
                                Concentration = m.GetValue<string>(15),
                                RolePerformed = m.GetValue<decimal>(16),
                                Record = DataRowState.Unchanged
                            }).ToArray();
        }

        /// <summary>
        /// Fills only seven fields and leaves the rest at their defaults. Column 0 goes to
        /// MedicationValue, which shifts the other columns by one position compared with
        /// GetMedications. Dose arrives as a nullable decimal and Convert.ToString turns it into
        /// culture-formatted text, so 2.5 becomes "2.5" and a null dose does not throw.
        /// </summary>
        public Medications[] GetPertinentMedications(decimal eventId, decimal prid)
        {

            return _database.CreateCommand(GatewayQueriesResource.GetPertinentMedicationQuery)
                            .AddParameter("@EventId", DbType.Int64, eventId)
                            .AddParameter("@PRID", DbType.Int64, prid)

                            .AsResult(m => new Medications
                            {
                                MedicationValue = m.GetValue<string>(0),
                                Medication = m.GetValue<string>(1),
                                Dose = Convert.ToString(m.GetValue<decimal?>(2)),
                                Unit = m.GetValue<string>(3),
                                Route = m.GetValue<string>(4),
                                Id = m.GetValue<int>(5),
                                Record = DataRowState.Unchanged
                            }).ToArray();
        }

        public DataTable GetVitalsData(decimal? prid, string vitalColumn, int firstLast = 1, int zeroIsInvalid = 0)
        {
            // Only the value 1 selects min; 0, 2 or any other value selects the latest time.
            string fl = (firstLast == 1) ? "min(DT)" : "max(DT)";

            string query = "select " + fl + " DT from pr_vitals where prid= @PRID and " + vitalColumn + " is not null";
            // Only the exact value 1 adds this filter, which also drops readings of 0 or below.
            query = zeroIsInvalid == 1 ? query + " and ifnull(" + vitalColumn + ",0) > 0" : query;
            return _database.CreateCommand(query)
            .AddParameter("@PRID", DbType.Int64, prid).AsDataTable();
        }

        /// <summary>
        /// Finds rhythm readings at the patient's earliest or latest rhythm time. A reading counts
        /// as a usable rhythm when it is coded with a non-null, nonzero rhy_id or has free text in
        /// vs_rhy. The inner select picks that time among usable rows whose eventid differs from
        /// exclude. Its group by prid over a single prid yields at most one row, and none when
        /// there is no match, which makes the whole result empty. The outer select then returns
        /// every usable row for the patient at exactly that DT, filtered only by patient, rhythm
        /// and time.
        /// </summary>
        public DataTable GetVitalsRhythm(decimal? prid, int exclude, int firstLast = 1)
        {

            string fl = (firstLast == 1) ? "min(DT) vit_dt" : "max(DT) vit_dt";

            string query = "select eventid, rhy_coded, rhy_id,vs_rhy,vit_dt dt from pr_vitals,(select " + fl + " from pr_vitals where eventid <> @EVENTID and ((rhy_coded = 1 AND rhy_id <> 0 AND rhy_id IS NOT NULL) OR vs_rhy IS NOT NULL) and prid=@PRID group by prid) crit where ((rhy_coded = 1 AND rhy_id <> 0 AND rhy_id IS NOT NULL)  OR vs_rhy IS NOT NULL) and dt=vit_Dt and prid=@PRID ";

            return _database.CreateCommand(query)
            .AddParameter("@PRID", DbType.Int64, prid).AddParameter("@EVENTID", DbType.Int64, exclude).AsDataTable();
        }

        /// <summary>
        /// Returns EVENTID, DT and the named vital for rows at exactly the given timestamp. The DT
        /// returned by the other overload can be passed here to fetch the reading itself. As in
        /// that overload, the column name is spliced into the text and must be an actual pr_vitals
        /// column.
        /// </summary>
        public DataTable GetVitalsData(decimal? prid, string vitalColumn, DateTime dt)
        {
            string query = "select EVENTID,DT," + vitalColumn + " from pr_vitals where prid= @PRID and DT = @DT and " + vitalColumn + " is not null";
            return _database.CreateCommand(query)
            .AddParameter("@PRID", DbType.Int64, prid)
            .AddParameter("@DT", DbType.DateTime, dt).AsDataTable();
        }

        /// <summary>
        /// Returns the med_id values stored in pr_negative for the event; the table is empty when
        /// there are none.
        /// </summary>
        public DataTable GetPertinetMedicationID(decimal? eventId, decimal? prid)
        {
            return _database.CreateCommand("select med_id from pr_negative where prid= @PRID and eventid = @EventId")
            .AddParameter("@EventId", DbType.Int64, eventId).AddParameter("@PRID", DbType.Int64, prid).AsDataTable();
        }

        /// <summary>
        /// The field-name criterion and scale id are bound as parameters along with both ids; the
        /// SQL text comes from the resource.
        /// </summary>
        public DataTable GetEditablePainScale(decimal? eventId, decimal? prid, string fieldCriteria, decimal? scaleId)
        {
            return _database.CreateCommand(GatewayQueriesResource.GetEditablePainScale)
            .AddParameter("@EventId", DbType.Int64, eventId).AddParameter("@PRID", DbType.Int64, prid).AddParameter("@FIELDNAME", DbType.String, fieldCriteria).AddParameter("@SCALE_ID", DbType.Int64, scaleId).AsDataTable();
        }

        /// <summary>
        /// Display comes from column 0. Value is kept as an object from column 1, so numeric or
        /// text keys pass through unconverted.
        /// </summary>
        public IEnumerable<LookupValue> GetPainQualityLookup(decimal dropDownNumber)
        {
            return _database.CreateCommand(GatewayQueriesResource.GetPainQualityLookUpQuery)
                            .AddParameter("@DROPDOWNNO", DbType.Int64, dropDownNumber)

                            .AsResult(r => new LookupValue
                            {
                                Display = r.GetValue<string>(0),
                                Value = r.GetValue<object>(1)
                            }).ToArray();
        }

        /// <summary>
        /// Runs the caller's SQL text unchanged and binds no parameters. The text must select the
        /// display text first and the value second; the value is read with the non-generic
        /// GetValue.
        /// </summary>
        public IEnumerable<LookupValue> GetLookup(string query)
        {
            return _database.CreateCommand(query)
                            .AsResult(r => new LookupValue
                            {
                                Display = r.GetValue<string>(0),
                                Value = r.GetValue(1)
                            }).ToArray();
        }

        /// <summary>
        /// Next PR_IABP sequence for the patient: max SEQ plus one, and coalesce makes it 1 when
        /// the patient has no rows. Example: existing 1, 2 and 5 give 6. The result is read as an
        /// int and widened to decimal?.
        /// </summary>
        public decimal? GetCriticalCareSequence(decimal? prid)
        {
            return _database.CreateCommand("select coalesce(max(SEQ),0)+1 as SEQ from PR_IABP where prid = @PRID ")
            .AddParameter("@PRID", DbType.Int64, prid).AsScalar<int>();
        }

        /// <summary>
        /// Executes the caller's SQL text and reads its scalar result as a decimal.
        /// </summary>
        public decimal GetISCCTVAlue(string query)
        {
            return _database.CreateCommand(query).AsScalar<decimal>();
        }
        /// <summary>
        /// Uses the same max-plus-one rule, scoped to prid and pta together, so each pta numbers
        /// its blood products from 1. The scalar is read as an object and converted by the
        /// GetDecimal extension.
        /// </summary>
        public decimal? GetBloodAdminSequence(decimal? prid, decimal? pta)
        {
            return _database.CreateCommand("select ifnull(max(SEQ),0)+1 from PR_BLOOD_PRODUCTS where prid = @PRID AND pta = @PTA")
            .AddParameter("@PRID", DbType.Int64, prid).AddParameter("@PTA", DbType.Int64, pta).AsScalar<object>().GetDecimal();
        }

        public decimal? GetNEMSIS3ProcedureCode(string procedure, string field1, string field2, string field3, string field4, string field5, string field6, string field7, string field8, string field9)
        {
            return _database.CreateCommand(GatewayQueriesResource.GetNEMSIS3ProcedureCodeQuery)
                                    .AddParameter("@Procedure", DbType.String, procedure)
                                    .AddParameter("@Field3", DbType.String, field3)
                                    .AsScalar<decimal?>();
        }

        public string GetNemsis3ProcedureCodeText(decimal nemsis3Code)
        {
            return _database.CreateCommand(GatewayQueriesResource.GetNEMSIS3ProcedureCodeTextQuery)
                                    .AddParameter("@SNOMED", DbType.String, nemsis3Code)
                                    .AsScalar<string>();
        }

        public DataTable GetNEMSIS3ProcedureCodeSearch(string command, string procedure, string field1, string field2, string field3, string field4, string field5, string field6, string field7, string field8, string field9)
        {
            return _database.CreateCommand(command)
                                    .AddParameter("@Procedure", DbType.String, procedure)
                                    .AddParameter("@Field1", DbType.String, field1)
                                    .AddParameter("@Field2", DbType.String, field2)
                                    .AddParameter("@Field3", DbType.String, field3)
                                    .AddParameter("@Field4", DbType.String, field4)
                                    .AddParameter("@Field5", DbType.String, field5)
                                    .AddParameter("@Field6", DbType.String, field6)
                                    .AddParameter("@Field7", DbType.String, field7)
                                    .AddParameter("@Field8", DbType.String, field8)
                                    .AddParameter("@Field9", DbType.String, field9)
                                    .AsDataTable();
        }

        /// <summary>
        /// Staff pick list for the patient's critical-care actions, with an object value taken from
        /// column 1.
        /// </summary>
        public IEnumerable<LookupValue> GetCriticalCareStaffAction(decimal? prid)
        {
            return _database.CreateCommand(LookupQueriesResource.CRITICALACTIONSTAFF)
                               .AddParameter("@PRID", DbType.Int64, prid)

                               .AsResult(r => new LookupValue
                               {
                                   Display = r.GetValue<string>(0),
                                   Value = r.GetValue<object>(1)
                               }).ToArray();
        }

        /// <summary>
        /// Critical-care action pick list; it takes no parameters.
        /// </summary>
        public IEnumerable<LookupValue> GetCriticalCareAction()
        {
            return _database.CreateCommand(LookupQueriesResource.CRITICALACTION)
                              
                              .AsResult(r => new LookupValue
                              {
                                  Display = r.GetValue<string>(0),
                                  Value = r.GetValue<object>(1)
                              }).ToArray();
        }

        /// <summary>
        /// Chooses between two lookup queries. When isHideByStaff is true, the staff-filtered query
        /// is bound to the patient; otherwise the unfiltered query runs without parameters.
        /// </summary>
        public IEnumerable<LookupValue> GetProcedures(decimal prid, bool isHideByStaff)
        {
            if (isHideByStaff)
            {
                return _database.CreateCommand(LookupQueriesResource.PROCEDURESWITHSTAFF)
                              .AddParameter("@PRID", DbType.Int64, prid)

                              .AsResult(r => new LookupValue
                              {
                                  Display = r.GetValue<string>(0),
                                  Value = r.GetValue<object>(1)
                              }).ToArray();
            }
            else
            {
                return _database.CreateCommand(LookupQueriesResource.PROCEDURESWITHOUTSTAFF)

                              .AsResult(r => new LookupValue
                              {
                                  Display = r.GetValue<string>(0),
                                  Value = r.GetValue<object>(1)
                              }).ToArray();
            }
        }

        /// <summary>
        /// Pick list of users linked to the patient, in the same display-then-value shape.
        /// </summary>
        public IEnumerable<LookupValue> GetAssessedBy(decimal? prid)
        {
            return _database.CreateCommand(LookupQueriesResource.ASSOCIATEDUSER)
                               .AddParameter("@PRID", DbType.Int64, prid)

                               .AsResult(r => new LookupValue
                               {
                                   Display = r.GetValue<string>(0),
                                   Value = r.GetValue<object>(1)
                               }).ToArray();
        }

        /// <summary>
        /// Copies the crew rows into an observable collection, then the collection initializer
        /// appends "Other" with the string value "-1". That entry therefore comes last and is
        /// present even when the query returns no rows.
        /// </summary>
        public IEnumerable<LookupValue> GetProcedureCrewId(decimal? prid)
        {
            return new ObservableCollection<LookupValue>(

                _database.CreateCommand(LookupQueriesResource.CREWID)
                                              .AddParameter("@PRID", DbType.Int64, prid)

                                              .AsResult(r => new LookupValue
                                              {
                                                  Display = r.GetValue<string>(0),
                                                  Value = r.GetValue<object>(1)
                                              }))
               {
                new LookupValue{Display="Other",Value="-1" }

               };
        }

        /// <summary>
        /// Rationale pick list for the given id string, with no extra entries appended.
        /// </summary>
        public IEnumerable<LookupValue> GetProcedureRationaleId(string cmdfacId)
        {
            return new ObservableCollection<LookupValue>(
                          _database.CreateCommand(LookupQueriesResource.RATIONALE)
                                                .AddParameter("@CMDFAC_ID", DbType.String, cmdfacId)

                                                .AsResult(r => new LookupValue
                                                {
                                                    Display = r.GetValue<string>(0),
                                                    Value = r.GetValue<object>(1)
                                                }));
        }

        /// <summary>
        /// Returns the latest DT and EVENTID of the named procedure strictly before dt for the
        /// patient. The descending sort with LIMIT 1 keeps a single row, a row with an equal
        /// timestamp is excluded, and the table is empty when none match. PROCEDURE is bracketed
        /// because it is a reserved word.
        /// </summary>
        public DataTable GetEventIDFromProcedures(string procedureName, DateTime dt, decimal? prid)
        {
            return _database.CreateCommand("select DT,EVENTID from pr_procedures where [PROCEDURE]= @PROCEDURE and DT < @DT and PRID = @PRID order by DT desc LIMIT 1")
                .AddParameter("@PROCEDURE", DbType.String, procedureName).AddParameter("@DT", DbType.DateTime, dt).AddParameter("@PRID", DbType.Int64, prid).AsDataTable();
        }

        /// <summary>
        /// Joins the patient's pr_negative rows for the event to the procedure catalogue on
        /// proc_id. A null category is shown as Miscellaneous, and rows sort case-insensitively by
        /// category and then by name.
        /// </summary>
        public DataTable GetPertinentProcedureRecord(decimal? prid, decimal? eventId)
        {
            return _database.CreateCommand(@"SELECT SQL_PR_NEGATIVE_ID,COALESCE(p.category, 'Miscellaneous') CATEGORY, p.id, p.name, n.code
	                                                                                           FROM tb_nemsis3_procedures p, pr_negative n
	                                                                                           WHERE n.eventid=@EventId  AND n.prid = @PRID AND n.proc_id = p.id ORDER BY UPPER(COALESCE(p.category, 'Miscellaneous')), UPPER(p.name)").AddParameter("@PRID", DbType.Int64, prid).AddParameter("@EventId", DbType.Int64, eventId).AsDataTable();
        }

        /// <summary>
        /// Returns the whole procedure catalogue with the same category fallback and ordering,
        /// without any patient filter.
        /// </summary>
        public DataTable GetPertinentProcedureRecordFromTable()
        {
            return _database.CreateCommand(@"select COALESCE(category, 'Miscellaneous') CATEGORY,ID,NAME from tb_nemsis3_procedures 
                                                ORDER BY UPPER(COALESCE(category, 'Miscellaneous')), UPPER(name)").AsDataTable();
        }

        /// <summary>
        /// Returns true when the delete removes at least one row, and false when no row matches the
        /// patient and id.
        /// </summary>
        public bool DeleteScaleId(decimal? prid, decimal? identityColumn)
        {
            return _database.CreateCommand(GatewayQueriesResource.DeleteScaleId)
                            .AddParameter("@PRID", DbType.Int64, prid)
                            .AddParameter("@SQL_PR_PAINSCALE_ID", DbType.Int64, identityColumn)
                            .AsNonQuery() > 0;
        }
    }
}
