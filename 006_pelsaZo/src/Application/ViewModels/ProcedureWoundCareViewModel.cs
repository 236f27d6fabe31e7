/*
 * Backs the wound care procedure screen. It loads the procedure, complication and wound care site
 * rows for the chart's selected event and PRID, exposes them and their lookup lists for binding,
 * and writes them back on save. The constructor runs the Register steps in a fixed order, because
 * lookups read the loaded procedure row and the combo bindings need both tables and lookups. All
 * edits live in the shared TablesRequired rows. SaveProcedure stamps the procedure row from the
 * vitals row and saves it, then saves complications and reconciles the stored sites against the
 * current selection.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using pelsaZo.Application.Helpers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;
using System.Collections.ObjectModel;

#endregion

namespace pelsaZo.Application.ViewModels
{
  public class ProcedureWoundCareViewModel : ProcedureBaseViewModel
  {
    private readonly ILookupService _lookupService;
    private readonly IVitalService _vitalService;
    private readonly ChartDetails _chartDetails;
    /// <summary>
    /// Holds the complication rows already stored for this event and PRID. It seeds the
    /// complication selection on load and is passed to the complication save.
    /// </summary>
    private DataTable _allComplicationsTable;
    /// <summary>
    /// Holds the wound care site rows already stored for this event and PRID. SaveProcedure
    /// compares the current selection with it to decide which sites to delete and which to insert.
    /// </summary>
    private DataTable _allWoundCareSiteTable;
    /// <summary>
    /// The complication value that GetComplicationDefaultValue returns, as the string "4500", when
    /// the services default flag is 1.
    /// </summary>
    private const int _compValue = 4500;
    /// <summary>
    /// Backing field for IsWoundCareCodeVisible, which ShowHideControls sets.
    /// </summary>
    private bool _isWoundCareCodeVisible;

    public bool IsWoundCareCodeVisible
    {
      get
      {
        return _isWoundCareCodeVisible;
      }
      set
      {
        _isWoundCareCodeVisible = value;
        RaisePropertyChanged("IsWoundCareCodeVisible");
      }
    }

    /// <summary>
    /// Each lookup name maps to itself, and RegisterLookups upper-cases both key and value, so key
    /// and query name always match.
    /// </summary>
    private readonly Dictionary<string, string> _lookupsRequired = new Dictionary<string, string>
    {
      {LookupStringDeclarations.COMPLICATIONS, LookupStringDeclarations.COMPLICATIONS},
      {LookupStringDeclarations.RESPONSE, LookupStringDeclarations.RESPONSE},
      {LookupStringDeclarations.WOUNDCARESITE, LookupStringDeclarations.WOUNDCARESITE},
      {LookupStringDeclarations.WOUNDCAREACTION, LookupStringDeclarations.WOUNDCAREACTION},
      {LookupStringDeclarations.WOUNDCAREPROCODE, LookupStringDeclarations.WOUNDCAREPROCODE},
      {LookupStringDeclarations.ROLEPERFORMED, LookupStringDeclarations.ROLEPERFORMED}
    };

    public ProcedureWoundCareViewModel(ILookupService lookupService, IVitalService vitalService, ChartDetails chartDetails)
    {
      _lookupService = lookupService;
      _vitalService = vitalService;
      _chartDetails = chartDetails;

      // RegisterTables must run first: RegisterLookups checks the procedure row and reads its
      // PRID, and ShowHideControls reads the services row.
      RegisterTables();
      RegisterLookups();
      RegisterProperties();
      RegisterAttachedLookup();
      ShowHideControls();

      // With both arguments null, OnActionChanged returns at once, so this call does nothing
      // beyond the ShowHideControls call above.
      OnActionChanged(null, null);
    }

    public override void SaveProcedure(object vitalsTable)
    {
      // A blank complication selection is replaced by the service default, which may itself be
      // empty.
      if (string.IsNullOrWhiteSpace(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString()))
      {
        TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = GetComplicationDefaultValue();
      }

      // Semicolons in the wound care action text become commas before the comment is built and the
      // row is saved.
      if (!string.IsNullOrWhiteSpace(TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString()))
      {
        var text = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString();
        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3] = text.Replace(';', ',');
      }

      // The procedure row takes its EVENTID and DT from this vitals row. If the argument is not a
      // TableRow, the cast yields null.
      TablesRequired[TableStringDeclarations.PR_VITALS] = vitalsTable as TableRow;

      TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.EVENTID] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.EVENTID];
      TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.DT];
      TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PROCEDURE] = StringDeclarations.WoundCare;
      TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.S] = 1;
      TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.U] = 1;
      // Builds the stored comment as the user's comment, a space, then the generated wound care
      // text. An empty user comment therefore leaves a leading space.
      TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.COMMENTS] =
        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.USER_COMMENTS].ToSafeString() + " " + 
        CommentGenerator.GetWoundCareComment(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS], TablesRequired[TableStringDeclarations.PR_WOUNDCARE_SITE]);

      // The procedure row is saved before the site rows because the site row copies PRID and
      // EVENTID from it below.
      _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TableStringDeclarations.PR_PROCEDURES, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID);
      
      // The stored complications are joined and split again, and RemoveEmptyEntries drops empty
      // pieces such as the one after a trailing delimiter. SaveComplicationsDetails gets these
      // values together with the loaded complications table.
      var complications = ProcedureHelpers.GetTableColumnConcatenatedString(_allComplicationsTable, ColumnStringDeclarations.COMPLICATION).Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
      SaveComplicationsDetails(complications, _allComplicationsTable, _vitalService);

      // The current site selection is read from the site row's ID column as delimited IDs.
      var woundCaresites = TablesRequired[TableStringDeclarations.PR_WOUNDCARE_SITE][ColumnStringDeclarations.ID].ToSafeString().Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
      TablesRequired[TableStringDeclarations.PR_WOUNDCARE_SITE][ColumnStringDeclarations.PRID] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID];
      TablesRequired[TableStringDeclarations.PR_WOUNDCARE_SITE][ColumnStringDeclarations.EVENTID] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.EVENTID];
      // Removes every stored site that is no longer selected. The shared site row is reused as the
      // parameter row, so its SQL id and ID are overwritten for each deletion. Example: stored
      // sites 3 and 7 with selection 7 and 9 delete only site 3.
      _allWoundCareSiteTable.Rows.Cast<DataRow>().ForEach(r =>
        {
          if (woundCaresites.Count(n => n == r[ColumnStringDeclarations.ID].ToSafeString()) == 0 && r[ColumnStringDeclarations.SQL_PR_WOUNDCARE_SITE_ID] != null)
          {
            TablesRequired[TableStringDeclarations.PR_WOUNDCARE_SITE][ColumnStringDeclarations.SQL_PR_WOUNDCARE_SITE_ID] = r[ColumnStringDeclarations.SQL_PR_WOUNDCARE_SITE_ID];
            TablesRequired[TableStringDeclarations.PR_WOUNDCARE_SITE][ColumnStringDeclarations.ID] = r[ColumnStringDeclarations.ID];
            _vitalService.DeleteWoundCareSite(TablesRequired[TableStringDeclarations.PR_WOUNDCARE_SITE]);
          }
        });

      // Inserts each selected ID that has no stored row; the SQL id is cleared first. In the
      // example above only site 9 is inserted, and site 7 is left as stored. After the loops, the
      // site row's ID holds the last ID processed.
      woundCaresites.ForEach(v =>
      {
        if (_allWoundCareSiteTable.Rows.Cast<DataRow>().Count(r => r[ColumnStringDeclarations.ID].ToSafeString() == v) == 0)
        {
          TablesRequired[TableStringDeclarations.PR_WOUNDCARE_SITE][ColumnStringDeclarations.ID] = v;
          TablesRequired[TableStringDeclarations.PR_WOUNDCARE_SITE][ColumnStringDeclarations.SQL_PR_WOUNDCARE_SITE_ID] = null;
          _vitalService.InsertWoundCareSite(TablesRequired[TableStringDeclarations.PR_WOUNDCARE_SITE]);
        }
      });
    }

    /// <summary>
    /// Calls RejectChanges on the three edited rows only and writes nothing to the database; the
    /// method always reports success.
    /// </summary>
    public override bool RemoveProcedure()
    {
      TablesRequired[TableStringDeclarations.PR_PROCEDURES].RejectChanges();
      TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS].RejectChanges();
      TablesRequired[TableStringDeclarations.PR_WOUNDCARE_SITE].RejectChanges();
      return true;
    }

    protected override void RegisterTables()
    {
      var prId = _chartDetails.PRID;
      var eventId = _chartDetails.SelectedEventId;

      // The services row fetched here is replaced by _vitalService.Services a few lines below.
      TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.GetTableRow(TableStringDeclarations.SERVICES, new Dictionary<string, object>());
      TablesRequired[TableStringDeclarations.PR_PROCEDURES] = _vitalService.GetEditableProcedures(eventId, _chartDetails.SelectedProcedure.ToSafeString());
      // PRID is set, and for a new event (eventId 0) DT is set to the current time, before
      // AcceptChanges is called on the row.
      TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID] = prId;

      if (eventId == 0)
      {
        TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = DateTime.Now;
      }

      TablesRequired[TableStringDeclarations.PR_PROCEDURES].AcceptChanges();

      TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.Services;
      TablesRequired[TableStringDeclarations.SERVICES].AcceptChanges();

      // The complications row must be loaded after SERVICES, because the default value below reads
      // the services row.
      TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS] = _vitalService.GetEditableComplications(eventId, prId);
      TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.PRID] = prId;
      TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS].AcceptChanges();

      _allComplicationsTable = _vitalService.GetComplications(_chartDetails.SelectedEventId, _chartDetails.PRID);
      var procedureComplicationConcatenatedStrings = ProcedureHelpers.GetTableColumnConcatenatedString(_allComplicationsTable, ColumnStringDeclarations.COMPLICATION);

      // Seeds the multi-selection with the stored complications joined by the delimiter. If none
      // are stored, the service default is used instead.
      TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = string.IsNullOrWhiteSpace(procedureComplicationConcatenatedStrings) ? GetComplicationDefaultValue() : procedureComplicationConcatenatedStrings;

      TablesRequired[TableStringDeclarations.PR_WOUNDCARE_SITE] = _vitalService.GetEditableWoundCareSite(eventId, prId);
      TablesRequired[TableStringDeclarations.PR_WOUNDCARE_SITE][ColumnStringDeclarations.PRID] = prId;
      TablesRequired[TableStringDeclarations.PR_WOUNDCARE_SITE].AcceptChanges();

      // _allWoundCareSiteTable must be loaded before GetWoundCareSite runs, because that method
      // reads it.
      _allWoundCareSiteTable = _vitalService.GetWoundCareSite(eventId, prId);
      TablesRequired[TableStringDeclarations.PR_WOUNDCARE_SITE][ColumnStringDeclarations.ID] = GetWoundCareSite();

      // Registers each row as a bindable table property only after every row is built.
      TablesRequired.ForEach(t => Tables.AddTableProperty(t.Key, t.Value));
    }

    protected override void RegisterLookups()
    {
      // Each lookup list is wrapped in an ObservableCollection so bound controls can see changes.
      _lookupsRequired.ForEach(l => LookupsRequired.Add(l.Key.ToUpper(), new ObservableCollection<object>(_lookupService.GetLookupFor(l.Value.ToUpper()))));
      // The crew and authorization lists, and the registration of every lookup into Lookups,
      // happen only when a procedure row was loaded.
      if (TablesRequired[TableStringDeclarations.PR_PROCEDURES] != null)
      {
        LookupsRequired.Add(LookupStringDeclarations.CREWID, new ObservableCollection<object>(_vitalService.GetProcedureCrewId(_chartDetails.PRID)));
        // The authorization list starts with a blank entry whose value is null, so a selection can
        // be cleared. Filtered entries for this PRID follow, then every TB_PRPROCEDURE_AUTH name
        // sorted by name.
        LookupsRequired.Add(LookupStringDeclarations.AUTHORIZATION, new ObservableCollection<object> { new LookupValue { Display = "", Value = null } });
        LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(_lookupService.GetFilteredLookupFor(LookupStringDeclarations.AUTHORIZATION, TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID])));
        LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(_lookupService.GetLookupFromQuery("select NAME as Display, ID as value from TB_PRPROCEDURE_AUTH order by NAME")));
        LookupsRequired.ForEach(l => Lookups.AddLookupsProperty(l.Key, l.Value));
      }
    }

    protected override void RegisterCommands()
    {
    }

    protected override void RegisterProperties()
    {
    }

    protected override void RegisterAttachedLookup()
    {
      // Each call binds a named combo property on a table to a lookup list and the column that
      // stores the chosen value.
      AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "CREWIDVALUE", LookupStringDeclarations.CREWID, ColumnStringDeclarations.ID);
      AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "RESPONSEVALUE", LookupStringDeclarations.RESPONSE, ColumnStringDeclarations.RESPONSE);
      AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "AUTHORIZATIONVALUE", LookupStringDeclarations.AUTHORIZATION, ColumnStringDeclarations.CONSULT_EVENTID);
      AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "WOUNDCARECODEVALUE", LookupStringDeclarations.WOUNDCAREPROCODE, ColumnStringDeclarations.NEMSIS3);
      AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "ROLEPERFORMEDVALUE", LookupStringDeclarations.ROLEPERFORMED, ColumnStringDeclarations.ROLE_PERFORMED);
      // Multi-selection properties store several chosen values in one column, such as complication
      // codes, action text in FIELD3 or site IDs.
      AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROC_COMPLICATIONS, "COMPLICATIONSVALUE", LookupStringDeclarations.COMPLICATIONS, ColumnStringDeclarations.COMPLICATION);
      AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROCEDURES, "WOUNDCAREACTIONVALUE", LookupStringDeclarations.WOUNDCAREACTION, ColumnStringDeclarations.FIELD3);
      AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_WOUNDCARE_SITE, PropertyStringDeclarations.WOUNDSITEVALUE, LookupStringDeclarations.WOUNDCARESITE, ColumnStringDeclarations.ID); 
    }

    private void OnActionChanged(object source, System.ComponentModel.PropertyChangedEventArgs args)
    {
      // The constructor's null, null call is filtered out here; only a real property change
      // refreshes the controls.
      if (source == null && args == null)
      {
        return;
      }

      ShowHideControls(true);
    }

    /// <summary>
    /// Joins every stored site ID, each followed by the delimiter. For example, IDs 3 and 7 give
    /// "3", delimiter, "7", delimiter, and an empty table gives an empty string.
    /// </summary>
    private string GetWoundCareSite()
    {
      var concatenatedString = new StringBuilder();
      foreach (DataRow row in _allWoundCareSiteTable.Rows)
      {
        concatenatedString.Append(row[ColumnStringDeclarations.ID].ToSafeString());
        concatenatedString.Append(StringDeclarations.StringDelimiter);
      }

      return concatenatedString.ToString();     
    }

    /// <summary>
    /// Returns "4500" only when the services PR_COMPLICATION_DEFAULT value is non-blank and
    /// converts to 1. Otherwise it returns an empty string. A non-numeric value makes
    /// Convert.ToInt32 throw.
    /// </summary>
    private string GetComplicationDefaultValue()
    {
      string complicationDefaultValue = string.Empty;
      var complicationDefault = TablesRequired[TableStringDeclarations.SERVICES]["PR_COMPLICATION_DEFAULT"];
      bool isComplicationDefault = !string.IsNullOrWhiteSpace(complicationDefault.ToSafeString()) && Convert.ToInt32(complicationDefault) == 1;

      if (isComplicationDefault)
      {
        complicationDefaultValue = _compValue.ToSafeString();
      }
      return complicationDefaultValue;
    }

    private void ShowHideControls(bool isSourceChanged = false)
    {
      // The wound care code control is shown only when the services flag is exactly "1" and the
      // wound care procedure code lookup has more than one entry. The isSourceChanged argument
      // does not affect the result.
      if (TablesRequired[TableStringDeclarations.SERVICES][ColumnStringDeclarations.SHOW_PG8_V3_PROCEDURES].ToSafeString() == "1" && _lookupService.GetLookupFor(LookupStringDeclarations.WOUNDCAREPROCODE).Count() > 1)
      {
        IsWoundCareCodeVisible = true;
      }
      else
      {
        IsWoundCareCodeVisible = false;
      }
    }
  }
}
