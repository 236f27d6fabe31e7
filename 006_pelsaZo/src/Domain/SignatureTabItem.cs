/*
 * Represents one signature tab for binding: its header, scroll-bar visibility, selection and
 * enabled state, the ink strokes drawn on it, and the signatory's details. Each notifying setter
 * stores its value and raises PropertyChanged. The Signature setter hooks the stroke collection so
 * that drawing or erasing strokes marks the tab as changed through IsTabSignatureChanged, which
 * the owner reads and resets.
 */
using pelsaZo.Framework;
using System.Windows.Controls;
using System.Windows.Ink;

namespace pelsaZo.Domain
{
    public class SignatureTabItem : Model
    {
        public ScrollBarVisibility IsScrollViewerVisible
        {
            get { return isScrollViewerVisible; }
            set
            {
                isScrollViewerVisible = value;
                RaisePropertyChanged("IsScrollViewerVisible");
            }
        }
        private ScrollBarVisibility isScrollViewerVisible;

        public bool IsTabItemSelected
        {
            get { return isTabSelected; }
            set
            {
                isTabSelected = value;
                RaisePropertyChanged("IsTabItemSelected");
            }
        }
        private bool isTabSelected;

        public bool IsTabItemEnabled
        {
            get { return isTabEnabled; }
            set
            {
                isTabEnabled = value;
                RaisePropertyChanged("IsTabItemEnabled");
            }
        }
        private bool isTabEnabled;

        /// <summary>
        /// Set to true by the stroke handler attached in the Signature setter; only outside code
        /// sets it back to false.
        /// </summary>
        public bool IsTabSignatureChanged
        {
            get { return isTabSignatureChanged; }
            set
            {
                isTabSignatureChanged = value;
                RaisePropertyChanged("IsTabSignatureChanged");
            }
        }
        private bool isTabSignatureChanged;

        /// <summary>
        /// Any CollectionChanged on the assigned strokes, such as a stroke added or removed, sets
        /// IsTabSignatureChanged to true. Assigning the collection itself does not set the flag,
        /// and a null collection gets no handler. The flag is never cleared here, so the owner must
        /// reset it after saving.
        /// </summary>
        public StrokeCollection Signature
        {
            get { return signature; }
            set
            {
                signature = value;
                if (signature != null)
                {
                    ((System.Collections.Specialized.INotifyCollectionChanged)signature).CollectionChanged -= (a, b) => { IsTabSignatureChanged = true; };
                    ((System.Collections.Specialized.INotifyCollectionChanged)signature).CollectionChanged += (a, b) => { IsTabSignatureChanged = true; };
                }
                RaisePropertyChanged("Signature");
            }
        }
        private StrokeCollection signature;

        public string Header
        {
            get { return header; }
            set
            {
                header = value;
                RaisePropertyChanged("Header");
            }
        }
        private string header;

        /// <summary>
        /// SignatureRowId and SignatureId are nullable auto-properties that raise no notification,
        /// and both may hold null.
        /// </summary>
        public decimal? SignatureRowId { get; set; }
        public decimal? SignatureId { get; set; }

        public string NameOfSignatory
        {
            get { return _nameOfSignatory; }
            set
            {
                _nameOfSignatory = value;
                RaisePropertyChanged("NameOfSignatory");
            }
        }

        public string ReasonForSigning
        {
            get { return _reasonForSigning; }
            set
            {
                _reasonForSigning = value;
                RaisePropertyChanged("ReasonForSigning");
            }
        }

        public string RelationshipToPatientOfSignatory
        {
            get { return _relationshipToPatientOfSignatory; }
            set
            {
                _relationshipToPatientOfSignatory = value;
                RaisePropertyChanged("RelationshipToPatientOfSignatory");
            }
        }

        public string PhoneNumberOfSignatory
        {
            get { return _phoneNumberOfSignatory; }
            set
            {
                _phoneNumberOfSignatory = value;
                RaisePropertyChanged("PhoneNumberOfSignatory");
            }
        }

        string _nameOfSignatory;

        string _reasonForSigning;

        string _relationshipToPatientOfSignatory;

        string _phoneNumberOfSignatory;
    }
}
