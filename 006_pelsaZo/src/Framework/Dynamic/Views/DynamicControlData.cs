/*
 * Carries the settings for one dynamically built control: its ControlType, label and label
 * placement, table and column binding, sizes and styles as text, data source and commands, plus
 * live timer and count values. Most properties only store a value and raise no change
 * notification. A bound view refreshes only for MajorTitle, SinceTimeDisplay, LastTimeDisplay,
 * RunningCondition, ProcCountDisplay, ProcCount, MaxTime, TimeLimit, ColorTimeLimit and IsEnable,
 * which call RaisePropertyChanged on set. Setting TimeLast works out both time display strings
 * from the current clock.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace pelsaZo.Framework.Dynamic.Views {
    public class DynamicControlData : System.ComponentModel.INotifyPropertyChanged {
        /// <summary>
        /// Holds the PropertyChanged subscribers. The event's add and remove accessors route to
        /// this object and RaisePropertyChanged fires through it, so no other delegate field
        /// exists.
        /// </summary>
        private WeakEvent<PropertyChangedEventHandler, PropertyChangedEventArgs> propertyChanged = new WeakEvent<PropertyChangedEventHandler, PropertyChangedEventArgs>();
        public HorizontalAlignment ControlHorizontalAlignment { get; set; }
        public string Color { get; set; }

        public string FieldLength { get; set; }
        public string ValidationDependantFieldLength { get; set; }
        public bool IsEditable { get; set; }
        public bool IsReadOnly { get; set; }
        /// <summary>
        /// Limits are kept as raw text; nothing in this class parses or checks them against each
        /// other.
        /// </summary>
        public string MaxValue { get { return maxValue; } set { maxValue = value; } }

        public string MinValue { get { return minValue; } set { minValue = value; } }

        public string ValidationType { get; set; }

        public string VisibleCollapsedPath { get; set; }

        public string ColumnLabel { get; set; }
        public string UnitColumnLabel { get; set; }
        public string UnitColumn { get; set; }

        /// <summary>
        /// Sizes are strings, not doubles or GridLength, so any conversion happens wherever they
        /// are consumed.
        /// </summary>
        public string ControlWidth {
            get { return controlWidth; } set {
                controlWidth = value;
            }
        }

        public string VisibleValue { get; set; }
        public string CompleteControlSelectedPath {
            get { return completeControlSelectedPath; }
            set { completeControlSelectedPath = value; }
        }

        public string CompleteControlSelectedValue { get; set; }

        public string CompleteControlVisibleCollapsedPath {
            get { return completeControlVisibleCollapsedPath; }
            set { completeControlVisibleCollapsedPath = value; }
        }

        public System.Windows.Input.ICommand Command {
            get { return command; }
            set {
                command = value;
            }
        }

        /// <summary>
        /// A string rather than a bool, so a binding or converter must interpret its contents.
        /// </summary>
        public string IsCheckBoxChecked {
            get { return isCheckBoxChecked; }
            set {
                isCheckBoxChecked = value;
            }
        }

        public string IsCheckBoxEnabled {
            get { return isCheckBoxEnabled; }
            set {
                isCheckBoxEnabled = value;
            }
        }

        public string EnableDisablePath {
            get { return enableDisablePath; }
            set {
                enableDisablePath = value;
            }
        }

        public bool IsRadioButtonChecked {
            get { return isRadioButtonChecked; }
            set {
                isRadioButtonChecked = value;
            }
        }

        public string ButtonContent {
            get { return buttonContent; }
            set {
                buttonContent = value;
            }
        }

        public int Ordinal {
            get { return ordinal; }
            set {
                ordinal = value;
            }
        }

        public string ControlHeight {
            get { return controlHeight; }
            set {
                controlHeight = value;
            }
        }

        public string ControlStyle {
            get { return controlStyle; }
            set {
                controlStyle = value;
            }
        }

        /// <summary>
        /// Backed by the field buttonStyle; the names differ but they hold the same value.
        /// </summary>
        public string ButtonLabelStyle {
            get { return buttonStyle; }
            set {
                buttonStyle = value;
            }
        }

        public string ColumnName {
            get { return columnName; }
            set {
                columnName = value;
            }
        }

        public string TableName {
            get { return tableName; }
            set {
                tableName = value;
            }
        }

        public LabelType LabelType {
            get { return labelType; }
            set {
                labelType = value;
            }
        }

        public string TextBlockText {
            get { return textBlockText; }
            set {
                textBlockText = value;
            }
        }

        public string Label {
            get { return label; }
            set {
                label = value;
            }
        }

        /// <summary>
        /// The raw integer behind LabelLocation.
        /// </summary>
        public int InternalLabelLocation {
            get { return internalLabelLocation; }
            set {
                internalLabelLocation = value;
            }
        }

        /// <summary>
        /// Casts the stored integer without checking it: 0 gives Top, 1 Bottom, 2 Left, 3 Right. A
        /// value such as 7 still casts and yields a LabelLocation that matches no named member.
        /// </summary>
        public LabelLocation LabelLocation => (LabelLocation)internalLabelLocation;

        /// <summary>
        /// Backed by the field named type.
        /// </summary>
        public ControlType DynamicControlDataType {
            get { return type; }
            set {
                type = value;
            }
        }

        public string DataSourcePath {
            get { return dataSourcePath; }
            set {
                dataSourcePath = value;
            }
        }

        public object DataSource {
            get { return dataSource; }
            set { dataSource = value; }
        }

        public string Lookup {
            get { return lookup; }
            set {
                lookup = value;
            }
        }

        public string UnitColumnDataSourcePath { get; set; }
        public string UnitTypeColumnDataSourcePath { get; set; }
        public string UnitTypeLookup { get; set; }
        public string MultipleTextBoxTextColumn { get; set; }
        public string LabelTextBinding { get; set; }
        public string CheckBoxContent { get; set; }
        public string PopupDisplayName { get; set; }
        public string VisibleCollapsedPropertyPath { get; set; }

        public string HighlightPropertyPath { get; set; }
        public string ValidationDependantPropertyPath { get; set; }

        public string SectionVisibilityPath { get; set; }

        public bool IsUserEntryAllowedForMultiselectTextbox { get; set; }

        public string IsPertinentNegative { get; set; }

        public bool CustomType { get; set; }

        public string EMSProcedure { get; set; }

        public string DefaultValue { get; set; }

        public System.Windows.Input.ICommand ActionClicked { get; set; }
        public System.Windows.Input.ICommand ShowHistory { get; set; }

        public string CategoryID { get; set; }
        public string ProcedureCategory { get; set; }
        public string ProcedureAction { get; set; }
        public string QuickActionID { get; set; }

        /// <summary>
        /// A private auto-property used as the backing store, so MajorTitle can raise a
        /// notification that the plain storage does not.
        /// </summary>
        private string majorTitle { get; set; }
        public string MajorTitle {
            get { return majorTitle; }
            set { majorTitle = value; RaisePropertyChanged("MajorTitle"); }
        }
        public string MinorTitle { get; set; }

        private string label;
        private int internalLabelLocation;
        private ControlType type;
        private string dataSourcePath;
        private string lookup;
        private string textBlockText;
        private LabelType labelType;
        private string tableName;
        private string columnName;
        private string buttonStyle;
        private string controlStyle;
        private string controlHeight;
        private int ordinal;
        private string buttonContent;
        private bool isRadioButtonChecked;
        private string enableDisablePath;
        private System.Windows.Input.ICommand command;
        private string completeControlVisibleCollapsedPath;
        private string completeControlSelectedPath;
        private string controlWidth;
        private string isCheckBoxChecked;
        private string isCheckBoxEnabled;
        private string maxValue;
        private string minValue;
        private object dataSource;

// Events
        public event PropertyChangedEventHandler PropertyChanged {
            add {
                propertyChanged.Add(value);
            }
            remove {
                propertyChanged.Remove(value);
            }
        }

        private System.DateTime? timeLast;
        /// <summary>
        /// Setting a time recomputes SinceTimeDisplay and LastTimeDisplay once, using local
        /// DateTime.Now. Nothing here refreshes them as time passes. Setting null stores null and
        /// leaves both strings as they were.
        /// </summary>
        public System.DateTime? TimeLast {
            get { return timeLast; }
            set {
                timeLast = value;
                if (timeLast != null) {
                    System.TimeSpan Diff = System.DateTime.Now.Subtract(timeLast.Value);
                    // One hour or more gives H:MM:SS with hours taken from TotalHours, so hours do
                    // not wrap at 24. For example, 1 h 5 min 9 s ago gives 01:05:09 and 25 h 0 min
                    // 3 s gives 25:00:03. Minutes and Seconds are the span's components, 0 to 59.
                    if (Diff.TotalHours >= 1) {
                        this.SinceTimeDisplay =
                            string.Format("{0}:{1}:{2}",
                            Convert.ToInt32(Math.Floor(Diff.TotalHours)).ToString("00"),
                            Convert.ToInt32(Diff.Minutes).ToString("00"),
                            Convert.ToInt32(Diff.Seconds).ToString("00"));
                    }
                    else {
                        // Under an hour gives MM:SS, so 42 min 7 s becomes 42:07. A time later
                        // than now gives a negative span, which lands here with negative
                        // components.
                        this.SinceTimeDisplay =
                            string.Format("{0}:{1}",
                            Convert.ToInt32(Diff.Minutes).ToString("00"),
                            Convert.ToInt32(Diff.Seconds).ToString("00"));
                    }

                    // The clock time of the moment itself in 24-hour form, for example 14:03.
                    this.LastTimeDisplay = string.Format("{0}:{1}",
                        timeLast.Value.Hour.ToString("00"),
                        timeLast.Value.Minute.ToString("00"));
                }
            }
        }
        private string sinceTimeDisplay;
        public string SinceTimeDisplay {
            get { return sinceTimeDisplay; }
            set { sinceTimeDisplay = value; RaisePropertyChanged("SinceTimeDisplay"); }
        }

        private string lastTimeDisplay;
        public string LastTimeDisplay {
            get { return lastTimeDisplay; }
            set { lastTimeDisplay = value; RaisePropertyChanged("LastTimeDisplay"); }
        }

        /// <summary>
        /// Starts as "0" rather than null, so bindings see a value before the first set.
        /// </summary>
        private string runningCondition = "0";
        public string RunningCondition { get { return runningCondition; } set { runningCondition = value; RaisePropertyChanged("RunningCondition"); } }

        private bool procCountDisplay;
        public bool ProcCountDisplay { get { return procCountDisplay; } set { procCountDisplay = value; RaisePropertyChanged("ProcCountDisplay"); } }

        private decimal count;
        /// <summary>
        /// A positive count switches ProcCountDisplay on. A zero or negative count never switches
        /// it off, so it stays true once any positive count has been set.
        /// </summary>
        public decimal ProcCount {
            get { return count; }
            set {
                count = value;
                if (ProcCount > 0) {
                    ProcCountDisplay = true; RaisePropertyChanged("ProcCountDisplay");
                }
                RaisePropertyChanged("ProcCount");
            }
        }
        private decimal maxTime;
        public decimal MaxTime { get { return maxTime; } set { maxTime = value; RaisePropertyChanged("MaxTime"); } }

        private decimal timeLimit;
        public decimal TimeLimit { get { return timeLimit; } set { timeLimit = value; RaisePropertyChanged("TimeLimit"); } }

        private string colorTimeLimit;
        public string ColorTimeLimit { get { return colorTimeLimit; } set { colorTimeLimit = value; RaisePropertyChanged("ColorTimeLimit"); } }

        /// <summary>
        /// Enabled by default until a caller sets it false.
        /// </summary>
        private bool isEnable = true;
        public bool IsEnable { get { return isEnable; } set { isEnable = value; RaisePropertyChanged("IsEnable"); } }

        public string ShowHistoryDetails { get; set; }

// Methods
        protected void RaisePropertyChanged(string propertyName) {
            this.propertyChanged.Raise(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
