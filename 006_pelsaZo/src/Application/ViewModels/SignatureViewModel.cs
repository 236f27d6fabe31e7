/*
 * Acts as the parent of five signature panels. The constructor creates one child view model for
 * each panel, along with a TableDynamicList, and the class tracks which panel is chosen. Each
 * panel has a Selected flag and a Visible flag. Setting a Selected flag to true also records that
 * panel in SelectedSignaturePanel before the notification goes out, while setting it to false
 * leaves SelectedSignaturePanel unchanged. The Selected flags are not made exclusive here, so
 * several can be true at once and the panel last set to true wins. Save progress is exposed
 * through a progress-bar flag, a status message and a percentage.
 */
namespace pelsaZo.Application.ViewModels
{
    using Domain;
    using Framework;

    public class SignatureViewModel : ViewModel
    {
        #region Private Variables

        private NonPdfSignatureViewModel _nonPdfSignatureViewModel;
        private PdfSignatureViewModel _pdfSignatureViewModel;
        private StandardSignatureViewModel _standardSignatureViewModel;
        private BillingSignaturesViewModel _billingSignaturesViewModel;
        private ElectronicSignatureViewModel _electronicSignatureViewModel;
        private bool _isNonPdfSelected;
        private bool _isNonPdfVisible;
        private bool _isPdfFormSelected;
        private bool _isPdfVisible;
        private bool _isStandardSignatureSelected;
        private bool _isStandardVisible;
        private bool _isElectronicSignatureSelected;
        private bool _isElectronicSignatureVisible;
        private bool _isShowSaveProgressBar;
        private string _statusMessage;
        private int _isDownloadingSavePercentage;

        private bool _isBillingVisible;
        private bool _isBillingSelected;
        #endregion

        #region Public Properties
        /// <summary>
        /// Private setter: created once in the constructor and replaceable only from inside this
        /// class.
        /// </summary>
        public TableDynamicList Tables { get; private set; }
        /// <summary>
        /// Auto-property with no change notification. It changes through the Selected setters below
        /// or by direct assignment, and bindings to it are not told either way.
        /// </summary>
        public SignaturePanels SelectedSignaturePanel { get; set; }

        public NonPdfSignatureViewModel NonPdfSignatureViewModel
        {
            get
            {
                return _nonPdfSignatureViewModel;
            }

            set
            {
                // Replacing a child view model raises a notification so bound sub-views pick up
                // the new instance. The constructor assigns the fields directly, so no
                // notifications fire during construction.
                _nonPdfSignatureViewModel = value;
                RaisePropertyChanged("NonPdfSignatureViewModel");
            }
        }

        public PdfSignatureViewModel PdfSignatureViewModel
        {
            get
            {
                return _pdfSignatureViewModel;
            }

            set
            {
                _pdfSignatureViewModel = value;
                RaisePropertyChanged("PdfSignatureViewModel");
            }
        }

        public StandardSignatureViewModel StandardSignatureViewModel
        {
            get
            {
                return _standardSignatureViewModel;
            }

            set
            {
                _standardSignatureViewModel = value;
                RaisePropertyChanged("StandardSignatureViewModel");
            }
        }

        public BillingSignaturesViewModel BillingSignaturesViewModel
        {
            get
            {
                return _billingSignaturesViewModel;
            }

            set
            {
                _billingSignaturesViewModel = value;
                RaisePropertyChanged("BillingSignaturesViewModel");
            }
        }

        public ElectronicSignatureViewModel ElectronicSignatureViewModel
        {
            get
            {
                return _electronicSignatureViewModel;
            }

            set
            {
                _electronicSignatureViewModel = value;
                RaisePropertyChanged("ElectronicSignatureViewModel");
            }
        }

        public bool IsNonPdfSelected
        {
            get
            {
                return _isNonPdfSelected;
            }
            set
            {
                _isNonPdfSelected = value;

                // Only true moves the panel. False is stored, but SelectedSignaturePanel keeps
                // whatever it held, so deselecting a panel does not return it to None.
                if (value)
                {
                    // Set before RaisePropertyChanged so that a handler reacting to
                    // IsNonPdfSelected already sees NonPdfForm in SelectedSignaturePanel.
                    SelectedSignaturePanel = SignaturePanels.NonPdfForm;
                }

                RaisePropertyChanged("IsNonPdfSelected");
            }
        }

        public bool IsShowSaveProgressBar
        {
            get
            {
                return _isShowSaveProgressBar;
            }
            set
            {
                _isShowSaveProgressBar = value;
                RaisePropertyChanged("IsShowSaveProgressBar");
            }
        }

