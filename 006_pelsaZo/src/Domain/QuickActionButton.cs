/*
 * Models one quick-action button for data binding: each settable property stores its value and
 * raises PropertyChanged through the inherited RaisePropertyChanged, so bound controls refresh.
 * Two setters do more than store. Assigning ProcCount may switch on ProcCountDisplay. Assigning
 * TimeLast derives the SinceTimeDisplay and LastTimeDisplay strings from the current clock. The
 * two commands and the History sequence are plain auto-properties that raise nothing, so they must
 * be set before the view reads them.
 */
using pelsaZo.Framework;
using System;
using System.Windows.Input;

namespace pelsaZo.Domain
{
    public class QuickActionButton : Model
    {
        /// <summary>
        /// Starts true, so a new button is enabled until IsEnable is set to false.
        /// </summary>
        private bool isEnable = true;
        /// <summary>
        /// Starts as the string "0" rather than null, so a binding on RunningCondition sees a value
        /// before any assignment.
        /// </summary>
        private string runningCondition = "0";
        /// <summary>
        /// Backed by colorTimeLimit, which is declared at the end of the class; like the other
        /// string properties, it accepts null without any check.
        /// </summary>
        public string ColorTimeLimit
        {
            get { return colorTimeLimit; }
            set
            {
                colorTimeLimit = value;
                RaisePropertyChanged("ColorTimeLimit");
            }
        }

        public string MajorTitle
        {
            get { return majorTitle; }
            set
            {
                majorTitle = value;
                RaisePropertyChanged("MajorTitle");
            }
        }
        private string majorTitle;
        public string MinorTitle
        {
            get { return minorTitle; }
            set
            {
                minorTitle = value;
                RaisePropertyChanged("MinorTitle");
            }
        }
        private string minorTitle;
        /// <summary>
        /// Stored as a decimal; the setter compares the new value with zero to decide whether
        /// ProcCountDisplay is switched on.
        /// </summary>
        public decimal ProcCount
        {
            get { return count; }
            set
            {
                count = value;
                // Only a positive count turns ProcCountDisplay on. A later zero or negative count
                // leaves it as it was, so hiding it again needs an explicit ProcCountDisplay =
                // false.
                if (ProcCount > 0)
                {
                    ProcCountDisplay = true;
                    RaisePropertyChanged("ProcCountDisplay");
                }
                RaisePropertyChanged("ProcCount");
            }
        }
        private decimal count;
        public string SinceTimeDisplay
        {
            get { return sinceTimeDisplay; }
            set
            {
                sinceTimeDisplay = value;
                RaisePropertyChanged("SinceTimeDisplay");
            }
        }
        private string sinceTimeDisplay;
        public string LastTimeDisplay
        {
            get { return lastTimeDisplay; }
            set
            {
                lastTimeDisplay = value;
                RaisePropertyChanged("LastTimeDisplay");
            }
        }
        private string lastTimeDisplay;
        public string ProcedureCategory
        {
            get { return procedureCategory; }
            set
            {
                procedureCategory = value;
                RaisePropertyChanged("ProcedureCategory");
            }
        }
        private string procedureCategory;
        public string ProcedureAction
        {
            get { return procedureAction; }
            set
            {
                procedureAction = value;
                RaisePropertyChanged("ProcedureAction");
            }
        }
        private string procedureAction;
        public string ProcedureComments
        {
            get { return procedureComments; }
            set
            {
                procedureComments = value;
                RaisePropertyChanged("ProcedureComments");
            }
        }
        private string procedureComments;
        public string ProcedureInfo
        {
            get { return procedureInfo; }
            set
            {
                procedureInfo = value;
                RaisePropertyChanged("ProcedureInfo");
            }
        }
        private string procedureInfo;
        public decimal MaxTime
        {
            get { return maxTime; }
            set
            {
                maxTime = value;
                RaisePropertyChanged("MaxTime");
            }
        }
        private decimal maxTime;
        public decimal TimeLimit
        {
            get { return timeLimit; }
            set
            {
                timeLimit = value;
                RaisePropertyChanged("TimeLimit");
            }
        }
        private decimal timeLimit;
        /// <summary>
        /// Assigning a time recomputes both display strings against DateTime.Now at that moment.
        /// They are not refreshed as time passes, so the owner must reassign TimeLast to update
        /// them. Assigning null leaves the previous display strings in place and raises only
        /// TimeLast.
        /// </summary>
        public DateTime? TimeLast
        {
            get { return timeLast; }
            set
            {
                timeLast = value;
                if (timeLast.HasValue)
                {
                    var elapsedTime = DateTime.Now.Subtract(timeLast.Value);
                    // An elapsed time of an hour or more shows total hours, which can exceed 24:
                    // 26 h 5 min 9 s gives "26:05:09". Shorter spans show only minutes and
                    // seconds: 4 min 30 s gives "04:30".
                    if (elapsedTime.TotalHours >= 1)
                        SinceTimeDisplay = string.Format("{0}:{1}:{2}", ((int)elapsedTime.TotalHours).ToString("00"), Convert.ToInt32(elapsedTime.Minutes).ToString("00"), Convert.ToInt32(elapsedTime.Seconds).ToString("00"));
                    else
                        SinceTimeDisplay = string.Format("{0}:{1}", Convert.ToInt32(elapsedTime.Minutes).ToString("00"), Convert.ToInt32(elapsedTime.Seconds).ToString("00"));
                    // Shows the clock time of TimeLast in 24-hour form with seconds and date
                    // dropped, so 14:07:55 gives "14:07".
                    LastTimeDisplay = string.Format("{0}:{1}", timeLast.Value.Hour.ToString("00"), timeLast.Value.Minute.ToString("00"));
                    RaisePropertyChanged("SinceTimeDisplay");
                    RaisePropertyChanged("LastTimeDisplay");
                }
                RaisePropertyChanged("TimeLast");
            }
        }
        private DateTime? timeLast;
        /// <summary>
        /// ButtonRow, ButtonColumn and ButtonType are decimals with plain notifying setters, and no
        /// range is enforced on them.
        /// </summary>
        public decimal ButtonRow
        {
            get { return buttonRow; }
            set
            {
                buttonRow = value;
                RaisePropertyChanged("ButtonRow");
            }
        }
        private decimal buttonRow;
        public decimal ButtonColumn
        {
            get { return buttonColumn; }
            set
            {
                buttonColumn = value;
                RaisePropertyChanged("ButtonColumn");
            }
        }
        private decimal buttonColumn;
        public decimal ButtonType
        {
            get { return buttonType; }
            set
            {
                buttonType = value;
                RaisePropertyChanged("ButtonType");
            }
        }
        private decimal buttonType;
        public bool ProcCountDisplay
        {
            get { return procCountDisplay; }
            set
            {
                procCountDisplay = value;
                RaisePropertyChanged("ProcCountDisplay");
            }
        }
        private bool procCountDisplay;
        public bool IsEnable
        {
            get { return isEnable; }
            set
            {
                isEnable = value;
                RaisePropertyChanged("IsEnable");
            }
        }
        /// <summary>
        /// ActionClicked, ShowHistory and History are auto-properties with no change notification,
        /// so the view does not see a replacement made after it has bound.
        /// </summary>
        public ICommand ActionClicked { get; set; }
        public string RunningCondition
        {
            get { return runningCondition; }
            set
            {
                runningCondition = value;
                RaisePropertyChanged("RunningCondition");
            }
        }
        public ICommand ShowHistory { get; set; }
        public System.Collections.Generic.IEnumerable<QuickActionHistoryButton> History { get; set; }

        private string colorTimeLimit;
    }
}
