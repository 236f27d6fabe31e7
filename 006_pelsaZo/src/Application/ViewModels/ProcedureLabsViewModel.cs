/*
 * Edits one Labs procedure for a chart. The constructor loads the procedure, services and
 * complication rows into TablesRequired, then builds lookups, commands and combo bindings, decides
 * whether the lab code is visible, and loads the lab grid. This order is required because the
 * later steps read tables that RegisterTables puts in place. The Add, Edit and Delete commands act
 * on the lab entry whose SEQ is kept in the procedure's FIELD5, and each one reloads the grid
 * through GetLabsData. SaveProcedure copies the event id and date from the vitals row, builds the
 * comment, then saves the procedure and its complications.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Input;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Helpers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Services.Interfaces;

namespace pelsaZo.Application.ViewModels
{
	public class ProcedureLabsViewModel : ProcedureBaseViewModel
	{
		/// <summary>
		/// Lab grid rows for this chart, with an extra ACCESS column added by AddAccessColumn.
		/// </summary>
		private DataView _collectionLabs;

		private DataRowView _selectedPatientChartEnzymes;

		/// <summary>
		/// Written, converted to a string, as the complication value when the service flag
		/// PR_COMPLICATION_DEFAULT equals 1.
		/// </summary>
		private const int _compValue = 4500;

		/// <summary>
		/// Each key and value is the same lookup name. RegisterLookups upper-cases both, so the
		/// upper-cased name becomes the lookup key.
		/// </summary>
		private readonly Dictionary<string, string> _lookupsRequired = new Dictionary<string, string>
		{
			{
				LookupStringDeclarations.SUCCESSFUL,
				LookupStringDeclarations.SUCCESSFUL
			},
			{
				LookupStringDeclarations.COMPLICATIONS,
				LookupStringDeclarations.COMPLICATIONS
			},
			{
				LookupStringDeclarations.LABPRCODE,
				LookupStringDeclarations.LABPRCODE
			},
			{
				LookupStringDeclarations.ROLEPERFORMED,
				LookupStringDeclarations.ROLEPERFORMED
			}
		};

		private bool _isLabCodeVisible;

		private readonly IView _parentView;

		/// <summary>
		/// Builds a controller for a given procedure row. It is called anew on every Add and Edit.
		/// </summary>
		private readonly Func<TableRow, StandardLayoutController> _lazyStandardLayoutController;

		private readonly IStandardLayoutService _standardLayoutService;

		private readonly ILookupService _lookupService;

		private readonly IVitalService _vitalService;

		private readonly ChartDetails _chartDetails;

		private readonly IMessageBoxService _messageBoxService;

		/// <summary>
		/// All complication rows for the selected event. RegisterTables reads it to seed the
		/// multi-select value, and SaveProcedure splits it into single entries.
		/// </summary>
		private DataTable _allComplicationsTable;

		public bool IsLabCodeVisible
		{
			get
			{
				return _isLabCodeVisible;
			}
			set
			{
				_isLabCodeVisible = value;
				RaisePropertyChanged("IsLabCodeVisible");
			}
		}

		public DataView CollectionLabs
		{
			get
			{
				return _collectionLabs;
			}
			set
			{
				_collectionLabs = value;
				RaisePropertyChanged("CollectionLabs");
			}
		}

		public DataRowView SelectedPatientChartEnzymes
		{
			get
			{
				return _selectedPatientChartEnzymes;
			}
			set
			{
				_selectedPatientChartEnzymes = value;
				RaisePropertyChanged("SelectedPatientChartEnzymes");
			}
		}

		public ProcedureLabsViewModel(ILookupService lookupService, IVitalService vitalService, ChartDetails chartDetails, IMessageBoxService messageBoxService, IStandardLayoutService standardLayoutService, Func<TableRow, StandardLayoutController> lazyStandardLayoutController, IView parentView)
		{
			_lookupService = lookupService;
			_vitalService = vitalService;
			_chartDetails = chartDetails;
			_messageBoxService = messageBoxService;
			_lazyStandardLayoutController = lazyStandardLayoutController;
			_standardLayoutService = standardLayoutService;
			_parentView = parentView;
			RegisterTables();
			RegisterLookups();
			RegisterCommands();
			RegisterAttachedLookup();
			ShowHideControls();
			GetLabsData(this);
		}

		/// <summary>
		/// The vitalsTable argument must be a TableRow that carries EVENTID and DT, because both
		/// are copied into the procedure row. The complication default is filled in first so that
		/// the generated comment sees it.
		/// </summary>
		public override void SaveProcedure(object vitalsTable)
		{
			if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString()))
			{
				TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = GetComplicationDefaultValue();
			}
			TablesRequired[TableStringDeclarations.PR_VITALS] = vitalsTable as TableRow;
			TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.EVENTID] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.EVENTID];
			TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.DT];
			TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PROCEDURE] = StringDeclarations.Labs;
			// The user comment and the generated lab comment are joined with one space. For
			// example, "ok" and "X" give "ok X"; an empty user comment leaves a leading space.
			TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.COMMENTS] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.USER_COMMENTS].ToSafeString() + " " + CommentGenerator.GetLabComment(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS], CollectionLabs);
			_vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TableStringDeclarations.PR_PROCEDURES, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID);
			// Splits the concatenated complication string on StringDelimiter and drops empty
			// pieces. For example, "A<delim>B<delim>" gives two entries, A and B.
			string[] complications = _allComplicationsTable.GetTableColumnConcatenatedString(ColumnStringDeclarations.COMPLICATION).Split(new string[1] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
			SaveComplicationsDetails(complications, _allComplicationsTable, _vitalService);
		}

		/// <summary>
		/// Discards every edit made since the AcceptChanges calls in RegisterTables. It always
		/// reports success.
		/// </summary>
		public override bool RemoveProcedure()
		{
			TablesRequired[TableStringDeclarations.PR_PROCEDURES].RejectChanges();
			TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS].RejectChanges();
			return true;
		}

		/// <summary>
		/// An event id of 0 is treated as a new event, so the procedure date is set to now.
		/// AcceptChanges is called after PRID and DT are set, so those defaults count as original
		/// values and RemoveProcedure's RejectChanges keeps them.
		/// </summary>
		protected override void RegisterTables()
		{
			decimal prid = _chartDetails.PRID;
			decimal selectedEventId = _chartDetails.SelectedEventId;
			TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.GetTableRow(TableStringDeclarations.SERVICES, new Dictionary<string, object>());
			TablesRequired[TableStringDeclarations.PR_PROCEDURES] = _vitalService.GetEditableProcedures(selectedEventId, _chartDetails.SelectedProcedure.ToSafeString());
			TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID] = prid;
			if (selectedEventId == 0m)
			{
				TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = DateTime.Now;
			}
			TablesRequired[TableStringDeclarations.PR_PROCEDURES].AcceptChanges();
			TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.Services;
			TablesRequired[TableStringDeclarations.SERVICES].AcceptChanges();
			TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS] = _vitalService.GetEditableComplications(selectedEventId, prid);
			TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.PRID] = prid;
			TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS].AcceptChanges();
			_allComplicationsTable = _vitalService.GetComplications(_chartDetails.SelectedEventId, _chartDetails.PRID);
			string tableColumnConcatenatedString = _allComplicationsTable.GetTableColumnConcatenatedString(ColumnStringDeclarations.COMPLICATION);
			// The complication value is seeded from the existing complication rows. When there are
			// none, it falls back to GetComplicationDefaultValue, which may itself be empty.
			TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = (string.IsNullOrEmpty(tableColumnConcatenatedString) ? GetComplicationDefaultValue() : tableColumnConcatenatedString);
			// Exposes every table as a dynamic property on Tables so the view can bind to it by
			// key.
			TablesRequired.ForEach(delegate(KeyValuePair<string, TableRow> t)
			{
				Tables.AddTableProperty(t.Key, t.Value);
			});
		}

		/// <summary>
		/// The four lookups from _lookupsRequired are added first. The registration on Lookups
		/// happens inside the null check, though, so when the procedure row is null none of the
		/// lookups, these included, become bindable.
		/// </summary>
		protected override void RegisterLookups()
		{
			_lookupsRequired.ForEach(delegate(KeyValuePair<string, string> l)
			{
				LookupsRequired.Add(l.Key.ToUpper(), new ObservableCollection<object>(_lookupService.GetLookupFor(l.Value.ToUpper())));
			});
			if (TablesRequired[TableStringDeclarations.PR_PROCEDURES] != null)
			{
				LookupsRequired.Add(LookupStringDeclarations.CREWID, new ObservableCollection<object>(_vitalService.GetProcedureCrewId(_chartDetails.PRID)));
				// The authorization list starts with a blank entry whose Value is null, so that
				// "none" can be picked. Filtered lookups are appended after it, then the rows from
				// the query.
				LookupsRequired.Add(LookupStringDeclarations.AUTHORIZATION, new ObservableCollection<object>
				{
					new LookupValue
					{
						Display = "",
						Value = null
					}
				});
				LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(_lookupService.GetFilteredLookupFor(LookupStringDeclarations.AUTHORIZATION, TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID])));
				LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(_lookupService.GetLookupFromQuery("select NAME as Display, ID as value from TB_PRPROCEDURE_AUTH order by NAME")));
				LookupsRequired.ForEach(delegate(KeyValuePair<string, ObservableCollection<object>> l)
				{
					Lookups.AddLookupsProperty(l.Key, l.Value);
				});
			}
		}

		/// <summary>
		/// Each command pairs an action with a can-execute predicate, except
		/// DoubleClickLabsCommand, which reuses the edit action with no predicate. Each key becomes
		/// a property whose getter and setter read and write the dictionary entry for that key.
		/// </summary>
		protected override void RegisterCommands()
		{
			CommandsRequired = new Dictionary<string, ICommand>
			{
				{
					"AddLabsCommand",
					new RelayCommand<ProcedureLabsViewModel>(AddLabsCommand, CanAddLabsCommand)
				},
				{
					"EditLabsCommand",
					new RelayCommand<ProcedureLabsViewModel>(EditLabsCommand, CanEditLabsCommand)
				},
				{
					"DeleteLabsCommand",
					new RelayCommand<ProcedureLabsViewModel>(DeleteLabsCommand, CanDeleteLabsCommand)
				},
				{
					"DoubleClickLabsCommand",
					new RelayCommand<ProcedureLabsViewModel>(EditLabsCommand)
				}
			};
			if (CommandsRequired != null)
			{
				CommandsRequired.Keys.ForEach(delegate(string k)
				{
					Commands.Property(k, () => CommandsRequired[k], delegate(ICommand c)
					{
						CommandsRequired[k] = c;
					});
				});
			}
		}

		protected override void RegisterProperties()
		{
		}

		/// <summary>
		/// Each call passes a table key, a bindable property name, a lookup key and a target
		/// column. Complications use multiple selection instead of a combo box.
		/// </summary>
		protected override void RegisterAttachedLookup()
		{
			AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "CREWIDVALUE", LookupStringDeclarations.CREWID, ColumnStringDeclarations.ID);
			AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "SUCCESSFULVALUE", LookupStringDeclarations.SUCCESSFUL, ColumnStringDeclarations.S);
			AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "AUTHORIZATIONVALUE", LookupStringDeclarations.AUTHORIZATION, ColumnStringDeclarations.CONSULT_EVENTID);
			AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "LABCODEVALUE", LookupStringDeclarations.LABPRCODE, ColumnStringDeclarations.NEMSIS3);
			AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "ROLEPERFORMEDVALUE", LookupStringDeclarations.ROLEPERFORMED, ColumnStringDeclarations.ROLE_PERFORMED);
			AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROC_COMPLICATIONS, "COMPLICATIONSVALUE", LookupStringDeclarations.COMPLICATIONS, ColumnStringDeclarations.COMPLICATION);
		}

		/// <summary>
		/// Reloads the grid for the chart's PRID and the SEQ currently held in FIELD5. When rows
		/// come back, FIELD5 is reset to the first row's SEQ. When none come back, FIELD5 keeps its
		/// previous value.
		/// </summary>
		private void GetLabsData(object model)
		{
			CollectionLabs = _standardLayoutService.GetLabsDataASDataView(_chartDetails.PRID, TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5].SafeConvert<decimal>());
			AddAccessColumn();
			if (CollectionLabs.Count > 0)
			{
				TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5] = CollectionLabs[0][ColumnStringDeclarations.SEQ];
			}
		}

		/// <summary>
		/// For each row, looks up TB_LABS_ABG_ACCESS by the row's ABG_ACCESS id and stores that
		/// row's NAME. When no matching row is found, it stores an empty string.
		/// </summary>
		private void AddAccessColumn()
		{
			CollectionLabs.Table.Columns.Add("ACCESS", Type.GetType("System.String"));
			for (int i = 0; i < _collectionLabs.Table.Rows.Count; i++)
			{
				TableRow tableRow = _standardLayoutService.GetTableRow(TableStringDeclarations.TB_LABS_ABG_ACCESS, new Dictionary<string, object>
				{
					{
						ColumnStringDeclarations.ID,
						CollectionLabs[i][ColumnStringDeclarations.ABG_ACCESS]
					}
				});
				CollectionLabs[i]["ACCESS"] = ((tableRow != null) ? tableRow["NAME"].ToSafeString() : string.Empty);
			}
		}

		/// <summary>
		/// Returns "4500" only when the services flag is non-empty and converts to the integer 1. A
		/// flag of "0" or an empty flag gives "", and a non-numeric flag makes Convert.ToInt32
		/// throw.
		/// </summary>
		private string GetComplicationDefaultValue()
		{
			string complicationDefault = string.Empty;
			object complicationDefaultFlag = TablesRequired[TableStringDeclarations.SERVICES]["PR_COMPLICATION_DEFAULT"];
			if (!string.IsNullOrEmpty(complicationDefaultFlag.ToSafeString()) && Convert.ToInt32(complicationDefaultFlag) == 1)
			{
				complicationDefault = _compValue.ToSafeString();
			}
			return complicationDefault;
		}

		private void ShowHideControls()
		{
			// The lab code is visible only when SHOW_PG8_V3_PROCEDURES is "1" and the LABPRCODE
			// lookup has more than one entry. With exactly one entry it stays hidden.
			if (TablesRequired[TableStringDeclarations.SERVICES][ColumnStringDeclarations.SHOW_PG8_V3_PROCEDURES].ToSafeString() == "1" && _lookupService.GetLookupFor(LookupStringDeclarations.LABPRCODE).Count() > 1)
			{
				IsLabCodeVisible = true;
			}
			else
			{
				IsLabCodeVisible = false;
			}
		}

		/// <summary>
		/// Runs only after the user answers Yes. It deletes the lab row identified by PRID and the
		/// SEQ in FIELD5, then reloads the grid, which moves FIELD5 to the new first row if one
		/// exists.
		/// </summary>
		private void DeleteLabsCommand(ProcedureLabsViewModel model)
		{
			if (_messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation, MessageDeclarations.PatientChartDeleteMessage, CustomDialogIcon.Information, StringDeclarations.Yes, StringDeclarations.No) == CustomDialogResult.Yes)
			{
				_standardLayoutService.DeleteTableRowBySeq(_chartDetails.PRID, TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5].SafeConvert<decimal>());
				GetLabsData(model);
			}
		}

		/// <summary>
		/// The edit window is opened for the current procedure row, and the grid is reloaded once
		/// ShowNewWindow returns.
		/// </summary>
		private void EditLabsCommand(ProcedureLabsViewModel model)
		{
			_lazyStandardLayoutController(TablesRequired[TableStringDeclarations.PR_PROCEDURES]).ShowNewWindow(_parentView, StringDeclarations.Labs + " - Open/Edit");
			GetLabsData(model);
		}

		private void AddLabsCommand(ProcedureLabsViewModel model)
		{
			_lazyStandardLayoutController(TablesRequired[TableStringDeclarations.PR_PROCEDURES]).ShowNewWindow(_parentView, StringDeclarations.Labs + " - New");
			GetLabsData(model);
		}

		/// <summary>
		/// Add is offered only while the grid is empty or no model is passed. Edit and Delete are
		/// the reverse and need at least one row.
		/// </summary>
		private static bool CanAddLabsCommand(ProcedureLabsViewModel model)
		{
			if (model != null && model.CollectionLabs.Count > 0)
			{
				return false;
			}
			return true;
		}

		private static bool CanEditLabsCommand(ProcedureLabsViewModel model)
		{
			if (model != null && model.CollectionLabs.Count > 0)
			{
				return true;
			}
			return false;
		}

		private static bool CanDeleteLabsCommand(ProcedureLabsViewModel model)
		{
			if (model != null && model.CollectionLabs.Count > 0)
			{
				return true;
			}
			return false;
		}
	}
}
