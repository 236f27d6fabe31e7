/*
 * Drives a list screen of injury assessment groups for one chart. AttachModel wires the view
 * model's commands to private handlers, reads the services row to set pertinent-negative mode, and
 * loads the groups. UpdateInjuryAssessmentGroups rebuilds the groups by asking the survey service
 * for each Seq from 1 to the total count, and it builds a text summary for each group.
 * Property-change listeners load the assessments and details for the current selection, and the
 * mode flag picks pertinent or plain queries. Edit, copy and delete work through a
 * SecondarySurveyController from the injected factory and then reload the list; messenger
 * broadcasts also cause a reload until Dispose unregisters.
 */
namespace pelsaZo.Application.Controllers {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using pelsaZo.Application.Services.Interfaces;
    using pelsaZo.Application.ViewModels;
    using pelsaZo.Data.Repositories;
    using pelsaZo.Domain;
    using pelsaZo.Framework;
    using pelsaZo.Framework.Messaging;
    using pelsaZo.Framework.Services.Interfaces;

    public class InjuryAssessmentController : Controller {
        /// <summary>
        /// Set by AttachModel and read by every handler, so AttachModel must run before any
        /// command, listener or messenger callback fires; UpdateRecords is the only handler that
        /// checks it for null.
        /// </summary>
        private InjuryAssessmentViewModel _injuryAssessmentViewModel;

        //Reopen(Edit) of a Secondary Survey)
        private readonly Func<ChartDetails, InjuryAssessmentGroups, SecondarySurveyController>
            lazySecondarySurveyController;

        private readonly ChartDetails _chartDetails;
        private readonly IView parentWindow;
        private readonly ISecondarySurveyService _surveyService;
        readonly IMessageBoxService messageBoxService;
        private readonly IMessenger messenger;
        /// <summary>
        /// Keyed by table name, with each row indexed by column name. TryUpdateMentalNeuroGridBoxes
        /// reads the SERVICES and TB_DATAPOINTS rows and writes GRIDBOXTABLE entries back, so the
        /// caller's dictionary is shared and changed in place.
        /// </summary>
        private Dictionary<string, TableRow> _tables;
        private readonly IChartService _chartService;

        public InjuryAssessmentController(ChartDetails chartDetails, IView parentWindow,
            Func<ChartDetails, InjuryAssessmentGroups, SecondarySurveyController> lazySecondarySurveyController,
            ISecondarySurveyService surveyService, IMessageBoxService messageBoxService, IMessenger messenger,
            IChartService chartService) {
            _chartService = chartService;
            _chartDetails = chartDetails;
            this.parentWindow = parentWindow;
            _surveyService = surveyService;
            this.messageBoxService = messageBoxService;
            this.messenger = messenger;
            this.lazySecondarySurveyController = lazySecondarySurveyController;
        }

        /// <summary>
        /// Commands are wired first. The groups collection is created before
        /// UpdateInjuryAssessmentGroups fills it. The two named listeners react only to their
        /// selection property, while the unnamed third gets every property change and filters for
        /// IsSelected itself.
        /// </summary>
        public void AttachModel(InjuryAssessmentViewModel model, Dictionary<string, TableRow> tables) {
            _tables = tables;
            _injuryAssessmentViewModel = model;
            _injuryAssessmentViewModel.NewAssessmentCommand =
                new RelayCommand<InjuryAssessmentViewModel>(NewAssessmentCommand, CanNewAssessmentCommand);
            _injuryAssessmentViewModel.AddEditAssessmentCommand = new RelayCommand<InjuryAssessmentViewModel>(
                AddEditAssessmentCommand,
                CanAddEditAssessmentCommand);
            _injuryAssessmentViewModel.DeleteAssessmentCommand = new RelayCommand<InjuryAssessmentViewModel>(
                DeleteAssessmentCommand,
                CanDeleteAssessmentCommand);
            _injuryAssessmentViewModel.DoubleClickCommand = new RelayCommand<InjuryAssessmentViewModel>(OpenOnDoubleClick);
            _injuryAssessmentViewModel.CopyAssessmentCommand =
                new RelayCommand<InjuryAssessmentViewModel>(CopyAssessmentCommand, CanCopyAssessmentCommand);
            // An empty filter dictionary is passed, and the returned row is indexed by column
            // name.
            var servicesData = _surveyService.GetTableRow(TableStringDeclarations.SERVICES,
                new Dictionary<string, object>());
            // Convert.ToInt32 turns a null value into 0, so a missing flag leaves the mode off;
            // only 1 turns it on, and it also hides IsAssessmentVisible.
            model.IsPRNEGATIVEApplied =
                Convert.ToInt32(servicesData[ColumnStringDeclarations.PR_PERTNEG]) == 1; //Is Negative Pertinent
            model.IsAssessmentVisible = !model.IsPRNEGATIVEApplied;
            _injuryAssessmentViewModel.InjuryAssessmentsGroups =
                new ObservableCollection<InjuryAssessmentGroups>();
            UpdateInjuryAssessmentGroups();
            AddWeakEventListener(_injuryAssessmentViewModel, UpdateInjuryAssessment, "SelectedInjuryAssessmentGroup");
            AddWeakEventListener(_injuryAssessmentViewModel, UpdateInjuryAssessmentDetails, "SelectedInjuryAssessment");
            AddWeakEventListener(_injuryAssessmentViewModel, OnSelectAll);
            messenger.Register<object>(this, UpdateRecords);
        }

