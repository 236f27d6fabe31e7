/*
 * Holds the bindable state of the custom signature forms tab and turns a tab's ink into PNG bytes.
 * Tabs enter SignatureTab through AddSignatureTab, and GetImageData renders one tab's strokes for
 * saving. The button flags all start false. Lookups is created once in the constructor and is
 * never replaced.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using pelsaZo.Domain;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Custom (non-PDF) signature forms tab: the form text with its placeholders filled, one ink
    /// signature tab per signature the form asks for, and the save, lock, clear and delete commands.
    /// </summary>
    public class NonPdfSignatureViewModel : BaseViewModel
    {
        private string formText;
        /// <summary>
        /// Starts as an empty collection, so AddSignatureTab can add to it before anything assigns
        /// the property.
        /// </summary>
        private ObservableCollection<SignatureTabItem> signatureTab = new ObservableCollection<SignatureTabItem>();
        private bool isSaveEnabled;
        private bool isSaveFormEnabled;
        private bool isLockEnabled;
        private bool isClearEnabled;
        private bool isDeleteEnabled;
        private bool isSignaturePending;

        public NonPdfSignatureViewModel()
        {
            // Declared with new, so code that reaches this object through its base type gets the
            // base's member, not the list made here.
            Lookups = new LookupDynamicList();
        }

        public string FormText
        {
            get { return formText; }
            set
            {
                formText = value;
                RaisePropertyChanged("FormText");
            }
        }

        /// <summary>
        /// Created here: the controller clears and refills it.
        /// </summary>
        public ObservableCollection<SignatureTabItem> SignatureTab
        {
            get { return signatureTab; }
            set
            {
                signatureTab = value;
                RaisePropertyChanged("SignatureTab");
            }
        }

        public bool IsSaveEnabled
        {
            get { return isSaveEnabled; }
            set
            {
                isSaveEnabled = value;
                RaisePropertyChanged("IsSaveEnabled");
            }
        }

        public bool IsSaveFormEnabled
        {
            get { return isSaveFormEnabled; }
            set
            {
                isSaveFormEnabled = value;
                RaisePropertyChanged("IsSaveFormEnabled");
            }
        }

        public bool IsLockEnabled
        {
            get { return isLockEnabled; }
            set
            {
                isLockEnabled = value;
                RaisePropertyChanged("IsLockEnabled");
            }
        }

        public bool IsClearEnabled
        {
            get { return isClearEnabled; }
            set
            {
                isClearEnabled = value;
                RaisePropertyChanged("IsClearEnabled");
            }
        }

        public bool IsDeleteEnabled
        {
            get { return isDeleteEnabled; }
            set
            {
                isDeleteEnabled = value;
                RaisePropertyChanged("IsDeleteEnabled");
            }
        }

        public bool IsSignaturePending
        {
            get { return isSignaturePending; }
            set
            {
                isSignaturePending = value;
                RaisePropertyChanged("IsSignaturePending");
            }
        }

        public ICommand SaveFormCommand { get; set; }

        public ICommand LockFormCommand { get; set; }

        public ICommand ClearFormCommand { get; set; }

        public ICommand DeleteFormCommand { get; set; }

        /// <summary>
        /// The form and saved-form lists, kept by name.
        /// </summary>
        public new LookupDynamicList Lookups { get; private set; }

        /// <summary>
        /// Adds a signature tab; the first tab added is the selected one.
        /// </summary>
        public void AddSignatureTab(SignatureTabItem signatureTab)
        {
            // Every tab passed in has its flag overwritten, and it is true only when the
            // collection is empty. Adding A, B and C after a clear leaves A selected and B and C
            // not, so each fresh fill starts on its first tab.
            signatureTab.IsTabItemSelected = SignatureTab.Count == 0;
            SignatureTab.Add(signatureTab);
        }

        /// <summary>
        /// The tab's ink signature drawn black on white as PNG bytes; null when the tab has no
        /// strokes.
        /// </summary>
        public byte[] GetImageData(SignatureTabItem tabItem)
        {
            // A missing tab, a missing stroke set or an empty one gives null; with no strokes
            // there is nothing to size the image from.
            if (tabItem?.Signature == null || tabItem.Signature.Count == 0)
            {
                return null;
            }
            // The image spans from the origin to the far right and bottom edges of the ink, so
            // blank space left of and above the strokes is kept.
            Rect bounds = tabItem.Signature.GetBounds();
            var visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                // The white fill is drawn first so the strokes land on top of it; without it,
                // unpainted pixels would stay transparent in the PNG.
                context.DrawRectangle(Brushes.White, null, new Rect(0, 0, bounds.Right, bounds.Bottom));
                tabItem.Signature.Draw(context);
            }
            // The using block has closed the drawing context, which commits its content before
            // rendering. Sizes are rounded up at 96 DPI, one pixel per unit: ink reaching x 240.3
            // and y 80 gives a 241 by 80 bitmap, so the last partial pixel is not cut off.
            var bitmap = new RenderTargetBitmap((int)System.Math.Ceiling(bounds.Right), (int)System.Math.Ceiling(bounds.Bottom), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }
    }
}
