/*
 * Decides which signature tabs a chart screen shows and which one starts selected, and wires a
 * child controller to each visible tab's view model. AttachModel must be called first: it stores
 * the model and fills its visibility flags from database counts and the SERVICES row. It then runs
 * SetTabVisibility, which reads those flags to build child controllers from the injected
 * factories. Last, SerCurrentlySelectedTab turns the model's SelectedSignaturePanel into one
 * selected flag per tab.
 */
using System;
using System.Linq;

using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.Framework;

namespace pelsaZo.Application.Controllers
{
    using pelsaZo.Data.Repositories;
    using System.Collections.Generic;
    using static pelsaZo.Application.ViewModels.SignatureViewModel;

    /// <summary>
    /// Holds no view model until AttachModel runs, so the private helpers must not be called before
    /// it.
    /// </summary>
    public class SignatureController : Controller
    {
        private IChartService _chartService;

        private ChartDetails _chartDetails;
        /// <summary>
        /// Factories that take the chart details and return a child controller, so a controller is
        /// built only when its tab turns out to be visible.
        /// </summary>
        private Func<ChartDetails, NonPdfSignatureController> _lazyNonPdfSignatureController;
        private Func<ChartDetails, PdfSignatureController> _lazyPdfSignatureController;
        private Func<ChartDetails, StandardSignatureController> _lazyStandardSignatureController;
        private Func<ChartDetails, BillingSignaturesController> _lazyBillingSignatureController;
        private Func<ChartDetails, ElectronicSignatureController> _lazyElectronicSignatureController;
        private SignatureViewModel _model;
        /// <summary>
        /// Cached child controllers, null until their tab is first found visible; once set, later
        /// SetTabVisibility calls do not rebuild or reattach them.
        /// </summary>
        private NonPdfSignatureController _nonPdfSignatureController;
        private PdfSignatureController _pdfSignatureController;
        private StandardSignatureController _standardSignatureController;

        public SignatureController(
            ChartDetails chartDetails, 
            IChartService chartService,
            Func<ChartDetails, NonPdfSignatureController> lazyNonPdfSignatureController,
            Func<ChartDetails, PdfSignatureController> lazyPdfSignatureController,
            Func<ChartDetails, StandardSignatureController> lazyStandardSignatureController,
            Func<ChartDetails, BillingSignaturesController> lazyBillingSignatureController,
            Func<ChartDetails, ElectronicSignatureController> lazyElectronicSignatureController)
        {
            _chartService = chartService;
            _chartDetails = chartDetails;
            _lazyNonPdfSignatureController = lazyNonPdfSignatureController;
            _lazyPdfSignatureController = lazyPdfSignatureController;
            _lazyStandardSignatureController = lazyStandardSignatureController;
            _lazyBillingSignatureController = lazyBillingSignatureController;
            _lazyElectronicSignatureController = lazyElectronicSignatureController;
        }

        /// <summary>
        /// Each of the three form-tab flags comes from a count of rows whose HIDDEN column is not
        /// 1. COALESCE counts a NULL HIDDEN as 0, so such a row still counts as shown. The flags
        /// must be set before SetTabVisibility, which reads them.
        /// </summary>
        internal void AttachModel(SignatureViewModel signatureViewModel)
        {
            this._model = signatureViewModel;

            // set all form signature tabs visibility
            this._model.IsNonPdfVisible = this._chartService.GetValueFromQuery(
                "select count(*) from TB_PRFORMS_CUSTOM where COALESCE(HIDDEN, 0)!=1;");
            this._model.IsPdfVisible = this._chartService.GetValueFromQuery(
                "select count(*) from TB_PRFORM_CUSTOM_PDF where COALESCE(HIDDEN, 0)!=1;");
            this._model.IsStandardVisible = this._chartService.GetValueFromQuery(
                "select count(*) from TB_PRFORM_STANDARD where COALESCE(HIDDEN, 0)!=1;");
            // set billing signature tab visibility
            this._model.IsElectronicSignatureVisible = true; // For now this should always be visible
            // The empty dictionary passes no filter values, so the SERVICES row is fetched without
            // conditions.
            TableRow services = this._chartService.GetTableRow("SERVICES", new Dictionary<string, object>());
            // A row without the FORM_SIGNATURESBILL column hides billing rather than failing on a
            // missing key. For example, a value of 1 shows the tab and 0 hides it.
            if (services.PropertyNames.Contains("FORM_SIGNATURESBILL"))
            {
                this._model.IsBillingVisible =
                services["FORM_SIGNATURESBILL"].GetDecimal() > 0;
            }
            else
            {
                this._model.IsBillingVisible = false;
            }

            // This must come after every flag above is set, since it creates controllers only for
            // tabs that are visible.
            SetTabVisibility();

            SerCurrentlySelectedTab();
        }

