/*
 * Code-behind for the alternate login window: once loaded it places keyboard focus in the login
 * fields.
 */
using System.Windows;
using System.Windows.Controls;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Presentation.Views;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for AlternateLoginViewWindow.xaml
    /// </summary>
    public partial class AlternateLoginViewWindow : WindowBase, IAlternateLoginView
    {
        public AlternateLoginViewWindow()
        {
            InitializeComponent();
        }

        private void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            // Both boxes receive Focus in turn, and the later call wins, so txtUserId ends up with
            // the focus.
            passtextbox.Focus();
            txtUserId.Focus();
        }
    }
}
