/*
 * Holds the bindable state of the home screen: user and display name, open charts, network status,
 * status-light flags, night mode, and the view models for each sub-screen with the command that
 * selects it. Most data setters store the value and then raise a change notification under the
 * property's own name, so bound controls refresh. Command properties, AskUserExit, IsClickLogout
 * and UpdateDeviceStatus store the value without any notification. When the screen closes, every
 * chart view model registered in the shared context is closed first, and then the close is
 * allowed.
 */
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    public class HomeViewModel : ViewModel<IHomeView>
    {
        private string displayName;
        private string niteModeImagePath;
        private UnitSettingsViewModel unitSettingsView;
        private DispatchViewModel dispatchView;
        private PatientRecordsViewModel patientRecordsView;
        private DocumentViewModel documentView;
        private SupportViewModel supportView;
        private AdminViewModel adminView;
        private object currentView;
        private User currentUser;
        /// <summary>
        /// Starts true, so IsCrewEmpty reads true until a setter runs.
        /// </summary>
        private bool isCrewEmpty = true;
        private bool isNewChartEnabled;
        /// <summary>
        /// Starts true, so IsEnable reads true before anything assigns it.
        /// </summary>
        private bool isEnable = true;
        ObservableCollection<Chart> charts;
        private NetworkStatus networkStatus;
        private bool isCADEnabled;
        private ICommand unitSettingsCommand;
        private ICommand dispatchCommand;
        private ICommand patientRecordCommand;
        private ICommand docsCommand;
        private ICommand supportCommand;
        private ICommand adminCommand;
        private ICommand selectChartCommand;
        private ICommand newChartCommand;
        private ICommand niteModeCommand;
        private ICommand logoutCommand;
        private Boolean isShowYellow;
        private Boolean isShowRed;
        private Boolean isShowGreen;
        /// <summary>
        /// Callback shape with no arguments and no result; UpdateDeviceStatus holds one of these.
        /// </summary>
        public delegate void OnUpdateDeviceStatus();
        private bool niteModeActive;
        private bool isUpdateCodeTable;
        private bool askUserExit;


        /// <summary>
        /// Only hands the view to the base class. Commands, sub-screen view models and Charts stay
        /// null until assigned from outside.
        /// </summary>
        public HomeViewModel(IHomeView view) : base(view)
        {

        }

        public bool IsCrewEmpty
        {
            get { return isCrewEmpty; }
            set
            {
                isCrewEmpty = value;
                RaisePropertyChanged("IsCrewEmpty");
            }
        }

        /// <summary>
        /// The yellow, red and green flags are independent fields, so setting one to true does not
        /// clear the other two.
        /// </summary>
        public bool IsShowYellow
        {
            get
            {
                return isShowYellow;
            }
            set
            {
                isShowYellow = value;
                RaisePropertyChanged("IsShowYellow");
            }
        }

        public bool IsShowRed
        {
            get
            {
                return isShowRed;
            }
            set
            {
                isShowRed = value;
                RaisePropertyChanged("IsShowRed");
            }
        }

        public bool IsShowGreen
        {
            get
            {
                return isShowGreen;
            }
            set
            {
                isShowGreen = value;
                RaisePropertyChanged("IsShowGreen");
            }
        }
        public string DisplayName
        {
            get { return displayName; }
            set
            {
                displayName = value;
                RaisePropertyChanged("DisplayName");
            }
        }

        public UnitSettingsViewModel UnitSettingsView
        {
            get { return unitSettingsView; }
            set
            {
                unitSettingsView = value;
                RaisePropertyChanged("UnitSettingsView");
            }
        }

        public DispatchViewModel DispatchView
        {
            get { return dispatchView; }
            set
            {
                dispatchView = value;
                RaisePropertyChanged("DispatchView");
            }
        }

        public PatientRecordsViewModel PatientRecordsView
        {
            get { return patientRecordsView; }
            set
            {
                patientRecordsView = value;
                RaisePropertyChanged("PatientRecordsView");
            }
        }

        public DocumentViewModel DocumentView
        {
            get { return documentView; }
            set
            {
                documentView = value;
                RaisePropertyChanged("DocumentView");
            }
        }

        public SupportViewModel SupportView
        {
            get { return supportView; }
            set
            {
                supportView = value;
                RaisePropertyChanged("SupportView");
            }
        }

        public AdminViewModel AdminView
        {
            get { return adminView; }
            set
            {
                adminView = value;
                RaisePropertyChanged("AdminView");
            }
        }

        /// <summary>
        /// Typed as object so that any of the sub-screen view models above can be placed here as
        /// the shown screen.
        /// </summary>
        public object CurrentView
        {
            get { return currentView; }
            set
            {
                currentView = value;
                RaisePropertyChanged("CurrentView");
            }
        }

        public User CurrentUser
        {
            get { return currentUser; }
            set
            {
                currentUser = value;
                RaisePropertyChanged("CurrentUser");
            }
        }

        /// <summary>
        /// Assigning a new collection raises "Charts". Adding or removing items inside the same
        /// collection is reported by ObservableCollection's own change events instead.
        /// </summary>
        public ObservableCollection<Chart> Charts
        {
            get
            {
                return charts;
            }
            set
            {
                charts = value;
                RaisePropertyChanged("Charts");
            }
        }

        public NetworkStatus NetworkStatus
        {
            get { return networkStatus; }

            set
            {
                networkStatus = value;
                RaisePropertyChanged("NetworkStatus");
            }
        }

        public bool IsCADEnabled
        {
            get { return isCADEnabled; }
            set
            {
                isCADEnabled = value;
                RaisePropertyChanged("IsCADEnabled");
            }
        }

        /// <summary>
        /// This setter and the other command setters below raise no notification. A binding that
        /// read the property before a command was assigned is not told of the new value.
        /// </summary>
        public ICommand UnitSettingsCommand
        {
            get { return unitSettingsCommand; }
            set
            {
                unitSettingsCommand = value;
            }
        }
        public ICommand DispatchCommand
        {
            get { return dispatchCommand; }
            set
            {
                dispatchCommand = value;
            }
        }
        public ICommand PatientRecordCommand
        {
            get { return patientRecordCommand; }
            set
            {
                patientRecordCommand = value;
            }
        }
        public ICommand DocsCommand
        {
            get { return docsCommand; }
            set
            {
                docsCommand = value;
            }
        }
        public ICommand SupportCommand
        {
            get { return supportCommand; }
            set
            {
                supportCommand = value;
            }
        }
        public ICommand AdminCommand
        {
            get { return adminCommand; }
            set
            {
                adminCommand = value;
            }
        }
        public ICommand SelectChartCommand
        {
            get { return selectChartCommand; }
            set
            {
                selectChartCommand = value;
            }
        }

        public bool IsNewChartEnabled
        {
            get
            {
                return isNewChartEnabled;
            }
            set
            {
                isNewChartEnabled = value;
                RaisePropertyChanged("IsNewChartEnabled");
            }
        }
        public ICommand NewChartCommand
        {
            get { return newChartCommand; }
            set
            {
                newChartCommand = value;
            }
        }

        public ICommand NiteModeCommand
        {
            get { return niteModeCommand; }
            set
            {
                niteModeCommand = value;
            }
        }

        public ICommand LogoutCommand
        {
            get { return logoutCommand; }
            set
            {
                logoutCommand = value;
            }
        }



        /// <summary>
        /// Auto-property with no backing field and no notification, unlike the data properties.
        /// </summary>
        public ICommand CloseCommand { get; set; }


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
        /// Plain flag with no notification; only code that reads it directly sees changes.
        /// </summary>
        public bool IsClickLogout { get; set; }

        public bool NiteModeActive
        {
            get
            {
                return niteModeActive;
            }
            set
            {
                niteModeActive = value;
                RaisePropertyChanged("NiteModeActive");
            }
        }

        public string NiteModeImagePath
        {
            get
            {
                return niteModeImagePath;
            }
            set
            {
                niteModeImagePath = value;
                RaisePropertyChanged("NiteModeImagePath");
            }
        }
        /// <summary>
        /// Backed by isUpdateCodeTable, but the notification name is "UpdateCodeTable", which
        /// matches the property name bindings use.
        /// </summary>
        public Boolean UpdateCodeTable
        {
            get { return isUpdateCodeTable; }
            set
            {
                isUpdateCodeTable = value;
                RaisePropertyChanged("UpdateCodeTable");
            }
        }
        /// <summary>
        /// Null until assigned, so a caller must check it before invoking.
        /// </summary>
        public OnUpdateDeviceStatus UpdateDeviceStatus { get; set; }

        /// <summary>
        /// The setter stores the flag silently, so a bound control does not refresh when it
        /// changes.
        /// </summary>
        public Boolean AskUserExit
        {
            get
            {
                return askUserExit;
            }
            set
            {
                askUserExit = value;
            }
        }
        /// <summary>
        /// Closes each chart view model in OptiMobileContext.Current.ChartViewModels, then returns
        /// true so closing always proceeds from here.
        /// </summary>
        protected override bool OnClosing()
        {
            // Keys are copied into a separate list first. The loop then does not enumerate the
            // context's collection while Close runs; changing a dictionary during its enumeration
            // would throw.
            List<Object> keys = new List<object>();

            OptiMobileContext.Current.ChartViewModels.Keys.ForEach(k =>
            {
                keys.Add(k);
            });


            for (int i = 0; i < keys.Count; i++)
            {
                // Each key is used as the chart view model itself; the as-cast gives null for a
                // key of any other type.
                ChartViewModel cm = keys[i] as ChartViewModel;
                // The flag is set before Close, so Close runs with it already true.
                cm.IsInvokeRequired = true;
                cm.Close();
            }
            return true;
        }
    }
}
