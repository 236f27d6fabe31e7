/*
 * Edits one APGAR record of a newborn. The constructor loads the PT_NEO_APGAR row, splits its
 * APGAR text into five part scores, and exposes each part as a 0–2 lookup property. Every change
 * to a part rebuilds the APGAR text and the total in the row, and an interval lookup writes
 * INTERVAL directly. Save requires an interval, writes the row and replaces the neonatal view's
 * APGAR collection. Cancel rejects the row's changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// One APGAR score of a newborn (a PT_NEO_APGAR row): appearance, pulse, grimace, activity and
    /// respiration, 0 to 2 each, at an interval in minutes. APGAR keeps the five parts
    /// ("2,2,1,2,2"), APGAR_TOTAL their sum. Save writes the row and refreshes the neonatal list.
    /// </summary>
    public class PatientNeonatalApgarController : Controller
    {
        /// <summary>
        /// The order of this array fixes each part's position in the comma-separated APGAR text.
        /// ParseParts and the setters both depend on it.
        /// </summary>
        internal static readonly string[] Parts = { "APPEARANCE", "PULSE", "GRIMACE", "ACTIVITY", "RESPIRATION" };
        private const string ApgarColumn = "APGAR";
        private const string ApgarTotalColumn = "APGAR_TOTAL";
        private const string IntervalColumn = "INTERVAL";
        private const string SqlPtNeoApgarId = "SQL_PT_NEO_APGAR_ID";

        private readonly PatientNeonatalViewModel neonatalViewModel;
        private readonly PatientNeonatalApgarViewModel model;
        private readonly IPatientInformationService patientInformationService;
        private readonly PatientDetails patient;
        private readonly PatientNeonatalApgar apgar;
        private readonly IMessageBoxService messageBoxService;
        /// <summary>
        /// Current score per part. It is the single source for the getters, the rebuilt text and
        /// the total.
        /// </summary>
        private readonly Dictionary<string, int?> partScores = new Dictionary<string, int?>();

        public PatientNeonatalApgarController(PatientNeonatalViewModel neonatalViewModel, PatientNeonatalApgarViewModel model, IPatientInformationService patientInformationService,
            PatientDetails patient, PatientNeonatalApgar apgar, IMessageBoxService messageBoxService)
        {
            this.neonatalViewModel = neonatalViewModel;
            this.model = model;
            this.patientInformationService = patientInformationService;
            this.patient = patient;
            this.apgar = apgar;
            this.messageBoxService = messageBoxService;
            AttachModel();
        }

        /// <summary>
        /// "2,2,1,2,2" and the like into the five part scores (null where a part is missing).
        /// </summary>
        internal static int?[] ParseParts(string apgarText)
        {
            // Position maps to part, so extra values are ignored and unparsable or missing ones
            // become null. For example, "2,,1" gives [2, null, 1, null, null].
            var values = apgarText.ToSafeString().Split(',');
            return Parts.Select((p, i) => i < values.Length && int.TryParse(values[i].Trim(), out int v) ? v : (int?)null).ToArray();
        }

        private void AttachModel()
        {
            var row = patientInformationService.GetTableRow(TableStringDeclarations.PT_NEO_APGAR, new Dictionary<string, object> { { SqlPtNeoApgarId, apgar.NeonatalApgarRowId } });
            // PTID is always overwritten. NEONATALPTROWID is filled from the editable neonatal
            // record only when it is empty. AcceptChanges then makes these values the baseline, so
            // Cancel's RejectChanges keeps them.
            row[ColumnStringDeclarations.PTID] = patient.PTID;
            if (row["NEONATALPTROWID"] == null)
            {
                row["NEONATALPTROWID"] = patientInformationService.GetEditableNeonatalDetails(patient.PTID)["SQL_PT_NEONATAL_ID"];
            }
            row.AcceptChanges();
            Tables[TableStringDeclarations.PT_NEO_APGAR] = row;

            var scores = ParseParts(row[ApgarColumn].ToSafeString());
            // Score values are boxed ints, which the getter's (int) cast relies on. Interval
            // values are decimals so that Compare can match them against the row's value.
            var scoreLookup = new ObservableCollection<object>(Enumerable.Range(0, 3).Select(v => new LookupValue { Display = v.ToString(), Value = v }));
            Lookups["APGARSCORE"] = scoreLookup;
            Lookups["APGARINTERVAL"] = new ObservableCollection<object>(new[] { 1, 5, 10, 15, 20 }.Select(v => new LookupValue { Display = v + " min", Value = (decimal)v }));
            // The model's tables and lookups are registered before the properties that read them.
            Tables.ForEach(t => model.Tables.AddTableProperty(t.Key, t.Value));
            Lookups.ForEach(t => model.Lookups.AddLookupsProperty(t.Key, t.Value));

            for (int i = 0; i < Parts.Length; i++)
            {
                // Copied to a local so each closure captures its own part, not the loop index.
                string part = Parts[i];
                partScores[part] = scores[i];
                model.Properties.Property(part + "VALUE", typeof(LookupValue),
                    () => scoreLookup.Cast<LookupValue>().FirstOrDefault(l => partScores[part].HasValue && (int)l.Value == partScores[part].Value),
                    s =>
                    {
                        partScores[part] = s == null ? (int?)null : (int)(s as LookupValue).Value;
                        // With parts 2, 2, 1, 2 and an empty fifth, the text becomes "2,2,1,2,"
                        // and the total 7. When every part is cleared, the total is null instead
                        // of 0.
                        row[ApgarColumn] = string.Join(",", Parts.Select(p => partScores[p].ToSafeString()));
                        row[ApgarTotalColumn] = partScores.Values.Any(v => v.HasValue) ? partScores.Values.Sum(v => v ?? 0) : (int?)null;
                    });
            }
            model.Properties.Property("INTERVALVALUE", typeof(LookupValue),
                () => Lookups["APGARINTERVAL"].Cast<LookupValue>().FirstOrDefault(l => l.Value.Compare(row[IntervalColumn])),
                s => row[IntervalColumn] = (s as LookupValue)?.Value);
            model.Commands.AddCommandProperty("SaveCommand", new RelayCommand<object>(o => SaveCommand()));
            model.Commands.AddCommandProperty(StringDeclarations.CancelCommand, new RelayCommand<object>(o =>
            {
                row.RejectChanges();
                model.Close();
            }));
        }

        /// <summary>
        /// A score without its interval is not saved.
        /// </summary>
        private void SaveCommand()
        {
            var row = Tables[TableStringDeclarations.PT_NEO_APGAR];
            // The interval is the only required field. Without it the row is not written and the
            // dialog stays open.
            if (row[IntervalColumn] == null)
            {
                messageBoxService.ShowOk(StringDeclarations.Information, "Please select the interval.", CustomDialogIcon.Warning);
                return;
            }
            patientInformationService.SavePatientDetails(row, SqlPtNeoApgarId, TableStringDeclarations.PT_NEO_APGAR, SqlPtNeoApgarId);
            // Re-reads all of the patient's APGAR records so the neonatal list shows the saved
            // row.
            neonatalViewModel.Properties.SetValue(PatientNeonatalController.CollectionApgar, new ObservableCollection<PatientNeonatalApgar>(patientInformationService.GetNeonatalApgarInformation(patient.PTID)));
            model.Close();
        }

        public bool? ShowWindow(IView parentWindow, string title)
        {
            model.DisplayTitle = title;
            // Returns the dialog result from ShowDialog after setting the title.
            return model.ShowDialog(parentWindow);
        }
    }
}