        /// <summary>
        /// The non-PDF, PDF and standard controllers are checked for null so each is built and
        /// attached only once per instance. Billing and electronic controllers are not stored, so
        /// every call builds and attaches a new one.
        /// </summary>
        private void SetTabVisibility()
        {
            if (_model.IsNonPdfVisible && _nonPdfSignatureController == null)
            {
                _nonPdfSignatureController = _lazyNonPdfSignatureController.Invoke(_chartDetails);
                _nonPdfSignatureController.AttachModel(_model.NonPdfSignatureViewModel);
            }

            if (_model.IsPdfVisible && _pdfSignatureController == null)
            {
                _pdfSignatureController = _lazyPdfSignatureController.Invoke(_chartDetails);
                _pdfSignatureController.AttachModel(_model.PdfSignatureViewModel);
            }

            if (_model.IsStandardVisible && _standardSignatureController == null)
            {
                _standardSignatureController = _lazyStandardSignatureController.Invoke(_chartDetails);
                _standardSignatureController.AttachModel(_model.StandardSignatureViewModel);
            }

            // The returned controller is used only for its AttachModel call and is not kept in a
            // field.
            if (_model.IsBillingVisible)
            {
                _lazyBillingSignatureController.Invoke(_chartDetails).AttachModel(_model.BillingSignaturesViewModel);
            }

            if (_model.IsElectronicSignatureVisible)
            {
                _lazyElectronicSignatureController.Invoke(_chartDetails).AttachModel(_model.ElectronicSignatureViewModel);
            }
        }

        /// <summary>
        /// Sets exactly one of the five selected flags to true and the other four to false. The
        /// choice comes only from SelectedSignaturePanel; the visibility flags are not read.
        /// </summary>
        private void SerCurrentlySelectedTab()
        {
            switch (this._model.SelectedSignaturePanel)
            {
                case SignaturePanels.PdfForm:
                    this._model.IsNonPdfSelected = false;
                    this._model.IsPdfFormSelected = true;
                    this._model.IsStandardSignatureSelected = false;
                    this._model.IsBillingSelected = false;
                    this._model.IsElectronicSignatureSelected = false;
                    break;
                case SignaturePanels.Standard:
                    this._model.IsNonPdfSelected = false;
                    this._model.IsPdfFormSelected = false;
                    this._model.IsStandardSignatureSelected = true;
                    this._model.IsBillingSelected = false;
                    this._model.IsElectronicSignatureSelected = false;
                    break;
                case SignaturePanels.Billing:
                    this._model.IsNonPdfSelected = false;
                    this._model.IsPdfFormSelected = false;
                    this._model.IsStandardSignatureSelected = false;
                    this._model.IsBillingSelected = true;
                    this._model.IsElectronicSignatureSelected = false;
                    break;
                case SignaturePanels.Electronic:
                    this._model.IsNonPdfSelected = false;
                    this._model.IsPdfFormSelected = false;
                    this._model.IsStandardSignatureSelected = false;
                    this._model.IsBillingSelected = false;
                    this._model.IsElectronicSignatureSelected = true;
                    break;
                // None, and any value not listed above, selects the non-PDF tab, so one tab is
                // always selected.
                case SignaturePanels.None:
                default:
                    this._model.IsNonPdfSelected = true;
                    this._model.IsPdfFormSelected = false;
                    this._model.IsStandardSignatureSelected = false;
                    this._model.IsBillingSelected = false;
                    this._model.IsElectronicSignatureSelected = false;
                    break;
            }
        }
    }
}
