/*
 * Finds or creates the lab row linked to a labs procedure, binds it to the popup's view model
 * through PatientChartEnzymesPopupController, and shows the dialog modally.
 */
using System;
using System.Collections.Generic;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// The lab window of a labs procedure: the PR_LABS row whose SEQ the procedure keeps in FIELD5,
    /// or, when the procedure has none yet, a new lab with the chart's next SEQ and the
    /// procedure's event. Save writes the lab row.
    /// </summary>
    public class StandardLayoutController : Controller
    {
        private readonly PatientChartLabViewModel model;
        private readonly IStandardLayoutService standardLayoutService;
        private readonly IMessageBoxService messageBoxService;
        private readonly TableRow procedure;
        private readonly ILookupService lookupService;
        private readonly IVitalService vitalService;

        public StandardLayoutController(PatientChartLabViewModel model, IStandardLayoutService standardLayoutService, IMessageBoxService messageBoxService,
            TableRow procedure, ILookupService lookupService, IVitalService vitalService)
        {
            this.model = model;
            this.standardLayoutService = standardLayoutService;
            this.messageBoxService = messageBoxService;
            this.procedure = procedure;
            this.lookupService = lookupService;
            this.vitalService = vitalService;
        }

        public bool? ShowNewWindow(IView parentWindow, string title)
        {
            decimal prid = procedure[ColumnStringDeclarations.PRID].GetDecimal();
            decimal seq = procedure[ColumnStringDeclarations.FIELD5].GetDecimal();
            // A FIELD5 of zero means no lab is linked yet, so the lookup is skipped.
            TableRow lab = seq == 0 ? null : standardLayoutService.GetLabsData(prid, seq);
            // A returned row with no SQL_PR_LABS_ID is handled as a missing lab.
            if (lab == null || lab[ColumnStringDeclarations.SQL_PR_LABS_ID] == null)
            {
                seq = standardLayoutService.GetNextSeq(prid);
                lab = standardLayoutService.GetTableRow(TableStringDeclarations.PR_LABS, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, prid }, { ColumnStringDeclarations.SEQ, seq } });
                lab[ColumnStringDeclarations.PRID] = prid;
                lab[ColumnStringDeclarations.SEQ] = seq;
                lab[ColumnStringDeclarations.EVENTID] = procedure[ColumnStringDeclarations.EVENTID];
                // Writing the new SEQ back into FIELD5 lets the next opening find this lab.
                procedure[ColumnStringDeclarations.FIELD5] = seq;
            }
            // Accepting changes on both paths makes the loaded or newly keyed values the baseline
            // before editing.
            lab.AcceptChanges();

            PatientChartEnzymesPopupController.AttachModel(model, lab, standardLayoutService, messageBoxService);
            model.DisplayTitle = title;
            // The dialog's result is returned unchanged to the caller.
            return model.ShowDialog(parentWindow);
        }
    }
}
