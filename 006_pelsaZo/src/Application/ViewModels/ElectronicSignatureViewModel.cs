using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security;
using System.Windows.Controls;
using System.Windows.Input;
using pelsaZo.Domain;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Electronic signature tab: a crew member signs the chart with the PIN; the signatures made
    /// so far and the last signing date are shown.
    /// </summary>
    public class ElectronicSignatureViewModel : BaseViewModel
    {
        private ObservableCollection<LookupValue> crews;
        private LookupValue selectedCrew;
        private string signChartAsValue;
        private SecureString password;
        private SecureString _ssn;
        private List<ElectronicSignature> signatureList;
        private DateTime? lastSignedDate;
        private bool saveSignatureEnabled;
        private ICommand saveSignatureCommand;

        public ObservableCollection<LookupValue> Crews
        {
            get { return crews; }
            set
            {
                crews = value;
                RaisePropertyChanged("Crews");
            }
        }

        public LookupValue SelectedCrew
        {
            get { return selectedCrew; }
            set
            {
                selectedCrew = value;
                RaisePropertyChanged("SelectedCrew");
            }
        }

        public string SignChartAsValue
        {
            get { return signChartAsValue; }
            set
            {
                signChartAsValue = value;
                RaisePropertyChanged("SignChartAsValue");
            }
        }

        public SecureString Password
        {
            get { return password; }
            set
            {
                password = value;
                RaisePropertyChanged("Password");
            }
        }

        /// <summary>
        /// The PIN as typed, kept as a secure string.
        /// </summary>
        public SecureString SSN
        {
            get { return _ssn; }
            set
            {
                _ssn = value;
                RaisePropertyChanged("SSN");
            }
        }

        public List<ElectronicSignature> SignatureList
        {
            get { return signatureList; }
            set
            {
                signatureList = value;
                RaisePropertyChanged("SignatureList");
            }
        }

        public DateTime? LastSignedDate
        {
            get { return lastSignedDate; }
            set
            {
                lastSignedDate = value;
                RaisePropertyChanged("LastSignedDate");
            }
        }

        public bool SaveSignatureEnabled
        {
            get { return saveSignatureEnabled; }
            set
            {
                saveSignatureEnabled = value;
                RaisePropertyChanged("SaveSignatureEnabled");
            }
        }

        /// <summary>
        /// The view's clear button, which the controller clicks to empty the PIN box.
        /// </summary>
        public Button ClearButton { get; set; }

        /// <summary>
        /// Raises PropertyChanged: opening Signatures again while it is shown attaches a new
        /// controller, which replaces this command under the bound view.
        /// </summary>
        public ICommand SaveSignatureCommand
        {
            get { return saveSignatureCommand; }
            set
            {
                saveSignatureCommand = value;
                RaisePropertyChanged("SaveSignatureCommand");
            }
        }
    }
}
