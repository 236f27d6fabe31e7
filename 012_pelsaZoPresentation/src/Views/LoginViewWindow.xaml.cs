/*
 * Login window code-behind that moves focus to the user id combo box on load and on a button
 * click, and resets the inherited keyboard-visible flag when the window closes.
 */
using pelsaZo.Application.ViewModels;
using pelsaZo.Framework;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for LoginViewWindow.xaml
    /// </summary>
    public partial class LoginViewWindow : WindowBase, pelsaZo.Application.Views.Interfaces.ILoginView
    {
        public LoginViewWindow()
        {
            InitializeComponent();           
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            UserIdCombo.Focus();
            
        }

        private void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            UserIdCombo.Focus();
        }

        private void WindowBase_Closing(object sender, CancelEventArgs e)
        {
          // Clears the inherited flag so the keyboard is not marked visible once the login window
          // is closing.
          KeyboardVisibleStatus = false;
        
                      
        }       
    }
}
