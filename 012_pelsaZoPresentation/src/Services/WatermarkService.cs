using System.Windows.Controls;
using System.Windows.Documents;

namespace pelsaZo.Presentation.Services
{
    /// <summary>
    /// Watermarks are hint texts drawn over an empty input control as adorners; the keyboard
    /// removes them when it starts typing into the control.
    /// </summary>
    public static class WatermarkService
    {
        /// <summary>
        /// Removes the watermark adorners of the control; a control without any is left as it is.
        /// </summary>
        public static void RemoveWatermark(Control control)
        {
            var layer = AdornerLayer.GetAdornerLayer(control);
            var adorners = layer == null ? null : layer.GetAdorners(control);
            if (adorners == null)
            {
                return;
            }

            foreach (var adorner in adorners)
            {
                if (adorner is WatermarkAdorner)
                {
                    adorner.Visibility = System.Windows.Visibility.Hidden;
                    layer.Remove(adorner);
                }
            }
        }

        /// <summary>
        /// The adorner that carries a control's watermark text.
        /// </summary>
        private class WatermarkAdorner : Adorner
        {
            public WatermarkAdorner(Control adornedElement) : base(adornedElement)
            {
                IsHitTestVisible = false;
            }
        }
    }
}
