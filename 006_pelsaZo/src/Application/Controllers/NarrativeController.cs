/*
 * Loads one record's narrative row and, when the services row flags it, a negative-narrative row,
 * exposes both to the view model as dynamic tables with a lookup combo, and saves through the
 * narrative service as values change. AttachModel must run first, because it fills the Tables
 * dictionary, prId and model that every later handler reads. Edits to the narrative row reach
 * OnValueChanged, which saves under a re-entrancy counter. Changes to the negative row's CODE
 * reach OnNarrativeChanged, which toggles whether narrative text can be typed and, through a
 * confirm flag spanning two changes, clears the text and saves the code as NV.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;

using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Domain;
using System.Windows;
using System.Collections.Generic;
// ReSharper disable PossibleMultipleEnumeration

namespace pelsaZo.Application.Controllers
{
    public class NarrativeController : Controller
    {
        #region Variables and properties
        /// <summary>
        /// Static, so one counter is shared by every instance, and a non-zero value makes any save
        /// attempt skip, not only those of this controller.
        /// </summary>
        private static int threadCount = 0;
        private NarrativeViewModel model;
        private readonly INarrativeService narrativeService;
        private ILookupService lookupService;
        private decimal? prId;
        private List<string> _properties = new List<string>();
        /// <summary>
        /// Serves as the ELEMENT key when the negative row is read and as the value written back to
        /// that row's ELEMENT column before it is saved.
        /// </summary>
        private const string NARRATIVE_ELEMENT = "eNarrative.01";
        //Note: Key must be same as Property 
        #region Lookup Dictionary
        private Dictionary<string, string> LookupsRequired = new Dictionary<string, string>
        {
            { LookupStringDeclarations.NARRATIVENEGATIVE, LookupStringDeclarations.NARRATIVENEGATIVE },
        };
        #endregion
        /// <summary>
        /// Replaced in AttachModel by the caller's dictionary, so rows added here also land in the
        /// caller's dictionary.
        /// </summary>
        private Dictionary<string, TableRow> Tables = new Dictionary<string, TableRow>();
        #endregion

        public NarrativeController(INarrativeService narrativeService, ILookupService lookupService)
        {
            this.lookupService = lookupService;
            this.narrativeService = narrativeService;
            _properties = new List<string>();
        }

        #region internal methods are accessed outside the controller
        /// <summary>
        /// Order matters here. The rows are loaded before the dynamic tables, lookups and combo are
        /// built on them, and the change listeners are attached last. Tables must already hold a
        /// SERVICES row, because its PR_PERTNEG column decides the negative path and a missing key
        /// throws.
        /// </summary>
        internal void AttachModel(NarrativeViewModel model, decimal? prId, Dictionary<string, TableRow> tables)
        {
            this.Tables = tables;
            this.prId = prId;
            this.model = model;
            _properties = new List<string>();


            this.model.ChartModel = OptiMobileContext.Current.GetChartModel(prId);

            Tables[TableStringDeclarations.PR_NARRATIVE] = narrativeService.GetEditableNarrative(prId);
            // Only a PR_PERTNEG value that converts to exactly 1 turns the negative path on; null
            // converts to 0, so the path stays off.
            model.IsPRNEGATIVEApplied = Convert.ToInt32(Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_PERTNEG]) == 1;
            if (model.IsPRNEGATIVEApplied)
            {
                Tables[TableStringDeclarations.PR_NEGATIVE_NARRATIVE] = narrativeService.GetTableRow(TableStringDeclarations.PR_NEGATIVE, new Dictionary<string, object> { { "PRID", this.prId }, { "ELEMENT", NARRATIVE_ELEMENT } });
                Tables[TableStringDeclarations.PR_NEGATIVE_NARRATIVE][ColumnStringDeclarations.PRID] = prId;
                Tables[TableStringDeclarations.PR_NEGATIVE_NARRATIVE].AcceptChanges();
            }
            this.model.Tables[TableStringDeclarations.PR_NARRATIVE] = new TableDynamicModel(Tables[TableStringDeclarations.PR_NARRATIVE]);
            if (model.IsPRNEGATIVEApplied)
            {
                this.model.Tables[TableStringDeclarations.PR_NEGATIVE_NARRATIVE] = new TableDynamicModel(Tables[TableStringDeclarations.PR_NEGATIVE_NARRATIVE]);
            }
            FillLookUps(model);
            // Every entry, including the caller's own tables, becomes a property of the view
            // model's table list.
            Tables.ForEach(t => model.Tables.AddTableProperty(t.Key, t.Value));
            if (model.IsPRNEGATIVEApplied)
            {
                // Binds the NARRATIVENGVALUE combo to the CODE column; clearing the selection
                // writes null to CODE.
                AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_NEGATIVE_NARRATIVE, PropertyStringDeclarations.NARRATIVENGVALUE, LookupStringDeclarations.NARRATIVENEGATIVE, ColumnStringDeclarations.CODE, null,null);
                string negativeCode = Convert.ToString(this.model.Tables[TableStringDeclarations.PR_NEGATIVE_NARRATIVE][ColumnStringDeclarations.CODE]);
                // Text is enabled only when no negative code is set and the name box is enabled;
                // for example, a stored CODE of 3 disables it whatever the name box says.
                model.IsNarrativeEnabled = !string.IsNullOrEmpty(negativeCode) || !model.IsEnabledNameTextBox ? false : true;
            }
            else
            {
                model.IsNarrativeEnabled = model.IsEnabledNameTextBox ? true : false;
            }

            model.SaveCommand = new RelayCommand<NarrativeViewModel>(o => { SaveCommand(); });
            AddWeakEventListener(Tables[TableStringDeclarations.PR_NARRATIVE], OnValueChanged);

            if (model.IsPRNEGATIVEApplied)
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_NARRATIVE], OnNarrativeChanged, "CODE");
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Stores each LookupsRequired entry as an observable list under the upper-cased key, built
        /// from the service result for the upper-cased value.
        /// </summary>
        private void FillLookUps(NarrativeViewModel model)
        {
            using (new Tracer("NarrativeController-FillLookUps"))
            {
                //Note: Key is ViewModel's Lookup Property Name
                LookupsRequired.ForEach(l =>
                {
                    model.Lookups[l.Key.ToUpper()] = new System.Collections.ObjectModel.ObservableCollection<object>(
                        lookupService.GetLookupFor(l.Value.ToUpper()));
                });
            }
        }

        /// <summary>
        /// The getter picks the first lookup item whose Value matches the column. The setter writes
        /// the chosen item's Value, and clearing the selection leaves the column unchanged.
        /// </summary>
        private void AddPropertyForComboBox(TableDynamicList tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
        {
#pragma warning disable 618
            tables[tableName].Property(propertyName, typeof(LookupValue),
                () => model.Lookups[lookupType].Where(l => (l as LookupValue).Value.Compare(Tables[tableName][lookupForProperty])).FirstOrDefault(),
                s => Tables[tableName][lookupForProperty] = s != null ? (s as LookupValue).Value : Tables[tableName][lookupForProperty]);
#pragma warning restore 618
        }

        /// <summary>
        /// Works like the overload above, except that clearing the selection writes nullValue into
        /// the column.
        /// </summary>
        protected void AddPropertyForComboBox(TableDynamicList tables, string tableName, string propertyName, string lookupType, string lookupForProperty, string[] dependentProperties, object nullValue)
        {
#pragma warning disable 618
            tables[tableName].Property(propertyName, typeof(LookupValue),
                () => model.Lookups[lookupType].Where(l => (l as LookupValue).Value.Compare(Tables[tableName][lookupForProperty])).FirstOrDefault(),
                s => Tables[tableName][lookupForProperty] = s != null ? (s as LookupValue).Value : nullValue);
#pragma warning restore 618
        }

        private void OnValueChanged(object sender, PropertyChangedEventArgs args)
        {
             // Each change saves on the calling thread. The shared counter skips the nested calls
             // raised by the save's own column writes.
             SaveNarrativeRecordTableRowThread(null);
            model.ChartModel.OnChangeHighlightProperty(sender, args, _properties);
        }

        private void SaveNarrativeRecordTableRowThread(object obj)
        {
            // Trying to Save Narrative Record on Every Changed So that it will not overload the DB
            try
            {
                // Only the outermost call sees 1 and saves. Trace: the save writes MODIFIED_BY and
                // raises a change, the nested call increments the count to 2 and skips, its
                // finally drops the count back to 1, and the outer call ends at 0.
                if (Interlocked.Increment(ref threadCount) == 1)
                {
                    Tables[TableStringDeclarations.PR_NARRATIVE][ColumnStringDeclarations.PRID] = prId;
                    // Record Last Modified Date
                    string modified_by = Tables[TableStringDeclarations.PR_NARRATIVE][ColumnStringDeclarations.MODIFIED_BY].ToSafeString();
                    Tables[TableStringDeclarations.PR_NARRATIVE][ColumnStringDeclarations.MODIFIED_BY] = OptiMobileContext.Current.CurrentUser.UserId;
                    Tables[TableStringDeclarations.PR_NARRATIVE][ColumnStringDeclarations.TS_MODIFIED] = DateTime.Now;
                    narrativeService.SaveNarrative(Tables[TableStringDeclarations.PR_NARRATIVE], ColumnStringDeclarations.PRID);
                }
            }
            finally
            {
                // Runs for skipped calls too, since every call incremented; leaving one out would
                // keep the counter above zero and block all later saves.
                Interlocked.Decrement(ref threadCount);
            }
        }

        /// <summary>
        /// Stamps PRID, the modifier and the modification time on the narrative row; it calls no
        /// service itself.
        /// </summary>
        private void SaveCommand()
        {
            Tables[TableStringDeclarations.PR_NARRATIVE][ColumnStringDeclarations.PRID] = prId;
            // Record Last Modified Date
            Tables[TableStringDeclarations.PR_NARRATIVE][ColumnStringDeclarations.MODIFIED_BY] = OptiMobileContext.Current.CurrentUser.UserId;
            Tables[TableStringDeclarations.PR_NARRATIVE][ColumnStringDeclarations.TS_MODIFIED] = DateTime.Now;
        }

        /// <summary>
        /// Persists the negative row first, then writes its CODE into the narrative row's NV
        /// column, clears the narrative text and saves that row.
        /// </summary>
        private void SaveNarrativeNV()
        {
            Tables[TableStringDeclarations.PR_NARRATIVE][ColumnStringDeclarations.PRID] = prId;
            string sModifiedBy = Tables[TableStringDeclarations.PR_NARRATIVE][ColumnStringDeclarations.MODIFIED_BY].ToSafeString();
            Tables[TableStringDeclarations.PR_NARRATIVE][ColumnStringDeclarations.MODIFIED_BY] = OptiMobileContext.Current.CurrentUser.UserId;
            Tables[TableStringDeclarations.PR_NARRATIVE][ColumnStringDeclarations.TS_MODIFIED] = DateTime.Now;

            Tables[TableStringDeclarations.PR_NEGATIVE_NARRATIVE][ColumnStringDeclarations.ELEMENT] = NARRATIVE_ELEMENT;
            Tables[TableStringDeclarations.PR_NEGATIVE_NARRATIVE][ColumnStringDeclarations.PRID] = prId;
            narrativeService.SavePRNegative(Tables[TableStringDeclarations.PR_NEGATIVE_NARRATIVE], TableStringDeclarations.PR_NEGATIVE,ColumnStringDeclarations.SQL_PR_NEGATIVE_ID, ColumnStringDeclarations.SQL_PR_NEGATIVE_ID);
            // Save NV
            int nValue;
            // A null or non-numeric CODE leaves nValue at 0; for example, CODE "12" stores NV 12
            // and an empty CODE stores NV 0.
            int.TryParse(Tables[TableStringDeclarations.PR_NEGATIVE_NARRATIVE][ColumnStringDeclarations.CODE]?.ToString(), out nValue);
            Tables[TableStringDeclarations.PR_NARRATIVE][ColumnStringDeclarations.NARRATIVE] = null;
            Tables[TableStringDeclarations.PR_NARRATIVE][ColumnStringDeclarations.NV] = nValue;
            narrativeService.SaveNarrative(Tables[TableStringDeclarations.PR_NARRATIVE], ColumnStringDeclarations.PRID);
        }
        /// <summary>
        /// Returns true at the first narrative column other than PRID whose current non-null value
        /// differs, as text, from its original; null current values are skipped.
        /// </summary>
        bool IsRowModified()
        {
            object original;
            object modified;
            for (int i = 0; i < Tables[TableStringDeclarations.PR_NARRATIVE].PropertyNames.Length; i++)
            {
                original = Tables[TableStringDeclarations.PR_NARRATIVE].GetOriginalValue(Tables[TableStringDeclarations.PR_NARRATIVE].PropertyNames[i]);
                modified = Tables[TableStringDeclarations.PR_NARRATIVE][Tables[TableStringDeclarations.PR_NARRATIVE].PropertyNames[i]];
                if (modified != null)
                {
                    if (Tables[TableStringDeclarations.PR_NARRATIVE].PropertyNames[i] != ColumnStringDeclarations.PRID && original.ToSafeString() != modified.ToSafeString())
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Set when a code is chosen while narrative text exists. The next CODE change reads it in
        /// SaveAfterWarning, which resets it once narrative text is present.
        /// </summary>
        bool narrative_ConfirmSaveFlag = false;
        private void OnNarrativeChanged(object source, PropertyChangedEventArgs args)
        {
            string narrativeNegativeCode = Tables[TableStringDeclarations.PR_NEGATIVE_NARRATIVE][ColumnStringDeclarations.CODE].ToSafeString();
            if (model.IsEnabledNameTextBox)
                model.IsNarrativeEnabled = string.IsNullOrEmpty(narrativeNegativeCode) ? true : false;
            else model.IsNarrativeEnabled = false;
           
            SaveAfterWarning(narrativeNegativeCode);
            if (!string.IsNullOrEmpty(narrativeNegativeCode))
            {
                model.IsNarrativeEnabled = false;
                if (!string.IsNullOrEmpty(Tables[TableStringDeclarations.PR_NARRATIVE][ColumnStringDeclarations.NARRATIVE]?.ToSafeString()))
                {
                    if (!narrative_ConfirmSaveFlag)
                    {
                        // On the first change with text still present, nothing is saved and the
                        // text stays; the clearing happens on the next CODE change, through
                        // SaveAfterWarning.
                        narrative_ConfirmSaveFlag = true;
                        
                        return;
                        
                    }
                }
                else
                {
                    if (!narrative_ConfirmSaveFlag)
                    {
                        //no warning pop up, save NV Value
                        SaveNarrativeNV();
                    }
                }
            }
            else
            {
                // With both code and text empty, NV is saved as 0 because the empty code fails to
                // parse.
                if (!narrative_ConfirmSaveFlag)
                {
                    if (string.IsNullOrEmpty(Tables[TableStringDeclarations.PR_NARRATIVE][ColumnStringDeclarations.NARRATIVE]?.ToSafeString()))
                    {
                        SaveNarrativeNV();
                    }
                }
            }
        }
        /// <summary>
        /// Acts on the flag from the previous change. An empty new code only refreshes the text,
        /// while a set code clears the text, refreshes it and saves NV. The flag is reset only when
        /// text was present.
        /// </summary>
        private void SaveAfterWarning(string narrative)
        {
            if (!string.IsNullOrEmpty(Tables[TableStringDeclarations.PR_NARRATIVE][ColumnStringDeclarations.NARRATIVE]?.ToSafeString()))
            {
                if(narrative_ConfirmSaveFlag && string.IsNullOrEmpty(narrative))
                {
                    // Refresh the Narrative Field and Save the Narrative Field Data
                    model.Tables[TableStringDeclarations.PR_NARRATIVE].RaisePropertyChangedEvent(ColumnStringDeclarations.NARRATIVE);
                }
                else if(narrative_ConfirmSaveFlag && !string.IsNullOrEmpty(narrative))
                {
                    Tables[TableStringDeclarations.PR_NARRATIVE][ColumnStringDeclarations.NARRATIVE] = null;
                    // Refresh the Narrative Field and Save the Narrative Field Data 
                    model.Tables[TableStringDeclarations.PR_NARRATIVE].RaisePropertyChangedEvent(ColumnStringDeclarations.NARRATIVE);
                    SaveNarrativeNV();
                }
                narrative_ConfirmSaveFlag = false;
                
            }
        }
        #endregion
    }
}
