/*
 * Sketch pad window behind INotepadView: the user draws on an InkCanvas over an optional
 * background image. GetInkNotes turns the strokes and the chosen background id into one binary
 * blob, and DeserializedImageStroke reads such a blob back into an ImageStroke, whose strokes
 * ShowExistingInkNotes puts back on the canvas. ConstructBitmap sets the background from image
 * bytes, and GetImageData renders the canvas with its background and ink into PNG bytes. The
 * background id comes from the NotepadViewModel in DataContext.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Domain;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for NotepadWindow.xaml: the sketch pad. The ink is stored as an
    /// ImageStroke (strokes in ink serialized format plus the background image id), and the pad
    /// as drawn as a PNG.
    /// </summary>
    public partial class NotepadWindow : WindowBase, INotepadView
    {
        public NotepadWindow()
        {
            InitializeComponent();
            // These come after InitializeComponent so they override the markup; a 1920x1080 screen
            // gives 777.6 by 1420.8.
            Height = SystemParameters.PrimaryScreenHeight * 0.72;
            Width = SystemParameters.PrimaryScreenWidth * 0.74;
        }

        /// <summary>
        /// The canvas's live collection, not a copy, so changes made through it show on the pad.
        /// </summary>
        public StrokeCollection GetInkStrokes
        {
            get { return inkCanvas.Strokes; }
        }

        /// <summary>
        /// The strokes and the chosen background (0 for none), serialized as one ImageStroke.
        /// </summary>
        public byte[] GetInkNotes()
        {
            // The id is read at save time, so the saved blob records whatever background is
            // selected in the view model at that moment.
            var imageStroke = new ImageStroke { BackgroundImageId = SelectedBackgroundId() };
            using (var strokes = new MemoryStream())
            {
                // The strokes are written in ink serialized format to their own stream first, and
                // their bytes become one field of the object serialized below.
                inkCanvas.Strokes.Save(strokes);
                imageStroke.Strokes = strokes.ToArray();
            }

            using (var stream = new MemoryStream())
            {
                // The whole ImageStroke, including the stroke bytes, becomes one blob;
                // DeserializedImageStroke reads it back.
                new BinaryFormatter().Serialize(stream, imageStroke);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Shows the background image; null bytes leave the pad plain white.
        /// </summary>
        public void ConstructBitmap(byte[] imageData)
        {
            // Both null and zero-length data clear any earlier background to plain white.
            if (imageData == null || imageData.Length == 0)
            {
                inkCanvas.Background = Brushes.White;
                return;
            }

            var bitmap = new BitmapImage();
            using (var stream = new MemoryStream(imageData))
            {
                bitmap.BeginInit();
                // OnLoad reads the whole image during EndInit, so the bitmap stays usable after
                // the using block disposes the stream.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
            }
            // The image brush uses its default stretch, so the image is fitted to the canvas
            // rather than shown at its pixel size.
            inkCanvas.Background = new ImageBrush(bitmap);
        }

        public void ShowExistingInkNotes(ImageStroke imageStrokeObject)
        {
            // When there are no stroke bytes, the strokes already on the canvas stay as they are;
            // they are not cleared.
            if (imageStrokeObject != null && imageStrokeObject.Strokes != null && imageStrokeObject.Strokes.Length > 0)
            {
                using (var stream = new MemoryStream(imageStrokeObject.Strokes))
                {
                    // The collection is replaced, not merged, so loading a saved note drops any
                    // ink drawn before.
                    inkCanvas.Strokes = new StrokeCollection(stream);
                }
            }
        }

        public ImageStroke DeserializedImageStroke(byte[] imageStrokes)
        {
            using (var stream = new MemoryStream(imageStrokes))
            {
                // The as-cast gives null when the blob holds some other type; null input makes the
                // MemoryStream constructor throw.
                return new BinaryFormatter().Deserialize(stream) as ImageStroke;
            }
        }

        /// <summary>
        /// The pad as drawn (background and ink) as a PNG.
        /// </summary>
        public byte[] GetImageData()
        {
            // The casts drop fractions: an 800.7 by 600.4 canvas renders as 800 by 600 pixels.
            int width = (int)inkCanvas.ActualWidth;
            int height = (int)inkCanvas.ActualHeight;
            // Before layout, ActualWidth and ActualHeight are 0, so callers get null instead of an
            // empty image.
            if (width <= 0 || height <= 0)
            {
                return null;
            }

            // At 96 DPI one device-independent unit is one pixel, so the PNG has the canvas's
            // on-screen size.
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(inkCanvas);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }

        private int SelectedBackgroundId()
        {
            var model = DataContext as NotepadViewModel;
            int id;
            // Without a view model, without a selection, or with a value that is not whole-number
            // text the id is 0: "12" gives 12, "abc" gives 0.
            return model != null && model.SelectedBackgroundValue != null && int.TryParse(model.SelectedBackgroundValue.Value.ToSafeString(), out id) ? id : 0;
        }
    }
}
