/*
 * A footer control that forwards its keyboard toggle's ShowKeyboard notification to the host as
 * ShowChartFooterKeyboard, keeping the original sender and arguments; it is raised only when a
 * handler is attached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace pelsaZo.Presentation.UserControls
{
    public partial class ChartFooterControl : UserControl
    {

        public event EventHandler ShowChartFooterKeyboard;

        public ChartFooterControl()
        {

            this.InitializeComponent();

        }

        private void KeyboardToggle_ShowKeyboard(object sender, EventArgs e)
        {
            if (ShowChartFooterKeyboard != null)
            {
                ShowChartFooterKeyboard(sender, e);
            }
        }

    }
}