        /// <summary>
        /// Counts by the chart's PRID; UpdateInjuryAssessmentGroups uses the result as the upper
        /// Seq bound.
        /// </summary>
        private void UpdateTotalAssessments() {
            _injuryAssessmentViewModel.TotalAssessments = _surveyService.GetTotalAssessments(_chartDetails.PRID);
        }

        /// <summary>
        /// Builds a group's summary by grouping rows by LocationId, in order of first appearance.
        /// For each location it writes the listed assessments as "Subarea - a,b;", then one finding
        /// as "Subarea Findings - text;", then the not-present assessments as "Subarea Not Present
        /// - c;". For example, two rows for Subarea Arm, both Present Yes with Swelling and Pain,
        /// give "Arm - Swelling,Pain;", and the final trim removes the closing ";".
        /// </summary>
        private string GenerateSummary(ObservableCollection<InjuryAssessment> Assessments) {
            string summary = null;
            string assessments = null;
            string findings = null;
            string notPresent = null;
            foreach (var locationGroup in Assessments.GroupBy(c => c.LocationId)) {
                foreach (InjuryAssessment injury in locationGroup) {
                    // In pertinent-negative mode a row counts only if Present or NotPresent equals
                    // "Yes", and rows with neither are skipped; with the mode off, every non-blank
                    // assessment is listed.
                    if (_injuryAssessmentViewModel.IsPRNEGATIVEApplied) {
                        if (!string.IsNullOrWhiteSpace(injury.Assessments.ToSafeString())) {
                            if (Equals(injury.Present, "Yes")) {
                                // The subarea prefix comes from the first row that contributes,
                                // and later rows only add their assessment and a comma.
                                if (assessments == null) assessments = injury.Subarea + " - ";
                                assessments += injury.Assessments + ",";
                            } else if (Equals(injury.NotPresent, "Yes")) {
                                if (notPresent == null) notPresent = injury.Subarea + " Not Present - ";
                                notPresent += injury.Assessments + ",";
                            }
                        }
                    } else {
                        if (!string.IsNullOrWhiteSpace(injury.Assessments.ToSafeString())) {
                            if (assessments == null) assessments = injury.Subarea + " - ";
                            assessments += injury.Assessments + ",";
                        }
                    }

                    // Keeps one findings entry per location: once findings is non-blank, later
                    // rows' findings are ignored until the reset after this location.
                    if (string.IsNullOrWhiteSpace(findings) &&
                        !string.IsNullOrWhiteSpace(injury.Findings.ToSafeString())) {
                        findings += injury.Subarea + " Findings - " + injury.Findings + ";";
                    }
                }

                // Replaces the trailing comma with the semicolon that ends this part.
                if (!string.IsNullOrWhiteSpace(notPresent)) {
                    notPresent = notPresent.Remove(notPresent.Length - 1) + ";";
                }

                if (!string.IsNullOrWhiteSpace(assessments)) {
                    assessments = assessments.Remove(assessments.Length - 1) + ";";
                }

                // Null parts concatenate as empty. The three accumulators are reset so that the
                // next location starts fresh.
                summary += assessments + findings + notPresent;
                findings = null;
                notPresent = null;
                assessments = null;
            }

            // Removes the last character, which is the ";" that ends the final part.
            if (summary.Length > 0) {
                return summary.Remove(summary.Length - 1);
            }

            return summary;
        }

