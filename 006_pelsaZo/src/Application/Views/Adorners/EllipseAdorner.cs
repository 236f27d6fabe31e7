/*
 * Draws an ellipse highlight whose full width and height come from Size. When no brush is given it
 * uses a pale aqua fill, and it always uses a navy outline. Contains tests only the ellipse's
 * bounding box, and Clear hides the adorner by setting its opacity to 0.
 */
#region

using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using pelsaZo.Application.ViewModels;

#endregion

namespace pelsaZo.Application.Views.Adorners {
    /// <summary>
    /// Highlight overlay drawn as an ellipse. Location is used as the centre both when drawing and
    /// in Contains.
    /// </summary>
    public class EllipseAdorner : Adorner, IAdorner {
        private UIElement _adornedElement;
        private SolidColorBrush renderBrush;
        public HumanBodyPart BodyPartId { get; set; }

        public Point Location { get; set; }

        public Size Size { get; set; }

        public string BodyPartName { get; set; }

        public bool IsSubBodyPart { get; set; }

        public bool HasSubBodyPart { get; set; }

        public bool IsAssessed { get; set; }

        public SolidColorBrush RenderBrush {
            get => renderBrush;

            set => renderBrush = value;
        }

        #region Constructors

        public EllipseAdorner(UIElement adornedElement, HumanBodyPart bodyPart, Point location, Size size) : base(
            adornedElement) {
            _adornedElement = adornedElement;
            this.BodyPartId = bodyPart;
            // Name takes the body part's enum text, giving each highlight a name that matches its
            // part.
            Name = bodyPart.ToString();
            Location = location;
            Size = size;
            IsClipEnabled = true;
        }

        #endregion

        #region IAdorner Members

        /// <summary>
        /// Box test around the centre: Location (50,50) with Size 20 x 10 accepts X from 40 to 60
        /// and Y from 45 to 55, edges included, so corners outside the ellipse still count.
        /// </summary>
        public bool Contains(Point location) {
            if (location.X >= Location.X - Size.Width / 2) {
                if (location.X <= Location.X + Size.Width / 2) {
                    if (location.Y >= Location.Y - Size.Height / 2) {
                        if (location.Y <= Location.Y + Size.Height / 2) {
                            return true;
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }

        #endregion

        #region Protected Methods

        protected override void OnRender(DrawingContext drawingContext) {
            var renderRect = new Rect(_adornedElement.DesiredSize);
            // With no brush set, an aqua fill at 0.2 opacity is created once and kept in the
            // shared field.
            if (renderBrush == null) {
                renderBrush = new SolidColorBrush(Colors.Aqua);
                renderBrush.Opacity = .2D;
            }

            var borderPen = new Pen(new SolidColorBrush(Colors.Navy), 1.5D);
            var radiusX = Size.Width / 2;
            var radiusY = Size.Height / 2;

            drawingContext.DrawEllipse(renderBrush, borderPen, Location, radiusX, radiusY);
        }

        #endregion

        /// <summary>
        /// Only opacity changes. Brush, size and position stay, so raising Opacity again shows the
        /// same ellipse.
        /// </summary>
        public void Clear() {
            Opacity = 0;
        }
    }
}
