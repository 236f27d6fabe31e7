/*
 * Holds the bindable state of the NEMSIS export settings window: the version and data set lists,
 * the chosen value of each, the enabled state of validate and view results, the results button
 * text and visibility, and three commands. Each property setter stores the value and raises a
 * change notification under the property's own name, even when the value is unchanged. The
 * commands are plain auto-properties, and code outside this class must assign them.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// NEMSIS export settings window: the version and data set to validate against, and the state
    /// of the validate and view-results buttons.
    /// </summary>
    public class NemsisExportSettingsViewModel : BaseViewModel<INemsisExportSettingsView>
    {
        /// <summary>
        /// Replacing this list does not touch VersionValue, so the chosen version can stay set to
        /// one that is no longer in the list. The data set list and DatasetValue behave the same
        /// way.
        /// </summary>
        private IEnumerable<string> versionsAvailable;
        private string versionValue;
        private IEnumerable<string> datasetsAvailable;
        private string datasetValue;
        /// <summary>
        /// Both button flags start false, so validating and viewing results stay disabled until
        /// something sets them.
        /// </summary>
        private bool validateButtonEnabled;
        private bool viewResultsEnabled;
        private string viewResultsText;
        /// <summary>
        /// Collapsed rather than Hidden, so the results button takes no layout space while it is
        /// not shown.
        /// </summary>
        private Visibility viewResultsVisible = Visibility.Collapsed;

        public NemsisExportSettingsViewModel(INemsisExportSettingsView view) : base(view)
        {
        }

        public IEnumerable<string> VersionsAvailable
        {
            get { return versionsAvailable; }
            set
            {
                versionsAvailable = value;
                RaisePropertyChanged("VersionsAvailable");
            }
        }

        public string VersionValue
        {
            get { return versionValue; }
            set
            {
                versionValue = value;
                RaisePropertyChanged("VersionValue");
            }
        }

        public IEnumerable<string> DatasetsAvailable
        {
            get { return datasetsAvailable; }
            set
            {
                datasetsAvailable = value;
                RaisePropertyChanged("DatasetsAvailable");
            }
        }

        public string DatasetValue
        {
            get { return datasetValue; }
            set
            {
                datasetValue = value;
                RaisePropertyChanged("DatasetValue");
            }
        }

        public bool ValidateButtonEnabled
        {
            get { return validateButtonEnabled; }
            set
            {
                validateButtonEnabled = value;
                RaisePropertyChanged("ValidateButtonEnabled");
            }
        }

        public bool ViewResultsEnabled
        {
            get { return viewResultsEnabled; }
            set
            {
                viewResultsEnabled = value;
                RaisePropertyChanged("ViewResultsEnabled");
            }
        }

        public string ViewResultsText
        {
            get { return viewResultsText; }
            set
            {
                viewResultsText = value;
                RaisePropertyChanged("ViewResultsText");
            }
        }

        /// <summary>
        /// Hidden until a validation has run.
        /// </summary>
        public Visibility ViewResultsVisible
        {
            get { return viewResultsVisible; }
            set
            {
                viewResultsVisible = value;
                RaisePropertyChanged("ViewResultsVisible");
            }
        }

        /// <summary>
        /// The commands raise no change notification, so they need to be assigned before the view
        /// binds to them; an existing binding does not pick up a later assignment.
        /// </summary>
        public ICommand ValidateCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public ICommand ViewResultsCommand { get; set; }
    }
}
