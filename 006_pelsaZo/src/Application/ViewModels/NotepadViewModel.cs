/*
 * Holds the bindable state of the notepad window: the background images offered, the one chosen,
 * the image bytes shown, and the save and cancel commands. Each setter raises a change
 * notification even when the value is unchanged.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Domain;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Notepad window: the ink notes drawn over a chosen background image.
    /// </summary>
    public class NotepadViewModel : BaseViewModel<INotepadView>
    {
        private ObservableCollection<LookupValue> backgroundImages;
        /// <summary>
        /// Setting the chosen background does not load BackgroundImageBytes. The two are set
        /// separately, so the shown image changes only when the bytes are assigned.
        /// </summary>
        private LookupValue selectedBackgroundValue;
        private byte[] backgroundImageBytes;

        public NotepadViewModel(INotepadView view) : base(view)
        {
        }

        public ObservableCollection<LookupValue> BackgroundImages
        {
            get { return backgroundImages; }
            set
            {
                backgroundImages = value;
                RaisePropertyChanged("BackgroundImages");
            }
        }

        public LookupValue SelectedBackgroundValue
        {
            get { return selectedBackgroundValue; }
            set
            {
                selectedBackgroundValue = value;
                RaisePropertyChanged("SelectedBackgroundValue");
            }
        }

        public byte[] BackgroundImageBytes
        {
            get { return backgroundImageBytes; }
            set
            {
                backgroundImageBytes = value;
                RaisePropertyChanged("BackgroundImageBytes");
            }
        }

        public ICommand SaveCommand { get; set; }

        public ICommand CancelCommand { get; set; }
    }
}
