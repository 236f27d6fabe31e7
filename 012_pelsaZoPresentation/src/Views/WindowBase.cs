namespace pelsaZo.Presentation.Views
{
    using System;
    using System.Configuration;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.Threading;
    using pelsaZo.Application;
    using pelsaZo.Framework;
    using pelsaZo.Library;
    using pelsaZo.Library.Scripts;
    using pelsaZo.Presentation.Services;
    using pelsaZo.Presentation.UserControls;
    using JHVirtualKeyboard;

    /// <summary>
    ///    Base class for all main windows of the application
    /// </summary>
    public class WindowBase : Window, IVirtualKeyboardInjectable, INotifyPropertyChanged
    {
        private IInputElement focusedElement;
        private VirtualKeyboard assignedVirtualKeyboard;
        private bool isWithinSameProcess;
        private Control textLastToHaveFocus;
        private static bool isLostFocusRegistered;
        private bool keyboardAppearance;

        /// <summary>
        /// Minimum width of a window
        /// </summary>
        private const int MinimumWidth = 100;

        /// <summary>
        /// Minimum height of a window
        /// </summary>
        private const int MinimumHeight = 100;

        #region Window Properties

        /// <summary>
        /// The Focused Element
        /// </summary>
        public IInputElement FocusedElement
        {
            get { return this.focusedElement; }
            set { this.focusedElement = value; }            
        }
        /// <summary>
        /// The Keyboard Appearance
        /// </summary>
        public bool KeyboardAppearance
        {
            get { return this.keyboardAppearance; }
            set { this.keyboardAppearance = value; }
        }

        /// <summary>
        /// The assigned virtual keyboard
        /// </summary>
        public VirtualKeyboard AssignedVirtualKeyboard
        {
            get { return this.assignedVirtualKeyboard; }
            set { this.assignedVirtualKeyboard = value; }
        }

        /// <summary>
        /// Whether it is within the same process.
        /// </summary>
        public bool IsWithinSameProcess
        {
            get
            {
                return isWithinSameProcess;
            }
            set
            {
                isWithinSameProcess = value;
                // Setting the value to true hides the same-process keyboards at once. Setting it
                // to false does nothing more.
                if(isWithinSameProcess)
                {
                    // If it is within the same process this means that the child window is open so there is no need to have two instances of the keyboard shown at the same time.
                    KeyboardService.HideSameProcessKeyboards();
                }
            }
        }

        /// <summary>
        /// The control to inject into
        /// </summary>
        public Control ControlToInjectInto
        {
            get { return this.textLastToHaveFocus; }
            set { this.textLastToHaveFocus = value; }
        }

        /// <summary>
        /// The visible status of the keyboard.
        /// </summary>
        public bool KeyboardVisibleStatus
        {
            get { return KeyboardService.KeyboardVisibility; }
            set
            {
                // The value is stored in KeyboardService and shared by every window, but
                // PropertyChanged is raised only on this one.
                KeyboardService.KeyboardVisibility = value;
                OnPropertyChanged("KeyboardVisibleStatus");
            }
        }

        /// <summary>
        /// Retrieves or sets the 'CapsOn status'
        /// </summary>
        public bool CapsOnStatus
        {
            get { return KeyboardService.KeyboardCapsOnStatus; }
            // CapsOnStatus is shared through KeyboardService and raises no change notification.
            set { KeyboardService.KeyboardCapsOnStatus = value; }
        }

        private bool isWindowSizeChanged = true;
        public bool IsWindowSizeChanged
        {
            get
            {
                return isWindowSizeChanged;
            }
            set
            {
                isWindowSizeChanged = value;
            }
        }

        #endregion

      /// <summary>
        /// Initializes a new instance of the <see cref="WindowBase"/> class.
        /// </summary>
        public WindowBase()
        {
            // Every window constructed resets the culture of the UI thread to DateCulture, so date
            // and number formatting follow it.
            Thread.CurrentThread.CurrentCulture = OptiMobileContext.Current.DateCulture;
            Thread.CurrentThread.CurrentUICulture = OptiMobileContext.Current.DateCulture;
            GotKeyboardFocus += this.BaseWindow_GotKeyboardFocus;
			IsVisibleChanged += WindowBase_IsVisibleChanged;

            //subscribe TextInput only if the Text Changed is null else skip
            if (KeyboardService.TextInputChanged == null)
            {
                // The text input handler is shared through KeyboardService, so only the first
                // window that finds it empty subscribes. ValidateKeyInput then runs once per key
                // rather than once per open window. Once the subscribing window closes and the
                // list is empty, the next window constructed subscribes again.
                KeyboardService.TextInputChanged += this.AssignedVirtualKeyboard_TextInput;
            }
        }

        private void WindowBase_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Visibility == Visibility.Hidden)
            {
                KeyboardService.HideAllKeyboards();
                // The IsActive check skips hiding a keyboard that currently holds activation.
                if (KeyboardVisibleStatus && AssignedVirtualKeyboard != null && !AssignedVirtualKeyboard.IsActive)
                {                    
                    AssignedVirtualKeyboard.Visibility = Visibility.Hidden;  
                }
                if (Owner != null)
                {
                    var parent = Owner as WindowBase;
                    if (parent != null)
                    {
                        // KeyboardVisibleStatus lives in KeyboardService and is shared, so every
                        // window owned by the same parent, this one included, is told to re-read
                        // it.
                        for (int i = 0; i < parent.OwnedWindows.Count; i++)
                        {
                            var _OwnedWindows = parent.OwnedWindows[i] as WindowBase;
                            if (_OwnedWindows != null)
                            {
                                _OwnedWindows.OnPropertyChanged("KeyboardVisibleStatus");
                            }
                        }
                    }
                }
            }
            else if ((sender as Window).Title.Equals("Toolbox") && Visibility == Visibility.Visible)
            {
                //filter option in breeze mode must display toolbox with keyboard
                if (OptiMobileContext.Current.KeyboardBehavior == ENMobileKeyboardBehavior.Behavior1)
                {
                    //if focus behaviour is 1.0
                    this.focusedElement = FocusManager.GetFocusedElement(this);
                    // Under Behavior1, a Toolbox window that becomes visible shows the keyboard
                    // only when focus is already in a TextBox.
                    if (this.focusedElement != null && this.focusedElement is TextBox)
                    {
                        this.ShowTheVirtualKeyboard();
                    }
                }
                else
                {
                    //if it is focus behaviour is 2.0
                    this.ShowActivated = true;
                }

            }


        }

        /// <summary>
        /// Inits the application logout feature
        /// </summary>
        /// <remarks>In case user doesn't work on an application during preconfigured time (specified in the App.Config) - 
        /// application logs off by itself </remarks>
        private void InitializeAutoLogoffFeature()
        {
            // The window handle exists only once the source is initialized, which is why this is
            // called from OnSourceInitialized. Called earlier, the handle would be zero and
            // FromHwnd would return no source. Each window adds its own hook, so input in any
            // window resets the shared idle timer.
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            source.AddHook(new HwndSourceHook(this.WindowProc));

            // A missing or empty setting gives 15 minutes. A value that is not an integer makes
            // Convert.ToInt32 throw a FormatException while the window initializes. LogOffTime is
            // static and is set again by every window that initializes.
            AutoLogOffHelper.LogOffTime = string.IsNullOrEmpty(ConfigurationManager.AppSettings["AutoLogoffTimeInMinutes"]) ? 15 : Convert.ToInt32(ConfigurationManager.AppSettings["AutoLogoffTimeInMinutes"]);
            // OnClosing removes this subscription again. The handler only raises the shared idle
            // flag.
            AutoLogOffHelper.MakeAutoLogOffEvent += this.AutoLogOffHelper_MakeAutoLogOffEvent;
            AutoLogOffHelper.StartAutoLogOffOption();
        }

        /// <summary>
        /// Auto log off event handler
        /// </summary>
        private void AutoLogOffHelper_MakeAutoLogOffEvent()
        {
            OptiMobileContext.Current.IsApplicationIdle = true;
        }

        private void BaseWindow_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (Keyboard.FocusedElement != null)
            {
                // Full type names are compared, so subclasses do not match. The RichTextBox
                // accepted here is the one from Microsoft.Windows.Controls.
                if (Keyboard.FocusedElement.GetType().ToString() == "System.Windows.Controls.TextBox" || Keyboard.FocusedElement.GetType().ToString() == "Microsoft.Windows.Controls.RichTextBox")
                {
                    this.FocusedElement = Keyboard.FocusedElement;
                }
            }
        }

         /// <summary>
        /// To Process the inter window ToolBox activation
        /// </summary>
        /// <param name="sender">The Sender</param>
        /// <param name="e">The event argument</param>
        protected virtual void WindowBaseActivated(object sender, EventArgs e)
        {
            // Assigning the shared value back raises PropertyChanged, so this window's bindings
            // pick up changes made while another window was active.
            KeyboardVisibleStatus = KeyboardService.KeyboardVisibility;
            if (OptiMobileContext.Current.KeyboardBehavior == ENMobileKeyboardBehavior.Behavior1)
            {
                //Behavior 1.0 means if a keyboard was open when a different form was in focus, keyboard should not reappear with activated form
                Behavior1OnActivated();

                return;
            }
            else
            {
                //Behavior 2.0
                //1. if a keyboard was open when a different form was in focus, keyboard should reappear with activated form
                Behavior2OnActivated();
            }
        }

        /// <summary>
        /// Filter option in breeze has 1.0 focus behaviour
        /// </summary>
        private static void Behavior1OnActivated()
        {
            KeyboardService.HideAllKeyboards();
        }

        /// <summary>
        /// Filter option in breeze for 2.0 focus behaviour
        /// </summary>
        private void Behavior2OnActivated()
        {
            // All keyboards are hidden first, then only this window's keyboard is shown again.
            KeyboardService.HideAllKeyboards();
            if (KeyboardVisibleStatus)
            {
                if (this.AssignedVirtualKeyboard != null)
                {
                    if (!this.AssignedVirtualKeyboard.IsActive)
                    {
                        this.AssignedVirtualKeyboard.Visibility = Visibility.Visible;
                    }
                }
                else if (this.ShowActivated)
                {
                    this.ShowNewKeyboard();
                }
            }
        }

        /// <summary>
        /// To process the click of the keyboard toggle
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The Event Argument</param>
        protected void ShowKeyboard(object sender, EventArgs e)
        {
            if (KeyboardVisibleStatus)
            {
                KeyboardVisibleStatus = false;
                if (this.AssignedVirtualKeyboard != null)
                {
                    this.AssignedVirtualKeyboard.Close();
                }
            }
            else
            {
                KeyboardVisibleStatus = true;
                // Under Behavior1 only the flag is set. The keyboard appears when the refocus
                // below raises GotFocus.
                if (OptiMobileContext.Current.KeyboardBehavior == ENMobileKeyboardBehavior.Behavior2)
                {
                    this.ShowNewKeyboard();
                }
                if (this.textLastToHaveFocus != null)
                {
                    this.textLastToHaveFocus.Focus();
                }
            }
        }

        /// <summary>
        /// To show the virtual keyboard
        /// </summary>
        public void ShowTheVirtualKeyboard()
        {
            if (KeyboardVisibleStatus)
            {
                // The current reference is passed to KeyboardService even when it is null, before
                // the null check below.
                KeyboardService.SetInstance(this.AssignedVirtualKeyboard);
                if (this.AssignedVirtualKeyboard != null)
                {
                    // A child window in the same process does not show its keyboard here, because
                    // setting IsWithinSameProcess already hid the same-process keyboards.
                    if (!this.isWithinSameProcess)
                    {
                        this.AssignedVirtualKeyboard.Visibility = Visibility.Visible;
                        this.AssignedVirtualKeyboard.TargetWindow.ControlToInjectInto = this.textLastToHaveFocus;
                        if (this.AssignedVirtualKeyboard.TargetWindow.ControlToInjectInto != null)
                        {
                            this.SetKeyboardLocation(this.AssignedVirtualKeyboard.TargetWindow.ControlToInjectInto);
                        }
                    }
                }
                else
                {
                    this.ShowNewKeyboard();
                }
            }
        }

        /// <summary>
        /// To show the new keyboard
        /// </summary>
        public void ShowNewKeyboard()
        {
            // Skipped under unit tests, where the window has no presentation source for
            // PointToScreen.
            if (!UnitTestDetector.IsRunningUnitTest)
            {
                // We need to pass in this Window's co-ordinates as the VirtualKeyboard is in a new process and can't derive them itself.
                Point point = this.PointToScreen(new Point(8000, 8000));
                // Converts the screen point from device pixels to device-independent units, which
                // the keyboard window's Left and Top use. This needs the window to have an
                // HwndSource, so it must run after the window is shown.
                Matrix matrix = (PresentationSource.FromVisual(this) as HwndSource).CompositionTarget.TransformFromDevice;
                Point relativePoint = matrix.Transform(point);

                // The keyboard is positioned again in ViewKeyboard when an element has focus.
                this.AssignedVirtualKeyboard = KeyboardService.GetInstance(relativePoint.X, relativePoint.Y, this.IsWithinSameProcess);

                this.ViewKeyboard();
            }
        }

        /// <summary>
        /// Method is used to validate the textbox search box when keyboard is clicked
        /// </summary>
        /// <param name="sender">represents the control on which the event was triggered</param>
        /// <param name="e">contains the information about the event</param>
        /// <remarks>
        /// When ever keyboard is clicked this method gets executed which inturn 
        /// validates if the clicked key is capital or not and fires the event
        /// </remarks>
        private void AssignedVirtualKeyboard_TextInput(object sender, TextCompositionEventArgs e)
        {
            TextBoxValidation.ValidateKeyInput(sender, e);
        }

        /// <summary>
        /// To view the Keyboard
        /// </summary>
        public void ViewKeyboard()
        {
            // Owning the keyboard keeps it above this window. WPF also closes owned windows when
            // the owner closes.
            this.AssignedVirtualKeyboard.Owner = this;
            // The keyboard is shown without activation so the text field keeps focus while keys
            // are injected into it.
            this.AssignedVirtualKeyboard.ShowActivated = false;
            this.AssignedVirtualKeyboard.TargetWindow = this;
            this.AssignedVirtualKeyboard.TargetWindow.ControlToInjectInto = this.textLastToHaveFocus;
            if (this.textLastToHaveFocus != null)
            {
                WatermarkService.RemoveWatermark(this.textLastToHaveFocus);
            }
            this.AssignedVirtualKeyboard.Closing += this.AssignedVirtualKeyboard_Closing;

            IInputElement focusedElement = FocusManager.GetFocusedElement(this);
            if (focusedElement != null)
            {
                this.SetKeyboardLocation(focusedElement);
            }

            // Show is called only the first time. A keyboard that is already loaded keeps whatever
            // visibility the caller gives it.
            if (!this.AssignedVirtualKeyboard.IsLoaded)
            {
                this.AssignedVirtualKeyboard.Show();
            }
        }

        /// <summary>
        /// To Check the controls
        /// </summary>
        /// <param name="controlToVerify"> The controle to verify</param>
        /// <returns> returns false for editable text boxes and password boxes and true for the rest of the controls </returns>
        private static bool ControlCheck(IInputElement controlToVerify)
        {
            // A null element returns false, the same result as an editable field.
            var returnValue = false;

            if (controlToVerify != null)
            {
                // Matching is on the exact runtime type name, so a subclass of TextBox or
                // PasswordBox falls to the default case and counts as not editable.
                switch (controlToVerify.GetType().ToString())
                {
                    case "System.Windows.Controls.TextBox":
                        var textBox = controlToVerify as TextBox;
                        if (textBox != null && textBox.IsReadOnly)
                        {
                            returnValue = true;
                        }
                        break;
                    // A PasswordBox returns false and so is treated as an editable field.
                    case "System.Windows.Controls.PasswordBox":
                        if (controlToVerify is PasswordBox)
                        {
                            break;
                        }
                        returnValue = true;
                        break;
                    default:
                        returnValue = true;
                        break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Represents the event called when the content has rendered.
        /// </summary>
        /// <param name="sender">
        /// Represents the control on which the event was triggered
        ///     </param>
        /// <param name="e">
        /// Contains the information about the event
        ///     </param>
        private void WindowBase_ContentRendered(object sender, EventArgs e)
        {
            // Shows the keyboard once the content is first rendered, if it was left switched on.
            if (KeyboardVisibleStatus)
            {
                this.ShowTheVirtualKeyboard();
                if (OptiMobileContext.Current.KeyboardBehavior == ENMobileKeyboardBehavior.Behavior1)
                {
                    this.AssignedVirtualKeyboard.Hide();
                }
            }
        }

        /// <summary>
        /// The keyboard Closing
        /// </summary>
        /// <param name="sender">
        /// The sender
        ///     </param>
        /// <param name="e">
        /// Event argument
        ///     </param>
        private void AssignedVirtualKeyboard_Closing(object sender, CancelEventArgs e)
        {
            if (OptiMobileContext.Current.KeyboardBehavior == ENMobileKeyboardBehavior.Behavior2)
            {
                this.KeyboardClosing(false);
                // Clearing ShowActivated stops the next activation from creating a keyboard again
                // after the user has closed it.
                this.ShowActivated = false;
            }
            else
            {
                this.KeyboardClosing(false);
            }            
        }

        /// <summary>
        /// Initialises a window
        /// </summary>
        /// <param name="e">
        /// The Event Argument
        ///     </param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // Setting KeyboardAppearance to true before the window is shown opts it out of all
            // keyboard handlers. It then gets only the auto log-off hook.
            if (!keyboardAppearance)
            {
                if (OptiMobileContext.Current.KeyboardBehavior == ENMobileKeyboardBehavior.Behavior2)
                {
                    // ContentRendered is wired only under Behavior2, and OnClosing unwires it
                    // under the same condition.
                    this.ContentRendered += this.WindowBase_ContentRendered;
                }
                else if (!isLostFocusRegistered)
                {
                    //to hide the keyboard when a textbox loses focus.
                    //attaching LostFocus event to each textbox once for the application.
                    EventManager.RegisterClassHandler(typeof(TextBox), UIElement.LostFocusEvent, new RoutedEventHandler(TextBox_LostFocusAnyWindow));
                    isLostFocusRegistered = true;
                }
                this.GotFocus += this.WindowBase_GotFocus;
                this.Activated += this.WindowBaseActivated;
            }
            this.InitializeAutoLogoffFeature();
        }
        
        
        /// <summary>
        /// when the textbox in a window containing the keyboard gets focus, the keyboard movesto the new location for that textbox
        /// </summary>
        /// <param name="sender">
        /// the element in which the event is occured
        ///     </param>
        /// <param name="e">
        /// Contains the information about the event
        ///     </param>
        private void WindowBase_GotFocus(object sender, RoutedEventArgs e)
        {
            IInputElement focusedElement = FocusManager.GetFocusedElement(this);

            // GotFocus bubbles up from any child, so this runs for every element that takes focus
            // in the window.
            if (this.KeyboardVisibleStatus && !UnitTestDetector.IsRunningUnitTest)
            {
                if (OptiMobileContext.Current.KeyboardBehavior == ENMobileKeyboardBehavior.Behavior1)
                {
                    // Under Behavior1 the keyboard is closed and a new one created on every focus
                    // change inside the window.
                    if (this.assignedVirtualKeyboard != null)
                    {
                        // For some reason it doesn't close multiple children, so we do it individually, here
                        this.assignedVirtualKeyboard.Close();
                    }
                    if (focusedElement != null && !ControlCheck(focusedElement))
                    {
                        // This is only an initial position. ViewKeyboard moves the keyboard next
                        // to the focused field straight after.
                        this.AssignedVirtualKeyboard = KeyboardService.GetInstance(300, 300, this.isWithinSameProcess);
                        this.ViewKeyboard();
                        if (this.AssignedVirtualKeyboard.Visibility == Visibility.Hidden)
                        {
                            this.AssignedVirtualKeyboard.Visibility = Visibility.Visible;
                        }
                    }

                }
                else if (!this.KeyboardAppearance)
                {
                    if (this.assignedVirtualKeyboard != null)
                    {
                        if (!ControlCheck(focusedElement))
                        {
                            this.SetKeyboardLocation(focusedElement);
                            this.AssignedVirtualKeyboard.Show();
                        }
                    }
                    else
                    {
                        if (!ControlCheck(focusedElement))
                        {
                            this.ShowTheVirtualKeyboard();
                            if (this.AssignedVirtualKeyboard.Visibility == Visibility.Hidden)
                            {
                                this.AssignedVirtualKeyboard.Visibility = Visibility.Visible;
                            }
                        }
                    }
                }
            }

            // The last editable control is recorded whatever the keyboard state. ShowKeyboard
            // refocuses it, and ViewKeyboard and ShowTheVirtualKeyboard use it as the injection
            // target.
            if (!ControlCheck(focusedElement))
            {
                this.textLastToHaveFocus = focusedElement as Control;
            }
        }

        /// <summary>
        /// In the native keyboard
        /// allows the user to set the keyboard location
        /// </summary>
        /// <param name="focusedElement">
        /// The focus element that needs to be verified.
        ///     </param>
        private void SetKeyboardLocation(IInputElement focusedElement)
        {
            // Precondition: focusedElement must be a Control and AssignedVirtualKeyboard must be
            // set. Otherwise the cast or the property access throws.
            var element = (Control)focusedElement;
            Point relativePoint = element.TranslatePoint(new Point(0, 0), this);
            Point point = this.PointToScreen(relativePoint);
            // The keyboard goes 100 units right of the field's left edge, just below it. Example:
            // a field at screen (200, 300) with height 24 gives (300, 324).
            Point xyPoint = new Point(point.X + 100, point.Y + element.ActualHeight);
            
            // These two titles dock the keyboard at the window's bottom left instead. Example: a
            // window at (50, 100) with ActualHeight 400 gives (48, 478).
            if (this.Title.Equals("Log In") || this.Title.Equals("Service Settings"))
            {
                Point windowPoint = this.PointToScreen(new Point(0, 0));
                xyPoint = new Point(windowPoint.X - 2, windowPoint.Y + this.ActualHeight - 22);
            }

            // The keyboard is kept inside the virtual screen. Example: screen width 1920, keyboard
            // width 800, X 1500 gives an overflow of 380, so Left is 1120 and the right edge lands
            // on 1920. A position not above 1 is clamped to 1.
            if(AssignedVirtualKeyboard.Width + xyPoint.X > SystemParameters.VirtualScreenWidth)
            {
                double overflow = AssignedVirtualKeyboard.Width + xyPoint.X - SystemParameters.VirtualScreenWidth;
                AssignedVirtualKeyboard.Left = xyPoint.X - overflow;
            }
            else
            {
                if(xyPoint.X > 1)
                {
                    AssignedVirtualKeyboard.Left = xyPoint.X;
                }
                else
                {
                    AssignedVirtualKeyboard.Left = 1;
                }
                
            }
            

            // Vertical clamping uses the same rule. Example: height 1080, keyboard height 300, Y
            // 900 gives Top 780.
            if (AssignedVirtualKeyboard.Height + xyPoint.Y > SystemParameters.VirtualScreenHeight)
            {
                double overflow = AssignedVirtualKeyboard.Height + xyPoint.Y - SystemParameters.VirtualScreenHeight;
                AssignedVirtualKeyboard.Top = xyPoint.Y - overflow;
            }
            else
            {
                if(xyPoint.Y > 1)
                {
                    AssignedVirtualKeyboard.Top = xyPoint.Y;
                }
                else
                {
                    AssignedVirtualKeyboard.Top = 1;
                }
                
            }
            {
                // IsNumeric is chosen from the TextBox validation type. A PasswordBox always sets
                // it to true. A RichTextBox or any other control leaves it unchanged.
                var textBox = focusedElement as TextBox;
                var passwordBox = focusedElement as PasswordBox;

                if (textBox != null || passwordBox != null || focusedElement is RichTextBox)
                {
                    if (textBox != null)
                    {
                        switch (TextBoxValidation.GetTextBoxValidationType(textBox))
                        {
                            case TextValidationType.Numeric:
                            case TextValidationType.NumericSSN:
                            case TextValidationType.NegativeDecimal:
                            case TextValidationType.Decimal:
                            case TextValidationType.NumericVital:
                            case TextValidationType.DecimalFixedLength:
                            case TextValidationType.Gps:
                                this.AssignedVirtualKeyboard.IsNumeric = false;
                                break;
                            default:
                                this.AssignedVirtualKeyboard.IsNumeric = true;
                                break;
                        }
                    }

                    if (passwordBox != null)
                    {
                        this.AssignedVirtualKeyboard.IsNumeric = true;
                    }
                }

                
            }

        }

        /// <summary>
        /// TextBox_LostFocus event handler
        /// </summary>
        /// <param name="sender">Represents the object on which event is triggered</param>
        /// <param name="e">Contains the information about the event</param>
        //to hide the keyboard when the textbox inside a window loses focus.
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // The hide runs through the dispatcher at Render priority and waits for it to finish.
            // Under Behavior1, GotFocus shows a keyboard again when the next editable field takes
            // focus.
            this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() =>
            {
                //gets the status of the keyboard
                if (this.AssignedVirtualKeyboard != null)
                {
                    //hides the keyboard
                    this.AssignedVirtualKeyboard.Hide();
                }
            }));
        }

        /// <summary>
        /// Routes a TextBox LostFocus to the window that contains the TextBox.
        /// </summary>
        /// <param name="sender">The TextBox that lost focus</param>
        /// <param name="e">Contains the information about the event</param>
        private static void TextBox_LostFocusAnyWindow(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(sender as DependencyObject) as WindowBase;
            if (window != null)
            {
                window.TextBox_LostFocus(sender, e);
            }
        }

        /// <summary>
        /// Handles all windows messages 
        /// </summary>
        /// <param name="hwnd">Window handle</param>
        /// <param name="msg">Message code</param>
        /// <param name="wParam">First message dependable parameter</param>
        /// <param name="lParam">Second message dependable parameter</param>
        /// <param name="handled">True if message is handled</param>
        /// <returns>Result code</returns>
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const int wmGetMinMaxInfo = 0x0024, wmWindowPosChanging = 0x0046;

            switch (msg)
            {
                case wmGetMinMaxInfo:
                    WmGetMinMaxInfo(hwnd, lParam);
                    // Marking these messages handled stops further processing, so Windows uses the
                    // edited structure in lParam with the returned zero as the result.
                    handled = true;
                    break;
                case wmWindowPosChanging:
                    WmWindowPosChanging(hwnd, lParam);
                    handled = true;
                    break;
            }

            const int wmMouseFirst = 0x0200, wmMouseLast = 0x020a;
            const int wmNcMouseFirst = 0x00a0, wmKeyboardLast = 0x0106;
            const int wmMouseActivate = 0x0021;

            // Input means mouse messages 0x0200 to 0x020A, everything from 0x00A0 (non-client
            // mouse) up to 0x0106 (the last keyboard message), and WM_MOUSEACTIVATE. Any of these
            // counts as activity, resets the log-off timer and clears the idle flag.
            bool isInput = (msg >= wmMouseFirst && msg <= wmMouseLast) || (msg >= wmNcMouseFirst && msg <= wmKeyboardLast)
                           || msg == wmMouseActivate;

            if (isInput)
            {
                AutoLogOffHelper.ResetLogOffTimer();

                OptiMobileContext.Current.IsApplicationIdle = false;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Sets the active window.
        /// </summary>
        /// <param name="e">Event argument</param>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // OptiMobileContext keeps one active window for the application. It is updated on both
            // activation and mouse down.
            OptiMobileContext.Current.ActiveWindow = this;
        }

        /// <summary>
        /// Sets the active window.
        /// </summary>
        /// <param name="e">Event argument</param>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            // The active window also follows clicks, even when no Activated event is raised.
            OptiMobileContext.Current.ActiveWindow = this;
        }

        #region Window Behaviours

        /// <summary>
        /// Mouse down handler for the title bar
        /// </summary>
        /// <param name="sender">Object which raised event - title bar</param>
        /// <param name="e">Event argument</param>
        protected void WindowMove(object sender, EventArgs e)
        {
            // DragMove throws unless the left mouse button is down, so this must be wired to a
            // left-button press on the title bar.
            this.DragMove();
        }

        /// <summary>
        /// Double click handler for the title bar
        /// </summary>
        /// <param name="sender">Object which raised event - title bar</param>
        /// <param name="e">Event argument</param>
        protected void HeaderDblClick(object sender, EventArgs e)
        {
            this.WindowState = this.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
        }

        /// <summary>
        /// Handles the closing event for the window
        /// </summary>
        /// <param name="e">Cancelation event arguments</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Unsubscribe from the Auto logoff service
            AutoLogOffHelper.MakeAutoLogOffEvent -= this.AutoLogOffHelper_MakeAutoLogOffEvent;
            GotKeyboardFocus -= this.BaseWindow_GotKeyboardFocus;
            if (KeyboardService.TextInputChanged != null)
            {
                KeyboardService.TextInputChanged -= this.AssignedVirtualKeyboard_TextInput;
            }

            if (this.AssignedVirtualKeyboard != null)
            {
                this.AssignedVirtualKeyboard.Closing -= this.AssignedVirtualKeyboard_Closing;
            }

            if (OptiMobileContext.Current.KeyboardBehavior == ENMobileKeyboardBehavior.Behavior2)
            {
                ContentRendered -= this.WindowBase_ContentRendered;
            }

            GotFocus -= this.WindowBase_GotFocus;

            Activated -= this.WindowBaseActivated;
            // Base closing runs only after this window's handlers are detached.
            base.OnClosing(e);

            if (!KeyboardAppearance)
            {
                // A window that opted out of the keyboard skips the keyboard shutdown.
                this.KeyboardClosing(true);
            }

            if (Owner is WindowBase)
            {
                ((Owner as WindowBase) as WindowBase).OnPropertyChanged("KeyboardVisibleStatus");
            }
        }

        /// <summary>
        /// The close sequence of the window when a keyboard exists
        /// </summary>
        /// <param name="isParentClosing">
        /// Is the parent closing
        ///     </param>
        protected void KeyboardClosing(bool isParentClosing)
        {
            VirtualKeyboard keyboardToKeepOpen = null; // Cache a reference to the keyboard instance that we must next make active. If this is null then we need to remove the instance.

            if (this.AssignedVirtualKeyboard != null)
            {
                if (this.IsWithinSameProcess)
                {
                    // This block handles the process where the parent's main window is close but a child, such as a log in window is still open.
                    // The parent window is within the same process as the child so we need 'hand over' the Virtual Keyboard instance to the parent.
                    // As we are closing the parent then we need to 'hide' the keyboard as it should play no part in the parent closing process.
                    keyboardToKeepOpen = ((this.Owner as WindowBase) != null) ? ((this.Owner as WindowBase).AssignedVirtualKeyboard) : null;

                    if (keyboardToKeepOpen != null)
                    {
                        KeyboardService.SetInstance(keyboardToKeepOpen);
                    }
                }

                // Only close the virtual keyboard if the parent is closing
                if (this.AssignedVirtualKeyboard != null & isParentClosing)
                {
                    this.AssignedVirtualKeyboard.Close();
                }

                // Assign a null pointer to the AssignedVirtual Keyboard reference to facilitate garbage collection
                this.AssignedVirtualKeyboard = null;
            }
            // Under Behavior2, RemoveInstance can run up to three times in one call. Under
            // Behavior1 it runs once, whatever the state.
            if (OptiMobileContext.Current.KeyboardBehavior == ENMobileKeyboardBehavior.Behavior2)
            {
                // Only bother removing the instance if the process that own's the VirtualKeyboard instance is closed.
                if (!IsWithinSameProcess)
                {
                    KeyboardService.RemoveInstance();
                }

                // If there is no keyboard to hand over and the virtual keyboard is visible, remove the instance.
                if (keyboardToKeepOpen == null && KeyboardVisibleStatus)
                {
                    KeyboardService.RemoveInstance();
                }

                //To remove he cached keyboard, in situation where keyboard was forcibly hidden by user
                if (!KeyboardVisibleStatus)
                {
                    KeyboardService.RemoveInstance();
                }

                if (keyboardToKeepOpen != null)
                {
                    KeyboardService.SetInstance(keyboardToKeepOpen);
                }
            }
            else
            {
                KeyboardService.RemoveInstance();
            }
        }
        #endregion

        #region PropertyChanged
        /// <summary>
        /// The property changed event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The On Property Changed
        /// </summary>
        /// <param name="name">
        /// The name of the property that has changed
        ///     </param>
        protected void OnPropertyChanged(string name)
        {
            // The handler is copied first so an unsubscribe between the null check and the call
            // cannot leave it null.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        #region NativeInterop

        /// <summary>
        /// Returns information about the specified display monitor
        /// </summary>
        /// <param name="hMonitor"> Display monitor handle</param>
        /// <param name="lpmi">Display monitor information</param>
        /// <returns>True if the function succeeds otherwise false</returns>
        [DllImport("user32", EntryPoint = "GetMonitorInfo")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MonitorInfo lpmi);

        /// <summary>
        /// Retrieves a handle to the display monitor that has the largest area of intersection with the bounding rectangle of a specified window.
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="flags"> If the monitor nearest to the coordinates is not a display monitor, the return value depends on the value of dwFlags.</param>
        /// <returns>
        /// A handle to the display monitor comparing its area of intersection with the bounding rectangle of the specified window.
        /// </returns>
        [DllImport("User32", EntryPoint = "MonitorFromWindow")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        /// <summary>
        /// Defines a rectangle structure. 
        /// </summary>
        /// <remarks> Used internally.</remarks>
        [StructLayout(LayoutKind.Sequential)]
        internal struct CustomRectangle
        {
            /// <summary>
            /// List of Fields
            /// </summary>
            public int left;                        /// LONG->int
            /// <summary>
            /// Fields must stay in the order left, top, right, bottom to match the Win32 RECT
            /// layout.
            /// </summary>
            public int top;                         /// LONG->int
            public int right;                       /// LONG->int
            public int bottom;                      /// LONG->int

            /// <summary>
            /// Empty rectangle
            /// </summary>
            public static readonly CustomRectangle Empty;

            /// <summary>
            /// Gets the width of the rectangle structure
            /// </summary>
            /// <value>
            /// The width. 
            /// </value>
            public int Width
            {
                get
                {
                    return Math.Abs(this.right - this.left);  // Abs needed for BIDI OS
                }
            }

            /// <summary>
            /// Gets the height of the rectangle structure
            /// </summary>
            public int Height
            {
                get
                {
                    return this.bottom - this.top;
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="CustomRectangle"/> struct.
            /// </summary>
            /// <remarks>
            /// Initialize rectangle
            /// </remarks>
            /// <param name="left">
            /// List of Parameters
            /// </param>
            /// <param name="top">
            /// List of Parameters
            /// </param>
            /// <param name="right">
            /// List of Parameters
            /// </param>
            /// <param name="bottom">
            /// List of Parameters
            /// </param>
            public CustomRectangle(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="CustomRectangle"/> struct.
            /// </summary>
            /// <remarks>
            /// Initialize rectangle
            /// </remarks>
            /// <param name="rcSrc">
            /// The Parameter to initialise rectangle
            /// </param>
            public CustomRectangle(CustomRectangle rcSrc)
            {
                this.left = rcSrc.left;
                this.top = rcSrc.top;
                this.right = rcSrc.right;
                this.bottom = rcSrc.bottom;
            }

            /// <summary>
            /// Gets a value indicating whether rectangle empty.
            /// </summary>
            /// <value>
            /// <c>True</c> if rectangle empty; otherwise, <c>false</c>.
            /// </value>
            public bool IsEmpty
            {
                get
                {
                    // On Bidi OS (hebrew arabic) left > right
                    return this.left >= this.right || this.top >= this.bottom;
                }
            }

            /// <summary>
            /// Create ToString representation of rectangle
            /// </summary>
            /// <returns>
            /// String representation
            /// </returns>
            public override string ToString()
            {
                if (this == Empty)
                {
                    return "RECT {Empty}";
                }

                return "RECT { left : " + this.left + " / top : " + this.top + " / right : " + this.right +
                       " / bottom : " + this.bottom + " }";
            }

            /// <summary>
            /// To change rectangle object with object
            /// </summary>
            /// <param name="obj">
            /// The Rectangle Object
            ///     </param>
            /// <returns>
            /// True if equal, false when not
            /// </returns>
            public override bool Equals(object obj)
            {
                if (!(obj is CustomRectangle))
                {
                    return false;
                }

                return this == (CustomRectangle)obj;
            }

            /// <summary>
            /// Create Hash code
            /// </summary>
            /// <returns>
            /// hash code
            /// </returns>
            public override int GetHashCode()
            {
                // Equal rectangles give equal hashes, but the sum can collide. Example: (1, 2, 3,
                // 4) and (4, 3, 2, 1) both give 10.
                return this.left.GetHashCode() + this.top.GetHashCode() + this.right.GetHashCode() + this.bottom.GetHashCode();
            }

            /// <summary>
            /// compares two rect objects
            /// </summary>
            /// <param name="rect1">
            /// The Rectangle Object
            ///     </param>
            /// <param name="rect2">
            /// The Rectangle Object
            ///     </param>
            /// <returns>
            /// returns true when equal, false when not
            /// </returns>
            public static bool operator ==(CustomRectangle rect1, CustomRectangle rect2)
            {
                return rect1.left == rect2.left && rect1.top == rect2.top && rect1.right == rect2.right && rect1.bottom == rect2.bottom;
            }

            /// <summary>
            /// compares two rect objects
            /// </summary>
            /// <param name="rect1">
            /// The Rectangle Object
            ///     </param>
            /// <param name="rect2">
            /// The Rectangle Object
            ///     </param>
            /// <returns>
            /// returns false when equal, true when not
            /// </returns>
            public static bool operator !=(CustomRectangle rect1, CustomRectangle rect2)
            {
                return !(rect1 == rect2);
            }
        }

        /// <summary>
        /// Display monitor information structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MonitorInfo
        { 
            /// <summary>
            /// List of Fields
            /// </summary>
            private int size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(MonitorInfo));      
            /// <summary>
            /// Field order must match the Win32 MONITORINFO structure: size, monitor rectangle,
            /// work rectangle, flags. The size field is preset because GetMonitorInfo reads it
            /// before filling the rest.
            /// </summary>
            private CustomRectangle monitorArea;                             
            private CustomRectangle workArea;                           
            private int flags;                          

            /// <summary>
            /// Gets size of MONITORINFO structure
            /// </summary>
            internal int Size 
            {                          
                get
                {
                    return this.size;
                }

                set
                {
                    this.size = value;
                }
            }
          
            /// <summary>
            ///  Gets the entire display monitor area 
            /// </summary>
            internal CustomRectangle MonitorArea     
            {               
                get
                {
                    return this.monitorArea;
                }

                set
                {
                    this.monitorArea = value;
                }
            }
           
            /// <summary>
            ///  Gets the working areas display monitor area 
            /// </summary>
            internal CustomRectangle WorkArea 
            {
                                     
                get
                {
                    return this.workArea;
                }

                set
                {
                    this.workArea = value;
                }
            }
            
            /// <summary>
            /// Gets Display monitor flags 
            /// </summary>
            internal int Flags      
            {        
                get
                {
                    return this.flags;
                }

                set
                {
                    this.flags = value;
                }
            } 
        }

        /// <summary>
        /// Minimum and Maximum info
        /// </summary>
        /// <remarks> Used internally.</remarks>
        [StructLayout(LayoutKind.Sequential)]
        private struct MinMaxInfo
        {
            /// <summary>
            /// fields
            /// </summary>
            internal CustomPoint pointReserved;
            /// <summary>
            /// Field order must match MINMAXINFO. pointMaxSize is the only field this class writes.
            /// </summary>
            internal CustomPoint pointMaxSize;
            internal CustomPoint pointMaxPosition;
            internal CustomPoint pointMinTrackSize;
            internal CustomPoint pointMaxTrackSize;          
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct CustomPoint
        {
            /// <summary>
            /// fields
            /// </summary>
            public int xCoordinate;
            /// <summary>
            /// Two ints in this order match the Win32 POINT layout.
            /// </summary>
            public int yCoordinate;
            
            /// <summary>
            /// Initializes a new instance of the <see cref="CustomPoint"/> struct.
            /// </summary>
            /// <param name="xCoordinate">
            /// To initialise x coordinate value
            /// </param>
            /// <param name="yCoordinate">
            /// To initialise y coordinate value
            /// </param>
            public CustomPoint(int xCoordinate, int yCoordinate)
            {
                this.xCoordinate = xCoordinate;
                this.yCoordinate = yCoordinate;
            }
        }

        /// <summary>
        /// Window position info
        /// </summary>
        /// <remarks> Used internally.</remarks>
        internal struct WINDOWPOS
        {
            /// <summary>
            /// fields
            /// </summary>
            public IntPtr hwnd;
            /// <summary>
            /// Structs are laid out sequentially by default. This order matches the Win32 WINDOWPOS
            /// structure.
            /// </summary>
            public IntPtr hwndInsertAfter;
            public int x;
            public int y;
            public int cx;
            public int cy;
            public int flags;
        }

        /// <summary>
        /// Method that flags windows not to be resized below given dimension
        /// </summary>
        /// <param name="hwnd">Window Handle</param>
        /// <param name="lParam"> LParam from WindowProc</param>
        /// <returns>0 in case of success or error code</returns>
        private static IntPtr WmWindowPosChanging(IntPtr hwnd, IntPtr lParam)
        {
            // With SWP_NOSIZE set, the message changes position or z-order only, so the size is
            // left alone.
            const int swpNoSize = 0x0002;

            WINDOWPOS wpCurrent = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));

            // If we are moving the window we don't need to check the current size
            if ((wpCurrent.flags & swpNoSize) > 0)
            {
                return IntPtr.Zero;
            }

            // Messages that arrive before the source has a root visual are skipped.
            if ((Window)HwndSource.FromHwnd(hwnd).RootVisual == null)
            {
                return IntPtr.Zero;
            }

            bool isChanged = false;

            // Code to check width and height of current window and to change, if needed.
            if (wpCurrent.cx < MinimumWidth)
            {
                wpCurrent.cx = MinimumWidth;
                isChanged = true;
            }

            if (wpCurrent.cy < MinimumHeight)
            {
                wpCurrent.cy = MinimumHeight;
                isChanged = true;
            }

            if (!isChanged)
            {
                return IntPtr.Zero;
            }

            // The structure is written back only when a dimension was raised, so Windows applies
            // the corrected size.
            Marshal.StructureToPtr(wpCurrent, lParam, true);

            return IntPtr.Zero;
        }

        /// <summary>
        /// Retrieves the maximized position and dimensions of the window
        /// </summary>
        /// <param name="hwnd">Handle of window</param>
        /// <param name="lParam"> LParam from WindowProc</param>
        private static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            // lParam points to a MINMAXINFO structure.

            // Cast the lparam to MINMAXINFO that has been marshaled so we can do useful stuff with it
            MinMaxInfo mmiData = (MinMaxInfo)Marshal.PtrToStructure(lParam, typeof(MinMaxInfo));

            // Get the monitor that the window sent by its window handle
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            // MONITOR_DEFAULTTONEAREST returns the nearest monitor even when the window is off
            // screen.
            IntPtr monitorHandler = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

            // If a monitor is found, limit the maximized size of the window to its work area
            if (monitorHandler != IntPtr.Zero)
            {
                MonitorInfo monitorInfo = new MonitorInfo();
                GetMonitorInfo(monitorHandler, monitorInfo);
                CustomRectangle rectangle = monitorInfo.WorkArea;               

                // Set the data for the width and height of the window as max, for current monitor
                mmiData.pointMaxSize.xCoordinate = Math.Abs(rectangle.right - rectangle.left);
                mmiData.pointMaxSize.yCoordinate = Math.Abs(rectangle.bottom - rectangle.top);
            }

            // Use Marshal to change mmiData back into unmanaged memory
            Marshal.StructureToPtr(mmiData, lParam, true);
        }
        #endregion
    }
}
