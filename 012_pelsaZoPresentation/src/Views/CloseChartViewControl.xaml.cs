/*
 * Turns grid focus and the Complete button into CloseChartViewModel commands. Focusing a grid row
 * passes that grid's current item to JumpToPageCommand. Completing runs CompleteCommand and then
 * closes the hosting window, but only when CanExecute allows it.
 */
using System.Windows;
using System.Windows.Controls;
using pelsaZo.Application.ViewModels;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    ///     Interaction logic for CloseChartViewControl.xaml
    /// </summary>
    public partial class CloseChartViewControl : UserControl
    {
        public CloseChartViewControl()
        {
            this.InitializeComponent();
        }

        private void rowGotFocus(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as CloseChartViewModel;
            var item = sender as DataGrid;
            // Returns quietly when DataContext is not a CloseChartViewModel, the sender is not a
            // DataGrid, or no row is current.
            if (model == null || item == null || item.CurrentItem == null)
            {
                return;
            }

            model?.JumpToPageCommand?.Execute(item.CurrentItem); 
        }

        private void btnComplete_Click(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as CloseChartViewModel;
            if (model == null || model.CompleteCommand == null)
            {
                return;
            }

            // If CanExecute is false, the command does not run and the window stays open.
            if (model.CompleteCommand.CanExecute(null))
            {
                model.CompleteCommand.Execute(null);
                Window.GetWindow(this).Close();                
            }
        }
    }
}
