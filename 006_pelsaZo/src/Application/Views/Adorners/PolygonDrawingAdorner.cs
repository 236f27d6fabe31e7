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

        #endregion

        #region Protected Methods

        /// <summary>
        /// polygonGeometry is never assigned in this class, so DrawGeometry is called with a null
        /// geometry.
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
