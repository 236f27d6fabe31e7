/*
 * Holds one external report entry for a patient record: sequence, record id, report type code and
 * its text, report number and another registry. Every setter calls RaisePropertyChanged with the
 * property name, so each edit reaches bound views.
 */
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    /// <summary>
    /// Defines External report structure
    /// </summary>
    public class ExternalReportData : Model
    {
        /// <summary>
        /// prid is nullable, so an entry can exist before it is tied to a patient record, while seq
        /// and reportType default to 0.
        /// </summary>
        private decimal? prid;
        private string reportNumber;
        private string otherRegistry;
        /// <summary>
        /// The numeric reportType and the text reportTypeValue are kept apart; setting one does not
        /// look up or change the other.
        /// </summary>
        private decimal reportType;
        private decimal seq;
        private string reportTypeValue;

        public decimal Seq
        {
            get
            {
                return seq;
            }

            set
            {
                seq = value;
                RaisePropertyChanged("Seq");
            }
        }

        public decimal? Prid
        {
            get
            {
                return prid;
            }

            set
            {
                prid = value;
                RaisePropertyChanged("Prid");
            }
        }

        public decimal ReportType
        {
            get
            {
                return reportType;
            }

            set
            {
                reportType = value;
                RaisePropertyChanged("ReportType");
            }
        }

        public string ReportTypeValue
        {
            get
            {
                return reportTypeValue;
            }

            set
            {
                reportTypeValue = value;
                RaisePropertyChanged("ReportTypeValue");
            }
        }

        public string ReportNumber
        {
            get
            {
                return reportNumber;
            }

            set
            {
                reportNumber = value;
                RaisePropertyChanged("ReportNumber");
            }
        }

        public string OtherRegistry
        {
            get
            {
                return otherRegistry;
            }

            set
            {
                otherRegistry = value;
                RaisePropertyChanged("OtherRegistry");
            }
        }
    }
}
