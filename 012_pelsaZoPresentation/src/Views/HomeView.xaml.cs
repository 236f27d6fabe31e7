/*
 * Code-behind for the main home window, which is sized from the primary screen and given an
 * IUserService. On close it may ask for confirmation. A confirmed close deletes the Capture
 * folder, marks the user logged out and asks for a device status update. The window's Tag is 1
 * only when this handler cancels the close. It also sets header column sizing and the keyboard
 * button's visibility based on the view model and the selected radio view.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Framework;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Newtonsoft.Json;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for HomeView.xaml
    /// </summary>
    public partial class HomeView : WindowBase, pelsaZo.Application.Views.Interfaces.IHomeView
    {
        IUserService _userService;
        public HomeView(IUserService userService)
        {
            InitializeComponent();
            this.Height = SystemParameters.PrimaryScreenHeight * 0.92;
            this.Width = SystemParameters.PrimaryScreenWidth * 0.78;
            this.Closing += HomeView_Closing;
            _userService = userService;
        }

        public bool IsWithinCurrentProcess { get; set; }

        /// <summary>
        /// A close triggered by logout skips the prompt and all cleanup below.
        /// </summary>
        private void HomeView_Closing(object sender, CancelEventArgs e)
        {
            this.Tag = 0;
            var homeViewModel = this.DataContext as HomeViewModel;
            if (homeViewModel != null && homeViewModel.IsClickLogout)
            {
                e.Cancel = false;
                return;
            }

            Framework.Services.Interfaces.CustomDialogResult _customDialogResult;
            // When AskUserExit is false the close is treated as a Yes answer, so cleanup and
            // logout still run.
            if (homeViewModel.AskUserExit)
            {
                var confirmWin = new UserControls.MessageBoxWindow("Information", pelsaZo.Framework.Services.Interfaces.CustomDialogButton.YesNo, "Yes", "No", "Are you sure you want to close the application?", false, "", "", "", "");
            _customDialogResult = confirmWin.ShowMessageWindow();                          
            }
            else
            {
                _customDialogResult = Framework.Services.Interfaces.CustomDialogResult.Yes;
            }
            if (_customDialogResult == Framework.Services.Interfaces.CustomDialogResult.Yes)
            {
                e.Cancel = false;
                this.Tag = 0;
                try
                    {
                        string AppDir= AppDomain.CurrentDomain.BaseDirectory;

                        //Delete Capture folder on close
                        string path = Path.Combine(AppDir, "Capture");
                        // Directory.Delete without recursion needs an empty folder, which is why
                        // the top-level files are deleted first.
                        if (System.IO.Directory.Exists(path))
                        {
                            DirectoryInfo dir = new DirectoryInfo(AppDir + "Capture");
                            foreach (FileInfo file in dir.GetFiles()) 
                            {
                                file.Delete(); 
                            }
                            System.IO.Directory.Delete(path);
                        }

                    _userService.UpdateLoggedOutUser(homeViewModel.CurrentUser.UserId);
                        homeViewModel.UpdateDeviceStatus?.Invoke();
                    }
                    catch (IOException)
                    {
                        // An IOException during cleanup is rethrown, so it leaves the Closing
                        // handler and the logout call after it is not reached.
                        throw;
                    }
                 }          
            else
            {
                // On a No answer, the close is cancelled only when the app is not in
                // explicit-shutdown mode; in that mode the window closes anyway.
                if (System.Windows.Application.Current.ShutdownMode != ShutdownMode.OnExplicitShutdown)
                {
                    this.Tag = 1;
                    e.Cancel = true;
                }  
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if ((this.DataContext as HomeViewModel).IsCADEnabled == false)
            {
                GridLengthConverter converter = new GridLengthConverter();
                // With CAD disabled, column 1 shrinks to fit its content instead of keeping its
                // XAML width.
                HeaderButtons.ColumnDefinitions[1].Width = (GridLength)converter.ConvertFromString("Auto");

            }
        }

        private void radioView_Click(object sender, RoutedEventArgs e)
        {
            // The on-screen keyboard button is shown only for the Support and Admin views, matched
            // by the radio button's exact content text.
            if ((sender as RadioButton).Content.ToString() == "Support" || (sender as RadioButton).Content.ToString() == "Admin")
            {
                this.keyBoardButton.Visibility = Visibility.Visible;
            }
            else
            {
                this.keyBoardButton.Visibility = Visibility.Hidden;
            }
        }
    }

}
