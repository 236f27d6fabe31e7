/*
 * Runs a three-section standard signature form for one patient record. AttachModel must run first.
 * It loads three rows into _Tables: the form template, the record's saved form row and its
 * signature row. It also loads the record's signature rows as a DataTable and replaces
 * placeholders in the header text. Changing SectionValue builds a child view through one of three
 * controller factories. Save and Lock validate that section's input, write the PR_FORM_STANDARD
 * row, then delete and re-insert every signature row for the record with LOCKFORM 0 or 1. The
 * LOCKFORM value read at load, and the flags set after each save, decide which commands and
 * controls stay enabled.
 */
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.RESTService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Xps.Packaging;
using pelsaZo.Application.Controllers;
using pelsaZo.Application;
using pelsaZo.Domain;
using pelsaZo.Data.Repositories;
using pelsaZo.Framework.Messaging;
using pelsaZo.Application.ViewModels;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.Services;
using pelsaZo.Application.Helpers;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// Holds per-record state shared by every command handler: one TableRow per table in _Tables
    /// and the loaded signature DataTable, both reloaded after deletes and, for the DataTable,
    /// after each save.
    /// </summary>
    public class StandardSignatureController : Controller
    {
        #region Members

        /// <summary>
        /// _chartService reads single rows and deletes rows; _activityLogService loads the
        /// signature DataTable, patient details and custom form results and performs every
        /// SaveTable call.
        /// </summary>
        private readonly IChartService _chartService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IActivityLogService _activityLogService;
        /// <summary>
        /// Passed to each child controller factory; its isSignaturePending flag is set true when a
        /// save is refused for missing input and false once a save or clear goes through.
        /// </summary>
        private readonly ChartDetails _chartDetails;
        private decimal? patientId;
        /// <summary>
        /// Signature rows of this record, handed to each child controller when its view is built;
        /// reassigned after every save, lock and delete.
        /// </summary>
        private DataTable dtPatientSig;
        /// <summary>
        /// Keyed by table name; the PR_FORM_STANDARD and PR_FORM_STANDARD_SIG rows are the same
        /// objects that the save methods fill and pass to SaveTable, so values set in one save stay
        /// in them for the next unless overwritten.
        /// </summary>
        private readonly Dictionary<string, TableRow> _Tables = new Dictionary<string, TableRow>();
        private StandardSignatureViewModel _model;
        /// <summary>
        /// Each factory is invoked with _chartDetails every time its section view is built, and the
        /// returned controller's AttachModel fills the new child view model.
        /// </summary>
        private readonly Func<ChartDetails, PatientSignatureController> _patientSignatureController;
        private readonly Func<ChartDetails, AuthorizedRepresentativeSignatureController> _authorizedRepresentativeSignatureController;
        private readonly Func<ChartDetails, CrewAndVisitingFacilitySignaturesController> _crewAndVisitingFacilitySignaturesController;
        private SplashMessage _splashMessage;
        private readonly IMessenger _messenger;
        private ProgressBarController _progressBarController;
        private bool _isDoWorkCompleted;
        private readonly BackgroundWorker _worker;
        private readonly Func<ProgressBarController> _lazyLoadProgressBarController;
        #endregion

        #region Public
        /// <summary>
        /// Only stores the dependencies and creates the splash message; nothing is loaded until
        /// AttachModel runs.
        /// </summary>
        public StandardSignatureController(Func<ChartDetails, PatientSignatureController> patientController, Func<ChartDetails, AuthorizedRepresentativeSignatureController> authorizedRepresentativeController, Func<ChartDetails, CrewAndVisitingFacilitySignaturesController> crewAndVisitingFacilitySignaturesController, IChartService chartService, IMessageBoxService messageBoxService, IActivityLogService activityLogService, ChartDetails chartDetails, Func<ProgressBarController> loadProgressBarController, IMessenger messenger)
        {
            this._patientSignatureController = patientController;
            this._authorizedRepresentativeSignatureController = authorizedRepresentativeController;
            this._crewAndVisitingFacilitySignaturesController = crewAndVisitingFacilitySignaturesController;
            this._chartService = chartService;
            this._messageBoxService = messageBoxService;
            this._activityLogService = activityLogService;
            this._chartDetails = chartDetails;
            this._messenger = messenger;
            this._lazyLoadProgressBarController = loadProgressBarController;
            this._splashMessage = new SplashMessage();
        }

        public void AttachModel(StandardSignatureViewModel model)
        {
            this._model = model;
            this.patientId = this._chartDetails.PRID;
            // Read once here and handed to whichever child controller is built, so a restored
            // section can show what was saved before.
            this.dtPatientSig = this._activityLogService.GetDataTable(TableStringDeclarations.PR_FORM_STANDARD_SIG, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, this._chartDetails.PRID } });
            this._model.ISGridWithButtonsVisible = true;
            this._model.ISGridWithCheckBoxVisible = true;
            this._model.ISGridWithComboVisible = true;
            // The template row is read with an empty filter; it supplies ACK_TEXT, HEADER_TEXT and
            // the SECTION_I/II/III_TEXT columns, and nothing in this class writes it back.
            this._Tables[TableStringDeclarations.TB_PRFORM_STANDARD] = this._chartService.GetTableRow(TableStringDeclarations.TB_PRFORM_STANDARD, new Dictionary<string, object>());
            // The record's form row and signature row are filtered by PRID; the save methods write
            // into these same row objects rather than new ones.
            this._Tables[TableStringDeclarations.PR_FORM_STANDARD] = this._chartService.GetTableRow(TableStringDeclarations.PR_FORM_STANDARD, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, this._chartDetails.PRID } });
            this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG] = this._chartService.GetTableRow(TableStringDeclarations.PR_FORM_STANDARD_SIG, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, this._chartDetails.PRID } });
            // Exposes each row to the view model under its table name, so the view can reach
            // columns of all three rows.
            this._Tables.ForEach(t =>
            {
                this._model.Tables.AddTableProperty(t.Key, t.Value);
            });

            // ACK counts as checked only when the stored value reads "1", ignoring case; any other
            // stored value leaves the box unchecked.
            this._model.IsAckChecked = this._Tables[TableStringDeclarations.PR_FORM_STANDARD]["ACK"].ToSafeString().Equal("1", StringComparison.InvariantCultureIgnoreCase);
            // The acknowledgement checkbox is shown only when the template carries non-empty
            // ACK_TEXT.
            this._model.FormAckChkVisibility = !string.IsNullOrEmpty(this._Tables[TableStringDeclarations.TB_PRFORM_STANDARD]["ACK_TEXT"].ToSafeString()) ? Visibility.Visible : Visibility.Collapsed;
            this._model.HeaderText = this._Tables[TableStringDeclarations.TB_PRFORM_STANDARD]["HEADER_TEXT"].ToSafeString();

            // Placeholders in the header are replaced once here; empty or whitespace-only header
            // text skips the parsing altogether.
            if (!string.IsNullOrWhiteSpace(this._model.HeaderText))
            {
                Dictionary<string, string> tabs = new Dictionary<string, string>();
                Dictionary<string, string> patientDetails = new Dictionary<string, string>();
                Dictionary<string, string> tabTags = new Dictionary<string, string>();
                HashSet<string> customFormData = new HashSet<string>();
                // Fills the four collections from the header text; UpdateDynamicFields then parses
                // the same text again into them before substituting values.
                SignatureHelpers.ParseToGetTab(this._model.HeaderText, ref tabs, ref patientDetails, ref customFormData, ref tabTags);
                this._model.HeaderText = this.UpdateDynamicFields(this._model.HeaderText, tabs, patientDetails, customFormData, tabTags);
            }

            // Must run before SectionValue is restored below, since the saved section is looked up
            // in the list it builds.
            FillLookup();
            // Subscribed before SectionValue is assigned, so restoring a saved section can reach
            // OnSignatureSectionPropertyChanged and build the matching child view.
            AddWeakEventListener(this._model, OnSignatureSectionPropertyChanged, "SectionValue");

            // Compares the saved SECTION column with each lookup's Value as text; for example, a
            // stored "2" selects the Authorized Representative entry. No match leaves SectionValue
            // null and no child view built.
            this._model.SectionValue = this._model.StandardSignatureSections.Cast<LookupValue>().FirstOrDefault(s => s.Value.ToSafeString().Equal(this._Tables[TableStringDeclarations.PR_FORM_STANDARD]["SECTION"].ToSafeString(), StringComparison.InvariantCultureIgnoreCase));
            // Defaults for a record with no restorable section: the selector and the section are
            // both editable.
            this._model.IsSignatureSectionSelectedEnabled = true;
            this._model.IsSignatureSectionEnabled = true;
            if (this._model.SectionValue != null)
            {
                // With a LOCKFORM column present, the three flags follow its value. If LOCKFORM is
                // empty: selector on, section on, delete off. If it is 0 (saved unlocked):
                // selector off, section on, delete on. If it is 1 (locked): selector off, section
                // off, delete on. Without the column, selector and section stay on and delete is
                // off.
                this._model.IsSignatureSectionSelectedEnabled = this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG].PropertyNames.Contains(ColumnStringDeclarations.LOCKFORM) ? string.IsNullOrEmpty(this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.LOCKFORM].ToSafeString()) : true;
                this._model.IsSignatureSectionEnabled = this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG].PropertyNames.Contains(ColumnStringDeclarations.LOCKFORM) ? this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.LOCKFORM].GetDecimal() == 0 : true;
                this._model.IsDeleteEnabled = this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG].PropertyNames.Contains(ColumnStringDeclarations.LOCKFORM) ? !string.IsNullOrEmpty(this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.LOCKFORM].ToSafeString()) : false;
            }
            // Save and Lock differ only in the isLocked flag passed to the section's save method;
            // Lock and Clear share one can-execute rule, and Delete follows IsDeleteEnabled.
            this._model.SaveCommand = new RelayCommand<StandardSignatureViewModel>(o => this.SaveCommand(), this.IsSaveEnable);
            this._model.LockCommand = new RelayCommand<StandardSignatureViewModel>(this.LockCommand, this.IsClearLockEnable);
            this._model.ClearCommand = new RelayCommand<StandardSignatureViewModel>(this.ClearCommand, this.IsClearLockEnable);
            this._model.DeleteCommand = new RelayCommand<StandardSignatureViewModel>(o => this.DeleteCommand(), this.IsDeleteEnable);
        }

        /// <summary>
        /// Values 1, 2 and 3 are the keys every switch in this class dispatches on, and the value
        /// written to the SECTION column on save.
        /// </summary>
        private void FillLookup()
        {
            this._model.StandardSignatureSections = new ObservableCollection<object>
            { new LookupValue{ Display= "Section I - Patient Signature",Value = 1},
              new LookupValue{ Display= "Section II - Authorized Representative Signature", Value= 2},
              new LookupValue{ Display= "Section III - Crew and Receiving Facility Signatures",Value = 3} };
        }

        /// <summary>
        /// Runs when SectionValue changes: loads that section's raw template text into SectionText,
        /// then builds the child view, which replaces the placeholders in it. A null selection or a
        /// value outside 1 to 3 leaves the current view unchanged.
        /// </summary>
        private void OnSignatureSectionPropertyChanged(object source, PropertyChangedEventArgs args)
        {
            if (this._model.SectionValue != null)
            {
                switch (this._model.SectionValue.Value.ToSafeString())
                {
                    case "1":
                        this._model.SectionText = this._Tables[TableStringDeclarations.TB_PRFORM_STANDARD]["SECTION_I_TEXT"].ToSafeString();                     
                        this.SetPatientSignatureView(this._model);
                        break;
                    case "2":
                        this._model.SectionText = this._Tables[TableStringDeclarations.TB_PRFORM_STANDARD]["SECTION_II_TEXT"].ToSafeString();
                        this.SetAuthorizedRepresentativeSignatureView(this._model);
                        break;
                    case "3":
                        this._model.SectionText = this._Tables[TableStringDeclarations.TB_PRFORM_STANDARD]["SECTION_III_TEXT"].ToSafeString();
                        this.SetCRFacilitySignatureView(this._model);
                        break;
                }
            }
        }
        /// <summary>
        /// Fills patientDetails with values, then substitutes them in the text, then substitutes
        /// custom form answers, then strips the tab tags. For example, if patientDetails maps key K
        /// to value V, every occurrence of K in the text becomes V. The text is returned; the
        /// caller stores it.
        /// </summary>
        private string UpdateDynamicFields(string signatureText, Dictionary<string, string> tabs, Dictionary<string, string> patientDetails, HashSet<string> customFormData, Dictionary<string, string> tabTag)
        {
            this.GetDynamicPatientFieldsData(signatureText, tabs, patientDetails, customFormData, tabTag);
            if (patientDetails.Count > 0)
            {
                foreach (string key in patientDetails.Keys)
                {
                    // Empty and whitespace keys are skipped; string.Replace throws on an empty
                    // search string.
                    if (!string.IsNullOrWhiteSpace(key.ToSafeString()))
                    {
                        signatureText = signatureText.Replace(key.ToSafeString(), patientDetails[key].ToSafeString());
                    }
                }
            }

            // Custom form answers are fetched by PRID for the references collected during parsing,
            // and are applied after the patient values, so they also act on text that patient
            // values inserted.
            Dictionary<string, string> formResult = this._activityLogService.GetCustomFormResult(this._chartDetails.PRID, customFormData);
            if (formResult.Count > 0)
            {
                foreach (string key in formResult.Keys)
                {
                    if (!string.IsNullOrWhiteSpace(key.ToSafeString()))
                    {
                        signatureText = signatureText.Replace(key.ToSafeString(), formResult[key].ToSafeString());
                    }
                }
            }
            // GetDynamicPatientFieldsData always adds the tab start and end tags, so this step
            // runs whenever that call returns normally.
            if (tabTag.Count>0)
            {
                signatureText=SignatureHelpers.RemoveTabTags(tabTag, signatureText);
            }

            return signatureText;
        }

        /// <summary>
        /// Parses formText into the caller's collections and, when patient placeholders were found,
        /// loads the patient's details for them. The collections are filled in place, which is how
        /// UpdateDynamicFields sees the results.
        /// </summary>
        private void GetDynamicPatientFieldsData(string formText, Dictionary<string, string> tabs, Dictionary<string, string> patientDetails, HashSet<string> customFormData, Dictionary<string, string> tabTag)
        {
            SignatureHelpers.ParseToGetTab(formText, ref tabs, ref patientDetails, ref customFormData, ref tabTag);
            // Adding the start and end markers, each mapped to itself, leaves tabTag never empty
            // afterwards; Dictionary.Add throws if either key is already present.
            tabTag.Add(StringDeclarations.TabStartTag, StringDeclarations.TabStartTag);
            tabTag.Add(StringDeclarations.TabEndTag, StringDeclarations.TabEndTag);

            if (patientDetails.Count > 0)
            {
                // Patient data is read by PTID, unlike the form and signature rows, which use
                // PRID; the lookup is skipped when the text holds no patient placeholders.
                TableRow details = this._activityLogService.GetPatientDetails(this._chartDetails.PTID);

                // The keys are copied to a separate list before the helper receives both the list
                // and the dictionary.
                List<string> signatureList = new List<string>();
                foreach (KeyValuePair<string, string> sig in patientDetails)
                {
                    signatureList.Add(sig.Key.ToString());
                }

                SignatureHelpers.AddInPatientDetails(patientDetails, details, signatureList);

            }
        }

        /// <summary>
        /// Replaces placeholders in the section text, creates a fresh PatientSignatureViewModel
        /// with it, lets the patient controller fill it from the saved signature rows, and shows it
        /// as the current view. A new child view model is made on every call, so strokes drawn in
        /// an earlier view are not carried over.
        /// </summary>
        private void SetPatientSignatureView(StandardSignatureViewModel standardsignatureModel)
        {

            if (!string.IsNullOrWhiteSpace(this._model.SectionText))
            {
                Dictionary<string, string> tabs = new Dictionary<string, string>();
                Dictionary<string, string> patientDetails = new Dictionary<string, string>();
                Dictionary<string, string> tabTags = new Dictionary<string, string>();
                HashSet<string> customFormData = new HashSet<string>();
                SignatureHelpers.ParseToGetTab(this._model.SectionText, ref tabs, ref patientDetails, ref customFormData, ref tabTags);
                this._model.SectionText = this.UpdateDynamicFields(this._model.SectionText, tabs, patientDetails, customFormData, tabTags);
            }
            var model = new Application.ViewModels.PatientSignatureViewModel { SectionText = this._model.SectionText };
            this._patientSignatureController.Invoke(this._chartDetails).AttachModel(model, this.dtPatientSig);
            standardsignatureModel.PatientSignatureView = model;
            standardsignatureModel.SectionText = this._model.SectionText;  
            standardsignatureModel.CurrentView = standardsignatureModel.PatientSignatureView;
        }

        /// <summary>
        /// Same sequence as the patient view, but the child controller also receives the
        /// PR_FORM_STANDARD row, into which SaveStandardSignature writes AUTHORIZED_REP and
        /// UNABLE_TO_SIGN.
        /// </summary>
        private void SetAuthorizedRepresentativeSignatureView(Application.ViewModels.StandardSignatureViewModel standardsignatureModel)
        {
            if (!string.IsNullOrWhiteSpace(this._model.SectionText))
            {
                Dictionary<string, string> tabs = new Dictionary<string, string>();
                Dictionary<string, string> patientDetails = new Dictionary<string, string>();
                Dictionary<string, string> tabTags = new Dictionary<string, string>();
                HashSet<string> customFormData = new HashSet<string>();
                SignatureHelpers.ParseToGetTab(this._model.SectionText, ref tabs, ref patientDetails, ref customFormData, ref tabTags);
                this._model.SectionText = this.UpdateDynamicFields(this._model.SectionText, tabs, patientDetails, customFormData, tabTags);
            }
            var model = new AuthorizedRepresentativeSignatureViewModel { SectionText = this._model.SectionText };
            this._authorizedRepresentativeSignatureController.Invoke(this._chartDetails).AttachModel(model, this.dtPatientSig, this._Tables[TableStringDeclarations.PR_FORM_STANDARD]);
            standardsignatureModel.AuthorizedRepresentativeSignatureView = model;
            model.SectionText = this._model.SectionText;
            standardsignatureModel.CurrentView = standardsignatureModel.AuthorizedRepresentativeSignatureView;
        }

        /// <summary>
        /// Same sequence again; the crew controller receives the saved form row and the chart
        /// service as well as the signature rows.
        /// </summary>
        private void SetCRFacilitySignatureView(Application.ViewModels.StandardSignatureViewModel standardsignatureModel)
        {

            if (!string.IsNullOrWhiteSpace(this._model.SectionText))
            {
                Dictionary<string, string> tabs = new Dictionary<string, string>();
                Dictionary<string, string> patientDetails = new Dictionary<string, string>();
                Dictionary<string, string> tabTags = new Dictionary<string, string>();
                HashSet<string> customFormData = new HashSet<string>();
                SignatureHelpers.ParseToGetTab(this._model.SectionText, ref tabs, ref patientDetails, ref customFormData, ref tabTags);
                this._model.SectionText = this.UpdateDynamicFields(this._model.SectionText, tabs, patientDetails, customFormData, tabTags);
            }
            var model = new Application.ViewModels.CrewAndVisitingFacilitySignaturesViewModel { SectionText = this._model.SectionText };
            this._crewAndVisitingFacilitySignaturesController.Invoke(this._chartDetails).AttachModel(model, this.dtPatientSig, this._Tables[TableStringDeclarations.PR_FORM_STANDARD], this._chartService);
            standardsignatureModel.CrewAndVisitingFacilitySignaturesView = model;
            standardsignatureModel.CrewAndVisitingFacilitySignaturesView.SectionText = this._model.SectionText;
            standardsignatureModel.CurrentView = standardsignatureModel.CrewAndVisitingFacilitySignaturesView;
        }

        /// <summary>
        /// Save is available only while a section is chosen and that section is not locked;
        /// IsSignatureSectionEnabled becomes false after a Lock or when LOCKFORM was nonzero at
        /// load.
        /// </summary>
        private bool IsSaveEnable(Application.ViewModels.StandardSignatureViewModel model)
        {
            bool isEnabled = false;
            if (model.SectionValue == null)
            {
                isEnabled = false;
            }
            else
            {
                isEnabled = model.IsSignatureSectionEnabled;
            }
            return isEnabled;
        }


        /// <summary>
        /// if strokes available in the selected signature tab and if not locked then enable Clear and Lock
        /// </summary>
        private bool IsClearLockEnable(StandardSignatureViewModel model)
        {
            // Checks one signature per section: the first selected tab for sections 1 and 3, and
            // the single representative pad for section 2. For example, section 3 with a selected,
            // enabled tab holding 4 strokes gives true. No selected tab, no stroke collection or
            // no child view gives false.
            bool isEnabled = false;
            // A locked section returns false before any view is inspected.
            if (!model.IsSignatureSectionEnabled)
            {
                return false;
            }
            SignatureTabItem signatureTabItem = null;
            if (model.SectionValue == null)
            {
                isEnabled = false;
            }
            else if (model.SectionValue.Value.ToSafeString() == "1")
            {
                if (model.PatientSignatureView != null)
                {
                    for (int i = 0; i < model.PatientSignatureView.SignatureTab.Count; i++)
                    {
                        if (model.PatientSignatureView.SignatureTab[i].IsTabItemSelected)
                        {
                            signatureTabItem = model.PatientSignatureView.SignatureTab[i];
                            break;
                        }
                    }
                    if (signatureTabItem != null && signatureTabItem.Signature != null)
                    {
                        isEnabled = SetClearLockEnabled(signatureTabItem.Signature.Count, signatureTabItem.IsTabItemSelected, signatureTabItem.IsTabItemEnabled);
                    }
                    else
                    {
                        isEnabled = false;
                    }
                }
            }
            else if (model.SectionValue.Value.ToSafeString() == "2")
            {
                if (model.AuthorizedRepresentativeSignatureView != null)
                {                   
                    if (model.AuthorizedRepresentativeSignatureView.RepresentativeSignature != null && model.AuthorizedRepresentativeSignatureView.RepresentativeSignature.Signature != null)
                    {
                        isEnabled = SetClearLockEnabled(model.AuthorizedRepresentativeSignatureView.RepresentativeSignature.Signature.Count, model.AuthorizedRepresentativeSignatureView.RepresentativeSignature.IsTabItemSelected, model.AuthorizedRepresentativeSignatureView.RepresentativeSignature.IsTabItemEnabled);
                    }
                    else
                    {
                        isEnabled = false;
                    }
                }
            }
            else if (model.SectionValue.Value.ToSafeString() == "3")
            {
                if (model.CrewAndVisitingFacilitySignaturesView != null)
                {
                    for (int i = 0; i < model.CrewAndVisitingFacilitySignaturesView.SignatureTab.Count; i++)
                    {
                        if (model.CrewAndVisitingFacilitySignaturesView.SignatureTab[i].IsTabItemSelected)
                        {
                            signatureTabItem = model.CrewAndVisitingFacilitySignaturesView.SignatureTab[i];
                            break;
                        }
                    }

                    if (signatureTabItem != null && signatureTabItem.Signature != null)
                    {
                        isEnabled = SetClearLockEnabled(signatureTabItem.Signature.Count, signatureTabItem.IsTabItemSelected, signatureTabItem.IsTabItemEnabled);
                    }
                    else
                    {
                        isEnabled = false;
                    }
                }
            }
            else
            {
                isEnabled = false;
            }
            return isEnabled;
        }

        /// <summary>
        /// The non-short-circuit &amp; evaluates all three operands. The result is true only when
        /// the pad has at least one stroke and is both selected and enabled: (3, true, true) gives
        /// true, (0, true, true) gives false.
        /// </summary>
        private static bool SetClearLockEnabled(int strokesCount, bool isSelectedTab, bool isEnabled)
        {
            if (strokesCount > 0 & isSelectedTab & isEnabled)           
            {
                return true;
            }
            return false;
        }

        private bool IsDeleteEnable(StandardSignatureViewModel model)
        {
            return model.IsDeleteEnabled;
        }

        /// <summary>
        /// SectionValue is dereferenced without a check; IsSaveEnable keeps the command disabled
        /// while it is null.
        /// </summary>
        private void SaveCommand()
        {
            switch (this._model.SectionValue.Value.ToSafeString())
            {
                case "1":
                    this.SavePatientSignature(false);
                    break;
                case "2":
                    this.SaveAuthorizedRepresentativeSignature(false);
                    break;
                case "3":
                    this.SetCRFacilitySignature(false);
                    break;
                default:
                    break;
            }
            // Reloaded whether or not the save passed validation, so the next child view that is
            // built receives the rows now stored.
            this.dtPatientSig = this._activityLogService.GetDataTable(TableStringDeclarations.PR_FORM_STANDARD_SIG, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, this._chartDetails.PRID } });
            
        }

        /// <summary>
        /// Same dispatch as Save but with isLocked true, which stores LOCKFORM 1 and disables the
        /// section afterwards. IsClearLockEnable returns false for a null SectionValue, which
        /// covers the dereference here.
        /// </summary>
        private void LockCommand(StandardSignatureViewModel model)
        {
            switch (model.SectionValue.Value.ToSafeString())
            {
                case "1":
                    this.SavePatientSignature(true);
                    break;
                case "2":
                    this.SaveAuthorizedRepresentativeSignature(true);
                    break;
                case "3":
                    this.SetCRFacilitySignature(true);
                    break;
                default:
                    break;
            }
            this.dtPatientSig = this._activityLogService.GetDataTable(TableStringDeclarations.PR_FORM_STANDARD_SIG, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, this._chartDetails.PRID } });
        }

        /// <summary>
        /// Ignores its argument and works on _model, which lets Clear call it with null. Only the
        /// strokes and per-pad flags on the view are reset; stored rows stay until the next save
        /// replaces them.
        /// </summary>
        private void ClearCommand(StandardSignatureViewModel model)
        {
            if (this._model.SectionValue != null)
            {
                switch (this._model.SectionValue.Value.ToSafeString())
                {
                    case "1":
                        if (this._model.PatientSignatureView != null)
                        {
                            this._model.PatientSignatureView.SignatureTab.ForEach(s =>
                            {
                                // Re-enabling each pad undoes the disabling that a Lock applies to
                                // the selected tab.
                                s.IsTabItemEnabled = true;
                                s.Signature = new StrokeCollection();
                                s.IsTabSignatureChanged = false;
                            });
                        }
                        break;
                    case "2":
                        if (this._model.AuthorizedRepresentativeSignatureView != null)
                        {
                            // Section 2 clears the representative pad as well as every tab the
                            // view holds.
                            this._model.AuthorizedRepresentativeSignatureView.RepresentativeSignature.Signature = new StrokeCollection();
                            this._model.AuthorizedRepresentativeSignatureView.RepresentativeSignature.IsTabItemEnabled = true;
                            this._model.AuthorizedRepresentativeSignatureView.SignatureTab.ForEach(s =>
                            {
                                s.IsTabItemEnabled = true;
                                s.Signature = new StrokeCollection();
                                s.IsTabSignatureChanged = false;
                            });
                            this._model.AuthorizedRepresentativeSignatureView.RepresentativeSignature.Signature = new StrokeCollection();
                        }
                        break;
                    case "3":
                        if (this._model.CrewAndVisitingFacilitySignaturesView != null)
                        {
                            this._model.CrewAndVisitingFacilitySignaturesView.SignatureTab.ForEach(s =>
                            {
                                s.IsTabItemEnabled = true;
                                s.Signature = new StrokeCollection();
                                s.IsTabSignatureChanged = false;
                            });
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Runs after a delete. It empties the pads of the current view, drops all three child
        /// views, restores the unlocked flags and clears the pending flag. It then rebuilds the
        /// view for the still-selected section; SectionValue must be non-null here.
        /// </summary>
        private void Clear()
        {
            // Called before the views are set to null, since ClearCommand reaches the pads through
            // those views.
            this.ClearCommand(null);
            this._model.PatientSignatureView = null;
            this._model.AuthorizedRepresentativeSignatureView = null;
            this._model.CrewAndVisitingFacilitySignaturesView = null;
            this._model.IsDeleteEnabled = false;
            this._model.IsSignatureSectionSelectedEnabled = true;
            this._model.IsSignatureSectionEnabled = true;           
            this._chartDetails.isSignaturePending = false;
            switch (this._model.SectionValue.Value.ToSafeString())
            {
                case "1":
                    this.SetPatientSignatureView(this._model);
                    break;
                case "2":
                    this.SetAuthorizedRepresentativeSignatureView(this._model);
                    break;
                case "3":
                    this.SetCRFacilitySignatureView(this._model);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Removes the record's signature rows and its form row, hides the current view, reloads
        /// all per-record state, then lets Clear rebuild an empty, unlocked view for the selected
        /// section.
        /// </summary>
        private void DeleteCommand()
        {
            if (this._model != null)
            {
                // The filter string is built from PRID, for example PRID 42 gives "PRID = 42", and
                // removes every signature row of the record.
                this._chartService.DeleteRow(TableStringDeclarations.PR_FORM_STANDARD_SIG, "PRID = " + this._chartDetails.PRID.ToString());
                this._chartService.DeleteRow(this._Tables[TableStringDeclarations.PR_FORM_STANDARD], TableStringDeclarations.PR_FORM_STANDARD);
                this._model.CurrentView = null;
                // All per-record state is reloaded after the deletes, so the rebuilt view and the
                // next save start from what is now stored; the template row is kept as it was.
                this.dtPatientSig = this._activityLogService.GetDataTable(TableStringDeclarations.PR_FORM_STANDARD_SIG, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, this._chartDetails.PRID } });
                this._Tables[TableStringDeclarations.PR_FORM_STANDARD] = this._chartService.GetTableRow(TableStringDeclarations.PR_FORM_STANDARD, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, this._chartDetails.PRID } });
                this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG] = this._chartService.GetTableRow(TableStringDeclarations.PR_FORM_STANDARD_SIG, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, this._chartDetails.PRID } });
                this.Clear();
            }          
        }

        /// <summary>
        /// Fills and saves the PR_FORM_STANDARD row for the chosen section. The section-specific
        /// columns come first, then the columns every section shares. Each section's save method
        /// calls this only after its own validation passed.
        /// </summary>
        private void SaveStandardSignature()
        {
            if (this._model.SectionValue.Value.ToSafeString() == "1")
            {
                // Section 1 stores neither a representative nor a reason.
                this._Tables[TableStringDeclarations.PR_FORM_STANDARD]["AUTHORIZED_REP"] = null;
                this._Tables[TableStringDeclarations.PR_FORM_STANDARD]["UNABLE_TO_SIGN"] = null;
            }
            else if (this._model.SectionValue.Value.ToSafeString() == "2")
            {
                // Section 2 stores the reason text and the chosen option's Value, or null when no
                // option is chosen.
                this._Tables[TableStringDeclarations.PR_FORM_STANDARD]["UNABLE_TO_SIGN"] = this._model.AuthorizedRepresentativeSignatureView.ReasonText;
                this._Tables[TableStringDeclarations.PR_FORM_STANDARD]["AUTHORIZED_REP"] = this._model.AuthorizedRepresentativeSignatureView.SelectedAuthorizeOption != null ? this._model.AuthorizedRepresentativeSignatureView.SelectedAuthorizeOption.Value : null;
            }
            else if (this._model.SectionValue.Value.ToSafeString() == "3")
            {
                // Section 3 stores its own reason text and clears the representative.
                this._Tables[TableStringDeclarations.PR_FORM_STANDARD]["UNABLE_TO_SIGN"] = this._model.CrewAndVisitingFacilitySignaturesView.ReasonText;
                this._Tables[TableStringDeclarations.PR_FORM_STANDARD]["AUTHORIZED_REP"] = null;
            }

            // Cleared here because reaching this point means the section's required input was
            // present.
            this._chartDetails.isSignaturePending = false;
            this._Tables[TableStringDeclarations.PR_FORM_STANDARD]["HEADER_TEXT"] = this._model.HeaderText;
            this._Tables[TableStringDeclarations.PR_FORM_STANDARD]["SECTION_TEXT"] = this._model.SectionText;
            this._Tables[TableStringDeclarations.PR_FORM_STANDARD][ColumnStringDeclarations.PRID] = this._chartDetails.PRID;
            this._Tables[TableStringDeclarations.PR_FORM_STANDARD]["SECTION"] = this._model.SectionValue != null ? this._model.SectionValue.Value : null;
            // Only a true IsAckChecked stores 1; anything else stores 0.
            this._Tables[TableStringDeclarations.PR_FORM_STANDARD]["ACK"] = this._model.IsAckChecked == true ? 1 : 0;
            // The acknowledgement wording from the template is copied into the record, so the
            // saved row keeps the text that was shown.
            this._Tables[TableStringDeclarations.PR_FORM_STANDARD][ColumnStringDeclarations.ACK_TEXT] = this._Tables[TableStringDeclarations.TB_PRFORM_STANDARD]["ACK_TEXT"];
            // The form row is saved before any signature row, because each signature row then
            // copies this row's SQL_PR_FORM_STANDARD_ID column into its ID.
            this._activityLogService.SaveTable(this._Tables[TableStringDeclarations.PR_FORM_STANDARD], TableStringDeclarations.PR_FORM_STANDARD, "SQL_PR_FORM_STANDARD_ID", "");
        }

        /// <summary>
        /// Saves every tab of the patient view as its own signature row, with LOCKFORM taken from
        /// isLocked, and then sets the enabled flags for the saved or locked state.
        /// </summary>
        private void SavePatientSignature(bool isLocked)
        {
            var markId = 1;
            // With the mark option on, a name and at least one stroke on the second tab (index 1)
            // are required; otherwise a warning is shown, the pending flag is set and nothing is
            // written.
            if (this._model.PatientSignatureView.IsSignatureMark.Equals(true))
            {
                if (string.IsNullOrEmpty(this._model.PatientSignatureView.Name) || this._model.PatientSignatureView.SignatureTab[1].Signature.Count == 0)
                {
                    this._messageBoxService.ShowOk("Information", MessageDeclarations.RequiredWitnessSigAndName, CustomDialogIcon.Warning);
                    this._chartDetails.isSignaturePending = true;
                    return;
                }
            }

            // Form row first; then every signature row of the record is deleted and the tabs are
            // re-inserted one by one, so the stored set mirrors the current tabs.
            this.SaveStandardSignature();
            this._chartService.DeleteRow(TableStringDeclarations.PR_FORM_STANDARD_SIG, "PRID = " + this._chartDetails.PRID.ToString());
            // The same TableRow is reused for every tab, so each pass sets every column that
            // differs between tabs.
            foreach (var signatureTab in this._model.PatientSignatureView.SignatureTab)
            {
                // The tab whose SignatureId is 1 is saved as TYPE 1, with MARK "1" when the mark
                // option is on and no contact details. Every other tab becomes TYPE 2 carrying the
                // name, address and phone from the view.
                if (signatureTab.SignatureId == markId)
                {
                    if (this._model.PatientSignatureView.IsSignatureMark.Equals(true))
                    {
                        this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG]["MARK"] = "1";
                    }
                    else
                    {
                        this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG]["MARK"] = null;
                    }
                    // Cleared so the row carries no ID from the previous pass into SaveTable.
                    this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG]["SQL_PR_FORM_STANDARD_SIG_ID"] = null;
                    this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.TYPE] = 1;
                    this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.NAME] = null;
                    this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG]["ADDRESS"] = null;
                    this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.PHONE] = null;
                }
                else
                {
                    this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG]["SQL_PR_FORM_STANDARD_SIG_ID"] = null;
                    this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG]["MARK"] = null;
                    this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.TYPE] = 2;
                    this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.NAME] = this._model.PatientSignatureView.Name;
                    this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG]["ADDRESS"] = this._model.PatientSignatureView.Address;
                    this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.PHONE] = this._model.PatientSignatureView.Phone;
                }

                // StrokeCollection.Save writes the strokes in Ink Serialized Format; the bytes go
                // into SIGNATURE, and a null or empty pad stores null.
                if (signatureTab.Signature != null && signatureTab.Signature.Count > 0)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        signatureTab.Signature.Save(ms);
                        this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.SIGNATURE] = ms.ToArray();
                        ms.Close();
                    }
                }
                else
                {
                    this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.SIGNATURE] = null;
                }

                this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG]["TITLE"] = null;
                this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG]["CREW"] = null;
                this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG]["SECTION_TEST"] = this._model.SectionText;
                this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.PRID] = this._chartDetails.PRID;
                // Links the signature row to the form row saved above; the value is read after
                // that save ran.
                this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.ID] = this._Tables[TableStringDeclarations.PR_FORM_STANDARD]["SQL_PR_FORM_STANDARD_ID"];
                this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.DT] = DateTime.Now;
                // 1 for Lock and 0 for Save; AttachModel reads this back to decide which controls
                // are enabled.
                this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.LOCKFORM] = isLocked == true ? 1 : 0;
                this._activityLogService.SaveTable(this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG], TableStringDeclarations.PR_FORM_STANDARD_SIG, "SQL_PR_FORM_STANDARD_SIG_ID", "SQL_PR_FORM_STANDARD_SIG_ID");
                signatureTab.IsTabSignatureChanged = false;
            }
            // Unlocked save: the section stays editable, the selector is frozen and Delete becomes
            // available. Locked save: the section is disabled too, and only the selected tab's pad
            // is disabled.
            if (isLocked == false)
            {
                this._model.IsDeleteEnabled = true;
                this._model.IsSignatureSectionEnabled = true;
                this._model.IsSignatureSectionSelectedEnabled = false;
            }
            else
            {
                this._model.IsSignatureSectionSelectedEnabled = false;
                this._model.IsSignatureSectionEnabled = false;
                this._model.IsDeleteEnabled = true;
                this._model.PatientSignatureView.SignatureTab.ForEach(tb =>
                {
                    if (tb.IsTabItemSelected == true)
                    {
                        tb.IsTabItemEnabled = false;
                    }
                });
            }
        }

        /// <summary>
        /// Writes one TYPE 3 signature row for the representative. The pad must exist with a stroke
        /// collection, which may be empty. The printed name, address and reason are required; phone
        /// is optional.
        /// </summary>
        private void SaveAuthorizedRepresentativeSignature(bool isLocked)
        {
            if (this._model.AuthorizedRepresentativeSignatureView.RepresentativeSignature == null || this._model.AuthorizedRepresentativeSignatureView.RepresentativeSignature.Signature == null || string.IsNullOrEmpty(this._model.AuthorizedRepresentativeSignatureView.PrintedName) || string.IsNullOrEmpty(this._model.AuthorizedRepresentativeSignatureView.Address) || string.IsNullOrEmpty(this._model.AuthorizedRepresentativeSignatureView.ReasonText))
            {
                this._chartDetails.isSignaturePending = true;
                string message = MessageDeclarations.RequiredAuthorizedRepresentativeMessage;
                // Section 2 reports missing input through ShowMessage; sections 1 and 3 use the
                // warning dialog.
                this._messageBoxService.ShowMessage(message);
                return;
            }

            // As in the patient save: form row first, then all of the record's signature rows are
            // deleted before the single row is inserted.
            this.SaveStandardSignature();
            this._chartService.DeleteRow(TableStringDeclarations.PR_FORM_STANDARD_SIG, "PRID = " + this._chartDetails.PRID.ToString());

            // Strokes are stored as Ink Serialized Format bytes, or null when the pad has no
            // strokes.
            if (this._model.AuthorizedRepresentativeSignatureView.RepresentativeSignature.Signature != null && this._model.AuthorizedRepresentativeSignatureView.RepresentativeSignature.Signature.Count > 0)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    this._model.AuthorizedRepresentativeSignatureView.RepresentativeSignature.Signature.Save(ms);
                    this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.SIGNATURE] = ms.ToArray();
                    ms.Close();
                }
            }
            else
            {
                this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.SIGNATURE] = null;
            }
            // Columns that TYPE 3 does not use are cleared, since the same TableRow object may
            // still hold values from an earlier save.
            this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG]["SQL_PR_FORM_STANDARD_SIG_ID"] = null;
            this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG]["MARK"] = null;
            this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG]["TITLE"] = null;
            this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG]["CREW"] = null;
            this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.TYPE] = 3;
            this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.NAME] = this._model.AuthorizedRepresentativeSignatureView.PrintedName;
            this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG]["ADDRESS"] = this._model.AuthorizedRepresentativeSignatureView.Address;
            this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.PHONE] = this._model.AuthorizedRepresentativeSignatureView.Phone;
            this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.PRID] = this._chartDetails.PRID;
            this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.ID] = this._Tables[TableStringDeclarations.PR_FORM_STANDARD]["SQL_PR_FORM_STANDARD_ID"];
            this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.DT] = DateTime.Now;
            this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.LOCKFORM] = isLocked == true ? 1 : 0;
            this._activityLogService.SaveTable(this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG], TableStringDeclarations.PR_FORM_STANDARD_SIG, "SQL_PR_FORM_STANDARD_SIG_ID", "SQL_PR_FORM_STANDARD_SIG_ID");
            // Marks the pad as saved so its change flag no longer reports unsaved strokes.
            this._model.AuthorizedRepresentativeSignatureView.RepresentativeSignature.IsTabSignatureChanged = false;

            // Same flag outcome as the patient save, except that no tab is disabled on lock.
            if (isLocked == false)
            {
                this._model.IsDeleteEnabled = true;
                this._model.IsSignatureSectionEnabled = true;
                this._model.IsSignatureSectionSelectedEnabled = false;
            }
            else
            {
                this._model.IsSignatureSectionSelectedEnabled = false;
                this._model.IsSignatureSectionEnabled = false;
                this._model.IsDeleteEnabled = true;
            }
        }

        /// <summary>
        /// Validates in three steps; each failure sets the pending flag and stops with a warning.
        /// First, when locking only, the receiving location and time are checked. Next every tab
        /// needs a stroke, then the crew, printed name, title and reason. Passing input saves the
        /// form row and re-inserts one row per tab.
        /// </summary>
        private void SetCRFacilitySignature(bool isLocked)
        {
            // Tab IDs: 4 is saved as TYPE 4 with the selected crew's Value, and 5 as TYPE 5 with
            // the printed name and title.
            var signatureId = 4;
            var crewPrintName = 5;
            if (isLocked == true)
            {
                if (string.IsNullOrEmpty(this._model.CrewAndVisitingFacilitySignaturesView.ReceivingFacility) || string.IsNullOrEmpty(this._model.CrewAndVisitingFacilitySignaturesView.ReceivingFacilityTime))
                {
                    this._chartDetails.isSignaturePending = true;
                    this._messageBoxService.ShowOk("Information", "Receiving location and Receiving Time are required to lock the signatures.", CustomDialogIcon.Warning);
                    return;
                }
            }
            // Any tab with zero strokes blocks the save; for example, one empty pad out of two
            // shows the both-signatures warning.
            if (this._model.CrewAndVisitingFacilitySignaturesView.SignatureTab.Where(s => s.Signature.Count == 0).Count() > 0)
            {
                this._chartDetails.isSignaturePending = true;
                this._messageBoxService.ShowOk("Information", "Both Signatures are required.", CustomDialogIcon.Warning);
                return;
            }
            if (this._model.CrewAndVisitingFacilitySignaturesView.SelectedCrew == null || string.IsNullOrEmpty(this._model.CrewAndVisitingFacilitySignaturesView.PrintedName) || string.IsNullOrEmpty(this._model.CrewAndVisitingFacilitySignaturesView.Title) || string.IsNullOrEmpty(this._model.CrewAndVisitingFacilitySignaturesView.ReasonText))
            {
                this._chartDetails.isSignaturePending = true;
                this._messageBoxService.ShowOk("Information", MessageDeclarations.RequiredCrewSignatureMessage, CustomDialogIcon.Warning);
                return;
            }

            this.SaveStandardSignature();
            this._chartService.DeleteRow(TableStringDeclarations.PR_FORM_STANDARD_SIG, "PRID = " + this._chartDetails.PRID.ToString());
           
            foreach (var signatureTab in this._model.CrewAndVisitingFacilitySignaturesView.SignatureTab)
            {
                // Only IDs 4 and 5 set NAME, TITLE, TYPE and CREW; the columns after this block
                // are set for every tab.
                if (signatureTab.SignatureId == signatureId)
                {
                    this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.NAME] = null;
                    this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG]["TITLE"] = null;
                    this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.TYPE] = 4;
                    this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG]["CREW"] = this._model.CrewAndVisitingFacilitySignaturesView.SelectedCrew != null ? this._model.CrewAndVisitingFacilitySignaturesView.SelectedCrew.Value : null;
                }
                else if (signatureTab.SignatureId == crewPrintName)
                {
                    this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.NAME] = this._model.CrewAndVisitingFacilitySignaturesView.PrintedName;
                    this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG]["TITLE"] = this._model.CrewAndVisitingFacilitySignaturesView.Title;
                    this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG]["CREW"] = null;
                    this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.TYPE] = 5;
                }

                // Serialized as in the other sections; a pad without strokes stores null.
                if (signatureTab.Signature != null && signatureTab.Signature.Count > 0)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        signatureTab.Signature.Save(ms);
                        this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.SIGNATURE] = ms.ToArray();
                        ms.Close();
                    }
                }
                else
                {
                    this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.SIGNATURE] = null;
                }

                // Cleared so each tab's row reaches SaveTable without an ID from the previous
                // pass, and without a mark, address or phone.
                this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG]["SQL_PR_FORM_STANDARD_SIG_ID"] = null;
                this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG]["MARK"] = null;
                this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG]["ADDRESS"] = null;
                this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.PHONE] = null;
                this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.PRID] = this._chartDetails.PRID;
                // Links each crew row to the form row saved just above.
                this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.ID] = this._Tables[TableStringDeclarations.PR_FORM_STANDARD]["SQL_PR_FORM_STANDARD_ID"];
                this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.DT] = DateTime.Now;
                this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG][ColumnStringDeclarations.LOCKFORM] = isLocked == true ? 1 : 0;
                this._activityLogService.SaveTable(this._Tables[TableStringDeclarations.PR_FORM_STANDARD_SIG], TableStringDeclarations.PR_FORM_STANDARD_SIG, "SQL_PR_FORM_STANDARD_SIG_ID", "SQL_PR_FORM_STANDARD_SIG_ID");
                signatureTab.IsTabSignatureChanged = false;
            }
            // Same flag outcome as the representative save: Delete becomes available, and only a
            // lock disables the section.
            if (isLocked == false)
            {
                this._model.IsDeleteEnabled = true;
                this._model.IsSignatureSectionEnabled = true;
                this._model.IsSignatureSectionSelectedEnabled = false;
            }
            else
            {
                this._model.IsSignatureSectionSelectedEnabled = false;
                this._model.IsSignatureSectionEnabled = false;
                this._model.IsDeleteEnabled = true;
            }
        }
        #endregion
    }
}
