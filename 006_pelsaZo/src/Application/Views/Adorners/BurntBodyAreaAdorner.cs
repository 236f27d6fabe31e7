/*
 * Draws a rectangular overlay at Location with Size on an adorned element and records one burn
 * degree for the whole rectangle, held only as the colour of RenderBrush. SetBurnDegree and Clear
 * change the brush and opacity, redraw, and then call UpdateDegrees. UpdateDegrees turns that
 * colour back into percentages and calls the UpdateBurnAssessment delegate. The BurnDegree
 * property reads the same colour, so drawing, the percentages and the degree lookup all depend on
 * the brush colour.
 */
#region

using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using pelsaZo.Application.ViewModels;

#endregion

namespace pelsaZo.Application.Views.Adorners {
    public class BurntBodyAreaAdorner : Adorner, IBurntBodyAreaAdorner, IAdorner {
        #region Private Members

        private UIElement _adornedElement;
        /// <summary>
        /// Transparent marks an unburnt area. UpdateDegrees and BurnDegree compare the brush colour
        /// with these four fields, so the four colours must stay distinct.
        /// </summary>
        private readonly Color burnEraser = Colors.Transparent;
        private readonly Color firstDegreeBurn = Colors.Yellow;

        private readonly Color secondDegreeBurn = Colors.Orange;
        private readonly Color thirdDegreeBurn = Colors.Red;
        private SolidColorBrush renderBrush;

        #endregion

        #region Public Properties

        public HumanBodyPart BodyPartId { get; set; }
        public string BodyPartName { get; set; }
        public Point Location { get; set; }
        public Size Size { get; set; }

        public bool IsSubBodyPart { get; set; }

        public bool HasSubBodyPart { get; set; }

        public bool IsAssessed { get; set; }

        public bool IsAnterior { get; set; }

        public double BurnPercentage { get; set; }

        public double BodyPercentage { get; set; }

        public double FirstDegreePercentage { get; set; }

        public double SecondDegreePercentage { get; set; }

        public double ThirdDegreePercentage { get; set; }

        public Action UpdateBurnAssessment { get; set; }

        public SolidColorBrush RenderBrush {
            get => renderBrush;

            set => renderBrush = value;
        }

        #endregion

        #region Constructors

        public BurntBodyAreaAdorner(UIElement adornedElement, HumanBodyPart bodyPart, Point location, Size size) :
            base(adornedElement) {
            _adornedElement = adornedElement;
            BodyPartId = bodyPart;
            Location = location;
            Size = size;
            IsClipEnabled = true;
            // The adorner starts invisible with the eraser colour, so it reports no burn until
            // SetBurnDegree is called.
            Opacity = 0;
            RenderBrush = new SolidColorBrush(burnEraser);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Puts the whole BurnPercentage into the one degree that matches the brush colour and
        /// zeroes the rest. For example, an orange brush with BurnPercentage 4.5 gives
        /// BodyPercentage 4.5, SecondDegreePercentage 4.5, and 0 for first and third. A colour that
        /// matches none of the four leaves the values unchanged.
        /// </summary>
        private void UpdateDegrees() {
            if (RenderBrush.Color == firstDegreeBurn) {
                BodyPercentage = BurnPercentage;
                FirstDegreePercentage = BurnPercentage;
                SecondDegreePercentage = 0;
                ThirdDegreePercentage = 0;
            }
            else if (RenderBrush.Color == secondDegreeBurn) {
                BodyPercentage = BurnPercentage;
                FirstDegreePercentage = 0;
                SecondDegreePercentage = BurnPercentage;
                ThirdDegreePercentage = 0;
            }
            else if (RenderBrush.Color == thirdDegreeBurn) {
                BodyPercentage = BurnPercentage;
                FirstDegreePercentage = 0;
                SecondDegreePercentage = 0;
                ThirdDegreePercentage = BurnPercentage;
            }
            else if (RenderBrush.Color == burnEraser) {
                BodyPercentage = 0;
                FirstDegreePercentage = 0;
                SecondDegreePercentage = 0;
                ThirdDegreePercentage = 0;
            }

            // This runs on every path, so UpdateBurnAssessment must be set before SetBurnDegree or
            // Clear is called.
            UpdateBurnAssessment();
        }

        #endregion

        #region Public Methods

        public void SetBurnDegree(BurnDegree burnDegree) {
            SolidColorBrush brush = null;
            switch (burnDegree) {
                case BurnDegree.None:
                    brush = new SolidColorBrush(burnEraser);
                    break;
                case BurnDegree.First:
                    brush = new SolidColorBrush(firstDegreeBurn);
                    break;
                case BurnDegree.Second:
                    brush = new SolidColorBrush(secondDegreeBurn);
                    break;
                case BurnDegree.Third:
                    brush = new SolidColorBrush(thirdDegreeBurn);
                    break;
            }

            RenderBrush = brush;
            // Half opacity lets the adorned image show through the coloured rectangle; Clear sets
            // it back to 0.
            Opacity = 0.5;
            InvalidateVisual();

            UpdateDegrees();
        }

        public void SetBurnEraser() {
            Clear();
        }

        #endregion

        #region IBurntBodyAreaAdorner Members

        /// <summary>
        /// Worked out from the brush colour each time it is read. The eraser colour and any colour
        /// that matches no degree both give None.
        /// </summary>
        public BurnDegree BurnDegree {
            get {
                var bd = BurnDegree.None;
                if (RenderBrush.Color == firstDegreeBurn) {
                    bd = pelsaZo.Application.ViewModels.BurnDegree.First;
                }
                else if (RenderBrush.Color == secondDegreeBurn) {
                    bd = pelsaZo.Application.ViewModels.BurnDegree.Second;
                }
                else if (RenderBrush.Color == thirdDegreeBurn) {
                    bd = pelsaZo.Application.ViewModels.BurnDegree.Third;
                }

                return bd;
            }
        }

        /// <summary>
        /// Inclusive bounds test against the rectangle that starts at Location. With Location
        /// (10,20) and Size 30x40, X from 10 to 40 and Y from 20 to 60 count as inside, edges
        /// included.
        /// </summary>
        public bool Contains(Point location) {
            if (location.X >= Location.X) {
                if (location.X <= Location.X + Size.Width) {
                    if (location.Y >= Location.Y) {
                        if (location.Y <= Location.Y + Size.Height) {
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

        #region IAdorner Members

        /// <summary>
        /// Resets to the eraser colour, hides the overlay and recomputes, which zeroes every
        /// percentage.
        /// </summary>
        public void Clear() {
            RenderBrush = new SolidColorBrush(burnEraser);
            Opacity = 0;
            InvalidateVisual();

            UpdateDegrees();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Draws Size at Location in the adorned element's coordinates with a 1-unit maroon border.
        /// IsClipEnabled clips the drawing to the adorned element.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext) {
            var renderRect = new Rect(_adornedElement.DesiredSize);
            // A null brush is replaced with red here. This also sets RenderBrush, since both use
            // this field.
            if (renderBrush == null) {
                renderBrush = new SolidColorBrush(Colors.Red);
            }

            var borderPen = new Pen(new SolidColorBrush(Colors.Maroon), 1D);
            var rect = new Rect(Size);
            rect.Location = Location;
            drawingContext.DrawRectangle(RenderBrush, borderPen, rect);
        }

        #endregion
    }
}
