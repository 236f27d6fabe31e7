/*
 * Holds the bindable state of a view reached through ITimesView: dozens of boolean flags, two
 * mileage decimals, four custom time strings, lookup and table lists, and save, cancel and close
 * commands. Many flags come in pairs, a plain flag such as IsStaging and a matching
 * IsBackgroundColor flag, but no code links the two, so outside code sets each one separately.
 * Every instance property setter except the commands stores its value and passes its exact name to
 * RaisePropertyChanged. Three static values sit beside this per-instance state and are shared by
 * all instances with no notification.
 */
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Application.ViewModels
{
    using System.Windows.Input;
    using pelsaZo.Common;
    using pelsaZo.Framework;

    /// <summary>
    /// The view passed to the constructor goes only to the base constructor; this class keeps no
    /// field of its own for it.
    /// </summary>
    public class TimesViewModel : BaseViewModel<ITimesView>
    {
        /// <summary>
        /// The two command fields, and the CloseCommand auto-property, stay null until outside code
        /// assigns them; no command is built here.
        /// </summary>
        private ICommand saveCommand;
        private ICommand cancelCommand;
        private bool isEnrouteVisible;
        private bool isAtSceneVisible;
        private bool isAtReceivingVisible;
        private bool isInQuartersVisible;
        /// <summary>
        /// Both flags are declared on one line and start false, just as loadMiles and totalMiles on
        /// the next line start at 0.
        /// </summary>
        private bool isLoadMiles, isTotalMiles;
        private decimal loadMiles, totalMiles;
        private string customTime1;
        private string customTime2;
        private string customTime3;
        private string customTime4;
        /// <summary>
        /// This field and the fields isEnabledNameTextBox, isPRNegativeEnabled, isStaging,
        /// isEnroute, isAtScene, isDepartReferring and isAtReceiving start true, so their
        /// properties read true on a new instance before anything is assigned; every other instance
        /// bool field here starts false.
        /// </summary>
        private bool isEnabledOnsetTime = true;
        /// <summary>
        /// The underscore name differs from the other fields; its property is IsPRNEGATIVEApplied,
        /// and a separate flag, isPRNegativeEnabled, backs IsPRNegativeEnabled.
        /// </summary>
        private bool _isPrnegativeApplied;
        private bool isOnsetApproxCheck;
        private bool isInjury;
        private bool isBackgroundColorInjury;
        private bool isBackgroundColorAtpt;
        private bool isBackgroundColorLvpt;
        private bool isBackgroundColorTxCare;
        private bool isBackgroundColorFresp;
        private bool isBackgroundColorInqtrs;
        private bool isTransScene;
        private bool isBackgroundColorTransScene;
        private bool isBackgroundColorStaging;
        private bool isBackgroundColorEnroute;
        private bool isBackgroundColorAtScene;
        private bool isBackgroundColorDepartReferring;
        private bool isBackgroundColorAtReceiving;
        private bool isReceived;
        private bool isBackgroundColorReceived;
        private bool isStandBy;
        private bool isBackgroundColorStandBy;
        private bool isCancelled;
        private bool isBackgroundColorCancelled;
        private bool isNotified;
        private bool isBackgroundColorNotified;
        private bool isAcknowledged;
        /// <summary>
        /// isAtLandingVisible sits among the Acknowledged fields but has no background-colour
        /// partner; it belongs to IsAtLandingVisible alone.
        /// </summary>
        private bool isAtLandingVisible;
        private bool isBackgroundColorAcknowledged;
        private bool isCallCompleted;
        private bool isBackgroundColorCallCompleted;
        private bool isCustomTime1;
        private bool isBackgroundColorCustomTime1;
        private bool isCustomTime2;
        private bool isBackgroundColorCustomTime2;
        private bool isCustomTime3;
        private bool isBackgroundColorCustomTime3;
        private bool isCustomTime4;
        private bool isBackgroundColorCustomTime4;
        private bool isEnabledNameTextBox = true;
        private bool isPRNegativeEnabled = true;
        private bool isStaging = true;
        private bool isEnroute = true;
        private bool isAtScene = true;
        private bool isDepartReferring = true;

        /// <summary>
        /// isAtReceiving starts true like the four fields above it; the five fields after it start
        /// false.
        /// </summary>
        private bool isAtReceiving = true;
        private bool isAtPatient;
        private bool isWithoutPatient;
        private bool isTransferCare;
        private bool isFirstResponder;
        private bool isQuarters;

        /// <summary>
        /// These three statics have one copy shared by every TimesViewModel instance. A value
        /// assigned through any instance or through the class is what all instances then read.
        /// Until assigned, the two decimals are 0 and the bool is false.
        /// </summary>
        private static decimal isRangePast;
        private static decimal isRangeFuture;
        private static bool isTimesWindowChecked;
        /// <summary>
        /// Each instance builds its own LookupDynamicList and TableDynamicList here, so two view
        /// models never share these lists.
        /// </summary>
        public TimesViewModel(ITimesView timesView) : base(timesView)
        {
            this.Lookups = new LookupDynamicList();
            this.Tables = new TableDynamicList();
         }

        /// <summary>
        /// The private setters are used only by the constructor, so outside code can change the
        /// contents of these lists but cannot swap the objects; that is why neither property raises
        /// a notification.
        /// </summary>
        public LookupDynamicList Lookups { get; private set; }
        public TableDynamicList Tables { get; private set; }

        /// <summary>
        /// The property name and notification string use upper-case "PRNEGATIVE", while the next
        /// property uses "PRNegative"; the two are distinct flags with separate fields.
        /// </summary>
        public bool IsPRNEGATIVEApplied
        {
            get { return _isPrnegativeApplied; }
            set
            {
                _isPrnegativeApplied = value;
                RaisePropertyChanged("IsPRNEGATIVEApplied");
            }
        }

        public bool IsPRNegativeEnabled
        {
            get { return isPRNegativeEnabled; }
            set
            {
                isPRNegativeEnabled = value;
                RaisePropertyChanged("IsPRNegativeEnabled");
            }
        }

        /// <summary>
        /// This flag and IsOnsetTimeEnabled are independent; setting one does not change the other.
        /// </summary>
        public bool IsOnsetApproxCheck
        {
            get { return isOnsetApproxCheck; }
            set
            {
                isOnsetApproxCheck = value;
                RaisePropertyChanged("IsOnsetApproxCheck");
            }
        }

        /// <summary>
        /// The property name differs from its field, isEnabledOnsetTime; the notification string
        /// follows the property name. The property reads true on a new instance because of the
        /// field initializer.
        /// </summary>
        public bool IsOnsetTimeEnabled
        {
            get { return isEnabledOnsetTime; }
            set
            {
                isEnabledOnsetTime = value;
                RaisePropertyChanged("IsOnsetTimeEnabled");
            }
        }

        /// <summary>
        /// Starts true from its field initializer; nothing here changes it except this setter.
        /// </summary>
        public bool IsEnabledNameTextBox
        {
            get { return isEnabledNameTextBox; }
            set
            {
                isEnabledNameTextBox = value;
                RaisePropertyChanged("IsEnabledNameTextBox");
            }
        }

        /// <summary>
        /// The setter stores the command with no RaisePropertyChanged call, so a command swapped
        /// after the view has read it is reported to no one; CancelCommand and CloseCommand behave
        /// the same way.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return saveCommand;
            }
            set
            {   
                saveCommand = value;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return cancelCommand;
            }
            set
            {  
                cancelCommand = value;
            }
        }
        /// <summary>
        /// The four Visible flags (Enroute, AtScene, AtReceiving, InQuarters) start false and are
        /// not tied to IsEnroute, IsAtScene or IsAtReceiving, which start true.
        /// </summary>
        public bool IsEnrouteVisible
        {
            get { return isEnrouteVisible; }
            set
            {
                isEnrouteVisible = value;
                RaisePropertyChanged("IsEnrouteVisible");
            }
        }
        /// <summary>
        /// CloseCommand has no backing field and no notification, unlike the two commands above.
        /// </summary>
        public ICommand CloseCommand
        {
            get;
            set;
        }

        public bool IsAtSceneVisible
        {
            get { return isAtSceneVisible; }
            set
            {
                isAtSceneVisible = value;
                RaisePropertyChanged("IsAtSceneVisible");
            }
        }
        public bool IsAtReceivingVisible
        {
            get { return isAtReceivingVisible; }
            set
            {
                isAtReceivingVisible = value;
                RaisePropertyChanged("IsAtReceivingVisible");
            }
        }
        public bool IsInQuartersVisible
        {
            get { return isInQuartersVisible; }
            set
            {
                isInQuartersVisible = value;
                RaisePropertyChanged("IsInQuartersVisible");
            }
        }
        /// <summary>
        /// IsLoadMiles does not gate or clear LoadMiles: setting it false leaves the decimal as it
        /// was, and the same holds for IsTotalMiles and TotalMiles.
        /// </summary>
        public bool IsLoadMiles
        {
            get { return isLoadMiles; }
            set
            {
                isLoadMiles = value;
                RaisePropertyChanged("IsLoadMiles");
            }
        }
        public bool IsInjury
        {
            get { return isInjury; }
            set
            {
                isInjury = value;
                RaisePropertyChanged("IsInjury");
            }
        }

        /// <summary>
        /// Each IsBackgroundColor property is a separate bool from its plain partner; setting
        /// IsInjury true leaves IsBackgroundColorInjury false until it is set too.
        /// </summary>
        public bool IsBackgroundColorInjury
        {
            get { return isBackgroundColorInjury; }
            set
            {
                isBackgroundColorInjury = value;
                RaisePropertyChanged("IsBackgroundColorInjury");
            }
        }
        /// <summary>
        /// The lower-case suffix appears in both the property name and the notification string; the
        /// two must stay identical, as with lvpt, fresp and inqtrs below.
        /// </summary>
        public bool IsBackgroundColoratpt
        {
            get { return isBackgroundColorAtpt; }
            set
            {
                isBackgroundColorAtpt = value;
                RaisePropertyChanged("IsBackgroundColoratpt");
            }
        }
        public bool IsBackgroundColorlvpt
        {
            get { return isBackgroundColorLvpt; }
            set
            {
                isBackgroundColorLvpt = value;
                RaisePropertyChanged("IsBackgroundColorlvpt");
            }
        }
        /// <summary>
        /// The name mixes "TXCare" while its field is isBackgroundColorTxCare; only the property
        /// spelling is passed to RaisePropertyChanged.
        /// </summary>
        public bool IsBackgroundColorTXCare
        {
            get { return isBackgroundColorTxCare; }
            set
            {
                isBackgroundColorTxCare = value;
                RaisePropertyChanged("IsBackgroundColorTXCare");
            }
        }
        public bool IsBackgroundColorfresp
        {
            get { return isBackgroundColorFresp; }
            set
            {
                isBackgroundColorFresp = value;
                RaisePropertyChanged("IsBackgroundColorfresp");
            }
        }
        public bool IsBackgroundColorinqtrs
        {
            get { return isBackgroundColorInqtrs; }
            set
            {
                isBackgroundColorInqtrs = value;
                RaisePropertyChanged("IsBackgroundColorinqtrs");
            }
        }

        /// <summary>
        /// IsTransScene starts false, unlike IsStaging, IsEnroute and IsAtScene, which start true.
        /// </summary>
        public bool IsTransScene
        {
            get { return isTransScene; }
            set
            {
                isTransScene = value;
                RaisePropertyChanged("IsTransScene");
            }
        }

        public bool IsBackgroundColorTransScene
        {
            get { return isBackgroundColorTransScene; }
            set
            {
                isBackgroundColorTransScene = value;
                RaisePropertyChanged("IsBackgroundColorTransScene");
            }
        }
        /// <summary>
        /// Reads true on a new instance because isStaging is initialized true; its
        /// background-colour partner starts false.
        /// </summary>
        public bool IsStaging
        {
            get { return isStaging; }
            set
            {
                isStaging = value;
                RaisePropertyChanged("IsStaging");
            }
        }
        public bool IsBackgroundColorStaging
        {
            get { return isBackgroundColorStaging; }
            set
            {
                isBackgroundColorStaging = value;
                RaisePropertyChanged("IsBackgroundColorStaging");
            }
        }
        public bool IsEnroute
        {
            get { return isEnroute; }
            set
            {
                isEnroute = value;
                RaisePropertyChanged("IsEnroute");
            }
        }
        public bool IsBackgroundColorEnroute
        {
            get { return isBackgroundColorEnroute; }
            set
            {
                isBackgroundColorEnroute = value;
                RaisePropertyChanged("IsBackgroundColorEnroute");
            }
        }

        /// <summary>
        /// The setter stores any value; it does not clear IsBackgroundColorAtScene or touch
        /// IsAtSceneVisible.
        /// </summary>
        public bool IsAtScene
        {
            get { return isAtScene; }
            set
            {
                isAtScene = value;
                RaisePropertyChanged("IsAtScene");
            }
        }
        public bool IsBackgroundColorAtScene
        {
            get { return isBackgroundColorAtScene; }
            set
            {
                isBackgroundColorAtScene = value;
                RaisePropertyChanged("IsBackgroundColorAtScene");
            }
        }
        public bool IsDepartReferring
        {
            get { return isDepartReferring; }
            set
            {
                isDepartReferring = value;
                RaisePropertyChanged("IsDepartReferring");
            }
        }
        public bool IsBackgroundColorDepartReferring
        {
            get { return isBackgroundColorDepartReferring; }
            set
            {
                isBackgroundColorDepartReferring = value;
                RaisePropertyChanged("IsBackgroundColorDepartReferring");
            }
        }

        /// <summary>
        /// Starts true by initializer, as does IsDepartReferring just above.
        /// </summary>
        public bool IsAtReceiving
        {
            get { return isAtReceiving; }
            set
            {
                isAtReceiving = value;
                RaisePropertyChanged("IsAtReceiving");
            }
        }
        public bool IsBackgroundColorAtReceiving
        {
            get { return isBackgroundColorAtReceiving; }
            set
            {
                isBackgroundColorAtReceiving = value;
                RaisePropertyChanged("IsBackgroundColorAtReceiving");
            }
        }
        /// <summary>
        /// From IsReceived down through IsCallCompleted, each flag and its background-colour
        /// partner start false.
        /// </summary>
        public bool IsReceived
        {
            get { return isReceived; }
            set
            {
                isReceived = value;
                RaisePropertyChanged("IsReceived");
            }
        }
        public bool IsBackgroundColorReceived
        {
            get { return isBackgroundColorReceived; }
            set
            {
                isBackgroundColorReceived = value;
                RaisePropertyChanged("IsBackgroundColorReceived");
            }
        }
        public bool IsStandBy
        {
            get { return isStandBy; }
            set
            {
                isStandBy = value;
                RaisePropertyChanged("IsStandBy");
            }
        }
        public bool IsBackgroundColorStandBy
        {
            get { return isBackgroundColorStandBy; }
            set
            {
                isBackgroundColorStandBy = value;
                RaisePropertyChanged("IsBackgroundColorStandBy");
            }
        }
        public bool IsCancelled
        {
            get { return isCancelled; }
            set
            {
                isCancelled = value;
                RaisePropertyChanged("IsCancelled");
            }
        }
        public bool IsBackgroundColorCancelled
        {
            get { return isBackgroundColorCancelled; }
            set
            {
                isBackgroundColorCancelled = value;
                RaisePropertyChanged("IsBackgroundColorCancelled");
            }
        }
        public bool IsNotified
        {
            get { return isNotified; }
            set
            {
                isNotified = value;
                RaisePropertyChanged("IsNotified");
            }
        }
        public bool IsBackgroundColorNotified
        {
            get { return isBackgroundColorNotified; }
            set
            {
                isBackgroundColorNotified = value;
                RaisePropertyChanged("IsBackgroundColorNotified");
            }
        }

        public bool IsAcknowledged
        {
            get { return isAcknowledged; }
            set
            {
                isAcknowledged = value;
                RaisePropertyChanged("IsAcknowledged");
            }
        }

        /// <summary>
        /// This flag sits between IsAcknowledged and IsBackgroundColorAcknowledged in the file but
        /// is unrelated to either in code.
        /// </summary>
        public bool IsAtLandingVisible
        {
            get { return isAtLandingVisible; }
            set
            {
                isAtLandingVisible = value;
                RaisePropertyChanged("IsAtLandingVisible");
            }
        }

        public bool IsBackgroundColorAcknowledged
        {
            get { return isBackgroundColorAcknowledged; }
            set
            {
                isBackgroundColorAcknowledged = value;
                RaisePropertyChanged("IsBackgroundColorAcknowledged");
            }
        }
         
        public bool IsCallCompleted
        {
            get { return isCallCompleted; }
            set
            {
                isCallCompleted = value;
                RaisePropertyChanged("IsCallCompleted");
            }
        }
      
        public bool IsBackgroundColorCallCompleted
        {
            get { return isBackgroundColorCallCompleted; }
            set
            {
                isBackgroundColorCallCompleted = value;
                RaisePropertyChanged("IsBackgroundColorCallCompleted");
            }
        }

        /// <summary>
        /// IsCustomTime1 does not depend on the CustomTime1 string: a false flag leaves the string
        /// intact, and an empty string leaves the flag as it is; the same holds for slots 2 to 4.
        /// </summary>
        public bool IsCustomTime1
        {
            get { return isCustomTime1; }
            set
            {
                isCustomTime1 = value;
                RaisePropertyChanged("IsCustomTime1");
            }
        }
        public bool IsBackgroundColorCustomTime1
        {
            get { return isBackgroundColorCustomTime1; }
            set
            {
                isBackgroundColorCustomTime1 = value;
                RaisePropertyChanged("IsBackgroundColorCustomTime1");
            }
        }
        public bool IsCustomTime2
        {
            get { return isCustomTime2; }
            set
            {
                isCustomTime2 = value;
                RaisePropertyChanged("IsCustomTime2");
            }
        }
        public bool IsBackgroundColorCustomTime2
        {
            get { return isBackgroundColorCustomTime2; }
            set
            {
                isBackgroundColorCustomTime2 = value;
                RaisePropertyChanged("IsBackgroundColorCustomTime2");
            }
        }

        public bool IsCustomTime3
        {
            get { return isCustomTime3; }
            set
            {
                isCustomTime3 = value;
                RaisePropertyChanged("IsCustomTime3");
            }
        }
        public bool IsBackgroundColorCustomTime3
        {
            get { return isBackgroundColorCustomTime3; }
            set
            {
                isBackgroundColorCustomTime3 = value;
                RaisePropertyChanged("IsBackgroundColorCustomTime3");
            }
        }
        public bool IsCustomTime4
        {
            get { return isCustomTime4; }
            set
            {
                isCustomTime4 = value;
                RaisePropertyChanged("IsCustomTime4");
            }
        }
        public bool IsBackgroundColorCustomTime4
        {
            get { return isBackgroundColorCustomTime4; }
            set
            {
                isBackgroundColorCustomTime4 = value;
                RaisePropertyChanged("IsBackgroundColorCustomTime4");
            }
        }
        /// <summary>
        /// IsAtPatient, IsWithoutPatient, IsTransferCare, IsFirstResponder and IsQuarters start
        /// false and are not tied to the lower-case background flags above.
        /// </summary>
        public bool IsAtPatient
        {
            get { return isAtPatient; }
            set
            {
                isAtPatient = value;
                RaisePropertyChanged("IsAtPatient");
            }
        }
        public bool IsWithoutPatient
        {
            get { return isWithoutPatient; }
            set
            {
                isWithoutPatient = value;
                RaisePropertyChanged("IsWithoutPatient");
            }
        }
        public bool IsTransferCare
        {
            get { return isTransferCare; }
            set
            {
                isTransferCare = value;
                RaisePropertyChanged("IsTransferCare");
            }
        }
        public bool IsFirstResponder
        {
            get { return isFirstResponder; }
            set
            {
                isFirstResponder = value;
                RaisePropertyChanged("IsFirstResponder");
            }
        }
        public bool IsQuarters
        {
            get { return isQuarters; }
            set
            {
                isQuarters = value;
                RaisePropertyChanged("IsQuarters");
            }
        }
        public bool IsTotalMiles
        {
            get { return isTotalMiles; }
            set
            {
                isTotalMiles = value;
                RaisePropertyChanged("IsTotalMiles");
            }
        }
        /// <summary>
        /// The setter has no range check: a negative value or a fraction such as 12.5 is stored
        /// exactly as given, since decimal keeps the digits without binary rounding.
        /// </summary>
        public decimal LoadMiles
        {
            get { return loadMiles; }
            set
            {
                loadMiles = value;
                RaisePropertyChanged("LoadMiles");
            }
        }
        /// <summary>
        /// No code keeps TotalMiles at or above LoadMiles; each is stored on its own.
        /// </summary>
        public decimal TotalMiles
        {
            get { return totalMiles; }
            set
            {
                totalMiles = value;
                RaisePropertyChanged("TotalMiles");
            }
        }

        /// <summary>
        /// The setter accepts null or any text and does not parse it as a time; the string is
        /// returned exactly as stored.
        /// </summary>
        public string CustomTime1
        {
            get { return customTime1; }
            set
            {
                customTime1 = value;
                RaisePropertyChanged("CustomTime1");
            }
        }
        public string CustomTime2
        {
            get { return customTime2; }
            set
            {
                customTime2 = value;
                RaisePropertyChanged("CustomTime2");
            }
        }
        public string CustomTime3
        {
            get { return customTime3; }
            set
            {
                customTime3 = value;
                RaisePropertyChanged("CustomTime3");
            }
        }
        public string CustomTime4
        {
            get { return customTime4; }
            set
            {
                customTime4 = value;
                RaisePropertyChanged("CustomTime4");
            }
        }
        /// <summary>
        /// Static, so there is no instance to raise a notification from; a new value shows up on
        /// later reads from any instance, but nothing signals the change.
        /// </summary>
        public static decimal IsRangePast
        {
            get { return isRangePast; }
            set { isRangePast = value; }
        }
        /// <summary>
        /// Shares the same storage rules as IsRangePast: one process-wide decimal, 0 until set, no
        /// range check.
        /// </summary>
        public static decimal IsRangeFuture
        {
            get { return isRangeFuture; }
            set { isRangeFuture = value; }
        }
        /// <summary>
        /// A process-wide bool, false until set; a value set through one instance is what every
        /// other instance reads.
        /// </summary>
        public static bool IsTimesWindowChecked
        {
            get { return isTimesWindowChecked; }
            set { isTimesWindowChecked = value; }
        }
    }
}
