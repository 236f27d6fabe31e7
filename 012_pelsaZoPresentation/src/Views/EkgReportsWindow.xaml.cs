/*
 * Window behind IEkgReportsView, opened at six tenths of the primary screen's height and width.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for EkgReportsWindow.xaml
    /// </summary>
    public partial class EkgReportsWindow : WindowBase, IEkgReportsView
    {
        public EkgReportsWindow()
        {
            InitializeComponent();
            // These follow InitializeComponent so they override the markup; 1920x1080 gives 648 by
            // 1152.
            Height = SystemParameters.PrimaryScreenHeight * 0.6;
            Width = SystemParameters.PrimaryScreenWidth * 0.6;
        }
    }
}
