/*
 * Shows a chart's crew and receiving facility signatures, together with the crew member, printed
 * name, title, receiving facility and its arrival time. AttachModel fills the crew list and builds
 * the two tabs. It then loads each stored signature row of this chart into the tab of its type,
 * and feeds the chart's PR_MAIN and receiving address rows to OnChartRowsChanged. That handler is
 * also registered with the messenger in the constructor, so later row messages refresh the
 * facility fields. It ignores messages until AttachModel has set the model, and Dispose
 * unregisters it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Ink;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Messaging;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// The crew and receiving facility section of the standard signature form: a crew member's
    /// signature (type 4, with the crew member) and the receiving facility representative's (type
    /// 5, with printed name and title), the receiving facility and its arrival time. The times and
    /// referring/receiving pages send the chart's rows when those change.
    /// </summary>
    public class CrewAndVisitingFacilitySignaturesController : pelsaZo.Framework.Controller
    {
        /// <summary>
        /// Signature type codes, compared as strings against each row's TYPE column.
        /// </summary>
        private const int CrewSignatureId = 4;
        private const int FacilitySignatureId = 5;
        private readonly ICrewService crewService;
        private readonly IMessenger messenger;
        private readonly ChartDetails chartDetails;
        private CrewAndVisitingFacilitySignaturesViewModel model;

        public CrewAndVisitingFacilitySignaturesController(ICrewService crewService, IMessenger messenger, ChartDetails chartDetails)
        {
            this.crewService = crewService;
            this.messenger = messenger;
            this.chartDetails = chartDetails;
            this.messenger.Register<Dictionary<string, TableRow>>(this, OnChartRowsChanged);
        }

        public void AttachModel(CrewAndVisitingFacilitySignaturesViewModel model, DataTable dtPatientSig, TableRow prFormStandard, IChartService chartService)
        {
            this.model = model;
            // Only users whose Value matches one of the chart's crew ids are offered.
            var crewIds = crewService.GetCrew(chartDetails.PRID).Select(c => c.Id).ToList();
            model.Crews = new ObservableCollection<LookupValue>(crewService.GetAllUsers().Where(u => crewIds.Any(id => u.Value.Compare(id))));
            // Without a standard form row the reason stays null.
            model.ReasonText = prFormStandard != null ? prFormStandard["UNABLE_TO_SIGN"].ToSafeString() : null;

            // The crew tab starts selected; both tabs start enabled with empty strokes.
            var crewTab = NewTab(CrewSignatureId, "Crew Member Signature", true);
            var facilityTab = NewTab(FacilitySignatureId, "Receiving Facility Signature", false);
            model.AddSignatureTab(crewTab);
            model.AddSignatureTab(facilityTab);
            if (dtPatientSig != null)
            {
                // Rows of other charts are skipped by comparing PRID as strings, and rows of any
                // type other than 4 or 5 get no tab and are skipped below. When several rows share
                // a type, the last one wins.
                foreach (DataRow dr in dtPatientSig.Rows.Cast<DataRow>().Where(r => r[ColumnStringDeclarations.PRID].ToSafeString() == chartDetails.PRID.ToSafeString()))
                {
                    var tab = dr[ColumnStringDeclarations.TYPE].ToSafeString() == CrewSignatureId.ToString() ? crewTab
                        : dr[ColumnStringDeclarations.TYPE].ToSafeString() == FacilitySignatureId.ToString() ? facilityTab : null;
                    if (tab == null)
                    {
                        continue;
                    }
                    // A signature column that reads as empty leaves the tab's empty stroke
                    // collection; otherwise its bytes are loaded as ink strokes.
                    if (!string.IsNullOrEmpty(dr[ColumnStringDeclarations.SIGNATURE].ToSafeString()))
                    {
                        using (var ms = new System.IO.MemoryStream((byte[])dr[ColumnStringDeclarations.SIGNATURE]))
                        {
                            tab.Signature = new StrokeCollection(ms);
                        }
                    }
                    // LOCKFORM 0 keeps the tab enabled and any other value disables it; without
                    // that column the tab keeps its state.
                    tab.IsTabItemEnabled = dr.Table.Columns.Contains("LOCKFORM") ? dr["LOCKFORM"].GetDecimal() == 0 : tab.IsTabItemEnabled;
                    if (tab == crewTab)
                    {
                        // No matching crew member leaves the selection null.
                        model.SelectedCrew = model.Crews.FirstOrDefault(c => c.Value.Compare(dr["CREW"]));
                    }
                    else
                    {
                        model.PrintedName = dr[ColumnStringDeclarations.NAME].ToSafeString();
                        model.Title = dr["TITLE"].ToSafeString();
                    }
                }
            }

            // The receiving address is PR_ADDRESS with REFREC 2, stored under the PR_ADDRESSREC
            // key the handler looks up.
            var rows = new Dictionary<string, TableRow>
            {
                { TableStringDeclarations.PR_MAIN, chartService.GetTableRow(TableStringDeclarations.PR_MAIN, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, chartDetails.PRID } }) },
                { TableStringDeclarations.PR_ADDRESSREC, chartService.GetTableRow(TableStringDeclarations.PR_ADDRESS, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, chartDetails.PRID }, { ColumnStringDeclarations.REFREC, 2 } }) }
            };
            OnChartRowsChanged(rows);
        }

        private static SignatureTabItem NewTab(int signatureId, string header, bool selected)
        {
            return new SignatureTabItem
            {
                Header = header,
                SignatureId = signatureId,
                IsTabItemEnabled = true,
                IsTabItemSelected = selected,
                Signature = new StrokeCollection()
            };
        }

        /// <summary>
        /// The receiving facility is the name kept with the receiving address, else the hospital
        /// of PR_MAIN.REC_ID; the time is the arrival at the receiving facility.
        /// </summary>
        private void OnChartRowsChanged(Dictionary<string, TableRow> rows)
        {
            // Messages sent before AttachModel are dropped.
            if (model == null)
            {
                return;
            }
            TableRow prMain;
            // A message without a PR_MAIN row changes nothing, even if it carries an address row.
            if (rows.TryGetValue(TableStringDeclarations.PR_MAIN, out prMain) && prMain != null)
            {
                var arrived = prMain[ColumnStringDeclarations.DT_ARVREC];
                // Month/day/year with 24-hour time; no arrival gives an empty string.
                model.ReceivingFacilityTime = arrived == null ? string.Empty : Convert.ToDateTime(arrived).ToString("MM/dd/yyyy HH:mm");
                TableRow address;
                string name = rows.TryGetValue(TableStringDeclarations.PR_ADDRESSREC, out address) && address != null ? address[ColumnStringDeclarations.NAME].ToSafeString() : string.Empty;
                var hospitals = OptiMobileContext.Current.AllHospitalsDataTable;
                // Falls back to the hospital whose ID matches REC_ID only when the address gives
                // no name; no match leaves the name null.
                if (string.IsNullOrEmpty(name) && hospitals != null && prMain[ColumnStringDeclarations.REC_ID] != null)
                {
                    name = hospitals.Rows.Cast<DataRow>().Where(r => r[ColumnStringDeclarations.ID].Compare(prMain[ColumnStringDeclarations.REC_ID]))
                        .Select(r => r[ColumnStringDeclarations.NAME].ToSafeString()).FirstOrDefault();
                }
                model.ReceivingFacility = name;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unregistering stops the messenger from calling back into a disposed controller.
                messenger.Unregister<Dictionary<string, TableRow>>(this);
            }
            base.Dispose(disposing);
        }
    }
}
