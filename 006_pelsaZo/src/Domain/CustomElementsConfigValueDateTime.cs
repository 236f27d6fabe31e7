/*
 * Date-and-time custom element that keeps one value per chart. LoadData shows the first stored
 * result if it parses as a date, and SaveValues writes the current value back under RESULT_TEXT.
 * Because there is one value and no option list, HasMultipleOccurrences and HasCustomElementValues
 * are both false.
 */
using System;
using System.Linq;
using pelsaZo.Application;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    public class CustomElementsConfigValueDateTime : CustomElementsConfigValue
    {

        private DateTime? dateTimeValue;

        public CustomElementsConfigValueDateTime(ICustomElementsGateway customElementsGateway)
            : base(customElementsGateway)
        {
        }

        public DateTime? DateTimeValue
        {
            get { return this.dateTimeValue; }
            set
            {
                this.dateTimeValue = value;
                this.RaisePropertyChanged("DateTimeValue");
            }
        }

        public override void SaveValues(decimal chartPrid, string dataset)
        {
            // The result row is inserted before the value is checked, so a null DateTimeValue
            // still produces a result row, just with no value row.
            if (customElementsGateway.InsertCustomResultRow(
                CustomConfigId,
                chartPrid,
                dataset,
                Version,
                ElementNumber,
                MapToNemsis3) < 0)
            {

                LogManager.GetLogger(LogType.File).Error(string.Format(
                    "Error SaveTextBox, Error on: {0}, {1},{2},{3},{4}",
                    chartPrid,
                    dataset,
                    Version,
                    CustomConfigId,
                    ElementNumber
                    ));
                return;
            }

            DateTime dt;
            // DateTimeValue is turned into text and parsed again. A null value fails the parse, so
            // no value row is written.
            if (DateTime.TryParse(DateTimeValue.ToSafeString(), out dt))
            {
                decimal customResultId = customElementsGateway.GetCustomResultId(chartPrid, dataset, CustomConfigId);
                customElementsGateway.InsertCustomResultValueRow(
                    customResultId,
                    chartPrid,
                    DateTimeValue.ToSafeString(),
                    "RESULT_TEXT",
                    GroupId,
                    CustomConfigId);
            }
        }

        public override void LoadData(TableRow customConfigRow, decimal prid)
        {
            this.CustomConfigId = customConfigRow["ID"].ToSafeString().GetDecimal();

            DateTime dt;
            // Only the first stored row is read. If it is missing or its text does not parse,
            // DateTimeValue keeps its previous value.
            TableRow customResultValue = GetCustomResultValues(prid, this.CustomConfigId).FirstOrDefault();
            if (customResultValue != null && DateTime.TryParse(customResultValue["RESULT_TEXT"].ToSafeString(), out dt))
            {
                this.DateTimeValue = dt;
            }

            HasMultipleOccurrences = false;
            HasCustomElementValues = false;

            base.LoadData(customConfigRow, prid);
        }

    }
}
