/*
 * Window behind IDataValidationSummaryView, sized from the primary screen each time it is created
 * rather than by fixed values.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for DataValidationSummaryWindow.xaml
    /// </summary>
    public partial class DataValidationSummaryWindow : WindowBase, IDataValidationSummaryView
    {
        public DataValidationSummaryWindow()
        {
            InitializeComponent();
            // These assignments come after InitializeComponent, so they override any size set in
            // the XAML; a 1920x1080 screen gives 648 high.
            Height = SystemParameters.PrimaryScreenHeight * 0.6;
            Width = SystemParameters.PrimaryScreenWidth * 0.6;
        }
    }
}
