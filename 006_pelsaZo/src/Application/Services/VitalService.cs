/*
 * Reads and writes rows keyed by PRID, PTID, EVENTID and related ids for vitals, procedures, pain,
 * airway, ventilator, registry and similar tables. Most calls build queries on the shared
 * DataContext.Current; the rest are passed straight to the injected IVitalGateway. Most single-row
 * getters filter, take the first match, and otherwise fall back to an empty row shaped like the
 * table, so callers get a row they can bind and later save. Some getters add derived columns by
 * splitting a comma-packed field (APGAR or FIELD3), and SaveVitals packs APGAR back before
 * writing, so a row from GetEditableVitals should go back through SaveVitals. Insert, update and
 * delete helpers report success only when at least one row was affected.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Data.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using pelsaZo.Data.Gateways;

using System.Collections.ObjectModel;
namespace pelsaZo.Application.Services
{
    /// <summary>
    /// Keeps no state apart from the gateway. Every query is built on whatever DataContext.Current
    /// returns when the method runs, so results and writes follow that context rather than anything
    /// captured at construction.
    /// </summary>
    internal class VitalService : IVitalService
    {
        /// <summary>
        /// Assigned once in the constructor and used for every call not built on
        /// DataContext.Current: lookups, sequences, medications, procedure-code searches and both
        /// steps of GetVitals.
        /// </summary>
        private IVitalGateway vitalGateway;

        private const int numberOfActions = 13;

        /// <summary>
        /// Exact count of comma-separated entries FIELD3 must split into before
        /// SetWoundCareParameters fills any wound-care column. With any other count, all twelve
        /// columns are added as null.
        /// </summary>
        private const int numberOfWoundCareActions = 12;
        /// <summary>
        /// Exact entry count SetOperationsParameters requires. It is also 12 and both parsers read
        /// FIELD3, so a FIELD3 with twelve entries satisfies both checks when both run on one row.
        /// </summary>
        private const int numberOfOperationsActions = 12;

        /// <summary>
        /// No null check is made here; a null gateway shows up as a NullReferenceException only
        /// when a gateway-backed method is first called.
        /// </summary>
        public VitalService(IVitalGateway vitalGateway)
        {
            this.vitalGateway = vitalGateway;
        }

        /// <summary>
        /// Returns one PR_VITALS row ready for editing. It is the stored row when one is found,
        /// otherwise an empty row, and in both cases it is extended with score columns and the five
        /// APGAR parts. A null eventId skips both lookups and yields the empty row.
        /// </summary>
        public TableRow GetEditableVitals(decimal? eventId, decimal prid = 0)
        {
            TableRow row = null;

            // Without a prid (prid 0 or less), the first row with this EVENTID is used, whatever
            // PRID it belongs to.
            if (eventId.HasValue)
            {
                row = DataContext.Current.Query(TableStringDeclarations.PR_VITALS).SelectAllColumns()
                    .Where(new { EVENTID = eventId.Value })
                    .AsRows()
                    .FirstOrDefault();
            }

            // With prid above 0, this second query replaces the first result, so the row must
            // match both keys. Example: eventId 5 stored only under PRID 9 and prid 12 give null
            // here, and so an empty row, even though the first query found a row.
            if (eventId.HasValue && prid > 0)
            {
                row = DataContext.Current.Query(TableStringDeclarations.PR_VITALS).SelectAllColumns()
                    .Where(new { EVENTID = eventId.Value, PRID = prid })
                    .AsRows()
                    .FirstOrDefault();
            }

            // creaty a new row if there is no record exists in PR table
            row = row ?? DataContext.Current.Query(TableStringDeclarations.PR_VITALS)
                .SelectAllColumns()
                .EmptyRow();

            // These six columns and the HIGHLIGHT_PAIN flag are added to found and empty rows
            // alike, so callers can bind them without checking which case occurred. They start
            // null, or false for the flag.
            row.Add(ColumnStringDeclarations.GCS_SCORE, (decimal?)null);
            row.Add(ColumnStringDeclarations.MENTAL_STATUS, (decimal?)null);
            row.Add(ColumnStringDeclarations.AIRWAY, (decimal?)null);
            row.Add(ColumnStringDeclarations.SKELETAL, (decimal?)null);
            row.Add(ColumnStringDeclarations.OPEN_WOUNDS, (decimal?)null);
            row.Add(ColumnStringDeclarations.PTS_SCORE, (decimal?)null);
            row.Add(PropertyStringDeclarations.HIGHLIGHT_PAIN, false);
            // Must run after the row is settled, because it reads that row's APGAR column and adds
            // PULSE, RESPIRATION, ACTIVITY, IRRITABILITY and APPEARANCE from it.
            SetApgarParameters(ref row);
            return row;
        }
        /// <summary>
        /// Returns every PR_VITALS_FIRSTLAST row for the PRID. The explicit cast needs the object
        /// AsRows returns to be a TableRow[] at runtime; any other sequence type throws
        /// InvalidCastException.
        /// </summary>
        public TableRow[] GetVitalsFirstLast(decimal prid)
        {
            return (TableRow[])DataContext.Current.Query(TableStringDeclarations.PR_VITALS_FIRSTLAST).SelectAllColumns().Where(new { PRID = prid }).AsRows();
        }

        /// <summary>
        /// Picks the single PR_VITALS_FIRSTLAST row for this PRID and DTTYPE. The caller passes the
        /// DTTYPE value as firstlast, and a missing row yields an empty row.
        /// </summary>
        public TableRow GetVitalsFirstLast(decimal prid, decimal firstlast)
        {
            TableRow row = null;

            row = DataContext.Current.Query(TableStringDeclarations.PR_VITALS_FIRSTLAST).SelectAllColumns().Where(new { PRID = prid, DTTYPE = firstlast }).AsRows().FirstOrDefault();

            row = row ?? DataContext.Current.Query(TableStringDeclarations.PR_VITALS_FIRSTLAST).SelectAllColumns().EmptyRow();

            return row;
        }

        public TableRow GetViewVitalsFirstLast(decimal prid, decimal firstlast)
        {
            TableRow row = null;
            // Only firstlast equal to 1 reads the FIRST view; every other value, such as 0 or 2,
            // reads the LAST view. Either view is filtered by PRID alone.
            string tablename = firstlast == 1 ? "V_PR_VITALS_FIRST" : "V_PR_VITALS_LAST";
            row = DataContext.Current.Query(tablename).SelectAllColumns().Where(new { PRID = prid }).AsRows().FirstOrDefault();

            row = row ?? DataContext.Current.Query(tablename).SelectAllColumns().EmptyRow();

            return row;
        }

        /// <summary>
        /// Returns every PR_VITALS row for the PRID as a DataTable. A PRID with no rows gives a
        /// table with its columns but no rows, which GetNextEventIdFromVitals relies on.
        /// </summary>
        public DataTable GetVitalsRecordLabsByPRID(decimal prid)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_VITALS)
                .SelectAllColumns().Where(new Dictionary<string, object> { { ColumnStringDeclarations.PRID, prid } })
                .AsTable();
        }

        /// <summary>
        /// The chartID is used as the PRID filter. The result is one more than the largest value in
        /// the first column of that PRID's PR_VITALS rows, or 1 when there are none.
        /// </summary>
        public int GetNextEventIdFromVitals(decimal chartID)
        {
            int nextEventId = 0;
            DataTable dt = GetVitalsRecordLabsByPRID(chartID);
            if (dt.Rows.Count > 0)
            {
                // The maximum is taken over the first column, whichever column the full select
                // puts first. Example: first-column values 3 and 7 give 7 here and 8 returned.
                // Convert.ToInt32 rounds a fractional decimal to the nearest integer before the
                // increment.
                nextEventId = Convert.ToInt32(dt.AsEnumerable().Max(x => x[0]));
            }
            return nextEventId = nextEventId + 1;
        }

        /// <summary>
        /// Two gateway calls: the first, given the vital column, firstLast and zeroIsInvalid,
        /// returns a row whose DT column holds a time. The second fetches that vital's data at
        /// exactly that time. An empty DataTable with no columns is returned when prid is 0 or
        /// less, the first call returns no rows, or DT does not parse as a date.
        /// </summary>
        public DataTable GetVitals(decimal prid, string vitalColumnName, int firstLast, int exclude, int zeroIsInvalid = 0)
        {
            DataTable dt = new DataTable();
            if (prid > 0)
            {
                DataTable dtVitalsMinMax = vitalGateway.GetVitalsData(prid, vitalColumnName, firstLast, zeroIsInvalid);
                if (dtVitalsMinMax.Rows.Count > 0)
                {
                    DateTime minmaxDt;
                    // DT is parsed from its string form with the current culture. A DBNull DT
                    // turns into an empty string, which fails to parse, so the second call is
                    // skipped.
                    if (DateTime.TryParse(dtVitalsMinMax.Rows[0]["DT"].ToString(), out minmaxDt))
                        dt = vitalGateway.GetVitalsData(prid, vitalColumnName, minmaxDt);
                }
            }
            return dt;
        }
        /// <summary>
        /// The exclude and firstlast values are passed unchanged to the gateway, and firstlast
        /// defaults to 1 when omitted.
        /// </summary>
        public DataTable GetVitalRhythm(decimal prid, int exclude, int firstlast = 1)
        {
            return vitalGateway.GetVitalsRhythm(prid, exclude, firstlast);
        }


        /// <summary>
        /// Each read runs a fresh unfiltered query and returns the first SERVICES row, or an empty
        /// row when the table has none. Nothing is cached between reads.
        /// </summary>
        public TableRow Services
        {
            get
            {
                TableRow row = null;

                row = DataContext.Current.Query(TableStringDeclarations.SERVICES).SelectAllColumns().AsRows().FirstOrDefault();

                if (row != null) return row;

                return DataContext.Current.Query(TableStringDeclarations.SERVICES).SelectAllColumns().EmptyRow();
            }
        }

        /// <summary>
        /// The query string is passed unchanged to the gateway, which builds the lookup values.
        /// </summary>
        public IEnumerable<LookupValue> GetLookup(string query)
        {
            return vitalGateway.GetLookup(query);
        }
        /// <summary>
        /// A null PTID skips the query, and both that case and a PTID with no PT_NEONATAL row
        /// return an empty row shaped like the table.
        /// </summary>
        public TableRow GetNeonatal(decimal? ptidObject)
        {
            TableRow neonatalRow = null;

            if (ptidObject.HasValue)
            {
                neonatalRow = DataContext.Current.Query(TableStringDeclarations.PT_NEONATAL).SelectAllColumns().Where(new { PTID = ptidObject.Value }).AsRows().FirstOrDefault();
            }

            if (neonatalRow == null) return DataContext.Current.Query(TableStringDeclarations.PT_NEONATAL).SelectAllColumns().EmptyRow();

            return neonatalRow;
        }
        /// <summary>
        /// Unpacks the comma-separated APGAR column into five decimal? columns in the order pulse,
        /// respiration, activity, irritability, appearance. SetAPGARValue packs them back in the
        /// same order, so the two must stay aligned.
        /// </summary>
        private static void SetApgarParameters(ref TableRow row)
        {
            // Returns null when assignment is off or the entry is empty, and otherwise parses the
            // entry with Convert.ToDecimal. Non-numeric text such as "x" throws FormatException,
            // and parsing follows the current culture.
            Func<bool, int, string[], decimal?> checkAndGetDecimal = (Bool, index, VitalArray) =>
                    {
                        decimal? value = null;
                        if (Bool)
                        {
                            if (!string.IsNullOrEmpty(Convert.ToString(VitalArray[index])))
                            {
                                value = Convert.ToDecimal(VitalArray[index]);
                            }
                        }
                        return value;
                    };
            // A null or DBNull APGAR converts to an empty string, which splits into one empty
            // entry. That fails the five-entry check, so all five columns come out null.
            string[] VitalArray = Convert.ToString(row["APGAR"]).Split(',');
            // Only exactly five parts fill values. Example: "2,1,,2,0" gives PULSE 2, RESPIRATION
            // 1, ACTIVITY null, IRRITABILITY 2, APPEARANCE 0, while "2,1,2" or a six-part string
            // leaves all five null.
            bool doAssignment = VitalArray.Length == 5;
            row.Add(ColumnStringDeclarations.PULSE, checkAndGetDecimal(doAssignment, 0, VitalArray));
            row.Add(ColumnStringDeclarations.RESPIRATION, checkAndGetDecimal(doAssignment, 1, VitalArray));
            row.Add(ColumnStringDeclarations.ACTIVITY, checkAndGetDecimal(doAssignment, 2, VitalArray));
            row.Add(ColumnStringDeclarations.IRRITABILITY, checkAndGetDecimal(doAssignment, 3, VitalArray));
            row.Add(ColumnStringDeclarations.APPEARANCE, checkAndGetDecimal(doAssignment, 4, VitalArray));
        }
        /// <summary>
        /// Adds one column per immobilization token found anywhere in FIELD3. Each column holds the
        /// token itself when present and null otherwise. Order and entry count do not matter here,
        /// unlike the positional wound-care and operations parsers.
        /// </summary>
        private static void SetImmobilizationParameters(ref TableRow row)
        {
            Func<string, string[], string> checkAndGetDecimal = (Str, VitalImobilArray) =>
                {
                    string value = null;
                    // Matching is exact and case-sensitive on whole entries. Example: FIELD3
                    // "Collar,KED" sets Collar and KED, but "collar" or " KED" with a leading
                    // space match nothing.
                    if (VitalImobilArray.Contains(Str))
                    {
                        value = Str;
                    }
                    return value;
                };

            // A null or DBNull FIELD3 becomes one empty entry, so every token column is added as
            // null.
            string[] VitalImobilArray = Convert.ToString(row[ColumnStringDeclarations.FIELD3]).Split(',');
            row.Add("LBB", checkAndGetDecimal("LBB", VitalImobilArray));
            row.Add("PID", checkAndGetDecimal("PID", VitalImobilArray));
            row.Add("CID", checkAndGetDecimal("CID", VitalImobilArray));
            row.Add("Traction", checkAndGetDecimal("Traction", VitalImobilArray));
            row.Add("Collar", checkAndGetDecimal("Collar", VitalImobilArray));
            row.Add("Splint", checkAndGetDecimal("Splint", VitalImobilArray));
            row.Add("KED", checkAndGetDecimal("KED", VitalImobilArray));
            row.Add("MAST", checkAndGetDecimal("MAST", VitalImobilArray));
            row.Add("SBB", checkAndGetDecimal("SBB", VitalImobilArray));
            row.Add("MAST_I", checkAndGetDecimal("MAST_I", VitalImobilArray));
            row.Add("Spine", checkAndGetDecimal("Spine", VitalImobilArray));
            row.Add("Restraints", checkAndGetDecimal("Restraints", VitalImobilArray));
            row.Add("Pharmalogical", checkAndGetDecimal("Pharmalogical", VitalImobilArray));
        }
        /// <summary>
        /// Reads FIELD3 positionally: entry 0 goes to COLDPACK through entry 11 to
        /// TASERBARBREMOVAL. An empty entry gives null for that column, and any count other than
        /// twelve leaves all columns null.
        /// </summary>
        private static void SetWoundCareParameters(ref TableRow row)
        {
            Func<bool, int, string[], string> checkAndGetWoundcare = (Bool, index, VitalWoundcareArray) =>
            {
                string value = null;
                if (Bool)
                {
                    if (!string.IsNullOrEmpty(Convert.ToString(VitalWoundcareArray[index])))
                    {
                        value = VitalWoundcareArray[index].ToSafeString();
                    }
                }
                return value;
            };

            string[] VitalWoundcareArray = Convert.ToString(row[ColumnStringDeclarations.FIELD3]).Split(',');
            // Example: eleven entries (one comma short) fail this check, so no wound-care value is
            // kept even if the other entries are filled.
            bool doAssignmentWoundCare = VitalWoundcareArray.Length == numberOfWoundCareActions;
            row.Add(ColumnStringDeclarations.COLDPACK, checkAndGetWoundcare(doAssignmentWoundCare, 0, VitalWoundcareArray));
            row.Add(ColumnStringDeclarations.HOTPACK, checkAndGetWoundcare(doAssignmentWoundCare, 1, VitalWoundcareArray));
            row.Add(ColumnStringDeclarations.PATIENTWARMING, checkAndGetWoundcare(doAssignmentWoundCare, 2, VitalWoundcareArray));
            row.Add(ColumnStringDeclarations.DIRECTPRESSURE, checkAndGetWoundcare(doAssignmentWoundCare, 3, VitalWoundcareArray));
            row.Add(ColumnStringDeclarations.HEMOSTATICAGENT, checkAndGetWoundcare(doAssignmentWoundCare, 4, VitalWoundcareArray));
            row.Add(ColumnStringDeclarations.IRRIGATION, checkAndGetWoundcare(doAssignmentWoundCare, 5, VitalWoundcareArray));
            row.Add(ColumnStringDeclarations.OCCLUSIVEDRESSING, checkAndGetWoundcare(doAssignmentWoundCare, 6, VitalWoundcareArray));
            row.Add(ColumnStringDeclarations.TOURNIQUETAPPLIED, checkAndGetWoundcare(doAssignmentWoundCare, 7, VitalWoundcareArray));
            row.Add(ColumnStringDeclarations.TOURNIQUETUSED, checkAndGetWoundcare(doAssignmentWoundCare, 8, VitalWoundcareArray));
            row.Add(ColumnStringDeclarations.ESCAROTOMY, checkAndGetWoundcare(doAssignmentWoundCare, 9, VitalWoundcareArray));
            row.Add(ColumnStringDeclarations.JOINTREDUCTION, checkAndGetWoundcare(doAssignmentWoundCare, 10, VitalWoundcareArray));
            row.Add(ColumnStringDeclarations.TASERBARBREMOVAL, checkAndGetWoundcare(doAssignmentWoundCare, 11, VitalWoundcareArray));
        }
        /// <summary>
        /// Same positional scheme as wound care, with twelve FIELD3 entries mapped to the
        /// operations columns from HearingPrecautions to SafetyBrief.
        /// </summary>
        private static void SetOperationsParameters(ref TableRow row)
        {
            Func<bool, int, string[], string> checkAndGetOperationsPrecaution = (Bool, index, VitalWoundcareArray) =>
            {
                string value = null;
                if (Bool)
                {
                    if (!string.IsNullOrEmpty(Convert.ToString(VitalWoundcareArray[index])))
                    {
                        value = VitalWoundcareArray[index].ToSafeString();
                    }
                }
                return value;
            };

            string[] OperationsArray = Convert.ToString(row[ColumnStringDeclarations.FIELD3]).Split(',');
            // When this check fails, for example on a FIELD3 written for immobilization tokens,
            // every operations column is added as null rather than partly filled.
            bool doAssignmentOperationPrecaution = OperationsArray.Length == numberOfOperationsActions;
            row.Add(ColumnStringDeclarations.HearingPrecautions, checkAndGetOperationsPrecaution(doAssignmentOperationPrecaution, 0, OperationsArray));
            row.Add(ColumnStringDeclarations.SafetyRestraints, checkAndGetOperationsPrecaution(doAssignmentOperationPrecaution, 1, OperationsArray));
            row.Add(ColumnStringDeclarations.LoadedCold, checkAndGetOperationsPrecaution(doAssignmentOperationPrecaution, 2, OperationsArray));
            row.Add(ColumnStringDeclarations.OffloadCold, checkAndGetOperationsPrecaution(doAssignmentOperationPrecaution, 3, OperationsArray));
            row.Add(ColumnStringDeclarations.PatientMonitoring, checkAndGetOperationsPrecaution(doAssignmentOperationPrecaution, 4, OperationsArray));
            row.Add(ColumnStringDeclarations.Environmental, checkAndGetOperationsPrecaution(doAssignmentOperationPrecaution, 5, OperationsArray));
            row.Add(ColumnStringDeclarations.SeizurePrecautions, checkAndGetOperationsPrecaution(doAssignmentOperationPrecaution, 6, OperationsArray));
            row.Add(ColumnStringDeclarations.LoadHot, checkAndGetOperationsPrecaution(doAssignmentOperationPrecaution, 7, OperationsArray));
            row.Add(ColumnStringDeclarations.OffloadHot, checkAndGetOperationsPrecaution(doAssignmentOperationPrecaution, 8, OperationsArray));
            row.Add(ColumnStringDeclarations.PediStretcher, checkAndGetOperationsPrecaution(doAssignmentOperationPrecaution, 9, OperationsArray));
            row.Add(ColumnStringDeclarations.TimeOut, checkAndGetOperationsPrecaution(doAssignmentOperationPrecaution, 10, OperationsArray));
            row.Add(ColumnStringDeclarations.SafetyBrief, checkAndGetOperationsPrecaution(doAssignmentOperationPrecaution, 11, OperationsArray));
        }

        /// <summary>
        /// A null PTID or a PTID with no PT_MAIN row returns an empty PT_MAIN row instead of null.
        /// </summary>
        public TableRow GetPTMain(decimal? ptidObject)
        {
            TableRow ptMainRow = null;

            if (ptidObject.HasValue)
            {
                ptMainRow = DataContext.Current.Query(TableStringDeclarations.PT_MAIN).SelectAllColumns().Where(new { PTID = ptidObject.Value }).AsRows().FirstOrDefault();
            }

            if (ptMainRow == null) return DataContext.Current.Query(TableStringDeclarations.PT_MAIN).SelectAllColumns().EmptyRow();

            return ptMainRow;
        }
        /// <summary>
        /// Same fallback for PR_MAIN keyed by PRID: callers always receive a row, which is empty
        /// when nothing matched.
        /// </summary>
        public TableRow GetPRMain(decimal? pridObject)
        {
            TableRow prMainRow = null;

            if (pridObject.HasValue)
            {
                prMainRow = DataContext.Current.Query(TableStringDeclarations.PR_MAIN).SelectAllColumns().Where(new { PRID = pridObject.Value }).AsRows().FirstOrDefault();
            }

            if (prMainRow == null) return DataContext.Current.Query(TableStringDeclarations.PR_MAIN).SelectAllColumns().EmptyRow();

            return prMainRow;
        }

        /// <summary>
        /// A categoryId of 0 is treated as absent and skips the query, giving an empty
        /// TB_PRCATEGORY row.
        /// </summary>
        public TableRow GetPRCATEGORY(decimal categoryId)
        {
            TableRow prcategoryRow = null;

            if (categoryId != 0)
            {
                prcategoryRow = DataContext.Current.Query(TableStringDeclarations.TB_PRCATEGORY).SelectAllColumns().Where(new { CATEGORYID = categoryId }).AsRows().FirstOrDefault();
            }

            if (prcategoryRow == null) return DataContext.Current.Query(TableStringDeclarations.TB_PRCATEGORY).SelectAllColumns().EmptyRow();

            return prcategoryRow;
        }
        /// <summary>
        /// Each read returns the first TB_DATAPOINTS row from a fresh query, or an empty row when
        /// the table is empty.
        /// </summary>
        public TableRow DataPoints
        {
            get
            {
                TableRow row = null;

                row = DataContext.Current.Query(TableStringDeclarations.TB_DATAPOINTS).SelectAllColumns().AsRows().FirstOrDefault();

                if (row != null) return row;

                return DataContext.Current.Query(TableStringDeclarations.TB_DATAPOINTS).SelectAllColumns().EmptyRow();
            }
        }

        /// <summary>
        /// Looks up the PR_PROCEDURES row by EVENTID only, falls back to an empty row, then adds
        /// the parsed FIELD3 columns for the named procedure. A null eventId goes straight to the
        /// empty row.
        /// </summary>
        public TableRow GetEditableProcedures(decimal? eventId, string procedureName)
        {
            TableRow row = null;
            if (eventId.HasValue)
            {
                row = DataContext.Current.Query(TableStringDeclarations.PR_PROCEDURES).SelectAllColumns()
                    .Where(new { EVENTID = eventId.Value })
                    .AsRows().FirstOrDefault();
            }
            row = row ?? DataContext.Current.Query(TableStringDeclarations.PR_PROCEDURES).SelectAllColumns().EmptyRow();
            // Names are compared exactly and case-sensitively, so "wound care" or a null name is
            // not matched by any case label.
            switch (procedureName)
            {
                case "Immobilization":
                    {
                        SetImmobilizationParameters(ref row);
                        break;
                    }
                case "Wound Care":
                    {
                        SetWoundCareParameters(ref row);
                        break;
                    }
                case "Operations":
                    {
                        SetOperationsParameters(ref row);
                        break;
                    }
                // Any other name, null included, runs all three parsers on the same FIELD3. The
                // row then carries every immobilization, wound-care and operations column, and
                // which ones are filled depends on FIELD3's shape.
                default:
                    SetImmobilizationParameters(ref row);
                    SetWoundCareParameters(ref row);
                    SetOperationsParameters(ref row);
                    break;
            }
            return row;
        }
        /// <summary>
        /// Deletes from PR_VITALS_RHYTHM using the given row. True only when at least one row was
        /// affected; zero affected rows return false rather than throwing.
        /// </summary>
        public bool DeleteRhythms(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_VITALS_RHYTHM)
              .Delete(row)
              .AsNonQuery() > 0;
        }

        /// <summary>
        /// Inserts the row into PR_VITALS_RHYTHM; true when the insert affected at least one row.
        /// </summary>
        public bool InsertRhythms(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_VITALS_RHYTHM)
         .Insert(row)
         .AsNonQuery() > 0;
        }

        /// <summary>
        /// Both ids are read with .Value without a guard, so a null eventId or pridObject throws
        /// InvalidOperationException instead of returning an empty table.
        /// </summary>
        public DataTable GetRhythms(decimal? eventId, decimal? pridObject)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_VITALS_RHYTHM)
                .SelectAllColumns()
                .Where(new { EVENTID = eventId.Value, PRID = pridObject.Value })
                .AsTable();
        }

        /// <summary>
        /// No HasValue guard, so null ids throw. A pair with no rhythm row returns an empty
        /// PR_VITALS_RHYTHM row.
        /// </summary>
        public TableRow GetEditableRhythms(decimal? eventId, decimal? prid)
        {
            TableRow row = null;
            row = DataContext.Current.Query(TableStringDeclarations.PR_VITALS_RHYTHM)
                   .SelectAllColumns()
                   .Where(new { EVENTID = eventId.Value, PRID = prid.Value })
                   .AsRows().FirstOrDefault();

            if (row == null) return DataContext.Current.Query(TableStringDeclarations.PR_VITALS_RHYTHM)
                .SelectAllColumns().EmptyRow();

            return row;
        }
        /// <summary>
        /// All three keys are required and read with .Value. GetEditableDECToManage and
        /// GetEditableAbaondoned reach the same table with the ID fixed at 1 or 2.
        /// </summary>
        public TableRow GetDecisionToManage(decimal? eventId, decimal? Id, decimal? prid)
        {
            TableRow row = null;
            row = DataContext.Current.Query(TableStringDeclarations.PR_PROC_DECISION)
                   .SelectAllColumns()
                   .Where(new { EVENTID = eventId.Value, ID = Id.Value, PRID = prid.Value })
                   .AsRows().FirstOrDefault();

            if (row == null) return DataContext.Current.Query(TableStringDeclarations.PR_PROC_DECISION)
                .SelectAllColumns().EmptyRow();

            return row;
        }
        /// <summary>
        /// Filters PR_FETAL_ASSESSMENT by EVENTID alone, so with several rows for one event the
        /// first one the query returns is used.
        /// </summary>
        public TableRow GetEditableFetalAssessment(decimal? eventId)
        {
            TableRow FetalAssessmentRow = null;

            if (eventId.HasValue)
            {
                FetalAssessmentRow = DataContext.Current.Query(TableStringDeclarations.PR_FETAL_ASSESSMENT)
                    .SelectAllColumns()
                    .Where(new { EVENTID = eventId.Value })
                    .AsRows().FirstOrDefault();
            }

            if (FetalAssessmentRow == null) return DataContext.Current.Query(TableStringDeclarations.PR_FETAL_ASSESSMENT)
                .SelectAllColumns().EmptyRow();

            return FetalAssessmentRow;
        }
        /// <summary>
        /// The table name is written inline here rather than taken from TableStringDeclarations. A
        /// null id or unknown RESPONSETOID gives an empty row.
        /// </summary>
        public TableRow GetEditableResponse(decimal? id)
        {
            TableRow responseRow = null;
            if (id.HasValue)
            {
                responseRow = DataContext.Current.Query("TB_NHTSA_RESPONSETO")
                    .SelectAllColumns()
                    .Where(new { RESPONSETOID = id.Value })
                    .AsRows().FirstOrDefault();
            }
            if (responseRow == null) return DataContext.Current.Query("TB_NHTSA_RESPONSETO")
                .SelectAllColumns().EmptyRow();

            return responseRow;
        }

        /// <summary>
        /// Passes null as the identity column, so a new row is inserted with the plain AsNonQuery
        /// call.
        /// </summary>
        public bool SaveVitals(TableRow row, string tableName, string criteriaColumn)
        {
            return SaveVitals(row, tableName, criteriaColumn, null);
        }

        /// <summary>
        /// Passes null for the identity column; the five-argument overload does not use that
        /// argument.
        /// </summary>
        public bool SaveVitalsFirstLast(TableRow row, string tableName, string criteriaColumn1, string criteriaColumn2)
        {
            return SaveVitalsFirstLast(row, tableName, criteriaColumn1, criteriaColumn2, null);
        }

        /// <summary>
        /// Inserts when the row's value for the upper-cased criteria column is null, and otherwise
        /// updates rows where criteriaColumn equals that value. The criteria name is upper-cased
        /// for the row lookup but passed as given to the WHERE dictionary.
        /// </summary>
        public bool SaveVitals(TableRow row, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity)
        {
            // Runs before the write so that, for PR_VITALS, the five APGAR parts edited on the row
            // are packed back into APGAR; without it, edits made to those parts would not reach
            // the stored APGAR column.
            SetAPGARValue(ref row, tableName);
            // With an identity column named, the insert uses the AsNonQuery overload that takes
            // that column; otherwise the plain insert is used.
            var recordsAffected = row.Value(criteriaColumn.ToUpper()) == null
                ? string.IsNullOrEmpty(columnToBeUpdatedWithIdentity)
                     ? DataContext.Current.Query(tableName).Insert(row).AsNonQuery()
                     : DataContext.Current.Query(tableName).Insert(row).AsNonQuery(columnToBeUpdatedWithIdentity)
                : DataContext.Current.Query(tableName)
                    .Update(row)
                    .Where(new Dictionary<string, object> { { criteriaColumn, row.Value(criteriaColumn.ToUpper()) } })
                    .AsNonQuery();
            // An update whose criteria value matches no stored row affects zero rows and so
            // returns false, just like a failed insert.
            return recordsAffected > 0;
        }

        /// <summary>
        /// Upsert keyed by two columns: a read first checks whether any row matches both criteria
        /// values, then inserts when none does and otherwise updates every matching row. The check
        /// and the write are separate statements.
        /// </summary>
        public bool SaveVitalsFirstLast(TableRow row, string tableName, string criteriaColumn1, string criteriaColumn2, string columnToBeUpdatedWithIdentity)
        {
            // Both criteria values are read from the row by upper-cased name. Example: criteria
            // "PRID" and "DTTYPE" with PRID 12 and DTTYPE 1 update the existing first-row for PRID
            // 12, or insert it when absent.
            var recordsAffected = DataContext.Current.Query(tableName).SelectAllColumns()
                .Where(new Dictionary<string, object> 
                {   { criteriaColumn1, row.Value(criteriaColumn1.ToUpper()) }, 
                    { criteriaColumn2, row.Value(criteriaColumn2.ToUpper()) } 
                })
                .AsRows().Count() == 0 
               
                ? DataContext.Current.Query(tableName).Insert(row).AsNonQuery()
                : DataContext.Current.Query(tableName)
                    .Update(row).Where(new Dictionary<string, object> 
                {   { criteriaColumn1, row.Value(criteriaColumn1.ToUpper()) }, 
                    { criteriaColumn2, row.Value(criteriaColumn2.ToUpper()) } })
                    .AsNonQuery();
            return recordsAffected > 0;
        }

        /// <summary>
        /// Chooses among insert, update, delete and no-op from two facts: whether the key
        /// (criteriaColumn) is null on the row, and whether CODE is set.
        /// </summary>
        public bool SavePRNegative(TableRow row, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity)
        {
            // Key null and CODE not null: insert. Key null and CODE null: nothing is written and
            // false is returned. Key set and CODE non-empty: update by key. Key set and CODE null
            // or empty (via ToSafeString): delete by key. The insert branch tests only for null,
            // so an empty-string CODE is still inserted.
            var recordsAffected = row.Value(criteriaColumn.ToUpper()) == null
                ? row.Value("CODE") != null
                    ? string.IsNullOrEmpty(columnToBeUpdatedWithIdentity)
                        ? DataContext.Current.Query(tableName).Insert(row).AsNonQuery()
                        : DataContext.Current.Query(tableName).Insert(row).AsNonQuery(columnToBeUpdatedWithIdentity)
                    : 0
                : !string.IsNullOrEmpty(row.Value("CODE").ToSafeString())
                    ? DataContext.Current.Query(tableName)
                        .Update(row)
                        .Where(new Dictionary<string, object> { { criteriaColumn, row.Value(criteriaColumn.ToUpper()) } })
                        .AsNonQuery()
                : DataContext.Current.Query(tableName)
                    .Delete(row)
                    .Where(new Dictionary<string, object> { { criteriaColumn, row.Value(criteriaColumn.ToUpper()) } })
                    .AsNonQuery();
            return recordsAffected > 0;
        }

        /// <summary>
        /// Only acts when the table name, upper-cased, equals the PR_VITALS constant; saves to
        /// other tables leave APGAR untouched.
        /// </summary>
        private static void SetAPGARValue(ref TableRow row, string tableName)
        {
            if (tableName.ToUpper() == TableStringDeclarations.PR_VITALS)
            {
                // Packs the five parts in the same order SetApgarParameters reads them. Null parts
                // become empty entries, so the result always has five parts. Example: PULSE 2,
                // RESPIRATION null, ACTIVITY 1, IRRITABILITY 2, APPEARANCE 0 give "2,,1,2,0".
                row["APGAR"] =
                    Convert.ToString(row[ColumnStringDeclarations.PULSE]) + "," + Convert.ToString(row[ColumnStringDeclarations.RESPIRATION]) + "," + Convert.ToString(row[ColumnStringDeclarations.ACTIVITY]) + "," + Convert.ToString(row[ColumnStringDeclarations.IRRITABILITY]) + "," + Convert.ToString(row[ColumnStringDeclarations.APPEARANCE]);
            }
        }

        /// <summary>
        /// Like the other Delete and Insert helpers in this class, it sends the row to one fixed
        /// table and returns true only when at least one row was affected.
        /// </summary>
        public bool DeleteComplications(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_PROC_COMPLICATIONS)
              .Delete(row)
              .AsNonQuery() > 0;
        }
        /// <summary>
        /// Deletes from PR_PROC_COMPLICATIONS_AIRWAY; false when no row was affected.
        /// </summary>
        public bool DeleteAirwwayIntubationComplications(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_PROC_COMPLICATIONS_AIRWAY)
              .Delete(row)
              .AsNonQuery() > 0;
        }
        /// <summary>
        /// Deletes from PR_VITALS_ECGMETHOD; false when no row was affected.
        /// </summary>
        public bool DeleteECGMethods(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_VITALS_ECGMETHOD)
              .Delete(row)
              .AsNonQuery() > 0;
        }

        /// <summary>
        /// Deletes from PR_GCS_QUALIFIER; false when no row was affected.
        /// </summary>
        public bool DeleteQualifiers(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_GCS_QUALIFIER)
              .Delete(row)
              .AsNonQuery() > 0;
        }
        /// <summary>
        /// Deletes from PR_PROC_AIRWAY_INDICATOR; false when no row was affected.
        /// </summary>
        public bool DeleteIndications(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_PROC_AIRWAY_INDICATOR)
              .Delete(row)
              .AsNonQuery() > 0;
        }
        /// <summary>
        /// Deletes from PR_VENT_CHANGE_RATIONALE; false when no row was affected.
        /// </summary>
        public bool DeleteRationales(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_VENT_CHANGE_RATIONALE)
              .Delete(row)
              .AsNonQuery() > 0;
        }
        /// <summary>
        /// Deletes from PR_PROC_AIRWAY_FAIL; false when no row was affected.
        /// </summary>
        public bool DeleteReasons(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_PROC_AIRWAY_FAIL)
              .Delete(row)
              .AsNonQuery() > 0;
        }

        /// <summary>
        /// Deletes from PR_SAFETYBRIEF; false when no row was affected.
        /// </summary>
        public bool DeleteSafetyBrief(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_SAFETYBRIEF)
              .Delete(row)
              .AsNonQuery() > 0;
        }

        /// <summary>
        /// Deletes from PR_JC_TIMEOUT; false when no row was affected.
        /// </summary>
        public bool DeleteJCTimeOut(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_JC_TIMEOUT)
              .Delete(row)
              .AsNonQuery() > 0;
        }

        /// <summary>
        /// Inserts into PR_PROC_COMPLICATIONS, the table GetComplications and
        /// GetEditableComplications read.
        /// </summary>
        public bool InsertComplications(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_PROC_COMPLICATIONS)
            .Insert(row)
            .AsNonQuery() > 0;
        }
        /// <summary>
        /// Inserts into PR_PROC_COMPLICATIONS_AIRWAY, the table the airway-intubation complication
        /// getters read.
        /// </summary>
        public bool InsertAirwayIntubationComplications(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_PROC_COMPLICATIONS_AIRWAY)
            .Insert(row)
            .AsNonQuery() > 0;
        }

        /// <summary>
        /// Inserts into PR_VITALS_ECGMETHOD.
        /// </summary>
        public bool InsertECGMethods(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_VITALS_ECGMETHOD)
            .Insert(row)
            .AsNonQuery() > 0;
        }

        /// <summary>
        /// Inserts into PR_GCS_QUALIFIER.
        /// </summary>
        public bool InsertQualifiers(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_GCS_QUALIFIER)
            .Insert(row)
            .AsNonQuery() > 0;

        }
        /// <summary>
        /// Inserts into PR_PROC_AIRWAY_INDICATOR.
        /// </summary>
        public bool InsertIndications(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_PROC_AIRWAY_INDICATOR)
            .Insert(row)
            .AsNonQuery() > 0;
        }
        /// <summary>
        /// Inserts into PR_VENT_CHANGE_RATIONALE.
        /// </summary>
        public bool InsertRationales(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_VENT_CHANGE_RATIONALE)
            .Insert(row)
            .AsNonQuery() > 0;
        }
        /// <summary>
        /// Inserts into PR_PROC_AIRWAY_FAIL.
        /// </summary>
        public bool InsertReasons(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_PROC_AIRWAY_FAIL)
            .Insert(row)
            .AsNonQuery() > 0;
        }
        /// <summary>
        /// Writes to PR_PROC_DECISION, the same table InsertAbandoned uses. The row's ID value
        /// decides whether GetEditableDECToManage (ID 1) or GetEditableAbaondoned (ID 2) later
        /// finds it.
        /// </summary>
        public bool InsertDecisionToManage(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_PROC_DECISION)
            .Insert(row)
            .AsNonQuery() > 0;
        }
        /// <summary>
        /// Identical statement to InsertDecisionToManage; the two kinds of record differ only by
        /// the ID the caller puts on the row.
        /// </summary>
        public bool InsertAbandoned(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_PROC_DECISION)
            .Insert(row)
            .AsNonQuery() > 0;
        }
        /// <summary>
        /// Deletes from PR_PROC_DECISION with the given row, the same statement DeleteAbandoned
        /// runs.
        /// </summary>
        public bool DeleteDecisionToManage(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_PROC_DECISION)
              .Delete(row)
              .AsNonQuery() > 0;
        }
        /// <summary>
        /// Same table and statement as DeleteDecisionToManage; what gets deleted depends only on
        /// the row passed.
        /// </summary>
        public bool DeleteAbandoned(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_PROC_DECISION)
              .Delete(row)
              .AsNonQuery() > 0;
        }


        /// <summary>
        /// Deletes from PR_VITALS using the given row; false when nothing was affected.
        /// </summary>
        public bool DeleteVitals(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_VITALS)
                   .Delete(row).AsNonQuery() > 0;
        }

        /// <summary>
        /// Retrieve all relevant medications
        /// </summary>
        /// <param name="eventId"></param>
        /// <param name="prid"></param>
        /// <returns></returns>
        public ObservableCollection<Medications> GetMedications(decimal eventId, decimal prid)
        {
            // The gateway result is copied into a list and then into a new ObservableCollection.
            // Each call returns a separate collection, and changing it does not touch the
            // database.
            List<Medications> medsList = vitalGateway.GetMedications(eventId, prid).ToList();


            return new ObservableCollection<Medications>(medsList);
        }

        /// <summary>
        /// Same wrapping as GetMedications, but the rows come from the gateway's
        /// pertinent-medication query.
        /// </summary>
        public ObservableCollection<Medications> GetPertinentMedications(decimal eventId, decimal prid)
        {
            List<Medications> medsList = vitalGateway.GetPertinentMedications(eventId, prid).ToList();


            return new ObservableCollection<Medications>(medsList);
        }

        /// <summary>
        /// Returns CCTV calc number
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public decimal GetISCCTVAlue(string query)
        {
            // Returns the decimal the gateway computes for the given query string.
            return vitalGateway.GetISCCTVAlue(query);
        }


        /// <summary>
        /// The eventId is checked but prid is read with .Value inside the guard, so a set eventId
        /// with a null prid throws InvalidOperationException. A null eventId returns an empty row.
        /// </summary>
        public TableRow GetEditableComplications(decimal? eventId, decimal? prid)
        {
            TableRow row = null;

            if (eventId.HasValue)
            {
                row = DataContext.Current.Query(TableStringDeclarations.PR_PROC_COMPLICATIONS).SelectAllColumns()
                    .Where(new { EVENTID = eventId.Value, PRID = prid.Value })
                    .AsRows().FirstOrDefault();
            }

            if (row != null) return row;

            return DataContext.Current.Query(TableStringDeclarations.PR_PROC_COMPLICATIONS).SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// Filters PR_BLOOD_PRODUCTS by EVENTID only; a null eventId or no match gives an empty
        /// row.
        /// </summary>
        public TableRow GetEditableBloodProducts(decimal? eventId)
        {
            TableRow row = null;

            if (eventId.HasValue)
            {
                row = DataContext.Current.Query(TableStringDeclarations.PR_BLOOD_PRODUCTS).SelectAllColumns()
                    .Where(new { EVENTID = eventId.Value })
                    .AsRows().FirstOrDefault();
            }

            if (row != null) return row;

            return DataContext.Current.Query(TableStringDeclarations.PR_BLOOD_PRODUCTS).SelectAllColumns().EmptyRow();
        }


        /// <summary>
        /// Both ids must be present to query; otherwise, or on no match, an empty
        /// PR_PROC_COMPLICATIONS_AIRWAY row is returned.
        /// </summary>
        public TableRow GetEditableAirwayIntubationComplications(decimal? eventId, decimal? prid)
        {
            TableRow row = null;
            if (eventId.HasValue && prid.HasValue)
            {
                row = DataContext.Current.Query(TableStringDeclarations.PR_PROC_COMPLICATIONS_AIRWAY).SelectAllColumns()
                    .Where(new { EVENTID = eventId.Value, PRID = prid.Value })
                    .AsRows().FirstOrDefault();
            }

            if (row != null) return row;

            return DataContext.Current.Query(TableStringDeclarations.PR_PROC_COMPLICATIONS_AIRWAY).SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// Unguarded: null ids throw from .Value. A missing PR_GCS_QUALIFIER row gives an empty
        /// row.
        /// </summary>
        public TableRow GetEditableQualifiers(decimal? eventId, decimal? prid)
        {
            TableRow row = null;
            row = DataContext.Current.Query(TableStringDeclarations.PR_GCS_QUALIFIER)
                .SelectAllColumns()
                .Where(new { EVENTID = eventId.Value, PRID = prid.Value })
                .AsRows().FirstOrDefault();
            if (row != null) return row;

            return DataContext.Current.Query(TableStringDeclarations.PR_GCS_QUALIFIER)
                .SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// Unguarded like GetEditableQualifiers; falls back to an empty PR_VITALS_ECGMETHOD row.
        /// </summary>
        public TableRow GetEditableECGMethods(decimal? eventId, decimal? prid)
        {
            TableRow row = null;
            row = DataContext.Current.Query(TableStringDeclarations.PR_VITALS_ECGMETHOD)
                .SelectAllColumns()
                .Where(new { EVENTID = eventId.Value, PRID = prid.Value })
                .AsRows().FirstOrDefault();
            if (row != null) return row;

            return DataContext.Current.Query(TableStringDeclarations.PR_VITALS_ECGMETHOD)
                 .SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// Unguarded; falls back to an empty PR_PROC_AIRWAY_INDICATOR row.
        /// </summary>
        public TableRow GetEditableIndications(decimal? eventId, decimal? prid)
        {
            TableRow row = null;
            row = DataContext.Current.Query(TableStringDeclarations.PR_PROC_AIRWAY_INDICATOR)
                .SelectAllColumns()
                .Where(new { EVENTID = eventId.Value, PRID = prid.Value })
                .AsRows().FirstOrDefault();
            if (row != null) return row;

            return DataContext.Current.Query(TableStringDeclarations.PR_PROC_AIRWAY_INDICATOR)
                .SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// Unguarded; falls back to an empty PR_VENT_CHANGE_RATIONALE row.
        /// </summary>
        public TableRow GetEditableRationale(decimal? eventId, decimal? prid)
        {
            TableRow row = null;
            row = DataContext.Current.Query(TableStringDeclarations.PR_VENT_CHANGE_RATIONALE)
                .SelectAllColumns()
                .Where(new { EVENTID = eventId.Value, PRID = prid.Value })
                .AsRows().FirstOrDefault();
            if (row != null) return row;

            return DataContext.Current.Query(TableStringDeclarations.PR_VENT_CHANGE_RATIONALE)
                .SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// Unguarded; falls back to an empty PR_PROC_AIRWAY_FAIL row.
        /// </summary>
        public TableRow GetEditableReasonFails(decimal? eventId, decimal? prid)
        {
            TableRow row = null;
            row = DataContext.Current.Query(TableStringDeclarations.PR_PROC_AIRWAY_FAIL)
                .SelectAllColumns()
                .Where(new { EVENTID = eventId.Value, PRID = prid.Value })
                .AsRows().FirstOrDefault();
            if (row != null) return row;

            return DataContext.Current.Query(TableStringDeclarations.PR_PROC_AIRWAY_FAIL)
                .SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// Returns every matching row, not just the first. Null ids throw, and no match gives an
        /// empty table.
        /// </summary>
        public DataTable GetComplications(decimal? eventId, decimal? pridObject)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_PROC_COMPLICATIONS)
                 .SelectAllColumns()
                 .Where(new { EVENTID = eventId.Value, PRID = pridObject.Value })
                 .AsTable();
        }
        /// <summary>
        /// All PR_PROC_COMPLICATIONS_AIRWAY rows for the event and PRID; null ids throw.
        /// </summary>
        public DataTable GetAirwayIntubationComplications(decimal? eventId, decimal? pridObject)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_PROC_COMPLICATIONS_AIRWAY)
                 .SelectAllColumns()
                 .Where(new { EVENTID = eventId.Value, PRID = pridObject.Value })
                 .AsTable();
        }
        /// <summary>
        /// All PR_VITALS_ECGMETHOD rows for the event and PRID; null ids throw.
        /// </summary>
        public DataTable GetECGMethods(decimal? eventId, decimal? pridObject)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_VITALS_ECGMETHOD)
                 .SelectAllColumns()
                 .Where(new { EVENTID = eventId.Value, PRID = pridObject.Value })
                 .AsTable();
        }

        /// <summary>
        /// All PR_GCS_QUALIFIER rows for the event and PRID; null ids throw.
        /// </summary>
        public DataTable GetQualifiers(decimal? eventId, decimal? pridObject)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_GCS_QUALIFIER)
                 .SelectAllColumns()
                 .Where(new { EVENTID = eventId.Value, PRID = pridObject.Value })
                 .AsTable();
        }
        /// <summary>
        /// All PR_PROC_AIRWAY_INDICATOR rows for the event and PRID; null ids throw.
        /// </summary>
        public DataTable GetIndications(decimal? eventId, decimal? pridObject)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_PROC_AIRWAY_INDICATOR)
                 .SelectAllColumns()
                 .Where(new { EVENTID = eventId.Value, PRID = pridObject.Value })
                 .AsTable();
        }
        /// <summary>
        /// All PR_VENT_CHANGE_RATIONALE rows for the event and PRID; null ids throw.
        /// </summary>
        public DataTable GetRationales(decimal? eventId, decimal? pridObject)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_VENT_CHANGE_RATIONALE)
                 .SelectAllColumns()
                 .Where(new { EVENTID = eventId.Value, PRID = pridObject.Value })
                 .AsTable();
        }
        /// <summary>
        /// All PR_PROC_AIRWAY_FAIL rows for the event and PRID; null ids throw.
        /// </summary>
        public DataTable GetReasonFails(decimal? eventId, decimal? pridObject)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_PROC_AIRWAY_FAIL)
                 .SelectAllColumns()
                 .Where(new { EVENTID = eventId.Value, PRID = pridObject.Value })
                 .AsTable();
        }

        /// <summary>
        /// Guarded on both ids; otherwise, or with no match, it returns an empty PR_IMMOB_SITE row.
        /// </summary>
        public TableRow GetEditableImmobilizationSite(decimal? eventId, decimal? prid)
        {
            TableRow row = null;
            if (eventId.HasValue && prid.HasValue)
            {
                row = DataContext.Current.Query(TableStringDeclarations.PR_IMMOB_SITE).SelectAllColumns()
                    .Where(new { EVENTID = eventId.Value, PRID = prid.Value })
                    .AsRows().FirstOrDefault();
            }

            if (row != null) return row;

            return DataContext.Current.Query(TableStringDeclarations.PR_IMMOB_SITE).SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// Guarded on both ids; falls back to an empty PR_WOUNDCARE_SITE row.
        /// </summary>
        public TableRow GetEditableWoundCareSite(decimal? eventId, decimal? prid)
        {
            TableRow row = null;
            if (eventId.HasValue && prid.HasValue)
            {
                row = DataContext.Current.Query(TableStringDeclarations.PR_WOUNDCARE_SITE).SelectAllColumns()
                    .Where(new { EVENTID = eventId.Value, PRID = prid.Value })
                    .AsRows().FirstOrDefault();
            }

            if (row != null) return row;

            return DataContext.Current.Query(TableStringDeclarations.PR_WOUNDCARE_SITE).SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// Every PR_IMMOB_SITE row for the pair. Unlike the editable getter, this one has no guard,
        /// so null ids throw.
        /// </summary>
        public DataTable GetImmobilizationSite(decimal? eventId, decimal? prid)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_IMMOB_SITE)
                .SelectAllColumns()
                .Where(new { EVENTID = eventId.Value, PRID = prid.Value })
                .AsTable();

        }

        /// <summary>
        /// Every PR_WOUNDCARE_SITE row for the pair; null ids throw.
        /// </summary>
        public DataTable GetWoundCareSite(decimal? eventId, decimal? prid)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_WOUNDCARE_SITE)
                .SelectAllColumns()
                .Where(new { EVENTID = eventId.Value, PRID = prid.Value })
                .AsTable();

        }
        /// <summary>
        /// Guarded on both ids; falls back to an empty PR_IMMOB_ASSESSMENT row.
        /// </summary>
        public TableRow GetEditableImmobilizationAssessment(decimal? eventId, decimal? prid)
        {
            TableRow row = null;
            if (eventId.HasValue && prid.HasValue)
            {
                row = DataContext.Current.Query(TableStringDeclarations.PR_IMMOB_ASSESSMENT).SelectAllColumns()
                    .Where(new { EVENTID = eventId.Value, PRID = prid.Value })
                    .AsRows().FirstOrDefault();
            }

            if (row != null) return row;

            return DataContext.Current.Query(TableStringDeclarations.PR_IMMOB_ASSESSMENT).SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// Unlike the other single-row getters, there is no empty-row fallback: an unknown
        /// PAINSCALE returns null, so callers must check for it. A null Id throws from .Value.
        /// </summary>
        public TableRow GetPainScaleScore(decimal? Id)
        {
            TableRow row = null;
            row = DataContext.Current.Query(TableStringDeclarations.TB_PAINSCALE).SelectAllColumns()
                       .Where(new { PAINSCALE = Id.Value })
                       .AsRows().FirstOrDefault();
            return row;

        }

        /// <summary>
        /// All PR_IMMOB_ASSESSMENT rows for the pair; null ids throw.
        /// </summary>
        public DataTable GetImmobilizationAssessment(decimal? eventId, decimal? pridObject)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_IMMOB_ASSESSMENT)
            .SelectAllColumns()
            .Where(new { EVENTID = eventId.Value, PRID = pridObject.Value })
            .AsTable();
        }

        /// <summary>
        /// All PR_REGISTRY_CANDIDATE rows for the pair; null ids throw.
        /// </summary>
        public DataTable GetRegistryCandidate(decimal? eventId, decimal? pridObject)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_REGISTRY_CANDIDATE)
            .SelectAllColumns()
            .Where(new { EVENTID = eventId.Value, PRID = pridObject.Value })
            .AsTable();
        }
        /// <summary>
        /// Guarded on both ids; falls back to an empty PR_REGISTRY_CANDIDATE row.
        /// </summary>
        public TableRow GetEditableRegistryCandidate(decimal? eventId, decimal? pridObject)
        {
            TableRow row = null;
            if (eventId.HasValue && pridObject.HasValue)
            {
                row = DataContext.Current.Query(TableStringDeclarations.PR_REGISTRY_CANDIDATE).SelectAllColumns()
                    .Where(new { EVENTID = eventId.Value, PRID = pridObject.Value })
                    .AsRows().FirstOrDefault();
            }

            if (row != null) return row;

            return DataContext.Current.Query(TableStringDeclarations.PR_REGISTRY_CANDIDATE).SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// Guarded on both ids; falls back to an empty PR_VENT row.
        /// </summary>
        public TableRow GetEditableVentilator(decimal? eventId, decimal? prid)
        {
            TableRow row = null;
            if (eventId.HasValue && prid.HasValue)
            {
                row = DataContext.Current.Query(TableStringDeclarations.PR_VENT).SelectAllColumns()
                    .Where(new { EVENTID = eventId.Value, PRID = prid.Value })
                    .AsRows().FirstOrDefault();
            }

            if (row != null) return row;

            return DataContext.Current.Query(TableStringDeclarations.PR_VENT).SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// Looks up the PR_VENT row with PTA equal to 1 for the PRID, ignoring EVENTID. A null prid
        /// or no such row gives an empty PR_VENT row.
        /// </summary>
        public TableRow GetEditablePTAVentilator(decimal? prid)
        {
            TableRow row = null;
            if (prid.HasValue)
            {
                row = DataContext.Current.Query(TableStringDeclarations.PR_VENT).SelectAllColumns()
                    .Where(new { PTA = 1, PRID = prid.Value })
                    .AsRows().FirstOrDefault();
            }

            if (row != null) return row;

            return DataContext.Current.Query(TableStringDeclarations.PR_VENT).SelectAllColumns().EmptyRow();
        }


        /// <summary>
        /// Inserts into PR_REGISTRY_CANDIDATE; true when a row was affected.
        /// </summary>
        public bool InsertPotentialRegistry(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_REGISTRY_CANDIDATE)
                .Insert(row).AsNonQuery() > 0;
        }

        /// <summary>
        /// Deletes from PR_REGISTRY_CANDIDATE with the given row.
        /// </summary>
        public bool DeletePotentialRegistry(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_REGISTRY_CANDIDATE)
                .Delete(row)
                .AsNonQuery() > 0;
        }
        /// <summary>
        /// Inserts into PR_IMMOB_SITE.
        /// </summary>
        public bool InsertImmobilizationSite(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_IMMOB_SITE)
            .Insert(row)
            .AsNonQuery() > 0;
        }

        /// <summary>
        /// Deletes from PR_IMMOB_SITE with the given row.
        /// </summary>
        public bool DeleteImmobilizationSite(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_IMMOB_SITE)
                .Delete(row)
                .AsNonQuery() > 0;
        }

        /// <summary>
        /// Inserts into PR_IMMOB_ASSESSMENT.
        /// </summary>
        public bool InsertImmobilizationAssessment(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_IMMOB_ASSESSMENT)
            .Insert(row)
            .AsNonQuery() > 0;
        }

        /// <summary>
        /// Deletes from PR_IMMOB_ASSESSMENT with the given row.
        /// </summary>
        public bool DeleteImmobilizationAssessment(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_IMMOB_ASSESSMENT)
                .Delete(row)
                .AsNonQuery() > 0;
        }

        /// <summary>
        /// Inserts into PR_WOUNDCARE_SITE.
        /// </summary>
        public bool InsertWoundCareSite(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_WOUNDCARE_SITE)
            .Insert(row)
            .AsNonQuery() > 0;
        }

        /// <summary>
        /// Deletes from PR_WOUNDCARE_SITE with the given row.
        /// </summary>
        public bool DeleteWoundCareSite(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_WOUNDCARE_SITE)
                .Delete(row)
                .AsNonQuery() > 0;
        }

        /// <summary>
        /// Returns the PR_PAIN_QUALITY row for the pair, or an empty one, with three extra
        /// comment-related columns added to either.
        /// </summary>
        public TableRow GetEditablePainQuality(decimal? eventId, decimal? pridObject)
        {
            TableRow row = null;

            if (eventId.HasValue && pridObject.HasValue)
            {
                row = DataContext.Current.Query(TableStringDeclarations.PR_PAIN_QUALITY).SelectAllColumns()
                    .Where(new { EVENTID = eventId.Value, PRID = pridObject.Value })
                    .AsRows().FirstOrDefault();
            }

            row = row ?? DataContext.Current.Query(TableStringDeclarations.PR_PAIN_QUALITY)
                .SelectAllColumns()
                .EmptyRow();

            // The extra columns are added to found and empty rows alike, with both flags starting
            // false and the text empty, so callers can bind them without checking whether the row
            // came from the table.
            row.Add("CANCOMMENTOVERWRITEVISIBLE", false);
            row.Add("ISCOMMENTOVERWRITE", false);
            row.Add("COMMENTSTRING", string.Empty);
            return row;
        }

        public TableRow GetEditableIntubation(decimal? eventId, decimal? prId)
        {
            TableRow row = null;

            // Only these ten columns are selected, so both the found row and the empty fallback
            // carry just these; reading any other PR_PROC_INTUBATION column from the result will
            // not find it.
            string[] Fileds = 
            {         
                ColumnStringDeclarations.MALLAMPATI,            
                        ColumnStringDeclarations.SELLICK_MANUEVER,    
                        ColumnStringDeclarations.LARYNGOSCOPIC,
                        ColumnStringDeclarations.STYLET,   
                        ColumnStringDeclarations.CUFF_FILL,
                        ColumnStringDeclarations.CUFF_FILL_QUANTITY, 
                        ColumnStringDeclarations.LARYNGOSCOPIC_BLADE, 
                        ColumnStringDeclarations.PRID,
                        ColumnStringDeclarations.EVENTID, 
                        ColumnStringDeclarations.SQL_PR_PROC_INTUBATION_ID,
            };
            // Both ids are needed to query; without either, the narrowed empty row is returned.
            if (eventId.HasValue && prId.HasValue)
            {

                row = DataContext.Current.Query(TableStringDeclarations.PR_PROC_INTUBATION)
                    .Select(Fileds)
                    .Where(new { EVENTID = eventId.Value, PRID = prId.Value })
                    .AsRows().FirstOrDefault();
            }

            // The fallback uses the same column list, so found and empty rows have the same shape.
            if (row != null) return row;

            return DataContext.Current.Query(TableStringDeclarations.PR_PROC_INTUBATION)
                .Select(Fileds)
                .EmptyRow();
        }
        /// <summary>
        /// Fixes ID at 1 within PR_PROC_DECISION. A missing id or no such row gives an empty row.
        /// </summary>
        public TableRow GetEditableDECToManage(decimal? eventId, decimal? prId)
        {
            TableRow row = null;
            if (eventId.HasValue && prId.HasValue)
            {
                row = DataContext.Current.Query(TableStringDeclarations.PR_PROC_DECISION)
                    .SelectAllColumns()
                    .Where(new { EVENTID = eventId.Value, PRID = prId.Value, ID = 1 })
                    .AsRows().FirstOrDefault();
            }
            if (row != null) return row;

            return DataContext.Current.Query(TableStringDeclarations.PR_PROC_DECISION).SelectAllColumns().EmptyRow();

        }
        /// <summary>
        /// Same table as GetEditableDECToManage, with ID fixed at 2 instead of 1.
        /// </summary>
        public TableRow GetEditableAbaondoned(decimal? eventId, decimal? prId)
        {
            TableRow row = null;
            if (eventId.HasValue && prId.HasValue)
            {
                row = DataContext.Current.Query(TableStringDeclarations.PR_PROC_DECISION)
                    .SelectAllColumns()
                    .Where(new { EVENTID = eventId.Value, PRID = prId.Value, ID = 2 })
                    .AsRows().FirstOrDefault();
            }
            if (row != null) return row;

            return DataContext.Current.Query(TableStringDeclarations.PR_PROC_DECISION).SelectAllColumns().EmptyRow();
        }
        /// <summary>
        /// Unfiltered: returns the first CMDFAC_PAIN_QUALITY_LABELS row, or an empty row when the
        /// table is empty.
        /// </summary>
        public TableRow GetPainQualityLabels()
        {
            TableRow row = null;

            row = DataContext.Current.Query(TableStringDeclarations.CMDFAC_PAIN_QUALITY_LABELS)
                .SelectAllColumns()
                .AsRows().FirstOrDefault();

            if (row == null) return DataContext.Current.Query(TableStringDeclarations.CMDFAC_PAIN_QUALITY_LABELS)
                .SelectAllColumns().EmptyRow();

            return row;
        }


        /// <summary>
        /// Deletes from PR_PROCEDURES, the table the editable procedure row comes from, with the
        /// given row.
        /// </summary>
        public bool DeleteMedications(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_PROCEDURES)
                      .Delete(row).AsNonQuery() > 0;
        }

        /// <summary>
        /// Deletes from PR_NEGATIVE, the table SavePRNegative writes to, with the given row.
        /// </summary>
        public bool DeletePertinentMedications(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_NEGATIVE)
                     .Delete(row).AsNonQuery() > 0;
        }

        /// <summary>
        /// The drop-down number is passed unchanged to the gateway.
        /// </summary>
        public IEnumerable<LookupValue> GetPainQualityLookup(decimal dropDownNumber)
        {
            return vitalGateway.GetPainQualityLookup(dropDownNumber);
        }

        /// <summary>
        /// Deletes record for specific prid and scaleid number
        /// </summary>
        /// <param name="prid">specific patient report identifier</param>
        /// <param name="IdentityColumn">specific identity column identifier</param>
        /// <returns>returns true or false based on db operation</returns>
        public bool DeleteScaleId(decimal? prid, decimal? IdentityColumn)
        {
            // Delegates the delete and its true-or-false result entirely to the gateway.
            return vitalGateway.DeleteScaleId(prid, IdentityColumn);

        }

        /// <summary>
        /// Both ids are required to query PR_IABP; otherwise, or with no match, an empty row is
        /// returned.
        /// </summary>
        public TableRow GetEditableIabpMaintenance(decimal? prid, decimal? sequenceId)
        {
            TableRow row = null;
            if (prid.HasValue && sequenceId.HasValue)
            {
                // The nullable sequenceId is passed without .Value, but inside this guard it has a
                // value, and boxing a non-null decimal? yields a plain decimal, so it filters the
                // same way.
                row = DataContext.Current.Query(TableStringDeclarations.PR_IABP).SelectAllColumns()
                .Where(new { PRID = prid.Value, SEQUENCEID = sequenceId })
                .AsRows().FirstOrDefault();
            }

            if (row != null) return row;

            return DataContext.Current.Query(TableStringDeclarations.PR_IABP).SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// Returns the gateway's sequence value for the PRID; the result may be null.
        /// </summary>
        public decimal? GetCriticalCareSequence(decimal? prid)
        {
            return vitalGateway.GetCriticalCareSequence(prid);
        }
        /// <summary>
        /// Both arguments are passed unchanged to the gateway; the result may be null.
        /// </summary>
        public decimal? GetBloodAdminSequence(decimal? prid, decimal? pta)
        {
            return vitalGateway.GetBloodAdminSequence(prid, pta);
        }
        /// <summary>
        /// All ten strings are passed unchanged, in order, to the gateway, which returns the
        /// matching code or null.
        /// </summary>
        public decimal? GetNEMSIS3ProcedureCode(string Procedure, string Field1, string Field2, string Field3, string Field4, string Field5,
            string Field6, string Field7, string Field8, string Field9)
        {
            return vitalGateway.GetNEMSIS3ProcedureCode(Procedure, Field1, Field2, Field3, Field4, Field5,
                Field6, Field7, Field8, Field9);
        }
        /// <summary>
        /// Same arguments as GetNEMSIS3ProcedureCode plus a Command string, returning the gateway's
        /// result table.
        /// </summary>
        public DataTable GetNEMSIS3ProcedureCodeSearch(string Command, string Procedure, string Field1, string Field2, string Field3, string Field4, string Field5,
            string Field6, string Field7, string Field8, string Field9)
        {
            return vitalGateway.GetNEMSIS3ProcedureCodeSearch(Command, Procedure, Field1, Field2, Field3, Field4, Field5,
                Field6, Field7, Field8, Field9);
        }

        /// <summary>
        /// Guarded on both ids; falls back to an empty PR_SAFETYBRIEF row.
        /// </summary>
        public TableRow GetEditableSafetyBrief(decimal? eventId,
            decimal? prid)
        {
            TableRow row = null;

            if (eventId.HasValue && prid.HasValue)
            {
                row = DataContext.Current.Query(TableStringDeclarations.PR_SAFETYBRIEF)
                    .SelectAllColumns()
                    .Where(new { EVENTID = eventId.Value, PRID = prid.Value })
                    .AsRows().FirstOrDefault();
            }

            if (row != null) return row;

            return DataContext.Current.Query(TableStringDeclarations.PR_SAFETYBRIEF)
                .SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// Despite the Editable prefix, this returns every PR_JC_TIMEOUT row for the pair as a
        /// table. It has no guard, so null ids throw.
        /// </summary>
        public DataTable GetEditableJCTimeOut(decimal? eventId,
          decimal? prid)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_JC_TIMEOUT)
               .SelectAllColumns()
             .Where(new { EVENTID = eventId.Value, PRID = prid.Value })
               .AsTable();
        }

        /// <summary>
        /// Returns the first PR_JC_TIMEOUT row for the pair, or an empty row whose columns give the
        /// table's shape when ids are missing or nothing matches.
        /// </summary>
        public TableRow GetJCTimeOutSchema(decimal? eventId,
          decimal? prid)
        {
            TableRow row = null;

            if (eventId.HasValue && prid.HasValue)
            {
                row = DataContext.Current.Query(TableStringDeclarations.PR_JC_TIMEOUT)
                    .SelectAllColumns()
                    .Where(new { EVENTID = eventId.Value, PRID = prid.Value })
                    .AsRows().FirstOrDefault();
            }

            if (row != null) return row;

            return DataContext.Current.Query(TableStringDeclarations.PR_JC_TIMEOUT)
                .SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// Lookup values come from the gateway for the given PRID.
        /// </summary>
        public IEnumerable<LookupValue> GetCriticalCareStaffAction(decimal? prid)
        {
            return vitalGateway.GetCriticalCareStaffAction(prid);
        }
        /// <summary>
        /// Lookup values come from the gateway, with no filter passed.
        /// </summary>
        public IEnumerable<LookupValue> GetCriticalCareAction()
        {
            return vitalGateway.GetCriticalCareAction();
        }
        /// <summary>
        /// The PRID and the hide flag are passed unchanged to the gateway.
        /// </summary>
        public IEnumerable<LookupValue> GetProcedures(decimal prid, bool isHideByStaff)
        {
            return vitalGateway.GetProcedures(prid, isHideByStaff);
        }
        /// <summary>
        /// Lookup values for the PRID come from the gateway.
        /// </summary>
        public IEnumerable<LookupValue> GetAssessedBy(decimal? prid)
        {
            return vitalGateway.GetAssessedBy(prid);
        }
        /// <summary>
        /// Lookup values for the PRID come from the gateway.
        /// </summary>
        public IEnumerable<LookupValue> GetProcedureCrewId(decimal? prid)
        {
            return vitalGateway.GetProcedureCrewId(prid);
        }
        /// <summary>
        /// The id string is passed unchanged to the gateway.
        /// </summary>
        public IEnumerable<LookupValue> GetProcedureRationaleId(string cmdfacId)
        {
            return vitalGateway.GetProcedureRationaleId(cmdfacId);
        }

        /// <summary>
        /// Retrieve the EventID of previous record(s) from PR_PROCEDURES
        /// </summary>
        /// <param name="procedureName"></param>
        /// <param name="dt"></param>
        /// <param name="prid"></param>
        /// <returns></returns>
        public DataTable GetEventIDFromProcedures(string procedureName, DateTime dt, decimal? prid)
        {
            // The procedure name, date and PRID are passed unchanged to the gateway.
            return vitalGateway.GetEventIDFromProcedures(procedureName, dt, prid);
        }

        public DataTable GetEditablePainScale(decimal? eventId,
            decimal? pridObject, string FieldCriteria,
            decimal? ScaleId)
        {
            // This overload returns a table built by the gateway using the field criteria and
            // scale id. The two-argument overload below returns a single row from PR_PAINSCALE
            // instead.
            return vitalGateway.GetEditablePainScale(eventId, pridObject, FieldCriteria, ScaleId);
        }
        /// <summary>
        /// Runs a full select on any table with the given column-to-value pairs. How an empty or
        /// null dictionary is handled is left to Where.
        /// </summary>
        public DataTable GetDataTable(string tableName, Dictionary<string, object> criteria)
        {
            return DataContext.Current.Query(tableName)
                .SelectAllColumns()
                .Where(criteria)
                .AsTable();
        }

        /// <summary>
        /// A null column list selects every column; otherwise the empty row carries only the listed
        /// columns.
        /// </summary>
        public TableRow GetBlankTableRow(string tableName, string[] columns)
        {
            if (columns == null) return DataContext.Current.Query(tableName).SelectAllColumns().EmptyRow();

            return DataContext.Current.Query(tableName).Select(columns).EmptyRow();
        }

        /// <summary>
        /// Returns the gateway's text for the code.
        /// </summary>
        public string GetNemsis3ProcedureCodeText(decimal Nemsis3Code)
        {
            return vitalGateway.GetNemsis3ProcedureCodeText(Nemsis3Code);
        }

        /// <summary>
        /// Returns the PR_PAINSCALE row for the pair, or an empty one, with COMMENTSTRING added as
        /// an empty string in both cases.
        /// </summary>
        public TableRow GetEditablePainScale(decimal? eventId,
            decimal? pridObject)
        {
            TableRow row = null;

            if (eventId.HasValue && pridObject.HasValue)
            {
                row = DataContext.Current.Query(TableStringDeclarations.PR_PAINSCALE)
                    .SelectAllColumns()
                    .Where(new { EVENTID = eventId.Value, PRID = pridObject.Value })
                    .AsRows().FirstOrDefault();
            }

            row = row ?? DataContext.Current.Query(TableStringDeclarations.PR_PAINSCALE)
                .SelectAllColumns()
                .EmptyRow();

            row.Add("COMMENTSTRING", string.Empty);
            return row;
        }


        /// <summary>
        /// Generic single-row fetch with empty-row fallback. A null criteria dictionary throws
        /// NullReferenceException at the key count.
        /// </summary>
        public TableRow GetTableRow(string tableName, Dictionary<string, object> criteria)
        {
            TableRow row;
            // An empty dictionary skips Where entirely, so the first row of the whole table is
            // returned.
            if (criteria.Keys.Count > 0)
            {
                row = DataContext.Current.Query(tableName)
                    .SelectAllColumns()
                    .Where(criteria)
                    .AsRows().FirstOrDefault();
            }
            else
            {
                row = DataContext.Current.Query(tableName)
                    .SelectAllColumns()
                    .AsRows().FirstOrDefault();
            }
            // When nothing matches, the fallback is an empty row shaped like the table, never
            // null.
            if (row != null) return row;

            return DataContext.Current.Query(tableName).SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// Retrieve Pertinent record based on EVENTID and prid.
        /// </summary>
        /// <param name="prid"></param>
        /// <param name="eventId"></param>
        /// <returns></returns>
        public DataTable GetPertinentProcedureRecord(decimal? prid, decimal? eventId)
        {
            // Both ids are passed unchanged, in this order, to the gateway.
            return vitalGateway.GetPertinentProcedureRecord(prid, eventId);
        }

        /// <summary>
        /// Retrieve Pertinent record from PR_PROCEDURES
        /// </summary>
        /// <returns></returns>
        public DataTable GetPertinentProcedureRecordFromTable()
        {
            // Takes no arguments; the gateway decides which rows are returned.
            return vitalGateway.GetPertinentProcedureRecordFromTable();
        }

        /// <summary>
        /// Retrieve MEDID from PR_PROCEDURES table
        /// </summary>
        /// <param name="eventId"></param>
        /// <param name="prid"></param>
        /// <returns></returns>
        public DataTable GetPertinetMedicationID(decimal? eventId, decimal? prid)
        {
            // Both ids are passed unchanged to the gateway.
            return vitalGateway.GetPertinetMedicationID(eventId, prid);
        }
    }
}
