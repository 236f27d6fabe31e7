/*
 * Keeps the form state for a representative's signature: a list of authorization options with the
 * chosen one, a reason, contact details, a printed name and signature items. Each bound property
 * passes its own name to RaisePropertyChanged when set. PrintedName also drives NameTag, so one
 * assignment to the name updates both values.
 */
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using System.Collections.ObjectModel;

namespace pelsaZo.Application.ViewModels
{
    public class AuthorizedRepresentativeSignatureViewModel : ViewModel
    {
        private AuthorizedOption selectedAuthorizeOption;
        private ObservableCollection<AuthorizedOption> authorizedOptions;
        private string reasonText;
        private string address;
        private string printedName;
        private string phone;
        private SignatureTabItem representativeSignature;
        /// <summary>
        /// Unlike the other fields, this one is created here, so SignatureTab starts as an empty
        /// collection rather than null.
        /// </summary>
        private ObservableCollection<SignatureTabItem> signatureTab = new ObservableCollection<SignatureTabItem>();
        private int nameTag;

        public AuthorizedRepresentativeSignatureViewModel()
        {
            // AuthorizedOptions starts empty, while the selection and the text fields stay null
            // until they are assigned.
            AuthorizedOptions = new ObservableCollection<AuthorizedOption>();
        }
        /// <summary>
        /// SectionText and IsSaveEnable are plain auto-properties that raise no change
        /// notification, so a bound view sees only the value present when it reads them.
        /// </summary>
        public string SectionText { get; set; }
        public AuthorizedOption SelectedAuthorizeOption
        {
            get { return selectedAuthorizeOption; }
            set
            {
                selectedAuthorizeOption = value;
                RaisePropertyChanged("SelectedAuthorizeOption");
            }
        }

        public ObservableCollection<AuthorizedOption> AuthorizedOptions
        {
            get { return authorizedOptions; }
            set
            {
                authorizedOptions = value;
                RaisePropertyChanged("AuthorizedOptions");
            }
        }
        public bool IsSaveEnable { get; set; }

        public string ReasonText
        {
            get { return reasonText; }
            set
            {
                reasonText = value;
                RaisePropertyChanged("ReasonText");
            }
        }

        public string PrintedName
        {
            get { return printedName; }
            set
            {
                printedName = value;
                RaisePropertyChanged("PrintedName");
                // NameTag is 2 when the name is null or empty and 0 otherwise: setting "Jo" gives
                // 0, and then setting "" gives 2. It is set after the PrintedName notification, so
                // each assignment fires two notifications.
                NameTag = string.IsNullOrEmpty(printedName) ? 2 : 0;
            }
        }

        public string Phone
        {
            get { return phone; }
            set
            {
                phone = value;
                RaisePropertyChanged("Phone");
            }
        }

        public string Address
        {
            get { return address; }
            set
            {
                address = value;
                RaisePropertyChanged("Address");
            }
        }

        public SignatureTabItem RepresentativeSignature
        {
            get { return representativeSignature; }
            set
            {
                representativeSignature = value;
                RaisePropertyChanged("RepresentativeSignature");
            }
        }

        public ObservableCollection<SignatureTabItem> SignatureTab
        {
            get { return signatureTab; }
            set
            {
                signatureTab = value;
                RaisePropertyChanged("SignatureTab");
            }
        }
        public int NameTag
        {
            get { return nameTag; }
            set
            {
                nameTag = value;
                RaisePropertyChanged("NameTag");
            }
        }
    }
}
