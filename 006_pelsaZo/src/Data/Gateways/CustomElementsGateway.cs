/*
 * Reads and writes the custom-element configuration and result tables through the shared
 * DataContext.Current query builder. Configuration lookups are read-only: the active configuration
 * rows for a dataset, and the value, not-value and pertinent-negative rows tied to one
 * configuration. A result is stored as a parent row keyed by chart PRID, dataset and configuration
 * ID, with child value rows linked to it by RESULT_ID. Callers insert a parent with
 * InsertCustomResultRow, which returns its ID, then add child rows under that ID;
 * GetCustomResultValues and DeleteCustomResultRows follow the same parent-to-child link. Not-value
 * and pertinent-negative codes are turned into names by single-row lookups.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using pelsaZo.Application;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;

namespace pelsaZo.Data.Gateways
{
    public class CustomElementsGateway : ICustomElementsGateway
    {
        public CustomElementsGateway()
        {
        }

        /// <summary>
        /// Removes the custom results for a chart and dataset along with their value rows. The
        /// parent IDs are queried first because child rows are matched only by RESULT_ID, so those
        /// IDs are needed to find them.
        /// </summary>
        public void DeleteCustomResultRows(decimal chartPrid, string dataset)
        {
            // look up each result row
            string resultTablename = TableStringDeclarations.PR_NEMSIS3_CUSTOM_RESULT;
            string resultValueTablename = TableStringDeclarations.PR_NEMSIS3_CUSTOM_RESULT_VALUE;

            IEnumerable<TableRow> resultRows = DataContext.Current
                .Query(resultTablename)
                .Select("ID")
                .Where(new Dictionary<string, object> {
                    { "PRID", chartPrid },
                    { "DATASET", dataset }
                })
                .AsRows();

            // delete each result row
            DataContext.Current
                .Query(resultTablename)
                .Delete()
                .Where(new Dictionary<string, object>
                {
                    { "PRID", chartPrid },
                    { "DATASET", dataset }
                })
                .AsNonQuery();

            // delete result value rows
            foreach (TableRow row in resultRows)
            {
                // Each child delete passes the parent ID in its string form from ToSafeString.
                DataContext.Current
                    .Query(resultValueTablename)
                    .Delete()
                    .Where(new Dictionary<string, object> { { "RESULT_ID", row["ID"].ToSafeString() } })
                    .AsNonQuery();
            }

            DataContext.Current
                .Query(resultTablename)
                .Delete()
                .Where(new Dictionary<string, object>
                {
                    { "PRID", chartPrid },
                    { "DATASET", dataset }
                })
                .AsNonQuery();
        }

        /// <summary>
        /// Returns the distinct DATASET values from the state elements table in ascending order. If
        /// the query throws, the error is logged under the DB log type and null is returned, so
        /// callers must handle null as well as an empty list.
        /// </summary>
        public IEnumerable<string> GetAvailableDatasets()
        {
            try
            {
                DataTable dt = DataContext.Current.Database
                    .CreateCommand($"SELECT DISTINCT DATASET FROM {TableStringDeclarations.TB_NEMSIS3_STATE_ELEMENTS}")
                    .AsDataTable();

                // Sorting the default view and then calling ToTable(true, "DATASET") gives a new
                // table of distinct values in sorted order; for example B, A, B becomes A, B.
                dt.DefaultView.Sort = "DATASET Asc";
                var datasets = dt.DefaultView.ToTable(true, "DATASET");

                IList<string> list = new List<string>();

                foreach (DataRow row in datasets.Rows)
                {
                   list.Add( row["DATASET"].ToSafeString());
                }

                return list;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.DB)
                          .Error("GetAvailableDatasets", ex);

                return null;
            }
        }

        public IEnumerable<TableRow> GetCustomConfig(string dataset)
        {
            // Only rows with IS_ACTIVE equal to 1 for the given dataset are returned.
            return DataContext.Current
                .Query(TableStringDeclarations.TB_NEMSIS3_CUSTOM_CONFIG)
                .SelectAllColumns()
                .Where(new { IS_ACTIVE = 1, DATASET = dataset, })
                .AsRows();
        }

        /// <summary>
        /// Returns every column of the not-value rows linked to one configuration row by
        /// CUSTOM_CONFIG_ID. GetCustomConfigPertNeg and GetCustomConfigValues use the same pattern
        /// on their own tables.
        /// </summary>
        public IEnumerable<TableRow> GetCustomConfigNotValues(decimal customConfigId)
        {
            return DataContext.Current
                .Query(TableStringDeclarations.TB_NEMSIS3_CUSTOM_NOTVALUES)
                .SelectAllColumns()
                .Where(new { CUSTOM_CONFIG_ID = customConfigId })
                .AsRows();
        }

        public IEnumerable<TableRow> GetCustomConfigPertNeg(decimal customConfigId)
        {
            return DataContext.Current
               .Query(TableStringDeclarations.TB_NEMSIS3_CUSTOM_PERTNEG)
               .SelectAllColumns()
               .Where(new { CUSTOM_CONFIG_ID = customConfigId })
               .AsRows();
        }

        public IEnumerable<TableRow> GetCustomConfigValues(decimal customConfigId)
        {
            return DataContext.Current
                .Query(TableStringDeclarations.TB_NEMSIS3_CUSTOM_VALUES)
                .SelectAllColumns()
                .Where(new { CUSTOM_CONFIG_ID = customConfigId })
                .AsRows();
        }

        /// <summary>
        /// Finds the parent result for a chart and configuration, then collects its child rows with
        /// only RESULT_TEXT, NV and PN. When several parents match, only the first one is used. The
        /// result is a filled list, which is empty when there is no parent.
        /// </summary>
        public IEnumerable<TableRow> GetCustomResultValues(decimal prid, decimal customConfigId)
        {
            IList<TableRow> rows = new List<TableRow>();

            var parent = DataContext.Current
                            .Query(TableStringDeclarations.PR_NEMSIS3_CUSTOM_RESULT)
                            .Select("ID")
                            .Where(new { PRID = prid, CUSTOM_CONFIG_ID = customConfigId })
                            .AsRows()
                            .FirstOrDefault();

            // return nothing if there is no parent
            if (parent != null)
            {
                foreach (var child in DataContext.Current
                                        .Query(TableStringDeclarations.PR_NEMSIS3_CUSTOM_RESULT_VALUE)
                                        .Select("RESULT_TEXT", "NV", "PN")
                                        .Where(new { RESULT_ID = parent["ID"].ToSafeString() })
                                        .AsRows())
                {
                    rows.Add(child);
                }
            }

            return rows;
        }

        /// <summary>
        /// Adds the parent result row and returns the value from AsNonQuery("ID"). Callers pass
        /// this value as resultId to InsertCustomResultValueRow.
        /// </summary>
        public int InsertCustomResultRow(decimal customConfigId, decimal chartPrid, string dataset, string version, string elementNumber, decimal? mapToNemsis3)
        {
            var row = new TableRow(TableStringDeclarations.PR_NEMSIS3_CUSTOM_RESULT);
            row["PRID"] = chartPrid;
            row["DATASET"] = dataset;
            row["VERSION"] = "3.4.0";
            row["CUSTOM_CONFIG_ID"] = customConfigId;
            row["ELEMENT_NUMBER"] = elementNumber;
            // MAP_TO_NEMSIS3 is set only when a value is given, so a null argument leaves the
            // column out of the insert.
            if (mapToNemsis3.HasValue)
            {
                row["MAP_TO_NEMSIS3"] = mapToNemsis3;
            }

            return DataContext.Current.Query(TableStringDeclarations.PR_NEMSIS3_CUSTOM_RESULT)
                        .Insert(row)
                        .AsNonQuery("ID");
        }

        public void InsertCustomResultValueRow(decimal resultId, decimal chartPrid, string resultText, string resultColumn, decimal groupSeq, decimal customConfigId)
        {
            // Null or empty text returns early, so no blank value row is stored.
            if (string.IsNullOrEmpty(resultText))
            {
                return;
            }

            var row = new TableRow(TableStringDeclarations.PR_NEMSIS3_CUSTOM_RESULT_VALUE);
            row["RESULT_ID"] = resultId;
            row["PRID"] = chartPrid;
            row["GROUP_SEQ"] = groupSeq;
            // resultColumn names the column that receives the text, so each call fills a single
            // column. GetCustomResultValues reads these rows back through the RESULT_TEXT, NV and
            // PN columns.
            row[resultColumn] = resultText;
            row["CUSTOM_CONFIG_ID"] = customConfigId;

            DataContext.Current.Query(TableStringDeclarations.PR_NEMSIS3_CUSTOM_RESULT_VALUE)
                .Insert(row)
                .AsNonQuery();
        }

        /// <summary>
        /// Looks up the ID of the parent result that matches the chart, dataset and configuration.
        /// The first matching row is read directly, so the caller must only ask for a result that
        /// exists.
        /// </summary>
        public decimal GetCustomResultId(decimal chartPrid, string dataset, decimal customConfigId)
        {
            string resultTablename = TableStringDeclarations.PR_NEMSIS3_CUSTOM_RESULT;
            var resultRow = DataContext.Current
              .Query(resultTablename)
              .Select("ID")
              .Where(new Dictionary<string, object> {
                    { "PRID", chartPrid },
                    { "DATASET", dataset },
                    { "CUSTOM_CONFIG_ID", customConfigId }
              })
              .AsRows()
              .FirstOrDefault();

            return resultRow["ID"].GetDecimal();
        }

        /// <summary>
        /// Turns a not-value code into its NAME from the not-values table. It returns null when no
        /// row matches or when NAME is null.
        /// </summary>
        public string LookupNotValue(decimal notValue)
        {
            var row = DataContext.Current
                .Query(TableStringDeclarations.TB_NEMSIS3_NOT_VALUES)
                .Select("NAME")
                .Where(new { VALUE = notValue })
                .AsRows()
                .FirstOrDefault();

            if (row == null)
            {
                return null;
            }

            object retVal = row["NAME"];
            return retVal == null ? null : retVal.ToSafeString();
        }

        /// <summary>
        /// Does the same lookup as LookupNotValue, but against the pertinent-negative table.
        /// </summary>
        public string LookupPertNegValue(decimal pertNegValue)
        {
            var row = DataContext.Current
                .Query(TableStringDeclarations.TB_NEMSIS3_PERT_NEGATIVE)
                .Select("NAME")
                .Where(new { VALUE = pertNegValue })
                .AsRows()
                .FirstOrDefault();

            if (row == null)
            {
                return null;
            }

            object retVal = row["NAME"];
            return retVal == null ? null : retVal.ToSafeString();
        }
    }
}
