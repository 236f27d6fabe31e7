/*
 * Window behind IOktaOnlineAuthenticationView, opened at a modest share of the primary screen.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for OktaOnlineAuthenticationWindow.xaml
    /// </summary>
    public partial class OktaOnlineAuthenticationWindow : WindowBase, IOktaOnlineAuthenticationView
    {
        public OktaOnlineAuthenticationWindow()
        {
            InitializeComponent();
            // These follow InitializeComponent and replace any XAML size; a 1920x1080 screen gives
            // 432 by 576.
            Height = SystemParameters.PrimaryScreenHeight * 0.4;
            Width = SystemParameters.PrimaryScreenWidth * 0.3;
        }
    }
}
