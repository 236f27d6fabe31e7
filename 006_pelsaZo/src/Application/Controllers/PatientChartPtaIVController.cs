/*
 * Drives a modal dialog for editing one prior-IV record that belongs to a patient chart medication
 * row. The constructor stores its dependencies and calls AttachModel, which loads two lookup
 * lists, fetches the prior-IV row keyed by the medication row's PRID and SEQ, and publishes tables
 * and lookups into the view model. It then adds combo box and visibility properties and wires the
 * Save and Cancel commands. The Tables dictionary holds the prior-IV row that the combo box
 * accessors, change handler and commands all read and write. ShowNewWindow is called after
 * construction to set the title and chart model and show the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using pelsaZo.Application.ViewModels;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Data.Repositories;
using System.Collections.ObjectModel;

namespace pelsaZo.Application.Controllers
{
    public class PatientChartPtaIVController : Controller
    {
        PatientChartPtaIVViewModel model;
        IMessageBoxService messageBoxService;
        ILookupService lookupService;
        IPatientChartMedsIVService patientChartMedsIVService;
        TableRow patientChartMedsIV;
        /// <summary>
        /// Keyed by lookup type; filled in AttachModel and searched by the combo box getters.
        /// </summary>
        Dictionary<string, ObservableCollection<object>> Lookups = new Dictionary<string, ObservableCollection<object>>();

        public PatientChartPtaIVController(PatientChartPtaIVViewModel model, ILookupService lookupService, IPatientChartMedsIVService patientChartMedsIVService,
            IMessageBoxService messageBoxService, TableRow patientChartMedsIV, Dictionary<string, TableRow> tables)
        {
            this.model = model;
            this.messageBoxService = messageBoxService;
            this.lookupService = lookupService;
            this.patientChartMedsIVService = patientChartMedsIVService;
            this.patientChartMedsIV = patientChartMedsIV;
            this.Tables = tables;
            // Wiring happens here, so the model is complete before ShowNewWindow displays it.
            AttachModel();
        }

        internal void AttachModel()
        {
            Lookups[LookupStringDeclarations.PERFORMEDBY] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.PERFORMEDBY));
            Lookups[LookupStringDeclarations.OUTCOME] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.OUTCOME));

            // The key values are converted to decimal so they match the types the service compares
            // against.
            Tables[TableStringDeclarations.PR_PRIOR_IVS] = patientChartMedsIVService.GetTableRow(TableStringDeclarations.PR_PRIOR_IVS, new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, patientChartMedsIV[ColumnStringDeclarations.PRID].SafeConvert<decimal>() }, { ColumnStringDeclarations.SEQ, patientChartMedsIV[ColumnStringDeclarations.SEQ].SafeConvert<decimal>() } });
            // PRID is copied onto the fetched row, so it carries the parent medication's PRID
            // whatever the service returned.
            Tables[TableStringDeclarations.PR_PRIOR_IVS][ColumnStringDeclarations.PRID] = patientChartMedsIV[ColumnStringDeclarations.PRID].SafeConvert<decimal>();

            // Tables must be published before AddComboBoxProperty runs, because
            // AddPropertyForComboBox finds each table by name in model.Tables; in the other order
            // the lookup finds nothing and the Getter call fails.
            Tables.ForEach(t => model.Tables.AddTableProperty(t.Key, t.Value));
            Lookups.ForEach(t => model.Lookups.AddLookupsProperty(t.Key, t.Value));
            // A control is visible only when its column converts to 1: a value of 1 or "1" shows
            // it, while 0 or null (Convert.ToInt32 gives 0) hides it. Tables must hold a SERVICES
            // row for the two flags below.
            Func<string, string, bool> isControlVisble = (string t, string c) => {
                return Convert.ToInt32(Tables[t][c]) == 1;
            };

            AddComboBoxProperty(model);
            // Read-only flags: the setter ignores the value.
            model.Properties.Property<bool>("IsPerformedByVisible", () => { return isControlVisble(TableStringDeclarations.SERVICES, "PR_PRIORS_PERFBY"); }, s => { });
            model.Properties.Property<bool>("IsOutcomeVisible", () => { return isControlVisble(TableStringDeclarations.SERVICES, "PR_PRIORS_OUTCOME"); }, s => { });
            model.SaveCommand = new RelayCommand<PatientChartPtaIVViewModel>((PatientChartPtaIVViewModel o) => SaveCommand());
            model.CancelCommand = new RelayCommand<PatientChartPtaIVViewModel>((PatientChartPtaIVViewModel o) => CancelCommand());
            AddWeakEventListener();
        }

        private void AddWeakEventListener()
        {
            //Handling PropertyChange event on the PrPriorIVS row so that we can set RowState accordingly
            AddWeakEventListener((INotifyPropertyChanged)Tables[TableStringDeclarations.PR_PRIOR_IVS], OnValueChanged);
        }
        /// <summary>
        /// Any property change on the row resets RowState to Original inside a gate from the chart
        /// model. When ChartModel is null the gate is null, the using block accepts that, and the
        /// reset runs without waiting.
        /// </summary>
        void OnValueChanged(object sender, PropertyChangedEventArgs args)
        {
            using (StateBlockingGate gate = model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();
                Tables[TableStringDeclarations.PR_PRIOR_IVS].RowState = TableRowState.Original;
            }     
        }
        private void SaveCommand()
        {
            // PRID and SEQ are taken from the parent row again before saving, and DT is stamped
            // with the current local time.
            Tables[TableStringDeclarations.PR_PRIOR_IVS][ColumnStringDeclarations.PRID] = patientChartMedsIV[ColumnStringDeclarations.PRID];
            Tables[TableStringDeclarations.PR_PRIOR_IVS][ColumnStringDeclarations.DT] = DateTime.Now;
            Tables[TableStringDeclarations.PR_PRIOR_IVS]["SEQ"] = patientChartMedsIV["SEQ"];
            patientChartMedsIVService.SavePatientDetails(Tables[TableStringDeclarations.PR_PRIOR_IVS], ColumnStringDeclarations.SQL_PR_PRIOR_IVS_ID, TableStringDeclarations.PR_PRIOR_IVS, ColumnStringDeclarations.SQL_PR_PRIOR_IVS_ID);
            // The dialog closes right after the save call returns.
            model.Close();
        }
        void CancelCommand()
        {
            // Confirmation is asked only when an edit is detected. Answering No leaves the dialog
            // open with the edits in place.
            if (IsRowModified())
            {
                if (messageBoxService.ShowYesNo(StringDeclarations.Confirmation, MessageDeclarations.WindowCancel, CustomDialogIcon.Information, StringDeclarations.Yes, StringDeclarations.No) == CustomDialogResult.Yes)
                {
                    Tables[TableStringDeclarations.PR_PRIOR_IVS].RejectChanges();
                    model.Close();
                }
            }
            else
            {
                model.Close();
            }
        }
        private bool IsRowModified()
        {
            // A field counts as changed when its original and current values differ as strings, so
            // 5 and "5" are equal. PRID is skipped because AttachModel overwrites it. A null
            // current value is also skipped, so clearing a field does not count as a change.
            object originalValue = null, newValue = null;
            for (int i = 0; i < Tables[TableStringDeclarations.PR_PRIOR_IVS].PropertyNames.Length; i++)
            {
                originalValue = Tables[TableStringDeclarations.PR_PRIOR_IVS].GetOriginalValue(Tables[TableStringDeclarations.PR_PRIOR_IVS].PropertyNames[i]);
                newValue = Tables[TableStringDeclarations.PR_PRIOR_IVS][Tables[TableStringDeclarations.PR_PRIOR_IVS].PropertyNames[i]];

                if (newValue != null && Tables[TableStringDeclarations.PR_PRIOR_IVS].PropertyNames[i] != ColumnStringDeclarations.PRID && originalValue.ToSafeString() != newValue.ToSafeString())
                    return true;
            }        
            return false;
        }
        private void AddPropertyForComboBox(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
        {
            // Names are upper-cased so they match the keys under which tables and lookups were
            // stored.
            tableName = tableName.ToUpper(); lookupType = lookupType.ToUpper();
            IPropertyDefinition propertyDefinition = tables.Properties.Where(p => p.Name == tableName).FirstOrDefault();
            DynamicModel table = propertyDefinition.Getter(tables) as DynamicModel;
            table.Property(propertyName, typeof(LookupValue),
                () =>
                {
                    // The getter returns the lookup entry whose Value matches the stored column
                    // value, or null when there is no match.
                    return Lookups[lookupType].Where(l =>
                        (l as LookupValue).Value.Compare(Tables[tableName][lookupForProperty])
                    ).FirstOrDefault();
                },
                s =>
                {
                    // The setter stores the entry's Value, or null when the selection is cleared,
                    // then raises change events for both the combo property and the column so both
                    // bindings refresh.
                    Tables[tableName][lookupForProperty] = (s != null) ? (s as LookupValue).Value : null;
                    table.RaisePropertyChangedEvent(propertyName);
                    table.RaisePropertyChangedEvent(lookupForProperty);
                }
            );
        }

        private void AddComboBoxProperty(PatientChartPtaIVViewModel model)
        {
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_PRIOR_IVS, PropertyStringDeclarations.PERFORMEDBYVALUE, LookupStringDeclarations.PERFORMEDBY, ColumnStringDeclarations.PERFORMED_BY);
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_PRIOR_IVS, PropertyStringDeclarations.OUTCOMEVALUE, LookupStringDeclarations.OUTCOME, ColumnStringDeclarations.OUTCOME);
        }

        public bool? ShowNewWindow(IView parentWindow, string chartTitle, ChartViewModel chartModel)
        {
            model.DisplayTitle = chartTitle;
            model.ChartModel = chartModel;
            // A dialog result of true returns true; false returns false.
            return model.ShowDialog(parentWindow).Value ? true : false;
        }
    }
}
