using pelsaZo.Framework;
using pelsaZo.Application.Views.Interfaces;
using System.Windows.Input;
using System.Windows.Controls;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Represents PrintPreviewViewModel.
    /// </summary>
    public class PrintPreviewViewModel : ViewModel<IPrintPreviewView>
    {
        /// <summary>
        /// A printpreview html string.
        /// </summary>
        private string htmlString;

        /// <summary>
        /// A temporary PDF path for rendering the PDF preview.
        /// </summary>
        private string tempPdfPath;

        /// <summary>
        /// The PDF document.
        /// </summary>
        private object document;

        /// <summary>
        /// A header content field.
        /// </summary>
        private string headerContent;

        /// <summary>
        /// A add page num.
        /// </summary>
        private bool addPageNum;

        /// <summary>
        /// A Temporary folder path for PDF.
        /// </summary>
        private string tempFolder;

        /// <summary>
        /// A <see cref="printCommand" />.
        /// </summary>
        private ICommand printCommand;

        /// <summary>
        /// A <see cref="isPrintEnabled" />.
        /// </summary>
        private bool isPrintEnabled;

        /// <summary>
        /// A <see cref="previewBrowser" />.
        /// </summary>
        private WebBrowser previewBrowser;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintPreviewViewModel" /> class.
        /// </summary>
        /// <param name="view">A <see cref="IPrintPreviewView" />.</param>
        public PrintPreviewViewModel(IPrintPreviewView view) : base(view)
        {
        }

        /// <summary>
        /// Gets or sets a value indicating the html string.
        /// </summary>
        public string HtmlString
        {
            // All fields start null or false. The constructor assigns nothing, so every value
            // comes from the owner.
            get
            {
                return this.htmlString;
            }

            set
            {
                this.htmlString = value;
                this.RaisePropertyChanged("HtmlString");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the path for PDF.
        /// </summary>
        public string TempPdfPath
        {
            get
            {
                return this.tempPdfPath;
            }

            set
            {
                this.tempPdfPath = value;
                this.RaisePropertyChanged("TempPdfPath");
            }
        }

        /// <summary>
        /// Gets or sets Document.
        /// </summary>
        public object Document
        {
            // Typed as object, so any document type can be stored. Consumers must cast it.
            get
            {
                return this.document;
            }

            set
            {
                this.document = value;
                this.RaisePropertyChanged("Document");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the header content.
        /// </summary>
        public string HeaderContent
        {
            get
            {
                return this.headerContent;
            }

            set
            {
                this.headerContent = value;
                this.RaisePropertyChanged("HeaderContent");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the add page num.
        /// </summary>
        public bool AddPageNum
        {
            // Starts false, so no page numbers are added unless the owner sets this.
            get
            {
                return this.addPageNum;
            }

            set
            {
                this.addPageNum = value;
                this.RaisePropertyChanged("AddPageNum");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the path for Temporary folder.
        /// </summary>
        public string TempFolder
        {
            get
            {
                return this.tempFolder;
            }

            // The path is only stored. Nothing here creates, checks or deletes the folder.
            set
            {
                this.tempFolder = value;
                this.RaisePropertyChanged("TempFolder");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the Print button.
        /// </summary>
        public ICommand PrintCommand
        {
            get
            {
                return this.printCommand;
            }

            // Unlike the commands in the other view models, this setter notifies, so a command
            // assigned late still reaches the binding.
            set
            {
                this.printCommand = value;
                this.RaisePropertyChanged("PrintCommand");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the Print button.
        /// </summary>
        public bool IsPrintEnabled
        {
            get
            {
                return this.isPrintEnabled;
            }

            // Starts false, so printing stays disabled until the owner enables it.
            set
            {
                this.isPrintEnabled = value;
                this.RaisePropertyChanged("IsPrintEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the Browser.
        /// </summary>
        public WebBrowser PreviewBrowser
        {
            get
            {
                return this.previewBrowser;
            }

            // Holds a live WPF control, tying this view model to the UI thread that created the
            // browser.
            set
            {
                this.previewBrowser = value;
                this.RaisePropertyChanged("PreviewBrowser");
            }
        }
    }
}
