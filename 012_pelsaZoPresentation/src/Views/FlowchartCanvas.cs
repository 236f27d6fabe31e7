using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using pelsaZo.Application.ViewModels;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Draws the selected protocol of the chart (DataContext, a ChartViewModel) as a flow chart:
    /// the protocol on top, then each of its steps in a box below the one before, joined by
    /// lines. The canvas takes the height of the chart it draws.
    /// </summary>
    public class FlowchartCanvas : Canvas
    {
        private const double BoxHeight = 40;
        private const double Gap = 24;

        public FlowchartCanvas()
        {
            DataContextChanged += FlowChartCanvasDataContextChanged;
        }

        /// <summary>
        /// The left edge of the leftmost box; below zero when the chart reaches left of the canvas.
        /// </summary>
        public double MinLeftWidth { get; private set; }

        /// <summary>
        /// Draws the chart again for the current DataContext and width.
        /// </summary>
        public void FlowChartCanvasDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Children.Clear();
            MinLeftWidth = 0;
            var protocolModel = DataContext is ChartViewModel ? ((ChartViewModel)DataContext).ProtocolModel : null;
            var protocol = protocolModel == null ? null : protocolModel.SelectedProtocol;
            if (protocol == null)
            {
                Height = 0;
                return;
            }

            var steps = new List<string> { protocol.Name };
            if (protocol.Protocols != null)
            {
                steps.AddRange(protocol.Protocols.Select(p => p.Name));
            }

            var width = double.IsNaN(Width) || Width <= 0 ? 300 : Width;
            var boxWidth = System.Math.Min(width, 300);
            var left = (width - boxWidth) / 2;
            MinLeftWidth = left;
            double top = 0;
            for (int i = 0; i < steps.Count; i++)
            {
                if (i > 0)
                {
                    Children.Add(new Line { X1 = width / 2, X2 = width / 2, Y1 = top - Gap, Y2 = top, Stroke = Brushes.Gray, StrokeThickness = 2 });
                }

                var box = new Border
                {
                    Width = boxWidth,
                    Height = BoxHeight,
                    BorderBrush = Brushes.Gray,
                    BorderThickness = new Thickness(1),
                    Child = new TextBlock { Text = steps[i], TextAlignment = TextAlignment.Center, VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap }
                };
                SetLeft(box, left);
                SetTop(box, top);
                Children.Add(box);
                top += BoxHeight + Gap;
            }

            Height = top - Gap;
        }
    }
}
