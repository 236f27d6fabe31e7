/*
 * Window behind IEkgEventsView, opened at six tenths of the primary screen in each direction.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for EkgEventsWindow.xaml
    /// </summary>
    public partial class EkgEventsWindow : WindowBase, IEkgEventsView
    {
        public EkgEventsWindow()
        {
            InitializeComponent();
            // These follow InitializeComponent and so override the markup; on a 1920x1080 screen
            // the window is 648 by 1152.
            Height = SystemParameters.PrimaryScreenHeight * 0.6;
            Width = SystemParameters.PrimaryScreenWidth * 0.6;
        }
    }
}
