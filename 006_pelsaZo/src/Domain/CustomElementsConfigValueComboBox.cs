/*
 * Single-choice custom element. LoadData builds the option list, either a fixed Yes/No pair for
 * Boolean elements or the configured values with a blank entry first, and preselects the first
 * option already stored for the chart. SaveValues writes the selected option back as a result row
 * plus one value row, in the column that matches the option's type. Nothing is saved when no
 * option, or the blank one, is selected.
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
    public class CustomElementsConfigValueComboBox : CustomElementsConfigValue
    {
        private LookupValueCustomElements selectedComboBoxItem;
        private IEnumerable<LookupValueCustomElements> customElementValues;

        public CustomElementsConfigValueComboBox(ICustomElementsGateway customElementsGateway)
            : base(customElementsGateway)
        {
        }

        public LookupValueCustomElements SelectedComboBoxItem
        {
            get { return this.selectedComboBoxItem; }
            set
            {
                this.selectedComboBoxItem = value;
                this.RaisePropertyChanged("SelectedComboBoxItem");
            }
        }

        public IEnumerable<LookupValueCustomElements> CustomElementValues
        {
            get { return this.customElementValues; }
            set
            {
                this.customElementValues = value;
                this.RaisePropertyChanged("CustomElementValues");
                // HasCustomElementValues is announced together with the list, although this setter
                // does not change it.
                this.RaisePropertyChanged("HasCustomElementValues");
            }
        }
        public override void SaveValues(decimal chartPrid, string dataset)
        {
            // A null selection or the blank first entry leaves the chart unchanged, and no result
            // row is created.
            if (SelectedComboBoxItem == null || string.IsNullOrEmpty(SelectedComboBoxItem.Value.ToSafeString()))
            {
                return;
            }

            // A negative return from the result-row insert counts as failure: it is logged and no
            // value row is written.
            if (customElementsGateway.InsertCustomResultRow(
                CustomConfigId,
                chartPrid,
                dataset,
                Version,
                ElementNumber,
                MapToNemsis3) < 0)
            {

                LogManager.GetLogger(LogType.File).Error(string.Format(
                    "Error SaveComboBox, Error on: {0},{1},{2},{3},{4}",
                    chartPrid,
                    dataset,
                    Version,
                    CustomConfigId,
                    ElementNumber
                    ));
                return;
            }

            // The id is looked up by chart, dataset and configuration id, so the value row links
            // to the result for this element.
            decimal customResultId = customElementsGateway.GetCustomResultId(chartPrid, dataset, CustomConfigId);

            object selectedValue = null;
            string columnName = null;

            // The option's type picks the column: RESULT_TEXT for standard, NV for not-value, PN
            // for pertinent negative. This matches what HasValue reads back.
            if (SelectedComboBoxItem.LookupValueType == LookupValueCustomElements.ValueType.Standard)
            {
                selectedValue = SelectedComboBoxItem.Value;
                columnName = "RESULT_TEXT";
            }
            else if (SelectedComboBoxItem.LookupValueType == LookupValueCustomElements.ValueType.NotValue)
            {
                selectedValue = SelectedComboBoxItem.Value;
                columnName = "NV";
            }
            else if (SelectedComboBoxItem.LookupValueType == LookupValueCustomElements.ValueType.PertinentNegative)
            {
                selectedValue = SelectedComboBoxItem.Value;
                columnName = "PN";
            }

            customElementsGateway.InsertCustomResultValueRow(
                customResultId,
                chartPrid,
                selectedValue.ToSafeString(),
                columnName,
                GroupId,
                CustomConfigId);
        }

        public override void LoadData(TableRow customConfigRow, decimal prid)
        {
            this.CustomElementValues = new List<LookupValueCustomElements>();
            this.CustomConfigId = customConfigRow["ID"].ToSafeString().GetDecimal();
            HasMultipleOccurrences = false;

            // DataType is not set until base.LoadData runs at the end, so the type is worked out
            // from the row directly.
            if (NemsisToCustomElementDataType(customConfigRow["DATA_TYPE"].ToSafeString()) == CustomElementDataType.Boolean)
            {
                CustomElementValues = new List<LookupValueCustomElements>();
                LookupValueCustomElements yes = new LookupValueCustomElements { Display = "Yes", Value = "9923003" };
                LookupValueCustomElements no = new LookupValueCustomElements { Display = "No", Value = "9923001" };
                ((List<LookupValueCustomElements>)this.CustomElementValues).Add(yes);
                ((List<LookupValueCustomElements>)this.CustomElementValues).Add(no);
            }
            else
            {
                CustomElementValues = GetPredefinedCustomValues(CustomConfigId, true);
            }
            HasCustomElementValues = true;
            // Only the first option found among the stored results is selected; the break ignores
            // any later matches.
            foreach (LookupValueCustomElements value in CustomElementValues)
            {
                if (HasValue(prid, CustomConfigId, value.Value, value.LookupValueType))
                {
                    this.SelectedComboBoxItem = value;
                    break;
                }
            }

            base.LoadData(customConfigRow, prid);
        }
    }
}
