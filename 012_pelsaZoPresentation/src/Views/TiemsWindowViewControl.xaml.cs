/*
 * Window for the times view that sizes itself on construction to 72% of the primary screen's
 * height and 64% of its width, which is 777.6 by 1228.8 on a 1920 by 1080 screen.
 */
using pelsaZo.Application.Views.Interfaces;
using System.Windows;
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for TimesWindowViewControl.xaml
    /// </summary>
    public partial class TiemsWindowViewControl : WindowBase, ITimesView
    {
        public TiemsWindowViewControl()
        {
            InitializeComponent();
            this.Height = (SystemParameters.PrimaryScreenHeight * 0.72);
            this.Width = (SystemParameters.PrimaryScreenWidth * 0.64);
        }

    }
}
