/*
 * Holds the state of a chart-closing screen: a selected dataset and version, flags for processing,
 * errors, warnings and success, the completion options to offer, a list of validation messages,
 * display texts, and two commands that are assigned from outside. It also implements IView with
 * inert members, so it can stand where a view is expected without showing any window. Each data
 * property raises a change notification under its own name, and the constructor sets starting
 * values through those setters.
 */
using pelsaZo.Framework;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    public class CloseChartViewModel : ViewModel, IView
    {
        private string _datasetValue;
        private string _versionValue;
        private List<string> _nemsisReports;
        private bool _shouldDisplayCompleteAvailable;
        private bool _validateButtonEnabled;
        private bool _isResultViewerVisible;
        private bool _isCompleteWithWarningsAvailable;
        private string _viewResultsText;
        private bool _isProcessing;
        private bool _hasErrors;
        private bool _hasWarnings;
        private bool _isSuccess;
        private List<ValidationSummaryRecord> _messages;
        private bool _isCompleteAvailable;
        /// <summary>
        /// Starts as an empty string rather than null, so readers of ChartCompleteDisplayMessage
        /// get empty text before anything assigns it.
        /// </summary>
        private string _chartCompleteDisplayMessage = string.Empty;
        
        public string _processingMessage = string.Empty;

        /// <summary>
        /// Assigns starting values through the property setters, so each assignment also raises its
        /// notification, while the other flags keep the bool default of false.
        /// </summary>
        public CloseChartViewModel()
        {
            // set initial values
            ValidateButtonEnabled = true;
            IsResultViewerVisible = false;
            IsCompleteWithWarningsAvailable = false;
            HasErrors = false;
        }

        public string SelectedDataset
        {
            get { return _datasetValue; }
            set
            {
                _datasetValue = value;
                RaisePropertyChanged("SelectedDataset");
            }
        }

        public string SelectedVersion
        {
            get { return _versionValue; }
            set
            {
                _versionValue = value;
                RaisePropertyChanged("SelectedVersion");
            }
        }

        /// <summary>
        /// Auto-properties with no notification, so both commands should be assigned before the
        /// view binds to them.
        /// </summary>
        public ICommand CompleteCommand { get; set; }
        public ICommand JumpToPageCommand { get; set; }

        public List<string> NemsisReports
        {
            get { return _nemsisReports; }
            set
            {
                _nemsisReports = value;
                RaisePropertyChanged("NemsisReports");
            }
        }

        public bool ShouldDisplayCompleteAvailable
        {
            get { return _shouldDisplayCompleteAvailable; }
            set
            {
                _shouldDisplayCompleteAvailable = value;
                RaisePropertyChanged("ShouldDisplayCompleteAvailable");
            }
        }

        public bool ValidateButtonEnabled
        {
            get { return _validateButtonEnabled; }
            set
            {
                _validateButtonEnabled = value;
                RaisePropertyChanged("ValidateButtonEnabled");
            }
        }

        public bool IsResultViewerVisible
        {
            get { return _isResultViewerVisible; }
            set
            {
                _isResultViewerVisible = value;
                RaisePropertyChanged("IsResultViewerVisible");
            }
        }

        public bool IsCompleteWithWarningsAvailable
        {
            get { return _isCompleteWithWarningsAvailable; }
            set
            {
                _isCompleteWithWarningsAvailable = value;
                RaisePropertyChanged("IsCompleteWithWarningsAvailable");
            }
        }

        public string ViewResultsText
        {
            get { return _viewResultsText; }
            set
            {
                _viewResultsText = value;
                RaisePropertyChanged("ViewResultsText");
            }
        }

        /// <summary>
        /// IsProcessing and the result flags below are independent booleans, and nothing here keeps
        /// HasErrors, HasWarnings and IsSuccess consistent with each other.
        /// </summary>
        public bool IsProcessing
        {
            get { return _isProcessing; }
            set
            {
                _isProcessing = value;
                RaisePropertyChanged("IsProcessing");
            }
        }

        public bool HasErrors
        {
            get { return _hasErrors; }
            set
            {
                _hasErrors = value;
                RaisePropertyChanged("HasErrors");
            }
        }

        public bool HasWarnings
        {
            get { return _hasWarnings; }
            set
            {
                _hasWarnings = value;
                RaisePropertyChanged("HasWarnings");
            }
        }

        public bool IsSuccess
        {
            get { return _isSuccess; }
            set
            {
                _isSuccess = value;
                RaisePropertyChanged("IsSuccess");
            }
        }

        public event CancelEventHandler Closing;

        public event System.EventHandler Closed;
        /// <summary>
        /// Replacing the list notifies Messages, but a plain List raises no event when items are
        /// added or removed, so reassign the list to refresh the view.
        /// </summary>
        public List<ValidationSummaryRecord> Messages { 
            get { return _messages;}
            set {
                _messages = value;
                RaisePropertyChanged("Messages");
            }
        }

        #region IView
        /// <summary>
        /// These IView properties are plain storage, and the IView methods below do nothing.
        /// </summary>
        public object DataContext { get; set; }
        public WindowState WindowState { get; set; }
        public bool? DialogResult { get; set; }
        public bool IsWithinSameProcess { get; set; }
        public bool IsWindowSizeChanged { get; set; }
        public void Show() { }
        /// <summary>
        /// Always returns false without showing anything, so a caller that branches on the dialog
        /// result takes the not-confirmed path.
        /// </summary>
        public bool? ShowDialog() { return false; }
        public void Hide() { }
        public void UpdateLayout() { }
        #endregion

        public string ChartCompleteDisplayMessage
        {
            get { return _chartCompleteDisplayMessage; }
            set
            {
                _chartCompleteDisplayMessage = value;
                RaisePropertyChanged("ChartCompleteDisplayMessage");
            }
        }

        /// <summary>
        /// The setter notifies IsCompleteAvailable without an equality check, and this value is set
        /// separately from ShouldDisplayCompleteAvailable and IsCompleteWithWarningsAvailable.
        /// </summary>
        public bool IsCompleteAvailable
        {
            get { return _isCompleteAvailable; }
            set { _isCompleteAvailable = value; RaisePropertyChanged("IsCompleteAvailable"); }
        }

        /// <summary>
        /// Backed by _processingMessage, which starts as an empty string, and only assignments
        /// through this property raise the notification.
        /// </summary>
        public string ProcessingMessage {
            get { return _processingMessage; }
            set
            {
                _processingMessage = value;
                RaisePropertyChanged("ProcessingMessage");
            }
        }

    }
}
