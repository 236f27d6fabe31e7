/*
 * Single free-text custom element. LoadData shows the first stored RESULT_TEXT for the chart, and
 * SaveValues writes a result row plus one value row holding CustomValueText as it is. For integer
 * elements, IsAllowedInput limits typed text to digits.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Text.RegularExpressions;
using pelsaZo.Application;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    public class CustomElementsConfigValueTextBox : CustomElementsConfigValue
    {
        private string customValueText;

        public CustomElementsConfigValueTextBox(ICustomElementsGateway customElementsGateway)
            : base(customElementsGateway)
        {
        }

        public string CustomValueText
        {
            get { return this.customValueText; }
            set
            {
                this.customValueText = value;
                this.RaisePropertyChanged("CustomValueText");
            }
        }

        /// <summary>
        /// Text-composition handler: setting e.Handled to true rejects the typed text. For numeric
        /// elements any character other than 0-9 is rejected, so "42" passes while "-", "." or "4a"
        /// is blocked. Other data types accept everything.
        /// </summary>
        public void IsAllowedInput(object sender, TextCompositionEventArgs e)
        {
            // IsNumeric reads DataType, which stays Null until base.LoadData has run.
            if (this.IsNumeric)
            {
                Regex _regex = new Regex("[^0-9]+"); //regex that matches disallowed text
                e.Handled = _regex.IsMatch(e.Text);
            }
        }
        public bool IsNumeric
        {
            get
            {
                return DataType == CustomElementDataType.Integer;
            }
        }
        public override void SaveValues(decimal chartPrid, string dataset)
        {
            if (customElementsGateway.InsertCustomResultRow(
                CustomConfigId,
                chartPrid,
                dataset,
                Version,
                ElementNumber,
                MapToNemsis3) < 0)
            {

                LogManager.GetLogger(LogType.File).Error(string.Format(
                    "Error SaveTextBox, Error on: {0},{1},{2},{3},{4}",
                    chartPrid,
                    dataset,
                    Version,
                    CustomConfigId,
                    ElementNumber
                    ));
                return;
            }


            // The result id is looked up by chart, dataset and configuration id after the result
            // row has been inserted.
            decimal customResultId = customElementsGateway.GetCustomResultId(chartPrid, dataset, CustomConfigId);

            customElementsGateway.InsertCustomResultValueRow(
                customResultId,
                chartPrid,
                CustomValueText,
                "RESULT_TEXT",
                GroupId,
                CustomConfigId);
        }

        public override void LoadData(TableRow customConfigRow, decimal prid)
        {
            this.CustomConfigId = customConfigRow["ID"].ToSafeString().GetDecimal();

            this.CustomValueText = this.GetCustomValueText(prid, this.CustomConfigId);

            HasMultipleOccurrences = false;
            HasCustomElementValues = false;

            base.LoadData(customConfigRow, prid);
        }

        /// <summary>
        /// Returns null when there is no stored result, so the box starts empty. Otherwise it
        /// returns the first row's RESULT_TEXT.
        /// </summary>
        private string GetCustomValueText(decimal prid, decimal customConfigId)
        {
            TableRow customResultValue = GetCustomResultValues(prid, customConfigId).FirstOrDefault();

            if (customResultValue == null)
            {
                return null;
            }

            return customResultValue["RESULT_TEXT"].ToSafeString();
        }
    }
}
