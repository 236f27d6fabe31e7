/*
 * Runs the chief-complaint and history-of-present-illness section of a patient chart, binding one
 * set of shared table rows (keyed by table name in Tables) to a CCSCHPIViewModel and saving edits
 * as they happen. AttachModel must run first: it loads the rows and lookups, adds dynamic
 * combo-box and multi-select properties, computes field visibility, and only then subscribes the
 * PR_MAIN, injury-location and disposition-instruction change handlers. Each handler routes a
 * change to a save method that writes through ICCSCHPIService and then recomputes the visibility
 * flags. Multi-valued selections are kept in one delimiter-joined string column and are reconciled
 * row by row against the stored rows. A static counter lets only the outermost save run when one
 * save triggers further change events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Library;

namespace pelsaZo.Application.Controllers
{
	public class CCSCHPIController : Controller
	{
		#region Fields
		/// <summary>
		/// Static, so the re-entry guard is shared by every controller instance: a save runs its
		/// body only when its Increment returns 1, meaning no other guarded save is in progress in
		/// any instance.
		/// </summary>
		private static int threadCount = 0;
		/// <summary>
		/// Lookup lists by lookup-type key, filled in AttachModel; the dynamic properties' getters
		/// search them to turn stored values into LookupValue items.
		/// </summary>
		private readonly Dictionary<string, ObservableCollection<object>> lookups = new Dictionary<string, ObservableCollection<object>>();
		/// <summary>
		/// Passed to ChartModel.OnChangeHighlightProperty on every PR_MAIN or injury-location
		/// change.
		/// </summary>
		private readonly List<string> properties = new List<string>();
		private CCSCHPIViewModel _model;
		private readonly ICCSCHPIService ccschpiService;
		private readonly ILookupService lookupService;
		private readonly IChartService chartService;
		private decimal? patientId;
		private DataTable allInjuryLocations;
		private DataTable allInstructions;
		/// <summary>
		/// Default ALS assessment written into an empty PR_MAIN ALS_ASSESSMENT when the billing ALS
		/// mode is 3.
		/// </summary>
		private int als_assessmentValue = 2;
		private readonly IView parentWindow;
		private readonly IMessageBoxService messageBoxService;
		private readonly IMessenger messenger;
		/// <summary>
		/// Factory that builds an OtherComplaintController for a given PR_COMPLAINT row; a new
		/// controller is made each time a complaint window opens.
		/// </summary>
		private readonly Func<TableRow, OtherComplaintController> lazyOtherComplaintController;
		private OtherComplaintController otherComplaintController;

		private CCSCHPIComplaint selectedOtherComplaintDetail; 

		#endregion

		#region Constructor

		/// <summary>
		/// Only stores the dependencies; the model, tables and event wiring are set up later by
		/// AttachModel.
		/// </summary>
		internal CCSCHPIController(IChartService chartService, ICCSCHPIService ccschpiService, ILookupService lookupService, IView parentWindow, IMessageBoxService messageBoxService, IMessenger messenger, Func<TableRow, OtherComplaintController> lazyOtherComplaintController)
		{
			this.chartService = chartService;
			this.ccschpiService = ccschpiService;
			this.lookupService = lookupService;
			this.parentWindow = parentWindow;
			this.messageBoxService = messageBoxService;
			this.messenger = messenger;
			this.lazyOtherComplaintController = lazyOtherComplaintController;
		}

		#endregion

		#region Set Functions For Property Visibility

		/// <summary>
		/// Datapoint setting DP_COMPDURATION picks the rule: "0" hides the duration, "1" shows it,
		/// "2" defers to the service's PR_COMPDURATION, where only "1" shows it. Any other value,
		/// including empty, hides it. Example: DP_COMPDURATION "2" with PR_COMPDURATION "0" returns
		/// false.
		/// </summary>
		private Func<Dictionary<string, TableRow>, bool> isVisibleComDuration = (alltables) =>
		{
			if (alltables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_COMPDURATION].ToSafeString() == "0") /*No Reason to be displayed*/
			{
				return false;
			}
			else if (alltables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_COMPDURATION].ToSafeString() == "1") /*Always displayed*/
			{
				return true;
			}
			else if (alltables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_COMPDURATION].ToSafeString() == "2") /*Level of Service */
			{
				if (alltables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_COMPDURATION].ToSafeString() == "0") /*Never required */
				{
					return false;
				}
				else if (alltables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_COMPDURATION].ToSafeString() == "1") /*Always required */
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false; //default case
			}

		};

		/// <summary>
		/// Shown only when the PRCategory row whose ID matches PR_MAIN CATEGORY has SHOW_ANALOC
		/// equal to 1; a missing category table or a missing matching row both give false. It reads
		/// the shared OptiMobileContext and the tables passed in, not instance fields, so callers
		/// pass Tables.
		/// </summary>
		public Func<Dictionary<string, TableRow>, bool> iSVisibleAnatomy =  (alltables) =>
		{
			bool visibleAnatomic = false;

			if (OptiMobileContext.Current.PRCategory != null)
			{
				DataRow dr = OptiMobileContext.Current.PRCategory.Rows.Cast<DataRow>().FirstOrDefault(r => r[ColumnStringDeclarations.ID].ToSafeString() == alltables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.CATEGORY].ToSafeString());
				if (dr != null)
				{
					if (dr["SHOW_ANALOC"].GetDecimal() == 1)
					{
						visibleAnatomic = true; 
					}
				}
				return visibleAnatomic;
			}
			else
			{
				return false; //default case
			}
		};

		/// <summary>
		/// Called from AttachModel; the datapoint and service rows it reads are not re-evaluated on
		/// later saves.
		/// </summary>
		private void SetDurationOfComplaintVisibility()
		{
			_model.ISVISIBLEDURATIONOFCOMPLAINT = isVisibleComDuration(Tables);
		}

		/// <summary>
		/// Recomputes both ALS visibility flags, and may also fill a default into PR_MAIN
		/// ALS_ASSESSMENT. It runs at attach time and after every PR_MAIN save, so the result
		/// follows the current billing mode and response code.
		/// </summary>
		void SetALSAssessmentAndRuleOutDiagnosis()
		{
			#region  lambda function

			// Staff-based hiding wins first: with DP_HIDE_FIELDS_BY_STAFF "1", only UNIT_STAFF "3"
			// or "4" may see the field. Example: flag "1" and UNIT_STAFF "2" hides it whatever the
			// billing mode. Otherwise the field is hidden only when the billing ALS_ASSESS mode is
			// 0.
			Func<bool> isVisibleALSAssessment = () =>
			{
				bool isShow = true;

				if (Tables[TableStringDeclarations.TB_DATAPOINTS]["DP_HIDE_FIELDS_BY_STAFF"].ToSafeString().Trim().Equals("1") && !Tables[TableStringDeclarations.PR_MAIN]["UNIT_STAFF"].ToSafeString().Trim().Equals("3") 
					&& !Tables[TableStringDeclarations.PR_MAIN]["UNIT_STAFF"].ToSafeString().Trim().Equals("4"))
				{
					isShow = false;
					return isShow;
				}

				if (Tables[TableStringDeclarations.SERVICES_BILLING][ColumnStringDeclarations.ALS_ASSESS].GetDecimal() == 0) //DP_ALS_ASSESS_MODE
				{
					isShow = false;
				}
				return isShow;
			};

			// Billing ALS_ASSESS acts as a mode. A non-empty 0 hides rule-out and writes nothing.
			// If the chart's assessment is already 3, rule-out shows. Mode 1 reads the
			// service/category billing row, mode 2 asks for the response code's value, and mode 3
			// uses the fixed default. In modes 1 and 2, a value of 3 shows rule-out, and the value
			// found becomes the default.
			Func<bool> isVisibleRuleOut = () =>
			{
				var isShowRuleOutDiagnosis = false;
				decimal? isShowALSAssessment = null;

				// Change raising is stopped around the possible ALS_ASSESSMENT write below, so
				// filling the default does not go back through the PR_MAIN change handler that
				// called this method.
				Tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = true;

				if (!string.IsNullOrEmpty(Tables[TableStringDeclarations.SERVICES_BILLING][ColumnStringDeclarations.ALS_ASSESS].ToSafeString()) &&
					Tables[TableStringDeclarations.SERVICES_BILLING][ColumnStringDeclarations.ALS_ASSESS].GetDecimal() == 0)
				{
					isShowRuleOutDiagnosis = false;
				}
				else
				{
					if (Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.ALS_ASSESSMENT].GetDecimal() == 3)
					{
						isShowRuleOutDiagnosis = true;
					}
					else if (Tables[TableStringDeclarations.SERVICES_BILLING][ColumnStringDeclarations.ALS_ASSESS].GetDecimal() == 1)
					{
						// Looks up the row by the chart's SERVICE_ID and CATEGORY; its ALS_ASSESS
						// both decides rule-out visibility and becomes the default assessment.
						var row = ccschpiService.GetTableRow(TableStringDeclarations.SERVICES_BILLING_PTCATEGORIES, new Dictionary<string, object>
						{
							{ColumnStringDeclarations.SERVICE_ID,Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.SERVICE_ID]},
							{ColumnStringDeclarations.CATEGORY_ID,Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.CATEGORY]}
						});
						if (row[ColumnStringDeclarations.ALS_ASSESS].GetDecimal() == 3)
						{
							isShowRuleOutDiagnosis = true;
						}

						isShowALSAssessment = row[ColumnStringDeclarations.ALS_ASSESS].GetDecimal();
					}

					else if (Tables[TableStringDeclarations.SERVICES_BILLING][ColumnStringDeclarations.ALS_ASSESS].GetDecimal() == 2)
					{
						var alsAssess = ccschpiService.GetAlsAssess(Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.RESPONSE_CODE].GetDecimal());

						if (alsAssess.HasValue && alsAssess.Value == 3)
						{
							isShowRuleOutDiagnosis = true;
						}

						// A zero or missing value from the response-code lookup leaves the default
						// null, so an empty ALS_ASSESSMENT stays empty. Example: response code
						// giving 3 shows rule-out and, when the field is empty, stores 3.
						isShowALSAssessment = alsAssess.HasValue && alsAssess.Value != 0 ? alsAssess : null;

					}
					else if (Tables[TableStringDeclarations.SERVICES_BILLING][ColumnStringDeclarations.ALS_ASSESS].GetDecimal() == 3)
					{
						if (string.IsNullOrEmpty(Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.ALS_ASSESSMENT].ToSafeString()))
						{
							// This default is applied only when ALS_ASSESSMENT is still empty,
							// matching the assignment at the end, which only writes into an
							// empty field.
							isShowALSAssessment = als_assessmentValue;
						}
						isShowRuleOutDiagnosis = false;
					}
					// The field is written only while still empty, so a value the user chose is
					// never overwritten. When the assessment is already 3, no branch sets a
					// default, but the field is not empty either, so nothing is written.
					if (string.IsNullOrEmpty(Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.ALS_ASSESSMENT].ToSafeString()))
						Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.ALS_ASSESSMENT] = isShowALSAssessment;

				}

				// Change raising is restored for PR_MAIN on every path through this lambda.
				Tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;

				return isShowRuleOutDiagnosis;
			};
			#endregion
			
			//show/hide ALS_ASSESSMENT
			_model.ISVISIBLEALSASSESSMENT = isVisibleALSAssessment();

			//show/hide RuleOutDiagnosis
			_model.ISVISIBLERULEOUT = isVisibleRuleOut();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Must be called before any command or change handler runs, because they all use _model
		/// and Tables set here. The steps are ordered: rows are loaded and their initial values
		/// written before the dynamic properties are built, and the change listeners are attached
		/// last, so this setup does not trigger saves.
		/// </summary>
		public void AttachModel(CCSCHPIViewModel model, decimal patientId, decimal prid, Dictionary<string, TableRow> tables)
		{

			Tables = tables;
			_model = model;

			_model.ChartModel = OptiMobileContext.Current.GetChartModel(prid);
			this.patientId = patientId;

			lookups[LookupStringDeclarations.ALSASSESSMENT] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.ALSASSESSMENT));
			lookups[LookupStringDeclarations.ANATOMICLOCATION] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.ANATOMICLOCATION));
			lookups[LookupStringDeclarations.DURATIONOFCOMPLAINT] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.DURATIONOFCOMPLAINT));
			lookups[LookupStringDeclarations.DURATIONOFCOMPLAINTSECUNITS] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.DURATIONOFCOMPLAINTSECUNITS));
			lookups[LookupStringDeclarations.DISPINSTRUCT] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.DISPINSTRUCT));

			// Adds string copies of the two durations once per PR_MAIN row; the UI edits these
			// copies, and SaveMainRecordTableRowThread converts them back to nullable decimals.
			if (!Tables[TableStringDeclarations.PR_MAIN].PropertyNames.Contains(ColumnStringDeclarations.CCDURATIONNULLABLE))
			{
				Tables[TableStringDeclarations.PR_MAIN].Add(ColumnStringDeclarations.CCDURATIONNULLABLE, Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.CCDURATION].ToSafeString());
				Tables[TableStringDeclarations.PR_MAIN].Add(ColumnStringDeclarations.SECDURATIONNULLABLE, Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.SECDURATION].ToSafeString());
			}
			if (Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.OUTCOME] != null)
			{
				decimal? disposition = null;
				// A non-numeric OUTCOME is logged and skipped, leaving the NEMSIS instruction flag
				// at whatever the model already held.
				try
				{
					disposition = Convert.ToDecimal(Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.OUTCOME].ToSafeString());
				}
				catch (Exception ex)
				{
					LogManager.GetLogger(LogType.UI).Error("Failed to convert Disposition to decimal", ex);
				}
				if (disposition != null)
				{
					var NemsisDisposition = ccschpiService.GetNemsisDispInfo(disposition);
					// The flag is true only when the disposition's NEMSIS info converts to 1;
					// ChangeVisibility_PR_DISPO_INSTRUCTIONS at the end of this method depends on
					// it.
					_model.ISVISIBLEINSTRUCTIONSASPERNEMSIS3 = Convert.ToInt32(NemsisDisposition) == 1;
				}
			}
			// The editable injury-location row is used as the bound field and as the parameter
			// carrier for inserts and deletes. Its LOCATION_ID is then set to every stored
			// location id joined by the delimiter.
			Tables[TableStringDeclarations.PR_INJURY_LOCATION] = ccschpiService.GetEditableInjuryLocationDetails(_model.ChartModel.ChartDetails.PRID);
			Tables[TableStringDeclarations.PR_INJURY_LOCATION][ColumnStringDeclarations.PRID] = _model.ChartModel.ChartDetails.PRID;
			Tables[TableStringDeclarations.PR_INJURY_LOCATION].AcceptChanges();
			allInjuryLocations = ccschpiService.GetInjuryLocation(_model.ChartModel.ChartDetails.PRID);
			Tables[TableStringDeclarations.PR_INJURY_LOCATION][ColumnStringDeclarations.LOCATION_ID] = GetAllInjuryLocation();

			// Same pattern for disposition instructions: ID receives all stored instruction ids,
			// and DESCR receives the free-text instruction description.
			Tables[TableStringDeclarations.PR_DISPO_INSTRUCTIONS] = ccschpiService.GetEditableInstruction(_model.ChartModel.ChartDetails.PRID);
			Tables[TableStringDeclarations.PR_DISPO_INSTRUCTIONS][ColumnStringDeclarations.PRID] = _model.ChartModel.ChartDetails.PRID;
			Tables[TableStringDeclarations.PR_DISPO_INSTRUCTIONS].AcceptChanges();

			allInstructions = ccschpiService.GetInstruction(_model.ChartModel.ChartDetails.PRID);
			Tables[TableStringDeclarations.PR_DISPO_INSTRUCTIONS][ColumnStringDeclarations.ID] = GetAllInstruction();
			Tables[TableStringDeclarations.PR_DISPO_INSTRUCTIONS][ColumnStringDeclarations.DESCR] = ccschpiService.GetInstructionDescription(_model.ChartModel.ChartDetails.PRID);
			Tables[TableStringDeclarations.SERVICES_BILLING] = ccschpiService.GetTableRow(TableStringDeclarations.SERVICES_BILLING, new Dictionary<string, object> {});

            _model.CollectionOtherComplaint = ccschpiService.GetOtherComplaintDataView(_model.ChartModel.ChartDetails.PRID);
			// Copies the controller's current selection into the model; the selection commands
			// below read it back from the model.
			_model.SelectedOtherComplaintDetail = SelectedOtherComplaintDetail;

			// Table properties must exist on _model.Tables before AddComboBoxProperty and
			// AddMultipleSelectionProperty run, because those look the tables up by name.
			Tables.ForEach(t => _model.Tables.AddTableProperty(t.Key, t.Value));
			lookups.ForEach(t => _model.Lookups.AddLookupsProperty(t.Key, t.Value));

			AddComboBoxProperty();
			AddMultipleSelectionProperty();

			AddWeakEventListener((INotifyPropertyChanged)Tables[TableStringDeclarations.PR_MAIN], OnChangedPR_Main);
			AddWeakEventListener((INotifyPropertyChanged)Tables[TableStringDeclarations.PR_INJURY_LOCATION], OnChangedPR_INJURY_LOCATION);
			AddWeakEventListener((INotifyPropertyChanged)Tables[TableStringDeclarations.PR_DISPO_INSTRUCTIONS], OnChangedPR_DISPO_INSTRUCTIONS);

			_model.NewOtherComplaintCommand = new RelayCommand<object>(NewOtherComplaintCommand);
			_model.OpenOtherComplaintCommand = new RelayCommand<object>(OpenOtherComplaintCommand, CanOpenOtherComplaintCommand);
			// The double-click command shares the open handler, which ignores its parameter and
			// uses the model's current selection.
			_model.MouseDoubleClickOtherComplaintCommand = new RelayCommand<PatientChartMedsIVViewModel>(OpenOtherComplaintCommand);
			_model.DeleteOtherComplaintCommand = new RelayCommand<object>(DeleteOtherComplaintCommand, CanDeleteOtherComplaintCommand);

			// Complaint text is limited to 50 characters when the service's NEMSIS_FINAL is
			// positive, otherwise to 255.
			_model.ComplaintLength = Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.NEMSIS_FINAL].SafeConvert<int>() > 0 ? 50 : 255;

			_model.ISVISIBLESECCOMPLAINT = Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_SECCOMPLAINT].SafeConvert<int>() != 0;

			_model.ISVISIBLEOTHERCOMPLAINT = Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_OTHER_COMPLAINT].SafeConvert<int>() == 1;

			SetDurationOfComplaintVisibility();
            SetALSAssessmentAndRuleOutDiagnosis();

            _model.ISVisibleAnatomicLocation = iSVisibleAnatomy(Tables);

            ChangeVisibility_PR_DISPO_INSTRUCTIONS();


		}

		/// <summary>
		/// The new complaint's SEQ is one past the chart's current maximum. For example, a highest
		/// stored SEQ of 2 gives 3. The list is reloaded after ShowNewWindow returns, so a
		/// complaint saved in the window appears in the grid.
		/// </summary>
		private void NewOtherComplaintCommand(object model)
		{
			var tableRowOtherComplaint = ccschpiService.GetTableRow(TableStringDeclarations.PR_COMPLAINT, new Dictionary<string, object>
			{
				{ColumnStringDeclarations.PRID, _model.ChartModel.ChartDetails.PRID},
				{ColumnStringDeclarations.SEQ, ccschpiService.GetMaxOtherComplaint(_model.ChartModel.ChartDetails.PRID) + 1}
			});
			tableRowOtherComplaint[ColumnStringDeclarations.PRID] = _model.ChartModel.ChartDetails.PRID;
			tableRowOtherComplaint[ColumnStringDeclarations.SEQ] = ccschpiService.GetMaxOtherComplaint(_model.ChartModel.ChartDetails.PRID) + 1;

			otherComplaintController = lazyOtherComplaintController(tableRowOtherComplaint);

			otherComplaintController.ShowNewWindow(parentWindow, "Other Complaint - New");

			_model.CollectionOtherComplaint = ccschpiService.GetOtherComplaintDataView(_model.ChartModel.ChartDetails.PRID);
        }

		/// <summary>
		/// Open and delete both need exactly one selected complaint; a multi-row selection disables
		/// them even when SelectedOtherComplaintDetail is set.
		/// </summary>
		private bool CanOpenOtherComplaintCommand(object model)
		{
			return _model.SelectedOtherComplaintDetail != null && _model.SelectedOtherComplaintEnumerable.Count() == 1;
		}

		/// <summary>
		/// Deletes only after the user answers Yes. It then reloads the list and clears the
		/// selection, so the delete and open commands see no stale row.
		/// </summary>
		private void DeleteOtherComplaintCommand(object model)
		{
			if (_model.SelectedOtherComplaintDetail != null && messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation, MessageDeclarations.DeleteRecordMessage, pelsaZo.Framework.Services.Interfaces.CustomDialogIcon.Information, StringDeclarations.Yes, StringDeclarations.No) == pelsaZo.Framework.Services.Interfaces.CustomDialogResult.Yes)
			{
				ccschpiService.DeleteTableRowBySqlOtherComplaintId(_model.ChartModel.ChartDetails.PRID, _model.SelectedOtherComplaintDetail.Seq);
                _model.CollectionOtherComplaint = ccschpiService.GetOtherComplaintDataView(_model.ChartModel.ChartDetails.PRID);
                _model.SelectedOtherComplaintDetail = null;
			}
		}

		private bool CanDeleteOtherComplaintCommand(object model)
		{
			return _model.SelectedOtherComplaintDetail != null && _model.SelectedOtherComplaintEnumerable.Count() == 1;
		}

		/// <summary>
		/// Loads the stored PR_COMPLAINT row by PRID and the selected Seq, and hands it to a fresh
		/// OtherComplaintController window.
		/// </summary>
		private void OpenOtherComplaintCommand(object model)
		{
			if (_model.SelectedOtherComplaintDetail != null)
			{
				var tableRowOtherComplaint = ccschpiService.GetTableRow(TableStringDeclarations.PR_COMPLAINT, new Dictionary<string, object>
				{
					{ColumnStringDeclarations.PRID, _model.ChartModel.ChartDetails.PRID},
					{ColumnStringDeclarations.SEQ, _model.SelectedOtherComplaintDetail.Seq}
				});
				tableRowOtherComplaint[ColumnStringDeclarations.PRID] = _model.ChartModel.ChartDetails.PRID;

				otherComplaintController = lazyOtherComplaintController(tableRowOtherComplaint);

				otherComplaintController.ShowNewWindow(parentWindow, "Other Complaint - Open/Edit");

                _model.CollectionOtherComplaint = ccschpiService.GetOtherComplaintDataView(_model.ChartModel.ChartDetails.PRID);
            }
        }

		#region Properties
		public CCSCHPIComplaint SelectedOtherComplaintDetail
		{
			get
			{
				return selectedOtherComplaintDetail;
			}
			set
			{
				selectedOtherComplaintDetail = value;
			}
		}
		#endregion

		/// <summary>
		/// Each stored LOCATION_ID is followed by the delimiter, so the result ends with one. For
		/// example, ids 4 and 7 give "4", delimiter, "7", delimiter; readers split with
		/// RemoveEmptyEntries, so the trailing delimiter yields no empty id. No rows give an empty
		/// string.
		/// </summary>
		private string GetAllInjuryLocation()
		{
			using (new Tracer("CCSCHPIController-GetAllInjuryLocation"))
			{
				
				StringBuilder sb = new StringBuilder();
				foreach (DataRow dataRow in allInjuryLocations.Rows)
				{
					sb.Append(dataRow[ColumnStringDeclarations.LOCATION_ID].ToSafeString());
					sb.Append(StringDeclarations.StringDelimiter);
				}

				return sb.ToString();
			}
		}

		/// <summary>
		/// Builds the stored instruction ids the same way as GetAllInjuryLocation, from
		/// allInstructions loaded in AttachModel or SaveInstructions.
		/// </summary>
		private string GetAllInstruction()
		{
			using (new Tracer("CCSCHPIController-GetAllInstruction"))
			{
				StringBuilder sb = new StringBuilder();
				foreach (DataRow dataRow in allInstructions.Rows)
				{
					sb.Append(dataRow[ColumnStringDeclarations.ID].ToSafeString());
					sb.Append(StringDeclarations.StringDelimiter);
				}

				return sb.ToString();
			}
		}

		/// <summary>
		/// Any property change on the injury-location row resyncs the stored locations, then
		/// updates chart highlighting when a chart model is attached.
		/// </summary>
		private void OnChangedPR_INJURY_LOCATION(object sender, PropertyChangedEventArgs args)
		{
			SaveInjuryLocation(sender);
			if (_model.ChartModel != null)
			{
				_model.ChartModel.OnChangeHighlightProperty(sender, args, properties);
			}
		}

		/// <summary>
		/// A DESCR edit only updates the free-text instruction row. Any other change, such as the
		/// ID selection, first recomputes DESCR visibility and then reconciles the stored
		/// instructions.
		/// </summary>
		private void OnChangedPR_DISPO_INSTRUCTIONS(object sender, PropertyChangedEventArgs args)
		{
			if (args.PropertyName == "DESCR")
			{
				SaveInstructionTableRowThread();
			}
			else
			{
				ChangeVisibility_PR_DISPO_INSTRUCTIONS();
				SaveInstructions();
			}
		}

		/// <summary>
		/// Upserts the instruction row with ID 3, carrying the DESCR text, but only while 3 is
		/// among the selected instruction ids. Example: a selection of "1" and "3"
		/// (delimiter-joined) saves the text, and a selection of "1" alone saves nothing. The
		/// shared guard skips the body if another save is already running.
		/// </summary>
		private void SaveInstructionTableRowThread()
		{
			try
			{
			if (Interlocked.Increment(ref threadCount) == 1)
			{
				// RemoveEmptyEntries drops the empty piece left by a trailing delimiter before the
				// membership test.
				if ((Tables[TableStringDeclarations.PR_DISPO_INSTRUCTIONS][ColumnStringDeclarations.ID].ToSafeString()).Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries).Contains("3"))
				{
					Tables[TableStringDeclarations.PR_DISPO_INSTRUCTIONS].IsStopRaiseChange = true;
					TableRow tableRow = ccschpiService.GetTableRow(TableStringDeclarations.PR_DISPO_INSTRUCTIONS, new Dictionary<string, object> {
						{ ColumnStringDeclarations.PRID, _model.ChartModel.ChartDetails.PRID },
						{ ColumnStringDeclarations.ID, 3 }
					});

					tableRow[ColumnStringDeclarations.PRID] = _model.ChartModel.ChartDetails.PRID;
					tableRow[ColumnStringDeclarations.ID] = 3;
					tableRow[ColumnStringDeclarations.DESCR] = Tables[TableStringDeclarations.PR_DISPO_INSTRUCTIONS][ColumnStringDeclarations.DESCR];

					ccschpiService.SaveMainDetails(tableRow, ColumnStringDeclarations.SQL_PR_DISPO_INSTRUCTIONS_ID, TableStringDeclarations.PR_DISPO_INSTRUCTIONS, ColumnStringDeclarations.SQL_PR_DISPO_INSTRUCTIONS_ID);
					Tables[TableStringDeclarations.PR_DISPO_INSTRUCTIONS].IsStopRaiseChange = false;
				}
			}
			}
			finally
			{
				Interlocked.Decrement(ref threadCount);
			}
		}

		/// <summary>
		/// The free-text instruction is shown only when instruction 3 is selected and the
		/// disposition's NEMSIS flag is set. In every other case DESCR is cleared through the
		/// dynamic model, so hidden text does not remain bound.
		/// </summary>
		private void ChangeVisibility_PR_DISPO_INSTRUCTIONS()
		{
			var NemsisDisposition = _model.ISVISIBLEINSTRUCTIONSASPERNEMSIS3;

			string Instructions = Tables[TableStringDeclarations.PR_DISPO_INSTRUCTIONS][ColumnStringDeclarations.ID].ToSafeString();
			var instructions = Instructions.Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);

			var ISVISIBLEINSTRUCTIONGIVEN = false;

			if (instructions.Contains("3") && NemsisDisposition)
			{
				ISVISIBLEINSTRUCTIONGIVEN = true;
			}
			else
			{
				_model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_DISPO_INSTRUCTIONS).SetValue<string>(ColumnStringDeclarations.DESCR, null); //doesnt save prior
			}

			_model.ISVISIBLEINSTRUCTIONGIVEN = ISVISIBLEINSTRUCTIONGIVEN;


		}

		/// <summary>
		/// Joins the Display text of each selected LookupValue with commas (for example A and B
		/// give "A,B") into the model and the PR_MVI ACN_VEHICLE_MFG column. Each item must be a
		/// LookupValue, or the cast throws.
		/// </summary>
		private void SaveVehicalMfg(ObservableCollection<object> modifiedRecord)
		{
			using (new Tracer("AutomatedCollisionController-SaveVehicalMfg"))
			{
				string locTranVehicalMfgText = string.Empty;
				foreach (var v in modifiedRecord)
				{
					string val = ((LookupValue)v).Display;
					if (string.IsNullOrEmpty(locTranVehicalMfgText))
					{
						locTranVehicalMfgText = val;
					}
					else
					{
						locTranVehicalMfgText = string.Concat(locTranVehicalMfgText, ",", val);
					}
				}

				this._model.VehicalMfgText = locTranVehicalMfgText;
				Tables[TableStringDeclarations.PR_MVI]["ACN_VEHICLE_MFG"] = _model.VehicalMfgText;
			}
		}

		/// <summary>
		/// Same comma join as SaveVehicalMfg, written to ACN_VEHICLE_MAKE.
		/// </summary>
		private void SaveVehicalMake(ObservableCollection<object> modifiedRecord)
		{
			using (new Tracer("AutomatedCollisionController-SaveVehicalMake"))
			{
				string vehicalMakeText = string.Empty;
				foreach (var v in modifiedRecord)
				{
					string val = ((LookupValue)v).Display;
					if (string.IsNullOrEmpty(vehicalMakeText))
					{
						vehicalMakeText = val;
					}
					else
					{
						vehicalMakeText = string.Concat(vehicalMakeText, ",", val);
					}
				}

				this._model.VehicalMakeText = vehicalMakeText;
				Tables[TableStringDeclarations.PR_MVI]["ACN_VEHICLE_MAKE"] = _model.VehicalMakeText;
			}
		}

		/// <summary>
		/// Same comma join as SaveVehicalMfg, written to ACN_VEHICLE_MODEL.
		/// </summary>
		private void SaveVehicalModel(ObservableCollection<object> modifiedRecord)
		{
			using (new Tracer("AutomatedCollisionController-SaveVehicalModel"))
			{
				string VehicalModelText = string.Empty;
				foreach (var v in modifiedRecord)
				{
					string val = ((LookupValue)v).Display;
					if (string.IsNullOrEmpty(VehicalModelText))
					{
						VehicalModelText = val;
					}
					else
					{
						VehicalModelText = string.Concat(VehicalModelText, ",", val);
					}
				}

				this._model.VehicalModelText = VehicalModelText;
				Tables[TableStringDeclarations.PR_MVI]["ACN_VEHICLE_MODEL"] = _model.VehicalModelText;
			}
		}

		/// <summary>
		/// An HPI change writes just the HPI text by PRID, and is skipped when HPI is null. Any
		/// other PR_MAIN property triggers the full row save, which also recomputes the ALS and
		/// anatomy visibility.
		/// </summary>
		private void OnChangedPR_Main(object sender, PropertyChangedEventArgs args)
		{
			if (args.PropertyName == "HPI")
			{
				if (Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.HPI].SafeConvert<object>() != null)
					ccschpiService.UpdateHpi(Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PRID].SafeConvert<decimal>(), Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.HPI].ToSafeString());
			}
			else
				SaveMainRecordTableRowThread(); //Thread applied as context menu was not opening

			// ChartModel is used only when one is attached.
			if (_model.ChartModel != null)
			{
				_model.ChartModel.OnChangeHighlightProperty(sender, args, properties);
			}
		}

		/// <summary>
		/// Mirrors each of the three vehicle text properties into its PR_MVI column when that
		/// property of the model changes.
		/// </summary>
		private void OnChangedModel_Properties(object sender, PropertyChangedEventArgs args)
		{
			if (args.PropertyName == nameof(_model.VehicalMfgText))
			{
				Tables[TableStringDeclarations.PR_MVI]["ACN_VEHICLE_MFG"] = _model.VehicalMfgText;
			}

			if (args.PropertyName == nameof(_model.VehicalMakeText))
			{
				Tables[TableStringDeclarations.PR_MVI]["ACN_VEHICLE_MAKE"] = _model.VehicalMakeText;
			}

			if (args.PropertyName == nameof(_model.VehicalModelText))
			{
				Tables[TableStringDeclarations.PR_MVI]["ACN_VEHICLE_MODEL"] = _model.VehicalModelText;
			}
		}

		/// <summary>
		/// Inside the shared guard, fills PRID and PTID before saving: PTID comes from the chart's
		/// patient details, or 0 when none are found. The string duration copies are converted back
		/// into CCDURATION and SECDURATION while change raising is stopped, so these writes do not
		/// re-enter OnChangedPR_Main.
		/// </summary>
		private void SaveMainRecordTableRowThread()
		{
			try
			{
			if (Interlocked.Increment(ref threadCount) == 1)
            {
                Tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = true;
                Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PRID] = _model.ChartModel.ChartDetails.PRID;
                  PatientDetails patient = chartService.GetPatientDetails(Convert.ToDecimal(Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PRID]));

				  // A missing patient stores 0 rather than leaving the previous PTID in place.
				  Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PTID] = patient == null ? default(decimal) : patient.PTID;
                Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.CCDURATION] = Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.CCDURATIONNULLABLE].GetNullableDecimal();
                Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.SECDURATION] = Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.SECDURATIONNULLABLE].GetNullableDecimal();
                Tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;

                ccschpiService.SaveMainDetails(Tables[TableStringDeclarations.PR_MAIN], ColumnStringDeclarations.SQL_PR_MAIN_ID, TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.SQL_PR_MAIN_ID);
			}

            // These recomputes sit outside the guard, so a nested call that skipped the save still
            // refreshes ALS and anatomy visibility.
            SetALSAssessmentAndRuleOutDiagnosis();

            _model.ISVisibleAnatomicLocation = iSVisibleAnatomy(Tables);
			}
			finally
			{
				Interlocked.Decrement(ref threadCount);
			}
		}

		/// <summary>
		/// Adds three LookupValue-typed properties to the PR_MAIN dynamic model. Each maps a stored
		/// column to its lookup item.
		/// </summary>
		private void AddComboBoxProperty()
		{
			AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_MAIN, PropertyStringDeclarations.ALSASSESSMENTVALUE, LookupStringDeclarations.ALSASSESSMENT, ColumnStringDeclarations.ALS_ASSESSMENT);
			AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_MAIN, PropertyStringDeclarations.DURATIONOFCOMPLAINTVALUE, LookupStringDeclarations.DURATIONOFCOMPLAINT, ColumnStringDeclarations.CCDURUNITS);
			AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_MAIN, PropertyStringDeclarations.DURATIONOFCOMPLAINTSECUNITSVALUE, LookupStringDeclarations.DURATIONOFCOMPLAINTSECUNITS, ColumnStringDeclarations.SECDURUNITS);
			
		}

		/// <summary>
		/// Adds two list-typed properties that expose a delimiter-joined id column as lookup items:
		/// injury locations by LOCATION_ID and instructions by ID.
		/// </summary>
		private void AddMultipleSelectionProperty()
		{
			AddPropertyForMultipleSelection(_model.Tables, TableStringDeclarations.PR_INJURY_LOCATION, PropertyStringDeclarations.ANATOMICLOCVALUE, LookupStringDeclarations.ANATOMICLOCATION, ColumnStringDeclarations.LOCATION_ID);
			AddPropertyForMultipleSelection(_model.Tables, TableStringDeclarations.PR_DISPO_INSTRUCTIONS, PropertyStringDeclarations.INSTRUCTIONVALUE, LookupStringDeclarations.DISPINSTRUCT, ColumnStringDeclarations.ID);
		}

		/// <summary>
		/// Table and lookup names are upper-cased before use. The keys in Tables and lookups are
		/// not, so they must already be upper case, or the getter's dictionary lookups fail. The
		/// table property must also already exist on tables, or tableProperty is null.
		/// </summary>
		private void AddPropertyForComboBox(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
		{
			using (new Tracer("AutomatedCollisionController-AddPropertyForComboBox"))
			{
				tableName = tableName.ToUpper();
				lookupType = lookupType.ToUpper();

				IPropertyDefinition tableProperty = tables.Properties.Where(p => p.Name == tableName).FirstOrDefault();
				DynamicModel table = tableProperty.Getter(tables) as DynamicModel;

				table.Property
				(
					propertyName,
					typeof(LookupValue),
					getter: () =>
					{
						// Returns the first lookup item whose Value compares equal to the stored
						// column, or null when none matches.
						return lookups[lookupType].Where(l => (l as LookupValue).Value.Compare(Tables[tableName][lookupForProperty])).FirstOrDefault();
					},
					setter: (s) =>
					{
						// Stores the item's Value, or null for no selection. It then raises change
						// for both the lookup property and the raw column, so bindings to either
						// refresh.
						Tables[tableName][lookupForProperty] = s == null ? null : (s as LookupValue).Value;

						table.RaisePropertyChangedEvent(propertyName);
						table.RaisePropertyChangedEvent(lookupForProperty);
					}
				);
			}
		}

		/// <summary>
		/// The getter turns the stored delimited string into lookup items; the setter joins the
		/// chosen items' values back into that string.
		/// </summary>
		private void AddPropertyForMultipleSelection(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
		{
			tableName = tableName.ToUpper();
			lookupType = lookupType.ToUpper();

			DynamicModel table = tables.GetValue<DynamicModel>(tableName);

			table.Property
			(
				propertyName,
				typeof(IEnumerable),
				getter: () =>
				{
					string data = Tables[tableName].Value<object>(lookupForProperty).ToSafeString();
					if (string.IsNullOrEmpty(data))
					{
						return new List<LookupValue>();
					}

					// Each id is trimmed and matched against the lookup. Ids with no lookup entry
					// are dropped, so the UI shows only known items. Example: "2", "99" with only
					// 2 in the lookup yields one item.
					return data.Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries)
							   .Select(v => v.Trim())
							   .Select(v => lookups[lookupType].Where(l => (l as LookupValue).Value.Compare(v)).FirstOrDefault())
							   .Where(l => (l != null)).ToArray();

				},
				setter: (s) =>
				{
					// Joins values with the delimiter and no trailing delimiter, unlike
					// GetAllInjuryLocation; both forms split to the same ids. A null selection
					// stores an empty string, and null values are skipped.
					Tables[tableName][lookupForProperty] = s == null ? string.Empty : string.Join(StringDeclarations.StringDelimiter, (s as IEnumerable).Cast<LookupValue>().Select(l => l.Value).Where(v => v != null).Select(v => v.ToString()));
				}
			);
		}

		/// <summary>
		/// The stored rows are reloaded first. Then every stored location missing from the
		/// selection is deleted, and every selected id not yet stored is inserted. The shared
		/// editable row is reused as the parameter carrier for each call. Afterwards the full
		/// selection is restored into LOCATION_ID.
		/// </summary>
		private void SaveInjuryLocation(object obj)
		{
			try
			{
			if (Interlocked.Increment(ref threadCount) == 1)
			{
				Tables[TableStringDeclarations.PR_INJURY_LOCATION].IsStopRaiseChange = true;
				// Captured before the loops because the carrier row's LOCATION_ID is overwritten
				// with one id per call below; it is restored after the loops.
				string selectedLocationIds = Tables[TableStringDeclarations.PR_INJURY_LOCATION][ColumnStringDeclarations.LOCATION_ID].ToSafeString();
				using (new Tracer("CCSCHPIController-SaveInjuryLocation"))
				{
					allInjuryLocations = ccschpiService.GetInjuryLocation(_model.ChartModel.ChartDetails.PRID);
					var injLocations = Tables[TableStringDeclarations.PR_INJURY_LOCATION][ColumnStringDeclarations.LOCATION_ID].ToSafeString()
						.Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
					Tables[TableStringDeclarations.PR_INJURY_LOCATION][ColumnStringDeclarations.PRID] = _model.ChartModel.ChartDetails.PRID;

					allInjuryLocations.Rows.Cast<DataRow>().ForEach(r =>
					{
						// Only stored rows that have a SQL id can be deleted. Example: stored
						// {1,2} with selection {2,5} deletes 1 and inserts 5, while 2 is left
						// untouched.
						if (injLocations.Where(n => n == r[ColumnStringDeclarations.LOCATION_ID].ToSafeString()).Count() == 0 && r[ColumnStringDeclarations.SQL_PR_INJURY_LOCATION_ID] != null)
						{
							Tables[TableStringDeclarations.PR_INJURY_LOCATION][ColumnStringDeclarations.SQL_PR_INJURY_LOCATION_ID] = r[ColumnStringDeclarations.SQL_PR_INJURY_LOCATION_ID];
							Tables[TableStringDeclarations.PR_INJURY_LOCATION][ColumnStringDeclarations.LOCATION_ID] = r[ColumnStringDeclarations.LOCATION_ID];
							ccschpiService.DeleteInjuryLocation(Tables[TableStringDeclarations.PR_INJURY_LOCATION]);
						}
					});

					injLocations.ForEach(v =>
					{
						if (allInjuryLocations.Rows.Cast<DataRow>().Where(r => r[ColumnStringDeclarations.LOCATION_ID].ToSafeString() == v).Count() == 0)
						{
							Tables[TableStringDeclarations.PR_INJURY_LOCATION][ColumnStringDeclarations.LOCATION_ID] = v;
							// The SQL id is cleared so the insert does not carry the id of a row
							// deleted in the previous loop.
							Tables[TableStringDeclarations.PR_INJURY_LOCATION][ColumnStringDeclarations.SQL_PR_INJURY_LOCATION_ID] = null;
							ccschpiService.InsertInjuryLocation(Tables[TableStringDeclarations.PR_INJURY_LOCATION]);
						}
					});
				}

				Tables[TableStringDeclarations.PR_INJURY_LOCATION][ColumnStringDeclarations.LOCATION_ID] = selectedLocationIds;

				Tables[TableStringDeclarations.PR_INJURY_LOCATION].IsStopRaiseChange = false;
			}
			}
			finally
			{
				Interlocked.Decrement(ref threadCount);
			}
        }

		/// <summary>
		/// Uses the same reconcile pattern as SaveInjuryLocation for instruction ids, inside the
		/// shared guard. The selection and the DESCR text are captured first, because the carrier
		/// row's ID and DESCR are rewritten on each call.
		/// </summary>
		private void SaveInstructions()
		{
			try
			{
			if (Interlocked.Increment(ref threadCount) == 1)
			{
				Tables[TableStringDeclarations.PR_DISPO_INSTRUCTIONS].IsStopRaiseChange = true;

				string selectedValueIds = Tables[TableStringDeclarations.PR_DISPO_INSTRUCTIONS][ColumnStringDeclarations.ID].ToSafeString();
				using (new Tracer("CCSCHPIController-SaveInstructions"))
				{
					allInstructions = ccschpiService.GetInstruction(_model.ChartModel.ChartDetails.PRID);
					var instructions = Tables[TableStringDeclarations.PR_DISPO_INSTRUCTIONS][ColumnStringDeclarations.ID].ToSafeString()
						.Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
					Tables[TableStringDeclarations.PR_DISPO_INSTRUCTIONS][ColumnStringDeclarations.PRID] = _model.ChartModel.ChartDetails.PRID;
					var descr = Tables[TableStringDeclarations.PR_DISPO_INSTRUCTIONS][ColumnStringDeclarations.DESCR];

					allInstructions.Rows.Cast<DataRow>().ForEach(r =>
					{
						if (instructions.Where(n => n == r[ColumnStringDeclarations.ID].ToSafeString()).Count() == 0 && r[ColumnStringDeclarations.SQL_PR_DISPO_INSTRUCTIONS_ID] != null)
						{
							Tables[TableStringDeclarations.PR_DISPO_INSTRUCTIONS][ColumnStringDeclarations.SQL_PR_DISPO_INSTRUCTIONS_ID] = r[ColumnStringDeclarations.SQL_PR_DISPO_INSTRUCTIONS_ID];
							Tables[TableStringDeclarations.PR_DISPO_INSTRUCTIONS][ColumnStringDeclarations.ID] = r[ColumnStringDeclarations.ID];
							ccschpiService.DeleteInstruction(Tables[TableStringDeclarations.PR_DISPO_INSTRUCTIONS]);
						}
					});

					instructions.ForEach(v =>
					{
						if (allInstructions.Rows.Cast<DataRow>().Where(r => r[ColumnStringDeclarations.ID].ToSafeString() == v).Count() == 0)
						{
							Tables[TableStringDeclarations.PR_DISPO_INSTRUCTIONS][ColumnStringDeclarations.ID] = v;
							Tables[TableStringDeclarations.PR_DISPO_INSTRUCTIONS][ColumnStringDeclarations.SQL_PR_DISPO_INSTRUCTIONS_ID] = null;
							// Only instruction 3 keeps the captured free text; every other
							// inserted instruction gets a null DESCR. Example: stored {1},
							// selection {1,3} inserts just 3, with the text.
							Tables[TableStringDeclarations.PR_DISPO_INSTRUCTIONS][ColumnStringDeclarations.DESCR] = Tables[TableStringDeclarations.PR_DISPO_INSTRUCTIONS][ColumnStringDeclarations.ID].SafeConvert<int>() == 3 ? descr : null;
							ccschpiService.InsertInstruction(Tables[TableStringDeclarations.PR_DISPO_INSTRUCTIONS]);
						}
					});
				}

				// Restores the full selection string so the bound multi-select still shows every
				// chosen instruction.
				Tables[TableStringDeclarations.PR_DISPO_INSTRUCTIONS][ColumnStringDeclarations.ID] = selectedValueIds;

				Tables[TableStringDeclarations.PR_DISPO_INSTRUCTIONS].IsStopRaiseChange = false;
			}
			}
			finally
			{
				Interlocked.Decrement(ref threadCount);
			}
		}

		#region Disposable
		/// <summary>
		/// Unregisters this controller from the messenger and calls the base Dispose only on the
		/// disposing path; finalizer-style calls do nothing here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				messenger.Unregister<object>(this);
				base.Dispose(disposing);
			}
		}
		#endregion

		#endregion
	}
}
