/*
 * Backs the dialog that adds or edits one insurance row for a chart. The constructor loads the
 * billing-priority lookup and gets an editable PT_BILLING row from the billing service. It stamps
 * the chart and patient keys on that row, publishes the row to the view model and adds a combo
 * property that maps the PRIORITY column to a lookup entry. Save checks that a company is filled
 * in and writes the row through the service; Cancel asks before rolling edits back. ShowWindow
 * sets the caller's title and opens the dialog modally.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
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
    /// Edits one insurance of the chart (a PT_BILLING row) in a dialog opened from the billing
    /// page: company, insured, group, priority and whether it is active. OK saves the row.
    /// </summary>
    public class PatientBillingDetailsController : Controller
    {
        private const string SqlPtBillingId = "SQL_PT_BILLING_ID";
        private const string PriorityColumn = "PRIORITY";
        /// <summary>
        /// The name of the combo box property added on the PT_BILLING dynamic model; it reads and
        /// writes PRIORITY.
        /// </summary>
        private const string BillingPriorityValue = "BILLINGPRIORITYVALUE";

        private readonly BillingInformationViewModel _billingInformationViewModel;
        private readonly PatientBillingDetailsViewModel _model;
        private readonly PatientBillingDetails _patientBillingDetails;
        private readonly IBillingInformationService _billingInformationService;
        private readonly ILookupService _lookupService;
        private readonly IMessageBoxService _messageBoxService;

        public PatientBillingDetailsController(BillingInformationViewModel billingInformationViewModel, PatientBillingDetailsViewModel model,
            PatientBillingDetails patientBillingDetails, IBillingInformationService billingInformationService, ILookupService lookupService,
            IMessageBoxService messageBoxService)
        {
            _billingInformationViewModel = billingInformationViewModel;
            _model = model;
            _patientBillingDetails = patientBillingDetails;
            _billingInformationService = billingInformationService;
            _lookupService = lookupService;
            _messageBoxService = messageBoxService;
            // The dialog is fully wired by the time construction finishes.
            AttachModel();
        }

        /// <summary>
        /// A new insurance starts from an empty row of the chart; an existing one is read by its
        /// SQL_PT_BILLING_ID.
        /// </summary>
        private void AttachModel()
        {
            Lookups[LookupStringDeclarations.BILLINGPRIORITY] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.BILLINGPRIORITY));
            // The cast gives both branches the type decimal?, so that null can stand for a new
            // record.
            var billing = _billingInformationService.GetEditableBillingDetails(_patientBillingDetails.IsNewBillingRecord ? (decimal?)null : _patientBillingDetails.BillingId);
            billing[ColumnStringDeclarations.PRID] = _patientBillingDetails.PatientRecordId;
            billing[ColumnStringDeclarations.PTID] = _patientBillingDetails.PatientId;
            // Accepted so that the stamped keys are not edits, which lets Cancel on an untouched
            // row close without asking.
            billing.AcceptChanges();
            Tables[TableStringDeclarations.PT_BILLING] = billing;

            Tables.ForEach(t => _model.Tables.AddTableProperty(t.Key, t.Value));
            Lookups.ForEach(t => _model.Lookups.AddLookupsProperty(t.Key, t.Value));
            // The dialog reuses the billing page's chart model.
            _model.ChartModel = _billingInformationViewModel.ChartModel;

            var table = _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PT_BILLING);
            // The getter returns the priority entry whose Value matches PRIORITY, or null if none
            // does. Picking an entry stores its Value in PRIORITY, and clearing the selection
            // stores null.
            table.Property(BillingPriorityValue, typeof(LookupValue),
                () => Lookups[LookupStringDeclarations.BILLINGPRIORITY].FirstOrDefault(l => (l as LookupValue).Value.Compare(billing[PriorityColumn])),
                s =>
                {
                    billing[PriorityColumn] = s != null ? (s as LookupValue).Value : null;
                    // Both names are raised so that the combo box and any binding on PRIORITY
                    // refresh.
                    table.RaisePropertyChangedEvent(BillingPriorityValue);
                    table.RaisePropertyChangedEvent(PriorityColumn);
                });

            _model.SaveCommand = new RelayCommand<PatientBillingDetailsViewModel>(o => SaveCommand());
            _model.CancelCommand = new RelayCommand<PatientBillingDetailsViewModel>(o => CancelCommand());
        }

        /// <summary>
        /// An insurance without a company is not saved.
        /// </summary>
        private void SaveCommand()
        {
            var billing = Tables[TableStringDeclarations.PT_BILLING];
            // A null, empty or whitespace company blocks the save and keeps the dialog open.
            if (string.IsNullOrWhiteSpace(billing["COMPANY"].ToSafeString()))
            {
                _messageBoxService.ShowOk(StringDeclarations.Information, "Please enter the insurance company.", CustomDialogIcon.Warning);
                return;
            }
            // SQL_PT_BILLING_ID is passed as both key arguments.
            _billingInformationService.SavePatientDetails(billing, SqlPtBillingId, TableStringDeclarations.PT_BILLING, SqlPtBillingId);
            _model.Close();
        }

        private void CancelCommand()
        {
            // Only an edited row asks for confirmation; otherwise the dialog closes directly.
            if (Tables[TableStringDeclarations.PT_BILLING].RowState == TableRowState.Updated)
            {
                if (_messageBoxService.ShowYesNo(StringDeclarations.Confirmation, MessageDeclarations.WindowCancel, CustomDialogIcon.Information,
                        StringDeclarations.Yes, StringDeclarations.No) != CustomDialogResult.Yes)
                {
                    // Any answer other than Yes keeps the dialog open and its edits in place.
                    return;
                }
                // Rolls the row back to its last accepted values before closing.
                Tables[TableStringDeclarations.PT_BILLING].RejectChanges();
            }
            _model.Close();
        }

        public bool? ShowWindow(string title, IView parentWindow)
        {
            _model.DisplayTitle = title;
            // The dialog's nullable result is returned unchanged, so null can reach the caller.
            return _model.ShowDialog(parentWindow);
        }
    }
}
