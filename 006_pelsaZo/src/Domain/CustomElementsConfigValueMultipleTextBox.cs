/*
 * Free-text custom element that takes several entries. LoadData makes one text entry per stored
 * result row for the chart. SaveValues writes one result row, then one value row under RESULT_TEXT
 * for each non-blank entry. SelectedTextDisplayValues joins the entries for display.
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
    public class CustomElementsConfigValueMultipleTextBox : CustomElementsConfigValue
    {
        private IEnumerable<Wrappers.StringObject> customValueTextList;

        public CustomElementsConfigValueMultipleTextBox(ICustomElementsGateway customElementsGateway)
            : base(customElementsGateway)
        {
        }

        public IEnumerable<Wrappers.StringObject> CustomValueTextList
        {
            get { return this.customValueTextList; }
            set
            {
                this.customValueTextList = value;
                this.RaisePropertyChanged("CustomValueTextList");
                // Replacing the list also refreshes the joined display text. Edits inside the list
                // raise neither notification.
                this.RaisePropertyChanged("SelectedTextDisplayValues");
            }
        }

        /// <summary>
        /// Reflects DataType, which is set only once base.LoadData has run.
        /// </summary>
        public bool IsNumeric
        {
            get
            {
                return DataType == CustomElementDataType.Integer;
            }
        }

        /// <summary>
        /// Joins the entry values with newline separators, so "12" and "7" give "12\n7". The
        /// separator depends on whether the text so far is empty, so leading empty entries add no
        /// separators.
        /// </summary>
        public string SelectedTextDisplayValues
        {
            get
            {
                string valueGrid = "";
                foreach (Wrappers.StringObject value in CustomValueTextList)
                {
                    if (valueGrid == "")
                    {
                        valueGrid += value.Value;
                    }
                    else
                    {
                        valueGrid += "\n" + value.Value;
                    }
                }

                return valueGrid;
            }
        }

        public override void SaveValues(decimal chartPrid, string dataset)
        {
            // Only a null list skips the save. An empty list still inserts the result row.
            if (CustomValueTextList == null)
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
                    "Error SaveMultiTextBox, Error on: {0}, {1},{2},{3},{4}",
                    chartPrid,
                    dataset,
                    Version,
                    CustomConfigId,
                    ElementNumber));
                return;
            }

            foreach (Wrappers.StringObject item in CustomValueTextList)
            {
                // Entries that are null, empty or only whitespace are skipped; the rest are saved
                // untrimmed.
                if (!String.IsNullOrEmpty(item.Value?.Trim()))
                {
                    decimal customResultId = customElementsGateway.GetCustomResultId(chartPrid, dataset, CustomConfigId);

                    customElementsGateway.InsertCustomResultValueRow(
                        customResultId,
                        chartPrid,
                        item.Value,
                        "RESULT_TEXT",
                        GroupId,
                        CustomConfigId);
                }
            }
        }

        public override void LoadData(TableRow customConfigRow, decimal prid)
        {
            this.CustomConfigId = customConfigRow["ID"].ToSafeString().GetDecimal();

            HasMultipleOccurrences = true;
            HasCustomElementValues = false;

            this.CustomValueTextList = new List<Wrappers.StringObject>();
            // Each stored row becomes one entry, so after a save here each non-blank entry comes
            // back as its own entry.
            foreach (TableRow customResultValue in GetCustomResultValues(prid, this.CustomConfigId))
            {
                ((List<Wrappers.StringObject>)this.CustomValueTextList).Add(new Wrappers.StringObject
                {
                    Value = customResultValue["RESULT_TEXT"].ToSafeString()
                });
            }

            base.LoadData(customConfigRow, prid);
        }

    }
}
