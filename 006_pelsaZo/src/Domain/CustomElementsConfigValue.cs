/*
 * Base class for one configurable custom chart element: it holds the element's configuration
 * metadata and provides the gateway-backed helpers that subclasses use to load and save it. A
 * subclass's LoadData reads the configuration row, sets CustomConfigId, and loads stored results
 * for the chart through GetCustomResultValues or HasValue. It then calls this LoadData to fill
 * Name, ElementNumber, GroupId, DataType, MapToNemsis3, Version and Dataset. The combo-box and
 * list-box subclasses build their option lists with GetPredefinedCustomValues, and each subclass
 * writes its own results in SaveValues through the same gateway.
 */
using System;
using System.Collections.Generic;
using pelsaZo.Application;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    public abstract class CustomElementsConfigValue : Model
    {
        /// <summary>
        /// Null is the first member, so it is the default of an unset DataType. It is also the
        /// result for any code NemsisToCustomElementDataType does not recognize.
        /// </summary>
        public enum CustomElementDataType
        {
            Null,
            Binary,
            Boolean,
            Datetime,
            Integer,
            Other,
            String
        }

        /// <summary>
        /// Shared with subclasses, which call it directly in SaveValues.
        /// </summary>
        protected ICustomElementsGateway customElementsGateway;


        public CustomElementsConfigValue(ICustomElementsGateway customElementsGateway)
        {
            this.customElementsGateway = customElementsGateway;
        }

        public string Name { get; set; }

        public bool HasMultipleOccurrences { get; set; }

        /// <summary>
        /// Not set by LoadData here. Each subclass sets it from the row's ID column before calling
        /// the helpers that need it.
        /// </summary>
        public decimal CustomConfigId { get; set; }

        public string ElementNumber { get; set; }

        public CustomElementDataType DataType { get; set; }

        public bool HasCustomElementValues { get; set; }

        public decimal GroupId { get; set; }

        public decimal? MapToNemsis3 { get; set; }

        public string Version { get; set; }

        public string Dataset { get; set; }
        /// <summary>
        /// Each subclass writes its current value or values for the given chart and dataset, and
        /// each handles blank input in its own way.
        /// </summary>
        public abstract void SaveValues(decimal chartPrid, string dataset);

        /// <summary>
        /// Builds an option list in a fixed order: the optional blank entry, then standard values,
        /// then not-values, then pertinent negatives. Each entry is tagged with its ValueType so
        /// that SaveValues and HasValue know which result column it belongs to.
        /// </summary>
        protected List<LookupValueCustomElements> GetPredefinedCustomValues(decimal customConfigId, bool insertEmptyElementAtStart = false)
        {
            List<LookupValueCustomElements> customElementValues = new List<LookupValueCustomElements>();

            // The blank entry has an empty Value, so HasValue never matches it.
            if (insertEmptyElementAtStart)
            {
                customElementValues.Insert(0, new LookupValueCustomElements
                {
                    Display = "",
                    Value = ""
                });
            }

            foreach (TableRow customConfigValue in this.customElementsGateway.GetCustomConfigValues(customConfigId))
            {
                LookupValueCustomElements lookup = new LookupValueCustomElements();
                lookup.Display = customConfigValue["DESCRIPTION"].ToSafeString();
                lookup.Value = customConfigValue["VALUE_TEXT"].ToSafeString();
                if (lookup.Display != null && lookup.Value != null)
                {
                    lookup.LookupValueType = LookupValueCustomElements.ValueType.Standard;
                    customElementValues.Add(lookup);
                }
            }

            foreach (TableRow customConfigValue in this.customElementsGateway.GetCustomConfigNotValues(customConfigId))
            {
                LookupValueCustomElements lookup = new LookupValueCustomElements();
                lookup.Value = customConfigValue["NOT_VALUE"].ToSafeString();
                // The display text for a not-value comes from a gateway lookup on its numeric
                // code. When that lookup returns null, the entry is dropped by the check below.
                lookup.Display = LookupNotValue(lookup.Value.GetDecimal());
                if (lookup.Display != null && lookup.Value != null)
                {
                    lookup.LookupValueType = LookupValueCustomElements.ValueType.NotValue;
                    customElementValues.Add(lookup);
                }
            }
            foreach (TableRow customConfigValue in this.customElementsGateway.GetCustomConfigPertNeg(customConfigId))
            {
                LookupValueCustomElements lookup = new LookupValueCustomElements();
                lookup.Value = customConfigValue["PERTNEG_VALUE"].ToSafeString();
                lookup.Display = LookupPertNegValue(lookup.Value.GetDecimal());
                if (lookup.Display != null && lookup.Value != null)
                {
                    lookup.LookupValueType = LookupValueCustomElements.ValueType.PertinentNegative;
                    customElementValues.Add(lookup);
                }
            }
            return customElementValues;

        }

        private string LookupNotValue(decimal notValue)
        {
            return this.customElementsGateway.LookupNotValue(notValue);
        }

        protected IEnumerable<TableRow> GetCustomResultValues(decimal prid, decimal customConfigId)
        {
            return customElementsGateway.GetCustomResultValues(prid, customConfigId);
        }

        private string LookupPertNegValue(decimal pertNegValue)
        {
            return this.customElementsGateway.LookupPertNegValue(pertNegValue);
        }

        public static CustomElementDataType NemsisToCustomElementDataType(string nemsisCode)
        {
            switch (nemsisCode)
            {
                case "9902001":
                    return CustomElementDataType.Binary;
                case "9902003":
                    return CustomElementDataType.Datetime;
                case "9902005":
                    return CustomElementDataType.Integer;
                case "9902007":
                    return CustomElementDataType.Other;
                case "9902009":
                    return CustomElementDataType.String;
                case "9902011":
                    return CustomElementDataType.Boolean;
                default:
                    return CustomElementDataType.Null;
            }
        }

        /// <summary>
        /// Reports whether a stored result for this chart and configuration holds the given value
        /// in the column that matches valueType: RESULT_TEXT for standard, NV for not-value, PN for
        /// pertinent negative. Values are compared as strings, so a standard option with Value "5"
        /// matches a row whose RESULT_TEXT is "5". The results are fetched again on every call.
        /// </summary>
        protected bool HasValue(decimal prid, decimal customConfigId, object value, LookupValueCustomElements.ValueType valueType)
        {

            // Empty or null values never count as present, which also rules out the blank combo
            // entry.
            if (string.IsNullOrEmpty(value.ToSafeString()))
            {
                return false;
            }

            IEnumerable<TableRow> results = GetCustomResultValues(prid, customConfigId);
            string columnName = null;

            if (valueType == LookupValueCustomElements.ValueType.Standard)
            {
                columnName = "RESULT_TEXT";
            }
            else if (valueType == LookupValueCustomElements.ValueType.NotValue)
            {
                columnName = "NV";
            }
            else if (valueType == LookupValueCustomElements.ValueType.PertinentNegative)
            {
                columnName = "PN";
            }
            else
            {
                LogManager.GetLogger(LogType.File).Error("Error: ValueType invalid");
                return false;
            }

            foreach (TableRow row in results)
            {
                if (row[columnName].ToSafeString().Equals(value.ToSafeString()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Subclasses call this last, so DataType and the other fields set here are not yet
        /// available while the subclass loads its values.
        /// </summary>
        public virtual void LoadData(TableRow customConfigRow, decimal prid)
        {
            this.Name = customConfigRow["TITLE"].ToSafeString();
            this.ElementNumber = customConfigRow["ELEMENTNUMBER"].ToSafeString();
            this.GroupId = customConfigRow["GROUP_ID"].GetDecimal();
            this.DataType = NemsisToCustomElementDataType(customConfigRow["DATA_TYPE"].ToSafeString());

            decimal map;
            // MAP_TO_NEMSIS3 is kept only when its text parses as a decimal: "12" gives 12, while
            // empty or non-numeric text gives null.
            this.MapToNemsis3 = decimal.TryParse(customConfigRow["MAP_TO_NEMSIS3"].ToSafeString(), out map) ? customConfigRow["MAP_TO_NEMSIS3"].GetDecimal() : (decimal?)null;
            this.Version = customConfigRow["VERSION"].ToSafeString();
            this.Dataset = customConfigRow["DATASET"].ToSafeString();
        }
    }
}