        /// <summary>
        /// Rebuilds the group list from the service.
        /// </summary>
        public void ReopenCommand(InjuryAssessmentViewModel model) {
            UpdateInjuryAssessmentGroups();
        }

        /// <summary>
        /// Listener for SelectedInjuryAssessmentGroup that loads the rows for the selected group's
        /// PRID and Seq. With no group selected, it queries by ChartId with Seq 0.
        /// </summary>
        void UpdateInjuryAssessment(object source, PropertyChangedEventArgs e) {
            var model = source as InjuryAssessmentViewModel;
            if (model.IsPRNEGATIVEApplied) {
                if (model.SelectedInjuryAssessmentGroup != null) {
                    _injuryAssessmentViewModel.InjuryAssessments =
                        _surveyService.GetPertinentInjuryAssessments(
                            model.SelectedInjuryAssessmentGroup.PRID,
                            model.SelectedInjuryAssessmentGroup.Seq);
                } else {
                    _injuryAssessmentViewModel.InjuryAssessments =
                        _surveyService.GetPertinentInjuryAssessments((decimal)_chartDetails.ChartId, 0);
                }
            } else {
                if (model.SelectedInjuryAssessmentGroup != null) {
                    _injuryAssessmentViewModel.InjuryAssessments =
                        _surveyService.GetInjuryAssessments(
                            model.SelectedInjuryAssessmentGroup.PRID,
                            model.SelectedInjuryAssessmentGroup.Seq);
                } else {
                    _injuryAssessmentViewModel.InjuryAssessments =
                        _surveyService.GetInjuryAssessments((decimal)_chartDetails.ChartId, 0);
                }
            }
        }

        /// <summary>
        /// Listener for SelectedInjuryAssessment that works one level down, keyed by PRID,
        /// LocationId and Seq. With nothing selected, it falls back to ChartId with location and
        /// Seq both 0.
        /// </summary>
        void UpdateInjuryAssessmentDetails(object source, PropertyChangedEventArgs e) {
            var model = source as InjuryAssessmentViewModel;
            if (model.IsPRNEGATIVEApplied) {
                if (model.SelectedInjuryAssessment != null) {
                    _injuryAssessmentViewModel.InjuryAssessmentDetails =
                        _surveyService.GetPertinentInjuryAssessmentDetails(
                            model.SelectedInjuryAssessment.PRID,
                            model.SelectedInjuryAssessment.LocationId,
                            model.SelectedInjuryAssessment.Seq);
                } else {
                    _injuryAssessmentViewModel.InjuryAssessmentDetails =
                        _surveyService.GetPertinentInjuryAssessmentDetails((decimal)_chartDetails.ChartId, 0, 0);
                }
            } else {
                if (model.SelectedInjuryAssessment != null) {
                    _injuryAssessmentViewModel.InjuryAssessmentDetails =
                        _surveyService.GetInjuryAssessmentDetails(
                            model.SelectedInjuryAssessment.PRID,
                            model.SelectedInjuryAssessment.LocationId,
                            model.SelectedInjuryAssessment.Seq);
                } else {
                    _injuryAssessmentViewModel.InjuryAssessmentDetails =
                        _surveyService.GetInjuryAssessmentDetails((decimal)_chartDetails.ChartId, 0, 0);
                }
            }
        }

        /// <summary>
        /// Opens the survey screen for the selected group, which may be null, and does not reload
        /// the list afterwards.
        /// </summary>
        private void NewAssessmentCommand(InjuryAssessmentViewModel model) {
            var injuryAssessmentGroups = model.SelectedInjuryAssessmentGroup;

            lazySecondarySurveyController(_chartDetails, injuryAssessmentGroups).ShowAsMainWindow(parentWindow);
        }

        /// <summary>
        /// The new command is always enabled.
        /// </summary>
        private bool CanNewAssessmentCommand(InjuryAssessmentViewModel model) {
            return true;
        }

