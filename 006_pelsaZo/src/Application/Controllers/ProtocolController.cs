/*
 * Builds a chart's protocol panel lists and keeps them in step with the user's selections.
 * AttachModel reads the visible protocols and category rows once, groups the category rows by name
 * into categories that hold their linked protocols, and wires the commands. OnModelChanged is
 * subscribed through a weak listener. It fills the protocol list for the chosen category and loads
 * the visible steps of the chosen protocol in SEQ order. The step command opens the vitals window,
 * and the toolbox command only raises ToolboxOpen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// The protocol panel of a chart: the protocol categories (TB_PRPROTOCOL_CATEGORY) with their
    /// protocols (TB_PRPROTOCOL); choosing a protocol lists its steps (TB_PRPROTOCOL_BUTTON in
    /// SEQ order). A step opens the vitals for the chart.
    /// </summary>
    public class ProtocolController : Controller
    {
        private readonly ChartDetails chartDetails;
        private readonly IProtocolService protocolService;
        private readonly IMessageBoxServiceView messageBoxServiceView;
        private readonly Func<ChartDetails, VitalController> lazyVitalController;
        private readonly Func<DocumentViewController> lazyDocumentViewController;
        private readonly IView parentWindow;
        private readonly IMessenger messenger;
        private readonly IConfigurationService configurationService;

        /// <summary>
        /// Raised when a step asks for the toolbox; the chart opens it.
        /// </summary>
        public event Action<object> ToolboxOpen;

        public ProtocolControlViewModel Model { get; set; }

        public ProtocolController(ProtocolControlViewModel model, ChartDetails chartDetails, IProtocolService protocolService,
            IMessageBoxServiceView messageBoxServiceView, Func<ChartDetails, VitalController> lazyVitalController,
            Func<DocumentViewController> lazyDocumentViewController, IView parentWindow, IMessenger messenger,
            IConfigurationService configurationService)
        {
            this.Model = model;
            this.chartDetails = chartDetails;
            this.protocolService = protocolService;
            this.messageBoxServiceView = messageBoxServiceView;
            this.lazyVitalController = lazyVitalController;
            this.lazyDocumentViewController = lazyDocumentViewController;
            this.parentWindow = parentWindow;
            this.messenger = messenger;
            this.configurationService = configurationService;
            AttachModel();
        }

        private static bool IsShown(DataRow row)
        {
            // A row counts as hidden only when HIDDEN converts to 1; any other value shows it.
            return row["HIDDEN"].SafeConvert<int>() != 1;
        }

        private void AttachModel()
        {
            // An empty filter reads each whole table.
            var empty = new Dictionary<string, object>();
            var protocols = protocolService.GetDataTable("TB_PRPROTOCOL", empty).Rows.Cast<DataRow>().Where(IsShown).ToList();
            // Each category row links a name to a PROTOCOL_ID, so rows sharing a name merge:
            // (Cardiac, 4) and (Cardiac, 9) become one Cardiac category holding protocols 4 and 9.
            var categories = protocolService.GetDataTable("TB_PRPROTOCOL_CATEGORY", empty).Rows.Cast<DataRow>().Where(IsShown)
                .GroupBy(r => r[ColumnStringDeclarations.NAME].ToSafeString())
                .Select(g =>
                {
                    // The category takes the ID of the first row in its group.
                    var category = new ProtocolViewModel { Id = g.First()[ColumnStringDeclarations.ID].GetDecimal(), Name = g.Key };
                    // Protocols keep their TB_PRPROTOCOL order and point back to their category.
                    category.Protocols = new ObservableCollection<ProtocolViewModel>(protocols
                        .Where(p => g.Any(c => c["PROTOCOL_ID"].Compare(p[ColumnStringDeclarations.ID])))
                        .Select(p => new ProtocolViewModel { Id = p[ColumnStringDeclarations.ID].GetDecimal(), Name = p[ColumnStringDeclarations.NAME].ToSafeString(), Category = category }));
                    return category;
                });
            Model.ProtocolCategories = new ObservableCollection<ProtocolViewModel>(categories);
            // The step list stays empty until a protocol is chosen.
            Model.Procedures = new ObservableCollection<ProtocolViewModel>();
            Model.OnChangeProtocolOld = new RelayCommand<ProtocolViewModel>(p => Model.SelectedProtocol = p);
            // Every step opens the vitals window for the chart; the step passed in is not used.
            Model.Commands.AddCommandProperty("ProcedureCommand", new RelayCommand<ProtocolViewModel>(p => lazyVitalController(chartDetails).ShowAsMainWindow(parentWindow)));
            // The command parameter is passed on to ToolboxOpen subscribers; with no subscribers
            // nothing happens.
            Model.Commands.AddCommandProperty("ToolboxCommand", new RelayCommand<object>(o => ToolboxOpen?.Invoke(o)));
            AddWeakEventListener(Model, OnModelChanged);
        }

        private void OnModelChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(Model.SelectedProtocolPerCategory))
            {
                // Clearing the category sets the protocol list to null.
                Model.ProtocolsPerCategory = Model.SelectedProtocolPerCategory?.Protocols;
            }
            else if (args.PropertyName == nameof(Model.SelectedProtocol) && Model.SelectedProtocol != null)
            {
                // Steps are filtered by the chosen protocol's id.
                var steps = protocolService.GetDataTable("TB_PRPROTOCOL_BUTTON", new Dictionary<string, object> { { "PROTOCOL_ID", Model.SelectedProtocol.Id } });
                // Hidden steps are dropped and the rest are sorted by SEQ. If the step table has
                // no NAME column, each step is labelled from its SEQ, so SEQ 3 becomes "Step 3".
                Model.Procedures = new ObservableCollection<ProtocolViewModel>(steps.Rows.Cast<DataRow>().Where(IsShown)
                    .OrderBy(r => r[ColumnStringDeclarations.SEQ].GetDecimal())
                    .Select(r => new ProtocolViewModel
                    {
                        Id = r[ColumnStringDeclarations.ID].GetDecimal(),
                        Name = r.Table.Columns.Contains(ColumnStringDeclarations.NAME) ? r[ColumnStringDeclarations.NAME].ToSafeString() : "Step " + r[ColumnStringDeclarations.SEQ].ToSafeString(),
                        Category = Model.SelectedProtocol
                    }));
                // Flags that a protocol has been chosen; a null selection skips this branch and
                // leaves the previous steps in place.
                Model.SelectedProtocol.ProtocolsSelectionMade = true;
            }
        }
    }
}
