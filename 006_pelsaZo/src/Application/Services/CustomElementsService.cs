/*
 * Loads the custom element configuration for a dataset, picks an editor value type for each
 * configuration row and fills it with a chart's saved data, and saves those values back for a
 * chart. GetCustomConfig sets each row's HASPREDEFINEDVALUES column before GetCustomConfigType
 * reads it, so rows that skip that step choose editors from whatever the column already holds. The
 * one gateway is handed to every value object created here, and saving goes through those objects.
 * A save first deletes the chart's result rows for the dataset and only then lets each value write
 * its own data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;

namespace pelsaZo.Application.Services
{
    public class CustomElementsService : ICustomElementsService
    {
        /// <summary>
        /// Shared with every value object built in GetCustomConfigType, so all reads and writes go
        /// through this one gateway.
        /// </summary>
        private ICustomElementsGateway customElementsGateway;

        public CustomElementsService(ICustomElementsGateway customElementsGateway)
        {
            this.customElementsGateway = customElementsGateway;
        }

        public bool SaveCustomElements(decimal chartPrid, string dataset, IEnumerable<CustomElementsConfigValue> values)
        {
            _ = TableStringDeclarations.PR_NEMSIS3_CUSTOM_RESULT;
            _ = TableStringDeclarations.PR_NEMSIS3_CUSTOM_RESULT_VALUE;

            // Clearing first means the chart's results for this dataset come only from what the
            // values write below, not added to rows from an earlier save.
            customElementsGateway.DeleteCustomResultRows(chartPrid, dataset);
            foreach (CustomElementsConfigValue value in values)
            {
                value.SaveValues(chartPrid, dataset);
            }

            // Failures surface as exceptions from the gateway or the values, so a normal return is
            // always true.
            return true;
        }

        public IEnumerable<string> GetAvailableDatasets()
        {
            return customElementsGateway.GetAvailableDatasets();
        }

        public IEnumerable<CustomElementsConfigValue> GetCustomConfigValues(decimal prid, string dataset)
        {
            // This overload builds the rows itself, so the predefined-values flag is filled in
            // before the editor types are chosen.
            IEnumerable<TableRow> customConfigRows = GetCustomConfig(dataset);
            return GetCustomConfigValues(prid, customConfigRows);
        }

        /// <summary>
        /// Result order follows the row order, and rows whose settings match no editor type are
        /// left out. Any exception is logged and rethrown, so a partial list is never returned.
        /// </summary>
        public IEnumerable<CustomElementsConfigValue> GetCustomConfigValues(decimal prid, IEnumerable<TableRow> customConfigRows)
        {
            List<CustomElementsConfigValue> customElementsValues = new List<CustomElementsConfigValue>();
            try
            {
                foreach (TableRow row in customConfigRows)
                {
                    CustomElementsConfigValue value = GetCustomConfigType(row);

                    if (value != null)
                    {
                        value.LoadData(row, prid);
                        customElementsValues.Add(value);
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.FILE).Error("Error in GetCustomConfigValues", ex);
                throw;
            }

            return customElementsValues;
        }

        
        /// <summary>
        /// Copies values by column name, only for columns both tables have; target columns missing
        /// from the source keep the new row's defaults.
        /// </summary>
        private void AddDataRowToDataTable(DataTable dt, DataRow dr)
        {
            DataRow row = dt.NewRow();

            foreach (DataColumn col in dr.Table.Columns)
            {
                if (row.Table.Columns.Contains(col.ColumnName))
                {
                    row[col.ColumnName] = dr[col.ColumnName];
                }
            }
            dt.Rows.Add(row);
        }

        /// <summary>
        /// Boolean always gets a combo box and Datetime a date-time editor. For String or Integer,
        /// recurrence and the flag choose the editor: 0 with values gives a combo box, 0 without a
        /// text box, 1 with values a list box, and 1 without a multiple text box. For example,
        /// String with recurrence 1 and flag 0 gives a multiple text box. Any other type or
        /// recurrence, such as 2, returns null.
        /// </summary>
        private CustomElementsConfigValue GetCustomConfigType(TableRow row)
        {
            decimal id = row["ID"].GetDecimal();

            // Only a stored value of exactly 1 counts as having predefined values; 0 or any other
            // number means none.
            bool hasPredefinedValues = row["HASPREDEFINEDVALUES"].GetDecimal() == 1 ? true : false;
            decimal recurrence = row["RECURRENCE"].ToSafeString().GetDecimal();

            CustomElementsConfigValue.CustomElementDataType dataType =
                CustomElementsConfigValue.NemsisToCustomElementDataType(row["DATA_TYPE"].ToSafeString());

            if (dataType == CustomElementsConfigValue.CustomElementDataType.Boolean)
            {
                return new CustomElementsConfigValueComboBox(customElementsGateway);
            }
            if (dataType == CustomElementsConfigValue.CustomElementDataType.Datetime)
            {
                return new CustomElementsConfigValueDateTime(customElementsGateway);
            }
            if (((dataType == CustomElementsConfigValue.CustomElementDataType.String ||
                 dataType == CustomElementsConfigValue.CustomElementDataType.Integer) &&
                 recurrence == 0) && hasPredefinedValues)
            {
                return new CustomElementsConfigValueComboBox(customElementsGateway);
            }
            if ((dataType == CustomElementsConfigValue.CustomElementDataType.String ||
                 dataType == CustomElementsConfigValue.CustomElementDataType.Integer) &&
                (recurrence == 0 && !hasPredefinedValues))
            {
                return new CustomElementsConfigValueTextBox(customElementsGateway);
            }
            if (((dataType == CustomElementsConfigValue.CustomElementDataType.String ||
                 dataType == CustomElementsConfigValue.CustomElementDataType.Integer) &&
                 recurrence == 1) && hasPredefinedValues)
            {
                return new CustomElementsConfigValueListBox(customElementsGateway);
            }
            if ((dataType == CustomElementsConfigValue.CustomElementDataType.String ||
                 dataType == CustomElementsConfigValue.CustomElementDataType.Integer) &&
                 recurrence == 1 && !hasPredefinedValues)
            {
                return new CustomElementsConfigValueMultipleTextBox(customElementsGateway);
            }

            return null;
        }

        /// <summary>
        /// Gathers standard values, then not-values, then pertinent negatives, each from its own
        /// gateway query, with an optional blank entry placed first. GetCustomConfig uses only the
        /// count, and it leaves the blank out so the count covers only real entries.
        /// </summary>
        private List<LookupValueCustomElements> GetPredefinedCustomValues(decimal customConfigId, bool insertEmptyElementAtStart = false)
        {
            List<LookupValueCustomElements> values = new List<LookupValueCustomElements>();
            if (insertEmptyElementAtStart)
            {
                values.Insert(0, new LookupValueCustomElements() { Display = "", Value = "" });
            }

            IEnumerable<TableRow> customValues = customElementsGateway.GetCustomConfigValues(customConfigId);
            foreach (TableRow vr in customValues)
            {
                LookupValueCustomElements value = new LookupValueCustomElements();
                value.Display = vr["DESCRIPTION"].ToSafeString();
                value.Value = vr["VALUE_TEXT"].ToSafeString();

                if (value.Display != null && value.Value != null)
                {
                    value.LookupValueType = LookupValueCustomElements.ValueType.Standard;
                    values.Add(value);
                }
            }

            IEnumerable<TableRow> customValuesNot = customElementsGateway.GetCustomConfigNotValues(customConfigId);
            foreach (TableRow vr in customValuesNot)
            {
                LookupValueCustomElements value = new LookupValueCustomElements();
                value.Value = vr["NOT_VALUE"].ToSafeString();
                // The label comes from a gateway lookup of the numeric code, and the entry is
                // dropped if that lookup returns null.
                value.Display = LookupNotValue(value.Value.GetDecimal());

                if (value.Display != null && value.Value != null)
                {
                    value.LookupValueType = LookupValueCustomElements.ValueType.NotValue;
                    values.Add(value);
                }
            }

            IEnumerable<TableRow> customValuesPertNeg = customElementsGateway.GetCustomConfigPertNeg(customConfigId);
            foreach (TableRow vr in customValuesPertNeg)
            {
                LookupValueCustomElements value = new LookupValueCustomElements();
                value.Value = vr["PERTNEG_VALUE"].ToSafeString();
                value.Display = LookupPertNegValue(value.Value.GetDecimal());

                if (value.Display != null && value.Value != null)
                {
                    value.LookupValueType = LookupValueCustomElements.ValueType.PertinentNegative;
                    values.Add(value);
                }
            }

            return values;
        }

        private string LookupPertNegValue(decimal pertNegValue)
        {
            return customElementsGateway.LookupPertNegValue(pertNegValue);
        }

        private string LookupNotValue(decimal notValue)
        {
            return customElementsGateway.LookupNotValue(notValue);
        }

        private IEnumerable<TableRow> GetCustomConfig(string dataset)
        {
            IEnumerable<TableRow> rows = null;
            try
            {
                rows = customElementsGateway.GetCustomConfig(dataset);
                foreach (TableRow row in rows)
                {
                    // Runs the three predefined-value queries for each config row and writes 1 if
                    // any of them gave an entry, otherwise 0.
                    row["HASPREDEFINEDVALUES"] = GetPredefinedCustomValues(row["ID"].GetDecimal()).Count > 0 ? 1 : 0;
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.FILE).Error("Error in GetCustomConfig", ex);
                throw;
            }
            return rows;
        }
    }
}
