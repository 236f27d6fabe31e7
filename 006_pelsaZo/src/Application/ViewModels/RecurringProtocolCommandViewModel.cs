using pelsaZo.Framework;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// A protocol command that repeats (for example a reassessment every few minutes): the protocol
    /// it belongs to, whether it is active, and how its next run stands (Inform when due soon, Warning
    /// when overdue) with the minutes left.
    /// </summary>
    public class RecurringProtocolCommandViewModel : ViewModel
    {
        private bool isEnabled;
        private ProtocolViewModel chart;
        private RecurringState alternateState;
        private double timeDifference;

        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        public ProtocolViewModel Chart
        {
            get { return chart; }
            set
            {
                chart = value;
                RaisePropertyChanged("Chart");
            }
        }

        public RecurringState AlternateState
        {
            get { return alternateState; }
            set
            {
                alternateState = value;
                RaisePropertyChanged("AlternateState");
            }
        }

        /// <summary>
        /// Minutes until the command is due; negative when overdue.
        /// </summary>
        public double TimeDifference
        {
            get { return timeDifference; }
            set
            {
                timeDifference = value;
                RaisePropertyChanged("TimeDifference");
            }
        }
    }
}
