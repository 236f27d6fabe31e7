#region

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using pelsaZo.Application.ViewModels;

#endregion

namespace pelsaZo.Application.Views.Adorners {
    /// <summary>
    /// Drawing adorner whose own OnRender paints polygonGeometry with a thin maroon outline in
    /// place of the base rectangle.
    /// </summary>
    public class PolygonDrawingAdorner : DrawingAdorner {
        private SolidColorBrush renderBrush;
        private PathGeometry polygonGeometry;

        #region Constructors

        public PolygonDrawingAdorner(Image adornedImage, HumanBodyPart bodyPart, Point adornerLocation,
            Size adornerSize) : base(adornedImage, bodyPart, adornerLocation, adornerSize) {
        }

        /// <summary>
        /// A region outlined by the closed polygon through points (image coordinates); location
        /// and size are its bounding box.
        /// </summary>
        public PolygonDrawingAdorner(Image adornedImage, HumanBodyPart bodyPart, Point adornerLocation,
            Size adornerSize, Point[] points) : this(adornedImage, bodyPart, adornerLocation, adornerSize) {
            var figure = new PathFigure { StartPoint = points[0], IsClosed = true };
            for (int i = 1; i < points.Length; i++) {
                figure.Segments.Add(new LineSegment(points[i], true));
            }

            polygonGeometry = new PathGeometry();
            polygonGeometry.Figures.Add(figure);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Only an adorner made with points has a polygon; without one DrawGeometry draws nothing.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext) {
            if (renderBrush == null) {
                renderBrush = new SolidColorBrush(Colors.Transparent);
            }

            var borderPen = new Pen(new SolidColorBrush(Colors.Maroon), .5D);
            drawingContext.DrawGeometry(renderBrush, borderPen, polygonGeometry);
        }

        #endregion
    }
}