        /// <summary>
        /// A double-click takes the same path as edit and ignores a null parameter.
        /// </summary>
        private void OpenOnDoubleClick(InjuryAssessmentViewModel model) {
            if (model != null) {
                AddEditAssessmentCommand(model);
            }
        }

        /// <summary>
        /// Edits the first checked group. With nothing checked, it opens a new group whose Seq is
        /// one past the highest listed Seq. The list is reloaded after the screen call returns
        /// so the changes show.
        /// </summary>
        private void AddEditAssessmentCommand(InjuryAssessmentViewModel model) {
            InjuryAssessmentGroups injuryAssessmentGroups = new InjuryAssessmentGroups();
            // Reads the controller's own view model, not the command parameter.
            var itemsChecked = _injuryAssessmentViewModel.InjuryAssessmentsGroups.Where(c => c.IsChecked).ToList();
            if (itemsChecked.Count() > 0) {
                injuryAssessmentGroups = itemsChecked[0];
            }
            else {
                // For example, listed Seqs 1, 2 and 4 give 5; an empty list gives 0 from
                // DefaultIfEmpty, so the new Seq is 1.
                injuryAssessmentGroups.Seq = _injuryAssessmentViewModel.InjuryAssessmentsGroups
                    .Select(c => c.Seq).DefaultIfEmpty().Max() + 1;
            }
            lazySecondarySurveyController(_chartDetails, injuryAssessmentGroups).ShowAsMainWindow(parentWindow);
            UpdateInjuryAssessmentGroups();
        }

        /// <summary>
        /// Enabled while zero or one group is checked, so the command serves as both add and edit;
        /// two or more checked groups disable it.
        /// </summary>
        private bool CanAddEditAssessmentCommand(InjuryAssessmentViewModel model) {
            if (model != null) {
                if (model.InjuryAssessmentsGroups.Count(c => c.IsChecked) <= 1) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only an explicit No cancels, and any other dialog result goes ahead. For each checked
        /// group, the service deletes the body assessments, the pertinent ones (only in
        /// pertinent-negative mode) and the body findings by Seq. A hidden survey controller then
        /// deletes each row's body part by LocationId. The neuro and mental grid data are refreshed
        /// for each group, and the list is reloaded once at the end.
        /// </summary>
        private void DeleteAssessmentCommand(InjuryAssessmentViewModel model) {
            CustomDialogResult result = messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation,
                MessageDeclarations.DeleteRecordMessage,
                CustomDialogIcon.Warning, StringDeclarations.Yes, StringDeclarations.No);
            if (result == CustomDialogResult.No) {
                return;
            }
            foreach (var item in GetCheckedAssessment(model)) {
                var seq = item.Seq;
                _surveyService.DeleteBodyAssessments(_chartDetails.ChartId, seq);
                if (model.IsPRNEGATIVEApplied) {
                    _surveyService.DeletePertinentBodyAssessments(_chartDetails.ChartId, seq);
                }
                _surveyService.DeleteBodyFindings(_chartDetails.ChartId, seq);
                var controller = lazySecondarySurveyController(_chartDetails, item);
                // The controller is put into hidden mode before DeleteBodyPartAssessment is called
                // on it.
                controller.OpenInHiddenMode();
                decimal BodyAreaID;
                foreach (var injury in item.Assessments) {
                    BodyAreaID = injury.LocationId;
                    controller.DeleteBodyPartAssessment(BodyAreaID);
                }
                #region Neuro
                TryUpdateMentalNeuroGridBoxes();
                #endregion
            }
            UpdateInjuryAssessmentGroups();
        }
        /// <summary>
        /// ToList takes a snapshot, so the checked set is fixed before any deletion or copy starts.
        /// </summary>
        private List<InjuryAssessmentGroups> GetCheckedAssessment(InjuryAssessmentViewModel model) {
            return model.InjuryAssessmentsGroups.Where(c => c.IsChecked).ToList();
        }
        /// <summary>
        /// Reads PR_ASSESS_EXT and DP_ASSESS_EXT from the cached tables, asks the chart service for
        /// the picklist version, and reloads the mental and neuro grid data. "V3" uses the PR_EXAM
        /// query with "12" and "13", and any other version uses the V2 query on PR_ASSESS_SELECT
        /// with the MENTAL and NEURO names. The results replace the GRIDBOXTABLE entries in the
        /// shared dictionary.
        /// </summary>
        private void TryUpdateMentalNeuroGridBoxes() {
            var chartId = Convert.ToInt32(_tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_ASSESS_EXT].ToSafeString());
            var dataElementType = Convert.ToInt32(_tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_ASSESS_EXT].ToSafeString());
            IEnumerable<MultiSelectionTable> neuroStatusMentaltableData;
            IEnumerable<MultiSelectionTable> neuroStatustableData;
            var nemsisVersion = _chartService.GetNemsisPickListVersion(dataElementType, chartId);
            if (nemsisVersion == "V3") {
                neuroStatusMentaltableData =
                    _chartService.GetNeuroMentalPertinentTableRecordV3(TableStringDeclarations.PR_EXAM,
                        _chartDetails.PRID, "TB_PRMENTAL_ASSESS", "12");
                neuroStatustableData =
                    _chartService.GetNeuroMentalPertinentTableRecordV3(TableStringDeclarations.PR_EXAM,
                        _chartDetails.PRID, "TB_PRNEURO_ASSESS", "13");
            }
            else {
                neuroStatusMentaltableData =
                    _chartService.GetNeuroMentalPertinentTableRecordV2(TableStringDeclarations.PR_ASSESS_SELECT,
                        _chartDetails.PRID, "TB_PRMENTAL_ASSESS", StringDeclarations.MENTAL);
                neuroStatustableData =
                    _chartService.GetNeuroMentalPertinentTableRecordV2(TableStringDeclarations.PR_ASSESS_SELECT,
                        _chartDetails.PRID, "TB_PRNEURO_ASSESS", StringDeclarations.NEURO);
            }
            _tables["PR_ASSESS_SELECT"]["GRIDBOXTABLE"] = neuroStatusMentaltableData;
            _tables["PR_ASSESSNEURO_SELECT"]["GRIDBOXTABLE"] = neuroStatustableData;
        }

