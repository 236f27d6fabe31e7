/*
 * Describes a document to show by its id, display name and file name, and derives the file type
 * from the file name; no setter raises PropertyChanged.
 */
using pelsaZo.Framework;
namespace pelsaZo.Domain
{
    /// <summary>
    /// DocumentViewer class
    /// </summary>
    public class DocumentViewer : Model
    {
        private decimal id;
        private string fileName;
        private string name;
        private string fileType;

        public decimal Id
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
            }
        }

        /// <summary>
        /// Reading FileName also sets fileType to the text after the last dot, for example
        /// "scan.pdf" gives index 4 and so "pdf". A name with no dot gives index -1, so the whole
        /// name becomes the type.
        /// </summary>
        public string FileName
        {
            get
            {
                if (fileName != null)
                {
                  fileType = fileName.Substring(fileName.LastIndexOf('.') + 1);
                }
                return fileName;
            }

            set
            {
                fileName = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        /// <summary>
        /// Read-only, and null until FileName has been read while holding a non-null value.
        /// </summary>
        public string FileType
        {
            get
            {
                return fileType;
            }
        }
    }
}
