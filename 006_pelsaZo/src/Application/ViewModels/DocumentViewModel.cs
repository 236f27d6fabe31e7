/*
 * Holds the state a document viewer view binds to: a collection of DocumentViewer entries, the
 * entry currently selected, an open command, and a file name and path. Only the collection and the
 * selection raise change notifications. The command, the name and the path are plain stored
 * values, so a bound view sees changes to them only when it reads them again.
 */
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    public class DocumentViewModel : ViewModel<IDocumentViewerView>
    {
        #region Private Fields

        /// <summary>
        /// Null until a caller assigns it; nothing in this class creates an empty collection.
        /// </summary>
        private ObservableCollection<DocumentViewer> collectionFileName;
        private DocumentViewer selectedFileName;
        private ICommand openSelectedFileName;
       private string fileName = null;
       private string filePath = null;

        #endregion

        public DocumentViewModel(IDocumentViewerView view)
            : base(view)
        {
        }

        public ObservableCollection<DocumentViewer> CollectionFileName
        {
            get { return this.collectionFileName; }
            set
            {
                collectionFileName = value;
                RaisePropertyChanged("CollectionFileName");
            }
        }

        public DocumentViewer SelectedFileName
        {
            get { return this.selectedFileName; }
            set
            {
                selectedFileName = value;
                RaisePropertyChanged("SelectedFileName");
            }
        }
        public ICommand OpenSelectedFileName
        {
            get { return this.openSelectedFileName; }
            set
            {
                openSelectedFileName = value;
            }
        }

        /// <summary>
        /// Starts null, like FilePath, and its setter raises no change notification.
        /// </summary>
        public string FileName
        {
            get { return this.fileName; }
            set
            {
                fileName = value;                
            }
        }

        public string FilePath
        {
            get { return this.filePath; }
            set
            {
                filePath = value;
            }
        }


    }
}
