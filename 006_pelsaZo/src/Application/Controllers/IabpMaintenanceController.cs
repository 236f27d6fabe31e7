/*
 * Backs a dialog that edits the balloon pump row the caller hands in, binding its frequency and
 * timing columns to two lookup-driven combo boxes. The base controller calls the Create overrides
 * to register the row, the two lookups and the OK and Cancel commands, and PerformSpecificAction
 * then adds the combo properties over the registered table. Edits are written into the caller's
 * row as the user makes them. OK only closes the dialog, and Cancel asks before rolling the edits
 * back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// The balloon pump (IABP) maintenance dialog of a critical care procedure: frequency and
    /// timing of the pump in the procedure's PR_IABP row. OK keeps the entries for the procedure's
    /// save; Cancel drops them.
    /// </summary>
    public class IabpMaintenanceController : BaseController<IabpMaintenanceViewModel, IIabpMaintenanceView>
    {
        private const string SaveCommandName = "SaveCommand";
        private readonly IMessageBoxService messageBoxService;
        /// <summary>
        /// The row the dialog edits, exactly as the caller passed it in.
        /// </summary>
        private readonly TableRow iabp;

        public IabpMaintenanceController(IabpMaintenanceViewModel model, ILookupService lookupService, IMessageBoxService messageBoxService, TableRow iabp)
        {
            this.Model = model;
            this.LookupService = lookupService;
            this.messageBoxService = messageBoxService;
            this.iabp = iabp;
            model.DisplayTitle = StringDeclarations.IABP_Maintenance;
        }

        protected override void CreateTable()
        {
            // Registers the caller's row under PR_IABP so that the base controller's table wiring
            // and the combo properties added later work on this same row.
            Tables[TableStringDeclarations.PR_IABP] = iabp;
        }

        protected override void CreateLookups()
        {
            // Each lookup is requested under its own name, so the key and the lookup name are the
            // same string.
            this.LookupsRequired = new Dictionary<string, string>
            {
                { LookupStringDeclarations.IABPFREQUENCY, LookupStringDeclarations.IABPFREQUENCY },
                { LookupStringDeclarations.IABPTIMING, LookupStringDeclarations.IABPTIMING }
            };
        }

        protected override void CreateCommands()
        {
            // OK only closes the dialog and saves nothing here; the edits stay in the row.
            this.Commands = new Dictionary<string, ICommand>
            {
                { SaveCommandName, new RelayCommand<object>(o => Model.Close()) },
                { StringDeclarations.CancelCommand, new RelayCommand<object>(o => CancelCommand()) }
            };
        }

        protected override void CreateViewModels()
        {
            this.ViewModels = new Dictionary<string, BaseViewModel>();
        }

        protected override void PerformSpecificAction()
        {
            // Adds IABPFREQUENCYVALUE over PR_IABP, tying the FREQUENCY column to the
            // IABPFREQUENCY lookup; the next line does the same for TIMING.
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_IABP, "IABPFREQUENCYVALUE", LookupStringDeclarations.IABPFREQUENCY, "FREQUENCY");
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_IABP, "IABPTIMINGVALUE", LookupStringDeclarations.IABPTIMING, "TIMING");
        }

        private void CancelCommand()
        {
            // Only a row with edits asks for confirmation; an untouched row closes at once.
            if (iabp.RowState == TableRowState.Updated)
            {
                if (messageBoxService.ShowYesNo(StringDeclarations.WindowClose, MessageDeclarations.WindowCancel, CustomDialogIcon.Information,
                        StringDeclarations.Yes, StringDeclarations.No) != CustomDialogResult.Yes)
                {
                    // Any answer other than Yes keeps the dialog open with its edits intact.
                    return;
                }
                // Rolls the row back to its last accepted values before the dialog closes.
                iabp.RejectChanges();
            }
            Model.Close();
        }

        protected override void CreateConstantLookups() { }

        protected override void CreateFilterLookups() { }

        protected override void CreateProperties() { }

        protected override void CreateUniqueProperties() { }

        protected override void GetSelectedProcedureData() { }
    }
}
