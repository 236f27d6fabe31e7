/*
 * Turns the rows of one procedure into a single comment sentence. Each public Get…Comment method
 * lists labelled parts in a fixed order, and most add the shared Outcome parts at the end, then
 * hand them to Sentence. Text reads a column, splits any multi-value text and maps each value
 * through the static Lookups dictionary. Part drops any pair whose text is empty. Sentence joins
 * what is left with ", " and adds a full stop. While Lookups is unset, stored values appear as
 * they are, and if every part is empty the result is an empty string with no full stop.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;

using pelsaZo.Data.Repositories;
using pelsaZo.Domain;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Builds the generated part of a procedure's stored comment: the procedure's chosen values as
    /// "Label: text" pairs, joined by ", " and closed with a full stop. Values are turned into
    /// their display text through Lookups, which the vitals window fills with the lookups of the
    /// open procedure; a value with no lookup entry is written as it is stored.
    /// </summary>
    public static class CommentGenerator
    {
        /// <summary>
        /// Text splits a stored multi-value column on these characters. Both are treated alike, so
        /// "A;B" and "A,B" give the same values.
        /// </summary>
        private static readonly char[] ValueSeparators = { ';', ',' };

        /// <summary>
        /// Lookup lists by lookup name; null while no vitals window is open.
        /// </summary>
        public static Dictionary<string, ObservableCollection<object>> Lookups { get; set; }

        #region Procedures

        /// <summary>
        /// Action and Via come from the procedure row. Airway complications and the failure reason
        /// come from the ID column of their own rows, and the shared outcome parts follow. A null
        /// airwayComplications or reasonsFailed row just drops that part.
        /// </summary>
        public static string GetAirwayComment(TableRow procedure, TableRow complications, TableRow airwayComplications, TableRow reasonsFailed)
        {
            return Sentence(new[]
            {
                Part("Action", Text(procedure, ColumnStringDeclarations.FIELD3, LookupStringDeclarations.AIRWAYACTION)),
                Part("Via", Text(procedure, ColumnStringDeclarations.FIELD7, LookupStringDeclarations.VIA)),
                Part("Airway Complications", Text(airwayComplications, ColumnStringDeclarations.ID, LookupStringDeclarations.COMPLICATIONAIRWAYINTUBATION)),
                Part("Reason Failed", Text(reasonsFailed, ColumnStringDeclarations.ID, LookupStringDeclarations.REASONFAIL)),
            }.Concat(Outcome(procedure, complications)));
        }

        /// <summary>
        /// Product and blood type both come from the bloodProduct row, so with a null bloodProduct
        /// only the outcome parts remain.
        /// </summary>
        public static string GetBloodAdministrationComment(TableRow procedure, TableRow complications, TableRow bloodProduct)
        {
            return Sentence(new[]
            {
                Part("Product", Text(bloodProduct, ColumnStringDeclarations.BLOOD_PRODUCT, LookupStringDeclarations.BLOODPRODUCT)),
                Part("Blood Type", Text(bloodProduct, ColumnStringDeclarations.BLOOD_TYPE, LookupStringDeclarations.BLOODTYPE)),
            }.Concat(Outcome(procedure, complications)));
        }

        public static string GetCardiacComment(TableRow procedure, TableRow complications)
        {
            // This is the display text for the Action part; the switch below still tests the
            // stored FIELD3 value.
            string action = Text(procedure, ColumnStringDeclarations.FIELD3, LookupStringDeclarations.CARDIACACTION);
            var parts = new List<string> { Part("Action", action) };
            // The stored action, not its display text, picks which extra parts follow, so these
            // case labels must match stored values. Any other action gets only Action and the
            // outcome parts. The same columns change meaning with the action: FIELD5 is Leads for
            // "12-Lead EKG" but Energy for "Defibrillation".
            switch (procedure[ColumnStringDeclarations.FIELD3].ToSafeString())
            {
                case "12-Lead EKG":
                    parts.Add(Part("Leads", Text(procedure, ColumnStringDeclarations.FIELD5, LookupStringDeclarations.LEAD)));
                    break;
                case "Cardioversion":
                case "Defibrillation":
                    parts.Add(Part("Type", Text(procedure, ColumnStringDeclarations.FIELD6, LookupStringDeclarations.CARDIACTYPE)));
                    parts.Add(Part("Energy", Text(procedure, ColumnStringDeclarations.FIELD5, LookupStringDeclarations.CARDIACENERGYSETTING)));
                    parts.Add(Part("Defib Type", Text(procedure, ColumnStringDeclarations.FIELD4, LookupStringDeclarations.DEFIBTYPE)));
                    break;
                case "Internal Pacing":
                case "External Pacing":
                    parts.Add(Part("Energy", Text(procedure, ColumnStringDeclarations.FIELD5, LookupStringDeclarations.CARDIACENERGYSETTING)));
                    parts.Add(Part("HR", Text(procedure, ColumnStringDeclarations.FIELD4, LookupStringDeclarations.HR)));
                    parts.Add(Part("Pacing Mode", Text(procedure, ColumnStringDeclarations.FIELD6, LookupStringDeclarations.PACINGMODE)));
                    break;
                case "CPR":
                case "Mechanical CPR":
                    parts.Add(Part("Type", Text(procedure, ColumnStringDeclarations.FIELD5, LookupStringDeclarations.CARDIACCPRTYPE)));
                    parts.Add(Part("Compression Rate", Text(procedure, ColumnStringDeclarations.FIELD6, LookupStringDeclarations.COMPRESSIONRATE)));
                    break;
            }
            return Sentence(parts.Concat(Outcome(procedure, complications)));
        }

        public static string GetChildBirthComment(TableRow procedure, TableRow complications, TableRow fetalAssessment)
        {
            // The fetal assessment columns are named by literal strings, not column constants. A
            // null fetalAssessment leaves just Action and the outcome parts.
            return Sentence(new[]
            {
                Part("Action", Text(procedure, ColumnStringDeclarations.FIELD3, LookupStringDeclarations.CHILDBIRTHACTION)),
                Part("Variability", Text(fetalAssessment, "VARIABLITY", LookupStringDeclarations.CHILDBIRTHVARIABILITY)),
                Part("Accelerations", Text(fetalAssessment, "ACCELERATIONS", LookupStringDeclarations.ACCELERATIONS)),
                Part("Decelerations", Text(fetalAssessment, "DECELERATIONS", LookupStringDeclarations.DECELERATIONS)),
                Part("UC Strength", Text(fetalAssessment, "STRENGTH", LookupStringDeclarations.CHILDBIRTHUCSTRENGTH)),
                Part("DTR", Text(fetalAssessment, "DTR", LookupStringDeclarations.CHILDBIRTHDTR)),
            }.Concat(Outcome(procedure, complications)));
        }

        public static string GetCriticalCareComment(TableRow procedure, TableRow complications)
        {
            string action = Text(procedure, ColumnStringDeclarations.FIELD3, LookupStringDeclarations.CRITICALACTION);
            return Sentence(new[] { Part("Action", action) }.Concat(Outcome(procedure, complications)));
        }

        public static string GetIabpMaintenanceComment(TableRow iabp, TableRow procedure)
        {
            // Every filled non-key column of the iabp row is listed under the single "IABP
            // Maintenance" label, and no outcome parts are added.
            return Sentence(new[] { Part("IABP Maintenance", RowSummary(iabp)) });
        }

        public static string GetDrainComment(TableRow procedure, TableRow complications, string procedureName)
        {
            // The first part is labelled with the procedureName passed in and shows the
            // DRAINACTION display of FIELD3. The "Action" part is the raw FIELD2 text with no
            // lookup.
            return Sentence(new[]
            {
                Part(procedureName, Text(procedure, ColumnStringDeclarations.FIELD3, LookupStringDeclarations.DRAINACTION)),
                Part("Action", procedure[ColumnStringDeclarations.FIELD2].ToSafeString()),
                Part("Side", Text(procedure, ColumnStringDeclarations.FIELD4, LookupStringDeclarations.DRAINSIDE)),
            }.Concat(Outcome(procedure, complications)));
        }

        public static string GetExtricationComment(TableRow procedure, TableRow complications, string procedureName)
        {
            // The procedure name stands alone with no label. If it is null or empty, Sentence
            // drops it and only the outcome parts are left.
            return Sentence(new[] { procedureName }.Concat(Outcome(procedure, complications)));
        }

        public static string GetHospitalNotifyComment(TableRow procedure, TableRow registryCandidate)
        {
            // No outcome parts are added, so success, response and complications never appear in
            // this comment.
            return Sentence(new[]
            {
                Part("Alert", Text(procedure, ColumnStringDeclarations.FIELD1, LookupStringDeclarations.ALERTTYPE)),
                Part("Method", Text(procedure, ColumnStringDeclarations.FIELD3, LookupStringDeclarations.HOSPNOTIFYMETHOD)),
                Part("Registry Candidate", Text(registryCandidate, ColumnStringDeclarations.ID, LookupStringDeclarations.POTENTIALREG)),
            });
        }

        public static string GetIntubationComment(TableRow procedure, TableRow complications, TableRow intubation, TableRow airwayComplications)
        {
            // Mallampati is given a null lookup name, so Text returns its stored value unchanged.
            return Sentence(new[]
            {
                Part("Method", Text(procedure, ColumnStringDeclarations.FIELD3, LookupStringDeclarations.INTUBATIONMETHOD)),
                Part("Verified By", Text(procedure, ColumnStringDeclarations.FIELD4, LookupStringDeclarations.VERIFICATION)),
                Part("Secured Via", Text(procedure, ColumnStringDeclarations.FIELD6, LookupStringDeclarations.SECUREDVIA)),
                Part("Blade", Text(intubation, ColumnStringDeclarations.LARYNGOSCOPIC_BLADE, LookupStringDeclarations.LARYGNGOSCOPBLADE)),
                Part("Mallampati", Text(intubation, ColumnStringDeclarations.MALLAMPATI, null)),
                Part("Airway Complications", Text(airwayComplications, ColumnStringDeclarations.ID, LookupStringDeclarations.COMPLICATIONAIRWAYINTUBATION)),
            }.Concat(Outcome(procedure, complications)));
        }

        public static string GetIVComment(TableRow procedure, TableRow complications)
        {
            return Sentence(new[]
            {
                Part("Type", Text(procedure, ColumnStringDeclarations.FIELD3, LookupStringDeclarations.IVTYPE)),
                Part("Site", Text(procedure, ColumnStringDeclarations.FIELD1, LookupStringDeclarations.IVSITE)),
            }.Concat(Outcome(procedure, complications)));
        }

        public static string GetImmobilizationComment(TableRow procedure, TableRow complications, TableRow site, TableRow assessment)
        {
            // The Site part comes from the site row's ID column, looked up in IMMOBSITE.
            return Sentence(new[]
            {
                Part("Action", Text(procedure, ColumnStringDeclarations.FIELD3, LookupStringDeclarations.IMMOBILIZATIONACTION)),
                Part("Site", Text(site, ColumnStringDeclarations.ID, LookupStringDeclarations.IMMOBSITE)),
            }.Concat(Outcome(procedure, complications)));
        }

        public static string GetLabComment(TableRow procedure, TableRow complications, DataView labs)
        {
            // Each lab row adds one part built from its own "Label: value" pairs, and the outcome
            // parts come after all of them.
            var parts = new List<string>();
            // A null view adds no lab parts; the outcome parts are still produced.
            if (labs != null)
            {
                foreach (DataRowView lab in labs)
                {
                    // Key columns are skipped. Each remaining column is labelled from its name and
                    // formatted, and empty pairs are dropped. A lab row with nothing filled in
                    // gives an empty part, which Sentence later removes.
                    parts.Add(lab.Row.Table.Columns.Cast<DataColumn>()
                        .Where(c => !IsKeyColumn(c.ColumnName))
                        .Select(c => Part(Label(c.ColumnName), Format(lab[c.ColumnName])))
                        .Where(p => p.Length > 0).Join(", "));
                }
            }
            return Sentence(parts.Concat(Outcome(procedure, complications)));
        }

        public static string GetMDConsultComment(TableRow procedure)
        {
            return Sentence(new[]
            {
                Part("MD", procedure[ColumnStringDeclarations.FIELD1].ToSafeString()),
                Part("Method", Text(procedure, ColumnStringDeclarations.FIELD3, LookupStringDeclarations.MDCONSULTMETHOD)),
                Part("Facility", Text(procedure, ColumnStringDeclarations.FIELD2, LookupStringDeclarations.FACILITY)),
                Part("Successful", Text(procedure, ColumnStringDeclarations.S, LookupStringDeclarations.SUCCESSFUL)),
            });
        }

        public static string GetMedicationComment(TableRow procedure, TableRow complications)
        {
            // Dose joins the stored amount and the unit display with a space. Trim removes that
            // space when either side is empty: "5" and "mg" give "5 mg", "5" alone gives "5", and
            // nothing at all drops the Dose part.
            string dose = (procedure[ColumnStringDeclarations.FIELD1].ToSafeString() + " " + Text(procedure, ColumnStringDeclarations.FIELD6, LookupStringDeclarations.MEDICATIONUNIT)).Trim();
            // Complications here are looked up in MEDICATIONCOMPLICATION instead of the default
            // complication list.
            return Sentence(new[]
            {
                Part("Medication", Text(procedure, ColumnStringDeclarations.FIELD3, LookupStringDeclarations.MEDICATION)),
                Part("Dose", dose),
                Part("Route", Text(procedure, ColumnStringDeclarations.FIELD2, LookupStringDeclarations.MEDICATIONROUTE)),
                Part("Concentration", procedure[ColumnStringDeclarations.FIELD9].ToSafeString()),
                Part("Lot", procedure[ColumnStringDeclarations.FIELD5].ToSafeString()),
            }.Concat(Outcome(procedure, complications, LookupStringDeclarations.MEDICATIONCOMPLICATION)));
        }

        public static string GetOperationsComment(TableRow procedure)
        {
            return Sentence(new[]
            {
                Part("Action", Text(procedure, ColumnStringDeclarations.FIELD3, LookupStringDeclarations.OPERATIONACTION)),
                Part("Successful", Text(procedure, ColumnStringDeclarations.S, LookupStringDeclarations.SUCCESSFUL)),
            });
        }

        public static string GetRescueComment(TableRow procedure, TableRow complications)
        {
            return Sentence(new[]
            {
                Part("Type", Text(procedure, ColumnStringDeclarations.FIELD3, LookupStringDeclarations.RESCUETYPES)),
                Part("Hydraulics", Text(procedure, ColumnStringDeclarations.FIELD1, LookupStringDeclarations.HYDRAULICS)),
                Part("Tools", Text(procedure, ColumnStringDeclarations.FIELD2, LookupStringDeclarations.RESCUETOOLS)),
                Part("Rehab", Text(procedure, ColumnStringDeclarations.FIELD4, LookupStringDeclarations.RESCUEREHABS)),
                Part("Activation", Text(procedure, ColumnStringDeclarations.FIELD5, LookupStringDeclarations.RESCUEACTIVATIONS)),
            }.Concat(Outcome(procedure, complications)));
        }

        public static string GetTitrateComment(TableRow procedure, TableRow complications)
        {
            // The dose is joined the same way as in the medication comment, but the amount comes
            // from FIELD2 and is shown as Rate. The medication name is the raw FIELD1 text with no
            // lookup.
            string dose = (procedure[ColumnStringDeclarations.FIELD2].ToSafeString() + " " + Text(procedure, ColumnStringDeclarations.FIELD6, LookupStringDeclarations.MEDICATIONUNIT)).Trim();
            return Sentence(new[]
            {
                Part("Medication", procedure[ColumnStringDeclarations.FIELD1].ToSafeString()),
                Part("Rate", dose),
                Part("Route", Text(procedure, ColumnStringDeclarations.FIELD3, LookupStringDeclarations.TITRATEROUTE)),
            }.Concat(Outcome(procedure, complications)));
        }

        public static string GetVentilatorComment(TableRow procedure, TableRow complications, TableRow ventilator)
        {
            // All three parts come from the ventilator row, and the action lookup is named by the
            // literal "VENTACTION".
            return Sentence(new[]
            {
                Part("Action", Text(ventilator, ColumnStringDeclarations.ACTION, "VENTACTION")),
                Part("Mode", Text(ventilator, ColumnStringDeclarations.VENT_MODE, LookupStringDeclarations.VENTMODE)),
                Part("Breath Type", Text(ventilator, ColumnStringDeclarations.BREATH_TYPE, LookupStringDeclarations.BREATHTYPE)),
            }.Concat(Outcome(procedure, complications)));
        }

        public static string GetWoundCareComment(TableRow procedure, TableRow complications, TableRow site)
        {
            return Sentence(new[]
            {
                Part("Action", Text(procedure, ColumnStringDeclarations.FIELD3, LookupStringDeclarations.WOUNDCAREACTION)),
                Part("Site", Text(site, ColumnStringDeclarations.ID, LookupStringDeclarations.WOUNDCARESITE)),
            }.Concat(Outcome(procedure, complications)));
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The parts every procedure shares: success, response and complications.
        /// </summary>
        private static IEnumerable<string> Outcome(TableRow procedure, TableRow complications, string complicationLookup = LookupStringDeclarations.COMPLICATIONS)
        {
            // Outcome is a lazy iterator, so these parts are built only when Sentence enumerates
            // them. They always come last and in this order.
            yield return Part("Successful", Text(procedure, ColumnStringDeclarations.S, LookupStringDeclarations.SUCCESSFUL));
            yield return Part("Response", Text(procedure, ColumnStringDeclarations.RESPONSE, LookupStringDeclarations.RESPONSE));
            // Complications are read from the COMPLICATION column of the complications row.
            // complicationLookup names the list to use, which lets the medication comment swap it.
            yield return Part("Complications", Text(complications, ColumnStringDeclarations.COMPLICATION, complicationLookup));
        }

        /// <summary>
        /// The display text of a column: each of its ';' or ',' separated values is looked up in
        /// the named lookup; values without an entry are kept as stored.
        /// </summary>
        private static string Text(TableRow row, string column, string lookupName)
        {
            // A missing row contributes nothing, and Part then drops every pair built from it.
            if (row == null)
            {
                return string.Empty;
            }
            string stored = Format(row[column]);
            ObservableCollection<object> lookup = null;
            // With no stored value, no Lookups, no lookup name or no list under that name, the
            // stored text is shown as is. This lets comments still build before Lookups has been
            // filled.
            if (stored.Length == 0 || Lookups == null || lookupName == null || !Lookups.TryGetValue(lookupName, out lookup) || lookup == null)
            {
                return stored;
            }
            // Text is split only when a separator is present. RemoveEmptyEntries discards gaps
            // such as the middle of "A;;B".
            var values = stored.IndexOfAny(ValueSeparators) < 0 ? new[] { stored } : stored.Split(ValueSeparators, StringSplitOptions.RemoveEmptyEntries);
            // Each trimmed value is replaced by the Display of the first LookupValue whose Value
            // matches it, or kept if none matches. For example, "A; B" with only A listed as
            // "Alpha" gives "Alpha, B". Because the values are joined with ", ", several values
            // inside a sentence read like extra parts.
            return values.Select(v => v.Trim()).Where(v => v.Length > 0)
                .Select(v => lookup.OfType<LookupValue>().FirstOrDefault(l => l.Value.Compare(v))?.Display ?? v)
                .Join(", ");
        }

        /// <summary>
        /// The filled columns of a row other than its keys, as "Label: value" pairs.
        /// </summary>
        private static string RowSummary(TableRow row)
        {
            if (row == null)
            {
                return string.Empty;
            }
            // Added columns are skipped along with key columns. The rest are labelled, formatted
            // and dropped when empty.
            return row.PropertyNames.Where(c => !IsKeyColumn(c) && !row.IsAddedColumn(c))
                .Select(c => Part(Label(c), Format(row[c]))).Where(p => p.Length > 0).Join(", ");
        }

        private static bool IsKeyColumn(string column)
        {
            // A column counts as a key if it starts with "SQL_" or equals PRID, EVENTID, SEQ or
            // PTA, all compared ignoring case. Key columns are kept out of lab and row summaries.
            return column.StartsWith("SQL_", StringComparison.OrdinalIgnoreCase)
                   || new[] { ColumnStringDeclarations.PRID, ColumnStringDeclarations.EVENTID, ColumnStringDeclarations.SEQ, ColumnStringDeclarations.PTA }
                       .Contains(column, StringComparer.OrdinalIgnoreCase);
        }

        private static string Label(string column)
        {
            // The name is lowercased first because ToTitleCase leaves all-capital words untouched.
            // For example, "BLOOD_TYPE" becomes "blood type" and then "Blood Type".
            return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(column.Replace('_', ' ').ToLowerInvariant());
        }

        private static string Format(object value)
        {
            if (value is DateTime)
            {
                // Dates are written month/day/year with a 24-hour clock under the invariant
                // culture, so the "/" separators stay fixed whatever the machine's culture.
                return ((DateTime)value).ToString("MM/dd/yyyy HH:mm", CultureInfo.InvariantCulture);
            }
            // Other values are trimmed, so text made only of whitespace counts as empty and Part
            // drops it.
            return value.ToSafeString().Trim();
        }

        private static string Part(string label, string text)
        {
            // An empty text drops the whole pair, label included, so unfilled fields leave no bare
            // "Label:" behind.
            return string.IsNullOrEmpty(text) ? string.Empty : label + ": " + text;
        }

        private static string Sentence(IEnumerable<string> parts)
        {
            // Empty parts are removed before joining, so no separators are doubled. For example,
            // "Action: Start", "" and "Successful: Yes" give "Action: Start, Successful: Yes".
            string text = parts.Where(p => !string.IsNullOrEmpty(p)).Join(", ");
            // An empty result stays empty instead of becoming a lone ".".
            return text.Length == 0 ? text : text + ".";
        }

        #endregion
    }
}
