/*
 * Drives the secondary survey screen: it loads patient, exam, drawing and burn rows into `Tables`,
 * builds the body-area assessments and burn assessment shown by three child view models, and
 * writes everything back when `SaveCommand` runs. `CreateTable` must fill `PT_MAIN`, `PR_ASSESS`,
 * `PR_EXAM_DRAWING`, `PR_BURNS` and `TB_DATAPOINTS` before `PerformSpecificAction` reads them.
 * Clicks on the body drawing reach `OnBodyPartSelected` and `UpdateBodyAssessment`, which refill
 * the `BODYASSESSMENT` lookup and the current assessment. The child view models and the controller
 * share the model's `AssessedBodyPart`, `AnnotatedBodyPart` and burn adorner dictionaries. Saving
 * deletes the rows loaded at start-up and reinserts them from what is on screen. Annotation blobs
 * are stored with `BinaryFormatter`, and a binder limits the types that reading them may create.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Adorners;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Xml.Serialization;
using Color = System.Windows.Media.Color;

namespace pelsaZo.Application.Controllers
{
	/// <summary>
	/// Each child view model is fetched from `ViewModels` by its `SecondarySurveyVm` name and cast
	/// with `as`, so the keys set in `CreateViewModels` must match every lookup below.
	/// </summary>
	public class SecondarySurveyController : BaseController<SecondarySurveyViewModel, ISecondarySurveyView>
	{
		#region Private Fields

		/// <summary>
		/// Its `Seq` chooses which assessment and findings rows `PerformSpecificAction` loads and
		/// which rows `SetDefaultsCommand` deletes. Loaded areas get this `Seq` before they are
		/// shown.
		/// </summary>
		private InjuryAssessmentGroups _selectedInjuryAssessmentGroups;
		/// <summary>
		/// `ChartId` is written as `PRID` in most exam and burn rows, while `PRID` keys the
		/// drawing, burn-annotation and exam lookup rows. `PTID` keys the patient row. `Gender` is
		/// rewritten when the body type changes on save.
		/// </summary>
		private readonly ChartDetails _chartDetails;
		/// <summary>
		/// Holds the full `BODYASSESSMENT` filtered lookup, loaded once in the constructor. Stored
		/// rows are mapped back onto these shared items, so `Present` and `NotPresent` flags set
		/// during loading live on these objects.
		/// </summary>
		private readonly IEnumerable<FilteredLookupValue> _allBodyAssessments;
		/// <summary>
		/// Builds the sub-part picker for an adorner that has sub parts. `OnBodyPartSelected` calls
		/// it once per selection, so each dialog starts from a fresh view model.
		/// </summary>
		private readonly Func<IAdorner, BodyPartSelectionViewModel> _lazyBodyPartSelectionViewModel;

		private readonly ISecondarySurveyService _surveyService;

		private readonly IMessenger _messenger;
		private readonly IMessageBoxService _messageBoxService;

		/// <summary>
		/// Holds the assessment rows read at load time. Their `Seq` values drive the deletes in
		/// `SaveBodyAssessmentDetails`, and the first `Seq` is reused for new areas in
		/// `SaveBodyAssessments`.
		/// </summary>
		private ObservableCollection<FilteredLookupValue> _originalBodyAssessments;
		/// <summary>
		/// Read only when pertinent negatives apply (`PR_PERTNEG` == 1). Otherwise it stays null,
		/// and every read of it is behind the same flag.
		/// </summary>
		private ObservableCollection<FilteredLookupValue> _originalPertinentBodyAssessments;
		/// <summary>
		/// Holds the findings rows read at load time. Each one is deleted by `Seq` before findings
		/// are rewritten on save.
		/// </summary>
		private ObservableCollection<AssessmentFindings> _originalBodyFindings;

		//for securing concurrency issue while deleting and saving burns
		private static readonly object fileLock = new object();
		/// <summary>
		/// Both locks are static, so they are shared by every controller instance.
		/// `DeleteBodyPartAssessment` takes them one after the other, never together.
		/// </summary>
		private static readonly object lockRemoveBurn = new object();
		private static readonly object lockSaveBurn = new object();

		#endregion

		#region Constructor

		/// <summary>
		/// Stores the services and `ChartDetails`, then makes the model's body-part click call
		/// `OnBodyPartSelected`. It also listens for operation-mode changes and loads the full
		/// body-assessment lookup that every later filtering step works from.
		/// </summary>
		public SecondarySurveyController(ChartDetails chartDetails, InjuryAssessmentGroups selectedInjuryAssessmentGroups,
			SecondarySurveyViewModel model, Func<IAdorner, BodyPartSelectionViewModel> lazyBodyPartSelectionViewModel,
			ILookupService lookupService, ISecondarySurveyService surveyService, IMessenger messenger, IMessageBoxService messageBoxService)
		{
			_chartDetails = chartDetails;
			_selectedInjuryAssessmentGroups = selectedInjuryAssessmentGroups;
			Model = model;
			LookupService = lookupService;
			_surveyService = surveyService;
			_messenger = messenger;
			_lazyBodyPartSelectionViewModel = lazyBodyPartSelectionViewModel;
			_messageBoxService = messageBoxService;

			Model.OnBodyPartSelection = OnBodyPartSelected;
			Model.DisplayTitle = "Secondary Survey - Injury/Assessment/Findings";

			// Only changes to `SelectedOperationMode` reach `OnOperationChanged`, which swaps the
			// child view shown beside the body drawing.
			AddWeakEventListener(Model, OnOperationChanged, "SelectedOperationMode");
			_allBodyAssessments = LookupService.GetFilteredLookupFor("BODYASSESSMENT");
		}

		#endregion


		#region Public Methods
		/// <summary>
		/// Clears every adorner for one body part in the active burn mode (TBSA or rule of 9), then
		/// rewrites all burn data from the adorners that remain. Any exception is logged to file
		/// and database and not rethrown. The model is closed in `finally`, so the screen closes
		/// whether or not the save worked.
		/// </summary>
		public void DeleteBodyPartAssessment(decimal bodyPartId)
		{
			try
			{
				// The decimal goes through `int`, which truncates toward zero: 12m becomes
				// `HumanBodyPart` 12, and 12.7m also becomes 12.
				var bodyPart = (HumanBodyPart)(int)bodyPartId;

				Dictionary<HumanBodyView, List<IAdorner>> burnBodyParts;
				// Uses the same `IsTotalBody` test as `SaveBurnAssessmentDetails`, so the adorners
				// cleared here are the same set that the save then reads back.
				if ((ViewModels[SecondarySurveyVm.BurnAssessment.ToString()] as SecondarySurveyBurnAssessmentViewModel).Assessment.IsTotalBody)
				{
					burnBodyParts = Model.BodyPartsForTbsa;
				}
				else
				{
					burnBodyParts = Model.BodyPartsForRuleOf9;
				}

				// Removal and save are guarded by different locks. Another caller can run between
				// the two steps.
				lock (lockRemoveBurn)
				{
					RemoveBurntPart(burnBodyParts, bodyPart);
				}

				lock (lockSaveBurn)
				{
					// The save deletes and rebuilds the burn exam rows and burn annotations from
					// the adorners, so the cleared part drops out of the stored data.
					SaveBurnAssessmentDetails();
				}
			}
			catch (Exception ex)
			{
				LogManager.GetLogger(LogType.FileAndDatabase).Error("DeleteBodyPartAssessment : ", ex);
			}
			finally
			{
				Model.Close();
			}
		}

		/// <summary>
		/// Walks every view key, such as front and back, and clears each adorner whose `BodyPartId`
		/// matches. A part drawn in both views is cleared in both.
		/// </summary>
		private void RemoveBurntPart(Dictionary<HumanBodyView, List<IAdorner>> burnBodyParts, HumanBodyPart bodyPart)
		{
			foreach (var burnType in burnBodyParts.Keys)
			{
				foreach (var burntBodyArea in burnBodyParts[burnType])
				{
					if (burntBodyArea.BodyPartId == bodyPart)
					{
						burntBodyArea.Clear();
					}
				}
			}
		}

		#endregion

		#region Base Implementation

        /// <summary>
        /// Loads the whole screen state. It sets patient age and the exam config, wires the
        /// child-view callbacks, and deserializes drawing annotations. It then merges findings,
        /// assessments and pertinent negatives into one `BodyAreaAssessment` per body part, reads
        /// assessment dates, and builds the burn assessment and burn annotations from `PR_BURNS`.
        /// Finally it sets weight data and opens the Information view.
        /// </summary>
        protected override void PerformSpecificAction()
        {
            // `SERVICES` is read again here with an empty key dictionary, as in `CreateTable`,
            // before `PR_PERTNEG` is read from it below.
            Tables[TableStringDeclarations.SERVICES] = _surveyService.GetTableRow(TableStringDeclarations.SERVICES,
                new Dictionary<string, object>());

            // Age, age type and date of birth all come from the `PT_MAIN` row loaded in
            // `CreateTable`.
            Model.TotalDaysOfPatient = OptiMobileContext.GetDayFromPtMain(
                Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.AGE],
                Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.AGE_TYPE].ToSafeString(),
                Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.DOB]);

            // `Convert.ToInt32` turns a null `EXAM_CONFIG` into 0 and throws `FormatException` on
            // non-numeric text.
            Model.NemsisVersion =
                Convert.ToInt32(Tables[TableStringDeclarations.PR_ASSESS][ColumnStringDeclarations.EXAM_CONFIG]);
            Model.UpdateAssessedBodyParts = UpdateAssessedBodyParts;

            // The Information view forwards its body-assessment picks and annotation clicks to the
            // same handlers used for direct clicks on the drawing.
            var informationViewModel =
                ViewModels[SecondarySurveyVm.Information.ToString()] as SecondarySurveyInformationViewModel;
            informationViewModel.OnBodyAssessmentSelection = OnBodyAssessmentSelection;
            informationViewModel.OnBodyPartAnnotationSelection = OnBodyPartSelected;

            // A null `DRAWING` blob gives an empty dictionary, not null, because
            // `GetDeserializedAllAnnotations` starts from a new dictionary.
            Model.AllAnnotations =
                GetDeserializedAllAnnotations(Tables[TableStringDeclarations.PR_EXAM_DRAWING]["DRAWING"] as byte[]);

            _originalBodyAssessments = _surveyService.GetBodyAssessments(_chartDetails.ChartId,
                _selectedInjuryAssessmentGroups.Seq);
            _originalBodyFindings = _surveyService.GetBodyFindings(_chartDetails.ChartId,
                _selectedInjuryAssessmentGroups.Seq);
            var assessmentViewModel =
                ViewModels[SecondarySurveyVm.BodyAssessment.ToString()] as SecondarySurveyAssessmentViewModel;

            // `Convert.ToInt32` of a null column gives 0, so a missing `PR_PERTNEG` means
            // pertinent negatives are off. When they are on, the plain assessment list is hidden.
            assessmentViewModel.IsPRNEGATIVEApplied =
                Convert.ToInt32(Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_PERTNEG]) == 1;
            assessmentViewModel.ISASSESEEMENTLISTVISIBLE = !assessmentViewModel.IsPRNEGATIVEApplied;

            // Collects one `BodyAreaAssessment` per body part. `GetBodyAreaAssessment` finds an
            // existing entry so later loops add to it instead of creating a second one.
            var injuryAssessments = new ObservableCollection<BodyAreaAssessment>();


            if (assessmentViewModel.IsPRNEGATIVEApplied)
                _originalPertinentBodyAssessments =
                    _surveyService.GetPertinentBodyAssessments(_chartDetails.ChartId,
                        _selectedInjuryAssessmentGroups.Seq);

            // Location ids go through `ToString` and `int.Parse`. For example, `LocationId` 12
            // becomes "12" and then `HumanBodyPart` 12.
            foreach (var assessmentFindings in _originalBodyFindings)
            {
                var assessment = GetBodyAreaAssessment(injuryAssessments,
                    (HumanBodyPart)int.Parse(assessmentFindings.LocationId.ToString()));
                if (assessment == null)
                {
                    assessment = new BodyAreaAssessment((HumanBodyPart)int.Parse(assessmentFindings.LocationId.ToString()));
                }

                if (_selectedInjuryAssessmentGroups != null)
                {
                    assessment.Seq = _selectedInjuryAssessmentGroups.Seq;
                }

                // `FindingsId` and `Findings` are copied onto the area, and `UpdateBodyAssessment`
                // later shows them as `CurrentFindings`.
                assessment.FindingsId = decimal.Parse(assessmentFindings.FindingsId.ToString());
                assessment.Findings = assessmentFindings.Findings.ToSafeString();
                injuryAssessments.Add(assessment);
            }

            // `Criteria` holds the body part id of each stored assessment. An area created by the
            // findings loop above is reused.
            foreach (var bodyArea in _originalBodyAssessments)
            {
                var assessment = GetBodyAreaAssessment(injuryAssessments, (HumanBodyPart)int.Parse(bodyArea.Criteria.ToString()));
                var isNewAssessment = assessment == null;

                if (assessment == null)
                {
                    assessment = new BodyAreaAssessment((HumanBodyPart)int.Parse(bodyArea.Criteria.ToString()));
                }

                if (_selectedInjuryAssessmentGroups != null)
                {
                    assessment.Seq = _selectedInjuryAssessmentGroups.Seq;
                }

                // Swaps the stored row for the matching shared lookup item, or null if none
                // matches. Null entries are still added; `SaveBodyAssessments` skips them and
                // `UpdateBodyAssessment` checks them with `?.`.
                var currentAssessment = ValidateFilteredCmdFacAndValue(bodyArea);
                // In pertinent mode, stored positive rows are marked present. Because the item is
                // shared with `_allBodyAssessments`, the flags stay on the lookup item itself.
                if (assessmentViewModel.IsPRNEGATIVEApplied && currentAssessment != null)
                {
                    currentAssessment.Present = 1;
                    currentAssessment.NotPresent = 0;
                }

                assessment.Assessment.Add(currentAssessment);

                if (isNewAssessment)
                {
                    injuryAssessments.Add(assessment);
                }
            }

            // Pertinent-negative rows are marked not present. A value that appears in both lists
            // ends with these flags, since this loop runs last on the same shared item.
            // `SaveBodyAssessments` sends entries with `NotPresent` > 0 to `PR_EXAM_NEGATIVE`.
            if (assessmentViewModel.IsPRNEGATIVEApplied)
            {
                foreach (var bodyArea in _originalPertinentBodyAssessments)
                {
                    var assessment = GetBodyAreaAssessment(injuryAssessments,
                        (HumanBodyPart)int.Parse(bodyArea.Criteria.ToString()));
                    bool isNewAssessment = assessment == null;

                    if (assessment == null)
                    {
                        assessment = new BodyAreaAssessment((HumanBodyPart)int.Parse(bodyArea.Criteria.ToString()));
                    }

                    if (_selectedInjuryAssessmentGroups != null)
                    {
                        assessment.Seq = _selectedInjuryAssessmentGroups.Seq;
                    }

                    var currentAssessment = ValidateFilteredCmdFacAndValue(bodyArea);
                    if (currentAssessment != null)
                    {
                        currentAssessment.NotPresent = 1;
                        currentAssessment.Present = 0;
                    }
                    assessment.Assessment.Add(currentAssessment);

                    if (isNewAssessment)
                    {
                        injuryAssessments.Add(assessment);
                    }
                }
            }

            assessmentViewModel.Assessments = injuryAssessments;

            // Both exam rows are read only when at least one area exists. They are keyed by `PRID`
            // and the group `Seq`, and are used only for `ASSESS_DT`.
            if (assessmentViewModel.Assessments.Count > 0)
            {
                Tables[TableStringDeclarations.PR_EXAM_NEGATIVE] = _surveyService.GetTableRow(
                    TableStringDeclarations.PR_EXAM_NEGATIVE,
                    new Dictionary<string, object>
                    {
                        {ColumnStringDeclarations.PRID, _chartDetails.PRID},
                        {ColumnStringDeclarations.SEQ, _selectedInjuryAssessmentGroups.Seq}
                    });

                Tables[TableStringDeclarations.PR_EXAM] = _surveyService.GetTableRow(TableStringDeclarations.PR_EXAM, new Dictionary<string, object>
                {
                    {ColumnStringDeclarations.PRID, _chartDetails.PRID},
                    {ColumnStringDeclarations.SEQ, _selectedInjuryAssessmentGroups.Seq}
                });

                // The `IsPRNEGATIVEApplied` test comes first, so the pertinent list, which is null
                // when off, is never read. If both lists are non-empty, the `PR_EXAM` date set
                // below replaces this one.
                if (assessmentViewModel.IsPRNEGATIVEApplied && _originalPertinentBodyAssessments.Count > 0)
                {
                    string assessDate = Tables[TableStringDeclarations.PR_EXAM_NEGATIVE][ColumnStringDeclarations.ASSESS_DT].ToSafeString();
                    Model.AssessDateTime =Convert.ToDateTime(assessDate);

                }

                if (_originalBodyAssessments.Count > 0)
                {
                    string assessDate = Tables[TableStringDeclarations.PR_EXAM][ColumnStringDeclarations.ASSESS_DT].ToSafeString();
                    Model.AssessDateTime = Convert.ToDateTime(assessDate);

                }

            }

            // Picks in the assessment view go to `OnBodyAssessmentSelection`. Its annotation
            // clicks go straight to `UpdateBodyAssessment` and skip the sub-part dialog in
            // `OnBodyPartSelected`.
            assessmentViewModel.OnBodyAssessmentSelection = bodyPart => OnBodyAssessmentSelection(bodyPart);
            assessmentViewModel.OnBodyPartAnnotationSelection = bodyPart => UpdateBodyAssessment(bodyPart);

            // For a chart with no burn row yet, `CreateTable` has set `IS_TBSA` to true, so new
            // charts open in TBSA mode.
            var data = Tables[TableStringDeclarations.PR_BURNS];

            var burnAssessment = new BurnsAssessment();

            burnAssessment.IsTotalBody = data["IS_TBSA"].SafeConvert<bool>();

            // The two modes are always opposites. `SaveBurnAssessmentDetails` writes only
            // `IS_TBSA`.
            burnAssessment.IsRuleOf9 = !burnAssessment.IsTotalBody;

            // Each column is matched to a constant lookup item by string value. A null column
            // selects the first item, the blank entry.
            burnAssessment.BurnType = GetLookupValue(LookupStringDeclarations.BURNTYPE, TableStringDeclarations.PR_BURNS,
                "TYPE");

            burnAssessment.SingedNasalHair = GetLookupValue(LookupStringDeclarations.SINGEDNASALHAIR,
                TableStringDeclarations.PR_BURNS, "NASAL");

            burnAssessment.CarbonInMouth = GetLookupValue(LookupStringDeclarations.CARBONINMOUTH,
                TableStringDeclarations.PR_BURNS, "CARBON");

            burnAssessment.PoorVentilation = GetLookupValue(LookupStringDeclarations.POORVENTILATION,
                TableStringDeclarations.PR_BURNS, "POOR_VENT");

            burnAssessment.COLevel = data["CO"].SafeConvert<string>();

            burnAssessment.TBSA = data["TBSA"].SafeConvert<double>();

            burnAssessment.FirstDegree = data["FIRST_DEGREE"].SafeConvert<double>();

            burnAssessment.SecondDegree = data["SECOND_DEGREE"].SafeConvert<double>();

            burnAssessment.ThirdDegree = data["THIRD_DEGREE"].SafeConvert<double>();

            // These four areas must all exist: `SaveBurnAssessmentDetails` reads each one back
            // through `GetBodyArea` and uses the result without a null check.
            burnAssessment.BodyAnteriorPosterior = new ObservableCollection<BurntArea>
            {
                new BurntArea
                {
                    BodyPart = BurntBodyArea.Head,
                    Anterior = data["HEAD_ANTERIOR"].SafeConvert<double>(),
                    Posterior = data["HEAD_POSTERIOR"].SafeConvert<double>()
                },
                new BurntArea
                {
                    BodyPart = BurntBodyArea.Arms,
                    Anterior = data["ARMS_ANTERIOR"].SafeConvert<double>(),
                    Posterior = data["ARMS_POSTERIOR"].SafeConvert<double>()
                },
                new BurntArea
                {
                    BodyPart = BurntBodyArea.Trunk,
                    Anterior = data["TRUNK_ANTERIOR"].SafeConvert<double>(),
                    Posterior = data["TRUNK_POSTERIOR"].SafeConvert<double>()
                },
                new BurntArea
                {
                    BodyPart = BurntBodyArea.Legs,
                    Anterior = data["LEGS_ANTERIOR"].SafeConvert<double>(),
                    Posterior = data["LEGS_POSTERIOR"].SafeConvert<double>()
                }
            };

            // `TYPE` "A" holds the front view and "P" the back, the same codes
            // `SaveBurnAnnotations` writes.
            var frontBurnAnnotation = _surveyService.GetTableRow(TableStringDeclarations.PR_BURNS_ANNOTATION,
                new Dictionary<string, object>
                {
                    {"PRID", _chartDetails.PRID},
                    {"TYPE", "A"}
                });

            var backBurnAnnotation = _surveyService.GetTableRow(TableStringDeclarations.PR_BURNS_ANNOTATION,
                new Dictionary<string, object>
                {
                    {"PRID", _chartDetails.PRID},
                    {"TYPE", "P"}
                });

            // Stored annotations go only into the dictionary for the stored mode. A null
            // `CONTENTS` gives a null `Annotations` for that view.
            if (burnAssessment.IsTotalBody)
            {
                Model.TbsaAnnotations[HumanBodyView.Front] =
                    GetDeserializedAnnotations(frontBurnAnnotation["CONTENTS"] as byte[]);
                Model.TbsaAnnotations[HumanBodyView.Back] =
                    GetDeserializedAnnotations(backBurnAnnotation["CONTENTS"] as byte[]);
            }
            else
            {
                Model.RuleOf9Annotations[HumanBodyView.Front] =
                    GetDeserializedAnnotations(frontBurnAnnotation["CONTENTS"] as byte[]);
                Model.RuleOf9Annotations[HumanBodyView.Back] =
                    GetDeserializedAnnotations(backBurnAnnotation["CONTENTS"] as byte[]);
            }

            var burnViewModel =
                ViewModels[SecondarySurveyVm.BurnAssessment.ToString()] as SecondarySurveyBurnAssessmentViewModel;
            burnViewModel.Assessment = burnAssessment;
            // A mode switch in the burn view is passed straight to the view.
            burnViewModel.BurnAssessmentTypeChanged = isTbsa => Model.View.OnBurnAssessmentTypeChanged(isTbsa);

            // `TryParse` leaves 0 when the weight is not a whole number. For example, "72.5" or an
            // empty value both give 0.
            int patientWeight = 0;
            int.TryParse(Tables[TableStringDeclarations.PT_MAIN]["WEIGHT"].ToSafeString(),
                out patientWeight);
            burnViewModel.PatientWeight = patientWeight;
            burnViewModel.WeightType =
                GetLookupValue(LookupStringDeclarations.WEIGHTTYPE, TableStringDeclarations.PT_MAIN,
                    "WEIGHT_TYPE");
            // The cast truncates: a TBSA of 18.9 shows as 18 body burned.
            burnViewModel.BodyBurned = (int)burnAssessment.TBSA;

            // Lets the model fetch any child view model by its enum name. The screen opens on the
            // Information view.
            Model.GetViewModel = vm => ViewModels[vm.ToString()];
            Model.CurrentView = ViewModels[SecondarySurveyVm.Information.ToString()];
        }

        /// <summary>
        /// Finds the shared lookup item with the same `Value`, `Criteria` and custom
        /// command-facility id, or returns null. A stored `CustomIdCmdFac` of 0 or null matches
        /// only items with no id. A stored 7 matches only items with 7.
        /// </summary>
        private FilteredLookupValue ValidateFilteredCmdFacAndValue(FilteredLookupValue assessment)
        {
            return _allBodyAssessments.FirstOrDefault(l =>
                l.Value.Compare(assessment.Value) && l.Criteria.Compare(assessment.Criteria) &&
                l.CustomIdCmdFac == (assessment.CustomIdCmdFac != 0 ? assessment.CustomIdCmdFac : null));
        }

		/// <summary>
		/// For every area in the assessment list, marks each adorner for that body part as assessed
		/// at half opacity and adds it to `AssessedBodyPart` once. The model calls it through
		/// `UpdateAssessedBodyParts`, and `SetDefaultsCommand` calls it after loading defaults. The
		/// adorners must be WPF `Adorner` instances, or the cast throws.
		/// </summary>
		private void UpdateAssessedBodyParts()
		{
			IEnumerable<BodyAreaAssessment> existingBodyFindings =
				(ViewModels[SecondarySurveyVm.BodyAssessment.ToString()] as SecondarySurveyAssessmentViewModel)
					.Assessments;

			foreach (var bodyAssessment in existingBodyFindings)
			{
				var bodyPart = bodyAssessment;
				IAdorner[] adorners =
					Model.AllBodyParts.Where(b => b.BodyPartId == bodyPart.BodyPart)
						.ToArray();

				if (adorners != null)
				{
					foreach (var adorner in adorners)
					{
						adorner.IsAssessed = true;
						((Adorner)adorner).Opacity = 0.5;

						// `ContainsBodyPart` keeps repeated runs from adding the same adorner
						// twice.
						if (!Model.ContainsBodyPart(Model.AssessedBodyPart, adorner))
						{
							Model.AssessedBodyPart.Add(adorner);
						}
					}
				}
			}
		}

		/// <summary>
		/// Handles a pick from the assessment list. `Criteria` gives the body part id. Each
		/// matching adorner is marked assessed, moved out of `AnnotatedBodyPart`, and the area is
		/// loaded as a clone into the assessment view.
		/// </summary>
		private void OnBodyAssessmentSelection(FilteredLookupValue bodyPart)
		{
			if (bodyPart != null)
			{
				int bodyPartId = int.Parse(bodyPart.Criteria.ToString());

				IAdorner[] adorners = Model.AllBodyParts.Where(b => (int)b.BodyPartId == bodyPartId).ToArray();
				if (adorners != null)
				{
					foreach (IAdorner adorner in adorners)
					{
						adorner.IsAssessed = true;
						((Adorner)adorner).Opacity = 0.5;

						if (!Model.ContainsBodyPart(Model.AssessedBodyPart, adorner))
						{
							Model.AssessedBodyPart.Add(adorner);
						}

						if (Model.ContainsBodyPart(Model.AnnotatedBodyPart, adorner))
						{
							Model.AnnotatedBodyPart.Remove(adorner);
						}
					}

					SecondarySurveyAssessmentViewModel assessmentViewModel =
						ViewModels[SecondarySurveyVm.BodyAssessment.ToString()] as SecondarySurveyAssessmentViewModel;

					var bodyArea = GetBodyAreaAssessment(assessmentViewModel, (HumanBodyPart)bodyPartId);

					assessmentViewModel.SetClonedAssessment(bodyArea);

					// If the cloned area has no assessment entries, the marking is undone: the
					// adorners leave `AssessedBodyPart` and `IsAssessed` is cleared, but their
					// opacity stays at 0.5.
					if (assessmentViewModel.CurrentAssessment.Assessment.Count == 0 && adorners != null &&
						adorners.Count() > 0)
					{
						adorners.ForEach(o =>
						{
							Model.AssessedBodyPart.Remove(o);
							o.IsAssessed = false;
						});
					}
				}
			}
		}

		/// <summary>
		/// Runs the save steps in a fixed order: reset the drawing, handle any gender change, save
		/// annotations, save body assessments, save burns, then close. A thrown error stops the
		/// later steps and leaves the screen open.
		/// </summary>
		private void SaveSecondarySurveyDetails(SecondarySurveyViewModel viewModel)
		{
			// Runs before any image is captured by the `SaveAssessmentImage` calls in the steps
			// below.
			viewModel.ResetHumanBody();

			//Changing Gender
			if (viewModel.IsGenderChanged)
			{
				// Only `Man` and `Female` set a gender. Any other body type leaves `Gender`
				// unchanged, but the row is still saved and the injury assessment still deleted.
				switch (viewModel.BodyType)
				{
					case HumanBodyType.Man:
						_chartDetails.Gender = "M";
						break;
					case HumanBodyType.Female:
						_chartDetails.Gender = "F";
						break;
				}

				Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.SEX] = _chartDetails.Gender;
				_surveyService.SaveTableRow(Tables[TableStringDeclarations.PT_MAIN], TableStringDeclarations.PT_MAIN,
					ColumnStringDeclarations.SQL_PT_MAIN_ID, ColumnStringDeclarations.SQL_PT_MAIN_ID);
				// A gender change deletes the chart's injury assessment and then notifies
				// `ChartController` through the messenger.
				_surveyService.DeleteInjuryAssessment(_chartDetails.ChartId);
				_messenger.Send<object, ChartController>(StringDeclarations.UpdatedGender);
            }


			// With no date on the model, the current time is used and passed to the assessment
			// save.
			DateTime? assessmentDateTime = viewModel.AssessDateTime.HasValue ? viewModel.AssessDateTime : DateTime.Now;

			//Save BODY EXAMINATION - Annotation details
			SaveAnnotationDetails();

			//Save bodyAssessment details
			SaveBodyAssessmentDetails(assessmentDateTime);

			//Save burn details
			SaveBurnAssessmentDetails();

			Model.Close();
		}

		/// <summary>
		/// Builds one `Annotations` per `HumanBodyView` value, taking non-empty text notes and all
		/// freehand strokes. It captures an image only when a view has something drawn, and stores
		/// the whole dictionary as one serialized `DRAWING` blob in `PR_EXAM_DRAWING`.
		/// </summary>
		private void SaveAnnotationDetails()
		{
			Dictionary<HumanBodyView, Annotations> bodyAnnotations = new Dictionary<HumanBodyView, Annotations>();

			foreach (HumanBodyView bodyView in Enum.GetValues(typeof(HumanBodyView)))
			{
				var annotations = new Annotations();

				if (Model.TextAnnotations.ContainsKey(bodyView))
				{
					foreach (var textAnnotation in Model.TextAnnotations[bodyView])
					{
						// Text annotations with empty text are dropped and do not count toward
						// capturing an image.
						if (!string.IsNullOrEmpty(textAnnotation.Text))
						{
							var annotation = new TextAnnotation();
							annotation.Text = textAnnotation.Text;
							annotation.Location = textAnnotation.Location;
							annotations.TextAnnotations.Add(annotation);
						}
					}
				}

				if (Model.WholeBodyAnnotationAdorner.ContainsKey(bodyView))
				{
					var wholeBodyAnnotationAdorner = Model.WholeBodyAnnotationAdorner[bodyView];

					// All strokes of one view go into a single `FreehandAnnotation`.
					// `BurnStrokes`, `ThicknessCollection`, `StrokeColorCollection` and
					// `FillColorCollection` share the index `i`, so every stroke must add exactly
					// one entry to each.
					if (wholeBodyAnnotationAdorner.BurnStrokes.Count > 0)
					{
						var freehandAnnotation = new FreehandAnnotation();
						freehandAnnotation.BurnStrokes = new Point[wholeBodyAnnotationAdorner.BurnStrokes.Count][];

						for (int i = 0; i < wholeBodyAnnotationAdorner.BurnStrokes.Count; i++)
						{
							freehandAnnotation.BurnStrokes[i] =
								new Point[wholeBodyAnnotationAdorner.BurnStrokes[i].StylusPoints.Count];

							for (int j = 0; j < wholeBodyAnnotationAdorner.BurnStrokes[i].StylusPoints.Count; j++)
							{
								freehandAnnotation.BurnStrokes[i][j] = new Point()
								{
									X = wholeBodyAnnotationAdorner.BurnStrokes[i].StylusPoints[j].X,
									Y = wholeBodyAnnotationAdorner.BurnStrokes[i].StylusPoints[j].Y
								};
							}

							freehandAnnotation.ThicknessCollection.Add(new Size(
								wholeBodyAnnotationAdorner.BurnStrokes[i].DrawingAttributes.Width,
								wholeBodyAnnotationAdorner.BurnStrokes[i].DrawingAttributes.Height));
							var strokeColor = new Domain.Color();
							strokeColor.Alpha = wholeBodyAnnotationAdorner.BurnStrokes[i].DrawingAttributes.Color.A;
							strokeColor.Red = wholeBodyAnnotationAdorner.BurnStrokes[i].DrawingAttributes.Color.R;
							strokeColor.Green = wholeBodyAnnotationAdorner.BurnStrokes[i].DrawingAttributes.Color.G;
							strokeColor.Blue = wholeBodyAnnotationAdorner.BurnStrokes[i].DrawingAttributes.Color.B;
							freehandAnnotation.StrokeColorCollection.Add(strokeColor);

							// Stays null when no polygon is attached to the stroke, which keeps
							// the fill list aligned with the stroke list.
							Domain.Color fillColor = null;
							if (wholeBodyAnnotationAdorner.ShapeAttachedToStroke
								.ContainsKey(wholeBodyAnnotationAdorner.BurnStrokes[i]))
							{
								Polygon shapeOnStroke =
									wholeBodyAnnotationAdorner.ShapeAttachedToStroke[
										wholeBodyAnnotationAdorner.BurnStrokes[i]];
								fillColor = new Domain.Color();
								var brush = shapeOnStroke.Fill as System.Windows.Media.SolidColorBrush;
								fillColor.Alpha = brush.Color.A;
								fillColor.Red = brush.Color.R;
								fillColor.Green = brush.Color.G;
								fillColor.Blue = brush.Color.B;
							}
							freehandAnnotation.FillColorCollection.Add(fillColor);
						}

						annotations.FreehandAnnotations.Add(freehandAnnotation);
					}
				}

				byte[] imageData = null;
				if (annotations.TextAnnotations.Count > 0 || annotations.FreehandAnnotations.Count > 0)
				{
					imageData =
						Model.SaveAssessmentImage.Invoke(OperationMode.Annotate, bodyView);
				}

				// The column name is built from the enum name and upper-cased, so `Front` writes
				// `IMAGEDATA_FRONT`. A view with nothing drawn writes null there.
				string imageColumnName = "IMAGEDATA_" + bodyView.ToString();

				Tables[TableStringDeclarations.PR_EXAM_DRAWING][imageColumnName.ToUpper()] = imageData;

				bodyAnnotations.Add(bodyView, annotations);
			}

			// `PRID` is set on the row before the save.
			Tables[TableStringDeclarations.PR_EXAM_DRAWING][ColumnStringDeclarations.PRID] = _chartDetails.PRID;
			Tables[TableStringDeclarations.PR_EXAM_DRAWING]["DRAWING"] =
				GetSerializedAllAnnotations(bodyAnnotations);
			_surveyService.SaveBodyAnnotations(Tables[TableStringDeclarations.PR_EXAM_DRAWING],
				TableStringDeclarations.PR_EXAM_DRAWING, "SQL_PR_EXAM_DRAWING_ID", string.Empty);
		}

		/// <summary>
		/// Serializes one view's annotations for `PR_BURNS_ANNOTATION.CONTENTS`. `GetBuffer`
		/// returns the stream's whole internal array, which can be longer than the serialized
		/// bytes. `BinaryFormatter` reads the graph from the start and stops at its end.
		/// </summary>
		public static byte[] GetSerializedAnnotations(Annotations annotations)
		{
			MemoryStream stream = new MemoryStream();
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Serialize(stream, annotations);
			return stream.GetBuffer();
		}

		/// <summary>
		/// Same as above for the per-view dictionary stored in the `DRAWING` column. It is read
		/// back by `GetDeserializedAllAnnotations`.
		/// </summary>
		public static byte[] GetSerializedAllAnnotations(Dictionary<HumanBodyView, Annotations> annotations)
		{
			MemoryStream stream = new MemoryStream();
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Serialize(stream, annotations);
			return stream.GetBuffer();
		}

		/// <summary>
		/// A null blob returns null. Otherwise the binder limits which types may be created, and
		/// `as` gives null if the graph holds a different root type.
		/// </summary>
		public static Annotations GetDeserializedAnnotations(byte[] annotations)
		{
			Annotations anns = null;

			if (annotations != null)
			{
				MemoryStream memStream = new MemoryStream(annotations);
				BinaryFormatter binaryFormatter = new BinaryFormatter { Binder = new AnnotationsBinder() };
				anns = binaryFormatter.Deserialize(memStream) as Annotations;
			}

			return anns;
		}

		/// <summary>
		/// A null blob returns an empty dictionary. A graph whose root is not this dictionary type
		/// gives null through `as`.
		/// </summary>
		public static Dictionary<HumanBodyView, Annotations> GetDeserializedAllAnnotations(byte[] annotations)
		{
			Dictionary<HumanBodyView, Annotations> anns = new Dictionary<HumanBodyView, Annotations>();

			if (annotations != null)
			{
				MemoryStream memStream = new MemoryStream(annotations);
				BinaryFormatter binaryFormatter = new BinaryFormatter { Binder = new AnnotationsBinder() };
				anns = binaryFormatter.Deserialize(memStream) as Dictionary<HumanBodyView, Annotations>;
			}

			return anns;
		}

		/// <summary>
		/// Lets a stored annotation blob build only the types the two serializers above write; any
		/// other type stops the read with a SerializationException.
		/// </summary>
		private sealed class AnnotationsBinder : System.Runtime.Serialization.SerializationBinder
		{
			/// <summary>
			/// Any type written into these graphs must be listed here, or reading stored data back
			/// throws.
			/// </summary>
			private static readonly Type[] AllowedTypes = { typeof(Annotations), typeof(TextAnnotation), typeof(FreehandAnnotation), typeof(RuleOf9Annotation), typeof(TBSAAnnotation), typeof(Domain.Color), typeof(HumanBodyView), typeof(System.Windows.Point), typeof(System.Windows.Size), typeof(byte), typeof(string) };
			/// <summary>
			/// A generic type passes only if its definition is listed and every type argument
			/// passes too. For example, `Dictionary&lt;HumanBodyView, Annotations&gt;` passes
			/// because both arguments are listed.
			/// </summary>
			private static readonly Type[] AllowedGenericTypes = { typeof(Dictionary<,>), typeof(KeyValuePair<,>), typeof(List<>), typeof(Collection<>) };

			/// <summary>
			/// The name is resolved by assembly-qualified name. A type that does not resolve is
			/// rejected the same way as a type that is not allowed.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type type = Type.GetType(typeName + ", " + assemblyName);
				if (type == null || !IsAllowed(type))
				{
					throw new System.Runtime.Serialization.SerializationException("Stored annotations hold an unexpected type: " + typeName);
				}
				return type;
			}

			/// <summary>
			/// Checks arrays by element type, so `Point[][]` is checked as `Point[]` and then
			/// `Point`. Comparers for `HumanBodyView` are accepted before the generic check, since
			/// their definitions are not in the generic list.
			/// </summary>
			private static bool IsAllowed(Type type)
			{
				if (type.IsArray)
				{
					return IsAllowed(type.GetElementType());
				}
				// The dictionary's key comparer, whichever one the runtime that wrote it used.
				if (typeof(EqualityComparer<HumanBodyView>).IsAssignableFrom(type))
				{
					return true;
				}
				if (type.IsGenericType)
				{
					return AllowedGenericTypes.Contains(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(IsAllowed);
				}
				return AllowedTypes.Contains(type);
			}
		}

		/// <summary>
		/// Deletes every loaded assessment, pertinent-negative and findings row by its `Seq`, then
		/// rewrites them from the assessment view. A `Seq` shared by several loaded rows is deleted
		/// once per row.
		/// </summary>
		private void SaveBodyAssessmentDetails(DateTime? assessmentDate)
		{
			var viewModel =
				ViewModels[SecondarySurveyVm.BodyAssessment.ToString()] as SecondarySurveyAssessmentViewModel;

			foreach (var assessment in _originalBodyAssessments)
			{
				_surveyService.DeleteBodyAssessments(_chartDetails.ChartId, assessment.Seq);
			}

			if (viewModel.IsPRNEGATIVEApplied)
				foreach (var assessment in _originalPertinentBodyAssessments)
				{
					_surveyService.DeletePertinentBodyAssessments(_chartDetails.ChartId, assessment.Seq);
				}

			foreach (var findings in _originalBodyFindings)
			{
				_surveyService.DeleteBodyFindings(_chartDetails.ChartId, findings.Seq);
			}

			// The date comes from `SaveSecondarySurveyDetails`, which has already replaced a
			// missing one with the current time.
			if (assessmentDate.HasValue)
			{
				viewModel.AssessDateTime = assessmentDate;
			}
			SaveBodyAssessments(viewModel);
		}

		/// <summary>
		/// Writes each area's non-null entries to `PR_EXAM`, or to `PR_EXAM_NEGATIVE` when
		/// pertinent negatives are on and the entry is not present. It writes a findings row when
		/// findings text exists. Areas still at `Seq` 0 take the first loaded row's `Seq`, or the
		/// record's assessment count plus one. For example, 3 existing assessments and nothing
		/// loaded gives `Seq` 4.
		/// </summary>
		public void SaveBodyAssessments(SecondarySurveyAssessmentViewModel viewModel)
		{
			viewModel.AssessDateTime = viewModel.AssessDateTime.HasValue ? viewModel.AssessDateTime : DateTime.Now;
			int totalAssessments = _surveyService.GetTotalAssessments(_chartDetails.PRID);

			foreach (var assessment in viewModel.Assessments)
			{
				// `?.Count` on a null list yields null, and null > 0 is false, so the count branch
				// is used.
				if (_originalBodyAssessments?.Count > 0 && assessment.Seq == 0)
				{
					assessment.Seq = _originalBodyAssessments[0].Seq;
				}
				else if (assessment.Seq == 0)
				{
					assessment.Seq = totalAssessments + 1;
				}

				foreach (FilteredLookupValue lookupValue in assessment.Assessment)
				{
					if (lookupValue == null)
					{
						continue;
					}

					// The entry takes its area's `Seq`, so both target tables get the same
					// sequence for one area.
					lookupValue.Seq = assessment.Seq;

					if (viewModel.IsPRNEGATIVEApplied && lookupValue.NotPresent > 0)
					{
						var exam = _surveyService.GetEditableBodyPertinentAssessments();
						exam["PRID"] = _chartDetails.ChartId;
						exam["SEQ"] = lookupValue.Seq;
						exam["EXAM_VALUE_ID"] = lookupValue.Value;
						exam["LOCATION_ID"] = Convert.ToInt32(lookupValue.Criteria);
						exam["ASSESS_DT"] = viewModel.AssessDateTime;
						exam["CUSTOM_ID_CMD_FAC"] = lookupValue.CustomIdCmdFac;

						_surveyService.SaveAssessment(exam, TableStringDeclarations.PR_EXAM_NEGATIVE,
							"SQL_PR_EXAM_NEGATIVE_ID", string.Empty);
					}
					else
					{
						var exam = _surveyService.GetEditableBodyAssessments();
						exam["PRID"] = _chartDetails.ChartId;
						exam["SEQ"] = assessment.Seq;
						exam["EXAM_VALUE_ID"] = lookupValue.Value;
						exam["LOCATION_ID"] = Convert.ToInt32(lookupValue.Criteria);
						exam["ASSESS_DT"] = viewModel.AssessDateTime;
						exam["CUSTOM_ID_CMD_FAC"] =   lookupValue.CustomIdCmdFac;
						_surveyService.SaveAssessment(exam, TableStringDeclarations.PR_EXAM,
							"SQL_PR_EXAM_ID", string.Empty);
					}
				}

				// Areas with empty findings write no findings row. Their old row was already
				// deleted in `SaveBodyAssessmentDetails`.
				if (!string.IsNullOrEmpty(assessment.Findings.ToSafeString()))
				{
					var examFindings = _surveyService.GetEditableBodyFindings();
					examFindings["PRID"] = _chartDetails.ChartId;
					examFindings["SEQ"] = assessment.Seq;
					// The findings location is the area's body part as an int, not the `Criteria`
					// of an entry.
					examFindings["EXAM_LOCATION_ID"] = (int)assessment.BodyPart;
					examFindings["COMMENTS"] = assessment.Findings;
					examFindings["ASSESS_DT"] = viewModel.AssessDateTime;
					_surveyService.SaveAssessment(examFindings, TableStringDeclarations.PR_EXAM_FINDINGS,
						"SQL_PR_EXAM_FINDINGS_ID", string.Empty);
				}
			}
		}

		/// <summary>
		/// Writes the `PR_BURNS` row when `HasBurnAssessment` finds data, and deletes it otherwise.
		/// It then deletes all burn exam and burn annotation rows for the chart and rebuilds them
		/// only from the adorners of the active mode. Rows from the other mode are not recreated.
		/// </summary>
		private void SaveBurnAssessmentDetails()
		{
			var viewModel =
				ViewModels[SecondarySurveyVm.BurnAssessment.ToString()] as SecondarySurveyBurnAssessmentViewModel;

			if (HasBurnAssessment(viewModel.Assessment))
			{
				Tables[TableStringDeclarations.PR_BURNS]["PRID"] = _chartDetails.ChartId;
				Tables[TableStringDeclarations.PR_BURNS]["IS_TBSA"] = viewModel.Assessment.IsTotalBody;
				Tables[TableStringDeclarations.PR_BURNS]["TYPE"] =
					GetLookupValue(viewModel.Assessment.BurnType);
				Tables[TableStringDeclarations.PR_BURNS]["NASAL"] =
					GetLookupValue(viewModel.Assessment.SingedNasalHair);
				Tables[TableStringDeclarations.PR_BURNS]["CARBON"] =
					GetLookupValue(viewModel.Assessment.CarbonInMouth);
				Tables[TableStringDeclarations.PR_BURNS]["POOR_VENT"] =
					GetLookupValue(viewModel.Assessment.PoorVentilation);
				Tables[TableStringDeclarations.PR_BURNS]["CO"] = viewModel.Assessment.COLevel;
				Tables[TableStringDeclarations.PR_BURNS]["TBSA"] = viewModel.Assessment.TBSA;
				Tables[TableStringDeclarations.PR_BURNS]["FIRST_DEGREE"] =
					viewModel.Assessment.FirstDegree;
				Tables[TableStringDeclarations.PR_BURNS]["SECOND_DEGREE"] =
					viewModel.Assessment.SecondDegree;
				Tables[TableStringDeclarations.PR_BURNS]["THIRD_DEGREE"] =
					viewModel.Assessment.ThirdDegree;

				BurntArea bodyPart = null;
				// `GetBodyArea` returns null for a missing area. `PerformSpecificAction` always
				// creates all four areas.
				bodyPart = GetBodyArea(viewModel, BurntBodyArea.Head);
				Tables[TableStringDeclarations.PR_BURNS]["HEAD_ANTERIOR"] = bodyPart.Anterior;
				Tables[TableStringDeclarations.PR_BURNS]["HEAD_POSTERIOR"] =
					bodyPart.Posterior;

				bodyPart = GetBodyArea(viewModel, BurntBodyArea.Arms);
				Tables[TableStringDeclarations.PR_BURNS]["ARMS_ANTERIOR"] = bodyPart.Anterior;
				Tables[TableStringDeclarations.PR_BURNS]["ARMS_POSTERIOR"] =
					bodyPart.Posterior;

				bodyPart = GetBodyArea(viewModel, BurntBodyArea.Trunk);
				Tables[TableStringDeclarations.PR_BURNS]["TRUNK_ANTERIOR"] = bodyPart.Anterior;
				Tables[TableStringDeclarations.PR_BURNS]["TRUNK_POSTERIOR"] =
					bodyPart.Posterior;

				bodyPart = GetBodyArea(viewModel, BurntBodyArea.Legs);
				Tables[TableStringDeclarations.PR_BURNS]["LEGS_ANTERIOR"] = bodyPart.Anterior;
				Tables[TableStringDeclarations.PR_BURNS]["LEGS_POSTERIOR"] = bodyPart.Posterior;

				_surveyService.SaveAssessment(Tables[TableStringDeclarations.PR_BURNS],
					TableStringDeclarations.PR_BURNS, "SQL_PR_BURNS_ID", string.Empty);
			}
			else
			{
				_surveyService.DeleteBurns(_chartDetails.ChartId);
			}

			_surveyService.DeleteBurnExaminationDetails(_chartDetails.ChartId);
			_surveyService.DeleteBurnAnnotations(_chartDetails.ChartId);

			if (viewModel.Assessment.IsTotalBody)
			{
				foreach (HumanBodyView burnType in Model.BodyPartsForTbsa.Keys)
				{
					var annotations = new Annotations();
					// The `foreach` cast requires every TBSA adorner to be a `DrawingAdorner`. An
					// adorner with no strokes adds nothing.
					foreach (DrawingAdorner burntBodyArea in Model.BodyPartsForTbsa[burnType])
					{
						if (burntBodyArea.BurnStrokes.Count > 0)
						{
							var tbsaAnnotation = new TBSAAnnotation();
							tbsaAnnotation.BodyPart = (int)burntBodyArea.BodyPartId;

							tbsaAnnotation.BurnStrokes = new Point[burntBodyArea.BurnStrokes.Count][];

							// The four color lists run parallel to `BurnStrokes`, with one ARGB
							// entry per stroke.
							tbsaAnnotation.ACollection = new Collection<byte>();
							tbsaAnnotation.RCollection = new Collection<byte>();
							tbsaAnnotation.GCollection = new Collection<byte>();
							tbsaAnnotation.BCollection = new Collection<byte>();

							for (int i = 0; i < burntBodyArea.BurnStrokes.Count; i++)
							{
								tbsaAnnotation.BurnStrokes[i] =
									new Point[burntBodyArea.BurnStrokes[i].StylusPoints.Count];
								for (int j = 0; j < burntBodyArea.BurnStrokes[i].StylusPoints.Count; j++)
								{
									tbsaAnnotation.BurnStrokes[i][j] = new Point()
									{
										X = burntBodyArea.BurnStrokes[i].StylusPoints[j].X,
										Y = burntBodyArea.BurnStrokes[i].StylusPoints[j].Y
									};
								}

								tbsaAnnotation.ACollection.Add(burntBodyArea.BurnStrokes[i].DrawingAttributes.Color.A);
								tbsaAnnotation.RCollection.Add(burntBodyArea.BurnStrokes[i].DrawingAttributes.Color.R);
								tbsaAnnotation.GCollection.Add(burntBodyArea.BurnStrokes[i].DrawingAttributes.Color.G);
								tbsaAnnotation.BCollection.Add(burntBodyArea.BurnStrokes[i].DrawingAttributes.Color.B);
							}

							annotations.TBSAAnnotations.Add(tbsaAnnotation);

							// save exam burn details
							var burnTypes = burntBodyArea.GetBurnTypes();
							// Every burn type the adorner reports gets its own exam row with that
							// type's percentage.
							foreach (var type in burnTypes)
							{
								SaveBurnExaminationDetails(burntBodyArea, type);
							}
						}
					}

					// A view gets an annotation row only if at least one adorner in it was drawn
					// on. Its old row was removed by the delete above.
					if (annotations.TBSAAnnotations.Count > 0)
					{
						SaveBurnAnnotations(burnType, annotations);
					}
				}
			}
			else
			{
				foreach (HumanBodyView burnType in Model.BodyPartsForRuleOf9.Keys)
				{
					var annotations = new Annotations();
					// Here every adorner must be a `BurntBodyAreaAdorner`. Parts at
					// `BurnDegree.None` are skipped.
					foreach (BurntBodyAreaAdorner burntBodyArea in Model.BodyPartsForRuleOf9[burnType])
					{
						if (burntBodyArea.BurnDegree != BurnDegree.None)
						{
							var ruleOf9Annotations = new RuleOf9Annotation();
							ruleOf9Annotations.BodyPart = (int)burntBodyArea.BodyPartId;
							ruleOf9Annotations.DegreeOfBurn = (int)burntBodyArea.BurnDegree;

							annotations.RuleOf9Annotations.Add(ruleOf9Annotations);

							// save exam burn details
							SaveBurnExaminationDetails(burntBodyArea, ruleOf9Annotations.DegreeOfBurn);
						}
					}

					if (annotations.RuleOf9Annotations.Count > 0)
					{
						SaveBurnAnnotations(burnType, annotations);
					}
				}
			}
		}

		/// <summary>
		/// Returns true when TBSA &gt; 0, when any of the four lookups holds a `LookupValue` whose
		/// `Value` is not null, or when `COLevel` is not null. "No Burns Appreciated" (`Value` "")
		/// counts, the blank entry does not, and percentages alone do not count.
		/// </summary>
		private bool HasBurnAssessment(BurnsAssessment burnsAssessment)
		{
			bool hasBurnAssessment = false;
			if (burnsAssessment != null)
			{
				hasBurnAssessment =
					burnsAssessment.TBSA > 0d ||
					(burnsAssessment.BurnType is LookupValue && (burnsAssessment.BurnType as LookupValue).Value != null) ||
					(burnsAssessment.SingedNasalHair is LookupValue && (burnsAssessment.SingedNasalHair as LookupValue).Value != null) ||
					(burnsAssessment.CarbonInMouth is LookupValue && (burnsAssessment.CarbonInMouth as LookupValue).Value != null) ||
					(burnsAssessment.PoorVentilation is LookupValue && (burnsAssessment.PoorVentilation as LookupValue).Value != null) ||
					burnsAssessment.COLevel != null;
			}
			return hasBurnAssessment;
		}

		/// <summary>
		/// Builds a burn-annotation row for one view, with `TYPE` "A" for `Front` and "P" for any
		/// other view. It captures a burn-mode image of that view. Both callers pass only non-empty
		/// annotations, so the image is always taken from those paths.
		/// </summary>
		private void SaveBurnAnnotations(HumanBodyView bodyView, Annotations annotations)
		{
			var burn = _surveyService.GetEditableRuleOf9Annotations();
			burn[ColumnStringDeclarations.PRID] = _chartDetails.PRID;
			if (bodyView == HumanBodyView.Front)
			{
				burn["TYPE"] = "A";
			}
			else
			{
				burn["TYPE"] = "P";
			}
			burn["CONTENTS"] = GetSerializedAnnotations(annotations);

			if (annotations.RuleOf9Annotations.Count > 0 || annotations.TBSAAnnotations.Count > 0)
			{
				burn["IMAGEDATA"] =
					Model.SaveAssessmentImage.Invoke(OperationMode.Burn, bodyView);
			}

			_surveyService.SaveBodyAnnotations(burn, TableStringDeclarations.PR_BURNS_ANNOTATION,
				"SQL_PR_BURNS_ANNOTATION_ID", string.Empty);
		}

		/// <summary>
		/// Writes one `PR_EXAM_BURNS` row for a body area and burn type. `TYPE` is "A" for anterior
		/// adorners and "P" otherwise.
		/// </summary>
		private void SaveBurnExaminationDetails(IBurntBodyAreaAdorner bodyPart, int burnType)
		{
			var burnExam = _surveyService.GetEditableBurnExaminationDetails();
			burnExam["PRID"] = _chartDetails.ChartId;
			burnExam["NEMSIS_EXAM_AREA"] = (decimal)(int)bodyPart.BodyPartId;
			burnExam["BURN_TYPE"] = burnType;
			if (bodyPart.IsAnterior)
			{
				burnExam["TYPE"] = "A";
			}
			else
			{
				burnExam["TYPE"] = "P";
			}

			// Types 1, 2 and 3 pick the first-, second- or third-degree percentage. Any other
			// value leaves `BURN_PERCENTAGE` as the new row holds it.
			if (burnType == 1)
			{
				burnExam["BURN_PERCENTAGE"] = bodyPart.FirstDegreePercentage;
			}
			else if (burnType == 2)
			{
				burnExam["BURN_PERCENTAGE"] = bodyPart.SecondDegreePercentage;
			}
			else if (burnType == 3)
			{
				burnExam["BURN_PERCENTAGE"] = bodyPart.ThirdDegreePercentage;
			}

			_surveyService.SaveAssessment(burnExam, TableStringDeclarations.PR_EXAM_BURNS,
				"SQL_PR_EXAM_BURNS_ID", string.Empty);
		}

		/// <summary>
		/// Returns null for null. Any other argument is expected to be a `LookupValue`, and its
		/// `Value` is returned.
		/// </summary>
		public static object GetLookupValue(object lookupValue)
		{
			if (lookupValue == null)
			{
				return null;
			}

			return (lookupValue as LookupValue).Value;
		}


		/// <summary>
		/// Finds the lookup item whose value, as a string, equals the stored column. For example, a
		/// `PR_BURNS.TYPE` of "T" gives Thermal and a `NASAL` of 1 gives Yes. A null column lets
		/// every item pass, so the first item is returned, which is the blank entry for the
		/// constant lookups.
		/// </summary>
		private object GetLookupValue(string lookupType, string tableName, string lookupForProperty)
		{
			return Lookups[lookupType].Cast<LookupValue>()
				.Where(l => Tables[tableName][lookupForProperty] == null ||
							(l.Value != null && l.Value.ToSafeString().Equals(Tables[tableName][lookupForProperty].ToSafeString())))
				.FirstOrDefault();
		}


		/// <summary>
		/// Returns the first burnt area for the requested region, or null when none exists.
		/// </summary>
		public static BurntArea GetBodyArea(SecondarySurveyBurnAssessmentViewModel viewModel,
			BurntBodyArea burntBodyArea)
		{
			BurntArea victimBodyArea = null;
			foreach (var bodyArea in viewModel.Assessment.BodyAnteriorPosterior)
			{
				if (bodyArea.BodyPart == burntBodyArea)
				{
					victimBodyArea = bodyArea;
					break;
				}
			}

			return victimBodyArea;
		}

		#endregion

		#region Overridden Methods
		/// <summary>
		/// These three keys are the only ones used to look up child view models in this controller.
		/// </summary>
		protected override void CreateViewModels()
		{
			ViewModels = new Dictionary<string, BaseViewModel>
			{
				{SecondarySurveyVm.Information.ToString(), new SecondarySurveyInformationViewModel()},
				{SecondarySurveyVm.BodyAssessment.ToString(), new SecondarySurveyAssessmentViewModel()},
				{SecondarySurveyVm.BurnAssessment.ToString(), new SecondarySurveyBurnAssessmentViewModel()}
			};

		}

		/// <summary>
		/// Each entry is bound by name. The cancel command is the model's own close command, so
		/// cancelling saves nothing.
		/// </summary>
		protected override void CreateCommands()
        {
            Commands = new Dictionary<string, ICommand>()
            {
                {"SaveCommand", new RelayCommand<SecondarySurveyViewModel>(SaveSecondarySurveyDetails)},
                {"CancelCommand", Model.CloseCommand},
                {"BlowupCommand", new RelayCommand<SecondarySurveyViewModel>(OpenBlowupWindow)},
                {"NeuroCommand", new RelayCommand<SecondarySurveyViewModel>(NeuroAssessmentDetails)},
                {"MentalCommand", new RelayCommand<SecondarySurveyViewModel>(MentalAssessmentDetails)},
                {"ExtremitiesCommand", new RelayCommand<SecondarySurveyViewModel>(ExtremitiesAssessmentDetails)},
                {"SkinCommand", new RelayCommand<SecondarySurveyViewModel>(SkinAssessmentDetails)},
                {"HeartCommand", new RelayCommand<SecondarySurveyViewModel>(HeartAssessmentDetails)},
                {"DefaultCommand", new RelayCommand<SecondarySurveyViewModel>(SetDefaultsCommand)}
            };
        }

		/// <summary>
		/// Loads the command facility's default assessments into the assessment view. With
		/// `CMDFAC_ID` 0 or null it does nothing. If assessments already exist it asks first: Yes
		/// deletes the stored assessments and findings for this group, and No stops without
		/// changes.
		/// </summary>
		private void SetDefaultsCommand(SecondarySurveyViewModel model)
		{
			decimal prid = _chartDetails.ChartId;
			decimal seq = _selectedInjuryAssessmentGroups.Seq;

			// `Convert.ToDecimal` turns a null `CMDFAC_ID` into 0, which skips the whole method.
			decimal cmdfac = Convert.ToDecimal(_surveyService.GetTableRow(TableStringDeclarations.PR_MAIN,
				new Dictionary<string, object> { { "PRID", prid } })[
				"CMDFAC_ID"]);

			if (cmdfac > 0)
			{
				var doSave = true;
				var existingAssessment = _surveyService.GetBodyExamAssessent(prid, seq);
				if (existingAssessment.Count > 0)
				{
					if (_messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation,
							MessageDeclarations.SetDefaultsMessage,
							CustomDialogIcon.Warning, StringDeclarations.Yes, StringDeclarations.No) == CustomDialogResult.Yes)
					{
						foreach (var item in existingAssessment)
						{
							var examplateId = Convert.ToDecimal(item);
							_surveyService.DeleteBodyAssessments(prid, seq);
							_surveyService.DeleteBodyFindings(prid, seq);
						}
					}
					else
					{
						doSave = false;
					}
				}

				if (doSave)
				{
					var defaultAssessment = _surveyService.GetDefaultBodyExamAssessent(cmdfac);
					var injuryAssessments = new ObservableCollection<BodyAreaAssessment>();
					var viewModel = ViewModels[SecondarySurveyVm.BodyAssessment.ToString()] as SecondarySurveyAssessmentViewModel;

					// Builds areas the same way as `PerformSpecificAction`, but the present and
					// not-present flags and the group `Seq` come from each default row. Area `Seq`
					// stays 0, so `SaveBodyAssessments` assigns it.
					foreach (var bodyArea in defaultAssessment)
					{
						var assessment = GetBodyAreaAssessment(injuryAssessments, (HumanBodyPart)int.Parse(bodyArea.Criteria.ToString()));
						bool isNewAssessment = assessment == null;

						if (assessment == null)
						{
							assessment = new BodyAreaAssessment((HumanBodyPart)int.Parse(bodyArea.Criteria.ToString()));
						}

						var currentAssessment = ValidateFilteredCmdFacAndValue(bodyArea);
						if (currentAssessment != null)
						{
							currentAssessment.Present = bodyArea.Present;
							currentAssessment.NotPresent = bodyArea.NotPresent;
							currentAssessment.Seq = seq;
						}

						assessment.Assessment.Add(currentAssessment);

						if (isNewAssessment)
						{
							injuryAssessments.Add(assessment);
						}
					}

					// The new list replaces the old one, so findings text shown before is no
					// longer in the view.
					viewModel.Assessments = injuryAssessments;

					this.UpdateAssessedBodyParts();
				}
			}
		}

		/// <summary>
		/// This and the mental, skin, neuro and heart handlers each find the adorner for one fixed
		/// body part and run the same path as a click on it. If that part is not on the drawing,
		/// nothing happens.
		/// </summary>
		private void ExtremitiesAssessmentDetails(SecondarySurveyViewModel viewModel)
		{
			Adorner adorner =
				Model.AllBodyParts.FirstOrDefault(a => a.BodyPartId == HumanBodyPart.Extremities) as Adorner;
			if (adorner != null)
			{
				OnBodyPartSelected(adorner as IAdorner);
			}
		}

		private void SkinAssessmentDetails(SecondarySurveyViewModel viewModel)
		{
			Adorner adorner = Model.AllBodyParts.FirstOrDefault(a => a.BodyPartId == HumanBodyPart.Skin) as Adorner;
			if (adorner != null)
			{
				OnBodyPartSelected(adorner as IAdorner);
			}
		}

		private void NeuroAssessmentDetails(SecondarySurveyViewModel viewModel)
		{
			Adorner adorner =
				Model.AllBodyParts.FirstOrDefault(a => a.BodyPartId == HumanBodyPart.Neurological) as Adorner;
			if (adorner != null)
			{
				OnBodyPartSelected(adorner as IAdorner);
			}
		}

		private static void OpenBlowupWindow(SecondarySurveyViewModel viewModel)
		{
		}

		private void MentalAssessmentDetails(SecondarySurveyViewModel viewModel)
		{
			Adorner adorner =
				Model.AllBodyParts.FirstOrDefault(a => a.BodyPartId == HumanBodyPart.MentalStatus) as Adorner;
			if (adorner != null)
			{
				OnBodyPartSelected(adorner as IAdorner);
			}
		}

		private void HeartAssessmentDetails(SecondarySurveyViewModel viewModel)
		{
			var adorner = Model.AllBodyParts.FirstOrDefault(a => a.BodyPartId == HumanBodyPart.Heart) as Adorner;
			if (adorner != null)
			{
				OnBodyPartSelected(adorner as IAdorner);
			}
		}

		/// <summary>
		/// Loads the rows read later by `PerformSpecificAction` and `OnBodyPartSelected`.
		/// `CMDFAC_ID` from `SERVICES` selects the `TB_DATAPOINTS` row.
		/// </summary>
		protected override void CreateTable()
        {
            Tables[TableStringDeclarations.PT_MAIN] = _surveyService.GetTableRow(TableStringDeclarations.PT_MAIN,
                new Dictionary<string, object> {{ColumnStringDeclarations.PTID, _chartDetails.PTID}});
            Tables[TableStringDeclarations.PR_ASSESS] = _surveyService.GetTableRow(TableStringDeclarations.PR_ASSESS,
                new Dictionary<string, object> {{ColumnStringDeclarations.PRID, _chartDetails.PRID}});
            Tables[TableStringDeclarations.SERVICES] = _surveyService.GetTableRow(TableStringDeclarations.SERVICES,
                new Dictionary<string, object>());
            int cmdfacId = Convert.ToInt32(Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.CMDFAC_ID]);

            Tables[TableStringDeclarations.TB_DATAPOINTS] = _surveyService.GetTableRow(TableStringDeclarations.TB_DATAPOINTS,
                new Dictionary<string, object> {{ColumnStringDeclarations.CMDFAC_ID, cmdfacId}});
            Tables[TableStringDeclarations.PR_EXAM_DRAWING] =
                _surveyService.GetEditableBodyAnnotations(_chartDetails.ChartId);
            Tables[TableStringDeclarations.PR_BURNS] = _surveyService.GetEditableBurnAssessment(_chartDetails.ChartId);
            // A burn row with no `SQL_PR_BURNS_ID` has not been saved yet, and it starts in TBSA
            // mode.
            if (Tables[TableStringDeclarations.PR_BURNS]["SQL_PR_BURNS_ID"] == null)
            {
                Tables[TableStringDeclarations.PR_BURNS]["IS_TBSA"] = true;
            }
        }

        /// <summary>
        /// Weight type is the only lookup loaded from the lookup source. The burn lookups are built
        /// in `CreateConstantLookups`.
        /// </summary>
        protected override void CreateLookups()
		{
			LookupsRequired = new Dictionary<string, string>
			{
				{LookupStringDeclarations.WEIGHTTYPE, LookupStringDeclarations.WEIGHTTYPE}
			};
		}

		/// <summary>
		/// Each list starts with a blank entry whose `Value` is null. `GetLookupValue` picks it for
		/// a null column, and `HasBurnAssessment` treats it as no data. "No Burns Appreciated" uses
		/// "" so that it is not null and still counts as data.
		/// </summary>
		protected override void CreateConstantLookups()
		{
			Lookups.Add(LookupStringDeclarations.BURNTYPE, new ObservableCollection<object>()
			{
				new LookupValue {Display = "", Value = null},
				new LookupValue {Display = "No Burns Appreciated", Value = ""},
				new LookupValue {Display = "Electrical", Value = "E"},
				new LookupValue {Display = "Chemical", Value = "C"},
				new LookupValue {Display = "Thermal", Value = "T"}
			});

			Lookups.Add(LookupStringDeclarations.SINGEDNASALHAIR, new ObservableCollection<object>()
			{
				new LookupValue {Display = "", Value = null},
				new LookupValue {Display = "No", Value = 0},
				new LookupValue {Display = "Yes", Value = 1}
			});

			Lookups.Add(LookupStringDeclarations.CARBONINMOUTH, new ObservableCollection<object>()
			{
				new LookupValue {Display = "", Value = null},
				new LookupValue {Display = "No", Value = 0},
				new LookupValue {Display = "Yes", Value = 1}
			});

			Lookups.Add(LookupStringDeclarations.POORVENTILATION, new ObservableCollection<object>()
			{
				new LookupValue {Display = "", Value = null},
				new LookupValue {Display = "No", Value = 0},
				new LookupValue {Display = "Yes", Value = 1}
			});
		}

		/// <summary>
		/// Starts empty. `UpdateBodyAssessment` refills it with the items for the selected body
		/// part.
		/// </summary>
		protected override void CreateFilterLookups()
		{
			Lookups.Add("BODYASSESSMENT", new ObservableCollection<object>());
		}

		protected override void CreateProperties()
		{
		}

		/// <summary>
		/// Gives the child view models named properties that read the model's shared collections
		/// through getters, so both assessment views and the model work on the same adorner lists.
		/// </summary>
		protected override void CreateUniqueProperties()
		{
			var informationViewModel =
				ViewModels[SecondarySurveyVm.Information.ToString()] as SecondarySurveyInformationViewModel;

			informationViewModel.Properties.Property<ObservableCollection<IAdorner>>(
				"AnnotatedBodyPart",
				() => Model.AnnotatedBodyPart);

			var assessmentViewModel =
				ViewModels[SecondarySurveyVm.BodyAssessment.ToString()] as SecondarySurveyAssessmentViewModel;

			assessmentViewModel.Properties.Property<ObservableCollection<IAdorner>>(
				"AnnotatedBodyPart",
				() => Model.AnnotatedBodyPart);

			assessmentViewModel.Properties.Property<ObservableCollection<IAdorner>>(
				"AssessedBodyPart",
				() => Model.AssessedBodyPart);

			var burnViewModel =
				ViewModels[SecondarySurveyVm.BurnAssessment.ToString()] as SecondarySurveyBurnAssessmentViewModel;

			burnViewModel.Properties
				.Property<Dictionary<HumanBodyView, List<IAdorner>>>(
					"BodyPartsForRuleOf9", () => Model.BodyPartsForRuleOf9); burnViewModel.Properties
						.Property<Dictionary<HumanBodyView, List<IAdorner>>>(
							"BodyPartsForTBSA", () => Model.BodyPartsForTbsa);
		}

		protected override void GetSelectedProcedureData()
		{
		}

		#endregion

		#region DataModel Methods

		/// <summary>
		/// `Burn` shows the burn view and `Select` the assessment view. `Annotate`, `Pan` and
		/// `None` show Information. Any other mode leaves the current view unchanged.
		/// </summary>
		private void OnOperationChanged(object source, PropertyChangedEventArgs args)
		{
			switch (Model.SelectedOperationMode)
			{
				case OperationMode.Annotate:
					Model.CurrentView = ViewModels[SecondarySurveyVm.Information.ToString()];
					break;
				case OperationMode.Burn:
					Model.CurrentView = ViewModels[SecondarySurveyVm.BurnAssessment.ToString()];
					break;
				case OperationMode.Pan:
					Model.CurrentView = ViewModels[SecondarySurveyVm.Information.ToString()];
					break;
				case OperationMode.Select:
					Model.CurrentView = ViewModels[SecondarySurveyVm.BodyAssessment.ToString()];
					break;
				case OperationMode.None:
					Model.CurrentView = ViewModels[SecondarySurveyVm.Information.ToString()];
					break;
			}
		}

		/// <summary>
		/// For a part with sub parts, it shows a picker. For `BackSpine`, when `DP_INTRATHORACIC`
		/// is not 1, items with values 106, 102 and 101 are removed first. Confirming loads the
		/// part the user picked, while cancelling resets the drawing.
		/// </summary>
		public void OnBodyPartSelected(IAdorner bodyPart)
		{
			bool shouldUpdateBodyAssessment = true;
			if (bodyPart.HasSubBodyPart)
			{
				var viewModel = _lazyBodyPartSelectionViewModel(bodyPart);
				if (HumanBodyPart.BackSpine == bodyPart.BodyPartId &&
					Convert.ToDecimal(Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_INTRATHORACIC]) != 1)
				{
					viewModel.BodyParts.Where(x =>
							(decimal)((FilteredLookupValue)x).Value == new decimal(106) ||
							(decimal)((FilteredLookupValue)x).Value == new decimal(102) ||
							(decimal)((FilteredLookupValue)x).Value == new decimal(101))
						.ToList()
						.ForEach(x => viewModel.BodyParts.Remove(x));
				}

				viewModel.OnSubBodyPartSelectionChanged = OnSubBodyPartSelected;

				shouldUpdateBodyAssessment = viewModel.ShowDialog(Model.View).Value;

				// `_selectedBodyPart` is set by `OnSubBodyPartSelected` while the dialog is open.
				// If nothing was picked, it still holds the last pick or null, and
				// `UpdateBodyAssessment` ignores null.
				bodyPart = _selectedBodyPart;
			}

			if (shouldUpdateBodyAssessment)
			{
				UpdateBodyAssessment(bodyPart);

				Model.CurrentView = ViewModels[SecondarySurveyVm.BodyAssessment.ToString()];
			}
			else
			{
				Model.View.ResetHumanBody();
			}
		}

		/// <summary>
		/// Prepares the assessment view for one body part. It refills the lookup and pertinent
		/// lists with that part's items, sets the title (for example "Head Assessment"), and finds
		/// or adds the area. In pertinent mode it copies stored flags onto the matching pertinent
		/// items and fills findings from the chart.
		/// </summary>
		private void UpdateBodyAssessment(IAdorner bodyPart)
		{
			if (bodyPart != null)
			{
				int bodyPartId = (int)bodyPart.BodyPartId;
				var assessmentViewModel =
					ViewModels[SecondarySurveyVm.BodyAssessment.ToString()] as SecondarySurveyAssessmentViewModel;

				assessmentViewModel.ClearCurrentAssessment();
				Lookups["BODYASSESSMENT"].Clear();
				assessmentViewModel.PERTINENTBODYASSESSMENT.Clear();

				// `GetFilteredData` keeps the items whose `Criteria` matches the body part id. The
				// same snapshot fills both lists.
				var filteredData = GetFilteredData(_allBodyAssessments, bodyPartId);
				Lookups["BODYASSESSMENT"].AddRange(filteredData);

				if (assessmentViewModel.IsPRNEGATIVEApplied)
					assessmentViewModel.PERTINENTBODYASSESSMENT.AddRange(filteredData);

				assessmentViewModel.BodyAssessment = bodyPart.BodyPartName + " Assessment";

				var bodyArea = GetBodyAreaAssessment(assessmentViewModel, bodyPart.BodyPartId);
				if (bodyArea == null)
				{
					// A part clicked for the first time gets an empty area in the list, which is
					// saved only if entries or findings are added.
					bodyArea = new BodyAreaAssessment(bodyPart.BodyPartId);
					assessmentViewModel.Assessments.Add(bodyArea);
				}

				assessmentViewModel.CurrentAssessment = bodyArea;

				if (assessmentViewModel.IsPRNEGATIVEApplied)
				{
					foreach (FilteredLookupValue assessment in assessmentViewModel.CurrentAssessment.Assessment)
					{
						if (assessment?.Value != null)
						{
							var pertinentAssessment = (assessmentViewModel.PERTINENTBODYASSESSMENT).Where(o => (o as FilteredLookupValue).Value == assessment.Value).FirstOrDefault() as FilteredLookupValue;
							pertinentAssessment.Present = assessment.Present;
							pertinentAssessment.NotPresent = assessment.NotPresent;
						}
					}
				}

				// Chart findings for head, neck and chest are copied in only when the area has no
				// findings yet. Existing text is never overwritten.
				if (bodyPart.BodyPartId.Compare("Head") && string.IsNullOrEmpty(bodyArea.Findings.ToSafeString()))
				{
					bodyArea.Findings = _chartDetails.HeadFindings;
				}

				if (bodyPart.BodyPartId.Compare("Neck") && string.IsNullOrEmpty(bodyArea.Findings.ToSafeString()))
				{
					bodyArea.Findings = _chartDetails.NeckFindings;
				}

				if (bodyPart.BodyPartId.Compare("Chest") && string.IsNullOrEmpty(bodyArea.Findings.ToSafeString()))
				{
					bodyArea.Findings = _chartDetails.ChestFindings;
				}

				assessmentViewModel.CurrentFindings = bodyArea.Findings;
			}
		}

		/// <summary>
		/// Linear search returning the first area for the body part, or null. Load and default
		/// building use it on lists not yet assigned to the view.
		/// </summary>
		private static BodyAreaAssessment GetBodyAreaAssessment(ObservableCollection<BodyAreaAssessment> assessments,
										HumanBodyPart bodyAreaToBeAssessed)
		{
			BodyAreaAssessment victimBodyArea = null;
			foreach (var assessment in assessments)
			{
				if (assessment.BodyPart == bodyAreaToBeAssessed)
				{
					victimBodyArea = assessment;
					break;
				}
			}

			return victimBodyArea;
		}

		/// <summary>
		/// Same search over the assessment view's current list. It returns null when the part has
		/// no area yet.
		/// </summary>
		public static BodyAreaAssessment GetBodyAreaAssessment(
			SecondarySurveyAssessmentViewModel viewModel,
			HumanBodyPart bodyAreaToBeAssessed)
		{
			BodyAreaAssessment victimBodyArea = null;

			foreach (var assessment in viewModel.Assessments)
			{
				if (assessment.BodyPart == bodyAreaToBeAssessed)
				{
					victimBodyArea = assessment;
					break;
				}
			}

			return victimBodyArea;
		}


		/// <summary>
		/// Holds the last sub part picked in any picker dialog, and keeps it between calls.
		/// </summary>
		private IAdorner _selectedBodyPart;
		/// <summary>
		/// Expects `SelectionChangedEventArgs` raised from a `ListBox`. The selected item's `Value`
		/// is parsed as an int and compared with each sub part. The match is shown at half opacity
		/// and remembered, and the others are hidden unless already assessed.
		/// </summary>
		private void OnSubBodyPartSelected(object sender, EventArgs e)
		{
			var selectedValue = ((e as SelectionChangedEventArgs).OriginalSource as ListBox).SelectedItem as FilteredLookupValue;
			foreach (IAdorner subPart in Model.View.SubBodyParts)
			{
				Adorner adorner = subPart as Adorner;
				if ((int)subPart.BodyPartId == int.Parse(selectedValue.Value.ToString()))
				{
					adorner.Visibility = Visibility.Visible;
					adorner.Opacity = 0.5;

					_selectedBodyPart = subPart;
				}
				else if (!subPart.IsAssessed)
				{
					adorner.Visibility = Visibility.Hidden;
					adorner.Opacity = 0;
				}
			}
		}

		/// <summary>
		/// Copies the matching items into a new collection, so later clears of the lookup do not
		/// touch the source. For example, id 12 keeps every item whose `Criteria` compares equal to
		/// 12.
		/// </summary>
		public static ObservableCollection<object> GetFilteredData(IEnumerable<FilteredLookupValue> collection,
																				object filterCriteria)
		{
			return new ObservableCollection<object>(collection.Where(l => l.Criteria.Compare(filterCriteria)).ToArray());
		}

		/// <summary>
		/// Disposes the base first, then closes and drops the model. After this the controller no
		/// longer has a model.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				base.Dispose(disposing);

				Model.Close();
				Model = null;
			}
		}

		#endregion
	}
}
