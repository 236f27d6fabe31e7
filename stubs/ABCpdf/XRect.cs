// Stand-in for WebSupergoo.ABCpdf10.Objects.XRect (ABCpdf 10): a rectangle in points, origin at the page's bottom left.
using System;
using System.Globalization;

namespace WebSupergoo.ABCpdf10
{
    /// <summary>A rectangle given as two corners "x1 y1 x2 y2" in points; the corners may come in any order.</summary>
    public class XRect
    {
        internal double Left { get; private set; }

        internal double Bottom { get; private set; }

        internal double Right { get; private set; }

        internal double Top { get; private set; }

        public double Width
        {
            get { return this.Right - this.Left; }
        }

        public double Height
        {
            get { return this.Top - this.Bottom; }
        }

        /// <summary>"left bottom right top"; set from any two opposite corners (numbers in the current culture, as callers build them).</summary>
        public string String
        {
            get
            {
                return string.Join(" ", this.Left, this.Bottom, this.Right, this.Top);
            }

            set
            {
                var parts = (value ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length != 4)
                {
                    throw new FormatException("A rectangle needs four numbers: \"" + value + "\"");
                }

                var n = new double[4];
                for (int i = 0; i < 4; i++)
                {
                    n[i] = double.Parse(parts[i], NumberStyles.Float, CultureInfo.CurrentCulture);
                }

                this.Left = Math.Min(n[0], n[2]);
                this.Right = Math.Max(n[0], n[2]);
                this.Bottom = Math.Min(n[1], n[3]);
                this.Top = Math.Max(n[1], n[3]);
            }
        }
    }
}
