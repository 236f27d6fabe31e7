/*
 * Runs an edit dialog for one complaint row. The constructor loads the complaint row matching the
 * PRID and SEQ of the passed-in row, plus a datapoints row and a services row. It publishes those
 * rows and a duration-unit lookup on the view model, then binds Save and Cancel. Each property
 * change on the complaint row tries a save that keeps the dialog open. Save saves and then closes.
 * Cancel asks for confirmation only when some column differs from its original value. A combo-box
 * property translates between lookup entries and the raw duration-unit column.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using pelsaZo.Framework.Dynamic.Models;
using System.ComponentModel;
using System.Threading;

namespace pelsaZo.Application.Controllers
{
    public class OtherComplaintController : Controller
    {
        /// <summary>
        /// Receives the tables, lookups, commands and visibility flag that AttachModel builds, and
        /// is what Save and Cancel close.
        /// </summary>
        private readonly OtherComplientViewModel model;

        /// <summary>
        /// Keyed by lookup name. AddPropertyForComboBox reads this dictionary with the upper-cased
        /// lookup type, so its keys must match that form.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, ObservableCollection<Object>> Lookups = new Dictionary<string, ObservableCollection<object>>();
        /// <summary>
        /// Holds the complaint, datapoints and services rows, keyed by table name. Every method in
        /// the class reads the rows through this dictionary.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, TableRow> Tables = new System.Collections.Generic.Dictionary<string, TableRow>();
        private readonly IMessageBoxService messageBoxService;

        private readonly ILookupService lookupService;

        private readonly ICCSCHPIService ccschpiService;

        private readonly List<string> _properties = new List<string>();

        /// <summary>
        /// The source row passed in by the caller. Its PRID and SEQ choose which complaint row is
        /// loaded, and they are copied back onto that row before each save.
        /// </summary>
        private readonly TableRow otherComplaint;

        /// <summary>
        /// Returns true only when the datapoints flag is "1", or when it is "2" and the services
        /// flag is "1". For example, datapoints "2" with services "0" gives false, and any unlisted
        /// value also gives false.
        /// </summary>
        private Func<Dictionary<string, TableRow>, bool> isVisibleComDuration = delegate (Dictionary<string, TableRow> alltables)
        {
            if (alltables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_COMPDURATION].ToSafeString() == "0")
                return false;
            else if (alltables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_COMPDURATION].ToSafeString() == "1")
                return true;
            else if (alltables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_COMPDURATION].ToSafeString() == "2")
            {
                if (alltables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_COMPDURATION].ToSafeString() == "0")
                    return false;
                else if (alltables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_COMPDURATION].ToSafeString() == "1")
                    return true;
                else
                    return false;
            }
            else
                return false;
        };

        /// <summary>
        /// AttachModel runs inside the constructor, so every service passed in must already be
        /// usable here.
        /// </summary>
        public OtherComplaintController(OtherComplientViewModel model, ILookupService lookupService
                                                , ICCSCHPIService ccschpiService
                                                , IMessageBoxService messageBoxService
                                                , TableRow otherComplaint)
        {
            this.model = model;
            this.messageBoxService = messageBoxService;
            this.lookupService = lookupService;
            this.ccschpiService = ccschpiService;
            this.otherComplaint = otherComplaint;
            AttachModel();
        }


        internal void AttachModel()
        {
            Lookups[LookupStringDeclarations.COMPLAINTDURUNIT] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.COMPLAINTDURUNIT));
            // Looks up the complaint row using PRID and SEQ converted to decimal.
            Tables[TableStringDeclarations.PR_COMPLAINT] = ccschpiService.GetTableRow(TableStringDeclarations.PR_COMPLAINT, new Dictionary<string, object> {
            {ColumnStringDeclarations.PRID,otherComplaint[ColumnStringDeclarations.PRID].SafeConvert<decimal>()},
            {ColumnStringDeclarations.SEQ,otherComplaint[ColumnStringDeclarations.SEQ].SafeConvert<decimal>() }
            });
            // Sets PRID on the loaded row whatever GetTableRow returned for it.
            Tables[TableStringDeclarations.PR_COMPLAINT][ColumnStringDeclarations.PRID] = otherComplaint[ColumnStringDeclarations.PRID].SafeConvert<decimal>();
            // Adds a string copy of DURATION for editing. SaveCommand converts it back into
            // DURATION.
            Tables[TableStringDeclarations.PR_COMPLAINT].Add(ColumnStringDeclarations.DURATIONNULLABLE, Tables[TableStringDeclarations.PR_COMPLAINT][ColumnStringDeclarations.DURATION].ToSafeString());
            Tables[TableStringDeclarations.TB_DATAPOINTS] = ccschpiService.GetTableRow(TableStringDeclarations.TB_DATAPOINTS
                   , new Dictionary<string, object> { });
            Tables[TableStringDeclarations.SERVICES] = ccschpiService.GetTableRow(TableStringDeclarations.SERVICES
                   , new Dictionary<string, object> { });
            // Publishes the rows only after all three are loaded, because the visibility check
            // further down needs the datapoints and services rows.
            Tables.ForEach(t => model.Tables.AddTableProperty(t.Key, t.Value));
            Lookups.ForEach(t => model.Lookups.AddLookupsProperty(t.Key, t.Value));
            // The chart model is chosen by the complaint's PRID.
            model.ChartModel = OptiMobileContext.Current.GetChartModel(Tables[TableStringDeclarations.PR_COMPLAINT][ColumnStringDeclarations.PRID]);
            AddComboBoxProperty(model);
            model.SaveCommand = new RelayCommand<OtherComplientViewModel>(o => SaveCommand(true));
            model.CancelCommand = new RelayCommand<OtherComplientViewModel>(o => CancelCommand());
            AddWeakEventListener();
            // Visibility is worked out once, at attach time, from the rows loaded above.
            SetDurationOfComplaintVisibility();

        }

        private void SetDurationOfComplaintVisibility()
        {
            model.ISVISIBLEDURATIONOFCOMPLAINT = isVisibleComDuration.Invoke(Tables);
        }

        /// <summary>
        /// Builds a blank entry with a null Value, followed by 'N' and 'Y' stored as char values.
        /// </summary>
        private static ObservableCollection<object> CreatelookupforYESNO()
        {
            return new ObservableCollection<object>
            {
                new LookupValue
                {
                    Display = "",
                    Value = null
                },
                 new LookupValue
                {
                    Display = "No",
                    Value = 'N'
                },
                 new LookupValue
                {
                    Display = "Yes",
                    Value = 'Y'
                }
            };
        }



        private void AddWeakEventListener()
        {
            AddWeakEventListener(Tables[TableStringDeclarations.PR_COMPLAINT], OnValueChanged);
        }
        /// <summary>
        /// Sets RowState back to Original and then saves without closing. It passes the change on
        /// to the chart so the chart can highlight it.
        /// </summary>
        private void OnValueChanged(object sender, PropertyChangedEventArgs args)
        {

            Tables[TableStringDeclarations.PR_COMPLAINT].RowState = TableRowState.Original;
            SaveCommand(false);
            if (model.ChartModel != null)
                model.ChartModel.OnChangeHighlightProperty(sender, args, _properties);
        }

        /// <summary>
        /// This counter is static, so it is shared by every instance. SaveCommand does its work
        /// only when its increment returns 1. A call made while another save is still running, in
        /// any instance, therefore does nothing.
        /// </summary>
        static int threadCount = 0;
        /// <summary>
        /// isSaveClose decides whether a successful save also closes the dialog. Save passes true
        /// and OnValueChanged passes false.
        /// </summary>
        private void SaveCommand(bool isSaveClose)
        {
            try
            {
                if (Interlocked.Increment(ref threadCount) == 1)
                {

                    // Copies the keys and the edited duration back onto the row before validation,
                    // so they are in place for SaveMainDetails.
                    Tables[TableStringDeclarations.PR_COMPLAINT][ColumnStringDeclarations.PRID] = otherComplaint[ColumnStringDeclarations.PRID];
                    Tables[TableStringDeclarations.PR_COMPLAINT][ColumnStringDeclarations.SEQ] = otherComplaint[ColumnStringDeclarations.SEQ];
                    // Converts the edited duration string back into DURATION using
                    // GetNullableDecimal.
                    Tables[TableStringDeclarations.PR_COMPLAINT][ColumnStringDeclarations.DURATION] = Tables[TableStringDeclarations.PR_COMPLAINT][ColumnStringDeclarations.DURATIONNULLABLE].GetNullableDecimal();
                    // Complaint text that is blank or only whitespace blocks the save and shows a
                    // warning. The dialog stays open even when isSaveClose is true.
                    if (String.IsNullOrWhiteSpace(Tables[TableStringDeclarations.PR_COMPLAINT][ColumnStringDeclarations.COMPLAINT].ToSafeString()))
                    {
                        messageBoxService.ShowOk(@StringDeclarations.Information, MessageDeclarations.OtherComplaint, CustomDialogIcon.Warning);
                    }
                    else
                    {
                        ccschpiService.SaveMainDetails(Tables[TableStringDeclarations.PR_COMPLAINT], ColumnStringDeclarations.SQL_PR_COMPLAINT_ID, TableStringDeclarations.PR_COMPLAINT, ColumnStringDeclarations.SQL_PR_COMPLAINT_ID);
                        if (isSaveClose)
                            model.Close();
                    }
                }
            }
            finally
            {
                // Runs on every call, including the skipped ones, so each increment is matched by
                // a decrement and the counter stays balanced.
                Interlocked.Decrement(ref threadCount);
            }
        }

        /// <summary>
        /// With no changes the dialog closes at once. With changes, Yes discards the edits through
        /// RejectChanges and closes, while No leaves the dialog open.
        /// </summary>
        private void CancelCommand()
        {
            if (IsRowModified())
            {
                if (messageBoxService.ShowYesNo(@StringDeclarations.Confirmation, MessageDeclarations.WindowCancel, CustomDialogIcon.Information, @StringDeclarations.Yes, @StringDeclarations.No) == CustomDialogResult.Yes)
                {
                    Tables[TableStringDeclarations.PR_COMPLAINT].RejectChanges();
                    model.Close();
                }
            }
            else
            {
                model.Close();
            }
        }
        /// <summary>
        /// Compares each column's original value with its current value as strings. PRID is skipped
        /// because AttachModel and SaveCommand overwrite it. A column whose current value is null
        /// never counts as modified.
        /// </summary>
        private bool IsRowModified()
        {
            object originalValue = null;
            object currentValue = null;
            for (int cnt = 0; cnt < Tables[TableStringDeclarations.PR_COMPLAINT].PropertyNames.Length; cnt++)
            {
                originalValue = Tables[TableStringDeclarations.PR_COMPLAINT].GetOriginalValue(Tables[TableStringDeclarations.PR_COMPLAINT].PropertyNames[cnt]);
                currentValue = Tables[TableStringDeclarations.PR_COMPLAINT][Tables[TableStringDeclarations.PR_COMPLAINT].PropertyNames[cnt]];
                if (currentValue != null)
                {
                    if (Tables[TableStringDeclarations.PR_COMPLAINT].PropertyNames[cnt] != ColumnStringDeclarations.PRID && originalValue.ToSafeString() != currentValue.ToSafeString())
                        return true;
                }
            }

            return false;
        }
        /// <summary>
        /// The model must expose a property named after the upper-cased table name. The added
        /// property's getter returns the first lookup entry whose Value matches the raw column, or
        /// null. The setter writes the entry's Value, or null, into the column and raises change
        /// events for both names, so views bound to either one refresh.
        /// </summary>
        private void AddPropertyForComboBox(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
        {
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();
            var pr = tables.Properties.Where(p => p.Name == tableName).FirstOrDefault();
            var table = pr.Getter(tables) as DynamicModel;
            table.Property(propertyName, typeof(LookupValue), () => Lookups[lookupType].Where(l => (l as LookupValue).Value.Compare(Tables[tableName][lookupForProperty])).FirstOrDefault()
            , s =>
            {
                Tables[tableName][lookupForProperty] = s != null ? (s as LookupValue).Value : null;
                table.RaisePropertyChangedEvent(propertyName);
                table.RaisePropertyChangedEvent(lookupForProperty);
            });
        }

        private void AddComboBoxProperty(OtherComplientViewModel model)
        {

            // Binds the duration-unit column of the complaint row to the complaint-duration-unit
            // lookup.
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_COMPLAINT, PropertyStringDeclarations.COMPLAINTDURUNITVALUE, LookupStringDeclarations.COMPLAINTDURUNIT, ColumnStringDeclarations.DURUNIT);
        }

        /// <summary>
        /// Sets the title and then shows the dialog modally. It returns true only when ShowDialog
        /// returns true. The Value read here requires ShowDialog to return a value rather than
        /// null.
        /// </summary>
        public bool? ShowNewWindow(IView parentWindow, string chartTitle)
        {
            model.DisplayTitle = chartTitle;
            if (model.ShowDialog(parentWindow).Value)
            {
                return true;
            }
            else { return false; }
        }
    }
}
