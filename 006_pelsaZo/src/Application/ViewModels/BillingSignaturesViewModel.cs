/*
 * Supplies the state a billing-signature form binds to: two lists of lookup values, one chosen
 * item from each, a reason text, two visibility flags and four commands assigned from outside.
 * Bound values pass their own names to RaisePropertyChanged, while the commands are
 * auto-properties with no notification.
 */
using pelsaZo.Domain;
using pelsaZo.Framework;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    public class BillingSignaturesViewModel : ViewModel
    {
        #region Ctor

        /// <summary>
        /// Both lookup lists are created empty, so bindings find a collection rather than null
        /// before anything fills them. Assigning a new collection later replaces the old one and
        /// notifies.
        /// </summary>
        public BillingSignaturesViewModel()
        {
            SignatureAuthorization = new ObservableCollection<LookupValue>();
            SignatureSource = new ObservableCollection<LookupValue>();
        }

        #endregion

        #region Properties

        public ObservableCollection<LookupValue> SignatureAuthorization
        {
            get { return signatureAuthorization; }
            set
            {
                signatureAuthorization = value;
                RaisePropertyChanged("SignatureAuthorization");
            }
        }

        /// <summary>
        /// Stays null until a selection is made or assigned, and nothing here checks that it
        /// belongs to SignatureAuthorization.
        /// </summary>
        public LookupValue SelectedSignatureAuthorization
        {
            get { return selectedSignatureAuthorization; }
            set
            {
                selectedSignatureAuthorization = value;
                RaisePropertyChanged("SelectedSignatureAuthorization");
            }
        }

        public ObservableCollection<LookupValue> SignatureSource
        {
            get { return signatureSource; }
            set
            {
                signatureSource = value;
                RaisePropertyChanged("SignatureSource");
            }
        }

        public LookupValue SelectedSignatureSource
        {
            get { return selectedSignatureSource; }
            set
            {
                selectedSignatureSource = value;
                RaisePropertyChanged("SelectedSignatureSource");
            }
        }

        public string ReasonPT
        {
            get { return reasonPT; }
            set
            {
                reasonPT = value;
                RaisePropertyChanged("ReasonPT");
            }
        }

        /// <summary>
        /// The save, lock, clear and delete commands are plain auto-properties, so a view sees only
        /// the commands present when it reads them.
        /// </summary>
        public ICommand SaveCommand { get; set; }

        public ICommand LockCommand { get; set; }

        public ICommand ClearCommand { get; set; }

        public ICommand DeleteCommand { get; set; }

        /// <summary>
        /// Both visibility flags start false, the bool default, until they are assigned.
        /// </summary>
        public bool IsSourceVisible
        {
            get { return isSourceVisible; }
            set
            {
                isSourceVisible = value;
                RaisePropertyChanged("IsSourceVisible");
            }
        }

        public bool IsReasonVisible
        {
            get { return isReasonVisible; }
            set
            {
                isReasonVisible = value;
                RaisePropertyChanged("IsReasonVisible");
            }
        }

        private ObservableCollection<LookupValue> signatureAuthorization;
        private LookupValue selectedSignatureAuthorization;
        private ObservableCollection<LookupValue> signatureSource;
        private LookupValue selectedSignatureSource;
        /// <summary>
        /// Starts null. ReasonPT is not tied to IsReasonVisible here, so hiding the reason does not
        /// clear it.
        /// </summary>
        private string reasonPT;
        private bool isSourceVisible;
        private bool isReasonVisible;
        #endregion

    }
}
