/*
 * Loads, edits and deletes the billing signature row for the current chart, keyed by the chart's
 * PRID, through a bound view model. AttachModel must be called first: it fills both lookup lists,
 * copies the stored row into the selections and reason text, wires the save and clear commands and
 * subscribes to the model's property changes. OnChangeProperty sets the source and reason
 * visibility flags, which CanSaveCommand uses to decide what input is required and SaveCommand
 * uses to decide which values are written. Save and clear both act on the single row object kept
 * in _signature.
 */
using System.Collections.ObjectModel;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using System;

namespace pelsaZo.Application.Controllers
{
    public class BillingSignaturesController : Controller
    {
        private readonly ChartDetails _chartDetails;
        private readonly ILookupService _lookupService;
        private readonly IChartService _chartService;
        /// <summary>
        /// Null until AttachModel runs, so the handlers and commands depend on AttachModel having
        /// been called.
        /// </summary>
        private BillingSignaturesViewModel _model;
        /// <summary>
        /// The row read once in AttachModel; save writes back into it and clear deletes it, so both
        /// commands share the same record.
        /// </summary>
        private TableRow _signature;

        public BillingSignaturesController(ILookupService lookupService, IChartService chartService, ChartDetails chartDetails)
        {
            _chartDetails = chartDetails;
            _lookupService = lookupService;
            _chartService = chartService;
        }

        /// <summary>
        /// Set up event handlers and binding.
        /// </summary>
        /// <param name="model">BillingSignaturesViewModel.</param>
        public void AttachModel(BillingSignaturesViewModel model)
        {
            _model = model;

            _model.SignatureAuthorization = new ObservableCollection<LookupValue>(_lookupService.GetLookupFor(LookupStringDeclarations.BILLINGSIGAUTHORIZATION));
            _model.SignatureSource = new ObservableCollection<LookupValue>(_lookupService.GetLookupFor(LookupStringDeclarations.BILLINGSIGSOURCE));

            _signature = _chartService.GetTableRow(TableStringDeclarations.PR_SIGNATURES_BILLING, new System.Collections.Generic.Dictionary<string, object>() { { ColumnStringDeclarations.PRID, _chartDetails.PRID } });
            // A stored value matches a lookup entry only through Compare on its Value; entries
            // with a null Value are skipped, and with no match the selection stays null.
            _model.SelectedSignatureAuthorization = _model.SignatureAuthorization.FirstOrDefault(l => l.Value != null && l.Value.Compare(_signature["SIGNATURE_AUTH"]));
            _model.SelectedSignatureSource = _model.SignatureSource.FirstOrDefault(l => l.Value != null && l.Value.Compare(_signature["SIGNATURE_SOURCE"]));
            _model.ReasonPT = _signature["UNABLE_TO_SIGN"].ToSafeString();

            _model.SaveCommand = new RelayCommand<BillingSignaturesViewModel>(SaveCommand, CanSaveCommand);
            _model.ClearCommand = new RelayCommand<BillingSignaturesViewModel>(ClearCommand, CanClearCommand);

            // The listener is registered before the manual call below, so later edits from the
            // view keep the flags in step.
            AddWeakEventListener(_model, OnChangeProperty);

            // Runs the handler once by hand so the visibility flags match the loaded selections;
            // the null sender is never read.
            OnChangeProperty(null, new System.ComponentModel.PropertyChangedEventArgs("SelectedSignatureSource"));
        }

