using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// PDF form signature tab.
    /// </summary>
    public class PdfSignatureViewModel : BaseViewModel
    {
        private bool isPdfSignatureChanged;

        /// <summary>
        /// True while a signature on the form is not saved.
        /// </summary>
        public bool IsPdfSignatureChanged
        {
            get { return isPdfSignatureChanged; }
            set
            {
                isPdfSignatureChanged = value;
                RaisePropertyChanged("IsPdfSignatureChanged");
            }
        }

        public ICommand SaveFormCommand { get; set; }
    }
}
