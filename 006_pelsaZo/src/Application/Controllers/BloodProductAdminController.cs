/*
 * Records one blood product administration in a dialog. Construction loads the blood product row
 * plus the matching order and patient rows through the chart service and builds the lookup lists.
 * Both are published to the view model as dynamic table and lookup properties, along with
 * combo-box properties that map a selected LookupValue to a column value. Property-change
 * listeners on the rows then keep witness and implied-reason visibility in step and append a
 * chosen implied reason to the comments. Save writes the row with a sequence from the service and
 * closes the dialog, while cancel asks before discarding edits. The Tables and Lookups
 * dictionaries are the shared state that every handler and combo property reads.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data;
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
using System.Text;
using System.Windows;

namespace pelsaZo.Application.Controllers
{
    public class BloodProductAdminController : Controller
    {
        private BloodProductAdminViewModel model;
        private IMessageBoxService messageBoxService;
        private ILookupService lookupService;
        private IPatientChartMedsIVService patientChartMedsIVService;
        /// <summary>
        /// Row that identifies the administration being edited; its PRID and SEQ select every other
        /// row loaded here, and save copies its PRID back.
        /// </summary>
        private TableRow BloodProductAdminPta;
        /// <summary>
        /// Lookup lists keyed by lookup declaration name; the same collection instances are handed
        /// to the view model, so clearing or refilling one here changes what the bound combo box
        /// shows.
        /// </summary>
        private Dictionary<string, ObservableCollection<object>> Lookups = new Dictionary<string, ObservableCollection<object>>();
        /// <summary>
        /// Rows keyed by table declaration name; combo-box getters and setters index this
        /// dictionary by the uppercased table name at run time.
        /// </summary>
        private Dictionary<string, TableRow> Tables = new Dictionary<string, TableRow>();

        /// <summary>
        /// Stores the services and then calls AttachModel at once, so the view model is fully
        /// populated before the constructor returns.
        /// </summary>
        public BloodProductAdminController(BloodProductAdminViewModel model, ILookupService lookupService, IPatientChartMedsIVService patientChartMedsIVService, IMessageBoxService messageBoxService, TableRow BloodProductAdminPta)
        {
            this.model = model;
            this.messageBoxService = messageBoxService;
            this.lookupService = lookupService;
            this.patientChartMedsIVService = patientChartMedsIVService;
            this.BloodProductAdminPta = BloodProductAdminPta;
            AttachModel();
        }

        /// <summary>
        /// Builds all rows, lookups and bindings in dependency order. It must run only once per
        /// controller, because the Lookups.Add call for the consent list throws ArgumentException
        /// if that key already exists.
        /// </summary>
        internal void AttachModel()
        {
            // Loads the blood product row keyed by the PRID and SEQ of the pta row, both converted
            // to decimal.
            Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS] = patientChartMedsIVService.GetTableRow(TableStringDeclarations.PR_BLOOD_PRODUCTS, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, BloodProductAdminPta[ColumnStringDeclarations.PRID].SafeConvert<decimal>() }, { ColumnStringDeclarations.SEQ, BloodProductAdminPta[ColumnStringDeclarations.SEQ].SafeConvert<decimal>()} });
            Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS_SITE] = patientChartMedsIVService.GetTableRow(TableStringDeclarations.PR_BLOOD_PRODUCTS, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, BloodProductAdminPta[ColumnStringDeclarations.PRID].SafeConvert<decimal>() }, { ColumnStringDeclarations.SEQ, BloodProductAdminPta[ColumnStringDeclarations.SEQ].SafeConvert<decimal>()} });
            // Sets PRID on the loaded row so it carries the order's id whatever GetTableRow
            // returned.
            Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS][ColumnStringDeclarations.PRID] = BloodProductAdminPta[ColumnStringDeclarations.PRID].SafeConvert<decimal>();
            Tables[TableStringDeclarations.PR_MAIN] = patientChartMedsIVService.GetTableRow(TableStringDeclarations.PR_MAIN, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, BloodProductAdminPta[ColumnStringDeclarations.PRID].SafeConvert<decimal>()}});
            // The patient row is found by the PTID read from PR_MAIN, so PR_MAIN has to be loaded
            // first.
            Tables[TableStringDeclarations.PT_MAIN] = patientChartMedsIVService.GetTableRow(TableStringDeclarations.PT_MAIN, new Dictionary<string, object> { { ColumnStringDeclarations.PTID, Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PTID].SafeConvert<decimal>() } });
            // Defaults the blood type from the patient only when the product row has none and the
            // order has a PTID and the patient has a blood type. For example, an empty BLOOD_TYPE
            // with patient type "O+" becomes "O+", while a stored value is never overwritten.
            if (string.IsNullOrEmpty(Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS][ColumnStringDeclarations.BLOOD_TYPE].ToSafeString()) && Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PTID] != null && Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.BLOOD_TYPE] != null)
            {
                Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS][ColumnStringDeclarations.BLOOD_TYPE] = Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.BLOOD_TYPE];
            }
            // The site list depends on this order's PRID, whereas the other lists come from the
            // general lookup service.
            Lookups[LookupStringDeclarations.SITEADMINISTERED] = new ObservableCollection<object>(
                patientChartMedsIVService.GetLookupForSiteAdministered(BloodProductAdminPta[ColumnStringDeclarations.PRID].SafeConvert<decimal>()));
            Lookups[LookupStringDeclarations.BLOODTYPE] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.BLOODTYPE));
            Lookups[LookupStringDeclarations.YESNO] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.YESNO));
            Lookups[LookupStringDeclarations.TRANSFUSIONBY] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.TRANSFUSIONBY));
            Lookups[LookupStringDeclarations.BLOODPRODUCT] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.BLOODPRODUCT));
            Lookups[LookupStringDeclarations.CLINICALINDICATOR] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.CLINICALINDICATOR));
            Lookups[LookupStringDeclarations.TRANSFUSIONORDER] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.TRANSFUSIONORDER));
            Lookups[LookupStringDeclarations.CONSENTREASON] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.CONSENTREASON));
            // The consent list is built locally: a blank entry with a null Value lets the combo
            // show nothing selected.
            Lookups.Add(LookupStringDeclarations.TRANSFUSIONCONSENT, new ObservableCollection<object> { new LookupValue() { Display = "", Value = null } });
            // Value 1 means consent given and -1 means implied or emergent;
            // OnTransfusionConsentChanged tests the column for "-1".
            Lookups[LookupStringDeclarations.TRANSFUSIONCONSENT].AddRange(new ObservableCollection<object> {
                    new LookupValue() { Display = "Yes", Value = 1 },
                    new LookupValue() { Display = "Implied/Emergent", Value = -1 }});
            // Rows and lookups must be on the view model before AddComboBoxProperty runs, because
            // it finds each table property on model.Tables by name.
            Tables.ForEach(t =>
            {
                model.Tables.AddTableProperty(t.Key, t.Value);
            });
            Lookups.ForEach(t =>
            {
                model.Lookups.AddLookupsProperty(t.Key, t.Value);
            });
            AddComboBoxProperty(model);
            // The command parameter is ignored; both commands act only on this controller's rows.
            model.SaveCommand = new RelayCommand<PatientChartPtaIVViewModel>(o =>
            {
                SaveCommand();
            });
            model.CancelCommand = new RelayCommand<PatientChartPtaIVViewModel>(o =>
            {
                CancelCommand();
            });
            // Listeners are attached before the handlers are run directly below, so later column
            // edits keep the same state the initial calls set up.
            AddWeakEventListener();
            // Null arguments mark the initial call. On load, OnActionChanged clears both witnesses
            // if PT_VERIFIED is not "1", while OnTransfusionConsentChanged returns early and keeps
            // the stored comments.
            OnActionChanged(null, null);
            OnTransfusionConsentChanged(null, null);

            // Check-box flags are set from the stored 0/1 columns; only the string "1" counts as
            // checked.
            if (Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS][ColumnStringDeclarations.UNIT_COMPLETE].ToSafeString() == "1")
            {
                model.IsUnitCompleted = true;
            }

            if (Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS][ColumnStringDeclarations.WARMER_USED].ToSafeString() == "1")
            {
                model.IsWarmerUsed = true;
            }
        }

        /// <summary>
        /// Each listener fires only for the named column: patient verification, transfusion
        /// consent, and the site text that holds the implied reason.
        /// </summary>
        private void AddWeakEventListener()
        {
            AddWeakEventListener(Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS], OnActionChanged, new string[] { ColumnStringDeclarations.PT_VERIFIED });
            AddWeakEventListener(Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS], OnTransfusionConsentChanged, new string[] { ColumnStringDeclarations.TRANSFUSION_CONSENT });
            AddWeakEventListener(Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS_SITE], OnImpliedReasonSelect, new string[] { ColumnStringDeclarations.SITE_ADMINISTERED_TEXT });
        }

        /// <summary>
        /// Shows the witness fields when the patient is verified. Otherwise it hides them and
        /// clears WITNESS1 and WITNESS2 in both the row and the dynamic model, so a stale witness
        /// is not saved.
        /// </summary>
        void OnActionChanged(object source, PropertyChangedEventArgs args)
        {
            // The gate comes from the chart model when one is set; with no chart model it is null,
            // and using and Wait are then skipped.
            using (var _changeGate = model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                _changeGate?.Wait();
                model.IsWitnessVisible = false;
                // Only the exact string "1" counts as verified; any other value, including null,
                // falls through to clearing.
                if (Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS][ColumnStringDeclarations.PT_VERIFIED].ToSafeString() == "1")
                {
                    model.IsWitnessVisible = true;
                    return;
                }

                Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS_SITE].IsStopRaiseChange = true;
                // The row and the dynamic model are written separately, so each cleared value is
                // set in both places.
                Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS][ColumnStringDeclarations.WITNESS1] = null;
                model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_BLOOD_PRODUCTS).SetValue<string>(ColumnStringDeclarations.WITNESS1, null);
                Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS][ColumnStringDeclarations.WITNESS2] = null;
                model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_BLOOD_PRODUCTS).SetValue<string>(ColumnStringDeclarations.WITNESS2, null);
                Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS_SITE].IsStopRaiseChange = false;
            }
        }
        /// <summary>
        /// Appends the display text of the chosen implied reason to the comments, then reloads the
        /// reason list from the service.
        /// </summary>
        void OnImpliedReasonSelect(object source, PropertyChangedEventArgs args)
        {
            using (var _changeGate = model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                _changeGate?.Wait();
                StringBuilder comments = new StringBuilder();
                string comment = string.Empty;
                Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS_SITE].IsStopRaiseChange = true;
                // Finds the reason whose Value equals the site text column; with no match the text
                // is empty rather than null.
                comment = Lookups[LookupStringDeclarations.CONSENTREASON].Cast<LookupValue>().Where(l => l.Value.Equals(Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS_SITE][ColumnStringDeclarations.SITE_ADMINISTERED_TEXT])).FirstOrDefault()?.Display.ToSafeString() ?? string.Empty;
                Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS_SITE].IsStopRaiseChange = false;
                // With empty comments the result is "Implied/Emergent Reason :\n" followed by the
                // reason.
                if (string.IsNullOrEmpty(Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS][ColumnStringDeclarations.BLOOD_PRODUCT_COMMENTS].ToSafeString()))
                {
                    comments = comments.Append("Implied/Emergent Reason :\n" + comment.ToSafeString());
                }
                else if (!Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS][ColumnStringDeclarations.BLOOD_PRODUCT_COMMENTS].ToSafeString().Contains("Implied/Emergent Reason :"))
                {
                    // For existing comments without the header, a separator and the header are
                    // added. For example, "Given fast" with reason "Trauma" becomes "Given fast
                    // ,\nImplied/Emergent Reason :\nTrauma".
                    comments = comments.Append(Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS][ColumnStringDeclarations.BLOOD_PRODUCT_COMMENTS].ToSafeString() + " ,\n" + "Implied/Emergent Reason :\n" + comment.ToSafeString());
                }
                else
                {
                    // Once the header is present, later reasons are appended after " ,\n" without
                    // repeating it.
                    comments = comments.Append(Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS][ColumnStringDeclarations.BLOOD_PRODUCT_COMMENTS].ToSafeString() + " ,\n" + comment.ToSafeString());
                }
                Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS][ColumnStringDeclarations.BLOOD_PRODUCT_COMMENTS] = comments;
                model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_BLOOD_PRODUCTS).SetValue<string>("BLOOD_PRODUCT_COMMENTS", comments.ToSafeString());
                Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS_SITE].IsStopRaiseChange = true;
                // The list is cleared and refilled in place rather than replaced, because the view
                // model holds this same collection instance.
                Lookups[LookupStringDeclarations.CONSENTREASON].Clear();
                Lookups[LookupStringDeclarations.CONSENTREASON].AddRange(new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.CONSENTREASON)));
                Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS_SITE].IsStopRaiseChange = false;

            }
        }
        /// <summary>
        /// Shows the implied-reason field when consent is -1. Any other consent chosen by the user
        /// clears the comments.
        /// </summary>
        void OnTransfusionConsentChanged(object source, PropertyChangedEventArgs args)
        {
            using (var _changeGate = model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                _changeGate?.Wait();
                model.IsImpliedReasonVisible = false;

                // The column is compared as a string, so the stored value -1 matches "-1".
                if (Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS][ColumnStringDeclarations.TRANSFUSION_CONSENT].ToSafeString() == "-1")
                {
                    model.IsImpliedReasonVisible = true;
                    return;
                }

                // On the initial call from AttachModel, args is null, so stored comments survive
                // loading.
                if (args == null)
                {
                    return;
                }

                // A change to any other consent value clears the comments in the row and the model with
                // notifications held back, so the text added for an implied reason is removed.
                Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS].IsStopRaiseChange = true;
                Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS][ColumnStringDeclarations.BLOOD_PRODUCT_COMMENTS] = null;
                model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_BLOOD_PRODUCTS).SetValue<string>("BLOOD_PRODUCT_COMMENTS", null);
                Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS].IsStopRaiseChange = false;

            }
        }
        /// <summary>
        /// Fills the fixed columns, takes the check-box values from the view model, gets a
        /// sequence, saves the row and closes the dialog.
        /// </summary>
        private void SaveCommand()
        {
            int seq = 1;
            Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS][ColumnStringDeclarations.PRID] = BloodProductAdminPta[ColumnStringDeclarations.PRID];
            Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS][ColumnStringDeclarations.PTA] = 1;
            Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS][ColumnStringDeclarations.UNIT_COMPLETE] = 0;
            Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS][ColumnStringDeclarations.EVENTID] = 0;
            // Convert.ToInt32 turns the check-box bool into 1 or 0, matching the "1" test used on
            // load.
            Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS][ColumnStringDeclarations.WARMER_USED] = Convert.ToInt32(model.IsWarmerUsed);
            Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS][ColumnStringDeclarations.UNIT_COMPLETE] = model.IsUnitCompleted ? 1 : 0;
            // The sequence comes from the service for this PRID with a starting value of 1, and it
            // overwrites the SEQ the row was loaded with.
            Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS]["SEQ"] = patientChartMedsIVService.GetBloodAdminSequence(Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS][ColumnStringDeclarations.PRID].SafeConvert<decimal>(), seq);
            // Saves the row by its identity column name; the dialog closes only after this call
            // returns.
            patientChartMedsIVService.SavePatientDetails(Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS], ColumnStringDeclarations.SQL_PR_BLOOD_PRODUCTS_ID, TableStringDeclarations.PR_BLOOD_PRODUCTS, ColumnStringDeclarations.SQL_PR_BLOOD_PRODUCTS_ID);
            model.Close();
        }

        /// <summary>
        /// Closes at once when nothing changed. Otherwise it asks first, and on Yes rejects the
        /// row's changes and closes, while on No the dialog stays open with the edits intact.
        /// </summary>
        private void CancelCommand()
        {
            if (IsRowModified())
            {
                if (messageBoxService.ShowYesNo(StringDeclarations.Confirmation, MessageDeclarations.WindowCancel, CustomDialogIcon.Information, StringDeclarations.Yes, StringDeclarations.No) == CustomDialogResult.Yes)
                {
                    Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS].RejectChanges();
                    model.Close();
                }
            }
            else
            {
                model.Close();
            }
        }

        /// <summary>
        /// Compares each column's original and current values as strings, so 1 and "1" count as
        /// equal.
        /// </summary>
        bool IsRowModified()
        {
            object OriginalValue = null;
            object GetValue = null;
            for (int i = 0; i < Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS].PropertyNames.Length; i++)
            {
                OriginalValue = Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS].GetOriginalValue(Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS].PropertyNames[i]);
                GetValue = Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS][Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS].PropertyNames[i]];

                // PRID is skipped and a current null is ignored, so a column cleared to null does
                // not count as a change.
                if (GetValue != null && (Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS].PropertyNames[i] != ColumnStringDeclarations.PRID) && OriginalValue.ToSafeString() != GetValue.ToSafeString())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds a LookupValue-typed property to the named table's dynamic model. It reads and
        /// writes the underlying column through the matching lookup entry.
        /// </summary>
        private void AddPropertyForComboBox(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
        {
            // The uppercased name is also used to index Tables, so the table declaration constants
            // must already be upper case.
            tableName = tableName.ToUpper();
            var property = tables.Properties.Where(p => p.Name == tableName).FirstOrDefault();
            var table = property.Getter(tables) as DynamicModel;

            table.Property(
                propertyName: propertyName,
                propertyType: typeof(LookupValue),
                getter: () =>
                {
                    // Returns the first lookup entry whose Value matches the current column value,
                    // or null when none does.
                    return Lookups[lookupType].Where(l => (l as LookupValue).Value.Compare(Tables[tableName][lookupForProperty])).FirstOrDefault();
                },
                setter: (s) =>
                {
                    // A null selection writes null. Both the combo property and the column raise
                    // change events, so bindings on either one refresh.
                    Tables[tableName][lookupForProperty] = s != null ? (s as LookupValue).Value : null;
                    table.RaisePropertyChangedEvent(propertyName);
                    table.RaisePropertyChangedEvent(lookupForProperty);
                });
        }
        /// <summary>
        /// Binds each lookup-backed column to a combo property on its table's model.
        /// </summary>
        private void AddComboBoxProperty(BloodProductAdminViewModel model)
        {
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_BLOOD_PRODUCTS, "BLOODTYPEVALUE", LookupStringDeclarations.BLOODTYPE, ColumnStringDeclarations.BLOOD_TYPE);
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_BLOOD_PRODUCTS, "PTVERIFIEDVALUE", LookupStringDeclarations.YESNO, ColumnStringDeclarations.PT_VERIFIED);
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_BLOOD_PRODUCTS, "BLOODPRODUCTVALUE", LookupStringDeclarations.BLOODPRODUCT, ColumnStringDeclarations.BLOOD_PRODUCT);
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_BLOOD_PRODUCTS, "CLINICALINDICATORVALUE", LookupStringDeclarations.CLINICALINDICATOR, ColumnStringDeclarations.CLINICAL_INDICATOR);
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_BLOOD_PRODUCTS, "CROSSMATCHEDVALUE", LookupStringDeclarations.YESNO, ColumnStringDeclarations.CROSS_MATCHED);
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_BLOOD_PRODUCTS, "TRANSFUSIONORDERVALUE", LookupStringDeclarations.TRANSFUSIONORDER, ColumnStringDeclarations.TRANSFUSION_ORDER);
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_BLOOD_PRODUCTS, "TRANSFUSIONCONSENTVALUE", LookupStringDeclarations.TRANSFUSIONCONSENT, ColumnStringDeclarations.TRANSFUSION_CONSENT);
            // The implied reason is bound to the site text column of the site row, which is the
            // column OnImpliedReasonSelect listens to.
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_BLOOD_PRODUCTS_SITE, "IMPLIEDREASONVALUE", LookupStringDeclarations.CONSENTREASON, ColumnStringDeclarations.SITE_ADMINISTERED_TEXT);
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_BLOOD_PRODUCTS, "TRANSFUSIONBYVALUE", LookupStringDeclarations.TRANSFUSIONBY, ColumnStringDeclarations.TRANSFUSION_BY);
            // This second binding to the site text column is on the blood product row, so it reads
            // a different row from IMPLIEDREASONVALUE above.
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_BLOOD_PRODUCTS, "SITEADMINISTEREDVALUE", LookupStringDeclarations.SITEADMINISTERED, ColumnStringDeclarations.SITE_ADMINISTERED_TEXT);
        }

        /// <summary>
        /// The chart model has to be set before the dialog opens, because every handler's gate is
        /// taken from it.
        /// </summary>
        public bool? ShowNewWindow(IView parentWindow, string chartTitle, ChartViewModel chartModel)
        {
            model.DisplayTitle = chartTitle;
            model.ChartModel = chartModel;

            // Returns true only when the dialog result is true; any other result returns false, so
            // the method never returns null.
            if ((bool)model.ShowDialog(parentWindow) == true)
            {
                return true;
            }
            return false;
        }
        private bool avp(string t, string c)
        {
            return (Convert.ToInt32(Tables[t][c])) == 1;
        }
    }
}
