using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Ink;
using pelsaZo.Domain;
using System;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Represents PatientSignatureViewModel.
    /// </summary>
    public class PatientSignatureViewModel : BaseViewModel
    {
        /// <summary>
        /// A <see cref="bool" />.
        /// </summary>
        private bool isSignatureMark;

        /// <summary>
        /// An <see cref="ObservableCollection{SignatureTabItem}" />.
        /// </summary>
        private ObservableCollection<SignatureTabItem> signatureTab = new ObservableCollection<SignatureTabItem>();

        /// <summary>
        /// An <see cref="byte" />.
        /// </summary>
        private byte[] signature;

        /// <summary>
        /// An <see cref="string" />.
        /// </summary>
        private string name;

        /// <summary>
        /// An <see cref="string" />.
        /// </summary>
        private string address;

        /// <summary>
        /// An <see cref="string" />.
        /// </summary>
        private string phone;

        /// <summary>
        /// An <see cref="bool" />.
        /// </summary>
        private bool isPatientSignatureEnabled = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="PatientSignatureViewModel" /> class.
        /// </summary>
        public PatientSignatureViewModel()
        {
            // Tables has a private setter, so this instance is kept for the life of the view
            // model.
            this.Tables = new TableDynamicList();
        }

        /// <summary>
        /// Gets or sets a value indicating whether the IsPatientSignatureEnabled.
        /// </summary>
        public bool IsPatientSignatureEnabled
        {
            get
            {
                return this.isPatientSignatureEnabled;
            }

            // No notification, so changes made after binding do not reach the view.
            set
            {
                this.isPatientSignatureEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating a flag for patient signature refused.
        /// </summary>
        public bool IsSignatureMark
        {
            get
            {
                return this.isSignatureMark;
            }

            // Only setting true falls through to AddMarkTab.
            set
            {
                this.isSignatureMark = value;
                this.RaisePropertyChanged("IsSignatureMark");
                if (value.Equals(false))
                {
                    // When cleared and a tab with id 2 exists, the tab at position 1 is removed;
                    // either way the method returns without adding anything.
                    if (this.SignatureTab.Where(s => s.SignatureId == 2).Count() > 0)
                    {
                        this.SignatureTab.Remove(this.SignatureTab[1]);
                    }

                    return;
                }

                // AddMarkTab adds nothing when a tab with id 2 already exists, so setting true
                // twice still leaves one Witness tab.
                this.AddMarkTab();
            }
        }

        /// <summary>
        /// Gets or sets the signatureTab.
        /// </summary>
        public ObservableCollection<SignatureTabItem> SignatureTab
        {
            get
            {
                return this.signatureTab;
            }

            set
            {
                this.signatureTab = value;
                this.RaisePropertyChanged("SignatureTab");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Signature.
        /// </summary>
        public byte[] Signature
        {
            get
            {
                return this.signature;
            }

            // The bytes are read as serialized ink by the StrokeCollection stream constructor.
            // Unreadable bytes make that constructor throw after the field is already set.
            set
            {
                this.signature = value;
                // Null leaves SignatureStrokes as it was, so earlier strokes stay in place.
                if (value != null)
                {
                    // The stream is only read during construction, so disposing it afterwards
                    // leaves the strokes intact.
                    using (MemoryStream stream = new MemoryStream(this.signature))
                    {
                        this.SignatureStrokes = new StrokeCollection(stream);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the SignatureStrokes.
        /// </summary>
        public StrokeCollection SignatureStrokes { get; set; }

        /// <summary>
        /// Gets a value indicating whether the Tables.
        /// </summary>
        public TableDynamicList Tables { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Name.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.name = value;
                this.RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Address.
        /// </summary>
        public string Address
        {
            get
            {
                return this.address;
            }

            // Address and Phone raise no notification, so they must be set before the view binds.
            set
            {
                this.address = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Phone.
        /// </summary>
        public string Phone
        {
            get
            {
                return this.phone;
            }

            set
            {
                this.phone = value;
            }
        }

        /// <summary>
        /// Gets or sets the section text.
        /// </summary>
        public string SectionText { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the IsSaveEnabled.
        /// </summary>
        public bool IsSaveEnable { get; set; }

        /// <summary>
        /// Gets or sets the UpdateHeaderText.
        /// </summary>
        public Action<string> UpdateHeaderText = (htmlValue) => { };

        /// <summary>
        /// A <see cref="SignatureTab" />.
        /// </summary>
        /// <param name="signatureTabItem">The signatureTabItem<see cref="SignatureTabItem"/>.</param>
        public void AddSignatureTab(SignatureTabItem signatureTabItem)
        {
            this.SignatureTab.Add(signatureTabItem);
        }

        /// <summary>
        /// Add the mark tab.
        /// </summary>
        private void AddMarkTab()
        {
            // Id 2 marks the Witness tab. The check below and the removal in IsSignatureMark use
            // the same literal, so keep all three in step.
            int markSignatureId = 2;
            if (this.SignatureTab.Where(s => s.SignatureId == 2).Count() == 0)
            {
                SignatureTabItem signatureTab = new SignatureTabItem();
                signatureTab.Header = "Witness";

                if (this.Signature != null)
                {
                    // A fresh StrokeCollection is built from the same bytes, so ink drawn on this
                    // tab does not change SignatureStrokes.
                    using (MemoryStream stream = new MemoryStream(this.Signature))
                    {
                        signatureTab.Signature = new StrokeCollection(stream);
                    }
                }
                else
                {
                    // Without stored bytes the tab starts with an empty ink surface rather than
                    // null.
                    signatureTab.Signature = new StrokeCollection();
                }

                signatureTab.SignatureId = markSignatureId;
                signatureTab.IsTabItemEnabled = true;
                // The new tab is enabled and selected, so it takes focus once added.
                signatureTab.IsTabItemSelected = true;
                this.AddSignatureTab(signatureTab);
            }
        }
    }
}
