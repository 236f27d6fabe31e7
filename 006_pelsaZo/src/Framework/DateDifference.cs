using System;

namespace pelsaZo.Framework
{
    /// <summary>
    /// The calendar difference between two dates in whole years, months and days, as a person's
    /// age is told (12 Jan → 11 Mar of the same year: 1 month 27/28 days). The age of a patient
    /// (ToolboxController, PatientDetailsController) is written from it.
    /// </summary>
    public class DateDifference
    {
        public int Years { get; private set; }
        public int Months { get; private set; }
        public int Days { get; private set; }

        /// <param name="fromDate">the earlier date (a date of birth)</param>
        /// <param name="toDate">the later date (today); the two are swapped when given the other way</param>
        public DateDifference(DateTime fromDate, DateTime toDate)
        {
            if (fromDate > toDate)
            {
                var t = fromDate;
                fromDate = toDate;
                toDate = t;
            }

            int years = toDate.Year - fromDate.Year;
            int months = toDate.Month - fromDate.Month;
            int days = toDate.Day - fromDate.Day;

            // Borrow a month when the day of month has not come yet: the days of the month
            // before toDate's month are added.
            if (days < 0)
            {
                months--;
                var previousMonth = toDate.AddMonths(-1);
                days += DateTime.DaysInMonth(previousMonth.Year, previousMonth.Month);
            }

            if (months < 0)
            {
                years--;
                months += 12;
            }

            Years = years;
            Months = months;
            Days = days;
        }
    }
}