        /// <summary>
        /// The checked groups are captured before the dialog. Each group is rebuilt as a survey
        /// view model and saved as new body assessments. Rows fold into one BodyAreaAssessment for
        /// each run of equal LocationId, and a new area starts when the location changes. For
        /// example, locations 5, 5, 7 give two areas: 5 with two values and 7 with one.
        /// </summary>
        private void CopyAssessmentCommand(InjuryAssessmentViewModel model) {
            var itemsChecked = GetCheckedAssessment(model);
            CustomDialogResult result = messageBoxService.ShowYesNo("Copy - Confirm",
                MessageDeclarations.CopyRecordMessage,
                CustomDialogIcon.Warning, StringDeclarations.Yes, StringDeclarations.No);
            if (result == CustomDialogResult.No) {
                return;
            }

            foreach (var item in itemsChecked) {
                var data = new SecondarySurveyAssessmentViewModel();
                data.IsPRNEGATIVEApplied = model.IsPRNEGATIVEApplied;
                data.Assessments = new ObservableCollection<BodyAreaAssessment>();
                // The first row's location seeds the first area.
                var subareaId = item.Assessments[0].LocationId;
                // The LocationId goes through its string form to an int, which is cast to
                // HumanBodyPart.
                var bodyareaAssessment = new BodyAreaAssessment((HumanBodyPart)int.Parse(subareaId.ToString()));
                foreach (var s in item.Assessments) {
                    // Only consecutive rows merge, so a location that appears again after another
                    // one starts a second area.
                    if (subareaId != s.LocationId) {
                        data.Assessments.Add(bodyareaAssessment);
                        bodyareaAssessment =
                            new BodyAreaAssessment((HumanBodyPart)int.Parse(s.LocationId.ToString()));
                        subareaId = s.LocationId;
                    }

                    // "Yes" maps to 1 and any other value maps to 0, for both flags.
                    var present = s.Present.ToSafeString() == "Yes" ? 1 : 0;
                    var notPresent = s.NotPresent.ToSafeString() == "Yes" ? 1 : 0;
                    bodyareaAssessment.Assessment.Add(new FilteredLookupValue() {
                        Value = s.ExamValue, Criteria = s.LocationId, CustomIdCmdFac = s.CmdFacId, Present = present,
                        NotPresent = notPresent
                    });
                    // Each row overwrites the area's Findings, so an area keeps the findings of
                    // its last row.
                    bodyareaAssessment.Findings = s.Findings;
                }

                data.Assessments.Add(bodyareaAssessment);
                data.Assessments[data.Assessments.Count - 1].Findings =
                    item.Assessments[item.Assessments.Count - 1].Findings;
                // A new controller for each group saves the rebuilt data, and the list is reloaded
                // once after all the copies.
                lazySecondarySurveyController(_chartDetails, item).SaveBodyAssessments(data);
            }

            UpdateInjuryAssessmentGroups();
        }

