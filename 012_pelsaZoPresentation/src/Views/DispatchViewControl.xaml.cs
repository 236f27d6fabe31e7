/*
 * Code-behind for the dispatch user control, which only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using pelsaZo.Application.ViewModels;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for DispatchViewControl.xaml
    /// </summary>
    public partial class DispatchViewControl : UserControl
    {
        public DispatchViewControl()
        {
            InitializeComponent();
        }
    }
}
