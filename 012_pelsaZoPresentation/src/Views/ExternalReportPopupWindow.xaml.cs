/*
 * Popup window code-behind that loads its XAML and sizes itself to a fixed share of the primary
 * screen, 24% of its height and 39% of its width.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ExternalReportPopupWindow.xaml
    /// </summary>
    public partial class ExternalReportPopupWindow : WindowBase, IExternalReportView
    { 
        public ExternalReportPopupWindow() {
            InitializeComponent();
            Height=SystemParameters.PrimaryScreenHeight * 0.24;
            Width = SystemParameters.PrimaryScreenWidth *0.39;
        }
    }
}