        /// <summary>
        /// Copy needs at least one checked group.
        /// </summary>
        private bool CanCopyAssessmentCommand(InjuryAssessmentViewModel model) {
            if (model != null) {
                if (model.InjuryAssessmentsGroups.Count(c => c.IsChecked) >= 1) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Delete needs at least one checked group, the same rule as copy.
        /// </summary>
        private bool CanDeleteAssessmentCommand(InjuryAssessmentViewModel model) {
            if (model != null && model.InjuryAssessmentsGroups.Count(c => c.IsChecked) >= 1) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Messenger callback for any object message. It reloads the list and clears the selected
        /// assessment, and it does nothing before AttachModel has run.
        /// </summary>
        private void UpdateRecords(object obj) {
            if (_injuryAssessmentViewModel != null) {
                UpdateInjuryAssessmentGroups();
                _injuryAssessmentViewModel.SelectedInjuryAssessment = null;
            }
        }

        /// <summary>
        /// Clears the three collections and then asks for each Seq from 1 to TotalAssessments. A
        /// group is added only when that Seq returns rows, so gaps are skipped; for example, a
        /// total of 3 with rows only for Seq 1 and 3 gives two groups. Group fields come from the
        /// first row, and every group ends unchecked with select-all off.
        /// </summary>
        private void UpdateInjuryAssessmentGroups() {
            if (_injuryAssessmentViewModel.InjuryAssessmentsGroups != null)
                _injuryAssessmentViewModel.InjuryAssessmentsGroups.Clear();
            if (_injuryAssessmentViewModel.InjuryAssessments != null)
                _injuryAssessmentViewModel.InjuryAssessments.Clear();
            if (_injuryAssessmentViewModel.InjuryAssessmentDetails != null)
                _injuryAssessmentViewModel.InjuryAssessmentDetails.Clear();
            UpdateTotalAssessments();
            for (var index = 1; index <= _injuryAssessmentViewModel.TotalAssessments; index++) {
                var injuryAssessments = _injuryAssessmentViewModel.IsPRNEGATIVEApplied
                    ? _surveyService.GetPertinentInjuryAssessmentDetailsBySeq((decimal)_chartDetails.ChartId, (decimal)index)
                    : _surveyService.GetInjuryAssessmentDetailsBySeq((decimal)_chartDetails.ChartId, (decimal)index);

                if (injuryAssessments.Count > 0) {
                    var injuryAssessmentdata = new InjuryAssessmentGroups() {
                        PRID = injuryAssessments[0].PRID,
                        Assessments = injuryAssessments,
                        AssessmentDateTime = injuryAssessments[0].AssessmentDateTime,
                        Seq = injuryAssessments[0].Seq
                    };
                    injuryAssessmentdata.Summary = GenerateSummary(injuryAssessments);
                    _injuryAssessmentViewModel.InjuryAssessmentsGroups.Add(injuryAssessmentdata);
                }
            }

            _injuryAssessmentViewModel.InjuryAssessmentsGroups.ForEach(c => { c.IsChecked = false; });
            _injuryAssessmentViewModel.IsSelected = false;
        }

        /// <summary>
        /// Receives every property change on the view model, but only IsSelected copies its value
        /// into each group's IsChecked.
        /// </summary>
        void OnSelectAll(object source, PropertyChangedEventArgs e) {
            if (e.PropertyName == StringDeclarations.IsSelected) {
                _injuryAssessmentViewModel.InjuryAssessmentsGroups.ForEach(
                    c => { c.IsChecked = _injuryAssessmentViewModel.IsSelected; });
            }
        }

        /// <summary>
        /// Unregisters from the messenger so UpdateRecords stops firing. Base disposal runs only
        /// when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                messenger.Unregister<object>(this);
                base.Dispose(disposing);
            }
        }
    }
}
