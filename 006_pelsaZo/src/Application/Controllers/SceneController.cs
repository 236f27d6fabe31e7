/*
 * Binds the scene page to the tables handed in: AttachModel loads the lookups and the editable
 * other-agency and disaster rows, exposes them on the view model through dynamic properties, wires
 * the other-EMS commands and subscribes to row changes. Each change to PR_MAIN is saved at once
 * and passed to the chart model for highlighting. A change to the disaster picks is turned into
 * one stored PR_DISASTER row for each picked id. Other EMS agencies are edited in their own popup,
 * and the list is read again from the service after each edit or delete. AttachModel must run
 * before any command or handler, since they all read _model, Tables and patientRecordId set there.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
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
    /// The scene page (3.6) of a chart: the scene fields of PR_MAIN, the disasters (PR_DISASTER,
    /// one row a disaster) and the other EMS agencies at the scene, each edited in its popup.
    /// </summary>
    public class SceneController : Controller
    {
        #region Fields
        /// <summary>
        /// The name of the dynamic property on the PR_DISASTER model that holds the picked
        /// disasters as lookup entries.
        /// </summary>
        private const string DisasterValue = "DISASTERVALUE";
        /// <summary>
        /// Static, so it is shared by every SceneController instance: only the call to
        /// OnChangedPR_MAIN that moves it from 0 to 1 saves.
        /// </summary>
        private static int threadCount;
        private readonly IChartService chartService;
        private readonly ISceneService sceneService;
        private readonly ILookupService lookupService;
        private readonly IView parentWindow;
        private readonly IMessageBoxService messageBoxService;
        private readonly Func<TableRow, OtherEmsController> lazyOtherEmsController;
        private readonly List<string> properties = new List<string>();
        private SceneViewModel _model;
        /// <summary>
        /// Set by AttachModel; the key for every service read here and the PRID written into
        /// other-EMS rows.
        /// </summary>
        private decimal patientRecordId;
        #endregion

        public SceneController(IChartService chartService, ISceneService sceneService, ILookupService lookupService, IView parentWindow,
            IMessageBoxService messageBoxService, Func<TableRow, OtherEmsController> lazyOtherEmsController)
        {
            this.chartService = chartService;
            this.sceneService = sceneService;
            this.lookupService = lookupService;
            this.parentWindow = parentWindow;
            this.messageBoxService = messageBoxService;
            this.lazyOtherEmsController = lazyOtherEmsController;
        }

        public void AttachModel(SceneViewModel model, decimal prid, Dictionary<string, TableRow> tables)
        {
            using (new Tracer("SceneController-AttachModel"))
            {
                Tables = tables;
                _model = model;
                patientRecordId = prid;
                // May be null; OnChangedPR_MAIN checks it before highlighting.
                _model.ChartModel = OptiMobileContext.Current.GetChartModel(prid);

                Lookups[LookupStringDeclarations.LEVELOFCAREPERPROTOCOL] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.LEVELOFCAREPERPROTOCOL));
                Lookups[LookupStringDeclarations.ALSASSESSMENT] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.ALSASSESSMENT));
                Lookups[LookupStringDeclarations.TB_NHTSA_DISASTER] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.TB_NHTSA_DISASTER));
                Lookups[LookupStringDeclarations.OTHEREMS] = new ObservableCollection<object>(sceneService.GetLookupForOtherEms());

                // The disaster table is held as one editable row whose ID column carries every
                // stored disaster id joined by the delimiter, e.g. stored ids 3 and 7 give "3",
                // delimiter, "7".
                Tables[TableStringDeclarations.PR_OTHER_AGENCIES] = sceneService.GetEditableOtherAgenciesDetails(prid);
                Tables[TableStringDeclarations.PR_DISASTER] = sceneService.GetEditableDisastersDetails(prid);
                Tables[TableStringDeclarations.PR_DISASTER][ColumnStringDeclarations.PRID] = prid;
                Tables[TableStringDeclarations.PR_DISASTER][ColumnStringDeclarations.ID] = string.Join(StringDeclarations.StringDelimiter,
                    sceneService.GetDisasters(prid).Rows.Cast<DataRow>().Select(r => r[ColumnStringDeclarations.ID].ToSafeString()));
                // Accepts the joined ids as the row's starting state; the change listener is
                // attached only at the end of AttachModel, so none of these setup writes trigger a
                // save.
                Tables[TableStringDeclarations.PR_DISASTER].AcceptChanges();

                // Each table and lookup is exposed on the view model under its own key so the page
                // can bind to it.
                Tables.ForEach(t => _model.Tables.AddTableProperty(t.Key, t.Value));
                Lookups.ForEach(t => _model.Lookups.AddLookupsProperty(t.Key, t.Value));
                // DISASTERVALUE maps between the joined string in PR_DISASTER.ID and the entries
                // of the TB_NHTSA_DISASTER lookup.
                AddPropertyForMultipleSelection(_model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_DISASTER), TableStringDeclarations.PR_DISASTER, DisasterValue, LookupStringDeclarations.TB_NHTSA_DISASTER, ColumnStringDeclarations.ID);
                // The ALS assessment pick-list (PR_MAIN.ALS_ASSESSMENT), as the CC/HPI page shows it.
                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).Property(PropertyStringDeclarations.ALSASSESSMENTVALUE, typeof(LookupValue),
                    () => Lookups[LookupStringDeclarations.ALSASSESSMENT].FirstOrDefault(l => (l as LookupValue).Value.Compare(Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.ALS_ASSESSMENT])),
                    s => Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.ALS_ASSESSMENT] = s == null ? null : (s as LookupValue).Value);

                // The first four sections are always shown on this page; only the mission code
                // follows a context setting.
                _model.IsVisibleOtherAgencies = true;
                _model.IsVisibleDisaster = true;
                _model.IsVisibleLevelofCarePerProtocol = true;
                _model.IsVisiblePatientsAtScene = true;
                _model.IsVisibleRsq911MissionCode = OptiMobileContext.Current.IsVisibleRsq911Missioncode;

                LoadOtherEms();
                // New passes null, which EditOtherEms turns into the key -1.
                _model.NewOtherEmsCommand = new RelayCommand<object>(o => EditOtherEms(null, "Other EMS - New"));
                _model.OpenOtherEmsCommand = new RelayCommand<object>(o => EditOtherEms(_model.SelectedOtherEmsDetail, "Other EMS - Open/Edit"), o => IsOneSelected());
                // Double-click reuses the Open command, so it has the same single-selection guard.
                _model.MouseDoubleClickEmsCommand = _model.OpenOtherEmsCommand;
                _model.DeleteOtherEmsCommand = new RelayCommand<object>(o => DeleteOtherEms(), o => IsOneSelected());

                // PR_MAIN is listened to for any column, PR_DISASTER only for changes to its ID
                // column.
                AddWeakEventListener(Tables[TableStringDeclarations.PR_MAIN], OnChangedPR_MAIN);
                AddWeakEventListener(Tables[TableStringDeclarations.PR_DISASTER], OnChangedPR_DISASTER, ColumnStringDeclarations.ID);
            }
        }

        private bool IsOneSelected()
        {
            // With two agencies selected this is false, so Open, double-click and Delete are all
            // disabled.
            return _model.SelectedOtherEmsDetail != null && (_model.SelectedOtherEmsEnumerable == null || _model.SelectedOtherEmsEnumerable.Count() == 1);
        }

        private void LoadOtherEms()
        {
            _model.CollectionOtherEms = sceneService.GetOtherEmsCollectionDetails(patientRecordId, null);
        }

        /// <summary>
        /// The popup saves the agency itself; it is told whether another agency already arrived
        /// first.
        /// </summary>
        private void EditOtherEms(OtherEmsDetail otherEms, string title)
        {
            var row = sceneService.GetTableRow(TableStringDeclarations.PR_OTHER_EMS, new Dictionary<string, object>
            {
                { ColumnStringDeclarations.SQL_PR_OTHER_EMS_ID, otherEms == null ? -1m : otherEms.Id }
            });
            row[ColumnStringDeclarations.PRID] = patientRecordId;
            // The agency being edited is left out, so editing the one marked first does not count
            // against itself; for a new agency every listed one is checked.
            bool otherAgencyFirstOnScene = _model.CollectionOtherEms.Any(o => o != otherEms && o.FirstAgencyOnScene == 1);
            lazyOtherEmsController(row).ShowNewWindow(parentWindow, title, otherAgencyFirstOnScene);
            // Read again after the popup returns so the list shows what the popup saved.
            LoadOtherEms();
        }

        private void DeleteOtherEms()
        {
            // Only an answer of Yes deletes.
            if (messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation, MessageDeclarations.DeleteRecordMessage, CustomDialogIcon.Information,
                    StringDeclarations.Yes, StringDeclarations.No) == CustomDialogResult.Yes)
            {
                sceneService.DeleteRow(sceneService.GetTableRow(TableStringDeclarations.PR_OTHER_EMS, new Dictionary<string, object>
                {
                    { ColumnStringDeclarations.SQL_PR_OTHER_EMS_ID, _model.SelectedOtherEmsDetail.Id }
                }));
                // Clearing the selection disables Open and Delete until another agency is picked.
                _model.SelectedOtherEmsDetail = null;
                LoadOtherEms();
            }
        }

        private void OnChangedPR_MAIN(object sender, PropertyChangedEventArgs args)
        {
            try
            {
                // Example: the first change moves the count 0 to 1 and saves; a change raised
                // during that save sees 2 and skips the save.
                if (Interlocked.Increment(ref threadCount) == 1)
                {
                    sceneService.SaveMainDetails(Tables[TableStringDeclarations.PR_MAIN], ColumnStringDeclarations.SQL_PR_MAIN_ID, TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.SQL_PR_MAIN_ID);
                }
            }
            finally
            {
                // In finally so a failing save still brings the count back; otherwise it would
                // stay above 0 and no later change would save.
                Interlocked.Decrement(ref threadCount);
            }
            // Highlighting runs on every change, including those whose save was skipped.
            if (_model.ChartModel != null)
            {
                _model.ChartModel.OnChangeHighlightProperty(sender, args, properties);
            }
        }

        /// <summary>
        /// The picked disasters are kept one row each: rows no longer picked are deleted, new
        /// picks inserted.
        /// </summary>
        private void OnChangedPR_DISASTER(object sender, PropertyChangedEventArgs args)
        {
            var disaster = Tables[TableStringDeclarations.PR_DISASTER];
            string picked = disaster[ColumnStringDeclarations.ID].ToSafeString();
            // Empty entries are dropped, so an empty pick list deletes every stored row.
            var ids = picked.Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            var stored = sceneService.GetDisasters(patientRecordId).Rows.Cast<DataRow>().ToList();
            // The writes below go through the same row and its ID column; stopping change events
            // keeps them from re-entering this handler.
            disaster.IsStopRaiseChange = true;
            // Example: stored ids 3 and 7, picked "7" and "9": row 3 is deleted, 9 is inserted, 7
            // is left alone.
            stored.Where(r => !ids.Contains(r[ColumnStringDeclarations.ID].ToSafeString())).ForEach(r =>
            {
                // The one row object is reused: its key is set to the stored row's key before each
                // delete.
                disaster[StringDeclarations.SQL_PR_DISASTER_ID] = r[StringDeclarations.SQL_PR_DISASTER_ID];
                sceneService.DeleteRow(disaster);
            });
            ids.Where(v => !stored.Any(r => r[ColumnStringDeclarations.ID].ToSafeString() == v)).ForEach(v =>
            {
                // The key is cleared before each insert so the row goes in as new with the single
                // id.
                disaster[StringDeclarations.SQL_PR_DISASTER_ID] = null;
                disaster[ColumnStringDeclarations.ID] = v;
                sceneService.InsertRow(disaster);
            });
            // Restores the joined picks, which the inserts overwrote with single ids.
            disaster[ColumnStringDeclarations.ID] = picked;
            disaster.IsStopRaiseChange = false;
        }

        /// <summary>
        /// The getter maps each delimited id to its lookup entry; the setter writes the ids joined
        /// by the delimiter.
        /// </summary>
        private void AddPropertyForMultipleSelection(DynamicModel table, string tableName, string propertyName, string lookupType, string column)
        {
            // The getter trims each id and drops ids with no lookup entry; the setter writes an
            // empty string for null and skips entries with a null Value.
            table.Property(propertyName, typeof(System.Collections.IEnumerable),
                () => Tables[tableName][column].ToSafeString().Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(v => Lookups[lookupType].FirstOrDefault(l => (l as LookupValue).Value.Compare(v.Trim()))).Where(l => l != null).ToArray(),
                s => Tables[tableName][column] = s == null ? string.Empty
                    : string.Join(StringDeclarations.StringDelimiter, (s as System.Collections.IEnumerable).Cast<LookupValue>().Where(l => l.Value != null).Select(l => l.Value.ToString())));
        }
    }
}
