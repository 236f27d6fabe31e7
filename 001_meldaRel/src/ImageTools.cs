using System;
using System.IO;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DIImage = System.Drawing.Image;

namespace meldaRel
{
    public class ImageTools
    {
        private static BitmapFrame ResizeImage(BitmapFrame bitmapFrameSource, Rect bounds, int newWidth)
        {
            if (bounds.Width > newWidth)
            {   //resize width
                // Stretch is the width ratio, and the height is divided by the same ratio to keep
                // the aspect. For example, bounds 1000x200 with newWidth 500 gives stretch 2 and
                // newHeight 100.
                double stretch = bounds.Width / newWidth;
                int newHeight = Convert.ToInt32(Math.Round(bounds.Height / stretch));

                //resize
                TransformedBitmap tb = new TransformedBitmap();
                tb.BeginInit();
                tb.Source = bitmapFrameSource;
                // The scale is multiplied by 96/Dpi because the transform works in
                // device-independent units. At 96 DPI the factor is exactly newWidth/bounds.Width.
                ScaleTransform transform = new ScaleTransform((newWidth / bounds.Width) * 96 / bitmapFrameSource.DpiX, (newHeight / bounds.Height) * 96 / bitmapFrameSource.DpiY);
                tb.Transform = transform;
                tb.EndInit();

                return BitmapFrame.Create(tb);
            }
            // Frames no wider than newWidth are returned unchanged, so narrow ink is never
            // enlarged.
            return bitmapFrameSource;
        }

        private static StrokeCollection InkAsStrokes(byte[] imageAsByte)
        {
            using (MemoryStream ms = new MemoryStream(imageAsByte))
            {
                return new StrokeCollection(ms);
            }
        }

        public static DIImage ByteArrayToImage(byte[] byteArray)
        {
            MemoryStream ms = new MemoryStream(byteArray);
            // The source stream is left open for the lifetime of the returned image.
            return DIImage.FromStream(ms);
        }

        public static string ImageToBase64(DIImage image, System.Drawing.Imaging.ImageFormat format)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Convert Image to byte[]
                image.Save(ms, format);
                // ToArray copies the whole stream whatever its position after Save.
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        public static BitmapFrame ConvertStokesToBitmapFrame(StrokeCollection inkStrokes)
        {
            BitmapFrame bitmapFrame;

            double desiredWidth = 500;
            double drawingWidth = 1;      //from the InkStrokes
            double drawingHeight = 1;

            Rect theImgConstraints = new Rect(0, 0, 2000, 300);

            try
            {
                Rect bound = inkStrokes.GetBounds();
                // Ink bounds larger than 2000x300 are replaced by that fixed rectangle at origin
                // 0,0, so the translate below no longer follows the strokes' real position.
                if (bound.Height > theImgConstraints.Height || bound.Width > theImgConstraints.Width)
                    bound = theImgConstraints;
                // Empty or degenerate bounds keep the size at 1, so the RenderTargetBitmap always
                // has at least 1x1 pixels.
                if (bound.Width >= 1)
                    drawingWidth = bound.Width;
                if (bound.Height >= 1)
                    drawingHeight = bound.Height;

                DrawingVisual drawingVisual = new DrawingVisual();

                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    // Shifting by the bounds origin puts the top-left of the ink at pixel 0,0 of
                    // the bitmap.
                    drawingContext.PushTransform(new TranslateTransform(-bound.X, -bound.Y));

                    // The white rectangle is drawn before the strokes so the ink sits on top of a
                    // solid background instead of transparency.
                    drawingContext.DrawRectangle(Brushes.White, null, bound);
                    inkStrokes.Draw(drawingContext);
                    drawingContext.Close();
                }

                // Resize the Image as an RTB (no other way to get data back out)
                RenderTargetBitmap encodingTarget = new RenderTargetBitmap(Convert.ToInt32(drawingWidth), Convert.ToInt32(drawingHeight), 96, 96, PixelFormats.Default);
                
                //Render takes the values from the current properties of drawingVisual and pipes it back into copiedImage
                encodingTarget.Render(drawingVisual);

                //@Hack: There is an issue with the sizing of pixels. I have no reason why it doesn't properly adjust in a table, but does for a 1:1 ratio.
                //  So I have a resize perform after the data has been copied from the win visual to a render target bitmap and then I perform another render on this new image.
                bitmapFrame = ResizeImage(BitmapFrame.Create(encodingTarget), bound, Convert.ToInt32(desiredWidth));
            }
            catch (Exception errorMsg)
            {
                // Any render failure is rethrown with the original exception text added to the
                // message.
                throw new ComConfigurationException("Failure Converting Strokes to RenderTarget. " + errorMsg.ToString());
            }

            return bitmapFrame;
        }

        public static byte[] ConvertInkToGIF(byte[] imageAsByte)
        {
            byte[] bitMap;
            // This runs outside the try below, so stroke parsing and rendering failures surface
            // with their own messages and not as encoding failures.
            BitmapFrame bitmapFrame = ConvertStokesToBitmapFrame(InkAsStrokes(imageAsByte));

            try
            {
                GifBitmapEncoder encoder = new GifBitmapEncoder();
                encoder.Frames.Add(bitmapFrame);

                // Place encoded bittmap into a byte array
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    encoder.Save(memoryStream);
                    bitMap = memoryStream.ToArray();
                }
            }
            catch (Exception e)
            {
                throw new ComConfigurationException("Failure Encoding Bitmap Image. " + e.ToString());
            }

            return bitMap;
        }
    }

}
