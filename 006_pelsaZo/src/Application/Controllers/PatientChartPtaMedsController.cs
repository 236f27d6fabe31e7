/*
 * Backs a dialog that edits one prior-medication row (PR_PRIOR_MEDS) of a patient chart, using a
 * source row for its PRID, MEDSEQ, ROUTE_CODED and DRIP values. The constructor stores its
 * dependencies and runs AttachModel, which loads the lookups and the row, registers both on the
 * view model, sets the route labels and drip radios, and wires the combo-box properties and
 * commands. Save copies view-model state into the row and persists it, while Cancel asks for
 * confirmation only when IsRowModified finds a changed column. Search opens a search dialog, and
 * on acceptance SaveMedsIV writes the chosen names into the medication text. The route toggle
 * swaps what is inside the single IVOTHERROUTE lookup collection, which the route combo reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Database;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Data.Repositories;
using System.Windows.Input;
using System.Windows.Controls;


namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// This is the controller class for the  edit window
    /// </summary>
    public class PatientChartPtaMedsController : Controller
    {
        private PatientChartPtaMedsViewModel patientChartPtaMedsViewModel;
        private ILookupService lookupService;        
        private IPatientChartMedsIVService patientChartMedsIVService;
        /// <summary>
        /// Source row: its PRID and MEDSEQ select the PR_PRIOR_MEDS row to edit, and its
        /// ROUTE_CODED and DRIP values set the initial route label and drip radio.
        /// </summary>
        private TableRow patientChartMedsIV;
        private IMessageBoxService messageBoxService;
        private IView parentView;
        /// <summary>
        /// Factory called on each search with a source list and a target list; it returns a fresh
        /// search controller.
        /// </summary>
        private Func<ObservableCollection<object>, ObservableCollection<object>, PMHXMedsAllergySearchController> lazyPmhxMedsAllergySearchController;
        private ChartDetails chartDetails;
        /// <summary>
        /// Keyed by lookup name; AddPropertyForComboBox upper-cases the key it reads, so every key
        /// used by a combo must be stored in upper case, which is why IVOTHERROUTE is stored with
        /// ToUpper.
        /// </summary>
        private readonly Dictionary<string, ObservableCollection<object>> Lookups = new Dictionary<string, ObservableCollection<object>>();
        /// <summary>
        /// Holds the single comma-joined medication string built by SaveMedsIV.
        /// </summary>
        private ObservableCollection<object> medDetails = new ObservableCollection<object>();

        /// <summary>
        /// Initializes a new instance of the PatientChartPtaMedsController class.
        /// </summary>        
        /// <param name="patientChartPtaMedsViewModel">View Model for the window</param>      
        /// <param name="lookupService">ILookup service</param>
        public PatientChartPtaMedsController(
            PatientChartPtaMedsViewModel patientChartPtaMedsViewModel,
            ILookupService lookupService,
            IPatientChartMedsIVService patientChartMedsIVService,
            IMessageBoxService messageBoxService,
            TableRow patientChartMedsIV,
            IView parentView,
            Func<ObservableCollection<object>, ObservableCollection<object>, PMHXMedsAllergySearchController> lazyPmhxMedsAllergySearchController,
            ChartDetails chartDetails,
            Dictionary<string, TableRow> tables)
        {
            // Shared table dictionary; AttachModel adds the PR_PRIOR_MEDS row to it, and save,
            // cancel and the combo properties all read and write through it.
            Tables = tables;
            this.patientChartPtaMedsViewModel = patientChartPtaMedsViewModel;
            this.messageBoxService = messageBoxService;
            this.lookupService = lookupService;
            this.patientChartMedsIVService = patientChartMedsIVService;
            this.patientChartMedsIV = patientChartMedsIV;
            this.parentView = parentView;
            this.lazyPmhxMedsAllergySearchController = lazyPmhxMedsAllergySearchController;
            this.chartDetails= chartDetails;
            // Runs last because it reads the services and the source row assigned above.
            AttachModel();
        }

        /// <summary>
        /// Sets the business model.
        /// </summary>
        private void AttachModel()
        {
            Lookups[LookupStringDeclarations.PERFORMEDBY] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.PERFORMEDBY));
            Lookups[LookupStringDeclarations.OUTCOME] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.OUTCOME));
            Lookups[LookupStringDeclarations.DOSEUNIT] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.DOSEUNIT));
            // IV-number choices: one entry per IV record of this PRID, with its Seq used as both
            // display text and value; kept unchanged so the toggle can refill the route list from
            // it.
            Lookups[LookupStringDeclarations.IVOTHERROUTEMAIN] = new ObservableCollection<object>(
                patientChartMedsIVService.GetIVDetails(patientChartMedsIV[ColumnStringDeclarations.PRID].SafeConvert<decimal>()).Cast<PatientChartMedsIV>()
                .Select(m => new LookupValue { Display = m.Seq.ToSafeString(), Value = m.Seq }).ToList());
            // Starts empty and is filled below according to ROUTE_CODED; the same instance is only
            // cleared and refilled afterwards, so the view model and combo getter always see the
            // current choices.
            Lookups[LookupStringDeclarations.IVOTHERROUTE.ToUpper()] = new ObservableCollection<object>();
            // Loads the row for this PRID and MEDSEQ, converted to decimals.
            Tables[TableStringDeclarations.PR_PRIOR_MEDS] = patientChartMedsIVService.GetTableRow(TableStringDeclarations.PR_PRIOR_MEDS, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, patientChartMedsIV[ColumnStringDeclarations.PRID].SafeConvert<decimal>() }, { ColumnStringDeclarations.MEDSEQ, patientChartMedsIV[ColumnStringDeclarations.MEDSEQ].SafeConvert<decimal>() } });
            // Writes the source PRID onto the row so it carries the PRID whatever GetTableRow
            // returned for that column.
            Tables[TableStringDeclarations.PR_PRIOR_MEDS][ColumnStringDeclarations.PRID] = patientChartMedsIV[ColumnStringDeclarations.PRID].SafeConvert<decimal>();

            // Must follow the PR_PRIOR_MEDS load so the view model receives that row as well.
            Tables.ForEach(t =>
            {
                patientChartPtaMedsViewModel.Tables.AddTableProperty(t.Key, t.Value);
            });

            Lookups.ForEach(t =>
            {
                patientChartPtaMedsViewModel.Lookups.AddLookupsProperty(t.Key, t.Value);
            });            

            // A control is visible only when the given column converts to 1; a null value converts
            // to 0 and hides it. The check reads Tables each time the getter runs, not once here.
            Func<string, string, bool> isControlVisble = (t, c) => Convert.ToInt32(Tables[t][c]) == 1;

            // A missing route code only sets the IV# labels; which choices fill the route list is
            // decided by the chain below.
            if (patientChartMedsIV["ROUTE_CODED"] == null)
            {
                patientChartPtaMedsViewModel.IVRouteLabel = "IV#";
                patientChartPtaMedsViewModel.IVRouteToggleLabel = "Other Route";
            }
            // Code 1 means IV route: the route list is filled from the IV sequences.
            if (patientChartMedsIV["ROUTE_CODED"].SafeConvert<int>() == 1)
            {
                patientChartPtaMedsViewModel.IVRouteLabel = "IV#";
                patientChartPtaMedsViewModel.IVRouteToggleLabel = "Other Route";

                Lookups[LookupStringDeclarations.IVOTHERROUTE.ToUpper()].Clear();
                Lookups[LookupStringDeclarations.IVOTHERROUTE.ToUpper()].AddRange(Lookups[LookupStringDeclarations.IVOTHERROUTEMAIN]);
            }
            else if (patientChartMedsIV["ROUTE_CODED"].SafeConvert<int>() == 2)
            {
                // Code 2 means other route: labels are swapped and the route list comes from the
                // OTHERROUTE lookup.
                patientChartPtaMedsViewModel.IVRouteLabel = "Other Route";
                patientChartPtaMedsViewModel.IVRouteToggleLabel = "IV#";

                Lookups[LookupStringDeclarations.IVOTHERROUTE.ToUpper()].Clear();
                Lookups[LookupStringDeclarations.IVOTHERROUTE.ToUpper()].AddRange(lookupService.GetLookupFor("OTHERROUTE"));
            }
            else
            {
                // Any other code fills the list from the IV sequences without changing the labels.
                Lookups[LookupStringDeclarations.IVOTHERROUTE.ToUpper()].AddRange(Lookups[LookupStringDeclarations.IVOTHERROUTEMAIN]);
            }

            // Drip defaults to Yes when the value is 1 or missing; any other value, such as 0,
            // selects No.
            if (patientChartMedsIV["DRIP"].SafeConvert<int>() == 1 || patientChartMedsIV["DRIP"] == null)
            {
                patientChartPtaMedsViewModel.IsCheckedYes = true;
            }
            else
            {
                patientChartPtaMedsViewModel.IsCheckedNo = true;
            }


            // Needs the tables already registered on the view model, since AddPropertyForComboBox
            // finds the table definition among model.Tables.Properties.
            this.AddComboBoxProperty(patientChartPtaMedsViewModel);

            // Visibility flags come from columns of the SERVICES table, which must be present in
            // the dictionary passed to the constructor; their setters ignore writes.
            patientChartPtaMedsViewModel.Properties.Property<bool>("IsDoseUnitVisible", () => isControlVisble(TableStringDeclarations.SERVICES, "PR_PRIORS_DOSEUNIT"), s => { });
            patientChartPtaMedsViewModel.Properties.Property<bool>("IsPerformedByVisible", () => isControlVisble(TableStringDeclarations.SERVICES, "PR_PRIORS_PERFBY"), s => { });
            patientChartPtaMedsViewModel.Properties.Property<bool>("IsOutcomeVisible", () => isControlVisble(TableStringDeclarations.SERVICES, "PR_PRIORS_OUTCOME"), s => { });

            patientChartPtaMedsViewModel.MedsIVText = Tables[TableStringDeclarations.PR_PRIOR_MEDS][ColumnStringDeclarations.MEDICATION].SafeConvert<string>();

            patientChartPtaMedsViewModel.SaveCommand = new RelayCommand<PatientChartPtaIVViewModel>((o) => SaveCommand());
            patientChartPtaMedsViewModel.CancelCommand = new RelayCommand<PatientChartPtaIVViewModel>((o) => CancelCommand());
            patientChartPtaMedsViewModel.SearchCommand = new RelayCommand<PatientChartPtaIVViewModel>((o) => SearchCommand());
            patientChartPtaMedsViewModel.ToggleCommand = new RelayCommand<PatientChartPtaIVViewModel>((o) => ToggleCommand());
            patientChartPtaMedsViewModel.DripCommand = new RelayCommand<PatientChartPtaIVViewModel>((o) => DripCommand());
            // The full medication list used both for matching MED_ID at save and as the source
            // list of the search dialog.
            patientChartPtaMedsViewModel.MedsIVSearchDetails = patientChartMedsIVService.MedsIVSearchDetails;            
        }

        /// <summary>
        /// Command to save the record
        /// </summary>
        private void SaveCommand()
        {
            // Maps the visible route label back to ROUTE_CODED: IV# gives 1, Other Route gives 2;
            // any other label leaves the column unchanged.
            if (patientChartPtaMedsViewModel.IVRouteLabel == "IV#")
            {
                Tables[TableStringDeclarations.PR_PRIOR_MEDS][ColumnStringDeclarations.ROUTE_CODED] = 1;
            }
            else if (patientChartPtaMedsViewModel.IVRouteLabel == "Other Route")
            {
                Tables[TableStringDeclarations.PR_PRIOR_MEDS][ColumnStringDeclarations.ROUTE_CODED] = 2;
            }
            // Both radios are checked in turn, so if both were true, No would win because it is
            // written last.
            if (patientChartPtaMedsViewModel.IsCheckedYes)
            {
                Tables[TableStringDeclarations.PR_PRIOR_MEDS]["DRIP"] = 1;
            }
            if (patientChartPtaMedsViewModel.IsCheckedNo)
            {
                Tables[TableStringDeclarations.PR_PRIOR_MEDS]["DRIP"] = 0;
            }
            Tables[TableStringDeclarations.PR_PRIOR_MEDS][ColumnStringDeclarations.MEDICATION] = patientChartPtaMedsViewModel.MedsIVText;
            // MED_ID is resolved by case-insensitive name, so "aspirin" matches an entry named
            // "Aspirin"; typed text with no exact match, such as a comma-joined list from a
            // search, stores 0.
            var data = patientChartPtaMedsViewModel.MedsIVSearchDetails.FirstOrDefault(p => p.Name.Equals(patientChartPtaMedsViewModel.MedsIVText, StringComparison.InvariantCultureIgnoreCase));
            if (data != null)
            {
                Tables[TableStringDeclarations.PR_PRIOR_MEDS]["MED_ID"] = data.Id;
            }
            else
            {
                Tables[TableStringDeclarations.PR_PRIOR_MEDS]["MED_ID"] = 0;
            }
            // PRID is copied again from the source row before saving.
            Tables[TableStringDeclarations.PR_PRIOR_MEDS][ColumnStringDeclarations.PRID] = patientChartMedsIV[ColumnStringDeclarations.PRID];
            // Persists the row, passing the id column, table name and MEDSEQ column to the
            // service.
            patientChartMedsIVService.SavePatientDetails(Tables[TableStringDeclarations.PR_PRIOR_MEDS], ColumnStringDeclarations.SQL_PR_PRIOR_MEDS_ID, TableStringDeclarations.PR_PRIOR_MEDS, ColumnStringDeclarations.MEDSEQ);

            patientChartPtaMedsViewModel.Close();
        }

        /// <summary>
        /// Command to cancel
        /// </summary>
        private void CancelCommand()
        {
            // Only an edited row triggers the confirmation; an unchanged row closes at once.
            if (IsRowModified())
            {
                if (messageBoxService.ShowYesNo(StringDeclarations.Confirmation, MessageDeclarations.WindowCancel, CustomDialogIcon.Information, StringDeclarations.Yes, StringDeclarations.No) == CustomDialogResult.Yes)
                {
                    // On Yes the row's edits are discarded before closing; on No the method
                    // returns and the dialog stays open.
                    Tables[TableStringDeclarations.PR_PRIOR_MEDS].RejectChanges();
                    patientChartPtaMedsViewModel.Close();
                }
                return;
            }
            else
                patientChartPtaMedsViewModel.Close();
        }

        /// <summary>
        /// Command to search
        /// </summary>
        private void SearchCommand()
        {
            #region PTA Meds Search Command
            // The dialog receives copies, so changes made in it reach this controller only through
            // SaveMedsIV on acceptance.
            var medsTempSourceIV = new ObservableCollection<object>(patientChartPtaMedsViewModel.MedsIVSearchDetails);
            patientChartPtaMedsViewModel.MedsIVDetails = patientChartMedsIVService.GetMedsIVDetails(chartDetails.PRID);
            // The fetched list is emptied at once, so the target list holds at most the one entry
            // built below for the current text.
            patientChartPtaMedsViewModel.MedsIVDetails.Clear();
            if (patientChartPtaMedsViewModel.MedsIVText != null)
            {
                BasePMHXMedsAllergy d = patientChartPtaMedsViewModel.MedsIVSearchDetails.FirstOrDefault(p => p.Name.Equals(patientChartPtaMedsViewModel.MedsIVText, StringComparison.InvariantCultureIgnoreCase));
                // Typed text that matches no known medication becomes an entry with Id 0; empty
                // text adds nothing.
                if (d == null && !string.IsNullOrEmpty(patientChartPtaMedsViewModel.MedsIVText))
                {
                    d = new BasePMHXMedsAllergy() { Id = 0, Name = patientChartPtaMedsViewModel.MedsIVText };
                }
                if (d != null)
                {
                    patientChartPtaMedsViewModel.MedsIVDetails.Add(d);
                }
            }
            var medsTempTargetIV = new ObservableCollection<object>(patientChartPtaMedsViewModel.MedsIVDetails);
            object[] temp = new object[medsTempTargetIV.Count];
            medsTempTargetIV.CopyTo(temp, 0);
            // Only a true dialog result saves; false or null leaves the text as it was.
            if (this.lazyPmhxMedsAllergySearchController(medsTempSourceIV, medsTempTargetIV).ShowWindow(parentView, "Medication - Search", false, false, null, true, false).GetValueOrDefault())
            {
                SaveMedsIV(medsTempTargetIV);
            }
            #endregion
        }

        /// <summary>
        /// Save all selected Meds (IV) in database
        /// </summary>
        private void SaveMedsIV(ObservableCollection<object> modifiedRecord)
        {
            using (new Tracer("PatientChartPtaMedsController-SaveMedsIV"))
            {
                // Joins the selected names with commas, e.g. "A" and "B" give "A,B"; an empty
                // selection gives an empty string.
                string auditingValue = string.Empty;
                foreach (var m in modifiedRecord)
                {
                    // Every selected item must be a BasePMHXMedsAllergy, or the cast throws.
                    string item = ((BasePMHXMedsAllergy)m).Name;
                    if (string.IsNullOrEmpty(auditingValue))
                    {
                        auditingValue = item;
                    }
                    else
                    {
                        auditingValue = auditingValue + "," + item;
                    }
                }

                medDetails.Clear();
                medDetails.Add(auditingValue);
                // Replaces the target list emptied during the search with a fresh copy from the
                // service.
                patientChartPtaMedsViewModel.MedsIVDetails = patientChartMedsIVService.GetMedsIVDetails(chartDetails.PRID);
                patientChartPtaMedsViewModel.MedsIVText = medDetails[0].SafeConvert<string>();
                // Writes the text straight into the MEDICATION column; MED_ID is resolved only
                // when the record is saved.
                Tables[TableStringDeclarations.PR_PRIOR_MEDS]["MEDICATION"] = patientChartPtaMedsViewModel.MedsIVText;
            }
        }

        /// <summary>
        /// Command to toggle
        /// </summary>
        private void ToggleCommand()
        {
            // Clears the shared route list in place; if the label is neither known value, the list
            // stays empty.
            Lookups[LookupStringDeclarations.IVOTHERROUTE.ToUpper()].Clear();
            if (patientChartPtaMedsViewModel.IVRouteLabel == "IV#")
            {
                patientChartPtaMedsViewModel.IVRouteLabel = "Other Route";
                patientChartPtaMedsViewModel.IVRouteToggleLabel = "IV#";
                // Switching to Other Route reloads the OTHERROUTE lookup each time.
                Lookups[LookupStringDeclarations.IVOTHERROUTE.ToUpper()].AddRange(lookupService.GetLookupFor("OTHERROUTE"));
            }
            else if (patientChartPtaMedsViewModel.IVRouteLabel == "Other Route")
            {
                patientChartPtaMedsViewModel.IVRouteLabel = "IV#";
                patientChartPtaMedsViewModel.IVRouteToggleLabel = "Other Route";

                // Switching back to IV# refills the list from the unchanged IV sequence list.
                Lookups[LookupStringDeclarations.IVOTHERROUTE.ToUpper()].AddRange(Lookups[LookupStringDeclarations.IVOTHERROUTEMAIN]);
            }
        }

        /// <summary>
        /// Command to Drip
        /// </summary> 
        private void DripCommand()
        {
            // Keeps the two radios exclusive: if Yes is checked, No is cleared, so the second
            // branch is skipped.
            if (patientChartPtaMedsViewModel.IsCheckedYes)
            {
                Tables[TableStringDeclarations.PR_PRIOR_MEDS]["DRIP"] = 1;
                patientChartPtaMedsViewModel.IsCheckedNo = false;
            }
            if (patientChartPtaMedsViewModel.IsCheckedNo)
            {
                Tables[TableStringDeclarations.PR_PRIOR_MEDS]["DRIP"] = 0;
                patientChartPtaMedsViewModel.IsCheckedYes = false;
            }
        }

        /// <summary>
        /// Checks whether the PR_PRIOR_MEDS row is modified
        /// </summary>
        /// <returns>true if row modified, false otherwise</returns>
        private bool IsRowModified()
        {
            object originalValue = null;
            object newValue = null;
            // Compares each column's original and current value as strings, so 3 and "3" count as
            // equal; it returns at the first difference.
            for (int c = 0; c < Tables[TableStringDeclarations.PR_PRIOR_MEDS].PropertyNames.Length; c++)
            {
                originalValue = Tables[TableStringDeclarations.PR_PRIOR_MEDS].GetOriginalValue(Tables[TableStringDeclarations.PR_PRIOR_MEDS].PropertyNames[c]);
                newValue = Tables[TableStringDeclarations.PR_PRIOR_MEDS][Tables[TableStringDeclarations.PR_PRIOR_MEDS].PropertyNames[c]];
                // Null current values, the DT column and the PRID column are never counted as
                // changes.
                if (newValue != null
                    && Tables[TableStringDeclarations.PR_PRIOR_MEDS].PropertyNames[c] != ColumnStringDeclarations.DT //DT column is datetime column and gets modified every time DefaultValues method runs
                    && Tables[TableStringDeclarations.PR_PRIOR_MEDS].PropertyNames[c] != ColumnStringDeclarations.PRID //if PRID is 0 then  CfsAddRow method having inital value as 0 for PRID is considered as modified record
                    && originalValue.ToSafeString() != newValue.ToSafeString())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Add property for combo box
        /// </summary>
        /// <param name="tables">BusinessModelbase instance</param>
        /// <param name="tableName">Name of the table</param>
        /// <param name="propertyName">Name of the property</param>
        /// <param name="lookupType">The lookup for property</param>
        /// <param name="lookupForProperty">The Lookup for property to be renamed for</param>
        private void AddPropertyForComboBox(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
        {
            // Both names are upper-cased, so the table name must match in upper case both in the
            // model's properties and in Tables.
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();
            var tableDefinition = tables.Properties.Where(p => p.Name == tableName).FirstOrDefault();
            var table = tableDefinition.Getter(tables) as DynamicModel;
            // The getter returns the lookup entry whose Value matches the column's current value,
            // or null when none does; the setter writes the chosen Value (or null) into the column
            // and raises change notices for both names so both bindings refresh.
            table.Property(propertyName, typeof(LookupValue), () => Lookups[lookupType].Where(l => (l as LookupValue).Value.Compare(Tables[tableName][lookupForProperty])).FirstOrDefault(), s =>
            {
                Tables[tableName][lookupForProperty] = s != null ? (s as LookupValue).Value : null;
                table.RaisePropertyChangedEvent(propertyName);
                table.RaisePropertyChangedEvent(lookupForProperty);
            });
        }

        /// <summary>
        /// Fill properties for combo boxes
        /// Attach the first item in the list to the model
        /// </summary>
        /// <param name="model"></param> 
        private void AddComboBoxProperty(PatientChartPtaMedsViewModel model)
        {
            // Adds four combos, each binding a lookup list to a column of the edited row; the
            // route combo reads the shared IVOTHERROUTE list and writes the "ROUTE" column.
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_PRIOR_MEDS, PropertyStringDeclarations.PERFORMEDBYVALUE, LookupStringDeclarations.PERFORMEDBY, ColumnStringDeclarations.PERFORMED_BY);
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_PRIOR_MEDS, PropertyStringDeclarations.OUTCOMEVALUE, LookupStringDeclarations.OUTCOME, ColumnStringDeclarations.OUTCOME);
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_PRIOR_MEDS, PropertyStringDeclarations.DOSEUNITVALUE, LookupStringDeclarations.DOSEUNIT, ColumnStringDeclarations.DOSEUNIT);
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_PRIOR_MEDS, PropertyStringDeclarations.IVOTHERROUTEVALUE, LookupStringDeclarations.IVOTHERROUTE, "ROUTE");
        }

        /// <summary>
        /// Shows the window
        /// </summary>
        /// <param name="parentWindow">Parent window</param>
        /// <param name="chartTitle">Chart title text to be shown on window</param>
        /// <param name="chartModel">View model of the window which opens this window</param>
        /// <returns>Returns true if the dialog was accepted</returns>
        public bool? ShowNewWindow(IView parentWindow, string chartTitle, ChartViewModel chartModel)
        {
            // Title and parent chart model are set before the dialog opens so it shows them at
            // once.
            patientChartPtaMedsViewModel.DisplayTitle = chartTitle;
            patientChartPtaMedsViewModel.ChartModel = chartModel;
            // Shows the dialog modally and returns true only when its result is true, otherwise
            // false.
            return patientChartPtaMedsViewModel.ShowDialog(parentWindow).Value ? true : false;
        }
    }
}
