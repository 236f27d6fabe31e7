/*
 * Loads one patient's neonatal record into a dialog and writes it back on Save. AttachModel fills
 * the lookups, the PT_NEONATAL row and one carrier row per pick table. Each carrier's ID column
 * holds every stored pick joined by StringDelimiter, and the view edits it through the IDVALUE
 * list property. SaveCommand compares each carrier's joined IDs with rows re-read from the
 * service, deletes and inserts single picks through that same carrier row, then puts the joined
 * value back. APGAR entries live in their own observable list and are added or edited in a child
 * controller built by the injected factory; a delete made here reloads the list from the service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Services.Interfaces;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// The neonatal window of a patient: the PT_NEONATAL row, the tocolytics, membranes and eye
    /// care picked from their lists (one PT_NEO_* row a pick) and the APGAR scores, each edited in
    /// the APGAR popup. Save writes the row and the picks.
    /// </summary>
    public class PatientNeonatalController : Controller
    {
        /// <summary>
        /// Property names the view binds to: the APGAR list and the APGAR row chosen in it.
        /// </summary>
        internal const string CollectionApgar = "CollectionApgar";
        private const string SelectedApgar = "SelectedApgar";
        /// <summary>
        /// Identity column name of PT_NEONATAL, passed to SavePatientDetails in two argument
        /// positions.
        /// </summary>
        private const string SqlPtNeonatalId = "SQL_PT_NEONATAL_ID";

        /// <summary>
        /// Each multi-pick table with its lookup.
        /// </summary>
        private static readonly Dictionary<string, string> PickTables = new Dictionary<string, string>
        {
            { TableStringDeclarations.PT_NEO_TOCOLYTICS, LookupStringDeclarations.NEOTOCOLYTICS },
            { TableStringDeclarations.PT_NEO_MEMBRANES, LookupStringDeclarations.NEOMEMBRANES },
            { TableStringDeclarations.PT_NEO_EYECARE, LookupStringDeclarations.NEOEYECARE }
        };

        private readonly PatientNeonatalViewModel model;
        private readonly IPatientInformationService patientInformationService;
        private readonly ILookupService lookupService;
        private readonly PatientDetails patient;
        private readonly IView parentWindow;
        private readonly IMessageBoxService messageBoxService;
        /// <summary>
        /// Builds the APGAR popup controller from the patient, the APGAR row to edit and this view
        /// model.
        /// </summary>
        private readonly Func<PatientDetails, PatientNeonatalApgar, PatientNeonatalViewModel, PatientNeonatalApgarController> lazyApgarController;
        /// <summary>
        /// Backs the SelectedApgar property; the Open and Delete commands can run only while it is
        /// not null.
        /// </summary>
        private PatientNeonatalApgar selectedApgar;

        public PatientNeonatalController(PatientNeonatalViewModel model, IPatientInformationService patientInformationService, ILookupService lookupService,
            PatientDetails patient, IView parentWindow, IMessageBoxService messageBoxService,
            Func<PatientDetails, PatientNeonatalApgar, PatientNeonatalViewModel, PatientNeonatalApgarController> lazyApgarController)
        {
            this.model = model;
            this.patientInformationService = patientInformationService;
            this.lookupService = lookupService;
            this.patient = patient;
            this.parentWindow = parentWindow;
            this.messageBoxService = messageBoxService;
            this.lazyApgarController = lazyApgarController;
            AttachModel();
        }

        private void AttachModel()
        {
            // The patient must have a PTID, since it is read with .Value before anything is bound.
            decimal ptid = patient.PTID.Value;
            model.ChartModel = OptiMobileContext.Current.GetChartModel(patient.PRID);
            // The four single-choice lists plus the three pick lists from PickTables each get
            // their own lookup collection.
            new[] { LookupStringDeclarations.NEONATALDELIVERYTYPE, LookupStringDeclarations.NEONATALBLOODTYPE, LookupStringDeclarations.NEONATALCOMPLICATION, LookupStringDeclarations.NEONATALFATALHR }
                .Concat(PickTables.Values)
                .ForEach(l => Lookups[l] = new ObservableCollection<object>(lookupService.GetLookupFor(l)));

            Tables[TableStringDeclarations.PT_NEONATAL] = patientInformationService.GetEditableNeonatalDetails(ptid);
            // PTID is stamped on the row, and AcceptChanges makes that the baseline, so
            // CancelCommand, which looks for Updated rows, does not count the stamp as a user
            // edit.
            Tables[TableStringDeclarations.PT_NEONATAL][ColumnStringDeclarations.PTID] = ptid;
            Tables[TableStringDeclarations.PT_NEONATAL].AcceptChanges();
            // Each pick table is held as one editable row, not one row per pick; the block below
            // turns that row into a carrier for the whole selection.
            Tables[TableStringDeclarations.PT_NEO_TOCOLYTICS] = patientInformationService.GetEditableNeoTocolytics(ptid);
            Tables[TableStringDeclarations.PT_NEO_MEMBRANES] = patientInformationService.GetEditableNeoMembranes(ptid);
            Tables[TableStringDeclarations.PT_NEO_EYECARE] = patientInformationService.GetEditableNeoEyecare(ptid);
            PickTables.Keys.ForEach(t =>
            {
                Tables[t][ColumnStringDeclarations.PTID] = ptid;
                // Stored picks 3 and 8 give ID "3<delimiter>8", which the IDVALUE property later
                // splits back into lookup entries.
                Tables[t][ColumnStringDeclarations.ID] = string.Join(StringDeclarations.StringDelimiter, StoredPicks(t).Rows.Cast<DataRow>().Select(r => r[ColumnStringDeclarations.ID].ToSafeString()));
                // Accepting keeps the loaded selection from counting as a change on Cancel.
                Tables[t].AcceptChanges();
            });

            // Registration comes after every row is built, so the view model receives the final
            // rows.
            Tables.ForEach(t => model.Tables.AddTableProperty(t.Key, t.Value));
            Lookups.ForEach(t => model.Lookups.AddLookupsProperty(t.Key, t.Value));
            // IDVALUE is added to the table's dynamic model, so the tables must already be
            // registered.
            PickTables.ForEach(p => AddPropertyForMultipleSelection(p.Key, p.Value));

            // The list lives in a local captured by the getter and setter below, so SetValue in
            // DeleteApgar replaces it.
            var apgars = new ObservableCollection<PatientNeonatalApgar>(patientInformationService.GetNeonatalApgarInformation(ptid));
            model.Properties.Property<ObservableCollection<PatientNeonatalApgar>>(CollectionApgar, () => apgars, v => apgars = v);
            model.Properties.Property<PatientNeonatalApgar>(SelectedApgar, () => selectedApgar, v => selectedApgar = v);

            // A new APGAR row carries only the patient id; the popup fills in the rest.
            model.Commands.AddCommandProperty("NewApgarCommand", new RelayCommand<object>(o => lazyApgarController(patient, new PatientNeonatalApgar { PatientId = ptid }, model).ShowWindow(parentWindow, "APGAR - New")));
            model.Commands.AddCommandProperty("OpenApgarCommand", new RelayCommand<object>(o => lazyApgarController(patient, selectedApgar, model).ShowWindow(parentWindow, "APGAR - Open/Edit"), o => selectedApgar != null));
            model.Commands.AddCommandProperty("DeleteApgarCommand", new RelayCommand<object>(o => DeleteApgar(), o => selectedApgar != null));
            model.Commands.AddCommandProperty("SaveCommand", new RelayCommand<object>(o => SaveCommand()));
            model.Commands.AddCommandProperty(StringDeclarations.CancelCommand, new RelayCommand<object>(o => CancelCommand()));
        }

        /// <summary>
        /// Reads the saved picks from the service on each call; any table name other than
        /// tocolytics or membranes is read as eye care.
        /// </summary>
        private DataTable StoredPicks(string tableName)
        {
            if (tableName == TableStringDeclarations.PT_NEO_TOCOLYTICS)
            {
                return patientInformationService.GetNeoTocolytics(patient.PTID);
            }
            return tableName == TableStringDeclarations.PT_NEO_MEMBRANES ? patientInformationService.GetNeoMembranes(patient.PTID) : patientInformationService.GetNeoEyecare(patient.PTID);
        }

        private void DeleteApgar()
        {
            // Nothing is deleted unless the user answers Yes.
            if (messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation, MessageDeclarations.DeleteRecordMessage, CustomDialogIcon.Information,
                    StringDeclarations.Yes, StringDeclarations.No) == CustomDialogResult.Yes)
            {
                patientInformationService.DeleteNeonatalApgarDetails(selectedApgar.NeonatalApgarRowId);
                // The selection is cleared before the reload, so Open and Delete can no longer run
                // against the removed row.
                selectedApgar = null;
                // The list is re-read rather than edited in place, and it is set through the
                // property so bound views receive the new collection.
                model.Properties.SetValue(CollectionApgar, new ObservableCollection<PatientNeonatalApgar>(patientInformationService.GetNeonatalApgarInformation(patient.PTID)));
            }
        }

        /// <summary>
        /// Writes the neonatal row, then brings each pick table in line with the picks: rows no
        /// longer picked are deleted, new picks inserted.
        /// </summary>
        private void SaveCommand()
        {
            patientInformationService.SavePatientDetails(Tables[TableStringDeclarations.PT_NEONATAL], SqlPtNeonatalId, TableStringDeclarations.PT_NEONATAL, SqlPtNeonatalId);
            foreach (var tableName in PickTables.Keys)
            {
                var row = Tables[tableName];
                // The full joined selection, kept so it can be restored after the carrier row is
                // reused below.
                string picked = row[ColumnStringDeclarations.ID].ToSafeString();
                // Empty entries are dropped, so an empty selection deletes every stored pick.
                var ids = picked.Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
                // Stored rows are fetched again here, so the comparison is made against what the
                // service returns at save time.
                var stored = StoredPicks(tableName).Rows.Cast<DataRow>().ToList();
                // Name of the table's identity column, built from the table name between SQL_ and
                // _ID.
                string identity = "SQL_" + tableName + "_ID";
                // Example: with 1 and 2 stored and 2 and 3 picked, 1 is deleted here, 3 is
                // inserted below and 2 is left alone.
                stored.Where(r => !ids.Contains(r[ColumnStringDeclarations.ID].ToSafeString())).ForEach(r =>
                {
                    // The carrier row takes the stored row's identity, so Delete removes just that
                    // one pick.
                    row[identity] = r[identity];
                    Delete(tableName, row);
                });
                ids.Where(v => !stored.Any(r => r[ColumnStringDeclarations.ID].ToSafeString() == v)).ForEach(v =>
                {
                    // The identity is cleared so each insert creates a new row; ID holds one pick
                    // at a time.
                    row[identity] = null;
                    row[ColumnStringDeclarations.ID] = v;
                    Insert(tableName, row);
                });
                // Putting the joined value back and accepting it leaves the carrier unchanged
                // after the writes.
                row[ColumnStringDeclarations.ID] = picked;
                row.AcceptChanges();
            }
            model.Close();
        }

        /// <summary>
        /// Uses the same table dispatch as StoredPicks: the last branch catches every other name.
        /// </summary>
        private void Delete(string tableName, TableRow row)
        {
            if (tableName == TableStringDeclarations.PT_NEO_TOCOLYTICS)
            {
                patientInformationService.DeleteNeoTocolytics(row);
            }
            else if (tableName == TableStringDeclarations.PT_NEO_MEMBRANES)
            {
                patientInformationService.DeleteNeoMembranes(row);
            }
            else
            {
                patientInformationService.DeleteNeoEyecare(row);
            }
        }

        /// <summary>
        /// Dispatches like Delete, with eye care as the fallback.
        /// </summary>
        private void Insert(string tableName, TableRow row)
        {
            if (tableName == TableStringDeclarations.PT_NEO_TOCOLYTICS)
            {
                patientInformationService.InsertNeoTocolytics(row);
            }
            else if (tableName == TableStringDeclarations.PT_NEO_MEMBRANES)
            {
                patientInformationService.InsertNeoMembranes(row);
            }
            else
            {
                patientInformationService.InsertNeoEyecare(row);
            }
        }

        private void CancelCommand()
        {
            // Only rows in the Updated state trigger the prompt; an untouched dialog closes at
            // once.
            if (Tables.Values.Any(t => t.RowState == TableRowState.Updated))
            {
                if (messageBoxService.ShowYesNo(StringDeclarations.WindowClose, MessageDeclarations.WindowCancel, CustomDialogIcon.Information,
                        StringDeclarations.Yes, StringDeclarations.No) != CustomDialogResult.Yes)
                {
                    // Answering No keeps the dialog open with the edits intact.
                    return;
                }
                // Every row is rolled back, not just the edited ones, before closing.
                Tables.Values.ForEach(t => t.RejectChanges());
            }
            model.Close();
        }

        private void AddPropertyForMultipleSelection(string tableName, string lookupType)
        {
            // The getter splits the joined IDs, trims each one and returns the matching lookup
            // entries, dropping values the lookup lacks; "4<delimiter>9" with only 4 in the lookup
            // gives one entry. The setter turns null into an empty string; otherwise it joins the
            // values of the chosen entries and skips entries whose Value is null.
            model.Tables.GetValue<DynamicModel>(tableName).Property("IDVALUE", typeof(System.Collections.IEnumerable),
                () => Tables[tableName][ColumnStringDeclarations.ID].ToSafeString().Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(v => Lookups[lookupType].FirstOrDefault(l => (l as LookupValue).Value.Compare(v.Trim()))).Where(l => l != null).ToArray(),
                s => Tables[tableName][ColumnStringDeclarations.ID] = s == null ? string.Empty
                    : string.Join(StringDeclarations.StringDelimiter, (s as System.Collections.IEnumerable).Cast<LookupValue>().Where(l => l.Value != null).Select(l => l.Value.ToString())));
        }

        public bool? ShowWindow(IView parentWindow)
        {
            // The window is shown modally, and the dialog's result is returned as is.
            model.DisplayTitle = "Neonatal";
            return model.ShowDialog(parentWindow);
        }
    }
}
