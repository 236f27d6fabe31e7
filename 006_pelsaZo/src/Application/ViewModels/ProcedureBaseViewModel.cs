using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Input;

using pelsaZo.Application.Helpers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Base of the procedure editors shown inside the vitals window. Each editor keeps its rows,
    /// lookups and commands in the three Required dictionaries, publishes them on the Tables,
    /// Lookups and Commands bags, and saves through SaveProcedure when the vitals entry is saved.
    /// </summary>
    public abstract class ProcedureBaseViewModel : BaseViewModel
    {
        /// <summary>
        /// Multi-select columns hold their values separated by ';' while the editor is open; values
        /// read from storage may still be separated by ','.
        /// </summary>
        private static readonly char[] MultiSelectSeparators = { ';', ',' };

        private readonly Dictionary<string, DataTable> storedSelections = new Dictionary<string, DataTable>();

        protected ProcedureBaseViewModel()
        {
            TablesRequired = new Dictionary<string, TableRow>();
            LookupsRequired = new Dictionary<string, ObservableCollection<object>>();
        }

        #region Properties

        public Dictionary<string, TableRow> TablesRequired { get; set; }

        public Dictionary<string, ObservableCollection<object>> LookupsRequired { get; set; }

        /// <summary>
        /// Stays null for editors that register no commands.
        /// </summary>
        public Dictionary<string, ICommand> CommandsRequired { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Saves the procedure against the vitals row passed in.
        /// </summary>
        public virtual void SaveProcedure(object vitalsTable)
        {
        }

        /// <summary>
        /// Drops the editor's unsaved changes; true when the procedure may be removed.
        /// </summary>
        public virtual bool RemoveProcedure()
        {
            return true;
        }

        /// <summary>
        /// The crew member in the procedure's ID column must be one of the chart's crew (the CREWID
        /// lookup). No crew chosen, or an editor without a crew list, passes.
        /// </summary>
        public bool IsCrewIdValid()
        {
            TableRow procedure;
            ObservableCollection<object> crew;
            if (!TablesRequired.TryGetValue(TableStringDeclarations.PR_PROCEDURES, out procedure) || procedure == null
                || !LookupsRequired.TryGetValue(LookupStringDeclarations.CREWID, out crew) || crew == null)
            {
                return true;
            }
            object crewId = procedure[ColumnStringDeclarations.ID];
            return string.IsNullOrEmpty(crewId.ToSafeString()) || crew.OfType<LookupValue>().Any(c => c.Value.Compare(crewId));
        }

        #endregion

        #region Registration

        protected virtual void RegisterTables()
        {
        }

        protected virtual void RegisterLookups()
        {
        }

        protected virtual void RegisterAttachedLookup()
        {
        }

        protected virtual void RegisterProperties()
        {
        }

        protected virtual void RegisterCommands()
        {
        }

        /// <summary>
        /// Adds a LookupValue property to the named table model: it shows the lookup entry whose
        /// Value matches the column, and writes the chosen entry's Value (null when cleared) back.
        /// </summary>
        protected void AddPropertyForComboBox(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
        {
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();
            DynamicModel table = tables.GetValue<DynamicModel>(tableName);
            table.Property(propertyName, typeof(LookupValue),
                () => Lookup(lookupType).FirstOrDefault(l => (l as LookupValue)?.Value.Compare(TablesRequired[tableName][lookupForProperty]) == true),
                s =>
                {
                    TablesRequired[tableName][lookupForProperty] = s != null ? (s as LookupValue).Value : null;
                    table.RaisePropertyChangedEvent(propertyName);
                    table.RaisePropertyChangedEvent(lookupForProperty);
                });
        }

        /// <summary>
        /// Adds a list property to the named table model for a multi-select control. The column
        /// holds the chosen Values joined by ';'; values without a lookup entry drop out.
        /// </summary>
        protected void AddPropertyForMultipleSelection(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
        {
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();
            DynamicModel table = tables.GetValue<DynamicModel>(tableName);
            table.Property(propertyName, typeof(IEnumerable),
                () => SplitValues(TablesRequired[tableName][lookupForProperty])
                    .Select(v => Lookup(lookupType).FirstOrDefault(l => (l as LookupValue)?.Value.Compare(v) == true))
                    .Where(l => l != null).ToArray(),
                s =>
                {
                    TablesRequired[tableName][lookupForProperty] = s != null
                        ? (s as IEnumerable).Cast<LookupValue>().Where(l => l.Value != null).Select(l => l.Value.ToString()).Join(";")
                        : string.Empty;
                    table.RaisePropertyChangedEvent(propertyName);
                    table.RaisePropertyChangedEvent(lookupForProperty);
                });
        }

        /// <summary>
        /// Brings the stored complications of the procedure in line with the ones now chosen in
        /// PR_PROC_COMPLICATIONS.COMPLICATION: stored rows no longer chosen are deleted, chosen
        /// values not stored yet are inserted under the procedure's PRID and EVENTID.
        /// </summary>
        /// <param name="savedComplications">The complication values stored when the editor opened.</param>
        /// <param name="allComplicationsTable">The stored complication rows of this event.</param>
        protected void SaveComplicationsDetails(IEnumerable<string> savedComplications, DataTable allComplicationsTable, IVitalService vitalService)
        {
            SaveSelectedValues(TableStringDeclarations.PR_PROC_COMPLICATIONS, ColumnStringDeclarations.COMPLICATION, savedComplications,
                allComplicationsTable, vitalService.InsertComplications, vitalService.DeleteComplications);
        }

        /// <summary>
        /// Saves a multi-selection held in one child table (one row per chosen value): the values
        /// now chosen in TablesRequired[tableName][column] are compared with the stored rows;
        /// rows no longer chosen are deleted, new values inserted under the procedure's PRID and
        /// EVENTID.
        /// </summary>
        protected void SaveSelectedValues(string tableName, string column, IEnumerable<string> savedValues, DataTable storedRows,
            Func<TableRow, bool> insert, Func<TableRow, bool> delete)
        {
            TableRow procedure = TablesRequired[TableStringDeclarations.PR_PROCEDURES];
            TableRow selection = TablesRequired[tableName];
            List<string> chosen = SplitValues(selection[column]).Distinct().ToList();
            List<string> saved = (savedValues ?? Enumerable.Empty<string>()).Select(c => c.Trim()).Where(c => c.Length > 0).ToList();

            if (storedRows != null)
            {
                foreach (DataRow stored in storedRows.Rows)
                {
                    if (chosen.Any(c => c.Compare(stored[column])))
                    {
                        continue;
                    }
                    var row = new TableRow(tableName);
                    foreach (DataColumn storedColumn in storedRows.Columns)
                    {
                        row[storedColumn.ColumnName] = stored[storedColumn];
                    }
                    delete(row);
                }
            }

            foreach (string value in chosen.Where(c => !saved.Any(s => s.Compare(c))))
            {
                var row = new TableRow(tableName);
                row[ColumnStringDeclarations.PRID] = procedure[ColumnStringDeclarations.PRID];
                row[ColumnStringDeclarations.EVENTID] = procedure[ColumnStringDeclarations.EVENTID];
                row[column] = value;
                insert(row);
            }
            selection.AcceptChanges();
        }

        /// <summary>
        /// Keeps a child table's editable row with the values stored for the event joined in its
        /// selection column, and the stored rows, for SaveSelection.
        /// </summary>
        protected void LoadSelection(string tableName, string column, decimal prid, TableRow editableRow, DataTable storedRows)
        {
            editableRow[ColumnStringDeclarations.PRID] = prid;
            editableRow[column] = storedRows.GetTableColumnConcatenatedString(column);
            editableRow.AcceptChanges();
            TablesRequired[tableName] = editableRow;
            storedSelections[tableName] = storedRows;
        }

        /// <summary>
        /// Saves a selection loaded with LoadSelection.
        /// </summary>
        protected void SaveSelection(string tableName, string column, Func<TableRow, bool> insert, Func<TableRow, bool> delete)
        {
            DataTable stored = storedSelections[tableName];
            SaveSelectedValues(tableName, column, SplitValues(stored.GetTableColumnConcatenatedString(column)), stored, insert, delete);
        }

        #endregion

        #region Helpers

        private IEnumerable<object> Lookup(string lookupType)
        {
            ObservableCollection<object> lookup;
            return LookupsRequired.TryGetValue(lookupType, out lookup) && lookup != null ? lookup : Enumerable.Empty<object>();
        }

        private static IEnumerable<string> SplitValues(object value)
        {
            return value.ToSafeString().Split(MultiSelectSeparators, StringSplitOptions.RemoveEmptyEntries).Select(v => v.Trim()).Where(v => v.Length > 0);
        }

        #endregion
    }
}
