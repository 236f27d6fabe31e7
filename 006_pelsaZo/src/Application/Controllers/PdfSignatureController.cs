/*
 * Lets a user start or reopen a PDF signature form for a chart and save it. The
 * TB_PRFORM_CUSTOM_PDF row acts as a selector: picking a blank form or a saved one writes the
 * matching column, and weak listeners on those columns build a new PR_FORMS_CUSTOM_PDF row and
 * swap it into the view. _isStoredCopy is set at each swap and decides whether SaveFormCommand
 * updates or inserts. The saved-form lookup is reloaded after every save so the new copy can be
 * picked. AttachModel must run before any other member, because it sets _model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services.Interfaces;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// The PDF forms of the signature page: a blank form (TB_PRFORM_CUSTOM_PDF) starts a new copy
    /// of it for the chart with the next SEQ; a saved (locked) copy is opened again. The signed
    /// page image is kept in PR_FORMS_CUSTOM_PDF (IMAGE, IMAGEDATA); Save writes the copy.
    /// </summary>
    public class PdfSignatureController : Controller
    {
        /// <summary>
        /// Names of the two combo properties and their two lookups, as the view binds them.
        /// </summary>
        private const string BlankFormValue = "BLANKFORMVALUE";
        private const string SavedFormValue = "SAVEDFORMVALUE";
        private const string BlankForms = "PDFBLANKFORMS";
        private const string SavedForms = "PDFSAVEDFORMS";
        private readonly IActivityLogService _activityLogService;
        private readonly ILookupService _lookupService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly ChartDetails _chartDetails;
        private readonly Func<ProgressBarController> _loadProgressBarController;
        private readonly IMessenger _messenger;
        private PdfSignatureViewModel _model;
        /// <summary>
        /// True when the shown copy came from storage or has been saved once; it chooses update
        /// over insert.
        /// </summary>
        private bool _isStoredCopy;

        public PdfSignatureController(IActivityLogService activityLogService, ILookupService lookupService, IMessageBoxService messageBoxService,
            ChartDetails chartDetails, Func<ProgressBarController> loadProgressBarController, IMessenger messenger)
        {
            _activityLogService = activityLogService;
            _lookupService = lookupService;
            _messageBoxService = messageBoxService;
            _chartDetails = chartDetails;
            _loadProgressBarController = loadProgressBarController;
            _messenger = messenger;
        }

        public void AttachModel(PdfSignatureViewModel model)
        {
            _model = model;
            _model.ChartModel = OptiMobileContext.Current.GetChartModel(_chartDetails.PRID);
            // The selector row is requested with null; only its BLANKFORM and SAVEDFORM columns
            // are used here.
            Tables[TableStringDeclarations.TB_PRFORM_CUSTOM_PDF] = _activityLogService.GetEditableCustomPdfForm(null);
            // Until a form is chosen, the copy has no FORM_ID, and SaveFormCommand refuses to save
            // it.
            Tables[TableStringDeclarations.PR_FORMS_CUSTOM_PDF] = NewCopy(null, null);
            // Forms whose HIDDEN is 1 are left out; IFNULL lets a null HIDDEN count as shown.
            Lookups[BlankForms] = new ObservableCollection<object>(_lookupService.GetLookupFromQuery("SELECT NAME, ID FROM TB_PRFORM_CUSTOM_PDF WHERE IFNULL(HIDDEN, 0) <> 1 ORDER BY NAME"));
            Lookups[SavedForms] = new ObservableCollection<object>(_activityLogService.GetSavedPdfFormLookup(_chartDetails.PRID));
            Tables.ForEach(t => _model.Tables.AddTableProperty(t.Key, t.Value));
            Lookups.ForEach(t => _model.Lookups.AddLookupsProperty(t.Key, t.Value));

            var formTable = _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.TB_PRFORM_CUSTOM_PDF);
            // Each combo property translates between the lookup entry shown and the raw value in
            // its column; clearing the combo writes null.
            formTable.Property(BlankFormValue, typeof(LookupValue),
                () => Lookups[BlankForms].FirstOrDefault(l => (l as LookupValue).Value.Compare(Tables[TableStringDeclarations.TB_PRFORM_CUSTOM_PDF][ColumnStringDeclarations.BLANKFORM])),
                s => Tables[TableStringDeclarations.TB_PRFORM_CUSTOM_PDF][ColumnStringDeclarations.BLANKFORM] = (s as LookupValue)?.Value);
            formTable.Property(SavedFormValue, typeof(LookupValue),
                () => Lookups[SavedForms].FirstOrDefault(l => (l as LookupValue).Value.Compare(Tables[TableStringDeclarations.TB_PRFORM_CUSTOM_PDF][ColumnStringDeclarations.SAVEDFORM])),
                s => Tables[TableStringDeclarations.TB_PRFORM_CUSTOM_PDF][ColumnStringDeclarations.SAVEDFORM] = (s as LookupValue)?.Value);

            // Each listener watches one column of the selector row, so choosing in either combo
            // replaces the shown copy.
            AddWeakEventListener(Tables[TableStringDeclarations.TB_PRFORM_CUSTOM_PDF], OnBlankFormChanged, ColumnStringDeclarations.BLANKFORM);
            AddWeakEventListener(Tables[TableStringDeclarations.TB_PRFORM_CUSTOM_PDF], OnSavedFormChanged, ColumnStringDeclarations.SAVEDFORM);
            _model.SaveFormCommand = new RelayCommand<PdfSignatureViewModel>(o => SaveFormCommand());
        }

        /// <summary>
        /// A copy of the form for the chart, with the form's page image when a form is given.
        /// </summary>
        private TableRow NewCopy(decimal? formId, decimal? sequence)
        {
            // Starts from an empty row with every column of PR_FORMS_CUSTOM_PDF, then fills in the
            // chart, form and sequence.
            var copy = DataContext.Current.Query(TableStringDeclarations.PR_FORMS_CUSTOM_PDF).SelectAllColumns().EmptyRow();
            copy[ColumnStringDeclarations.PRID] = _chartDetails.PRID;
            copy[ColumnStringDeclarations.FORM_ID] = formId;
            copy[ColumnStringDeclarations.SEQ] = sequence;
            // A new copy starts unlocked.
            copy["LOCKFORM"] = 0;
            return copy;
        }

        private void Show(TableRow copy, bool isStoredCopy)
        {
            _isStoredCopy = isStoredCopy;
            // Both the dictionary and the view model are updated, so later reads and the bound
            // view see the same row.
            Tables[TableStringDeclarations.PR_FORMS_CUSTOM_PDF] = copy;
            _model.Tables.SetValue(TableStringDeclarations.PR_FORMS_CUSTOM_PDF, copy);
            // A newly shown copy starts with no pending signature change.
            _model.IsPdfSignatureChanged = false;
        }

        private void OnBlankFormChanged(object sender, PropertyChangedEventArgs args)
        {
            // Clearing the blank-form combo gives null, which leaves the shown copy as it is.
            var formId = Tables[TableStringDeclarations.TB_PRFORM_CUSTOM_PDF][ColumnStringDeclarations.BLANKFORM].SafeConvert<decimal?>();
            if (formId.HasValue)
            {
                // A copy started from a blank form is never marked as stored, so its first save
                // inserts.
                Show(NewCopy(formId, _activityLogService.GetPdfSignatureFormSequence(_chartDetails.PRID, formId)), false);
            }
        }

        /// <summary>
        /// A saved form's value is "FORM_ID,SEQ".
        /// </summary>
        private void OnSavedFormChanged(object sender, PropertyChangedEventArgs args)
        {
            // Example: "12,3" opens form 12, sequence 3.
            var parts = Tables[TableStringDeclarations.TB_PRFORM_CUSTOM_PDF][ColumnStringDeclarations.SAVEDFORM].ToSafeString().Split(',');
            // Any other shape is ignored, including an empty value after the combo is cleared.
            if (parts.Length != 2)
            {
                return;
            }
            decimal formId = parts[0].SafeConvert<decimal>();
            decimal sequence = parts[1].SafeConvert<decimal>();
            var stored = _activityLogService.GetPdfSignature(_chartDetails.PRID, formId, sequence);
            var copy = NewCopy(formId, sequence);
            // With no stored signature the copy stays blank and unlocked, and it will be inserted
            // on save.
            if (stored != null)
            {
                copy["IMAGE"] = stored.Signature;
                copy["IMAGEDATA"] = stored.SavedSignature;
                // A stored signature that is not enabled is shown locked.
                copy["LOCKFORM"] = stored.IsEnabled ? 0 : 1;
                copy["DT"] = stored.SignatureDate;
            }
            // The loaded values become the baseline, so the row does not appear edited.
            copy.AcceptChanges();
            Show(copy, stored != null);
        }

        /// <summary>
        /// A copy without a form is not saved; a stored copy is updated, a new one inserted.
        /// </summary>
        private void SaveFormCommand()
        {
            var copy = Tables[TableStringDeclarations.PR_FORMS_CUSTOM_PDF];
            if (copy[ColumnStringDeclarations.FORM_ID] == null)
            {
                // This covers the starting copy built in AttachModel, which has no form.
                _messageBoxService.ShowOk(StringDeclarations.Information, "Please select a form.", CustomDialogIcon.Information);
                return;
            }
            // Each save stamps the current time.
            copy["DT"] = DateTime.Now;
            if (_isStoredCopy)
            {
                _activityLogService.UpdatePdfSignature(copy);
            }
            else
            {
                _activityLogService.SavePdfSignature(copy);
                // After the first insert, later saves of the same copy update it.
                _isStoredCopy = true;
            }
            copy.AcceptChanges();
            _model.IsPdfSignatureChanged = false;
            Lookups[SavedForms] = new ObservableCollection<object>(_activityLogService.GetSavedPdfFormLookup(_chartDetails.PRID));
            // Replacing the lookup in the view model makes the newly saved copy selectable.
            _model.Lookups.SetValue(SavedForms, Lookups[SavedForms]);
        }
    }
}
