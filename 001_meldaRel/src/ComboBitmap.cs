/*
 * Stitches bitmaps into one image and cuts an image back into slices. Add grows the running width
 * and height according to the mode, and Merge paints every collected bitmap onto a canvas of that
 * size. Split trims white margins from the merged or loaded image, then crops it into pieces; in
 * vertical mode each piece ends on a white row where one exists. Add and Split both append to the
 * same images list, and Dispose releases everything in it together with finalImage.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace meldaRel
{
    public class ComboBitmap : IDisposable
    {
        /// <summary>
        /// Running canvas size built up by Add and read by Merge; it is never reset, so a second
        /// batch of Add calls grows on top of the first.
        /// </summary>
        private int width;
        private int height;
        /// <summary>
        /// Holds the bitmaps passed to Add and the slices produced by Split; this object disposes
        /// all of them.
        /// </summary>
        private readonly List<Bitmap> images = new List<Bitmap>();
        private Bitmap finalImage;
        /// <summary>
        /// Defaults to Vertical, the enum's first value, when SetMode is never called.
        /// </summary>
        private Mode currentMode;

        public ComboBitmap()
        {
        }

        /// <summary>
        /// Loads encoded image bytes straight into finalImage, so Split(int, int) can cut them
        /// without a Merge.
        /// </summary>
        public ComboBitmap(byte[] image)
        {
            // The source stream is left open for the lifetime of the bitmap.
            finalImage = new Bitmap(new MemoryStream(image));
        }

        public enum Mode
        {
            Vertical,
            Horizontal
        }

        /// <summary>
        /// Call before Add: Add sizes the canvas by the mode in effect at each call, while Merge
        /// and Split read only the current mode.
        /// </summary>
        public void SetMode(Mode setting) 
        {
            currentMode = setting;
        }

        public void Add(Bitmap bitmap)
        {
            // Vertical stacks images, so heights add up and the width is the widest. For 100x50
            // then 80x30 the canvas becomes 100x80; horizontal mode would give 180x50.
            if (currentMode == Mode.Vertical)
            {
                height += bitmap.Height;
                width = bitmap.Width > width ? bitmap.Width : width;
            }
            else
            {
                width += bitmap.Width;
                height = bitmap.Height > height ? bitmap.Height : height;
            }
            
            images.Add(bitmap);
        }

        public Bitmap Merge()
        {
            finalImage = new Bitmap(width, height);

            int offsetX = 0;
            int offsetY = 0;

            try
            {
                using (var g = Graphics.FromImage(finalImage))
                {
                    // Areas not covered by narrower or shorter images stay transparent.
                    g.Clear(Color.Transparent);

                    foreach (var image in images)
                    {
                        g.DrawImage(image, new Rectangle(offsetX, offsetY, image.Width, image.Height));
                        // Each image starts where the previous one ended along the stacking axis;
                        // the other offset stays 0.
                        offsetX += currentMode.Equals(Mode.Vertical) ? 0 : image.Width;
                        offsetY += currentMode.Equals(Mode.Vertical) ? image.Height : 0;
                    }
                }
            }
            catch
            {
                // Releases the half-drawn canvas before rethrowing, so the caller still gets the
                // original exception.
                finalImage?.Dispose();
                throw;
            }

            return finalImage;
        }

        public List<Bitmap> Split(int desiredWidth, int desiredHeight)
        {
            return Split(finalImage, desiredWidth, desiredHeight);
        }

        public List<Bitmap> Split(Bitmap bmp, int desiredWidth, int desiredHeight)
        {
            int offsetX = 0;
            int offsetY = 0;

            // TrimWhiteSpace returns null when nothing is left to crop, and the untrimmed bitmap
            // is used instead.
            bmp = TrimWhiteSpace(bmp) ?? bmp;

            while (offsetX < bmp.Width && offsetY < bmp.Height)
            {
                // Clamps the slice to the rows left. For example, 250 rows with desiredHeight 100
                // give 100, 100 and 50 before white-row adjustment.
                int desiredImageHeight = desiredHeight > bmp.Height - offsetY ? bmp.Height - offsetY : desiredHeight;
                
                if(currentMode.Equals(Mode.Vertical))
                {
                    // Shortens the slice so it ends on the lowest white row above its bottom edge,
                    // which avoids cutting through drawn content; if none is found the height is
                    // kept.
                    desiredImageHeight = FindWhiteRowFromEnd(bmp, offsetY, offsetY + desiredImageHeight) - offsetY;
                }

                int desiredImageWidth = desiredWidth > bmp.Width - offsetX ? bmp.Width - offsetX : desiredWidth;

                images.Add(Crop(bmp, offsetX, offsetY, desiredImageWidth, desiredImageHeight));
                // Vertical mode walks down with full-width slices, and horizontal mode walks right
                // with slices at the top; the loop stops once the offset reaches the edge.
                offsetX = currentMode.Equals(Mode.Vertical) ? 0 : offsetX + desiredImageWidth;
                offsetY = currentMode.Equals(Mode.Vertical) ? offsetY + desiredImageHeight : 0;
            }

            // The returned list is the shared images list, so it also holds any bitmaps given to
            // Add.
            return images;
        }

        public Bitmap TrimWhiteSpace(Bitmap bmp)
        {
            var width = bmp.Width;
            var height = bmp.Height;
            // A row or column counts as white only when every pixel has brightness 1;
            // GetBrightness ignores alpha, so transparent pixels left by Clear count as white too.
            Func<int, bool> RowIsWhiteSpace = (row) => {
                for (int i = 0; i < width; i++)
                {
                    var color = bmp.GetPixel(i, row);

                    if (color.GetBrightness() < 1)
                    {
                        return false;
                    }
                }
                return true;
            };
            
            Func<int, bool> ColIsWhiteSpace = (col) => {
                for (int i = 0; i < height; i++)
                {
                    var color = bmp.GetPixel(col, i);
                    if (color.GetBrightness() < 1)
                    {
                        return false;
                    }
                }
                return true;
            };

            // Scans inward from each edge for the first non-white row and column; if all rows are
            // white the bounds stay 0.
            int minY = 0;
            for (int i = 0; i < height; i++)
            {
                if (!RowIsWhiteSpace(i))
                {
                    minY = i;
                    break;
                }
            }

            int maxY = 0;
            for (int i = height - 1; i >= 0; i--)
            {
                if (!RowIsWhiteSpace(i))
                {
                    maxY = i;
                    break;
                }
            }

            int minX = 0;
            int maxX = 0;

            for (int i = 0; i < width; i++)  
            {
                if (!ColIsWhiteSpace(i))
                {
                    minX = i;
                    break;
                }
            }

            for (int i = width - 1; i >= 0; i--)
            {
                if (!ColIsWhiteSpace(i))
                {
                    maxX = i;
                    break;
                }
            }

            int newWidth = maxX - minX;
            int newHeight = maxY - minY;

            // An all-white image yields zero size here, so null is returned instead of an empty
            // crop.
            if (newWidth == 0 || newHeight == 0)
            {
                return null;
            }

            return Crop(bmp, minX, minY, newWidth, newHeight);
        }

        private Bitmap Crop(Bitmap bmp, int leftCorner, int topCorner, int width, int height)
        {
            Bitmap cropped;
            try
            {
                
                cropped = new Bitmap(width, height);
                using (var g = Graphics.FromImage(cropped))
                {
                    g.Clear(Color.Transparent);

                    // Copies the source rectangle at its pixel size to the origin of the new
                    // bitmap.
                    g.DrawImage(bmp, new RectangleF(0, 0, width, height), new RectangleF(leftCorner, topCorner, width, height), GraphicsUnit.Pixel);
                }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown with the requested rectangle, the source size and the
                // original exception text in the message.
                throw new ComConfigurationException($@"OffSetX: {leftCorner}, OffsetY: {topCorner}, DesiredWidth: {width}, DesiredHeight: {height}, BMPWidth: {bmp.Width}, BMPHeight: {bmp.Height}" + " " + ex);
            }
            return cropped;
        }

        /// <summary>
        /// Finds white row starting from startSearchFrom and going to startSearchTo.
        /// </summary>
        /// <param name="bmp">Bitmap which is being checked</param>
        /// <param name="startSearchTo">Set this to the last row in the chart</param>
        /// <param name="startSearchFrom">Set this to the desirable height in the chart</param>
        /// <returns>The new desirable height which puts the chart on a white line break</returns>
        private int FindWhiteRowFromEnd(Bitmap bmp, int startSearchTo, int startSearchFrom)
        {
            var foundWhiteRow = startSearchFrom;
            var rowIsWhite = true;

            // Walks upward from the row just above startSearchFrom and stops at the first white
            // row. With startSearchTo 0 and startSearchFrom 100, a white row 80 returns 80.
            while (rowIsWhite && foundWhiteRow > startSearchTo)
            {
                foundWhiteRow--;
                var whiteRow = true;

                for (int i = 0; i < bmp.Width - 1; i++)
                {
                    var color = bmp.GetPixel(i, foundWhiteRow);
                    if (color.GetBrightness() < 1f)
                    {
                        whiteRow = false;
                    }
                }

                if (whiteRow)
                {
                    rowIsWhite = false;
                }
            }

            // Reaching the lower bound means no usable white row was found, so the original end is
            // returned and the slice keeps its full height.
            if (foundWhiteRow == startSearchTo)
            {
                foundWhiteRow = startSearchFrom;
            }

            return foundWhiteRow;
        }

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed bitmaps are released only on an explicit Dispose; the finalizer passes false and
        /// nothing is done here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                finalImage?.Dispose();

                // This includes bitmaps the caller passed to Add, so they must not be used after
                // this object is disposed.
                foreach (var image in images)
                {
                    image.Dispose();
                }
            }
        }

        ~ComboBitmap()
        {
            Dispose(false);
        }
               
        #endregion
    }
}
