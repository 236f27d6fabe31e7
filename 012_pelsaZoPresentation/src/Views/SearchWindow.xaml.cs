/*
 * Window behind ISearchView, tall relative to the primary screen and six tenths of its width.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for SearchWindow.xaml
    /// </summary>
    public partial class SearchWindow : WindowBase, ISearchView
    {
        public SearchWindow()
        {
            InitializeComponent();
            // These follow InitializeComponent and replace any XAML size; a 1920x1080 screen gives
            // 777.6 by 1152.
            Height = SystemParameters.PrimaryScreenHeight * 0.72;
            Width = SystemParameters.PrimaryScreenWidth * 0.6;
        }
    }
}
