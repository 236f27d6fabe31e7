/*
 * Modal message window that implements IMessageBoxView and binds to itself, with up to three
 * buttons whose labels and commands are properties. The constructors fill the title, message,
 * labels and commands, set DataContext to this, and call InitializeComponent last. A
 * ShowMessageWindow variant then shows or hides buttons and picks the default one from
 * SelectedDialogButtons, blocks in ShowDialog, and returns _result. That value is written by the
 * button handlers, by the close command, or by the countdown timer, which one constructor can
 * start. The same button returns a different result depending on SelectedDialogButtons.
 */
using System;
using System.Windows;
using System.Windows.Input;

using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Framework;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// Interaction logic for MessageBox.xaml.
    /// </summary>
    public partial class MessageBoxWindow : Views.WindowBase, System.ComponentModel.INotifyPropertyChanged, IMessageBoxView
    {
        #region vars
        private string _title;
        private string _message;
        private string _button1Label;
        private string _button2Label;
        private string _button3Label;
        private ICommand _button1Command;
        private ICommand _button2Command;
        private ICommand _button3Command;
        private ICommand _closeCommand;
        /// <summary>
        /// Result handed back by the ShowMessageWindow methods; it keeps its default until a
        /// handler or the countdown sets it.
        /// </summary>
        private CustomDialogResult _result;
        /// <summary>
        /// Button set chosen at construction; it drives button visibility and the result mapping in
        /// the click handlers.
        /// </summary>
        private CustomDialogButton _selectedButtons;
        private string _txtValue;
        #endregion

        #region properties
        /// <summary>
        /// Hides a PropertyChanged member inherited from WindowBase. Because this class lists
        /// INotifyPropertyChanged again, bindings subscribe to this event, and the setters below
        /// raise only this one.
        /// </summary>
        public new event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Windows Forms timer created for every instance; only the countdown constructor enables
        /// it, and each button handler disables it.
        /// </summary>
        private System.Windows.Forms.Timer Timer = new System.Windows.Forms.Timer();
        #endregion

        #region constructor & initialization
        public MessageBoxWindow()
        {
            InitializeComponent();
            // Only this parameterless constructor sizes the window, to a quarter of the primary
            // screen's height and width; the other constructors leave the size to the XAML.
            this.Height = System.Windows.SystemParameters.PrimaryScreenHeight * 0.25;
            this.Width = System.Windows.SystemParameters.PrimaryScreenWidth * 0.25;
        }
        public string DisplayTitle
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                // Also copies the text to the window's own Title, so the caption changes along
                // with the bound property.
                this.Title = value;
                RaisePropertyChanged("DisplayTitle");
            }
        }
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
                RaisePropertyChanged("Message");
            }
        }
        public string Button1Label
        {
            get
            {
                return _button1Label;
            }
            set
            {
                _button1Label = value;
                RaisePropertyChanged("Button1Label");

            }
        }
        public string Button2Label
        {
            get
            {
                return _button2Label;
            }
            set
            {
                _button2Label = value;
                RaisePropertyChanged("Button2Label");
            }
        }

        public string Button3Label
        {
            get
            {
                return _button3Label;
            }
            set
            {
                _button3Label = value;
                RaisePropertyChanged("Button3Label");
            }
        }

        public ICommand Button1Command
        {
            get
            {
                return _button1Command;
            }
            set
            {
                _button1Command = value;
                RaisePropertyChanged("Button1Command");
            }
        }
        public ICommand Button2Command
        {
            get
            {
                return _button2Command;
            }
            set
            {
                _button2Command = value;
                RaisePropertyChanged("Button2Command");
            }
        }
        public ICommand Button3Command
        {
            get
            {
                return _button3Command;
            }
            set
            {
                _button3Command = value;
                RaisePropertyChanged("Button3Command");
            }
        }
        public ICommand CloseCommand
        {
            get
            {
                return _closeCommand;
            }
            set
            {
                _closeCommand = value;
                RaisePropertyChanged("CloseCommand");
            }
        }
        /// <summary>
        /// The setter raises no change notification; the value is read only when a Show method or a
        /// click handler runs.
        /// </summary>
        public CustomDialogButton SelectedDialogButtons
        {
            get
            {
                return _selectedButtons;
            }
            set
            {
                _selectedButtons = value;
            }
        }

        /// <summary>
        /// Marker values checked against the RESPACTION and msg arguments to decide whether the
        /// countdown starts.
        /// </summary>
        private const string SHUTDOWN = "SHUTDOWN";
        private const string CHARTCLOSEDOK = "CHARTCLOSEDOK";

        /// <summary>
        /// Constructor with an automatic countdown: when RESPACTION is SHUTDOWN or msg is
        /// CHARTCLOSEDOK, the window closes itself with Yes after countDown seconds. Otherwise
        /// countDown has no effect.
        /// </summary>
        public MessageBoxWindow(string windowTitle, CustomDialogButton button, string btn1Label, string btn2Label, string message, int countDown, bool IsShutdown = false, string RESPACTION = "",
            string RESPACTIONDESC = "", string msg = "", string msgs = "")
        {
            CloseCommand = new RelayCommand<object>(o =>
            {
                CloseWindow();
            });
            // Local copy that the Tick lambda captures and counts down; the countDown argument
            // itself stays unchanged.
            int counter = countDown;
            if (RESPACTION == SHUTDOWN || msg == CHARTCLOSEDOK)
            {

                // Interval is in milliseconds, so each tick is one second. Example: countDown 3
                // gives the labels 2 and 1, and at the third tick counter reaches 0 and the window
                // closes with Yes.
                Timer.Interval = 1000;
                Timer.Tick += new EventHandler((s, e) =>
                {
                    counter = counter - 1;
                    Button1Label = btn1Label;
                    // The counter label first appears on the first tick, one second after the
                    // window opens.
                    lblCounter.Visibility = Visibility.Visible;
                    if (counter <= 0)
                    {

                        // The timer is stopped before Close so no further tick can fire on the
                        // closed window; lblCounter is still set to the final value after the
                        // window closes.
                        Timer.Enabled = false;
                        Timer.Stop();
                        _result = CustomDialogResult.Yes;
                        this.Close();
                    }
                    lblCounter.Content = counter;
                });
                Timer.Enabled = true;

            }
            DisplayTitle = windowTitle;
            this.Title = windowTitle;
            SelectedDialogButtons = button;
            Button1Label = btn1Label;
            Button1Command = new RelayCommand<object>(o =>
            {
                OnButton1Click();
            });
            Button2Command = new RelayCommand<object>(o =>
            {
                OnButton2Click();
            });

            Button2Label = btn2Label;
            Message = message;
            Topmost = true;
            DataContext = this;
            // InitializeComponent runs after the properties are set; the bindings read the current
            // values because DataContext is already this.
            InitializeComponent();
        }

        /// <summary>
        /// constructor for MessageBox with 2 or 1 button
        /// </summary>
        /// <param name="windowTitle">window title for the Message</param>
        /// <param name="button">which button to display on window</param>
        /// <param name="btn1Label">the label for the first button</param>
        /// <param name="btn2Label">the labei for the second button</param>
        /// <param name="message">the main body of the message</param>
        public MessageBoxWindow(string windowTitle, CustomDialogButton button, string btn1Label, string btn2Label, string message, bool IsShutdown = false, string RESPACTION = "",
            string RESPACTIONDESC = "", string msg = "", string msgs = "")
        {
            CloseCommand = new RelayCommand<object>(o =>
            {
                CloseWindow();
            });
            DisplayTitle = windowTitle;
            this.Title = windowTitle;
            SelectedDialogButtons = button;
            Button1Label = btn1Label;
            Button1Command = new RelayCommand<object>(o =>
             {
                 OnButton1Click();
             });
            Button2Command = new RelayCommand<object>(o =>
            {
                OnButton2Click();
            });

            Button2Label = btn2Label;
            Message = message;
            Topmost = true;
            DataContext = this;
            InitializeComponent();
        }
        /// <summary>
        /// constructor for MessageBox with 2 or 1 button
        /// </summary>
        /// <param name="windowTitle">window title for the Message</param>
        /// <param name="button">which button to display on window</param>
        /// <param name="btn1Label">the label for the first button</param>
        /// <param name="btn2Label">the labei for the second button</param>
        /// <param name="message">the main body of the message</param>
        public MessageBoxWindow(string windowTitle, CustomDialogButton button, CustomDialogIcon icon, string btn1Label, string btn2Label, string message, bool IsShutdown = false, string RESPACTION = "",
            string RESPACTIONDESC = "", string msg = "", string msgs = "")
        {
            CloseCommand = new RelayCommand<object>(o =>
            {
                CloseWindow();
            });
            DisplayTitle = windowTitle;
            this.Title = windowTitle;
            SelectedDialogButtons = button;
            Button1Label = btn1Label;
            Button1Command = new RelayCommand<object>(o =>
            {
                OnButton1Click();
            });
            Button2Command = new RelayCommand<object>(o =>
            {
                OnButton2Click();
            });

            Button2Label = btn2Label;
            Message = message;
            Topmost = true;
            DataContext = this;
            InitializeComponent();
            // The icon is matched by its enum member name; only ServiceDown swaps the image, and
            // any other icon keeps the one set in XAML. This must follow InitializeComponent,
            // because iconImage is created there.
            if (icon.ToString() == "ServiceDown")
            {
                BitmapImage iconbitmap = new BitmapImage(new Uri("pack://application:,,,/pelsaZo;Component/Images/info.png", UriKind.RelativeOrAbsolute));
                iconImage.Source = iconbitmap;
            }
        }

        /// <summary>
        /// constructor for MessageBox with 3 buttons
        /// </summary>
        /// <param name="windowTitle">window title for the Message</param>
        /// <param name="button">which button to display on window</param>
        /// <param name="btn1Label">the label for the first button</param>
        /// <param name="btn2Label">the labei for the second button</param>
        /// <param name="btn3Label">the labei for the third button</param>
        /// <param name="message">the main body of the message</param>
        public MessageBoxWindow(string windowTitle, CustomDialogButton button, string btn1Label, string btn2Label, string btn3Label, string message, bool IsShutdown = false, string RESPACTION = "",
            string RESPACTIONDESC = "", string msg = "", string msgs = "")
        {
            // This is the only constructor that sets Button3Command; the others leave it null.
            CloseCommand = new RelayCommand<object>(o =>
            {
                CloseWindow();
            });
            DisplayTitle = windowTitle;
            this.Title = windowTitle;
            SelectedDialogButtons = button;
            Button1Label = btn1Label;
            Button2Label = btn2Label;
            Button3Label = btn3Label;
            Button1Command = new RelayCommand<object>(o =>
            {
                OnButton1Click();
            });
            Button2Command = new RelayCommand<object>(o =>
            {
                OnButton2Click();
            });
            Button3Command = new RelayCommand<object>(o =>
            {
                OnButton3Click();
            });
            Message = message;
            Topmost = true;
            DataContext = this;
            InitializeComponent();

        }
        /// <summary>
        /// shows the message box modally and returns the selected result
        /// </summary>
        /// <returns></returns>
        public CustomDialogResult ShowMessageWindow()
        {
            // AbortOK shows only the first button and makes it the default. AbortOption and
            // AbortRetryOption hide the third button and make the second the default. Any other
            // value keeps the XAML settings.
            if (_selectedButtons == CustomDialogButton.AbortOK)
            {
                btnButton2.Visibility = Visibility.Collapsed;
                btnButton1.IsDefault = true;
                btnButton3.Visibility = Visibility.Collapsed;
            }
            if (_selectedButtons == CustomDialogButton.AbortOption || _selectedButtons == CustomDialogButton.AbortRetryOption)
            {               
                btnButton1.IsDefault = false;
                btnButton2.IsDefault = true;
                btnButton3.Visibility = Visibility.Collapsed;
            }      
                       
            // Blocks until the window closes; _result is then whatever the last handler or the
            // countdown wrote.
            ShowDialog();
            return _result;
        }

        /// <summary>
        /// Same as ShowMessageWindow, but it also shows and focuses the txtDelete box. The trimmed
        /// TxtValue is written to txtValue only when the result is Yes; for example, "  abc "
        /// becomes "abc". For any other result the caller's string is left as it was.
        /// </summary>
        public CustomDialogResult ShowMessageWindowWithText(ref string txtValue)
        {
            this.txtDelete.Visibility = Visibility.Visible;
            this.txtDelete.Focus();
            if (_selectedButtons == CustomDialogButton.AbortOK)
            {
                btnButton2.Visibility = Visibility.Collapsed;
                btnButton1.IsDefault = true;
                btnButton3.Visibility = Visibility.Collapsed;
            }
            if (_selectedButtons == CustomDialogButton.AbortOption || _selectedButtons == CustomDialogButton.AbortRetryOption)
            {
                btnButton1.IsDefault = false;
                btnButton2.IsDefault = true;
                btnButton3.Visibility = Visibility.Collapsed;
            }
            ShowDialog();
            if (_result == CustomDialogResult.Yes)
            {
                txtValue = TxtValue.ToSafeString().Trim();
            }
            return _result;
        }


        /// <summary>
        /// shows the message box modally and returns the selected result
        /// </summary>
        /// <returns></returns>
        public CustomDialogResult ShowMessageWindowWithLabel()
        {
            if (_selectedButtons == CustomDialogButton.AbortOK)
            {
                btnButton2.Visibility = Visibility.Collapsed;
                btnButton1.IsDefault = true;
                btnButton3.Visibility = Visibility.Collapsed;
            }
            if (_selectedButtons == CustomDialogButton.AbortOption || _selectedButtons == CustomDialogButton.AbortRetryOption)
            {
                btnButton1.IsDefault = false;
                btnButton2.IsDefault = true;
                btnButton3.Visibility = Visibility.Collapsed;
            }
            // For OK, the first two buttons get a NaN width, which WPF treats as Auto, so each is
            // sized to its label; the third button is hidden.
            if (_selectedButtons == CustomDialogButton.OK)
            {
                btnButton1.IsDefault = true;
                btnButton1.Width = double.NaN;
                btnButton2.Width = double.NaN;
                btnButton3.Visibility = Visibility.Collapsed;
            }
            ShowDialog();
            if (_result == CustomDialogResult.Yes)
            {
                // On Yes, the trimmed text is stored back in the field directly, without a change
                // notification; callers read it afterward through TxtValue.
                _txtValue = TxtValue.ToSafeString().Trim();
            }
            return _result;
        }


        /// <summary>
        /// sets the result with the corresponding button value and closes the window
        /// </summary>
        /// <returns>CustomDialogResult</returns>
        private CustomDialogResult CloseWindow()
        {
            // CanCloseWindow always returns true, so the close command always ends the dialog with
            // Cancel.
            if (CanCloseWindow())
            {
                _result = CustomDialogResult.Cancel;
                this.Close();
            }
            return _result;
        }

        /// <summary>
        /// sets the result with the corresponding button value and closes the window
        /// </summary>
        /// <returns>CustomDialogResult</returns>
        private CustomDialogResult OnButton1Click()
        {
            // Stopping the timer first keeps a pending countdown tick from overwriting the user's
            // choice.
            Timer.Enabled = false;
            if (CanCloseWindow())
            {
                // First-button result by button set: AbortOK and AbortOption give Yes;
                // AbortRetryOption, OKCancel and OK give No; any other value gives Yes.
                switch (_selectedButtons)
                {
                    case CustomDialogButton.AbortOK:
                        _result = CustomDialogResult.Yes;
                        break;
                    case CustomDialogButton.AbortOption:
                        _result = CustomDialogResult.Yes;
                        break;
                    case CustomDialogButton.AbortRetryOption:
                        _result = CustomDialogResult.No;
                        break;              
                    case CustomDialogButton.OKCancel:
                        _result = CustomDialogResult.No;
                        break;
                    case CustomDialogButton.OK:
                        _result = CustomDialogResult.No;
                        break;
                    default:
                        _result = CustomDialogResult.Yes;
                        break;
                }
                this.Close();
            }
            return _result;
        }

        /// <summary>
        /// sets the result with the corresponding button value and closes the window
        /// </summary>
        /// <returns>CustomDialogResult</returns>
        private CustomDialogResult OnButton2Click()
        {  
                
            Timer.Enabled = false;
            if (CanCloseWindow())
            {
                // Second-button result by button set: AbortOption gives Cancel; AbortRetryOption,
                // OKCancel and OK give Abort; any other value, including AbortOK, gives Cancel.
                switch (_selectedButtons)
                {                    
                    case CustomDialogButton.AbortOption:
                        _result = CustomDialogResult.Cancel;
                        break;
                    case CustomDialogButton.AbortRetryOption:
                        _result = CustomDialogResult.Abort;
                        break;
                    case CustomDialogButton.OKCancel:
                        _result = CustomDialogResult.Abort;
                        break;
                    case CustomDialogButton.OK:
                        _result = CustomDialogResult.Abort;
                        break;
                    default:
                        _result = CustomDialogResult.Cancel;
                        break;
                }
                this.Close();
            }
            return _result;
        }

        /// <summary>
        /// sets the result with the corresponding button value and closes the window
        /// </summary>
        /// <returns>CustomDialogResult</returns>
        private CustomDialogResult OnButton3Click()
        {
            Timer.Enabled = false;
            if (CanCloseWindow())
            {
                // Third-button result: Cancel for the OK set, and OK for every other set.
                if (_selectedButtons == CustomDialogButton.OK)
                {
                    _result = CustomDialogResult.Cancel;
                }
                else
                {
                    _result = CustomDialogResult.OK;
                }
                this.Close();
            }
            return _result;
        }

        /// <summary>
        /// Text shown by the dialog's text field. ShowMessageWindowWithText and
        /// ShowMessageWindowWithLabel read it after the window closes.
        /// </summary>
        public string TxtValue
        {
            get { return _txtValue; }
            set { _txtValue = value; RaisePropertyChanged("TxtValue"); }
        }

        private bool CanCloseWindow()
        {
            // Always true, so the guards in the close and click handlers never stop the window
            // from closing.
            return true;
        }

        public bool IsWithinCurrentProcess { get; set; }

        /// <summary>
        /// The explicit IView members forward to the Window's own properties, methods and events,
        /// so callers holding the view interface act on this same window.
        /// </summary>
        object IView.DataContext
        {
            get { return this.DataContext; }
            set { this.DataContext = value; }
        }

        WindowState IView.WindowState
        {
            get { return this.WindowState; }
            set { this.WindowState = value; }
        }
        void IView.Show()
        {
            this.Show();
        }
        /// <summary>
        /// Returns the Window's nullable DialogResult, not _result; callers that need the button
        /// mapping use the ShowMessageWindow methods instead.
        /// </summary>
        bool? IView.ShowDialog()
        {
            return this.ShowDialog();
        }
        void IView.Close()
        {
            this.Close();
        }
        void IView.Hide()
        {
            this.Hide();
        }
        event System.ComponentModel.CancelEventHandler IView.Closing
        {
            // Handlers go directly onto the Window's Closing event, so removing through IView
            // removes from the same event.
            add { this.Closing += value; }
            remove { this.Closing -= value; }
        }
        event EventHandler IView.Closed
        {
            add { this.Closed += value; }
            remove { this.Closed -= value; }
        }
        bool? IView.DialogResult
        {
            get { return this.DialogResult; }
            set { this.DialogResult = value; }
        }

        void IView.UpdateLayout()
        {
            UpdateLayout();
        }
        #endregion

    }//end class
}//end namespace
