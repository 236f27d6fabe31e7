using System.Collections.ObjectModel;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// ViewModel for CrewAndVisitingFacilitySignatures.
    /// </summary>
    public class CrewAndVisitingFacilitySignaturesViewModel : ViewModel
    {
        /// <summary>
        /// Created empty in the constructor. A replacement assigned through the property notifies.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<SignatureTabItem> signatureTab;
        /// <summary>
        /// Set through the property in the constructor, so it is never null unless a caller assigns
        /// null later.
        /// </summary>
        private ObservableCollection<LookupValue> crews;
        /// <summary>
        /// Holds one entry chosen from Crews. Nothing here checks that it is a member of that
        /// collection.
        /// </summary>
        private LookupValue selectedCrew;
        private string reasonText;
        private string receivingFacility;
        /// <summary>
        /// Kept as text, not a DateTime, so no parsing or format check happens here.
        /// </summary>
        private string receivingFacilityTime;
        private string printedName;
        private string title;

        /// <summary>
        /// Initializes a new instance of the <see cref="CrewAndVisitingFacilitySignaturesViewModel" /> class.
        /// </summary>
        public CrewAndVisitingFacilitySignaturesViewModel()
        {
            // Goes through the property, so a notification fires even during construction.
            this.Crews = new ObservableCollection<LookupValue>();
            // Assigned to the field directly, so no notification fires. None is needed before any
            // binding exists.
            this.signatureTab = new ObservableCollection<SignatureTabItem>();
        }

        /// <summary>
        /// Gets or sets the signatureTab.
        /// </summary>
        public ObservableCollection<SignatureTabItem> SignatureTab
        {
            get
            {
                  return signatureTab;
            }

            // Replacing the tab collection notifies. Add and remove calls on it are reported by
            // the ObservableCollection.
            set
            {
                this.signatureTab = value;
                this.RaisePropertyChanged("SignatureTab");
            }
        }

        /// <summary>
        /// Adds a signature tab (crew member or receiving facility).
        /// </summary>
        public void AddSignatureTab(SignatureTabItem signatureTabItem)
        {
            this.SignatureTab.Add(signatureTabItem);
        }

        /// <summary>
        /// Gets or sets the section text.
        /// </summary>
        public string SectionText { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the SelectCrew.
        /// </summary>
        public LookupValue SelectedCrew
        {
            get
            {
                return this.selectedCrew;
            }

            // Assigning null clears the selection and still notifies.
            set
            {
                this.selectedCrew = value;
                this.RaisePropertyChanged("SelectedCrew");
            }
        }

        /// <summary>
        /// Gets or sets the Crews.
        /// </summary>
        public ObservableCollection<LookupValue> Crews
        {
            get
            {
                return this.crews;
            }

            set
            {
                this.crews = value;
                this.RaisePropertyChanged("Crews");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the IsSaveEnabled.
        /// </summary>
        public bool IsSaveEnable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the ReasonText.
        /// </summary>
        public string ReasonText
        {
            // ReasonText, ReceivingFacility, PrintedName and Title all notify on every set, even
            // when the value is unchanged.
            get
            {
                return this.reasonText;
            }

            set
            {
                this.reasonText = value;
                this.RaisePropertyChanged("ReasonText");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the ReceivingFacility.
        /// </summary>
        public string ReceivingFacility
        {
            get
            {
                return this.receivingFacility;
            }

            set
            {
                this.receivingFacility = value;
                this.RaisePropertyChanged("ReceivingFacility");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the ReceivingFacilityTime.
        /// </summary>
        public string ReceivingFacilityTime
        {
            get
            {
                return this.receivingFacilityTime;
            }

            set
            {
                this.receivingFacilityTime = value;
                this.RaisePropertyChanged("ReceivingFacilityTime");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the PrintedName.
        /// </summary>
        public string PrintedName
        {
            get
            {
                return this.printedName;
            }

            set
            {
                this.printedName = value;
                this.RaisePropertyChanged("PrintedName");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Title.
        /// </summary>
        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                this.title = value;
                this.RaisePropertyChanged("Title");
            }
        }
    }
}
