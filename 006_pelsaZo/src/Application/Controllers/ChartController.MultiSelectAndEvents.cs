/*
 * Keeps multi-select chart tables in step with ChartService and wires the change handlers that
 * save chart edits. The save methods take the selection held on a shared TableRow in the Tables
 * dictionary, either a semicolon-separated string or a grid box collection of MultiSelectionTable
 * items. For each item they fill that row and insert or save it, then read the table back from the
 * service. GetDataTable and FillSelectedText work the other way, turning stored rows into value
 * and display strings on the row. AttachEventsForDynamicPage and RemoveEventsForDynamicPage
 * register OnChanged_SaveTableRow for single-row tables and OnChanged_SaveDataTable for multi-row
 * tables, and both handlers start their saves on new threads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Common;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Views;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Application.Controllers
{
    public partial class ChartController : DynamicChartController<ChartViewModel, IChartView>
    {
        #region Private Methods

        /// <summary>
        /// Saves the pr other ems.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="selectedValues">The selected values.</param>
        /// <param name="oldSelectedValues">The old selected values.</param>
        /// <param name="identityColumn">The identity column.</param>
        /// <param name="tables">The tables.</param>
        /// <param name="columnToBeUpdatedWithIdentity">The column to be updated with identity.</param>
        /// <returns>Save PR OTHER EMS</returns>
        private DataTable SavePR_OTHER_EMS(DynamicTableDefinition table, string selectedValues, DataTable oldSelectedValues, string identityColumn,
                                    Dictionary<string, TableRow> tables, string columnToBeUpdatedWithIdentity = null)
        {
            // RemoveEmptyEntries drops empty pieces, so "5;7;" gives ["5","7"]; an empty selection
            // string gives no values, which deletes every old row and inserts none.
            var newValues = selectedValues.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            // The same criteria pairs are stamped onto each row before a delete or insert, and
            // they are used again to reload the table at the end.
            var criteria = GetCriteria(table);

            #region removed values
            // Removal pass: an old row whose Field value, compared as a string, is not among the
            // new values is deleted. Example: old rows 5 and 7 with new "5;9;" deletes 7. The
            // alias row is loaded with that row's identity, the criteria and the field value so
            // DeleteRow can find the record.
            oldSelectedValues.Rows.Cast<DataRow>().ForEach(r =>
            {
                if (newValues.Where(n => n == r[table.Field].ToSafeString()).Count() == 0)
                {
                    if (r[identityColumn] != null)
                    {
                        tables[table.AliasName][identityColumn] = r[identityColumn];
                        criteria.ForEach(col =>
                        {
                            tables[table.AliasName][col.Key] = col.Value;
                        });
                        tables[table.AliasName][table.Field] = r[table.Field];
                        ChartService.DeleteRow(tables[table.AliasName], table.TableName);
                    }
                }
            });
            #endregion

            // Insert pass: each new value with no matching old row is inserted with a null
            // identity, so 9 from the example is added and 5 is left alone. oldSelectedValues is
            // not updated inside the loop, so a value repeated in selectedValues and absent from
            // the old rows is inserted once per occurrence.
            newValues.ForEach(v =>
            {
                if (oldSelectedValues.Rows.Cast<DataRow>().Where(r => r[table.Field].ToSafeString() == v).Count() == 0)
                {
                    tables[table.AliasName][identityColumn] = null;
                    criteria.ForEach(col =>
                    {
                        tables[table.AliasName][col.Key] = col.Value;
                    });
                    tables[table.AliasName][table.Field] = v;
                    // For the PR_EXAM alias, an empty ASSESS_DT is set to the current time before
                    // the insert; an existing value is kept.
                    if (table.AliasName.Equals(TableStringDeclarations.PR_EXAM, StringComparison.InvariantCultureIgnoreCase)
                        && string.IsNullOrEmpty(tables[table.AliasName][ColumnStringDeclarations.ASSESS_DT].ToSafeString()))
                    {
                        tables[table.AliasName][ColumnStringDeclarations.ASSESS_DT] = DateTime.Now;
                    }

                    // For PR_OTHER_EMS the value is looked up in the OTHEREMS lookup. Criteria "u"
                    // puts it in UNIT_ID and "e" puts it in CODED, any other criteria leaves all
                    // three columns null, and a value with no lookup entry is stored as text in
                    // EMS_NAME. All three are cleared first so nothing carries over from the
                    // previous value.
                    if (StringExtensions.Equal(table.TableName, "PR_OTHER_EMS", StringComparison.InvariantCultureIgnoreCase))
                    {
                        var lookupValue = ((IEnumerable)Lookups["OTHEREMS"]).Cast<FilteredLookupValue>().FirstOrDefault(r => r.Value.ToSafeString() == v);
                        Tables[table.TableName]["UNIT_ID"] = null;
                        Tables[table.TableName]["CODED"] = null;
                        Tables[table.TableName]["EMS_NAME"] = null;
                        if (lookupValue != null)
                        {
                            if (lookupValue.Criteria.ToSafeString().Equals("u"))
                            {
                                Tables[table.TableName]["UNIT_ID"] = lookupValue.Value;
                            }
                            else if (lookupValue.Criteria.ToSafeString().Equals("e"))
                            {
                                Tables[table.TableName]["CODED"] = lookupValue.Value;
                            }
                        }
                        else
                        {
                            Tables[table.TableName]["EMS_NAME"] = v;
                        }
                        Tables[table.TableName][identityColumn] = null;
                    }

                    // With no column to update, the row is inserted; otherwise SaveTableRow gets
                    // the identity column and the name of the column to fill with it.
                    if (string.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                    {
                        ChartService.InsertRow(tables[table.AliasName], table.TableName);
                    }
                    else
                    {
                        ChartService.SaveTableRow(tables[table.AliasName], table.TableName, identityColumn, columnToBeUpdatedWithIdentity);
                    }
                }
            });

            // With no criteria on PR_OTHER_EMS, the raw selection string is put on the row keyed
            // by table name and the table is reloaded by PRID alone. In every other case it is
            // reloaded with the same criteria used above.
            if (criteria.Count == 0 && StringExtensions.Equal(table.TableName, "PR_OTHER_EMS", StringComparison.InvariantCultureIgnoreCase))
            {
                tables[table.TableName][table.ValueProperty] = selectedValues;
                return ChartService.GetDataTable(table.TableName, new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, ChartDetails.PRID } });
            }
            else
            {
                return ChartService.GetDataTable(table.TableName, criteria);
            }
        }

        /// <summary>
        /// Gets the criteria.
        /// </summary>
        /// <param name="tableDefinition">The table definition.</param>
        /// <returns>GetCriteria</returns>
        private Dictionary<string, object> GetCriteria(DynamicTableDefinition tableDefinition)
        {
            // Criteria come from the table definition and the chart's PRID, passed as a string.
            return OptiMobileContext.GetCriteriaForDynamicRows(tableDefinition,
                ChartDetails.PRID.ToString());
        }

        /// <summary>
        /// Gets the data table.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <returns>DataTable</returns>
        private DataTable GetDataTable(DynamicTableDefinition table)
        {
            // Returns null when Tables has no row for the alias; otherwise it returns the rows
            // matching the table's criteria.
            DataTable dt = null;
            string selectedValues;
            if (Tables.ContainsKey(table.AliasName))
            {
                if (dt == null)
                {
                    dt = ChartService.GetDataTable(table.TableName, GetCriteria(table));
                    selectedValues = string.Empty;
                    // Builds a semicolon-terminated list of Field values, so rows holding 3 and 8
                    // give "3;8;", and stores it in ValueProperty.
                    dt.Rows.Cast<DataRow>().ForEach(r =>
                    {
                        selectedValues += r[table.Field].ToSafeString() + ";";
                    });

                    Tables[table.AliasName][table.ValueProperty] = selectedValues;
                    // For PR_OTHER_EMS, ValueProperty is replaced with the UNIT_ID and CODED of
                    // each row in pairs. A row with UNIT_ID 4 and no CODED gives "4;;".
                    // TextProperty receives the EMS_NAME values.
                    if (table.TableName.Equals("PR_OTHER_EMS", StringComparison.InvariantCultureIgnoreCase))
                    {
                        string selectedValuesEms = string.Empty;
                        string selectedValuesUserInput = string.Empty;
                        string selectedValuesUserInputs = string.Empty;

                        dt.Rows.Cast<DataRow>().ForEach(r => { selectedValuesEms = selectedValuesEms + r["UNIT_ID"].ToSafeString() + ";" + r["CODED"].ToSafeString() + ";"; });
                        Tables[table.AliasName][table.ValueProperty] = selectedValuesEms;

                        dt.Rows.Cast<DataRow>().ForEach(r => { selectedValuesUserInput = selectedValuesUserInput + r["EMS_NAME"].ToSafeString() + ";"; });

                        // Splitting with RemoveEmptyEntries and re-joining drops the blanks from
                        // rows with no EMS_NAME, so "a;;b;" becomes "a;b;".
                        var userInputValues = selectedValuesUserInput.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries); 
                        for (int index = 0; index < userInputValues.Length; index++)
                        {
                            selectedValuesUserInputs = selectedValuesUserInputs + userInputValues[index] + ";";
                        }
                        Tables[table.AliasName][table.TextProperty] = selectedValuesUserInputs; 
                    }
                }
            }

            return dt;
        }

        /// <summary>
        /// Sets the selected value for multi select grid box.
        /// </summary>
        /// <param name="currentItems">The current items.</param>
        /// <param name="semicolonSeparatedIds">The semicolon separated ids.</param>
        /// <returns>SetSelectedValueForMultiSelectGridBox</returns>
        private IEnumerable<MultiSelectionTable> SetSelectedValueForMultiSelectGridBox(IEnumerable<MultiSelectionTable> currentItems, string semicolonSeparatedIds)
        {
            // Clears all three flags on every incoming item in parallel. The result is then built
            // only from the id string, as new items, not from currentItems.
            currentItems.AsParallel().ForAll(o =>
            {
                o.Primary = 0;
                o.Secondary = 0;
                o.Other = 0;
            });
            var multiSelectionTables = new List<MultiSelectionTable>();

            if (!string.IsNullOrWhiteSpace(semicolonSeparatedIds))
            {
                // Each non-blank entry is "id|flag" or a bare id. Example: "12|P;30|S;7" gives 12
                // as Primary, 30 as Secondary and 7 as Other. Contains tests whole parts, so only
                // an exact "P" or "S" counts.
                var list = semicolonSeparatedIds.Split(';').ToList();
                foreach (var value in list)
                {
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        var multiSelectionTable = new MultiSelectionTable();
                        var valueParts = value.Split('|');
                        if (valueParts.Count() > 0)
                        {
                            var id = valueParts[0];
                            // 0. might contain the Identity property, check the else condition below
                            if (valueParts.Contains("P"))
                            {
                                multiSelectionTable.Secondary = 0;
                                multiSelectionTable.Other = 0;
                                multiSelectionTable.Primary = 1;
                                if (!string.IsNullOrEmpty(id))
                                {
                                    multiSelectionTable.Id = Convert.ToDecimal(id);
                                }
                            }
                            else if (valueParts.Contains("S"))
                            {
                                multiSelectionTable.Primary = 0;
                                multiSelectionTable.Other = 0;
                                multiSelectionTable.Secondary = 1;
                                if (!string.IsNullOrEmpty(id))
                                {
                                    multiSelectionTable.Id = Convert.ToDecimal(id);
                                }
                            }
                            else
                            {
                                multiSelectionTable.Primary = 0;
                                multiSelectionTable.Other = 1;
                                multiSelectionTable.Secondary = 0;
                                // In this branch the whole entry is converted, not the first part,
                                // so only a bare numeric id fits here. An entry like "12|X" makes
                                // Convert.ToDecimal throw.
                                if (!string.IsNullOrEmpty(value))
                                {
                                    multiSelectionTable.Id = Convert.ToDecimal(value);
                                }
                            }

                            // Entries left without an Id are not returned, for example "|P", whose
                            // id part is empty.
                            if (multiSelectionTable.Id.HasValue)
                            {
                                multiSelectionTables.Add(multiSelectionTable);
                            }
                        }
                    }
                }
            }
            return multiSelectionTables;
        }

        /// <summary>
        /// Saves the pertinent data table.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="notPresentTable">The not present table.</param>
        /// <param name="presentIdentityColumn">The present identity column.</param>
        /// <param name="notPresentIdentityColumn">The not present identity column.</param>
        /// <returns>SavePertinentDataTable</returns>
        private IEnumerable<MultiSelectionTable> SavePertinentDataTable(DynamicTableDefinition table, DynamicTableDefinition notPresentTable, string presentIdentityColumn, string notPresentIdentityColumn)
        {
            // Works only when the row carries a grid box collection; otherwise it goes straight to
            // reading the pertinent records.
            if (Tables[table.AliasName].PropertyNames.Contains(PropertyStringDeclarations.GRIDBOXTABLE))
            {
                var currentTableValues = Tables[table.AliasName][PropertyStringDeclarations.GRIDBOXTABLE] as IEnumerable<MultiSelectionTable>;

                var idsSelected = string.Empty;
                // Present and NotPresent are checked separately, so an item with both set is
                // written to both tables. Each insert is skipped when HasDuplicateExamValue finds
                // that EXAM_VALUE_ID already stored for the PRID.
                currentTableValues.ForEach(v =>
                {
                    if (v.Present != 0)
                    {
                        Tables[table.AliasName][presentIdentityColumn] = null;
                        Tables[table.AliasName][ColumnStringDeclarations.EXAM_VALUE_ID] = v.Id;
                        Tables[table.AliasName][ColumnStringDeclarations.PRID] = ChartDetails.PRID;
                        if (!HasDuplicateExamValue(table.TableName, ChartDetails.PRID, v.Id))
                        {
                            if (string.IsNullOrEmpty(presentIdentityColumn))
                            {
                                ChartService.InsertRow(Tables[table.AliasName], table.TableName);
                            }
                            else
                            {
                                // The identity column name is passed both as the identity column
                                // and as the column to fill.
                                ChartService.SaveTableRow(Tables[table.AliasName], table.TableName, presentIdentityColumn, presentIdentityColumn);
                            }
                        }
                    }

                    if (v.NotPresent != 0)
                    {
                        Tables[notPresentTable.AliasName].IsStopRaiseChange = true;
                        Tables[notPresentTable.AliasName][notPresentIdentityColumn] = null;
                        Tables[notPresentTable.AliasName][ColumnStringDeclarations.EXAM_VALUE_ID] = v.Id;
                        Tables[notPresentTable.AliasName][ColumnStringDeclarations.PRID] = ChartDetails.PRID;
                        if (!HasDuplicateExamValue(notPresentTable.TableName, ChartDetails.PRID, v.Id))
                        {
                            if (string.IsNullOrEmpty(notPresentIdentityColumn))
                            {
                                ChartService.InsertRow(Tables[notPresentTable.AliasName], notPresentTable.TableName);
                            }
                            else
                            {
                                ChartService.SaveTableRow(Tables[notPresentTable.AliasName], notPresentTable.TableName, notPresentIdentityColumn, notPresentIdentityColumn);
                            }
                        }
                        Tables[notPresentTable.AliasName].IsStopRaiseChange = false;
                    }
                });
                // Ids of not-present items are joined with no trailing separator, so ids 4 and 9
                // give "4;9". They are pushed to the PR_EXAM_NEGATIVE model, and FillSelectedText
                // then rebuilds and raises the display text.
                idsSelected = currentTableValues.Where(o => o.NotPresent != 0).Select(o => o.Id.ToSafeString()).Join(";");
                Tables[TableStringDeclarations.PR_EXAM_NEGATIVE].IsStopRaiseChange = true;
                ViewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_EXAM_NEGATIVE).SetValue(PropertyStringDeclarations.SELECTED_EXAM_NEGATIVE_VALUE, idsSelected);
                FillSelectedText(notPresentTable, true);
                Tables[TableStringDeclarations.PR_EXAM_NEGATIVE].IsStopRaiseChange = false;
            }
            // The records are read back whether or not a grid box collection was present.
            return ChartService.GetExamHeartTonePertinentTableRecord(TableStringDeclarations.PR_EXAM, ChartDetails.PRID, 6, table.Lookup);
        }



        /// <summary>
        /// Determines whether [has duplicate exam value] [the specified table name].
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="prid">The prid.</param>
        /// <param name="examValue">The exam value.</param>
        /// <returns>HasDuplicateExamValue</returns>
        private bool HasDuplicateExamValue(string tableName, decimal prid, decimal? examValue)
        {
            return ChartService.HasExamValue(tableName, prid, examValue);
        }

        /// <summary>
        /// Fills the selected text.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="raiseProperty">if set to <c>true</c> [raise property].</param>
        private void FillSelectedText(DynamicTableDefinition table, bool raiseProperty)
        {
            string text = string.Empty;
            if (Tables.ContainsKey(table.AliasName))
            {
                // Splits ValueProperty and trims each value. Each value is mapped to the Display
                // of the first lookup entry with a non-null Value for which Value.Compare(v)
                // holds, and values with no match are dropped. Example: "4; 9" with only 4 in the
                // lookup yields just 4's display text.
                text = Tables[table.AliasName][table.ValueProperty]
                    .ToSafeString()
                    .Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(v => v.Trim())
                    .Select(v =>
                    {
                        var display = ((IEnumerable)Lookups[table.Lookup]).Cast<LookupValue>().Where(lk => lk.Value != null)
                            .FirstOrDefault(l => l.Value.Compare(v));
                        if (display != null)
                        {
                            return display.Display;
                        }
                        return string.Empty;
                    })
                    .Where(d => !string.IsNullOrEmpty(d))
                    .Join(";");
            }
            // The text is stored on the row. When raiseProperty is true, it is also set on the
            // view model's model for the alias.
            Tables[table.AliasName][table.TextProperty] = text;
            if (raiseProperty)
            {
                ViewModel.Tables.GetValue<DynamicModel>(table.AliasName).SetValue(table.TextProperty, text);
            }
        }

        /// <summary>
        /// Called when [changed_ save table row].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void OnChanged_SaveTableRow(object sender, PropertyChangedEventArgs args)
        {
            // Changes to TableAliasName itself do not start a save.
            if (!args.PropertyName.Equals("TableAliasName", StringComparison.InvariantCultureIgnoreCase))
            {
                // Because && binds before ||, this runs for a CV_TEMP change on a PR_NABC row or
                // for a CV_TEMP_DEGREES change on any row.
                if ((sender as TableRow).TableName.Equals(TableStringDeclarations.PR_NABC, StringComparison.InvariantCultureIgnoreCase) &&
                   args.PropertyName.Equals(ColumnStringDeclarations.CV_TEMP, StringComparison.InvariantCultureIgnoreCase) ||
                   args.PropertyName.Equals(ColumnStringDeclarations.CV_TEMP_DEGREES, StringComparison.InvariantCultureIgnoreCase))
                {
                    ChartViewModel.SetValidTemperature(Tables, ViewModel);
                }
                // The save runs on a new thread with the row as its argument, so highlighting
                // proceeds without waiting for it.
                new Thread(SaveTableRowThread).Start(sender);
                ViewModel.OnChangeHighlightProperty(sender, args, ViewModel.InvokedPropertyNames);
            }
        }

        /// <summary>
        /// Called when [changed_ save data table].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void OnChanged_SaveDataTable(object sender, PropertyChangedEventArgs args)
        {
            if (!args.PropertyName.Equals("TableAliasName", StringComparison.InvariantCultureIgnoreCase))
            {
                // The save starts on a new thread. A task then finds the current page group's
                // definition for the row's alias and, for multi-row tables, raises highlighting
                // under the table's Field name rather than under the changed property.
                new Thread(SaveDataTableThread).Start(sender);
                Task.Factory.StartNew(() =>
                {
                    if (TableDictionary.ContainsKey(currentPageGroup))
                    {
                        var table = TableDictionary[currentPageGroup]
                            .FirstOrDefault(d => d.AliasName.Equals((sender as TableRow).TableAliasName));

                        if (table != null && table.HasMultipleRowsForCriteria)
                        {
                            PropertyChangedEventArgs arg = new PropertyChangedEventArgs(table.Field.ToSafeString());
                            ViewModel.OnChangeHighlightProperty(sender, arg, ViewModel.InvokedPropertyNames);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Saves the data table.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="identityColumn">The identity column.</param>
        /// <param name="columnToBeUpdatedWithIdentity">The column to be updated with identity.</param>
        /// <returns>SaveDataTable</returns>
        private IEnumerable<MultiSelectionTable> SaveDataTable(DynamicTableDefinition table, string identityColumn, string columnToBeUpdatedWithIdentity = null)
        {
            // Items with no flag set are skipped. The others get RANK 1 for Primary, 2 for
            // Secondary and 99 otherwise, with Primary checked first, and CODE set to the item's
            // Id. Afterwards the records are read back by alias and PRID.
            var gridBoxTable = Tables[table.AliasName][PropertyStringDeclarations.GRIDBOXTABLE] as IEnumerable<MultiSelectionTable>;
            gridBoxTable.ForEach(v =>
            {
                if (v.Primary == 0 && v.Secondary == 0 && v.Other == 0)
                {
                    return;
                }
                Tables[table.AliasName][identityColumn] = null;
                Tables[table.AliasName][ColumnStringDeclarations.RANK] = v.Primary != 0 ? 1 : v.Secondary != 0 ? 2 : 99;
                Tables[table.AliasName][ColumnStringDeclarations.CODE] = v.Id;
                Tables[table.AliasName][ColumnStringDeclarations.PRID] = ChartDetails.PRID;
                if (string.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                {
                    ChartService.InsertRow(Tables[table.AliasName], table.TableName);
                }
                else
                {
                    ChartService.SaveTableRow(Tables[table.AliasName], table.TableName, identityColumn, columnToBeUpdatedWithIdentity);
                }
            });

            return ChartService.GetTableRecord(table.AliasName, ChartDetails.PRID, table.Lookup);
        }

        /// <summary>
        /// Removes the events for dynamic page.
        /// </summary>
        /// <param name="pageGroup">The page group.</param>
        private void RemoveEventsForDynamicPage(string pageGroup)
        {
            // Single-row tables lose their SaveTableRow listener. Multi-row tables drop their
            // cached selection unless they are one of the aliases listed below, and then have
            // OnChanged_SaveDataTable removed and added again, so they stay subscribed.
            TableDictionary[pageGroup].ForEach(table =>
            {
                // An empty alias falls back to the table name, both here and when attaching.
                string aliasName = string.IsNullOrEmpty(table.AliasName) ? table.TableName : table.AliasName;
                if (Tables.ContainsKey(aliasName))
                {
                    if (!table.HasMultipleRowsForCriteria)
                    {
                        RemoveWeakEventListener(Tables[aliasName], OnChanged_SaveTableRow);
                    }
                    else
                    {
                        if (multiSelectedValues.ContainsKey(aliasName)
                            && aliasName != TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES
                            && aliasName != TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES_HOSPITAL
                            && aliasName != TableStringDeclarations.PR_IMPRESSION 
                            && aliasName != TableStringDeclarations.PR_INJURY_SYMPTOMS
                            && aliasName != TableStringDeclarations.PR_INJURY_SYSTEM)
                        {
                            multiSelectedValues.Remove(aliasName);
                        }


                        RemoveWeakEventListener(Tables[aliasName], OnChanged_SaveDataTable);
                        AddWeakEventListener(Tables[aliasName], OnChanged_SaveDataTable);
                    }
                }
            });
        }

        /// <summary>
        /// Attaches the events for dynamic page.
        /// </summary>
        /// <param name="pageGroup">The page group.</param>
        private void AttachEventsForDynamicPage(string pageGroup)
        {
            TableDictionary[pageGroup].ForEach(table =>
            {
                string aliasName = string.IsNullOrEmpty(table.AliasName) ? table.TableName : table.AliasName;
                if (Tables.ContainsKey(aliasName))
                {
                    // The handler is removed before it is added so that attaching the same page
                    // again does not stack registrations.
                    if (!table.HasMultipleRowsForCriteria)
                    {
                        RemoveWeakEventListener(Tables[aliasName], OnChanged_SaveTableRow);
                        AddWeakEventListener(Tables[aliasName], OnChanged_SaveTableRow);
                    }
                    else
                    {
                        // A multi-row table is loaded into multiSelectedValues, and has its text
                        // filled, only the first time its alias is seen. Later attaches reuse the
                        // cached table.
                        if (!multiSelectedValues.ContainsKey(aliasName))
                        {
                            multiSelectedValues.Add(aliasName, ViewModel.GetDataTable(table, Tables));
                            ChartViewModel.FillSelectedText(table, Tables, Lookups);
                        }

                        RemoveWeakEventListener(Tables[aliasName], OnChanged_SaveDataTable);
                        AddWeakEventListener(Tables[aliasName], OnChanged_SaveDataTable);
                    }
                }
            });
        }

        /// <summary>
        /// Updates the pr main properties.
        /// </summary>
        /// <param name="invokedProperties">The invoked properties.</param>
        /// <param name="updatedRow">The updated row.</param>
        protected override void UpdatePR_MAINProperties(List<string> invokedProperties, TableRow updatedRow)
        {
            try
            {
                // Only the call that raises the counter from 0 to 1 runs the base method, and only
                // when invokedProperties is not null. The finally block decrements for every call,
                // including skipped ones. Example: if a second call overlaps, it sees 2 and skips,
                // dropping the count to 1; the first then brings it back to 0.
                if (Interlocked.Increment(ref UpdatePR_MAINPropertiesThreadCounter) == 1 && invokedProperties != null)
                {
                    base.UpdatePR_MAINProperties(invokedProperties, updatedRow);
                }
            }
            finally
            {
                Interlocked.Decrement(ref UpdatePR_MAINPropertiesThreadCounter);
            }
        }

        /// <summary>
        /// Loads all table data.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void LoadAllTableData(object obj)
        {
            // Tables are loaded first because the combobox, default-value and selected-text steps
            // that follow all work on the loaded table data.
            LoadTable(obj);
            AddComboboxPropertyInThread();
            SetDefaultValuesInThread();
            FillSelectedTextForMultiSelected();
        }

        /// <summary>
        /// Loads the lookups in thread.
        /// </summary>
        /// <param name="fileContent">Content of the file.</param>
        protected void LoadLookupsInThread(object fileContent)
        {
            // Lookups are loaded first, and then all table data is loaded on this same thread.
            ChartControllerHelper.LoadLookupsInThread(ViewModel, Lookups, ChartService, fileContent, _lookupService, ChartDetails, NemsisVersion);

            LoadAllTableData(null);
        }

        /// <summary>
        /// Sets the default values in thread.
        /// </summary>
        private void SetDefaultValuesInThread()
        {
            // Defaults apply only to a new chart or when the view model is not a full chart. After
            // the forced saves, each table marked HasDefaultValue is saved on this thread. Tables
            // named in SaveDataTableSet use the data-table saver, and the rest use the row saver.
            if (ChartDetails.IsNewChart || !ViewModel.IsFullChart)
            {
                ViewModel.ChartDetails = ChartDetails;
                ViewModel.SetDefaultValuesInThread(Tables, TableDictionary);
                ForceSaveDefaultTables();
                foreach (var table in Tables)
                {
                    if (table.Value.HasDefaultValue)
                    {
                        if (SaveDataTableSet.Contains(table.Value.TableName))
                        {
                            SaveDataTableThread(table.Value);
                        }
                        else
                        {
                            SaveTableRowThread(table.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Forces the save default tables.
        /// </summary>
        private void ForceSaveDefaultTables()
        {
            try
            {
                // PR_INJURY and PR_DISPO are saved first, and the release reason only when its ID
                // column holds a value. An exception is logged and swallowed, so the default saves
                // after this call still run, though later steps here are skipped.
                SaveTableRowThread(Tables[TableStringDeclarations.PR_INJURY]);
                SaveTableRowThread(Tables[TableStringDeclarations.PR_DISPO]);
                if (Tables[TableStringDeclarations.PR_DISPO_RELEASE_REASON][ColumnStringDeclarations.ID] != null)
                {
                    SaveTableRowThread(Tables[TableStringDeclarations.PR_DISPO_RELEASE_REASON]);
                }
            }
            catch (Exception ex) { LogManager.GetLogger(LogType.FILE).Error("ForceSaveDefaultTables", ex); }
        }
        #endregion
    }
}
