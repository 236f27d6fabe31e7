/*
 * Summarises one chart: ids, date, time, location, complaint and patient name as text, lock and
 * upload state, room assignment and message counts. Only DispatchId, ChartId, IsChecked, IsLocked
 * and DateUploaded call RaisePropertyChanged; the rest are auto-properties with no notification.
 */
using pelsaZo.Framework;
using System;

namespace pelsaZo.Domain
{
    public class Chart : Model
    {
        private bool isChecked;
        private decimal chartId;
        private bool _isLocked;
        /// <summary>
        /// Starts as an empty string rather than null, so reading DispatchId before any assignment
        /// gives "".
        /// </summary>
        private string dispatchId = "";
        private DateTime? _dateUploaded;

        public string DispatchId
        {
            get { return dispatchId; }
            set
            {
                dispatchId = value;
                RaisePropertyChanged("DispatchId");
            }
        }

        public decimal ChartId
        {
            get { return chartId; }
            set
            {
                chartId = value;
                RaisePropertyChanged("ChartId");
            }
        }

        /// <summary>
        /// Date and Time are strings, so their format is up to whoever fills them; nothing parses
        /// them here.
        /// </summary>
        public string Date { get; set; }
        public string Time { get; set; }
        public string Location { get; set; }
        public string Complaint { get; set; }
        public string PatientName { get; set; }

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }

        public bool IsLocked
        {
            get { return _isLocked; }
            set
            {
                _isLocked = value;
                RaisePropertyChanged("IsLocked");
            }
        }

        public DateTime? DateUploaded
        {
            get { return _dateUploaded; }
            set
            {
                _dateUploaded = value;
                RaisePropertyChanged("DateUploaded");
            }
        }
        public decimal PTID { get; set; }
        public string AssignRoom { get; set; }
        public bool IsAssignRoomResponded { get; set; }
        public bool IsReAssignRoom { get; set; }
        /// <summary>
        /// Non-nullable, so it reads 0 when unset, while TotalMessageCount and
        /// UnreadMobileMessageCount are nullable and read null.
        /// </summary>
        public long UnReadMessageCount { get; set; }
        public long? TotalMessageCount { get; set; }
        public bool IsPartial { get; set; }
        public decimal RecHospId { get; set; }

        public long? UnreadMobileMessageCount { get; set; }
    }
}
