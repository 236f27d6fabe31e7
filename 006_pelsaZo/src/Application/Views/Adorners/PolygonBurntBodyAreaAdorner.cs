/*
 * Adds a Points array to the rectangular burn adorner and only stores it, so colouring,
 * percentages, hit testing and drawing all come from the base class.
 */
#region

using System.Windows;
using pelsaZo.Application.ViewModels;

#endregion

namespace pelsaZo.Application.Views.Adorners {
    public class PolygonBurntBodyAreaAdorner : BurntBodyAreaAdorner {
        public Point[] Points { get; set; }

        #region Constructors

        public PolygonBurntBodyAreaAdorner(UIElement adornedElement, HumanBodyPart bodyPart, Point location, Size size,
            Point[] points) : base(adornedElement, bodyPart, location, size) {
            Points = points;
        }

        #endregion
    }
}
