/*
 * Edits one external report row tied to a patient followup record in a modal dialog. The
 * constructor calls AttachModel, which loads the report row keyed by the followup row's PRID and
 * SEQ and loads the report-type lookup. It then publishes both to the view model and wires a
 * report-type combo-box property, the save and cancel commands and a change listener. The Tables
 * and Lookups dictionaries are shared state: the combo-box getter and setter, the change handler,
 * save, cancel and the modification check all reach the same report row through them.
 * ShowNewWindow then displays the dialog.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace pelsaZo.Application.Controllers
{
    public class ExternalReportController : Controller
    {
        private ExternalReportViewModel model;
        private IMessageBoxService messageBoxService;
        private ILookupService lookupService;
        private IFollowupService followupService;
        /// <summary>
        /// Supplies PRID and SEQ: AttachModel reads them to load the report row, and SaveCommand
        /// writes them back onto it.
        /// </summary>
        private TableRow patientFollwoupRow;

        /// <summary>
        /// Lookup lists keyed by lookup name; the combo-box getter indexes this with the
        /// upper-cased lookup type, so an entry is only found if its key is already upper case.
        /// </summary>
        private Dictionary<string, ObservableCollection<object>> Lookups = new Dictionary<string, ObservableCollection<object>>();
        /// <summary>
        /// Rows keyed by table name: the report row, plus the report-type row that
        /// ISOtherRegistryVisible replaces on each call.
        /// </summary>
        private Dictionary<string, TableRow> Tables = new Dictionary<string, TableRow>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="model">ExternalReportViewModel</param>
        /// <param name="lookupService">ILookupService</param>
        /// <param name="followupService">IFollowupService</param>
        /// <param name="messageBoxService">IMessageBoxService</param>
        /// <param name="patientFollwoupRow">TableRow</param>
        public ExternalReportController(ExternalReportViewModel model, ILookupService lookupService,
            IFollowupService followupService, IMessageBoxService messageBoxService, TableRow patientFollwoupRow)
        {
            this.model = model;
            this.messageBoxService = messageBoxService;
            this.lookupService = lookupService;
            this.followupService = followupService;
            this.patientFollwoupRow = patientFollwoupRow;

            // All loading and wiring happens here, so every service must be ready before the
            // controller is created.
            AttachModel();
        }

        /// <summary>
        /// This method is used to Attach Model
        /// </summary>
        internal void AttachModel()
        {
            Lookups[LookupStringDeclarations.EXTERNALREPORTTYPE] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.EXTERNALREPORTTYPE));

            // Fetches the report row whose PRID and SEQ match the followup row, with both keys
            // converted to decimal by SafeConvert.
            Tables[TableStringDeclarations.PR_HOSP_UPDATE_REPORTS] = followupService.GetTableRow(TableStringDeclarations.PR_HOSP_UPDATE_REPORTS,
                new Dictionary<string, object>
                {
                    { ColumnStringDeclarations.PRID, patientFollwoupRow[ColumnStringDeclarations.PRID].SafeConvert<decimal>()},
                    { ColumnStringDeclarations.SEQ, patientFollwoupRow[ColumnStringDeclarations.SEQ].SafeConvert<decimal>()}
                });

            // PRID is written onto the loaded row explicitly, so the row carries the followup's
            // PRID whatever the fetch filled in.
            Tables[TableStringDeclarations.PR_HOSP_UPDATE_REPORTS][ColumnStringDeclarations.PRID] = patientFollwoupRow[ColumnStringDeclarations.PRID].SafeConvert<decimal>();

            // Rows and lookups must be published before AddComboBoxProperty, which finds the table
            // property on model.Tables by name.
            Tables.ForEach(t => model.Tables.AddTableProperty(t.Key, t.Value));
            Lookups.ForEach(t => model.Lookups.AddLookupsProperty(t.Key, t.Value));

            AddComboBoxProperty(model);

            // Both commands ignore their argument, so the declared parameter type has no effect.
            model.SaveCommand = new RelayCommand<PatientChartPtaIVViewModel>(o => { SaveCommand(); });
            model.CancelCommand = new RelayCommand<PatientChartPtaIVViewModel>(o => { CancelCommand(); });

            // Sets the initial visibility from the report type already stored on the row.
            ISOtherRegistryVisible();

            AddWeakEventListener();
        }

        /// <summary>
        /// This method is used to check isotherregistry is visible
        /// </summary>
        private void ISOtherRegistryVisible()
        {
            // Fetches the report-type row whose ID equals the current REPORT_TYPE and overwrites
            // the cached one, so the flag follows the latest selection.
            Tables["TB_NEMSIS3_REPORTTYPE"] = followupService.GetTableRow("TB_NEMSIS3_REPORTTYPE",
                new Dictionary<string, object>
                {
                    { ColumnStringDeclarations.ID, Tables[TableStringDeclarations.PR_HOSP_UPDATE_REPORTS][ColumnStringDeclarations.REPORT_TYPE].SafeConvert<decimal>()}
                });
            // Only 1 makes the other-registry field visible. For example, OTHER_FLAG 1 gives true
            // and 0 gives false; Convert.ToInt32 turns a null into 0, which hides the field.
            int ISOtherRegistry = Convert.ToInt32(Tables["TB_NEMSIS3_REPORTTYPE"]["OTHER_FLAG"]);
            model.IsOtherRegistryVisible = ISOtherRegistry == 1 ? true : false;
        }

        private void AddWeakEventListener()
        {
            // Uses the base class helper to subscribe OnValueChanged to property changes on the
            // report row.
            AddWeakEventListener(Tables[TableStringDeclarations.PR_HOSP_UPDATE_REPORTS], OnValueChanged);
             
        }

        /// <summary>
        /// This method is used to change the row state
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="args">PropertyChangedEventArgs</param>
        private void OnValueChanged(object sender, PropertyChangedEventArgs args)
        {
            // Every change resets the row state to Original and then recomputes visibility, so
            // choosing a new report type shows or hides the other-registry field at once.
            Tables[TableStringDeclarations.PR_HOSP_UPDATE_REPORTS].RowState = TableRowState.Original;
            ISOtherRegistryVisible();
        }

        /// <summary>
        /// This method will save the external report
        /// </summary>
        private void SaveCommand()
        {
            // Keys are copied from the followup row as they are, without the SafeConvert used in
            // AttachModel.
            Tables[TableStringDeclarations.PR_HOSP_UPDATE_REPORTS][ColumnStringDeclarations.PRID] = patientFollwoupRow[ColumnStringDeclarations.PRID];
            Tables[TableStringDeclarations.PR_HOSP_UPDATE_REPORTS][ColumnStringDeclarations.SEQ] = patientFollwoupRow[ColumnStringDeclarations.SEQ];
            // When the field is hidden, its text is blanked, so a value typed under an earlier
            // report type is not saved.
            if (!model.IsOtherRegistryVisible)
            {
                Tables[TableStringDeclarations.PR_HOSP_UPDATE_REPORTS][ColumnStringDeclarations.OTHER_REGISTRY] = string.Empty;
            }

            // The same sequence-name constant is passed twice. The dialog closes right after the
            // call, with no result checked.
            followupService.SaveExtRptDetails(Tables[TableStringDeclarations.PR_HOSP_UPDATE_REPORTS],
            ColumnStringDeclarations.SQL_PR_HOSP_UPDATE_REPORTS_ID, TableStringDeclarations.PR_HOSP_UPDATE_REPORTS, ColumnStringDeclarations.SQL_PR_HOSP_UPDATE_REPORTS_ID);
            model.Close();
        }

        /// <summary>
        /// This method will cancel the external report
        /// </summary>
        private void CancelCommand()
        {
            // Confirmation is asked only when a field differs from its original. Answering No
            // leaves the dialog open with the edits kept.
            if (IsRowModified())
            {
                if (messageBoxService.ShowYesNo(StringDeclarations.Confirmation, MessageDeclarations.WindowCancel,
                        CustomDialogIcon.Information, StringDeclarations.Yes, StringDeclarations.No) == CustomDialogResult.Yes)
                {
                    // RejectChanges restores the original values before the dialog closes.
                    Tables[TableStringDeclarations.PR_HOSP_UPDATE_REPORTS].RejectChanges();
                    model.Close();
                }
            }
            else
            {
                model.Close();
            }
        }

        /// <summary>
        /// This method is used to Check the Row Modification
        /// </summary>
        /// <returns>bool</returns>
        private bool IsRowModified()
        {
            // Compares current and original values as ToSafeString text, so 5 and "5" count as
            // equal. PRID is skipped because AttachModel overwrites it, and a null current value
            // is never reported as a change.
            object origValue = null;
            object value = null;
            for (int i = 0; i < Tables[TableStringDeclarations.PR_HOSP_UPDATE_REPORTS].PropertyNames.Length; i++)
            {
                origValue = Tables[TableStringDeclarations.PR_HOSP_UPDATE_REPORTS].GetOriginalValue(Tables[TableStringDeclarations.PR_HOSP_UPDATE_REPORTS].PropertyNames[i]); ;
                value = Tables[TableStringDeclarations.PR_HOSP_UPDATE_REPORTS][Tables[TableStringDeclarations.PR_HOSP_UPDATE_REPORTS].PropertyNames[i]];

                if (value != null && Tables[TableStringDeclarations.PR_HOSP_UPDATE_REPORTS].PropertyNames[i] != ColumnStringDeclarations.PRID
                    && origValue.ToSafeString() != value.ToSafeString())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds a LookupValue property to the named table's dynamic model. The getter returns the
        /// first lookup entry whose Value compares equal to the row's column. The setter writes the
        /// chosen Value back to the column (null when cleared) and raises change events for both
        /// names. For example, picking an entry with Value 3 stores 3 in REPORT_TYPE.
        /// </summary>
        private void AddPropertyForComboBox(DynamicModelBase tables, string tableName, string propertyName, string lookupType,
            string lookupForProperty)
        {
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();

            // FirstOrDefault returns null when no table property has this name, so the table must
            // have been added to the model first.
            IPropertyDefinition properties = tables.Properties.Where(p => p.Name == tableName).FirstOrDefault();

            DynamicModel table = properties.Getter(tables) as DynamicModel;
            table.Property(propertyName, typeof(LookupValue), () => Lookups[lookupType].Where(l => (l as LookupValue).Value.Compare(Tables[tableName][lookupForProperty])).FirstOrDefault(),
                s =>
                {
                    Tables[tableName][lookupForProperty] = s != null ? (s as LookupValue).Value : null;
                    table.RaisePropertyChangedEvent(propertyName);
                    table.RaisePropertyChangedEvent(lookupForProperty);
                });
        }

        /// <summary>
        /// This method is used to Add combo box property
        /// </summary>
        /// <param name="model">ExternalReportViewModel</param>
        private void AddComboBoxProperty(ExternalReportViewModel model)
        {
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_HOSP_UPDATE_REPORTS, PropertyStringDeclarations.EXTERNALREPORTTYPEVALUE,
               LookupStringDeclarations.EXTERNALREPORTTYPE, ColumnStringDeclarations.REPORT_TYPE);
        }

        /// <summary>
        /// This method is used to Show New Window
        /// </summary>
        /// <param name="parentWindow">parent window</param>
        /// <param name="chartTitle">chart title</param>
        /// <returns>bool</returns>
        public bool? ShowNewWindow(IView parentWindow, string chartTitle)
        {
            // The nullable dialog result is read with .Value, so a null result throws
            // InvalidOperationException; true returns true, and false returns false.
            model.DisplayTitle = chartTitle;
            if (model.ShowDialog(parentWindow).Value)
            {
                return true;
            }

            return false;
        }
    }
}
