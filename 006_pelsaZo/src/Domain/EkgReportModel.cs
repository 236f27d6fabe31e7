/*
 * Holds one EKG report for display and selection: file name, raw image bytes, report id, display
 * name, a Bitmap copy and a selected flag, each setter calling RaisePropertyChanged with its own
 * property name.
 */
using pelsaZo.Framework;
using System.Drawing;
namespace pelsaZo.Domain
{
    /// <summary>
    /// Class for EKG report model
    /// </summary>
    public class EkgReportModel : Model
    {
        private string fileName;
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; RaisePropertyChanged("FileName"); }
        }

        /// <summary>
        /// Image and ImageBitMap are stored independently; assigning one does not build or clear
        /// the other.
        /// </summary>
        private byte[] image;
        public byte[] Image
        {
            get { return image; }
            set { image = value; RaisePropertyChanged("Image"); }
        }

        /// <summary>
        /// ReportId is a long, unlike the decimal ids used by the other models here.
        /// </summary>
        private long _reportId;
        public long ReportId
        {
            get { return _reportId; }
            set { _reportId = value; RaisePropertyChanged("ReportId"); }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; RaisePropertyChanged("IsSelected"); }
        }

        private string displayName;
        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; RaisePropertyChanged("DisplayName"); }
        }

        private Bitmap imageBitmap;
        public Bitmap ImageBitMap
        {
            get { return imageBitmap; }
            set { imageBitmap = value; RaisePropertyChanged("ImageBitMap"); }
        }

    }
}
