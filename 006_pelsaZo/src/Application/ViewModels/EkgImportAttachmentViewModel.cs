using System.Collections.ObjectModel;
using System.Windows.Input;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Domain;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// EKG attachments window: the EKG reports imported for the chart, the one shown (as an image
    /// or a PDF page) and the select-all check box.
    /// </summary>
    public class EkgImportAttachmentViewModel : BaseViewModel<IEkgImportAttachmentView>
    {
        private ObservableCollection<EkgImportAttachment> ekgImportAttachment;
        private bool isSelected;
        private decimal? attachmentId;
        private byte[] attachmentContent;
        private string attachmentPdfContent;

        public EkgImportAttachmentViewModel(IEkgImportAttachmentView view) : base(view)
        {
        }

        public ObservableCollection<EkgImportAttachment> EkgImportAttachment
        {
            get { return ekgImportAttachment; }
            set
            {
                ekgImportAttachment = value;
                RaisePropertyChanged("EkgImportAttachment");
            }
        }

        /// <summary>
        /// Checks or clears every attachment.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// The attachment shown; null while none is.
        /// </summary>
        public decimal? AttachmentId
        {
            get { return attachmentId; }
            set
            {
                attachmentId = value;
                RaisePropertyChanged("AttachmentId");
            }
        }

        /// <summary>
        /// The image of the attachment shown.
        /// </summary>
        public byte[] AttachmentContent
        {
            get { return attachmentContent; }
            set
            {
                attachmentContent = value;
                RaisePropertyChanged("AttachmentContent");
            }
        }

        /// <summary>
        /// The path of the page that shows a PDF attachment.
        /// </summary>
        public string AttachmentPdfContent
        {
            get { return attachmentPdfContent; }
            set
            {
                attachmentPdfContent = value;
                RaisePropertyChanged("AttachmentPdfContent");
            }
        }
    }
}
