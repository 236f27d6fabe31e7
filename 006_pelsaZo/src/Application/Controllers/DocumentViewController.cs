namespace pelsaZo.Application.Controllers
{
    using pelsaZo.Application.ViewModels;
    using pelsaZo.Domain;
    using pelsaZo.Framework.Services.Interfaces;
    using pelsaZo.Application.Services.Interfaces;
    using pelsaZo.Framework;
    using System.IO;
    using System.Reflection;
    using pelsaZo.Data.Repositories;

    /// <summary>
    /// DocumentViewController Class
    /// </summary>
    public class DocumentViewController : Controller
    {
        /// <summary>
        /// Document view modle
        /// </summary>
        private DocumentViewModel documentViewModel;

        /// <summary>
        /// Document view service
        /// </summary>
        private IDocumentViewerService documentViewerService;

        /// <summary>
        /// Image directory 
        /// </summary>
        private string imageDirectory = Path.GetDirectoryName(new System.Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);

        /// <summary>
        /// Integer Id
        /// </summary>
        private int intId = 1;

        /// <summary>
        /// Initializes a new instance of <see cref="DocumentViewController"/>
        /// </summary>
        /// <param name="documentViewModel">Document view model</param>
        /// <param name="messageBoxService">Message box service</param>
        /// <param name="documentViewerService">Document viewer service</param>
        public DocumentViewController(DocumentViewModel documentViewModel, IMessageBoxService messageBoxService, IDocumentViewerService documentViewerService)
        {
            this.documentViewModel = documentViewModel;
            this.documentViewerService = documentViewerService;

            this.AttachModel(this.documentViewModel);
        }

        /// <summary>
        /// Attach model to view
        /// </summary>
        /// <param name="documentViewModel">Document view model</param>
        internal void AttachModel(DocumentViewModel documentViewModel)
        {
            // The file list comes from the viewer service once, when the model is attached.
            this.documentViewModel.CollectionFileName = this.documentViewerService.FileName;
            this.documentViewModel.OpenSelectedFileName = new RelayCommand<object>(this.OpenSelectedFileName, this.CanOpenSelectedFileName);
            this.documentViewModel.DisplayTitle = "Document Viewer";
        }

        /// <summary>
        /// Openeds the selected file name.
        /// </summary>
        /// <param name="model">The model</param>
        private void OpenSelectedFileName(object model)
        {
        }

        /// <summary>
        /// Determines whether this instance [can open selected file name] the specified model.
        /// </summary>
        /// <param name="model">The model</param>
        /// <returns>
        ///   <c>true</c> if this instance [can open selected file name] the specified model; otherwise, <c>false</c>.
        /// </returns>
        private bool CanOpenSelectedFileName(object model)
        {
            if (this.documentViewModel.SelectedFileName != null)
            {
                // This method both checks and sets the path: it updates FileName each time command
                // state is re-queried. The folder is always refDocs/1, because intId never
                // changes.
                this.documentViewModel.FileName = this.imageDirectory + "\\refDocs\\" + this.intId.ToString() + "\\" + this.documentViewModel.SelectedFileName.FileName;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows this instance.
        /// </summary>
        internal void Show()
        {
            this.documentViewModel.Show();
        }

        /// <summary>
        /// Close this instance.
        /// </summary>
        internal void Close()
        {
            this.documentViewModel.Close();
        }
    }
}
