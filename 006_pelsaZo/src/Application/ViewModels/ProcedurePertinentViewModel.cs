/*
 * Loads, binds and saves the records behind a pertinent-procedure screen. The constructor
 * registers lookups first, then tables, properties and attached lookups. RegisterTables loads the
 * procedure row, the services, a blank negative row and the stored negative records. It then makes
 * one copy of the blank row per pertinent procedure, keyed by the prefix, an underscore and the
 * procedure ID. SaveProcedure saves the vitals row and then each of these copies, using the same
 * key format to find them.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace pelsaZo.Application.ViewModels
{
    public class ProcedurePertinentViewModel : ProcedureBaseViewModel
    {
        private readonly ILookupService _lookupService;
        private readonly IVitalService _vitalService;
        private readonly ChartDetails _chartDetails;

        
        /// <summary>
        /// Filled by RegisterTables; each row's ID names one per-row negative table in
        /// TablesRequired.
        /// </summary>
        private DataTable _pertinentTable;

        
        public DataTable PertinentTable
        {
            get { return _pertinentTable; }
        }

        /// <summary>
        /// The key is the name a lookup is registered under and the value is the name passed to the
        /// lookup service; RegisterLookups upper-cases both.
        /// </summary>
        private readonly Dictionary<string, string> _lookupsRequired = new Dictionary<string, string>
        {
            { LookupStringDeclarations.PERTINENTPROCEDURE, LookupStringDeclarations.PERTINENTPROCEDURE },
        };

        public ProcedurePertinentViewModel(ILookupService lookupService, IVitalService vitalService, ChartDetails chartDetails)
        {
            _lookupService = lookupService;
            _vitalService = vitalService;
            _chartDetails = chartDetails;
            RegisterLookups();
            RegisterTables();
            RegisterProperties();
            RegisterAttachedLookup();
            AddEventListener();
        }

        private void AddEventListener() { }


        public override void SaveProcedure(object vitalsTable)
        {
            // The argument is cast with as, so an object that is not a TableRow stores null under
            // the vitals key.
            TablesRequired[TableStringDeclarations.PR_VITALS] = vitalsTable as TableRow;
            _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_VITALS], TableStringDeclarations.PR_VITALS, ColumnStringDeclarations.SQL_PR_VITALS_ID,
                ColumnStringDeclarations.SQL_PR_VITALS_ID);

            foreach (DataRow dataRow in _pertinentTable.Rows)
            {
                // Rebuilds the key RegisterTables used for this procedure, so the two methods must
                // keep the same format.
                var tableName = TableStringDeclarations.PR_NEGATIVE + "_" + dataRow["ID"].ToSafeString();
                // The event ID is read from the vitals row after SaveVitals has run, which ties
                // every negative record to the same event as the vitals.
                TablesRequired[tableName][ColumnStringDeclarations.EVENTID] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.EVENTID];
                _vitalService.SavePRNegative(TablesRequired[tableName], TableStringDeclarations.PR_NEGATIVE, ColumnStringDeclarations.SQL_PR_NEGATIVE_ID,
                    ColumnStringDeclarations.SQL_PR_NEGATIVE_ID);
            }
        }

        private string GetDisplayValue(string lookUpTableName, string value)
        {
            // Returns an empty string for an empty value, an unregistered lookup name or a value
            // with no matching LookupValue; a match compares the string form of each item's Value.
            if (!string.IsNullOrEmpty(value) && LookupsRequired.ContainsKey(lookUpTableName))
            {
                var item = LookupsRequired[lookUpTableName].FirstOrDefault(l => ((l as LookupValue)?.Value.ToSafeString() == value)) as LookupValue;
                return item == null ? string.Empty : item.Display;
            }
            return string.Empty;
        }

        protected override void RegisterCommands()
        {
        }

        protected override void RegisterProperties()
        {
        }

        public override bool RemoveProcedure()
        {
            // Discards edits on the procedure row back to the state accepted in RegisterTables,
            // and always reports success.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].RejectChanges();
            return true;
        }



        protected override  void RegisterTables()
        {
            var prID = _chartDetails.PRID;
            var eventID = _chartDetails.SelectedEventId;
            DataTable _pertinentNegativeTable = null;

            TablesRequired[TableStringDeclarations.PR_PROCEDURES] = _vitalService.GetEditableProcedures(eventID, _chartDetails.SelectedProcedure.ToSafeString());
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID] = prID;



            // An event ID of 0 gets the current time as its date before AcceptChanges makes the
            // row's values the baseline.
            if (eventID == 0)
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = DateTime.Now;
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].AcceptChanges();

            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.Services;
            TablesRequired[TableStringDeclarations.SERVICES].AcceptChanges();

            TablesRequired[TableStringDeclarations.PR_NEGATIVE] = _vitalService.GetTableRow(TableStringDeclarations.PR_NEGATIVE, new Dictionary<string, object>() { });
            _pertinentNegativeTable = _vitalService.GetPertinentProcedureRecord(prID, eventID);
            _pertinentTable = _vitalService.GetPertinentProcedureRecordFromTable();

            // Only the tables loaded so far are added here; each per-row negative table is added
            // inside the loop below.
            TablesRequired.ForEach(t => { Tables.AddTableProperty(t.Key, t.Value); });

            DataRow[] objDataRow = null;
            foreach (DataRow dataRow in _pertinentTable.Rows)
            {
                // When stored negatives exist, the matching stored record supplies the existing
                // key and code; otherwise the copy starts with both set to null.
                if (_pertinentNegativeTable != null && _pertinentNegativeTable.Rows.Count > 0)
                {
                    objDataRow = _pertinentNegativeTable.Select("ID = '" + dataRow["ID"].ToSafeString() + "'");
                    // An empty match array becomes null, so the checks below only test for null.
                    objDataRow = objDataRow != null ? (objDataRow.Length > 0 ? objDataRow : null) : null;
                }
                var copyTableRow = TablesRequired[TableStringDeclarations.PR_NEGATIVE].Copy();
                // Only the first match is used if several stored records share the same ID.
                copyTableRow["SQL_PR_NEGATIVE_ID"] = (objDataRow != null) ? objDataRow[0]["SQL_PR_NEGATIVE_ID"] : null;
                copyTableRow["PROC_ID"] = dataRow["ID"];
                copyTableRow["NAME"] = dataRow["NAME"];
                copyTableRow["CODE"] = (objDataRow != null) ? objDataRow[0]["CODE"] : null;
                copyTableRow["PRID"] = prID;
                copyTableRow["ELEMENT"] = "eProcedures.03";

                var tableName = TableStringDeclarations.PR_NEGATIVE + "_" + dataRow["ID"].ToSafeString();
                TablesRequired[tableName] = copyTableRow;
                TablesRequired[tableName].AcceptChanges();
                Tables.AddTableProperty(tableName, TablesRequired[tableName]);
                // Passes the table key, a property name made of that key plus VALUE, the
                // pertinent-procedure lookup and the CODE column to AddPropertyForComboBox.
                AddPropertyForComboBox(Tables, tableName, tableName+"VALUE", LookupStringDeclarations.PERTINENTPROCEDURE, ColumnStringDeclarations.CODE);

                // Cleared at the end of each pass, so every row starts without a match.
                objDataRow = null;
            }
        }

        protected override void RegisterLookups()
        {
            // Fetches each lookup from the service and stores it under its upper-cased key, then
            // exposes every registered lookup as a property.
            _lookupsRequired.ForEach(l => { LookupsRequired.Add(l.Key.ToUpper(), new System.Collections.ObjectModel.ObservableCollection<object>(_lookupService.GetLookupFor(l.Value.ToUpper()))); });
            LookupsRequired.ForEach(l => Lookups.AddLookupsProperty(l.Key, l.Value));
        }

       


        protected override void RegisterAttachedLookup()
        {
        }
    }
}
