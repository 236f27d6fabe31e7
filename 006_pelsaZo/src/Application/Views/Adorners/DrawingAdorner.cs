/*
 * Hosts an InkCanvas as the only visual and logical child of an adorner, so strokes can be drawn
 * freehand over an image region. Ink colour selects the degree: yellow, orange and red strokes are
 * clipped and merged into one geometry per colour. Their areas are scaled by BurnPercentage into
 * per-degree percentages, which are reported through UpdateBurnAssessment. For any body part
 * except WholeBody, strokes update these figures. For WholeBody, strokes are either passed on as
 * they are or, in enclosed-shape mode, closed into Polygon children tracked per stroke. The Stroke
 * and Shape delegates pass copies of the strokes and children to the owner after changes.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using pelsaZo.Application.ViewModels;

#endregion

namespace pelsaZo.Application.Views.Adorners {
    public class DrawingAdorner : Adorner, IBurntBodyAreaAdorner, IAdorner {
        private readonly UIElement adornedElement;
        private ArrayList logicalChildren;
        private Point location;
        private Size size { set; get; }

        public bool IsEnclosedShapePencil {
            get => isEnclosedShapePencil;

            set => isEnclosedShapePencil = value;
        }

        /// <summary>
        /// When set, WholeBody strokes are closed into polygons that fill when clicked, instead of
        /// staying plain ink.
        /// </summary>
        private bool isEnclosedShapePencil;

        #region Public Properties

        public HumanBodyPart BodyPartId { get; set; }

        public string BodyPartName { get; set; }

        public SolidColorBrush RenderBrush { get; set; }

        public double BodyPercentage { get; set; }

        public double FirstDegreePercentage { get; set; }

        public double SecondDegreePercentage { get; set; }
        public double ThirdDegreePercentage { get; set; }

        public Action UpdateBurnAssessment { get; set; }

        /// <summary>
        /// Each of these delegates receives this adorner, a clone of the canvas strokes and, where
        /// given, a copy of the canvas children. Because the strokes are cloned, later edits on the
        /// canvas do not change the collection the receiver holds.
        /// </summary>
        public Action<DrawingAdorner, StrokeCollection, UIElement[]> StrokeAdded { get; set; }

        public Action<DrawingAdorner, StrokeCollection, UIElement[]> StrokeErased { get; set; }

        public Action<DrawingAdorner, StrokeCollection, UIElement[]> ShapeAdded { get; set; }

        public Action<DrawingAdorner, StrokeCollection, UIElement[]> ShapeErased { get; set; }

        public Point Location {
            get => location;

            set => location = value;
        }

        public Size Size {
            get => size;

            set => size = value;
        }

        public bool IsSubBodyPart { get; set; }

        public bool HasSubBodyPart { get; set; }

        public bool IsAssessed { get; set; }

        public bool IsAnterior { get; set; }

        public double BurnPercentage { get; set; }

        #endregion

        #region Private Members

        private readonly Color firstDegreeBurn = Colors.Yellow;
        private readonly Color secondDegreeBurn = Colors.Orange;
        private readonly Color thirdDegreeBurn = Colors.Red;
        /// <summary>
        /// OnRender fills with this field. It is separate from the RenderBrush property and becomes
        /// transparent on first render if it is still unset.
        /// </summary>
        private SolidColorBrush renderBrush;

        protected System.Windows.Controls.InkCanvas control;
        private BrushConverter brushConverter = new BrushConverter();

        /// <summary>
        /// Maps each closed-shape stroke to the polygon drawn for it, so erasing the stroke can
        /// also remove its polygon.
        /// </summary>
        public Dictionary<Stroke, Polygon> ShapeAttachedToStroke => shapeAttachedToStroke;

        private Dictionary<Stroke, Polygon> shapeAttachedToStroke = new Dictionary<Stroke, Polygon>();

        #endregion

        #region Constructors

        public DrawingAdorner(Image adornedImage, HumanBodyPart bodyPart, Point adornerLocation, Size adornerSize) :
            base(adornedImage) {
            adornedElement = adornedImage;
            location = adornerLocation;
            size = adornerSize;
            BodyPartId = bodyPart;
            // The adorner and its canvas take the given size; ArrangeOverride later places the
            // canvas at the location.
            Width = size.Width;
            Height = size.Height;
            IsClipEnabled = true;
            Opacity = 1;

            control = new InkCanvas();
            control.Width = size.Width;
            control.Height = size.Height;
            control.Background = new SolidColorBrush(Colors.Transparent);
            if (BodyPartId != HumanBodyPart.WholeBody) {
                control.EditingMode = InkCanvasEditingMode.Ink;
            }
            else {
                control.EditingMode = InkCanvasEditingMode.Ink;
            }

            // Yellow, first-degree ink is the default until the owner picks another degree or
            // colour.
            SetBurnDegree(BurnDegree.First);

            // These handlers drive all recalculation and owner notification after drawing or
            // erasing.
            control.StrokeCollected += control_StrokeCollected;
            control.StrokeErased += control_StrokeErased;
            control.MouseLeftButtonUp += control_MouseLeftButtonUp;
            control.StrokeErasing += control_StrokeErasing;

            // Registering the canvas as logical and visual child, together with
            // VisualChildrenCount and GetVisualChild below, lets it render and receive input.
            AddLogicalChild(control);
            AddVisualChild(control);
        }
        #endregion

        /// <summary>
        /// Runs before a stroke is erased. A stroke with a closed shape loses its polygon from the
        /// canvas and from the map at the same time.
        /// </summary>
        private void control_StrokeErasing(object sender, InkCanvasStrokeErasingEventArgs e) {
            if (shapeAttachedToStroke.ContainsKey(e.Stroke)) {
                control.Children.Remove(shapeAttachedToStroke[e.Stroke]);
                shapeAttachedToStroke.Remove(e.Stroke);
            }
        }

        #region Event Handlers

        /// <summary>
        /// Releasing the mouse recomputes the percentages for body parts other than WholeBody. This
        /// also covers erasing, since the StrokeErased handler does not recompute.
        /// </summary>
        private void control_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            if (BodyPartId != HumanBodyPart.WholeBody) {
                UpdateDegrees();
            }
        }

        /// <summary>
        /// Both branches give the owner the same snapshot of the remaining strokes and the canvas
        /// children after an erase.
        /// </summary>
        private void control_StrokeErased(object sender, RoutedEventArgs e) {
            if (BodyPartId != HumanBodyPart.WholeBody) {
                if (StrokeErased != null) {
                    var children = new UIElement[control.Children.Count];
                    control.Children.CopyTo(children, 0);
                    StrokeErased(this, control.Strokes.Clone(), children);
                }
            }
            else {
                if (StrokeErased != null) {
                    var children = new UIElement[control.Children.Count];
                    control.Children.CopyTo(children, 0);
                    StrokeErased(this, control.Strokes.Clone(), children);
                }
            }
        }

        /// <summary>
        /// InkCanvas has already added e.Stroke to Strokes when this runs, so the count and the
        /// last item include the new stroke.
        /// </summary>
        private void control_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e) {
            if (BodyPartId != HumanBodyPart.WholeBody) {
                UpdateDegrees();
                if (StrokeAdded != null) {
                    // On the first stroke, the owner first gets an empty collection and then the
                    // collection holding that stroke.
                    if (control.Strokes.Count == 1) {
                        StrokeAdded(this, new StrokeCollection(), null);
                    }

                    StrokeAdded(this, control.Strokes.Clone(), null);
                }
            }
            else {
                if (isEnclosedShapePencil) {
                    CreateClosedShape(e);
                    if (ShapeAdded != null) {
                        var children = new UIElement[control.Children.Count];
                        control.Children.CopyTo(children, 0);

                        var totalShampesdot = control.Strokes.Clone();
                        // The last stroke is the one just drawn, which its polygon among the
                        // children now represents, so it is left out of the strokes that are sent.
                        totalShampesdot.RemoveAt(totalShampesdot.Count - 1);

                        // When the first polygon is added, the owner first receives the strokes
                        // with null children, then again with the children.
                        if (control.Children.Count == 1) {
                            ShapeAdded(this, totalShampesdot, null);
                        }

                        ShapeAdded(this, totalShampesdot, children);
                    }
                }
                else {
                    if (StrokeAdded != null) {
                        if (control.Strokes.Count == 1) {
                            StrokeAdded(this, new StrokeCollection(), null);
                        }

                        StrokeAdded(this, control.Strokes.Clone(), null);
                    }
                }
            }
        }

        /// <summary>
        /// Clicking a closed shape fills it with the current ink colour. The colour is turned into
        /// text and then into a SolidColorBrush by BrushConverter.
        /// </summary>
        private void ClosedShape_MouseDown(object sender, MouseButtonEventArgs e) {
            var closedShape = sender as Polygon;
            closedShape.Fill = (SolidColorBrush)brushConverter.ConvertFromString(control.DefaultDrawingAttributes.Color.ToString());
        }

        private void CreateClosedShape(InkCanvasStrokeCollectedEventArgs e) {
            // Appending the first stylus point closes the stroke itself, so the ink line and the
            // polygon both end where they start.
            e.Stroke.StylusPoints.Add(e.Stroke.StylusPoints[0]);

            var closedShape = new Polygon();
            closedShape.Fill = Brushes.Transparent;
            closedShape.Stroke = (System.Windows.Media.Brush)brushConverter.ConvertFrom(e.Stroke.DrawingAttributes.Color.ToString());
            closedShape.StrokeThickness = e.Stroke.DrawingAttributes.Width;

            AddClosedShape(closedShape, e.Stroke);
        }

        /// <summary>
        /// Copies every stylus point of the stroke into the polygon, attaches the click-to-fill
        /// handler and records the stroke and polygon pair. A stroke already in the map makes
        /// Dictionary.Add throw.
        /// </summary>
        public void AddClosedShape(Polygon freeShape, System.Windows.Ink.Stroke stroke) {
            foreach (StylusPoint stylus in stroke.StylusPoints) {
                Point point = (Point)stylus;
                freeShape.Points.Add(point);
            }

            freeShape.MouseDown += ClosedShape_MouseDown;
            control.Children.Add(freeShape);
            shapeAttachedToStroke.Add(stroke, freeShape);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// For each degree, the merged area of its strokes is scaled by BurnPercentage over the
        /// canvas area and rounded to two places. For example, a 100 x 200 canvas (20000) with 5000
        /// units of yellow and BurnPercentage 9 gives FirstDegreePercentage 5000 * 9 / 20000 =
        /// 2.25. BodyPercentage is the sum of the three rounded values. GetStrokes may replace
        /// canvas strokes with clipped copies while this runs.
        /// </summary>
        private void UpdateDegrees() {
            double totalArea = control.Height * control.Width;
            var firstStrokeCollection = GetStrokes(firstDegreeBurn);
            var SecondStrokeCollection = GetStrokes(secondDegreeBurn);
            var ThirdStrokeCollection = GetStrokes(thirdDegreeBurn);

            FirstDegreePercentage = Math.Round((GetArea(firstStrokeCollection) * BurnPercentage) / totalArea, 2);
            SecondDegreePercentage = Math.Round((GetArea(SecondStrokeCollection) * BurnPercentage) / totalArea, 2);
            ThirdDegreePercentage = Math.Round((GetArea(ThirdStrokeCollection) * BurnPercentage) / totalArea, 2);

            BodyPercentage = FirstDegreePercentage + SecondDegreePercentage + ThirdDegreePercentage;

            if (UpdateBurnAssessment != null) {
                UpdateBurnAssessment();
            }
        }

        /// <summary>
        /// Pairs a canvas stroke index with its clipped replacement, so replacements are made after
        /// the loop over Strokes ends.
        /// </summary>
        class VisibleStrokeItem {
            public int Index { get; set; }
            public Stroke Item { get; set; }
        }

        /// <summary>
        /// Collects the strokes drawn in the given colour. When BurnPercentage is above 0, each
        /// stroke is clipped to the canvas: a stroke left with no points is dropped, and a stroke
        /// that lost points is queued so its clipped copy replaces it on the canvas. With
        /// BurnPercentage 0 the strokes are taken unchanged, since every percentage then comes out
        /// as 0.
        /// </summary>
        private StrokeCollection GetStrokes(Color burnDegree) {
            var strokeCollection = new StrokeCollection();
            var visibleStrokeItem = new List<VisibleStrokeItem>();
            foreach (var item in control.Strokes) {
                if (item.DrawingAttributes.Color == burnDegree) {
                    if (this.BurnPercentage > 0) {
                        Stroke visibleStroke = GetVisibleStrokes(control, item);
                        if (visibleStroke != null) {
                            visibleStroke.DrawingAttributes = item.DrawingAttributes.Clone();
                            strokeCollection.Add(visibleStroke);
                            if (item.StylusPoints.Count > visibleStroke.StylusPoints.Count) {
                                var index = control.Strokes.IndexOf(item);
                                visibleStrokeItem.Add(new VisibleStrokeItem() { Index = index, Item = visibleStroke });
                            }
                        }
                    }
                    else {
                        strokeCollection.Add(item);
                    }
                }
            }

            // Replacing after the loop avoids changing control.Strokes while it is being
            // enumerated.
            visibleStrokeItem.ForEach(o => { control.Strokes[o.Index] = o.Item; });

            return strokeCollection;
        }

        /// <summary>
        /// Keeps only the stylus points inside the canvas rectangle and returns null if none are
        /// left. The new stroke has default drawing attributes, so the caller copies the original
        /// stroke's attributes onto it.
        /// </summary>
        private System.Windows.Ink.Stroke GetVisibleStrokes(System.Windows.Controls.InkCanvas control, Stroke stroke) {
            double top = System.Windows.Controls.InkCanvas.GetTop(control);
            double left = System.Windows.Controls.InkCanvas.GetLeft(control);
            System.Windows.Rect wndRect = new System.Windows.Rect(double.IsNaN(top) ? 0 : top,
                double.IsNaN(left) ? 0 : left, control.Width, control.Height);
            StylusPointCollection stcol = new StylusPointCollection();
            stroke.StylusPoints.ForEach(o => {
                if (wndRect.Contains(o.ToPoint()))
                    stcol.Add(o);
            });
            return stcol.Count > 0 ? new Stroke(stcol) : (Stroke)null;
        }

        /// <summary>
        /// Adds 1, 2 and 3, in that order, for each degree that has at least one stroke, so an
        /// unburnt canvas gives an empty list. Like UpdateDegrees, it can swap strokes for clipped
        /// copies.
        /// </summary>
        public List<int> GetBurnTypes() {
            var list = new List<int>();
            var firstStrokeCollection = GetStrokes(firstDegreeBurn);
            var SecondStrokeCollection = GetStrokes(secondDegreeBurn);
            var ThirdStrokeCollection = GetStrokes(thirdDegreeBurn);

            if (firstStrokeCollection.Count > 0) {
                list.Add(1);
            }

            if (SecondStrokeCollection.Count > 0) {
                list.Add(2);
            }

            if (ThirdStrokeCollection.Count > 0) {
                list.Add(3);
            }

            return list;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The canvas is the only child, so the adorner's desired size is the canvas's desired
        /// size.
        /// </summary>
        protected override Size MeasureOverride(Size constraint) {
            control.Measure(constraint);
            return control.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize) {
            // The canvas is arranged at the stored location, which offsets the ink surface inside
            // the adorned image.
            var rect = new Rect(location, finalSize);
            control.Arrange(rect);
            return finalSize;
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) {
            if (index != 0)
                throw new ArgumentOutOfRangeException("index");

            return control;
        }

        /// <summary>
        /// Built on first use with the single canvas and reused after that.
        /// </summary>
        protected override IEnumerator LogicalChildren {
            get {
                if (logicalChildren == null) {
                    logicalChildren = new ArrayList();
                    logicalChildren.Add(control);
                }

                return logicalChildren.GetEnumerator();
            }
        }

        /// <summary>
        /// Draws the region's rectangle under the canvas. Only body parts other than WholeBody get
        /// a 0.5-unit maroon border, since a null pen draws no outline.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext) {
            var renderRect = new Rect(adornedElement.DesiredSize);
            if (renderBrush == null) {
                renderBrush = new SolidColorBrush(Colors.Transparent);
            }

            Pen borderPen = null;
            if (BodyPartId != HumanBodyPart.WholeBody) {
                borderPen = new Pen(new SolidColorBrush(Colors.Maroon), .5D);
            }

            var rect = new Rect(size);
            rect.Location = location;
            drawingContext.DrawRectangle(renderBrush, borderPen, rect);
        }

        /// <summary>
        /// Unions the stroke geometries one by one and returns the area of the result, so
        /// overlapping strokes are counted once. With three strokes, the first pass joins strokes 0
        /// and 1 and the next pass adds stroke 2. With a single stroke, the union's second geometry
        /// stays null. An empty or null collection gives 0.
        /// </summary>
        public static double GetArea(StrokeCollection strokes) {
            double TotalArea = 0;

            CombinedGeometry geometry = null;
            if (strokes != null && strokes.Count > 0) {
                //Merge the strokes into a single stroke for area calculation.
                for (int i = 0; i < strokes.Count; i++) {
                    Geometry geometry1 = null;
                    Geometry geometry2 = null;

                    if (geometry == null) {
                        geometry1 = strokes[i].GetGeometry();
                        // The first pass uses two strokes, so the loop's own increment moves on to
                        // the third.
                        i++;
                    }
                    else {
                        geometry1 = geometry;
                    }

                    if (i < strokes.Count) {
                        geometry2 = strokes[i].GetGeometry();
                    }

                    geometry = GetCombinedStrokes(geometry1, geometry2);
                }

                TotalArea = geometry.GetArea();

            }

            return TotalArea;
        }

        /// <summary>
        /// Wraps two geometries in a Union CombinedGeometry. GetArea nests these results to build
        /// up the strokes one at a time.
        /// </summary>
        public static CombinedGeometry GetCombinedStrokes(Geometry geometry1, Geometry geometry2) {
            //Create a combined geometry
            CombinedGeometry combinedGeometry = new CombinedGeometry();
            combinedGeometry.GeometryCombineMode = GeometryCombineMode.Union;

            //Set the two strokes as the combined geometry.
            combinedGeometry.Geometry1 = geometry1;
            combinedGeometry.Geometry2 = geometry2;

            return combinedGeometry;
        }

        #endregion

        #region IBodyAreaAdorner Members

        /// <summary>
        /// Mode None stops inking and erasing, so the canvas no longer collects strokes from the
        /// mouse.
        /// </summary>
        public void SetFill() {
            control.EditingMode = InkCanvasEditingMode.None;
        }

        /// <summary>
        /// Switches back to ink and sets the colour that marks the degree. None, or any other
        /// value, keeps the current colour.
        /// </summary>
        public void SetBurnDegree(BurnDegree burnDegree) {
            control.EditingMode = InkCanvasEditingMode.Ink;
            switch (burnDegree) {
                case BurnDegree.First:
                    control.DefaultDrawingAttributes.Color = firstDegreeBurn;
                    break;
                case BurnDegree.Second:
                    control.DefaultDrawingAttributes.Color = secondDegreeBurn;
                    break;
                case BurnDegree.Third:
                    control.DefaultDrawingAttributes.Color = thirdDegreeBurn;
                    break;
            }
        }

        public void SetAnnotationColor(Color selectedColor) {
            control.EditingMode = InkCanvasEditingMode.Ink;
            control.DefaultDrawingAttributes.Color = selectedColor;
        }

        /// <summary>
        /// The mode passes through None before EraseByPoint is set again, so the new square eraser
        /// shape takes effect.
        /// </summary>
        public void SetBurnEraser(int eraserSize) {
            control.EditingMode = InkCanvasEditingMode.None;
            control.EraserShape = new RectangleStylusShape(eraserSize, eraserSize);
            control.EditingMode = InkCanvasEditingMode.EraseByPoint;
        }

        /// <summary>
        /// Width and height are set equal. CreateClosedShape uses this width as the thickness of
        /// the polygon's outline.
        /// </summary>
        public void SetPencilSize(int pencilSize) {
            control.EditingMode = InkCanvasEditingMode.Ink;
            control.DefaultDrawingAttributes.Height = pencilSize;
            control.DefaultDrawingAttributes.Width = pencilSize;
        }

        #endregion

        #region IAdorner Members

        /// <summary>
        /// Strokes are cleared first, so the recalculation reports zero; then the polygons are
        /// removed.
        /// </summary>
        public void Clear() {
            control.Strokes.Clear();
            UpdateDegrees();
            control.Children.Clear();
        }

        #endregion

        #region IBurntBodyAreaAdorner Members

        /// <summary>
        /// Replacing the collection recomputes the percentages straight away.
        /// </summary>
        public StrokeCollection BurnStrokes {
            get => control.Strokes;

            set {
                control.Strokes = value;
                UpdateDegrees();
            }
        }

        public UIElementCollection Children {
            get => control.Children;
        }

        /// <summary>
        /// Appends to any existing children instead of replacing them; only null clears them.
        /// </summary>
        public void SetChildren(System.Windows.UIElement[] children) {
            if (children != null) {
                for (int i = 0; i < children.Length; i++) {
                    control.Children.Add(children[i]);
                }
            }
            else {
                control.Children.Clear();
            }
        }

        public void SetChildren(UIElementCollection children) {
            if (children != null) {
                for (int i = 0; i < children.Count; i++) {
                    control.Children.Add(children[i]);
                }
            }
            else {
                control.Children.Clear();
            }
        }

        /// <summary>
        /// Always true, so every point is treated as inside this adorner.
        /// </summary>
        public bool Contains(Point location) {
            return true;
        }

        #endregion
    }
}
