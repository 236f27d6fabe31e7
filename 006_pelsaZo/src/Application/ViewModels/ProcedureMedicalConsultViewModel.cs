/*
 * Drives the form for a medical consult procedure. The constructor loads the editable procedure
 * row and the services row, then registers lookups. If the row already holds an MD id in FIELD4,
 * it restores the other-MD selection from that id. After that it registers combo properties and
 * the toggle command and decides whether the consult code is visible. Picking an MD writes its id
 * to FIELD4 and a display text to FIELD1. SaveProcedure copies the event data from the vitals row,
 * builds the comments and saves through the vital service. The constructor's order matters because
 * each step reads what earlier steps registered.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;

// ReSharper disable once CheckNamespace
namespace pelsaZo.Application.ViewModels
{
	public class ProcedureMedicalConsultViewModel : ProcedureBaseViewModel
	{
		private readonly ILookupService _lookupService;
		private readonly IVitalService _vitalService;
		private readonly ChartDetails _chartDetails;

		/// <summary>
		/// Flipped by the toggle command; SaveProcedure keeps FIELD4 and FIELD1 only while this is
		/// true.
		/// </summary>
		public bool IsOtherMdVisible
		{
			get => _isOtherMdVisible;
			set
			{
				_isOtherMdVisible = value;
				RaisePropertyChanged(nameof(IsOtherMdVisible));
			}
		}

		private bool _isOtherMdVisible;


		public bool IsMedConsultCodeVisible
		{
			get => _isMedConsultCodeVisible;
			set
			{
				_isMedConsultCodeVisible = value;
				RaisePropertyChanged(nameof(IsMedConsultCodeVisible));
			}
		}

		private bool _isMedConsultCodeVisible;

		/// <summary>
		/// Every assignment rewrites both columns, including the one from
		/// SetMdComboSelectedItemIfExist. FIELD4 gets the selected entry's Value, or null when the
		/// combo value's text is empty, and FIELD1 gets the text built by SetMdValue.
		/// </summary>
		public LookupValue MDComboValue
		{
			get => _mdComboValue;
			set
			{
				_mdComboValue = value;
				RaisePropertyChanged(nameof(MDComboValue));
				Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PROCEDURES)
					.SetValue(ColumnStringDeclarations.FIELD4,
						!string.IsNullOrEmpty(MDComboValue.ToSafeString()) ? MDComboValue.Value.ToSafeString() : null);
				Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PROCEDURES)
					.SetValue(ColumnStringDeclarations.FIELD1, SetMdValue());
			}
		}

		private LookupValue _mdComboValue;

		/// <summary>
		/// Keys equal lookup names; RegisterLookups upper-cases both, so LookupsRequired is keyed
		/// in upper case.
		/// </summary>
		private readonly Dictionary<string, string> _lookupsRequired = new Dictionary<string, string>
		{
			{LookupStringDeclarations.SUCCESSFUL, LookupStringDeclarations.SUCCESSFUL},
			{LookupStringDeclarations.MDCONSULTMETHOD, LookupStringDeclarations.MDCONSULTMETHOD},
			{LookupStringDeclarations.MD, LookupStringDeclarations.MD},
			{LookupStringDeclarations.FACILITY, LookupStringDeclarations.FACILITY},
			{LookupStringDeclarations.MEDPRCODE, LookupStringDeclarations.MEDPRCODE},
			{LookupStringDeclarations.ROLEPERFORMED, LookupStringDeclarations.ROLEPERFORMED}
		};

		public ProcedureMedicalConsultViewModel(ILookupService lookupService, IVitalService vitalService,
			ChartDetails chartDetails)
		{
			_lookupService = lookupService;
			_vitalService = vitalService;
			_chartDetails = chartDetails;

			RegisterTables();
			RegisterLookups();
			// The section starts visible only when the loaded row already holds an MD id. This
			// must run after RegisterTables and RegisterLookups, since it reads Tables and
			// LookupsRequired["MD"].
			_isOtherMdVisible = !string.IsNullOrEmpty(
				Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PROCEDURES)
					.GetValue<string>(ColumnStringDeclarations.FIELD4).ToSafeString());
			if (_isOtherMdVisible)
			{
				SetMdComboSelectedItemIfExist(LookupsRequired["MD"]);
			}

			RegisterProperties();
			RegisterAttachedLookup();
			RegisterCommands();
			ShowHideControls();
		}

		/// <summary>
		/// Reads NAME and MD_NUMBER from the TB_COMMAND_MDS row with the selected ID and joins
		/// them. For example, name "X" with number "12" gives "X, MD 12", number only gives "MD 12"
		/// and name only gives "X". With neither, or with no selection, it returns null instead of
		/// an empty string.
		/// </summary>
		private string SetMdValue()
		{
			var id = MDComboValue != null ? MDComboValue.Value.ToSafeString() : string.Empty;
			var name = string.Empty;
			var mdNumber = string.Empty;
			if (!string.IsNullOrEmpty(id))
			{
				var dr = _vitalService.GetTableRow(TableStringDeclarations.TB_COMMAND_MDS,
					new Dictionary<string, object>
					{
						{"ID", MDComboValue.Value}
					});
				mdNumber = dr["MD_NUMBER"].ToSafeString();
				name = dr["NAME"].ToSafeString();
			}

			var isMdNumberEmpty = string.IsNullOrEmpty(mdNumber);
			id = !string.IsNullOrEmpty(name) ? name + (!isMdNumberEmpty ? ", MD " + mdNumber : string.Empty) :(!isMdNumberEmpty ? "MD " + mdNumber : string.Empty);
			if (!string.IsNullOrEmpty(id))
				return id;

			return null;
		}


		public override void SaveProcedure(object vitalsTable)
		{
			// Date and event id are copied from the vitals row so the procedure is saved against
			// the same event.
			TablesRequired[TableStringDeclarations.PR_VITALS] = vitalsTable as TableRow;
			TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] =
				TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.DT];
			TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.EVENTID] =
				TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.EVENTID];
			TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PROCEDURE] =
				StringDeclarations.Medical_Consult;
			// Drops a stale MD id and its display text when the other-MD section is hidden, so
			// neither is saved.
			if (!IsOtherMdVisible)
			{
				TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD4] = null;
				TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD1] = null;
			}
			// Built after the MD fields may have been cleared, so the generator sees the values
			// that are actually saved; user comments come first, separated by a space.
			TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.COMMENTS] =
				TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.USER_COMMENTS].ToSafeString() + " " +
				CommentGenerator.GetMDConsultComment(TablesRequired[TableStringDeclarations.PR_PROCEDURES]);

			_vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_PROCEDURES],
				TableStringDeclarations.PR_PROCEDURES,
				ColumnStringDeclarations.SQL_PR_PROCEDURES_ID,
				ColumnStringDeclarations.SQL_PR_PROCEDURES_ID);
		}

		public override bool RemoveProcedure()
		{
			// Reverts the procedure row to the state accepted in RegisterTables and always reports
			// success.
			TablesRequired[TableStringDeclarations.PR_PROCEDURES].RejectChanges();
			return true;
		}

		protected override void RegisterTables()
		{
			var prId = _chartDetails.PRID;
			var eventId = _chartDetails.SelectedEventId;
			TablesRequired[TableStringDeclarations.PR_PROCEDURES] =
				_vitalService.GetEditableProcedures(eventId, _chartDetails.SelectedProcedure.ToSafeString());
			TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID] = prId;
			// When the selected event id is zero, DT is seeded with the current time.
			if (eventId == 0)
			{
				TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = DateTime.Now;
			}

			// Accepting here makes PRID and the default DT the baseline, so RejectChanges in
			// RemoveProcedure keeps them.
			TablesRequired[TableStringDeclarations.PR_PROCEDURES].AcceptChanges();
			TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.Services;
			TablesRequired[TableStringDeclarations.SERVICES].AcceptChanges();
			// Publishes each table as a property of Tables, which MDComboValue and the MD
			// selection read from.
			TablesRequired.ForEach(t => Tables.AddTableProperty(t.Key, t.Value));
		}

		protected override void RegisterLookups()
		{
			_lookupsRequired.ForEach(l =>
				LookupsRequired.Add(l.Key.ToUpper(), new ObservableCollection<object>(_lookupService.GetLookupFor(l.Value.ToUpper()))));
			// The crew lookup and the publishing of all lookups to Lookups happen only when a
			// procedure row was loaded. Otherwise LookupsRequired is filled but Lookups is not.
			if (TablesRequired[TableStringDeclarations.PR_PROCEDURES] != null)
			{
				LookupsRequired.Add(LookupStringDeclarations.CREWID, new ObservableCollection<object>(_vitalService.GetProcedureCrewId(_chartDetails.PRID)));
				LookupsRequired.ForEach(l => Lookups.AddLookupsProperty(l.Key, l.Value));
			}
		}

		protected override void RegisterCommands()
		{
			CommandsRequired = new Dictionary<string, ICommand>()
			{
				{
					"ToggleMedicalConsultCommand",
					new RelayCommand<ProcedureMedicalConsultViewModel>(ToggleMedicalConsultCommand)
				}
			};

			// Each command is exposed on Commands through a getter and setter that go back to this
			// dictionary.
			CommandsRequired?.Keys.ForEach(k =>
			{
				Commands.Property(k,
					() => CommandsRequired[k],
					c => { CommandsRequired[k] = c; });
			});
		}

		/// <summary>
		/// The command passes in the view model itself. When the section is shown again, the combo
		/// is re-synced with the id stored in FIELD4.
		/// </summary>
		private void ToggleMedicalConsultCommand(ProcedureMedicalConsultViewModel model)
		{
			model.IsOtherMdVisible = !model.IsOtherMdVisible;
			if (model.IsOtherMdVisible)
			{
				SetMdComboSelectedItemIfExist(LookupsRequired["MD"]);
			}
		}

		protected override void RegisterProperties()
		{
			// Evaluated on each read: true only when the facility lookup is published and has at
			// least one entry.
			Func<bool> isControlVisble = () => Lookups[LookupStringDeclarations.FACILITY] != null && LookupsRequired[LookupStringDeclarations.FACILITY].Count > 0;
			Properties.Property("IsFacilityVisible", () => isControlVisble());
		}

		protected override void RegisterAttachedLookup()
		{
			// Each call pairs a combo property name with a lookup and a procedure column, for
			// example MEDCODEVALUE with MEDPRCODE and NEMSIS3.
			AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "CREWIDVALUE", LookupStringDeclarations.CREWID, ColumnStringDeclarations.ID);
			AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "SUCCESSFULVALUE", LookupStringDeclarations.SUCCESSFUL, ColumnStringDeclarations.S);
			AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "MEDCODEVALUE", LookupStringDeclarations.MEDPRCODE, ColumnStringDeclarations.NEMSIS3);
			AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "MDCONSULTMETHODVALUE", LookupStringDeclarations.MDCONSULTMETHOD, ColumnStringDeclarations.FIELD3);
			AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "FACILITYVALUE", LookupStringDeclarations.FACILITY, ColumnStringDeclarations.FIELD2);
			AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "ROLEPERFORMEDVALUE", LookupStringDeclarations.ROLEPERFORMED, ColumnStringDeclarations.ROLE_PERFORMED);
		}

		internal void SetMdComboSelectedItemIfExist(ObservableCollection<object> lookupValues)
		{
			// Picks the first entry whose Value text equals FIELD4. With no match, null is
			// assigned, and the setter still runs and rewrites FIELD4 and FIELD1.
			var procField4Val = Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PROCEDURES).GetValue<string>(ColumnStringDeclarations.FIELD4).ToSafeString();
			var lookupItem = lookupValues.Cast<LookupValue>()
				.FirstOrDefault(f => f.Value.ToSafeString().Equals(procField4Val));
			MDComboValue = lookupItem;
		}

		private void ShowHideControls()
		{
			// Shows the code only when the services flag is "1" and the MEDPRCODE lookup, fetched
			// again from the service, has more than one entry.
			if (TablesRequired[TableStringDeclarations.SERVICES][ColumnStringDeclarations.SHOW_PG8_V3_PROCEDURES].ToSafeString() == "1" && _lookupService.GetLookupFor(LookupStringDeclarations.MEDPRCODE).Count() > 1)
			{
				IsMedConsultCodeVisible = true;
			}
			else
			{
				IsMedConsultCodeVisible = false;
			}
		}
	}
}
