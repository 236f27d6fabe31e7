/*
 * Keeps multi-select chart fields in step with their database rows for the current chart's PRID.
 * Selected values are held as a delimited string on a dynamic model row, and each save compares
 * them with the stored rows: rows that are no longer selected are deleted, newly selected values
 * are inserted, and the result is reloaded. SaveDataTableThread is the entry point; only the first
 * of any overlapping calls does work, and it picks a table definition and hands off to the
 * procedure, PCS reason, factor, multi-grid, exam or generic save, then refreshes report view
 * rows. Each save writes key columns into a model row in Tables before every insert or delete
 * call, with IsStopRaiseChange set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Windows.Documents;
using TableRow = pelsaZo.Data.Repositories.TableRow;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views;
using pelsaZo.Data;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Data;
using pelsaZo.Framework.Data.Metadata;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Dynamic.Views;

namespace pelsaZo.Application.Controllers
{
    using System.Windows;

    /// <summary>
    /// The chart controller.
    /// </summary>
    public partial class ChartController : DynamicChartController<ChartViewModel, IChartView>
    {
        /// <summary>
        /// Reconciles the stored "H" procedure rows for the chart with the selection string on the
        /// PR_HOSP_UPDATE_PROCEDURES_HOSPITAL model. For example, stored IDs 3 and 7 with selection
        /// "3" and "5" delete 7, insert 5 and leave 3 alone.
        /// </summary>
        private void SaveHospitalProcedures()
        {
            // Change notifications stay off for this model row until the last line, because its ID
            // and key columns are overwritten many times as scratch values.
            Tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES_HOSPITAL].IsStopRaiseChange = true;
            // The stored rows are read before any change so that both loops compare against the
            // same starting set.
            var allHospitalProcedures = GetProcedures(ChartDetails.PRID, "H");
            // Empty entries are dropped, so an empty or null selection yields no values and every
            // stored row becomes a delete candidate.
            var procedures = Tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES_HOSPITAL][PropertyStringDeclarations.SELECTED_HOSP_PROCEDURE_VALUE]
                .ToSafeString().Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            // PRID is set once here because every delete and insert below sends this same model
            // row.
            Tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES_HOSPITAL][ColumnStringDeclarations.PRID] = ChartDetails.PRID;
            // First pass: a stored row whose ID is not among the selected values is removed.
            allHospitalProcedures.Rows.Cast<DataRow>().ForEach(r =>
            {
                if (procedures.Where(n => n == r[ColumnStringDeclarations.ID].ToSafeString()).Count() == 0 && r[ColumnStringDeclarations.SQL_PR_HOSP_UPDATE_PROCEDURES_ID] != null)
                {
                    // Both key columns of the stale row are copied into the model row so that
                    // DeleteProcedure receives the row to remove.
                    Tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES_HOSPITAL][ColumnStringDeclarations.SQL_PR_HOSP_UPDATE_PROCEDURES_ID] = r[ColumnStringDeclarations.SQL_PR_HOSP_UPDATE_PROCEDURES_ID];
                    Tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES_HOSPITAL][ColumnStringDeclarations.ID] = r[ColumnStringDeclarations.ID];
                    DeleteProcedure(Tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES_HOSPITAL]);
                }
            });

            // Second pass: each selected value that has no stored row is inserted; values already
            // stored are not touched.
            procedures.ForEach(v =>
            {
                if (allHospitalProcedures.Rows.Cast<DataRow>().Where(r => r[ColumnStringDeclarations.ID].ToSafeString() == v).Count() == 0)
                {
                    Tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES_HOSPITAL][ColumnStringDeclarations.ID] = v;
                    // The stored key is cleared so that the insert is not tied to the key left
                    // over from the previous delete.
                    Tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES_HOSPITAL][ColumnStringDeclarations.SQL_PR_HOSP_UPDATE_PROCEDURES_ID] = null;
                    // The type is set to the same "H" that GetProcedures filtered on, so the new
                    // rows are found by the next read.
                    Tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES_HOSPITAL][ColumnStringDeclarations.TYPE] = "H";
                    InsertProcedure(Tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES_HOSPITAL]);
                }
            });
            allHospitalProcedures = GetProcedures(ChartDetails.PRID, "H");
            // After both loops, the ID column no longer holds a scratch value and is replaced by
            // what GetAllHospitalProcedures returns.
            Tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES_HOSPITAL][ColumnStringDeclarations.ID] = GetAllHospitalProcedures();
            Tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES_HOSPITAL].IsStopRaiseChange = false;
        }

        /// <summary>
        /// Returns every column of the named table for rows whose PRID equals the given value. The
        /// anonymous object supplies the equality criterion.
        /// </summary>
        public DataTable GetTablesDataByPRID(string prid, string tablename)
        {
            return DataContext.Current.Query(tablename)
                .SelectAllColumns().Where(new { PRID = prid }).AsTable();
        }

        /// <summary>
        /// Returns true only when the delete affected at least one row of PR_PCS_REASON.
        /// </summary>
        public bool DeletePCSReason(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_PCS_REASON).Delete(row).AsNonQuery() > 0;
        }

        /// <summary>
        /// Returns true only when the insert affected at least one row of PR_PCS_REASON.
        /// </summary>
        public bool InsertPCSReason(TableRow row)
        {
            return DataContext.Current.Query(TableStringDeclarations.PR_PCS_REASON).Insert(row).AsNonQuery() > 0;
        }

        /// <summary>
        /// Uses the same delete-then-insert reconciliation as SaveHospitalProcedures, but for
        /// PR_PCS_REASON. It sets no TYPE column and reloads the ID column through GetAllIds.
        /// </summary>
        private void SavePCSReason()
        {
            Tables[TableStringDeclarations.PR_PCS_REASON].IsStopRaiseChange = true;
            // The stored reasons are read by PRID before any change, and both loops below compare
            // against this snapshot.
            var allPCSReasons = GetTablesDataByPRID(ChartDetails.PRID.ToSafeString(), "PR_PCS_REASON");
            // Empty entries are dropped, so an empty selection marks every stored reason for
            // deletion.
            var pcsReason = Tables[TableStringDeclarations.PR_PCS_REASON][PropertyStringDeclarations.SELECTED_PCS_VALUE]
                .ToSafeString().Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            // PRID is written once because every DeletePCSReason and InsertPCSReason call sends
            // this model row.
            Tables[TableStringDeclarations.PR_PCS_REASON][ColumnStringDeclarations.PRID] = ChartDetails.PRID;
            allPCSReasons.Rows.Cast<DataRow>().ForEach(r =>
            {
                if (pcsReason.Where(n => n == r[ColumnStringDeclarations.ID].ToSafeString()).Count() == 0 && r[ColumnStringDeclarations.SQL_PR_PCS_REASON_ID] != null)
                {
                    // The stale row's key and ID are copied into the model row, which then serves
                    // as the delete argument.
                    Tables[TableStringDeclarations.PR_PCS_REASON][ColumnStringDeclarations.SQL_PR_PCS_REASON_ID] = r[ColumnStringDeclarations.SQL_PR_PCS_REASON_ID];
                    Tables[TableStringDeclarations.PR_PCS_REASON][ColumnStringDeclarations.ID] = r[ColumnStringDeclarations.ID];
                    DeletePCSReason(Tables[TableStringDeclarations.PR_PCS_REASON]);
                }
            });
            pcsReason.ForEach(v =>
            {
                if (allPCSReasons.Rows.Cast<DataRow>().Where(r => r[ColumnStringDeclarations.ID].ToSafeString() == v).Count() == 0)
                {
                    // The key is set to null so the inserted row does not reuse the key of a row
                    // deleted in the first loop.
                    Tables[TableStringDeclarations.PR_PCS_REASON][ColumnStringDeclarations.ID] = v;
                    Tables[TableStringDeclarations.PR_PCS_REASON][ColumnStringDeclarations.SQL_PR_PCS_REASON_ID] = null;
                    InsertPCSReason(Tables[TableStringDeclarations.PR_PCS_REASON]);
                }
            });
            allPCSReasons = GetTablesDataByPRID(ChartDetails.PRID.ToSafeString(), "PR_PCS_REASON");
            // The ID column is reset to the value from GetAllIds once scratch use is over.
            Tables[TableStringDeclarations.PR_PCS_REASON][ColumnStringDeclarations.ID] = GetAllIds("PR_PCS_REASON");
            Tables[TableStringDeclarations.PR_PCS_REASON].IsStopRaiseChange = false;
        }

        /// <summary>
        /// Rewrites all rows of a grid-box table for the chart. It first deletes every row matching
        /// the PRID filter, then saves through the three-argument SaveDataTable and puts the result
        /// into GRIDBOXTABLE.
        /// </summary>
        private void SaveMultiGridTable(TableRow tableRow, string identityColumnName, DynamicTableDefinition table)
        {
            Tables[table.AliasName].IsStopRaiseChange = true;
            TableMetadata tableMeta = null;
            // Finds the metadata whose TableName equals the changed row's table name, which is
            // needed to work out the identity column.
            foreach (var tableMetadata in OptiMobileContext.Current.MetadataTables)
            {
                if (tableMetadata.TableName == tableRow.TableName)
                {
                    tableMeta = tableMetadata;
                    break;
                }
            }
            // The first metadata table whose name matches is used; if none matches, tableMeta
            // stays null and the next line throws.
            ChartService.DeleteRow(table.TableName, "PRID = " + ChartDetails.PRID.ToString());
            string identityColoumn = null;
            // The identity column is used only when the table has exactly one primary column and
            // it is the identity column, compared without case. A composite key or a different key
            // leaves it null.
            if (tableMeta.PrimaryColumns.Count() == 1 && tableMeta.PrimaryColumns.FirstOrDefault().ColumnName.ToLower() == tableMeta.IdentityColumn.ColumnName.ToLower())
            {
                identityColoumn = tableMeta.IdentityColumn.ColumnName;
            }

            // The saved table replaces the grid box contents while notifications are still off.
            Tables[table.AliasName][PropertyStringDeclarations.GRIDBOXTABLE] =
                SaveDataTable(table, identityColumnName, identityColoumn);
            // Because IsStopRaiseChange is still set, the view is told about GRIDBOXTABLE
            // explicitly.
            ViewModel.Tables.GetValue<DynamicModel>(table.AliasName).RaisePropertyChangedEvent("GRIDBOXTABLE");

            Tables[table.AliasName].IsStopRaiseChange = false;
        }


        /// <summary>
        /// Saves the selection for one of the factor page groups. The table returned by
        /// SaveDataTable is stored in multiSelectedValues and becomes the old-values input of the
        /// next save for that page group.
        /// </summary>
        private void SaveDataTablePR_FactorsThread(TableRow tableRow, string identityColumnName, DynamicTableDefinition table)
        {
            var pageGroup = tableRow.TableAliasName;
            Tables[table.AliasName].IsStopRaiseChange = true;
            // The selection is read from the page group's model through the definition's
            // ValueProperty, not from the definition's own alias.
            var selectedValues = Tables[pageGroup][table.ValueProperty].ToSafeString();
            TableMetadata tableMeta = null;
            foreach (var tableMetadata in OptiMobileContext.Current.MetadataTables)
            {
                if (tableMetadata.TableName == tableRow.TableName)
                {
                    tableMeta = tableMetadata;
                    break;
                }
            }
            string identityColoumn = null;
            // As in SaveMultiGridTable, an identity column is passed on only when it is also the
            // single primary column. When it is passed, new rows go through SaveTableRow instead
            // of InsertRow.
            if (tableMeta.PrimaryColumns.Count() == 1 && tableMeta.PrimaryColumns.FirstOrDefault().ColumnName.ToLower() == tableMeta.IdentityColumn.ColumnName.ToLower())
            {
                identityColoumn = tableMeta.IdentityColumn.ColumnName;
            }

            multiSelectedValues[pageGroup] =
                SaveDataTable(table, selectedValues,
                    multiSelectedValues[pageGroup], identityColumnName,
                    identityColoumn);

            Tables[table.AliasName].IsStopRaiseChange = false;
        }

        /// <summary>
        /// Reconciles old rows against a semicolon-separated selection and returns the table
        /// re-read with the definition's criteria. Rows still selected are updated, rows no longer
        /// selected are deleted, and new values are inserted. With old field values 3 and 7 and
        /// selection "3;5", 7 is deleted, 3 is updated and 5 is inserted.
        /// </summary>
        private DataTable SaveDataTable(DynamicTableDefinition table, string selectedValues,
            DataTable oldSelectedValues, string identityColumn, string columnToBeUpdatedWithIdentity = null)
        {
            // Splits on a literal semicolon rather than StringDeclarations.StringDelimiter. Empty
            // entries are dropped, so an empty selection deletes every eligible old row and
            // inserts nothing.
            var newValues = selectedValues.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            var criteria = GetCriteria(table);
            // For PR_FACTORS, the passed-in old values are ignored and the current rows are read
            // from the database with the same criteria.
            if (table.TableName.Equals(TableStringDeclarations.PR_FACTORS))
            {
                oldSelectedValues = ChartService.GetDataTable(table.TableName, criteria);
            }
            oldSelectedValues.Rows.Cast<DataRow>().ForEach(r =>
            {
                // The two checks on each old row are complementary: a row's field value is either
                // absent from the new values (delete) or present (update).
                if (newValues.Where(n => n == r[table.Field].ToSafeString()).Count() == 0 && r[identityColumn] != null)
                {
                    // For PR_FACTORS, rows whose FACTOR_ID is DB null are never deleted here. All
                    // other tables have no such exception.
                    if (!table.TableName.Equals(TableStringDeclarations.PR_FACTORS) || !r.IsNull("FACTOR_ID"))
                    {
                        Tables[table.AliasName][identityColumn] = r[identityColumn];
                        // The criteria columns are written again before every call because the
                        // model row is shared scratch space across iterations.
                        criteria.ForEach(col =>
                        {
                            Tables[table.AliasName][col.Key] = col.Value;
                        });
                        Tables[table.AliasName][table.Field] = r[table.Field];
                        ChartService.DeleteRow(Tables[table.AliasName], table.TableName);
                    }
                }
                if (newValues.Where(n => n == r[table.Field].ToSafeString()).Count() > 0 && r[identityColumn] != null)
                {
                    Tables[table.AliasName][identityColumn] = r[identityColumn];
                    criteria.ForEach(col =>
                    {
                        Tables[table.AliasName][col.Key] = col.Value;
                    });
                    Tables[table.AliasName][table.Field] = r[table.Field];
                    // An old row that is still selected is sent through SaveTableRow with its
                    // identity value, keyed on the identity column and field.
                    ChartService.SaveTableRow(Tables[table.AliasName], table.TableName, identityColumn, table.Field);
                }
            });
            newValues.ForEach(v =>
            {
                // Only values without an old row matching on the field are added; duplicates in
                // the selection string are each checked against the old rows, not against one
                // another.
                if (oldSelectedValues.Rows.Cast<DataRow>().Where(r => r[table.Field].ToSafeString() == v).Count() == 0)
                {
                    // The identity is cleared so the new row does not carry the identity of the
                    // last old row handled above.
                    Tables[table.AliasName][identityColumn] = null;
                    criteria.ForEach(col =>
                    {
                        Tables[table.AliasName][col.Key] = col.Value;
                    });
                    Tables[table.AliasName][table.Field] = v;
                    // With no identity column to update, a plain insert is used. Otherwise
                    // SaveTableRow receives that column so the new identity can be written back.
                    if (string.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                    {
                        ChartService.InsertRow(Tables[table.AliasName], table.TableName);
                    }
                    else
                    {
                        ChartService.SaveTableRow(Tables[table.AliasName], table.TableName, identityColumn,
                            columnToBeUpdatedWithIdentity);
                    }

                }

            });
            // The result is read fresh from the database with the same criteria, so it shows every
            // delete, update and insert made above.
            return ChartService.GetDataTable(table.TableName, criteria);
        }

        /// <summary>
        /// Background save for one changed TableRow passed as an object. Work runs only when this
        /// call's increment takes threadCount to 1; a call that overlaps a running save skips
        /// everything, including the refresh, and its row is not saved.
        /// </summary>
        private void SaveDataTableThread(object row)
        {
            try
            {
            // The finally block decrements for every caller, whether it ran or skipped, so the
            // count drops back to zero once all overlapping calls end, even after an exception.
            if (Interlocked.Increment(ref threadCount) == 1)
            {
                // While the chart is uploading, the table saves are skipped, but RefreshTableViews
                // below still runs.
                if (!OptiMobileContext.Current.IsChartUploading)
                {
                    if (TableDictionary.ContainsKey(currentPageGroup))
                    {
                        var tableRow = row as TableRow;
                        // The row is replaced by CheckPTID's result, and every later read uses the
                        // returned row.
                        tableRow = CheckPTID(tableRow.TableAliasName, tableRow);

                        var pageGroup = tableRow.TableAliasName;
                        var identityColumnName = tableRow.IdentityColumn;
                        // The service flag is true only when PR_PERTNEG on the SERVICES row, read
                        // with no criteria, converts to 1. It gates the exam branch below.
                        var isServiceRunning = Convert.ToInt32(ChartService.GetTableRow(TableStringDeclarations.SERVICES, new Dictionary<string, object>()
                        )[ColumnStringDeclarations.PR_PERTNEG]) == 1;
                        DynamicTableDefinition table = null;
                        // A row with a default value is matched against the definitions of every
                        // page group. Otherwise only the current page group's definitions are
                        // searched.
                        var defs = TableDictionary.SelectMany(o => o.Value);
                        if (!tableRow.HasDefaultValue)
                        {
                            defs = TableDictionary[currentPageGroup];
                        }
                        // The first definition whose alias equals the row's alias is used. When
                        // none matches, table stays null and only branches that tolerate null
                        // apply.
                        foreach (var def in defs)
                        {
                            if (def.AliasName == pageGroup)
                            {
                                table = def;
                                break;
                            }
                        }

                        // Procedures and PCS reasons take their dedicated saves only when
                        // pageGroups is "11". Apart from them, only the three factor aliases are
                        // handled in this chain.
                        if (table?.AliasName == "PR_HOSP_UPDATE_PROCEDURES" &&
                            tableRow.TableName.ToSafeString() == TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES && pageGroups == "11")
                        {
                            this.SaveProcedures();
                        }
                        else if (tableRow.TableName.ToSafeString() == TableStringDeclarations.PR_PCS_REASON && pageGroups=="11")
                        {
                            this.SavePCSReason();
                        }

                        else if (table != null)
                        {
                            if (pageGroup.Equals(TableStringDeclarations.PR_FACTORS_TRNF, StringComparison.InvariantCultureIgnoreCase)
                                || pageGroup.Equals(TableStringDeclarations.PR_FACTORS_RF, StringComparison.InvariantCultureIgnoreCase)
                                || pageGroup.Equals(TableStringDeclarations.PR_FACTORS_SF, StringComparison.InvariantCultureIgnoreCase))
                            {
                                SaveDataTablePR_FactorsThread(tableRow, identityColumnName, table);
                            }
                        }

                        // This check runs whichever branch above was taken. Impression and injury
                        // page groups are saved as multi-grid tables.
                        if (pageGroup.Equals(TableStringDeclarations.PR_IMPRESSION, StringComparison.InvariantCultureIgnoreCase)
                                          || pageGroup.Equals(TableStringDeclarations.PR_INJURY_SYSTEM, StringComparison.InvariantCultureIgnoreCase)
                                          || pageGroup.Equals(TableStringDeclarations.PR_INJURY_SYMPTOMS, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // For a row with a default value, the grid box selection is first
                            // rebuilt from the value property string so that the saved grid
                            // matches it.
                            if (tableRow.HasDefaultValue)
                            {
                                if (!string.IsNullOrWhiteSpace(table?.ValueProperty))
                                {
                                    Tables[table?.AliasName][PropertyStringDeclarations
                                        .GRIDBOXTABLE] = SetSelectedValueForMultiSelectGridBox(
                                        (IEnumerable<MultiSelectionTable>)Tables[table?.AliasName][
                                            PropertyStringDeclarations.GRIDBOXTABLE],
                                        Tables[table?.AliasName][table?.ValueProperty].ToSafeString());
                                }
                            }
                            // The flag is cleared so that a later save of this same row object
                            // searches only the current page group's definitions.
                            tableRow.HasDefaultValue = false;
                            if (table != null)
                            {
                                this.SaveMultiGridTable(tableRow, identityColumnName, table);
                            }
                        }
                        else
                        {
                            // The exam path applies only to PR_EXAM or PR_EXAM_NEGATIVE page
                            // groups with a matched definition and the service flag set. Other
                            // cases fall to the generic save.
                            if (table?.AliasName != null && isServiceRunning
                                && (pageGroup.Equals(TableStringDeclarations.PR_EXAM, StringComparison.InvariantCultureIgnoreCase)
                                    || pageGroup.Equals(TableStringDeclarations.PR_EXAM_NEGATIVE, StringComparison.InvariantCultureIgnoreCase)))
                            {
                                Tables[table.AliasName].IsStopRaiseChange = true;
                                TableMetadata negative = null;
                                TableMetadata positive = null;
                                var tables = OptiMobileContext.Current.MetadataTables;
                                // The negative variable receives PR_EXAM's metadata and positive
                                // receives PR_EXAM_NEGATIVE's. Their identity column names are
                                // passed to SavePertinentDataTable in that order.
                                negative = tables.Where(o => o.TableName == TableStringDeclarations.PR_EXAM).FirstOrDefault();
                                positive = tables.Where(o => o.TableName == TableStringDeclarations.PR_EXAM_NEGATIVE).FirstOrDefault();
                                // For the PR_EXAM page group, this chart's Pertinent-location rows
                                // are cleared from the table and from its "_NEGATIVE" counterpart
                                // before the pertinent save. The location is written as a quoted
                                // integer in the filter.
                                if (pageGroup.Equals(TableStringDeclarations.PR_EXAM, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    ChartService.DeleteRow(table?.TableName,
                                         "PRID = " + ChartDetails.PRID + " AND LOCATION_ID = '" + (int)ExamLocation.Pertinent + "'");
                                    ChartService.DeleteRow(table?.TableName + "_NEGATIVE",
                                       "PRID = " + ChartDetails.PRID + " AND LOCATION_ID = '" + (int)ExamLocation.Pertinent + "'");
                                }
                                var negitiveSelectedValueIdentityColumn = negative.IdentityColumn.ColumnName;
                                var positiveSelectedValueIdentityColumn = positive.IdentityColumn.ColumnName;
                                DynamicTableDefinition negtiveTable = null;
                                // The negative definition is looked up in the same definition set
                                // as the main table and stays null if it is not there.
                                foreach (var def in defs)
                                {
                                    if (def.AliasName == TableStringDeclarations.PR_EXAM_NEGATIVE)
                                    {
                                        negtiveTable = def;
                                        break;
                                    }
                                }
                                // PR_EXAM's own notifications are switched off around the grid box
                                // assignment, and the changed event for the matched alias is
                                // raised explicitly afterwards.
                                Tables[TableStringDeclarations.PR_EXAM].IsStopRaiseChange = true;
                                Tables[TableStringDeclarations.PR_EXAM][PropertyStringDeclarations.GRIDBOXTABLE] =
                                    SavePertinentDataTable(table, negtiveTable, negitiveSelectedValueIdentityColumn, positiveSelectedValueIdentityColumn);
                                Tables[TableStringDeclarations.PR_EXAM].IsStopRaiseChange = false;
                                ViewModel.Tables.GetValue<DynamicModel>(table?.AliasName).RaisePropertyChangedEvent("GRIDBOXTABLE");
                                Tables[table?.AliasName].IsStopRaiseChange = false;
                            }
                            else
                            {
                                // Generic save: the metadata is matched by table name, as in the
                                // other save paths.
                                TableMetadata tableMeta = null;
                                foreach (var tableMetadata in OptiMobileContext.Current.MetadataTables)
                                {
                                    if (tableMetadata.TableName == tableRow.TableName)
                                    {
                                        tableMeta = tableMetadata;
                                        break;
                                    }
                                }
                                // Nothing is saved when the definition has no value property or
                                // the page group is blank.
                                if (!string.IsNullOrWhiteSpace(table?.ValueProperty) && !string.IsNullOrWhiteSpace(pageGroup))
                                {
                                    var selectedValues = Tables[pageGroup][table?.ValueProperty].ToSafeString();
                                    string identityColoumn = null;
                                    // The null-conditional IdentityColumn here means a table
                                    // without an identity column just leaves identityColoumn null.
                                    if (tableMeta.PrimaryColumns.Count() == 1 &&
                                        tableMeta.PrimaryColumns.FirstOrDefault().ColumnName.ToLower() ==
                                        tableMeta.IdentityColumn?.ColumnName.ToLower())
                                    {
                                        identityColoumn = tableMeta.IdentityColumn.ColumnName;
                                    }
                                    // PR_OTHER_EMS, compared without case, has its own save. Every
                                    // other table goes through the view model's SaveDataTable, and
                                    // either result becomes the page group's new baseline in
                                    // multiSelectedValues.
                                    if (!string.IsNullOrEmpty(table?.TableName) && table.TableName.Equal("PR_OTHER_EMS", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        multiSelectedValues[pageGroup] =
                                         this.SavePR_OTHER_EMS(table, selectedValues, multiSelectedValues[pageGroup], identityColumnName, Tables,
                                             identityColoumn);
                                    }
                                    else
                                    {
                                        multiSelectedValues[pageGroup] =
                                         ViewModel.SaveDataTable(table, selectedValues, multiSelectedValues[pageGroup], identityColumnName, Tables,
                                             identityColoumn);
                                    }


                                }

                            }
                        }
                    }
                }
                // The refresh runs for the first caller whether or not any table was saved.
                RefreshTableViews();
            }
            }
            finally
            {
                Interlocked.Decrement(ref threadCount);
            }
        }

        /// <summary>
        /// Reloads a fixed set of report view rows for the current PRID into Tables, one
        /// GetTableRow call per view, each with the single criterion PRID equal to
        /// ChartDetails.PRID.
        /// </summary>
        private void RefreshTableViews()
        {
            // Each entry is overwritten outright, so a view that returns nothing for the chart
            // replaces any earlier value with that result.
            Tables["V_RPT_PT_MEDS"] = ChartService.GetTableRow("V_RPT_PT_MEDS", new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, ChartDetails.PRID } });
            Tables["V_LOCATION_REC"] = ChartService.GetTableRow("V_LOCATION_REC", new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, ChartDetails.PRID } });
            Tables["V_LOCATION_REF"] = ChartService.GetTableRow("V_LOCATION_REF", new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, ChartDetails.PRID } });
            Tables["V_PR_VITALS_FIRST"] = ChartService.GetTableRow("V_PR_VITALS_FIRST", new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, ChartDetails.PRID } });
            Tables["V_PR_VITALS_LAST"] = ChartService.GetTableRow("V_PR_VITALS_LAST", new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, ChartDetails.PRID } });
            Tables["V_PRMODES_SERVICES_REF"] = ChartService.GetTableRow("V_PRMODES_SERVICES_REF", new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, ChartDetails.PRID } });
            Tables["V_PR_NEMSIS3_EXAM_HEART"] = ChartService.GetTableRow("V_PR_NEMSIS3_EXAM_HEART", new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, ChartDetails.PRID } });
            Tables["V_PRMODES_SERVICES_REC"] = ChartService.GetTableRow("V_PRMODES_SERVICES_REC", new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, ChartDetails.PRID } });
            // The four crew views are loaded separately, each under its own key.
            Tables["V_PR_CREW1"] = ChartService.GetTableRow("V_PR_CREW1", new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, ChartDetails.PRID } });
            Tables["V_PR_CREW2"] = ChartService.GetTableRow("V_PR_CREW2", new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, ChartDetails.PRID } });
            Tables["V_PR_CREW3"] = ChartService.GetTableRow("V_PR_CREW3", new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, ChartDetails.PRID } });
            Tables["V_PR_CREW4"] = ChartService.GetTableRow("V_PR_CREW4", new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, ChartDetails.PRID } });
        }
    }
}
