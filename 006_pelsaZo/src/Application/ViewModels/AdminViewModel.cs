/*
 * Holds the state an admin screen binds to: the current AdminSetting object and status messages
 * for saving settings and for clearing the database. It also holds lists of data sets and versions
 * with the selected entry of each, and the commands for these actions. The class does no work
 * itself; values and commands are assigned from outside. Each notifying setter calls
 * RaisePropertyChanged from the Framework.ViewModel base with its property's name so listeners
 * re-read it, so a renamed property needs its string renamed too.
 */
using System.Collections.Generic;
using System.Windows.Input;

using Domain = pelsaZo.Domain;

namespace pelsaZo.Application.ViewModels
{
    public class AdminViewModel : Framework.ViewModel
    {
        #region Properties

        /// <summary>
        /// Replacing Settings raises a change for Settings alone; edits made inside the same
        /// AdminSetting instance raise nothing here.
        /// </summary>
        private Domain.AdminSetting settings;
        public Domain.AdminSetting Settings
        {
            get 
            { 
                return settings; 
            }
            set 
            { 
                settings = value;
                RaisePropertyChanged("Settings");
            }
        }

        private string saveSettingsMessage;
        public string SaveSettingsMessage
        {
            get
            { 
                return saveSettingsMessage; 
            }
            set 
            { 
                saveSettingsMessage = value;
                RaisePropertyChanged("SaveSettingsMessage");
            }
        }


        private string clearDatabaseMessage;
        public string ClearDatabaseMessage
        {
            get
            {
                return clearDatabaseMessage;
            }
            set
            {
                clearDatabaseMessage = value;
                RaisePropertyChanged("ClearDatabaseMessage");
            }
        }

        /// <summary>
        /// Plain auto-property: assigning it raises no change notification.
        /// </summary>
        public HomeViewModel HomeViewModel { get; set; }

        /// <summary>
        /// The three command properties raise no change notification, so they need assigning before
        /// anything reads them; a later reassignment is not announced.
        /// </summary>
        private ICommand updateSettingsCommand;
        public ICommand UpdateSettingsCommand
        {
            get
            {
                return updateSettingsCommand;
            }
            set
            {
                updateSettingsCommand = value;
            }
        }
        private ICommand clearDatabaseCommand;
        public ICommand ClearDatabaseCommand
        {
            get
            {
                return clearDatabaseCommand;
            }
            set
            {
                clearDatabaseCommand = value;
            }
        }

        private string selectedDataSet;
        private string selectedVersion;
        /// <summary>
        /// DataSetList and VersionList notify only when the whole sequence is swapped; changing a
        /// collection behind the same reference goes unannounced. SelectedDataSet and
        /// SelectedVersion are separate strings and are never checked against these lists.
        /// </summary>
        private IEnumerable<string> dataSetList;
        private IEnumerable<string> versionList;

        public IEnumerable<string> DataSetList
        {
            get { return dataSetList; }
            set
            {
                dataSetList = value;
                RaisePropertyChanged("DataSetList");
            }
        }
        public IEnumerable<string> VersionList
        {
            get { return versionList; }
            set
            {
                versionList = value;
                RaisePropertyChanged("VersionList");
            }
        }
        public System.Windows.Input.ICommand RegisterDeviceCommand { get; set; }

        public string SelectedDataSet
        {
            get { return selectedDataSet; }
            set
            {
                selectedDataSet = value;
                RaisePropertyChanged("SelectedDataSet");
            }
        }
        public string SelectedVersion
        {
            get { return selectedVersion; }
            set
            {
                selectedVersion = value;
                RaisePropertyChanged("SelectedVersion");
            }
        }

        #endregion Properties

    }
}
