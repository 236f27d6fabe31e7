/*
 * Popup window code-behind that loads its XAML and sizes itself to 32% of the primary screen's
 * height and 39% of its width.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for NPPHistoryPopupWindow.xaml
    /// </summary>
    public partial class NPPHistoryPopupWindow : WindowBase, INPPHistoryView
    { 
        public NPPHistoryPopupWindow() {
            InitializeComponent();
            Height=SystemParameters.PrimaryScreenHeight * 0.32;
            Width = SystemParameters.PrimaryScreenWidth *0.39;
        }
    }
}
