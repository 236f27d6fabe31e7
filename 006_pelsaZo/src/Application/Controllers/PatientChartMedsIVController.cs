/*
 * Drives a chart tab that lists three kinds of records for one PRID (IV entries, medication
 * entries and blood product administrations) and routes New, Open/Edit and Delete actions for each
 * list to a separate editor controller. The constructor only stores dependencies. AttachModel must
 * run before any command, because it loads the PR_MAIN row, fills the view model's grids, binds
 * the commands and sets the visibility flags. Each New or Open handler fetches one table row by a
 * key dictionary, builds an editor from the matching factory delegate, shows it over the parent
 * view, and then reloads that grid from the service. Deletes first ask for a Yes/No confirmation,
 * and the shared Tables dictionary is handed to the IV and medication editors and exposed on the
 * view model.
 */
using System;
using System.Collections.Generic;
using System.Data;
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
    public class PatientChartMedsIVController : pelsaZo.Framework.Controller
    {
        #region Declearations

        #region Variable

        /// <summary>
        /// View model whose grids, selections, commands and visibility flags this controller fills;
        /// AttachModel replaces the instance given to the constructor.
        /// </summary>
        private PatientChartMedsIVViewModel patientChartMedsIVViewModel=null;

        /// <summary>
        /// Supplies the PRID that keys every lookup, sequence query and delete in this controller.
        /// </summary>
        private ChartDetails chartDetails;

        private IMessageBoxService messageBoxService;


        /// <summary>
        /// Factory delegates: each call builds a fresh editor controller for the given row, and the
        /// result is kept in the matching field below.
        /// </summary>
        private Func<TableRow, Dictionary<String, TableRow>, PatientChartPtaIVController>
           lazyPatientChartPtaIVController;

        /// <summary>
        /// Most recently created IV editor; Dispose releases it if one was created.
        /// </summary>
        private PatientChartPtaIVController patientChartPtaIVController;

        private Func<IView,ChartDetails, TableRow, Dictionary<String, TableRow>, PatientChartPtaMedsController>
           lazyPatientChartPtaMedsController;

        private PatientChartPtaMedsController patientChartPtaMedsController;

        /// <summary>
        /// Blood product editors get only the table row, not the shared Tables dictionary.
        /// </summary>
        private Func<TableRow, BloodProductAdminController>
           lazyBloodProductAdminPtaController;
        private BloodProductAdminController BloodProductAdminController;


        /// <summary>
        /// Owner view passed to every editor window.
        /// </summary>
        private IView parentView;


        /// <summary>
        /// The initializer is overwritten by the constructor's tables argument and again by
        /// AttachModel.
        /// </summary>
        private Dictionary<String, TableRow> Tables = new Dictionary<string, TableRow>();

        private IPatientChartMedsIVService patientChartMedsIVService;

        /// <summary>
        /// AttachModel copies this value into all three view-model selections; setting it later
        /// does not reach the view model until AttachModel runs again.
        /// </summary>
        public PatientChartMedsIV SelectedPatientChart
        {
            get { return selectedPatientChart; }
            set { selectedPatientChart = value; }
        }

        #endregion

        private PatientChartMedsIV selectedPatientChart;

        #endregion 
        
        #region Constructor

        /// <summary>
        /// Only set in AttachModel and passed to every ShowNewWindow call, so it is null until
        /// AttachModel has run.
        /// </summary>
        private ChartViewModel chartModel;

        /// <summary>
        /// Stores dependencies only; no data is loaded and no commands are bound until AttachModel
        /// is called.
        /// </summary>
        public PatientChartMedsIVController(PatientChartMedsIVViewModel patientChartMedsIVViewModel,
            ChartDetails chartDetails, 
            IMessageBoxService messageBoxService,
            Func<TableRow, Dictionary<String, TableRow>, PatientChartPtaIVController> lazyPatientChartPtaIVController,
            Func<TableRow, BloodProductAdminController> lazyBloodProductAdminPtaController,
             Func<IView,ChartDetails, TableRow, Dictionary<String, TableRow>, PatientChartPtaMedsController> lazyPatientChartPtaMedsController,
          
            IView parentView,
            IPatientChartMedsIVService patientChartMedsIVService,
            Dictionary<String, TableRow> tables
            )
        {
            Tables = tables;
            this.patientChartMedsIVViewModel = patientChartMedsIVViewModel;
            this.chartDetails = chartDetails;
            this.messageBoxService = messageBoxService;

            this.parentView = parentView ;
            this.lazyPatientChartPtaIVController = lazyPatientChartPtaIVController;
            this.lazyBloodProductAdminPtaController = lazyBloodProductAdminPtaController;
            this.lazyPatientChartPtaMedsController = lazyPatientChartPtaMedsController;
            this.patientChartMedsIVService = patientChartMedsIVService;
        }

        /// <summary>
        /// Wires the view model to live data: loads PR_MAIN, publishes all tables, loads the three
        /// grids, binds twelve commands and computes four visibility flags. Because Tables takes
        /// the caller's dictionary reference, the PR_MAIN entry written below also appears in the
        /// caller's dictionary.
        /// </summary>
        internal void AttachModel(PatientChartMedsIVViewModel patientChartMedsIVViewModel,ChartViewModel chartModel, Dictionary<String, TableRow> tables)
        {
            Tables = tables;
            this.chartModel = chartModel;
            this.patientChartMedsIVViewModel = patientChartMedsIVViewModel;

            // The indexer assignment adds PR_MAIN or replaces an existing entry, keyed by the
            // chart's PRID converted to decimal.
            this.Tables[TableStringDeclarations.PR_MAIN] = patientChartMedsIVService
               .GetTableRow(TableStringDeclarations.PR_MAIN, new Dictionary<string, dynamic>
               {
                { ColumnStringDeclarations.PRID, this.chartDetails.PRID.SafeConvert<decimal>() }
               });
            // Must run after the PR_MAIN lookup so that the fresh row is among the tables
            // registered on the view model.
            this.Tables.ForEach(t => this.patientChartMedsIVViewModel.Tables.AddTableProperty(t.Key, t.Value));


            // The three grids are each loaded once here and reloaded by the handlers after every
            // editor or delete.
            this.patientChartMedsIVViewModel.CollectionIV = this.patientChartMedsIVService.GetIVDataASDataView(this.chartDetails.PRID);

            this.patientChartMedsIVViewModel.CollectionMeds = this.patientChartMedsIVService.GetMedsDataASDataView(this.chartDetails.PRID);

            this.patientChartMedsIVViewModel.CollectionBloodProductAdmin = this.patientChartMedsIVService.GetBloodProductAdminASDataView(this.chartDetails.PRID);

            // The same SelectedPatientChart object seeds the IV, medication and blood product
            // selections.
            this.patientChartMedsIVViewModel.SelectedPatientChartIV = this.SelectedPatientChart;
            this.patientChartMedsIVViewModel.SelectedPatientChartMeds = this.SelectedPatientChart;
            this.patientChartMedsIVViewModel.SelectedBloodProducts = this.SelectedPatientChart;

            // The New commands get no can-execute predicate, unlike Open and Delete.
            this.patientChartMedsIVViewModel.NewIVPatientChartCommand =
                new RelayCommand<Object>(NewIVPatientChartCommand);

            this.patientChartMedsIVViewModel.OpenIVPatientChartCommand =
               new RelayCommand<Object>(OpenIVPatientChartCommand, CanOpenIVPatientChartCommand);

            // The double-click commands reuse the Open handlers, which ignore their parameter and
            // read the selection from the view model.
            this.patientChartMedsIVViewModel.MouseDoubleClickCommand =
             new RelayCommand<PatientChartMedsIVViewModel>(OpenIVPatientChartCommand);

            this.patientChartMedsIVViewModel.DeleteIVPatientChartCommand =
               new RelayCommand<Object>(DeleteIVPatientChartCommand, CanDeleteIVPatientChartCommand);

            this.patientChartMedsIVViewModel.NewMedsPatientChartCommand =
               new RelayCommand<Object>(NewMedsPatientChartCommand);

            this.patientChartMedsIVViewModel.OpenMedsPatientChartCommand =
              new RelayCommand<Object>(OpenMedsPatientChartCommand, CanOpenMedsPatientChartCommand);

            this.patientChartMedsIVViewModel.MouseDoubleMedsClickCommand =
            new RelayCommand<PatientChartMedsIVViewModel>(OpenMedsPatientChartCommand);

            this.patientChartMedsIVViewModel.DeleteMedsPatientChartCommand =
               new RelayCommand<Object>(DeleteMedsPatientChartCommand, CanDeleteMedsPatientChartCommand);

            this.patientChartMedsIVViewModel.NewBloodProductAdminPtaCommand =
              new RelayCommand<Object>(NewBloodProductCommand);

            this.patientChartMedsIVViewModel.OpenBloodProductAdminPtaCommand =
               new RelayCommand<Object>(OpenBloodProductCommand, CanOpenBloodProductCommand);

            this.patientChartMedsIVViewModel.MouseDoubleBloodProductClickCommand =
               new RelayCommand<PatientChartMedsIVViewModel>(OpenBloodProductCommand);

            this.patientChartMedsIVViewModel.DeleteBloodProductAdminPtaCommand =
               new RelayCommand<Object>(DeleteBloodProductCommand, CanDeleteBloodProductCommand);

            // Reads feature flags from the SERVICES row, which the caller must put in Tables; a
            // missing key makes the Dictionary indexer throw KeyNotFoundException. A flag of
            // exactly 1 shows the column, and any other converted value, such as 0 or 2, hides it.
            if (Tables[TableStringDeclarations.SERVICES]["PR_PRIORS_DOSEUNIT"].SafeConvert<int>() == 1)
            {
                this.patientChartMedsIVViewModel.IsDoseUnitVisible = true;
            }
            else
            {
                this.patientChartMedsIVViewModel.IsDoseUnitVisible = false;
            }

            if (Tables[TableStringDeclarations.SERVICES]["PR_PRIORS_PERFBY"].SafeConvert<int>() == 1)
            {
                this.patientChartMedsIVViewModel.IsPerformedByVisible = true;
            }
            else
            {
                this.patientChartMedsIVViewModel.IsPerformedByVisible = false;
            }

            if (Tables[TableStringDeclarations.SERVICES]["PR_PRIORS_OUTCOME"].SafeConvert<int>() == 1)
            {
                this.patientChartMedsIVViewModel.IsOutcomeVisible = true;
            }
            else
            {
                this.patientChartMedsIVViewModel.IsOutcomeVisible = false;
            }

            // Service value that is combined with PR_MAIN's UNIT_STAFF below to decide whether the
            // blood product section is shown.
            var RidesValue = this.patientChartMedsIVService.GetISCCTVAlue(StringDeclarations.IS_CCTCheck);

            // Both conditions must hold: for example, UNIT_STAFF 4 with a value of 1 shows the
            // section, but UNIT_STAFF 4 with 0, or UNIT_STAFF 3 with 1, hides it.
            if (Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.UNIT_STAFF].GetDecimal() == 4m && RidesValue == 1m)
            {
                this.patientChartMedsIVViewModel.IsBloodAdminVisible = true;
            }
            else
            {
                this.patientChartMedsIVViewModel.IsBloodAdminVisible = false;
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Creates an IV entry under the next sequence number: the current maximum for this PRID
        /// plus one, so a maximum of 3 gives 4.
        /// </summary>
        private void NewIVPatientChartCommand(Object model)
        {
            var seq = this.patientChartMedsIVService.GetMaxSeq(this.chartDetails.PRID).SafeConvert<decimal>() + 1;

            var criteria = this.CreateMedsIVCriteria(this.chartDetails.PRID, seq);

            var tableRow = this.patientChartMedsIVService.GetTableRow(TableStringDeclarations.PR_PRIOR_IVS, criteria);

            // Only a row the service reports as New gets its key stamped, so that the editor saves
            // it under this PRID and sequence; a row that already exists is left as found.
            if ((tableRow.RowState == TableRowState.New))
            {
                tableRow[ColumnStringDeclarations.PRID] = this.chartDetails.PRID;

                tableRow[ColumnStringDeclarations.SEQ] = seq;
            }

            this.patientChartPtaIVController = this.lazyPatientChartPtaIVController(tableRow, this.Tables);
            this.patientChartPtaIVController.ShowNewWindow(this.parentView,StringDeclarations.IV+" - New",chartModel);

            // Reloaded once ShowNewWindow returns, so that whatever the editor saved shows up in
            // the grid.
            this.patientChartMedsIVViewModel.CollectionIV =
                this.patientChartMedsIVService.GetIVDataASDataView(this.chartDetails.PRID);
        }

        /// <summary>
        /// Opens the selected IV entry for editing. It returns without showing anything when
        /// nothing is selected or when the key matches no stored row, which GetTableRow signals by
        /// returning a New row.
        /// </summary>
        private void OpenIVPatientChartCommand(Object model)
        {
            if (this.patientChartMedsIVViewModel.SelectedPatientChartIV == null)
            {
                return;
            }

            var criteria = this.CreateMedsIVCriteria(this.chartDetails.PRID, this.patientChartMedsIVViewModel.SelectedPatientChartIV.Seq);

            var tableRow = this.patientChartMedsIVService.GetTableRow(TableStringDeclarations.PR_PRIOR_IVS, criteria);

            if ((tableRow.RowState == TableRowState.New))
            {
                return;
            }
            this.patientChartPtaIVController = this.lazyPatientChartPtaIVController(tableRow, this.Tables);
            this.patientChartPtaIVController.ShowNewWindow(this.parentView, StringDeclarations.IV + " - Open/Edit", chartModel);

            this.patientChartMedsIVViewModel.CollectionIV =
                this.patientChartMedsIVService.GetIVDataASDataView(this.chartDetails.PRID);
        }

        /// <summary>
        /// Key for PR_PRIOR_IVS rows: PRID plus SEQ. Medication rows use MEDSEQ instead; see
        /// CreateMedsCriteria.
        /// </summary>
        private Dictionary<String,object> CreateMedsIVCriteria(decimal prId,decimal seq)
        {
            var newDictionary=new Dictionary<String,object>();
            newDictionary.Add(ColumnStringDeclarations.PRID,prId);
            newDictionary.Add(ColumnStringDeclarations.SEQ, seq);
            return newDictionary;
        }
        
        /// <summary>
        /// Enabled only when there is a current IV selection and the multi-selection holds exactly
        /// one item, so Open is disabled with zero or several rows selected.
        /// </summary>
        private bool CanOpenIVPatientChartCommand(Object model)
        {
            return (this.patientChartMedsIVViewModel.SelectedPatientChartIV != null)
                      && (this.patientChartMedsIVViewModel.SelectedPatientChartIVEnumerable.Count() == 1);
        }
        
        /// <summary>
        /// Deletes the selected IV entry by PRID and Seq, but only after the user answers Yes; No
        /// or any other result leaves the data and selection unchanged.
        /// </summary>
        private void DeleteIVPatientChartCommand(Object model)
        {
            if (this.patientChartMedsIVViewModel.SelectedPatientChartIV == null)
            {
                return;
            }

            var compositeResult = this.messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation, MessageDeclarations.DeleteRecordMessage, CustomDialogIcon.Information, StringDeclarations.Yes, StringDeclarations.No);

            if (compositeResult == CustomDialogResult.Yes)
            {
                this.patientChartMedsIVService.DeleteTableRowBySqlIVId(this.chartDetails.PRID,
                    this.patientChartMedsIVViewModel.SelectedPatientChartIV.Seq);

                // The grid is reloaded before the selection is cleared, so the cleared selection
                // applies to the refreshed list.
                this.patientChartMedsIVViewModel.CollectionIV =
                     this.patientChartMedsIVService.GetIVDataASDataView(this.chartDetails.PRID);

                this.patientChartMedsIVViewModel.SelectedPatientChartIV = null;
            }
        }
        
        private bool CanDeleteIVPatientChartCommand(Object model)
        {
            return (this.patientChartMedsIVViewModel.SelectedPatientChartIV != null)
                        && (this.patientChartMedsIVViewModel.SelectedPatientChartIVEnumerable.Count() == 1);
        }
       
        #endregion

        #region Commands

        /// <summary>
        /// Mirrors the IV New flow but draws its sequence from GetMaxSeqMeds and stamps MEDSEQ, so
        /// IV and medication numbering run independently for the same PRID.
        /// </summary>
        private void NewMedsPatientChartCommand(Object model)
        {
            var sequence = this.patientChartMedsIVService.GetMaxSeqMeds(this.chartDetails.PRID).SafeConvert<decimal>() + 1;
            var criteria = this.CreateMedsCriteria(this.chartDetails.PRID, sequence);
            var tableRow = this.patientChartMedsIVService.GetTableRow(TableStringDeclarations.PR_PRIOR_MEDS, criteria);

            if ((tableRow.RowState == TableRowState.New))
            {
                tableRow[ColumnStringDeclarations.PRID] = this.chartDetails.PRID;

                tableRow[ColumnStringDeclarations.MEDSEQ] = sequence;
            }

            // Unlike the IV factory, the medication factory also receives the parent view and the
            // chart details.
            this.patientChartPtaMedsController = this.lazyPatientChartPtaMedsController(this.parentView, this.chartDetails, tableRow,
              this.Tables);

            this.patientChartPtaMedsController.ShowNewWindow(this.parentView, StringDeclarations.Medication+" - New",chartModel);

            this.patientChartMedsIVViewModel.CollectionMeds = this.patientChartMedsIVService.GetMedsDataASDataView(this.chartDetails.PRID);
        }

        /// <summary>
        /// Opens the selected medication entry, located by PRID and MedSeq; it returns quietly when
        /// nothing is selected or when no stored row matches.
        /// </summary>
        private void OpenMedsPatientChartCommand(Object model)
        {
            if (this.patientChartMedsIVViewModel.SelectedPatientChartMeds == null)
            {
                return;
            }
            Dictionary<String,object> criteria = this.CreateMedsCriteria(this.chartDetails.PRID, this.patientChartMedsIVViewModel.SelectedPatientChartMeds.MedSeq);

            var tableRow = this.patientChartMedsIVService.GetTableRow(TableStringDeclarations.PR_PRIOR_MEDS, criteria);

            if ((tableRow.RowState == TableRowState.New))
            {
                return;
            }

            this.patientChartPtaMedsController = this.lazyPatientChartPtaMedsController(this.parentView,this.chartDetails,tableRow,
                this.Tables);

            this.patientChartPtaMedsController.ShowNewWindow(this.parentView, StringDeclarations.Medication + " - Open/Edit", chartModel);

            this.patientChartMedsIVViewModel.CollectionMeds = this.patientChartMedsIVService.GetMedsDataASDataView(this.chartDetails.PRID);
        }

        /// <summary>
        /// Same shape as CreateMedsIVCriteria except that the second key column is MEDSEQ.
        /// </summary>
        private Dictionary<String, object> CreateMedsCriteria(decimal prId, decimal seq)
        {
            var newDictionary = new Dictionary<String, object>();
            newDictionary.Add(ColumnStringDeclarations.PRID, prId);
            newDictionary.Add(ColumnStringDeclarations.MEDSEQ, seq);
            return newDictionary;
        }

        /// <summary>
        /// Enabled only with a current medication selection and exactly one selected item.
        /// </summary>
        private bool CanOpenMedsPatientChartCommand(Object model)
        {
            return (this.patientChartMedsIVViewModel.SelectedPatientChartMeds != null)
                     && (this.patientChartMedsIVViewModel.SelectedPatientChartMedsEnumerable.Count() == 1);
        }
        
        /// <summary>
        /// Removes the selected medication entry after a Yes answer, then reloads the medication
        /// grid and clears its selection; the IV and blood grids are not touched.
        /// </summary>
        private void DeleteMedsPatientChartCommand(Object model)
        {
            if (this.patientChartMedsIVViewModel.SelectedPatientChartMeds == null)
            {
                return;
            }

            var compositeResult = this.messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation, MessageDeclarations.DeleteRecordMessage, CustomDialogIcon.Information, StringDeclarations.Yes, StringDeclarations.No);

            if (compositeResult == CustomDialogResult.Yes)
            {
                this.patientChartMedsIVService.DeleteTableRowBySqlMedsId(this.chartDetails.PRID,
                    this.patientChartMedsIVViewModel.SelectedPatientChartMeds.MedSeq);

                this.patientChartMedsIVViewModel.CollectionMeds =
                     this.patientChartMedsIVService.GetMedsDataASDataView(this.chartDetails.PRID);

                this.patientChartMedsIVViewModel.SelectedPatientChartMeds = null;
            }
        }
        /// <summary>
        /// Same single-selection rule as CanOpenMedsPatientChartCommand.
        /// </summary>
        private bool CanDeleteMedsPatientChartCommand(Object model)
        {
            return (this.patientChartMedsIVViewModel.SelectedPatientChartMeds != null)
                     && (this.patientChartMedsIVViewModel.SelectedPatientChartMedsEnumerable.Count() == 1);
        }

        #endregion

        #region Blood Admin Order Button Commands

        /// <summary>
        /// Builds a blood product row keyed by PRID, a sequence from GetBloodAdminSequence (called
        /// with 1) and PTA set to 1. PRID is written whatever the row state, and no New check is
        /// made, unlike the IV and medication flows.
        /// </summary>
        private void NewBloodProductCommand(Object model)
        {
            var mcRidesSequenceNumber = 1;
            var tableRow = this.patientChartMedsIVService.GetTableRow(TableStringDeclarations.PR_BLOOD_PRODUCTS,
                                new Dictionary<string, dynamic>
                                        {
                                            {
                                                ColumnStringDeclarations.PRID,
                                                this.chartDetails.PRID
                                            },
                                            {
                                                ColumnStringDeclarations.SEQ,
                                                this.patientChartMedsIVService.GetBloodAdminSequence(this.chartDetails.PRID, mcRidesSequenceNumber)
                                            },
                                            {
                                                ColumnStringDeclarations.PTA,
                                                1
                                            }
                                        });
            tableRow[ColumnStringDeclarations.PRID] = this.chartDetails.PRID;
            // The blood product factory takes only the row; the shared Tables dictionary is not
            // passed.
            this.BloodProductAdminController = this.lazyBloodProductAdminPtaController(tableRow);
             
            this.BloodProductAdminController.ShowNewWindow(this.parentView,StringDeclarations.BloodProduct + " - New",chartModel);
            // Reloaded once ShowNewWindow returns, so a saved administration appears in the list.
            this.patientChartMedsIVViewModel.CollectionBloodProductAdmin =
                this.patientChartMedsIVService.GetBloodProductAdminASDataView(this.chartDetails.PRID);

        }

        /// <summary>
        /// Opens the selected blood product record by PRID, its Seq and PTA 1. The row state is not
        /// checked, so whatever row GetTableRow returns is handed to the editor, and with no
        /// selection nothing happens.
        /// </summary>
        private void OpenBloodProductCommand(Object model)
        {
            if (this.patientChartMedsIVViewModel.SelectedBloodProducts != null)
            {
                var tableRow = this.patientChartMedsIVService.GetTableRow(TableStringDeclarations.PR_BLOOD_PRODUCTS,
                                              new Dictionary<string, dynamic>
                                                {
                                                    {
                                                          ColumnStringDeclarations.PRID,
                                                          this.chartDetails.PRID
                                                    },
                                                    {
                                                          ColumnStringDeclarations.SEQ,
                                                          this.patientChartMedsIVViewModel.SelectedBloodProducts.Seq
                                                    },
                                                    {
                                                          ColumnStringDeclarations.PTA,
                                                          1
                                                    }
                                                });
                // PRID is stamped on the fetched row before it reaches the editor, as in the New
                // handler.
                tableRow[ColumnStringDeclarations.PRID] = this.chartDetails.PRID;

                this.BloodProductAdminController = this.lazyBloodProductAdminPtaController(tableRow);

                this.BloodProductAdminController.ShowNewWindow(this.parentView, StringDeclarations.BloodProduct + " - Open/Edit",chartModel);
                this.patientChartMedsIVViewModel.CollectionBloodProductAdmin =
                    this.patientChartMedsIVService.GetBloodProductAdminASDataView(this.chartDetails.PRID);

            }
        }

        /// <summary>
        /// Uses SelectedBloodProductAdminEnumerable, not SelectedPatientChartIVEnumerable, for the
        /// exactly-one-item rule.
        /// </summary>
        private bool CanOpenBloodProductCommand(Object model)
        {
            return (this.patientChartMedsIVViewModel.SelectedBloodProducts != null)
                      && (this.patientChartMedsIVViewModel.SelectedBloodProductAdminEnumerable.Count() == 1);
        }

        /// <summary>
        /// Deletes the selected blood product record by PRID and Seq after a Yes answer, then
        /// reloads that grid and clears its selection.
        /// </summary>
        private void DeleteBloodProductCommand(Object model)
        {
            if (this.patientChartMedsIVViewModel.SelectedBloodProducts == null)
            {
                return;
            }

            var compositeResult = this.messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation, MessageDeclarations.DeleteRecordMessage, CustomDialogIcon.Information, StringDeclarations.Yes, StringDeclarations.No);

            if (compositeResult == CustomDialogResult.Yes)
            {
                this.patientChartMedsIVService.DeleteTableRowBySqlBloodProductId(this.chartDetails.PRID,patientChartMedsIVViewModel.SelectedBloodProducts.Seq);

                this.patientChartMedsIVViewModel.CollectionBloodProductAdmin = this.patientChartMedsIVService.GetBloodProductAdminASDataView(this.chartDetails.PRID);

                this.patientChartMedsIVViewModel.SelectedBloodProducts = null;
            }
        }
        /// <summary>
        /// Same rule as CanOpenBloodProductCommand: a current selection and exactly one selected
        /// item.
        /// </summary>
        private bool CanDeleteBloodProductCommand(Object model)
        {
            return (this.patientChartMedsIVViewModel.SelectedBloodProducts != null)
                     && (this.patientChartMedsIVViewModel.SelectedBloodProductAdminEnumerable.Count() == 1);
        }

        #endregion

        /// <summary>
        /// Only acts when disposing is true: the base controller is disposed first, then the IV and
        /// medication editors most recently created, skipping whichever was never created.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                base.Dispose(disposing);
                if (this.patientChartPtaIVController != null)
                {
                    this.patientChartPtaIVController.Dispose();
                }
                if (this.patientChartPtaMedsController != null)
                {
                    this.patientChartPtaMedsController.Dispose();
                }
            }
        }
    }
}