        public string StatusMessage
        {
            get
            {
                return _statusMessage;
            }

            set
            {
                // Set independently of IsShowSaveProgressBar; showing or hiding the bar neither
                // sets nor clears the message.
                _statusMessage = value;
                RaisePropertyChanged("StatusMessage");
            }
        }

        public int IsDownloadingSavePercentage
        {
            get
            {
                return _isDownloadingSavePercentage;
            }

            set
            {
                // Stored as given with no clamping, so values outside 0 to 100 pass through
                // unchanged.
                _isDownloadingSavePercentage = value;
                RaisePropertyChanged("IsDownloadingSavePercentage");
            }
        }

        public bool IsNonPdfVisible
        {
            get
            {
                return _isNonPdfVisible;
            }
            set
            {
                _isNonPdfVisible = value;
                RaisePropertyChanged("IsNonPdfVisible");
            }
        }

        public bool IsPdfFormSelected
        {
            get
            {
                return _isPdfFormSelected;
            }
            set
            {
                _isPdfFormSelected = value;

                if (value)
                {
                    // Example: setting IsPdfFormSelected to true and then IsBillingSelected to
                    // true leaves both flags true and SelectedSignaturePanel at Billing.
                    SelectedSignaturePanel = SignaturePanels.PdfForm;
                }

                RaisePropertyChanged("IsPdfFormSelected");
            }
        }

        public bool IsPdfVisible
        {
            get
            {
                return _isPdfVisible;
            }
            set
            {
                _isPdfVisible = value;
                RaisePropertyChanged("IsPdfVisible");
            }
        }

        public bool IsStandardSignatureSelected
        {
            get
            {
                return _isStandardSignatureSelected;
            }
            set
            {
                _isStandardSignatureSelected = value;

                if (value)
                {
                    SelectedSignaturePanel = SignaturePanels.Standard;
                }

                RaisePropertyChanged("IsStandardSignatureSelected");
            }
        }

        public bool IsStandardVisible
        {
            get
            {
                return _isStandardVisible;
            }
            set
            {
                _isStandardVisible = value;
                RaisePropertyChanged("IsStandardVisible");
            }
        }

        public bool IsBillingVisible
        {
            get
            {
                return _isBillingVisible;
            }
            set
            {
                // Visible and Selected flags are independent: hiding a panel clears neither its
                // Selected flag nor the recorded panel.
                _isBillingVisible = value;
                RaisePropertyChanged("IsBillingVisible");
            }
        }
        public bool IsBillingSelected
        {
            get
            {
                return _isBillingSelected;
            }
            set
            {
                _isBillingSelected = value;

                if (value)
                {
                    SelectedSignaturePanel = SignaturePanels.Billing;
                }

                RaisePropertyChanged("IsBillingSelected");
            }
        }

        public bool IsElectronicSignatureSelected
        {
            get
            {
                return _isElectronicSignatureSelected;
            }
            set
            {
                _isElectronicSignatureSelected = value;

                if (value)
                {
                    SelectedSignaturePanel = SignaturePanels.Electronic;
                }

                RaisePropertyChanged("IsElectronicSignatureSelected");
            }
        }

        public bool IsElectronicSignatureVisible
        {
            get
            {
                return _isElectronicSignatureVisible;
            }
            set
            {
                _isElectronicSignatureVisible = value;
                RaisePropertyChanged("IsElectronicSignatureVisible");
            }
        }
        #endregion

        /// <summary>
        /// Creates every child view model up front, so none of the five child properties is null
        /// after construction unless null is assigned later.
        /// </summary>
        public SignatureViewModel()
        {
            _nonPdfSignatureViewModel = new NonPdfSignatureViewModel();
            _pdfSignatureViewModel = new PdfSignatureViewModel();
            _standardSignatureViewModel = new StandardSignatureViewModel();
            _billingSignaturesViewModel = new BillingSignaturesViewModel();
            _electronicSignatureViewModel = new ElectronicSignatureViewModel();
            Tables = new TableDynamicList();
            // None is also the enum's default value 0; this assignment states the starting panel
            // explicitly.
            SelectedSignaturePanel = SignaturePanels.None;
            
        }

        #region Public Enums

        /// <summary>
        /// Values run from 0 to 5. None is the starting value, and no Selected setter ever sets it
        /// back.
        /// </summary>
        public enum SignaturePanels
        {
            None = 0,
            NonPdfForm = 1,
            PdfForm = 2,
            Standard = 3,
            Billing = 4,
            Electronic = 5
        }

        #endregion
    }
}
