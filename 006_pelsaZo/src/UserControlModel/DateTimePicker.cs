/*
 * Holds a label with a date and a separate time value. Setting Date or Time stores the value and
 * raises a property-changed notification under that property's name.
 */
using System;

namespace pelsaZo.UserControlModel
{
    public class DateTimePicker : UserControlModelBase
    {
        public string Label { get; set; }
        DateTime _date;
        public DateTime Date
        {
            get { return _date; }
            set {
                _date = value;
                base.OnPropertyChanged("Date");
            }
        }

        DateTime _time;
        public DateTime Time
        {
            get { return _time; }
            set {
                _time = value;
                OnPropertyChanged("Time");
            }
        }

    }
}
