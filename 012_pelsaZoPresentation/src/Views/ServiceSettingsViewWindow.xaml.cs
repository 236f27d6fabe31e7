using pelsaZo.Application.Views.Interfaces;
using System.Windows;
using System.ComponentModel;
using System.Windows.Input;
using pelsaZo;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ServiceSettingsViewWindow.xaml
    /// </summary>
    public partial class ServiceSettingsViewWindow : WindowBase, IServiceSettingView
    {
        #region "Constructor"

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceSettingsViewWindow" /> class.
        /// </summary>
        public ServiceSettingsViewWindow()
        {
            InitializeComponent();
            // Sized at 32% of the primary screen's height and 37% of its width, e.g. about 346 by
            // 710 on a 1920x1080 screen.
            Height = SystemParameters.PrimaryScreenHeight * .32;
            Width = SystemParameters.PrimaryScreenWidth * .37;
        }

        #endregion "Constructor"

        #region "Events"

        /// <summary>
        /// Handles the GotKeyboardFocus event of the TextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyboardFocusChangedEventArgs"/> instance containing the event data.</param>
        private void TextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // FindResource throws when LogInBorderHighlight cannot be found, unlike
            // TryFindResource, so the resource must be reachable from this window.
            bdDeviceName.Background = (System.Windows.Media.Brush)this.FindResource("LogInBorderHighlight");
        }

        /// <summary>
        /// Handles the LostKeyboardFocus event of the TextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyboardFocusChangedEventArgs"/> instance containing the event data.</param>
        private void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Setting null removes the highlight rather than restoring an earlier brush, so any
            // background given to the border elsewhere is lost.
            bdDeviceName.Background = null;
        }

        /// <summary>
        /// Handles the GotKeyboardFocus event of the ServiceIdCombo control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyboardFocusChangedEventArgs"/> instance containing the event data.</param>
        private void ServiceIdCombo_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            bdServiceId.Background = (System.Windows.Media.Brush)this.FindResource("LogInBorderHighlight");
        }

        /// <summary>
        /// Handles the LostKeyboardFocus event of the ServiceIdCombo control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyboardFocusChangedEventArgs"/> instance containing the event data.</param>
        private void ServiceIdCombo_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            bdServiceId.Background = null;
        }

        /// <summary>
        /// Handles the Click event of the Button control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // The highlight is also set directly, because Focus raises no GotKeyboardFocus if the
            // combo box already holds keyboard focus.
            bdServiceId.Background = (System.Windows.Media.Brush)this.FindResource("LogInBorderHighlight");
            ServiceIdCombo.Focus();
        }


        /// <summary>
        /// Handles the Loaded event of the WindowBase control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            // Initial focus goes to the service id combo box, whose focus handler then highlights
            // its border.
            ServiceIdCombo.Focus();            
        }

        /// <summary>
        /// Handles the Closing event of the WindowBase control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CancelEventArgs"/> instance containing the event data.</param>
        private void WindowBase_Closing(object sender, CancelEventArgs e)
        {
            KeyboardVisibleStatus = false;
        }

        
        #endregion "Events"
    }
}
