/*
 * Runs a form-signing screen for documents that are not PDFs. AttachModel loads editable rows and
 * wires the commands. Choosing a blank template or a saved form fires property-change handlers.
 * These load the form text, build one signature tab per tab found in it, fill in patient and
 * custom-form values, and, for a saved form, load the stored strokes. Saving writes each enabled
 * tab's ink as serialized bytes plus an image. A new form also gets a header row with the next
 * sequence number. Saved forms are keyed by "formId,sequence" strings. Every other member reads
 * _model and _tables, so AttachModel must run first.
 */
using pelsaZo.Framework;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Runtime.CompilerServices;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Markup;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Data.Repositories;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Application.Helpers;
using System.Net.Sockets;
using System.IO;
using System.Windows.Xps.Packaging;
using System.Windows.Ink;
using System.Windows;
using System.ComponentModel;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// Controller Class for NonPFD Signatures.
    /// </summary>
    public class NonPdfSignatureController : Controller
    {
        #region Constants

        private const int CrewSignatureId = 3;

        private const int GuardianSignatureId = 2;

        private const int PatientSignatureId = 1;

        private const int ReferringDoctorSignatureId = 4;

        private const int WitnessSignatureId = 7;

        #endregion

        /// <summary>
        /// Local variable for service
        /// </summary>
        private IActivityLogService _activityLogService;

        /// <summary>
        /// Local variable for service
        /// </summary>
        private ILookupService _lookupService;

        /// <summary>
        /// dialog box service
        /// </summary>
        private IMessageBoxService _messageBoxService;

        /// <summary>
        /// variable chart details
        /// </summary>
        private ChartDetails _chartDetails;

        /// <summary>
        /// For attaching model with controller
        /// </summary>
        private NonPdfSignatureViewModel _model;

        /// <summary>
        /// Local variable for PRID 
        /// </summary>
        private decimal? _prid;

        /// <summary>
        /// Stored non pdf signatures of the current form
        /// </summary>
        private NonPdfSignature[] _nonPdfSignature;

        /// <summary>
        /// For showing message
        /// </summary>
        private SplashMessage _splashMessage;

        /// <summary>
        /// Static, so one event is shared by every instance of this controller. Being auto-reset,
        /// each Set releases a single waiting call.
        /// </summary>
        private static AutoResetEvent autoreseteventDataWait = new AutoResetEvent(false);

        #region Tables

        /// <summary>
        /// Dictionary containing tables
        /// </summary>
        private Dictionary<string, TableRow> _tables = new Dictionary<string, TableRow>();
        #endregion

        /// <summary>
        /// Field for the Messenger.
        /// </summary>
        private IMessenger _messenger;

        /// <summary>
        /// progress Bar Controller
        /// </summary>
        private ProgressBarController _progressBarController;

        /// <summary>
        /// Is do work for background worker completed
        /// </summary>
        private bool _isDoWorkCompleted;

        /// <summary>
        /// background worker instance
        /// </summary>
        private BackgroundWorker _worker;

        /// <summary>
        /// Lazy Load Progress Bar Controller
        /// </summary>
        private Func<ProgressBarController> _lazyLoadProgressBarController;

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="activityLogService"></param>
        /// <param name="lookupService"></param>
        /// <param name="loadProgressBarController"></param>
        /// <param name="messenger"></param>
        /// <param name="messageBoxService"></param>
        /// <param name="chartDetails"></param>
        public NonPdfSignatureController(IActivityLogService activityLogService, ILookupService lookupService, Func<ProgressBarController> loadProgressBarController, IMessenger messenger, IMessageBoxService messageBoxService, ChartDetails chartDetails)
        {
            // The constructor only stores its dependencies. The progress-bar factory is kept as a
            // delegate and not invoked here. Nothing is loaded until AttachModel runs.
            _activityLogService = activityLogService;
            _lookupService = lookupService;
            _messageBoxService = messageBoxService;
            _chartDetails = chartDetails;
            _messenger = messenger;
            _lazyLoadProgressBarController = loadProgressBarController;
            _splashMessage = new SplashMessage();
        }

        /// <summary>
        /// Register events on UI
        /// </summary>
        /// <param name="model">NonPdfSignatureViewModel</param>
        public void AttachModel(NonPdfSignatureViewModel model)
        {
            // The order below matters. Rows must be in _tables before RegisterTables publishes
            // them, and RegisterTables must run before AddComboBoxProperty, which looks the table
            // property up by name on _model.Tables.
            _model = model;
            _prid = _chartDetails.PRID;
            // This row holds the selector state: the saved-form and blank-form selections plus the
            // previous values (PRVSAVEDFORM, PRVBLANKFORM) that the change handlers compare
            // against.
            _tables[TableStringDeclarations.TB_PRFORMS_CUSTOM] = _activityLogService.GetEditableCustomForm();
            _tables[TableStringDeclarations.PR_FORMS_CUSTOM] = _activityLogService.GetEditableForms();
            // PRID is stamped and then accepted, so it becomes part of the row's baseline. The
            // save paths later copy this row and call RejectChanges, which rolls the row back to
            // the accepted state. That keeps PRID while dropping the per-save values.
            _tables[TableStringDeclarations.PR_FORMS_CUSTOM][ColumnStringDeclarations.PRID] = _prid;
            _tables[TableStringDeclarations.PR_FORMS_CUSTOM].AcceptChanges();
            _tables[TableStringDeclarations.PR_FORMS_SIGNATURE] = _activityLogService.GetEditableSignature();
            // Same baseline trick for the signature row. SaveSignature fills it once per tab,
            // copies it and rejects the changes, so each tab starts from a row that holds only
            // PRID.
            _tables[TableStringDeclarations.PR_FORMS_SIGNATURE][ColumnStringDeclarations.PRID] = _prid;
            _tables[TableStringDeclarations.PR_FORMS_SIGNATURE].AcceptChanges();

            // register events for custom form
            AddWeakEventListener(_tables[TableStringDeclarations.TB_PRFORMS_CUSTOM], OnSavedFormPropertyChanged, ColumnStringDeclarations.SAVEDFORM);
            // The two listeners watch different columns of the same row. SAVEDFORM drives loading
            // a stored form; BLANKFORM drives starting a new form from a template.
            AddWeakEventListener(_tables[TableStringDeclarations.TB_PRFORMS_CUSTOM], OnTemplateFormPropertyChanged, ColumnStringDeclarations.BLANKFORM);
            var savedFormVal = _tables[TableStringDeclarations.PR_FORMS_CUSTOM][ColumnStringDeclarations.FORM_ID].SafeConvert<decimal>();
            // Exposes every entry of _tables as a named property on _model.Tables so the view can
            // bind to the rows.
            RegisterTables();

            // The true flag creates the saved-form lookup collection. Later refreshes pass false
            // and refill that same instance, so this call has to come first.
            FillLookups(true);

            // The FORMS lookup feeds the template combo box. validateTextFields also reads its
            // FilterValue to decide whether signatory details are required.
            FillCriteriaLookups();
            AddComboBoxProperty();

            // The command parameter is ignored, and a plain save always passes isLocked = false.
            // Locking goes through LockFormCommand instead.
            _model.SaveFormCommand = new RelayCommand<NonPdfSignatureViewModel>((o) => { SaveFormCommand(false); });
            // Lock and Clear share one can-execute check: the selected tab must exist, be enabled
            // and hold at least one stroke.
            _model.LockFormCommand = new RelayCommand<NonPdfSignatureViewModel>(LockFormCommand, CanClearLockEnable);
            _model.ClearFormCommand = new RelayCommand<NonPdfSignatureViewModel>(ClearSignatureCommand, CanClearLockEnable);
            _model.DeleteFormCommand = new RelayCommand<NonPdfSignatureViewModel>((o) => { DeleteFormCommand(); });
        }

        /// <summary>
        /// Method to control the on / off of signature tool buttons
        /// </summary>
        /// <param name="model">NonPdfSignatureViewModel</param>
        /// <returns>Status of controls</returns>
        private bool CanClearLockEnable(NonPdfSignatureViewModel model)
        {
            // Takes the first tab flagged as selected. An empty tab list or no selected tab gives
            // null, and the check returns false.
            var currentTab = _model.SignatureTab.Count > 0 ? _model.SignatureTab.Where(x => x.IsTabItemSelected == true).FirstOrDefault() : null;
            return (currentTab != null && currentTab.Signature != null && SetClearLockEnabled(currentTab.Signature.Count, currentTab.IsTabItemSelected, currentTab.IsTabItemEnabled));
        }

        /// <summary>
        /// Function to return a bool based on the arguments supplied
        /// </summary>
        /// <param name="strokesCount">int - number of strokes</param>
        /// <param name="isSelectedTab">bool - currently selected</param>
        /// <param name="isEnabled">bool - isTabItemEnabled</param>
        /// <returns>returns the values</returns>
        private static bool SetClearLockEnabled(int strokesCount, bool isSelectedTab, bool isEnabled)
        {
            // All operands are bool, so the non-short-circuit & gives the same result as &&. For
            // example, 3 strokes on a selected, enabled tab gives true, while 0 strokes gives
            // false whatever the flags are.
            if (strokesCount > 0 & isSelectedTab & isEnabled) { return true; }

            return false;
        }

        /// <summary>
        /// DeleteForm Command delete current form
        /// </summary>
        private void DeleteFormCommand()
        {
            // Runs only once a model is attached, and nothing is deleted unless the user answers
            // Ok in the confirmation box.
            if (_model != null)
            {
                var result = _messageBoxService.ShowOkCancel(StringDeclarations.DeleteConfirmation, MessageDeclarations.DeleteRecordMessage, CustomDialogIcon.Warning);
                if (result == CustomDialogResult.Ok)
                {
                    // The saved-form value has the form "formId,sequence". For example, "12,3"
                    // gives form 12, sequence 3. An empty selection splits into one part and fails
                    // the length check, so nothing is deleted.
                    var formId = _tables[TableStringDeclarations.TB_PRFORMS_CUSTOM][ColumnStringDeclarations.SAVEDFORM].ToSafeString().Split(',');
                    if (formId.Length == 2)
                    {
                        decimal? customFormID = formId[0].SafeConvert<decimal>();
                        decimal? sequence = formId[1].SafeConvert<decimal>();
                        // Deletes the stored signatures for this form, this chart's PRID and this
                        // sequence.
                        _activityLogService.DeleteSignature(customFormID, _chartDetails.PRID, sequence);
                        // Refreshes the saved-form list in place. The false path also nulls
                        // PRVSAVEDFORM, so the next selection is always seen as a change.
                        FillLookups(false);
                        _model.FormText = String.Empty;
                        // Empties every tab and clears the row ids, then removes the tabs and
                        // disables Delete and Save, leaving the screen as if no form were chosen.
                        ClearFormCommand();
                        SetToOrigin();
                    }
                }
            }
        }

        /// <summary>
        /// Load lookups
        /// </summary>
        /// <param name="isInitialized">if lookups initialized</param>
        private void FillLookups(bool isInitialized)
        {
            // True builds a new ObservableCollection; false clears and refills the existing one.
            // Refilling in place keeps existing bindings to that collection attached.
            if (isInitialized)
            {
                _model.Lookups[ColumnStringDeclarations.SAVEDFORM] = new System.Collections.ObjectModel.ObservableCollection<object>(_activityLogService.GetSavedFormLookup(_chartDetails.PRID));
            }
            else
            {
                // Resetting the previous value means OnSavedFormPropertyChanged compares against
                // null next time. Re-selecting the same key after a refresh therefore still loads
                // the form.
                _tables[TableStringDeclarations.TB_PRFORMS_CUSTOM][ColumnStringDeclarations.PRVSAVEDFORM] = null;
                _model.Lookups[ColumnStringDeclarations.SAVEDFORM].Clear();
                _model.Lookups[ColumnStringDeclarations.SAVEDFORM].AddRange(_activityLogService.GetSavedFormLookup(_chartDetails.PRID));
            }
        }

        /// <summary>
        /// save Lock form command 
        /// </summary>
        /// <param name="model">NonPdfSignatureViewModel</param>
        private void LockFormCommand(NonPdfSignatureViewModel model)
        {
            // With no saved form selected, the lock goes through SaveFormCommand(true). That
            // creates the form header first, then saves and locks the signatures.
            if (String.IsNullOrWhiteSpace(_tables[TableStringDeclarations.TB_PRFORMS_CUSTOM][ColumnStringDeclarations.SAVEDFORM].ToSafeString()))
            {
                SaveFormCommand(true);
            }
            else
            {
                var formId = _tables[TableStringDeclarations.TB_PRFORMS_CUSTOM][ColumnStringDeclarations.SAVEDFORM].ToSafeString().Split(',');
                if (formId.Length == 2)
                {
                    decimal? customFormID = formId[0].SafeConvert<decimal>();
                    decimal? sequence = formId[1].SafeConvert<decimal>();
                    // An existing saved form is locked directly. Its header row already exists, so
                    // only the signature rows are written, with isLocked set.
                    SaveSignatures(customFormID.Value, sequence.Value, true);
                }
            }
        }

        /// <summary>
        /// Save Signatures
        /// </summary>
        /// <param name="formId">current form Id</param>
        /// <param name="sequence">current sequence</param>
        /// <param name="isLocked">locked form</param>
        /// <returns>if signatures saved successfully</returns>
        private bool SaveSignatures(decimal formId, decimal sequence, bool isLocked)
        {
            //check to save signature of unchecked locked tab
            bool canSaveAll = true;
            // Locking asks for confirmation. Answering No returns false before anything is
            // written, and SaveFormCommand treats that as a cancelled lock and stops.
            if (isLocked)
            {
                if (_messageBoxService.ShowYesNo(StringDeclarations.LockTitleText, MessageDeclarations.LockTitleMessage, CustomDialogIcon.Question) == CustomDialogResult.Yes)
                {
                    canSaveAll = true;
                }
                else
                {
                    canSaveAll = false;
                    return false;
                }
            }
            decimal? rowId = null;

            bool isSavedSuccessful = false;
            // One timestamp is taken for the whole pass, so every signature row written together
            // carries the same DT value.
            var signdeDate = DateTime.Now;
            // Disabled tabs are skipped and stay disabled. An enabled tab's new enabled state is
            // SaveSignature's return value, which is false only for the selected tab when locking,
            // so locking disables exactly that tab.
            for (int a = 0; a < _model.SignatureTab.Count; a++)
            {
                rowId = _model.SignatureTab[a].SignatureRowId;
                _model.SignatureTab[a].IsTabItemEnabled = (_model.SignatureTab[a].IsTabItemEnabled) ? SaveSignature(_model.SignatureTab[a],
                                                                                                                                   _model.SignatureTab[a].Signature, _model.SignatureTab[a].SignatureRowId,
                                                                                                                                   _model.SignatureTab[a].SignatureId.SafeConvert<int>(), signdeDate,
                                                                                                                                   formId, sequence, isLocked, _model.SignatureTab[a].IsTabItemSelected,
                                                                                                                                   ref rowId, ref isSavedSuccessful, canSaveAll) : false;
                // After SaveSignature, rowId holds the key returned by an insert, null after a
                // delete, or the unchanged id. The tab keeps it so the next save updates instead
                // of inserting.
                _model.SignatureTab[a].SignatureRowId = rowId;
                // The change flag is cleared only for tabs that were processed. The flag is then
                // reset, so one tab's result does not carry over to the next, and skipped disabled
                // tabs keep their flag.
                _model.SignatureTab[a].IsTabSignatureChanged = (isSavedSuccessful) ? false : _model.SignatureTab[a].IsTabSignatureChanged;
                isSavedSuccessful = false;
            }
            // Reaching this point means the lock confirmation was not declined, so the caller may
            // go on and write the form header.
            return true;
        }

        /// <summary>
        /// Clear form to remove contents available inside it
        /// </summary>
        private void ClearFormCommand()
        {
            // Resets the contents of every tab but keeps the tabs themselves. Nulling
            // SignatureRowId means a later save inserts new rows rather than updating the ones
            // loaded before.
            for (int a = 0; a < _model.SignatureTab.Count; a++)
            {
                _model.SignatureTab[a].Signature.Clear();
                _model.SignatureTab[a].ReasonForSigning = null;
                _model.SignatureTab[a].NameOfSignatory = null;
                _model.SignatureTab[a].RelationshipToPatientOfSignatory = null;
                _model.SignatureTab[a].PhoneNumberOfSignatory = null;
                _model.SignatureTab[a].IsTabSignatureChanged = false;
                _model.SignatureTab[a].SignatureRowId = null;
            }
        }

        /// <summary>
        /// Clear the current signature contents
        /// </summary>
        /// <param name="model">NonPdfSignatureViewModel</param>
        private void ClearSignatureCommand(NonPdfSignatureViewModel model)
        {
            // Only the selected tab is emptied, and its SignatureRowId is kept. On the next save
            // the tab has a row id but no strokes, so SaveSignature deletes the stored row.
            var currentTab = _model.SignatureTab.Where(l => l.IsTabItemSelected).FirstOrDefault();
            currentTab.Signature.Clear();
            currentTab.NameOfSignatory = null;
            currentTab.PhoneNumberOfSignatory = null;
            currentTab.RelationshipToPatientOfSignatory = null;
            currentTab.ReasonForSigning = null;
            // The change flag is dropped only while a blank template is selected. On a saved form
            // the flag stays set, so the emptied tab is still processed on save and its stored row
            // is removed.
            if (!String.IsNullOrWhiteSpace(_tables[TableStringDeclarations.TB_PRFORMS_CUSTOM][ColumnStringDeclarations.BLANKFORM].ToSafeString()))
            {
                currentTab.IsTabSignatureChanged = false;
            }
            // Clearing a tab also clears the pending-signature flag on the shared chart details.
            _chartDetails.isSignaturePending = false;
        }

        /// <summary>
        /// Save current signature to database
        /// </summary>
        /// <param name="tabItem">SignatureTabitem</param>
        /// <param name="signatureStrokeCollection"> Strokecollection of signature</param>
        /// <param name="signatureRowId">Current signature row Id</param>
        /// <param name="signatureId">Id of signature table</param>
        /// <param name="signatureDate">current datetime</param>
        /// <param name="formId">current form Id</param>
        /// <param name="sequence">current sequence</param>
        /// <param name="isLocked">locked form is true</param>
        /// <param name="isSelectedSignature">if current signature is currently in view</param>
        /// <param name="rowId">current row Id</param>
        /// <param name="isSavedSuccessful">if saved to database successfully</param>
        /// <param name="canSaveAll">bool</param>
        /// <returns>if operation completed successfully</returns>
        private bool SaveSignature(SignatureTabItem tabItem, StrokeCollection signatureStrokeCollection, decimal? signatureRowId, int signatureId,
                                         DateTime signatureDate, decimal formId, decimal sequence, bool isLocked, bool isSelectedSignature, ref decimal? rowId, ref bool isSavedSuccessful, bool canSaveAll)
        {
            TableRow signatureRow = null;
            // When not allowed to save, the existing row id is passed back unchanged and true
            // keeps the tab enabled.
            if (!canSaveAll)
            {
                rowId = signatureRowId;
                return true;
            }
            // A stored signature whose strokes were all erased is deleted, and the tab forgets its
            // row id. For example, row 45 with zero strokes leads to DeleteSignature(45) and rowId
            // = null.
            if (signatureRowId.HasValue && signatureStrokeCollection != null && signatureStrokeCollection.Count == 0)
            {
                _activityLogService.DeleteSignature(signatureRowId);
                rowId = null;
            }
            else if (signatureStrokeCollection != null && signatureStrokeCollection.Count > 0)
            {
                // The fields go into the shared editable row first. It is copied and then rolled
                // back, so the next tab starts again from the PRID-only baseline.
                _tables[TableStringDeclarations.PR_FORMS_SIGNATURE][ColumnStringDeclarations.DT] = signatureDate;
                _tables[TableStringDeclarations.PR_FORMS_SIGNATURE][ColumnStringDeclarations.FORM_ID] = formId;
                _tables[TableStringDeclarations.PR_FORMS_SIGNATURE][ColumnStringDeclarations.SIGNATURE_ID] = signatureId;
                _tables[TableStringDeclarations.PR_FORMS_SIGNATURE][ColumnStringDeclarations.SEQ] = sequence;
                // A null key makes SaveTable insert a new row; a value makes it target that
                // existing row.
                _tables[TableStringDeclarations.PR_FORMS_SIGNATURE][ColumnStringDeclarations.SQL_PR_FORMS_SIGNATURE_ID] = signatureRowId == null ? null : signatureRowId;
                // Only the tab in view is locked. During a lock pass the other tabs are still
                // saved, but with LOCKFORM 0.
                _tables[TableStringDeclarations.PR_FORMS_SIGNATURE][ColumnStringDeclarations.LOCKFORM] = (isLocked & isSelectedSignature) ? 1 : 0;
                _tables[TableStringDeclarations.PR_FORMS_SIGNATURE][ColumnStringDeclarations.SIGNATORY_NAME] = tabItem.NameOfSignatory;
                _tables[TableStringDeclarations.PR_FORMS_SIGNATURE][ColumnStringDeclarations.SIGNING_REASON] = tabItem.ReasonForSigning;
                _tables[TableStringDeclarations.PR_FORMS_SIGNATURE][ColumnStringDeclarations.SIGNATORY_RELATION] = tabItem.RelationshipToPatientOfSignatory;
                _tables[TableStringDeclarations.PR_FORMS_SIGNATURE][ColumnStringDeclarations.SIGNATORY_PHONE] = tabItem.PhoneNumberOfSignatory;
                // StrokeCollection.Save writes the ink in Ink Serialized Format. Those bytes are
                // stored so the strokes can be rebuilt when the form is reopened.
                using (var encodedData = new MemoryStream())
                {
                    signatureStrokeCollection.Save(encodedData);
                    _tables[TableStringDeclarations.PR_FORMS_SIGNATURE][ColumnStringDeclarations.SIGNATURE] = encodedData.ToArray();
                    encodedData.Close();
                }
                // The copy is what gets saved. Rejecting the shared row's changes here undoes
                // every field set above except the accepted PRID.
                signatureRow = _tables[TableStringDeclarations.PR_FORMS_SIGNATURE].Copy();
                _tables[TableStringDeclarations.PR_FORMS_SIGNATURE].RejectChanges();
                // The rendered picture of the tab is added only to the copy, under IMAGEDATA,
                // never to the shared editable row.
                var stream = _model.GetImageData(tabItem);
                signatureRow["IMAGEDATA"] = stream;
                _activityLogService.SaveTable(signatureRow, TableStringDeclarations.PR_FORMS_SIGNATURE, ColumnStringDeclarations.SQL_PR_FORMS_SIGNATURE_ID, ColumnStringDeclarations.SQL_PR_FORMS_SIGNATURE_ID);
                // SaveTable is given the key column name. If the copy's key is still blank
                // afterwards, the incoming id is kept; otherwise the stored key is read back as an
                // int.
                if (String.IsNullOrWhiteSpace(signatureRow[ColumnStringDeclarations.SQL_PR_FORMS_SIGNATURE_ID].ToSafeString()))
                {
                    rowId = signatureRowId;
                }
                else
                {
                    rowId = signatureRow[ColumnStringDeclarations.SQL_PR_FORMS_SIGNATURE_ID].SafeConvert<int>();
                }
            }
            // Set on every path that gets here (delete, write or no-op), so SaveSignatures clears
            // the tab's change flag.
            isSavedSuccessful = true;
            // Any lock pass disables Save; a plain save re-enables it.
            _model.IsSaveEnabled = !isLocked;
            // False only for the selected tab in a lock pass. SaveSignatures stores this as
            // IsTabItemEnabled, so that tab becomes read-only.
            return !(isLocked & isSelectedSignature);
        }

        /// <summary>
        /// Save signature values on form
        /// </summary>
        /// <param name="isLocked">locked form</param>
        private void SaveFormCommand(bool isLocked)
        {
            // Both stay 0 if a saved-form key cannot be split into two parts.
            decimal formId, sequence;
            formId = sequence = default(decimal);
            //When save signature validate for there is no changes for textbox, there was changes provide the validation.

            _model.IsSignaturePending = validateTextFields();

            // validateTextFields returns true when required signatory details are missing, after
            // showing the list to the user. In that case nothing is saved.
            if (_model.IsSignaturePending == false)
            {
                TableRow formsRow = null;
                // Blocks this call for up to two seconds unless the shared static event is
                // signalled first.
                autoreseteventDataWait.WaitOne(2000);
                // An empty saved-form value means this is a new form built from the selected blank
                // template, so a header row with a fresh sequence is created.
                if (String.IsNullOrWhiteSpace(_tables[TableStringDeclarations.TB_PRFORMS_CUSTOM][ColumnStringDeclarations.SAVEDFORM].ToSafeString()))
                {
                    _tables[TableStringDeclarations.PR_FORMS_CUSTOM][ColumnStringDeclarations.FORM_ID] = _tables[TableStringDeclarations.TB_PRFORMS_CUSTOM][ColumnStringDeclarations.BLANKFORM];
                    // The service supplies the sequence for this chart and template. Each save of
                    // the same template gets its own number, which becomes the second half of the
                    // "formId,sequence" key.
                    _tables[TableStringDeclarations.PR_FORMS_CUSTOM][ColumnStringDeclarations.SEQ] = _activityLogService.GetSignatureFormSequence(_chartDetails.PRID, _tables[TableStringDeclarations.PR_FORMS_CUSTOM][ColumnStringDeclarations.FORM_ID].SafeConvert<decimal>());
                    _tables[TableStringDeclarations.PR_FORMS_CUSTOM][ColumnStringDeclarations.DT] = DateTime.Now;
                    formId = _tables[TableStringDeclarations.TB_PRFORMS_CUSTOM][ColumnStringDeclarations.BLANKFORM].SafeConvert<decimal>();
                    sequence = _tables[TableStringDeclarations.PR_FORMS_CUSTOM][ColumnStringDeclarations.SEQ].SafeConvert<decimal>();
                    // The header is copied and the shared row rolled back, the same pattern as for
                    // signature rows. The copy is only saved further down.
                    formsRow = _tables[TableStringDeclarations.PR_FORMS_CUSTOM].Copy();
                    _tables[TableStringDeclarations.PR_FORMS_CUSTOM].RejectChanges();
                    // Signatures are written before the header. The header is saved only when
                    // SaveSignatures returns true, which for a non-lock save is every time.
                    if (SaveSignatures(formId, sequence, isLocked))
                    {
                        _activityLogService.SaveTable(formsRow, TableStringDeclarations.PR_FORMS_CUSTOM, ColumnStringDeclarations.SQL_PR_FORMS_CUSTOM_ID, ColumnStringDeclarations.SQL_PR_FORMS_CUSTOM_ID);
                    }
                    else
                    {
                        if (isLocked)
                        {
                            // A declined lock on a new form returns here. No header is written,
                            // and the template and tabs stay as they were.
                            return;
                        }
                    }
                    // After saving, the saved-form list is reloaded, the text is cleared and the
                    // template combo is emptied, so the new form can be picked as a saved form.
                    FillLookups(false);
                    _model.FormText = string.Empty;
                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.TB_PRFORMS_CUSTOM).SetValue<LookupValue>(PropertyStringDeclarations.FORMSVALUE, null);
                    // Looks up the new entry by building its key. For example, form 12 with
                    // sequence 3 matches the item whose Value is "12,3"; if the refreshed list
                    // lacks it, null is selected.
                    var lookupValue = (_model.Lookups[ColumnStringDeclarations.SAVEDFORM] as IEnumerable<object>).Where(l => (l as LookupValue).Value.ToSafeString() == formId.ToSafeString() + "," + sequence.ToSafeString()).FirstOrDefault();
                    // Setting SAVEDFORMVALUE runs the combo setter from AddPropertyForComboBox,
                    // which writes the item's Value into the SAVEDFORM column.
                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.TB_PRFORMS_CUSTOM).SetValue(PropertyStringDeclarations.SAVEDFORMVALUE, lookupValue as LookupValue);
                }
                else
                {
                    // An existing saved form is re-saved in place with isLocked false, using the
                    // form and sequence from its key.
                    var formIdsequence = _tables[TableStringDeclarations.TB_PRFORMS_CUSTOM][ColumnStringDeclarations.SAVEDFORM].ToSafeString().Split(',');
                    if (formIdsequence.Length == 2)
                    {
                        formId = formIdsequence[0].SafeConvert<decimal>();
                        sequence = formIdsequence[1].SafeConvert<decimal>();
                    }
                    SaveSignatures(formId, sequence, false);
                }
            }
        }

        /// <summary>
        /// Fill lookups for criteria
        /// </summary>
        private void FillCriteriaLookups()
        {
            // Each FORMS item pairs a template id with a FilterValue. A FilterValue of "1" makes
            // validateTextFields require the signatory fields.
            _model.Lookups[LookupStringDeclarations.FORMS] = new System.Collections.ObjectModel.ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.FORMS));
        }

        /// <summary>
        /// Event triggered when property changed for saved form
        /// </summary>
        /// <param name="source">source</param>
        /// <param name="args">args</param>
        private void OnSavedFormPropertyChanged(object source, PropertyChangedEventArgs args)
        {
            // The handler acts only when SAVEDFORM differs from the remembered PRVSAVEDFORM as
            // text. A notification that does not change the value is ignored.
            if (_tables[TableStringDeclarations.TB_PRFORMS_CUSTOM][ColumnStringDeclarations.SAVEDFORM].ToSafeString() != _tables[TableStringDeclarations.TB_PRFORMS_CUSTOM][ColumnStringDeclarations.PRVSAVEDFORM].ToSafeString())
            {
                // If tabs have unsaved changes the user is asked first. Declining leaves the form
                // in view and takes the else branch, which puts the combo back.
                if (ValidateOnSave())
                {
                    // The remembered value is updated before loading, so a repeated notification
                    // for the same selection is ignored.
                    _tables[TableStringDeclarations.TB_PRFORMS_CUSTOM][ColumnStringDeclarations.PRVSAVEDFORM] = _tables[TableStringDeclarations.TB_PRFORMS_CUSTOM][ColumnStringDeclarations.SAVEDFORM];
                    var formIds = _tables[TableStringDeclarations.TB_PRFORMS_CUSTOM][ColumnStringDeclarations.SAVEDFORM].ToSafeString().Split(',');
                    if (formIds.Length == 2)
                    {
                        decimal? formId = formIds[0].SafeConvert<decimal>();
                        decimal? sequence = formIds[1].SafeConvert<decimal>();
                        // The text is fetched by form id alone; the sequence is used only later,
                        // to pick the stored signatures.
                        var customFormRow = _activityLogService.GetFormText(formId);
                        if (customFormRow != null)
                        {
                            _model.FormText = customFormRow[StringDeclarations.TEXT].ToSafeString();
                            Dictionary<string, string> tabs = new Dictionary<string, string>();
                            Dictionary<string, string> tempStorage = new Dictionary<string, string>();
                            Dictionary<string, string> tabTag = new Dictionary<string, string>();
                            HashSet<string> customFormData = new HashSet<string>();
                            // Fills four collections from the text: tab ids to headers, patient
                            // placeholders to values, custom-form keys to query, and tab tags to
                            // strip.
                            ParseToGetTab(_model.FormText, ref tabs, ref tempStorage, ref customFormData, ref tabTag);
                            // The start and end tab markers are added so the removal below strips
                            // them along with the per-tab tags.
                            tabTag.Add(StringDeclarations.TabStartTag, StringDeclarations.TabStartTag);
                            tabTag.Add(StringDeclarations.TabEndTag, StringDeclarations.TabEndTag);
                            // Tabs must exist before SetSignature runs, because stored signatures
                            // are matched to tabs by SignatureId.
                            ShowTabs(tabs);
                            InsertPatientDetails(tempStorage);
                            Dictionary<string, string> response = null;
                            // Custom-form answers are substituted only when the service returns a
                            // dictionary; null leaves those placeholders as they are.
                            if ((response = _activityLogService.GetCustomFormResult(_prid, customFormData)) != null)
                            {
                                InsertCustomResultIntoForm(response);
                            }
                            _model.FormText = SignatureHelpers.RemoveTabTags(tabTag, _model.FormText);
                        }
                        else
                        {
                            _model.FormText = string.Empty;
                        }
                        // Loads the strokes and signatory details stored for this form id and
                        // sequence into the matching tabs.
                        SetSignature(formId, sequence);
                        _model.IsDeleteEnabled = true;
                        if (_model.SignatureTab != null && _model.SignatureTab.Count > 0)
                        {
                            // Save follows the first tab's enabled state, which SetSignature has
                            // just taken from the stored record.
                            _model.IsSaveEnabled = _model.SignatureTab[0].IsTabItemEnabled;
                        }
                    }
                    else
                    {
                        // A key that is not two parts, such as an empty selection, resets the
                        // screen only if no template is selected. The tab contents are cleared
                        // either way.
                        if (String.IsNullOrWhiteSpace(_tables[TableStringDeclarations.TB_PRFORMS_CUSTOM][ColumnStringDeclarations.BLANKFORM].ToSafeString()))
                        {
                            SetToOrigin();
                        }
                        ClearFormCommand();
                    }
                }
                else
                {
                    // Finds the lookup item matching the previous key and selects it again. Its
                    // setter writes SAVEDFORM back to the PRVSAVEDFORM value, so the next
                    // comparison sees them equal.
                    var val = _model.Lookups[ColumnStringDeclarations.SAVEDFORM].Cast<LookupValue>().Where(l => l.Value.Compare(_tables[TableStringDeclarations.TB_PRFORMS_CUSTOM][ColumnStringDeclarations.PRVSAVEDFORM])).FirstOrDefault();
                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.TB_PRFORMS_CUSTOM).SetValue(PropertyStringDeclarations.SAVEDFORMVALUE, val);
                }
            }
        }

        /// <summary>
        /// Set to original
        /// </summary>
        private void SetToOrigin()
        {
            // Returns the screen to its empty state: no text, Delete and Save off, and no tabs.
            _model.FormText = string.Empty;
            _model.IsDeleteEnabled = false;
            _model.IsSaveEnabled = false;
            RemoveSignatureTab();
        }

        /// <summary>
        /// Validate on save
        /// </summary>
        /// <returns>is to validate on save</returns>
        private bool ValidateOnSave()
        {
            // Returns true when nothing is pending or when the user answers Yes to go on. It
            // returns false only on No with changes pending.
            bool returnType = true;
            bool btnEnabled = false;
            // Check if there any changes in signature form dialog to show a confirmation dialog before terminate.

            for (int a = 0; a < _model.SignatureTab.Count; a++)
            {
                // Stops at the first changed tab and marks a signature as pending on the model.
                // The flag is not reset here when nothing has changed.
                if (_model.SignatureTab[a].IsTabSignatureChanged)
                {
                    btnEnabled = true;
                    _model.IsSignaturePending = btnEnabled;
                    break;
                }
            }
            if (btnEnabled && (_messageBoxService.ShowYesNo(StringDeclarations.UnSavedSignatureTitle, MessageDeclarations.UnSavedSignatureMessage, CustomDialogIcon.Question, StringDeclarations.Yes, StringDeclarations.No) == CustomDialogResult.No))
            {
                returnType = false;
            }
            return returnType;
        }

        /// <summary>
        /// Validate fields to be filled
        /// </summary>
        /// <returns>true if required fields are missing else false</returns>
        private bool validateTextFields()
        {

            // Returns true when at least one required field is missing, which callers treat as "do
            // not save".
            bool returnType = false;
            List<string> arTextFields = new List<string>();
            ObservableCollection<SignatureTabItem> signatureTab = _model.SignatureTab;
            String strMessage = "";
            decimal formId;
            string onFilterProp = "1";

            // The form id comes from the template currently loaded (PRVBLANKFORM) or, failing
            // that, from the first part of the saved-form key. For example, "12,3" gives 12.
            if (String.IsNullOrWhiteSpace(_tables[TableStringDeclarations.TB_PRFORMS_CUSTOM][ColumnStringDeclarations.PRVBLANKFORM].ToSafeString()))
            {
                var formIdsequence = _tables[TableStringDeclarations.TB_PRFORMS_CUSTOM][ColumnStringDeclarations.SAVEDFORM].ToSafeString().Split(',');
                formId = formIdsequence[0].SafeConvert<decimal>();
            }
            else
            {
                formId = _tables[TableStringDeclarations.TB_PRFORMS_CUSTOM][ColumnStringDeclarations.PRVBLANKFORM].SafeConvert<decimal>();
            }

            // The FORMS lookup entry for that id decides, through its FilterValue, whether
            // signatory fields are mandatory.
            var validation = _model.Lookups[LookupStringDeclarations.FORMS].Where(l => (l as LookupValue).Value.ToSafeString() == formId.ToSafeString()).FirstOrDefault();

            if ((validation as LookupValue).FilterValue.ToSafeString() == onFilterProp)
            {
                // Only tabs with changes are checked. Each missing field adds one line prefixed
                // with the tab header. For example, a tab "Patient" missing a phone number adds "
                // Patient Phone number Required \n".
                for (int i = 0; i < signatureTab.Count; i++)
                {
                    if (signatureTab[i].IsTabSignatureChanged)
                    {
                        if (String.IsNullOrWhiteSpace(signatureTab[i].NameOfSignatory))
                        {
                            arTextFields.Add("Name of signatory");

                        }
                        if (String.IsNullOrWhiteSpace(signatureTab[i].ReasonForSigning))
                        {
                            arTextFields.Add("Reason for signing");

                        }
                        if (String.IsNullOrWhiteSpace(signatureTab[i].RelationshipToPatientOfSignatory))
                        {
                            arTextFields.Add("Relationship to patient");

                        }
                        if (String.IsNullOrWhiteSpace(signatureTab[i].PhoneNumberOfSignatory))
                        {
                            arTextFields.Add("Phone number");

                        }
                        foreach (var message in arTextFields)
                        {
                            strMessage = strMessage + " " + signatureTab[i].Header + " " + message + " " + "Required " + "\n";

                        }
                        // Emptied after each tab so one tab's missing fields are not reported
                        // again under the next tab's header.
                        arTextFields.Clear();
                    }

                }
            }
            // An empty message means every checked field was filled, or the form needs no details.
            // The pending flag on the chart details is then cleared.
            if (String.IsNullOrWhiteSpace(strMessage) || strMessage.Length < 1)
            {
                _chartDetails.isSignaturePending = false;
                returnType = false;
            }
            else
            {
                // Missing fields set the pending flag on the shared chart details and show all the
                // lines in one message box.
                _chartDetails.isSignaturePending = true;
                returnType = true;
                _messageBoxService.ShowMessage(strMessage);
            }
            return returnType;
        }

        /// <summary>
        /// Event triggered when property changed for template form
        /// </summary>
        /// <param name="source">source</param>
        /// <param name="args">args</param>
        private void OnTemplateFormPropertyChanged(object source, PropertyChangedEventArgs args)
        {
            // Same guard as for saved forms: it acts only when BLANKFORM differs from the
            // remembered PRVBLANKFORM.
            if (_tables[TableStringDeclarations.TB_PRFORMS_CUSTOM][ColumnStringDeclarations.BLANKFORM].ToSafeString() != _tables[TableStringDeclarations.TB_PRFORMS_CUSTOM][ColumnStringDeclarations.PRVBLANKFORM].ToSafeString())
            {
                if (ValidateOnSave())
                {
                    _tables[TableStringDeclarations.TB_PRFORMS_CUSTOM][ColumnStringDeclarations.PRVBLANKFORM] = _tables[TableStringDeclarations.TB_PRFORMS_CUSTOM][ColumnStringDeclarations.BLANKFORM];
                    // A template was chosen. Only Save stays on, because a new form has no stored
                    // signatures to clear, delete or lock yet.
                    if (!String.IsNullOrWhiteSpace(_tables[TableStringDeclarations.TB_PRFORMS_CUSTOM][ColumnStringDeclarations.BLANKFORM].ToSafeString()))
                    {
                        _model.IsClearEnabled = false;
                        _model.IsDeleteEnabled = false;
                        _model.IsLockEnabled = false;
                        _model.IsSaveFormEnabled = false;
                        _model.IsSaveEnabled = true;
                        decimal? formId = _tables[TableStringDeclarations.TB_PRFORMS_CUSTOM][ColumnStringDeclarations.BLANKFORM].SafeConvert<decimal>();
                        var customFormRow = _activityLogService.GetFormText(formId);
                        if (customFormRow != null)
                        {
                            _model.FormText = customFormRow[StringDeclarations.TEXT].ToSafeString();
                            Dictionary<string, string> tabs = new Dictionary<string, string>();
                            Dictionary<string, string> tempStorage = new Dictionary<string, string>();
                            Dictionary<string, string> tabTag = new Dictionary<string, string>();
                            HashSet<string> customFormData = new HashSet<string>();
                            // Old tabs are removed before parsing. ShowTabs removes them again
                            // before adding the template's tabs, which start empty since
                            // SetSignature is not called.
                            RemoveSignatureTab();
                            ParseToGetTab(_model.FormText, ref tabs, ref tempStorage, ref customFormData, ref tabTag);
                            tabTag.Add(StringDeclarations.TabStartTag, StringDeclarations.TabStartTag);
                            tabTag.Add(StringDeclarations.TabEndTag, StringDeclarations.TabEndTag);
                            ShowTabs(tabs);
                            InsertPatientDetails(tempStorage);
                            Dictionary<string, string> response = null;
                            if ((response = _activityLogService.GetCustomFormResult(_prid, customFormData)) != null)
                            {
                                InsertCustomResultIntoForm(response);
                            }
                            _model.FormText = SignatureHelpers.RemoveTabTags(tabTag, _model.FormText);
                        }
                        else
                        {
                            _model.FormText = string.Empty;
                        }
                    }
                    else
                    {
                        _model.IsClearEnabled = false;
                        _model.IsDeleteEnabled = false;
                        _model.IsLockEnabled = false;
                        _model.IsSaveFormEnabled = true;
                        _model.IsSaveEnabled = false;
                        _model.FormText = string.Empty;
                        RemoveSignatureTab();
                    }
                    // Clearing the saved-form combo empties SAVEDFORM, so a template and a saved
                    // form are never both selected. SaveFormCommand then takes the new-form path.
                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.TB_PRFORMS_CUSTOM).SetValue<LookupValue>(PropertyStringDeclarations.SAVEDFORMVALUE, null);
                }
                else
                {
                    // Selects the previous template again. The setter writes PRVBLANKFORM back
                    // into BLANKFORM, so the change handler finds the two equal.
                    var val = _model.Lookups[LookupStringDeclarations.FORMS].Cast<LookupValue>().Where(l => l.Value.Compare(_tables[TableStringDeclarations.TB_PRFORMS_CUSTOM][ColumnStringDeclarations.PRVBLANKFORM])).FirstOrDefault();
                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.TB_PRFORMS_CUSTOM).SetValue(PropertyStringDeclarations.FORMSVALUE, val);
                }
            }
        }

        /// <summary>
        /// show tabs and add to tabcollection
        /// </summary>
        /// <param name="tabCollection">dictionary of tabs</param>
        private void ShowTabs(Dictionary<string, string> tabCollection)
        {
            // Each entry becomes one enabled tab: the key is converted to the SignatureId and the
            // value becomes the header. Every tab starts with its own empty StrokeCollection.
            RemoveSignatureTab();
            if (tabCollection.Count > 0)
            {
                foreach (string key in tabCollection.Keys)
                {
                    var signatureTab = new SignatureTabItem();
                    signatureTab.Header = tabCollection[key].ToSafeString();
                    signatureTab.Signature = new StrokeCollection();
                    signatureTab.SignatureId = key.SafeConvert<decimal>();
                    signatureTab.IsTabItemEnabled = true;
                    _model.AddSignatureTab(signatureTab);
                }
            }
        }

        /// <summary>
        /// Replaces the patient detail variables in factsheet by original value
        /// In this form "#DEMOG03#" will be replaced originally as the patient name
        /// </summary>
        /// <param name="patientInfo">List containing all variables and their replacement value</param>
        private void InsertPatientDetails(Dictionary<string, string> patientInfo)
        {
            // Plain string replacement of every occurrence of each key, in dictionary order. Blank
            // keys are skipped because String.Replace throws on an empty old value.
            if (patientInfo != null)
            {
                foreach (string key in patientInfo.Keys)
                {
                    if (!String.IsNullOrWhiteSpace(key.ToSafeString()))
                    {
                        _model.FormText = _model.FormText.Replace(key.ToSafeString(), patientInfo[key].ToSafeString());
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the custom form variables in factsheet by original value
        /// In this form "#CUSTOM_37##67#" will be replaced originally as the patient name
        /// </summary>
        /// <param name="customResult">dictionary containing custom variables and their replacement value</param>
        private void InsertCustomResultIntoForm(Dictionary<string, string> customResult)
        {
            // Same replacement scheme as InsertPatientDetails, applied to the custom-form answers;
            // a null dictionary leaves the text unchanged.
            if (customResult != null)
            {
                foreach (string key in customResult.Keys)
                {
                    if (!String.IsNullOrWhiteSpace(key.ToSafeString()))
                    {
                        _model.FormText = _model.FormText.Replace(key.ToSafeString(), customResult[key].ToSafeString());
                    }
                }
            }
        }

        /// <summary>
        /// Clear Tab Tags from the text
        /// </summary>
        /// <param name="tabTags"> dictionary containing tab start and end tags</param>
        private void RemoveTabTags(Dictionary<string, string> tabTags)
        {
            // Removes every occurrence of each tag key from the form text; blank keys are skipped
            // for the same String.Replace reason.
            if (tabTags.Count > 0)
            {
                foreach (string key in tabTags.Keys)
                {
                    if (!String.IsNullOrWhiteSpace(key.ToSafeString()))
                    {
                        _model.FormText = _model.FormText.Replace(key.ToSafeString(), String.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Parse the formatted text to get tab data
        /// </summary>
        /// <param name="formText"> Form text that contains data with variables</param>
        /// <param name="tabs"> Contains tab header and ids</param>
        /// <param name="patientDetails"> Contains Patient detail Variables and the sql representing it e.g. {DATE01}=CONDITIONDATE</param>
        /// <param name="customFormData"> To query for custom form responses of patient.</param>
        /// <param name="tabTag"> Tab tags found in the text</param>
        private void ParseToGetTab(string formText, ref Dictionary<string, string> tabs, ref Dictionary<string, string> patientDetails, ref HashSet<string> customFormData, ref Dictionary<string, string> tabTag)
        {
            // The helper fills all four collections from the text. The patient record is fetched
            // only when placeholders were found, and it is fetched by the chart's PTID.
            SignatureHelpers.ParseToGetTab(formText, ref tabs, ref patientDetails, ref customFormData, ref tabTag);
            if (patientDetails.Count > 0)
            {
                var row = _activityLogService.GetPatientDetails(_chartDetails.PTID);
                List<string> patientDetailKeys = new List<string>();
                foreach (KeyValuePair<string, string> pair in patientDetails)
                {
                    patientDetailKeys.Add(pair.Key.ToString());
                }
                // The helper receives the patient row, the dictionary and a separate list of its
                // keys, and writes the values for those keys into patientDetails.
                SignatureHelpers.AddInPatientDetails(patientDetails, row, patientDetailKeys);
            }
        }

        /// <summary>
        /// Remove Tabs
        /// </summary>
        private void RemoveSignatureTab()
        {
            // Clears the existing collection in place, so views bound to SignatureTab see the
            // removal.
            if (_model.SignatureTab != null)
            {
                _model.SignatureTab.Clear();
            }
        }

        /// <summary>
        /// Set stored signature for the form
        /// </summary>
        /// <param name="formid">Form ID</param>
        /// <param name="sequence">sequence</param>
        private void SetSignature(decimal? formid, decimal? sequence)
        {
            // Every tab is reset first, so tabs with no stored signature end up empty with a null
            // row id rather than keeping data from the last form.
            ClearFormCommand();
            _nonPdfSignature = _activityLogService.GetNonPdfSignatures(_prid, formid, sequence);
            for (int a = 0; a < _model.SignatureTab.Count; a++)
            {
                // Matches by SignatureId and takes the first match, so if several stored records
                // share an id, only the first is shown.
                var signature = _nonPdfSignature.Where(l => l.SignatureId == _model.SignatureTab[a].SignatureId).FirstOrDefault();
                if (signature != null)
                {
                    // The stored stroke collection replaces the tab's collection. The enabled
                    // state comes from the stored record, so a tab may open read-only.
                    _model.SignatureTab[a].Signature = signature.SignatureStrokes;
                    _model.SignatureTab[a].IsTabSignatureChanged = false;
                    _model.SignatureTab[a].SignatureRowId = signature.SignatureRowId;
                    _model.SignatureTab[a].IsTabItemEnabled = signature.IsEnabled;
                    _model.SignatureTab[a].NameOfSignatory = signature.NameOfSignatory;
                    _model.SignatureTab[a].ReasonForSigning = signature.ReasonForSigning;
                    _model.SignatureTab[a].RelationshipToPatientOfSignatory = signature.RelationshipToPatientOfSignatory;
                    _model.SignatureTab[a].PhoneNumberOfSignatory = signature.PhoneNumberOfSignatory;
                }
            }
        }

        /// <summary>
        /// Register tables for binding
        /// </summary>
        private void RegisterTables()
        {
            //register tables
            _tables.ForEach(t => _model.Tables.AddTableProperty(t.Key, t.Value));
        }

        /// <summary>
        /// Add lookups property for combobox
        /// </summary>
        private void AddComboBoxProperty()
        {
            // The template combo is bound to the FORMS lookup and the BLANKFORM column. The
            // saved-form combo is bound to the SAVEDFORM lookup and column, and clearing either
            // writes null.
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.TB_PRFORMS_CUSTOM, PropertyStringDeclarations.FORMSVALUE, LookupStringDeclarations.FORMS, ColumnStringDeclarations.BLANKFORM, null);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.TB_PRFORMS_CUSTOM, PropertyStringDeclarations.SAVEDFORMVALUE, ColumnStringDeclarations.SAVEDFORM, ColumnStringDeclarations.SAVEDFORM, null);
        }

        /// <summary>
        /// Add Property for combo box for bind with lookup
        /// </summary>
        /// <param name="tables"></param>
        /// <param name="tableName"></param>
        /// <param name="propertyName"></param>
        /// <param name="lookupType"></param>
        /// <param name="lookupForProperty"></param>
        /// <param name="nullValue"></param>
        private void AddPropertyForComboBox(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty, object nullValue)
        {
            // Both names are upper-cased before use, and the same upper-cased names index _tables
            // and _model.Lookups, so they must match the keys stored there.
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();

            // The table property is matched by exact name on the dynamic model. Its getter returns
            // the DynamicModel that the combo property is added to.
            var tableDefinition = tables.Properties.Where(p => p.Name == tableName).FirstOrDefault();
            var table = tableDefinition.Getter(tables) as DynamicModel;

            // The getter selects the first lookup item whose Value equals the current column
            // value, so the combo always mirrors the column.
            table.Property(propertyName, typeof(LookupValue), () => _model.Lookups[lookupType].FirstOrDefault(l => (l as LookupValue).Value.Compare(_tables[tableName][lookupForProperty])), s =>
            {
                // The setter writes the item's Value, or nullValue when cleared, and raises change
                // notices for both the combo property and the column so every binding refreshes.
                _tables[tableName][lookupForProperty] = s != null ? (s as LookupValue).Value : nullValue;
                table.RaisePropertyChangedEvent(propertyName);
                table.RaisePropertyChangedEvent(lookupForProperty);
            });
        }
    }
}
