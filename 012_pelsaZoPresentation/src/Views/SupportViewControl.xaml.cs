/*
 * User control whose code-behind only marks button double-clicks as handled, so they stop routing
 * there.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for SupportViewControl.xaml
    /// </summary>
    public partial class SupportViewControl : UserControl
    {
        public SupportViewControl()
        {
            InitializeComponent();
        }

        private void Button_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