        private void OnChangeProperty(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // Only the two selection properties affect visibility; any other property change
            // leaves the flags as they are.
            if (args.PropertyName.Equals("SelectedSignatureAuthorization", System.StringComparison.InvariantCultureIgnoreCase) ||
                args.PropertyName.Equals("SelectedSignatureSource", System.StringComparison.InvariantCultureIgnoreCase))
            {
                // Both flags are cleared first and then switched on case by case: no authorization
                // shows neither field, a non-"yes" authorization shows only the reason, "yes" with
                // source value 1 shows only the source, and "yes" with any other source value
                // shows both.
                _model.IsSourceVisible = false;
                _model.IsReasonVisible = false;
                if (_model.SelectedSignatureAuthorization != null && !_model.SelectedSignatureAuthorization.Display.Equals("yes", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    _model.IsReasonVisible = true;
                }
                if (_model.SelectedSignatureAuthorization != null && _model.SelectedSignatureAuthorization.Display.Equals("yes", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    _model.IsSourceVisible = true;
                }
                // The source Value is compared as a string, so it is the text "1" that hides the
                // reason.
                if (_model.SelectedSignatureAuthorization != null && _model.SelectedSignatureAuthorization.Display.Equals("yes", System.StringComparison.InvariantCultureIgnoreCase) && _model.SelectedSignatureSource != null && !_model.SelectedSignatureSource.Value.ToSafeString().Equals("1"))
                {
                    _model.IsReasonVisible = true;
                }
            }
        }

        /// <summary>
        /// save to sqlite.
        /// </summary>
        /// <param name="model">BillingSignaturesViewModel.</param>
        private void SaveCommand(BillingSignaturesViewModel model)
        {
            // Reads .Value with no null check; this relies on CanSaveCommand returning false
            // whenever no authorization is selected.
            _signature["SIGNATURE_AUTH"] = _model.SelectedSignatureAuthorization.Value;
            // A hidden source is stored as 0 and a hidden reason as null, so a value left in a
            // field that is now hidden is not saved.
            _signature["SIGNATURE_SOURCE"] = _model.IsSourceVisible ? _model.SelectedSignatureSource.Value : 0;
            _signature["UNABLE_TO_SIGN"] = _model.IsReasonVisible ? _model.ReasonPT : null;
            _signature["PRID"] = _chartDetails.PRID;
            _chartService.SaveTableRow(_signature, _signature.TableName, _signature.IdentityColumn, string.Empty);
        }

        /// <summary>
        /// Determines whether this instance [can save command] the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can save command] the specified model; otherwise, <c>false</c>.
        /// </returns>
        private bool CanSaveCommand(BillingSignaturesViewModel model)
        {
            // Example: authorization "no" with an empty reason gives false, because the reason is
            // visible and required; entering any reason text makes it true.
            bool canSave = _model.SelectedSignatureAuthorization != null && !string.IsNullOrEmpty(_model.SelectedSignatureAuthorization.Display);
            if (_model.IsReasonVisible && string.IsNullOrEmpty(_model.ReasonPT))
            {
                canSave = false;
            }
            if (_model.SelectedSignatureAuthorization != null && _model.SelectedSignatureAuthorization.Display.Equals("yes", System.StringComparison.InvariantCultureIgnoreCase))
            {
                // For "yes" the earlier result is overridden: saving needs a selected source with
                // display text, and also a reason whenever the reason field is visible.
                canSave = false;
                if (_model.IsSourceVisible && _model.SelectedSignatureSource != null && !string.IsNullOrEmpty(_model.SelectedSignatureSource.Display))
                {
                    canSave = true;
                }
                if (_model.IsReasonVisible && string.IsNullOrEmpty(_model.ReasonPT))
                {
                    canSave = false;
                }
            }
            return canSave;
        }

        /// <summary>
        /// clear to sqlite.
        /// </summary>
        /// <param name="model">BillingSignaturesViewModel.</param>
        private void ClearCommand(BillingSignaturesViewModel model)
        {
            // The selections and reason are reset before the stored row is removed.
            _model.SelectedSignatureAuthorization = null;
            _model.SelectedSignatureSource = null;
            _model.ReasonPT = null;
            _chartService.DeleteRow(_signature, _signature.TableName);
            // Nulls the identity column so the row object no longer holds the id of the deleted
            // record.
            _signature[ColumnStringDeclarations.SQL_PR_SIGNATURES_BILLING_ID] = null;
        }

        /// <summary>
        /// Determines whether this instance [can clear command] the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can clear command] the specified model; otherwise, <c>false</c>.
        /// </returns>
        private bool CanClearCommand(BillingSignaturesViewModel model)
        {
            // Clearing is enabled at all times, including when nothing has been saved yet.
            return true;
        }
    }
}
