/*
 * Window behind IEkgCasesView; its size is a fixed share of the primary screen, set when it is
 * constructed.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for EkgCasesWindow.xaml
    /// </summary>
    public partial class EkgCasesWindow : WindowBase, IEkgCasesView
    {
        public EkgCasesWindow()
        {
            InitializeComponent();
            // These come after InitializeComponent so they win over XAML values; a 1920x1080
            // screen gives 648 by 1152.
            Height = SystemParameters.PrimaryScreenHeight * 0.6;
            Width = SystemParameters.PrimaryScreenWidth * 0.6;
        }
    }
}
