/*
 * Binds a view model to its view: the constructor subscribes to the view's Closing and Closed
 * events, creates close, hide, minimize and maximize commands, and makes itself the view's
 * DataContext. The window operations cast View to Window and, when the caller has set
 * IsInvokeRequired, run through the window's Dispatcher with a blocking Invoke at Render priority.
 * Closing is cancelled when the window Tag reads "1" or OnClosing returns false; after the window
 * closes, OnClosed runs.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace pelsaZo.Framework
{
    /// <summary>
    /// ViewModel Of T class
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class ViewModel<T> : ViewModel where T : IView
    {
        #region Declaration
        public ICommand MinimizeCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand HideCommand { get; set; }
        public ICommand MaximizeCommand { get; set; }

        #endregion

        #region Constructors And Leases

        protected ViewModel(T view)
        {
            View = view;
            View.Closing += View_Closing;
            View.Closed += View_Closed;


            // attach ICommands.
            this.CloseCommand = new RelayCommand<object>(o => Close(), o => this.EnableCloseButton());

            // These commands have no predicate, so they are always executable; only CloseCommand
            // consults EnableCloseButton.
            this.HideCommand = new RelayCommand<object>(o => Hide());

            this.MinimizeCommand = new RelayCommand<object>(o => Minimize());

            this.MaximizeCommand = new RelayCommand<object>(o => Maximize());


            // DataContext is assigned last; the command properties raise no change notification,
            // so bindings must find them already set.
            this.View.DataContext = this;
        }

        private string displayTitle;

        public string DisplayTitle
        {
            get { return displayTitle; }
            set
            {    
                displayTitle = value;
                // PropertyChanged is raised on every set, even when the title is unchanged.
                RaisePropertyChanged("DisplayTitle");
            }
        }



        void View_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Window window = View as Window;
            if (window.Tag != null)
            {
                // A Tag whose ToSafeString form equals "1" keeps the window open without
                // consulting OnClosing.
                e.Cancel = window.Tag.ToSafeString().Equals("1");
                if (e.Cancel)
                {
                    return;
                }
            }
            e.Cancel = !OnClosing();
        }

        void View_Closed(object sender, EventArgs e)
        {
            if (OnClosed != null)
            {
                // By default this runs ViewModel.Close, set up in the base constructor, which
                // clears the collection listeners; Close of this class is not called.
                OnClosed();
            }
        }

        #endregion

        public T View { get; private set; }

        // Show

        public void Show()
        {
            View.Show();
        }

        // ShowDialog

        public Nullable<Boolean> ShowDialog()
        {
            return View.ShowDialog();
        }

        public Nullable<Boolean> ShowDialog(IView parentWindow)
        {
            Window window = View as Window;

            // parentWindow must be a Window for the cast; the owner is set before ShowDialog so
            // the dialog opens owned by it.
            window.Owner = (Window)parentWindow;
            View.IsWithinSameProcess = true;
            return View.ShowDialog();
        }

        // Close

        /// <summary>
        /// Close ViewModel
        /// </summary>
        /// <returns></returns>
        public bool Close()
        {
            // IsInvokeRequired is a flag set by callers, not a thread check; when it is false the
            // view is closed directly on the calling thread. True is returned in either case.
            if (IsInvokeRequired)
            {
                (View as Window).Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() => { View.Close(); }));
            }
            else
            {
                View.Close();
            }
            return (true);
        }

        public bool Hide()
        {
            if (IsInvokeRequired)
            {
                (View as Window).Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() => { View.Hide(); }));
            }
            else
            {
                View.Hide();
            }
            return (true);
        }

        /// <summary>
        /// Hiding minimizes the window, removes it from the taskbar and hides it; showing restores
        /// the taskbar entry and visibility but leaves WindowState unchanged, so a hidden window
        /// comes back minimized. Both branches do the same work, one of them through the
        /// dispatcher.
        /// </summary>
        public bool ControlViewVisiblility(bool visible)
        {
            if (IsInvokeRequired)
            {
                
                (View as Window).Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
               {
                   Window window = View as Window;
                   if (!visible)
                   {
                       window.WindowState = WindowState.Minimized;
                       window.ShowInTaskbar = false;
                       window.Visibility = Visibility.Hidden;
                   }
                   else
                   {
                       window.ShowInTaskbar = true;
                       window.Visibility = Visibility.Visible;
                    }

               }));
            }
            else
            {
                Window window = View as Window;
                if (!visible)
                {
                    window.WindowState = WindowState.Minimized;
                    window.ShowInTaskbar = false;
                    window.Visibility = Visibility.Hidden;
                }
                else
                {
                    window.ShowInTaskbar = true;
                    window.Visibility = Visibility.Visible;
                }
            }
            return (true);
        }

        public bool MinimizeView()
        {
            if (IsInvokeRequired)
            {
                (View as Window).Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
               {
                   (View as Window).WindowState = WindowState.Minimized;
                  
               }));
            }
            else
            {
                (View as Window).WindowState = WindowState.Minimized;               
            }
            return (true);
        }


        /// <summary>
        /// Goes through Dispatcher.Invoke regardless of IsInvokeRequired; the window is maximized
        /// before Activate.
        /// </summary>
        public void ActivateWindow()
        {
            (View as Window).Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
            {
                Window window = View as Window;
                window.WindowState = WindowState.Maximized;
                window.Activate();
            }));
        }

        /// <summary>
        /// Feeds CloseCommand's CanExecute; an override returning false disables controls bound to
        /// it.
        /// </summary>
        protected virtual bool EnableCloseButton()
        {
            return true;
        }


        /// <summary>
        /// Called from View_Closing unless the Tag already cancelled; returning false keeps the
        /// window open.
        /// </summary>
        protected virtual bool OnClosing()
        {
            return true;
        }


        // Maximize
        private void Maximize()
        {
            // Toggles the state: Maximized becomes Normal, and Normal or Minimized becomes
            // Maximized.
            View.WindowState = (View.WindowState == WindowState.Maximized) ? WindowState.Normal : WindowState.Maximized;
        }

        // Minimize

        private void Minimize()
        {
            View.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Defaults to false, so window operations run directly unless a caller sets it.
        /// </summary>
        public Boolean IsInvokeRequired { get; set; }

        public void SetDialogResult(Boolean status)
        {
            View.DialogResult = status;
        }

        /// <summary>
        /// Sets the cursor directly without the dispatcher, so it has to be called on the window's
        /// thread.
        /// </summary>
        public void SetWaitCursor(Boolean setFlag)
        {
            if (setFlag)
                (View as Window).Cursor = System.Windows.Input.Cursors.Wait;
            else
                (View as Window).Cursor = System.Windows.Input.Cursors.Arrow;
        }
    }
}
