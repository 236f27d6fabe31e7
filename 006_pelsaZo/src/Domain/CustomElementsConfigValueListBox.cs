/*
 * Multi-choice custom element. LoadData lists every configured option (standard values, then
 * not-values, then pertinent negatives, with no blank entry) and selects each one already stored
 * for the chart. SaveValues writes one result row, then one value row per selected item in the
 * column that matches its type. SelectedListDisplayValues gives the selection as newline-joined
 * display text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using pelsaZo.Application;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    public class CustomElementsConfigValueListBox : CustomElementsConfigValue
    {
        private List<LookupValueCustomElements> selectedListItems;
        private IEnumerable<LookupValueCustomElements> customElementValues;

        public CustomElementsConfigValueListBox(ICustomElementsGateway customElementsGateway)
            : base(customElementsGateway)
        {
        }

        public List<LookupValueCustomElements> SelectedListItems
        {
            get { return this.selectedListItems; }
            set
            {
                this.selectedListItems = value;
                this.RaisePropertyChanged("SelectedListItems");
                // The joined display text depends on the list, so both are announced together.
                // Adding items to the list in place raises neither notification.
                this.RaisePropertyChanged("SelectedListDisplayValues");
            }
        }

        public IEnumerable<LookupValueCustomElements> CustomElementValues
        {
            get { return this.customElementValues; }
            set
            {
                this.customElementValues = value;
                this.RaisePropertyChanged("CustomElementValues");
            }
        }

        /// <summary>
        /// Joins the Display of the selected items with newline separators: items "Head" and "Arm"
        /// give "Head\nArm". No selection gives an empty string.
        /// </summary>
        public string SelectedListDisplayValues
        {
            get
            {
                StringBuilder grid = new StringBuilder();

                if (SelectedListItems != null)
                {
                    foreach (LookupValueCustomElements item in SelectedListItems)
                    {
                        if (grid.Length == 0)
                        {
                            grid.Append(item.Display);
                        }
                        else
                        {
                            grid.Append("\n" + item.Display);
                        }
                    }
                }

                return grid.ToSafeString();
            }
        }

        /// <summary>
        /// Depends on DataType, which base.LoadData sets only at the end of loading.
        /// </summary>
        public bool IsNumeric
        {
            get
            {
                return DataType == CustomElementDataType.Integer;
            }
        }
        public override void SaveValues(decimal chartPrid, string dataset)
        {
            // Only a null list skips saving. An empty list still inserts the result row, followed
            // by no value rows.
            if (SelectedListItems == null)
            {
                return;
            }


            if (customElementsGateway.InsertCustomResultRow(
                CustomConfigId,
                chartPrid,
                dataset,
                Version,
                ElementNumber,
                MapToNemsis3) < 0)
            {

                LogManager.GetLogger(LogType.File).Error(string.Format(
                    "Error SaveListBox, Error on: {0},{1},{2},{3},{4}",
                    chartPrid,
                    dataset,
                    Version,
                    CustomConfigId,
                    ElementNumber
                    ));
                return;
            }

            foreach (LookupValueCustomElements item in SelectedListItems)
            {
                // The result id is fetched once per item with the same arguments, so every value
                // row links to the result for this chart, dataset and configuration.
                decimal customResultId = customElementsGateway.GetCustomResultId(chartPrid, dataset, CustomConfigId);

                object itemValue = null;
                string columnName = null;

                // The column choice mirrors HasValue: RESULT_TEXT, NV or PN, by the item's
                // ValueType.
                if (item.LookupValueType == LookupValueCustomElements.ValueType.Standard)
                {
                    itemValue = item.Value;
                    columnName = "RESULT_TEXT";
                }
                else if (item.LookupValueType == LookupValueCustomElements.ValueType.NotValue)
                {
                    itemValue = item.Value;
                    columnName = "NV";
                }
                else if (item.LookupValueType == LookupValueCustomElements.ValueType.PertinentNegative)
                {
                    itemValue = item.Value;
                    columnName = "PN";
                }

                customElementsGateway.InsertCustomResultValueRow(
                    customResultId,
                    chartPrid,
                    itemValue.ToSafeString(),
                    columnName,
                    GroupId,
                    CustomConfigId);
            }
        }

        public override void LoadData(TableRow customConfigRow, decimal prid)
        {
            this.CustomElementValues = new List<LookupValueCustomElements>();
            this.CustomConfigId = customConfigRow["ID"].ToSafeString().GetDecimal();
            HasMultipleOccurrences = true;

            // Called without the blank entry, so every option is a real value.
            CustomElementValues = GetPredefinedCustomValues(CustomConfigId);
            HasCustomElementValues = true;
            SelectedListItems = new List<LookupValueCustomElements>();
            // Unlike the combo box there is no break: every option with a stored match is added,
            // at the cost of one HasValue query per option.
            foreach (LookupValueCustomElements value in CustomElementValues)
            {
                if (HasValue(prid, CustomConfigId, value.Value, value.LookupValueType))
                {
                    SelectedListItems.Add(value);
                }
            }

            base.LoadData(customConfigRow, prid);
        }
    }
}
