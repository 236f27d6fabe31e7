/*
 * Draws a rectangle for one body part over a UI element and answers whether a point falls within
 * it, using the Location and Size given at construction. It starts fully transparent, and Clear
 * returns it to that state, so nothing drawn is seen until Opacity is raised elsewhere.
 */
using pelsaZo.Application.ViewModels;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace pelsaZo.Application.Views.Adorners
{
    public class RectangleAdorner : Adorner, IAdorner
    {
        private UIElement _adornedElement;
        private SolidColorBrush renderBrush;
        public HumanBodyPart BodyPartId { get; set; }
        public string BodyPartName { get; set; }
        public Point Location { get; set; }
        public Size Size { get; set; }
        public bool IsSubBodyPart { get; set; }
        public bool HasSubBodyPart { get; set; }
        public bool IsAssessed { get; set; }
        public List<HumanBodyView> BodyView { get; set; }
        public SolidColorBrush RenderBrush { get { return renderBrush; } set { renderBrush = value; } }
        public RectangleAdorner(UIElement adornedElement, HumanBodyPart bodyPart, List < HumanBodyView > belongsTo, Point location,Size size) : base(adornedElement)
        {
            _adornedElement = adornedElement;
            BodyPartId = bodyPart;
            BodyView = belongsTo;
            Location = location;
            Size = size;
            IsClipEnabled = true;
            Opacity = 0;
            


        }

        public bool Contains(Point location) {
            
            // Bounds are inclusive on all edges. With Location (10,20) and Size 30x40, X runs from
            // 10 to 40 and Y from 20 to 60, so (40,60) counts as inside.
            return (location.X >= (this.Location.X) 
                && location.X <= (this.Location.X + this.Size.Width) 
                && location.Y >= (this.Location.Y) 
                && location.Y <= (this.Location.Y + this.Size.Height));

        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var renderRect = new Rect(_adornedElement.DesiredSize);
            // Falls back to a red fill on the first render and keeps it, so later renders reuse
            // that brush unless RenderBrush is set.
            if (renderBrush == null) {
                renderBrush = new SolidColorBrush(Colors.Red);
            }
            var renderPen = new Pen(new SolidColorBrush(Colors.Maroon), 1.0);

            var renderedRect = new Rect(Size);
            renderedRect.Location = Location;
            drawingContext.DrawRectangle(this.RenderBrush, renderPen, renderedRect);

        }

        public void Clear() {
            Opacity = 0;
        }

    }
}
