using System.Linq;
using System.Windows;
using System.Windows.Input;
using JHVirtualKeyboard;

namespace pelsaZo.Presentation.Services
{
    /// <summary>
    /// The on-screen keyboard state that all windows share: whether the keyboard is switched on,
    /// the caps state, the one keyboard window in use and the handler that checks the keys typed
    /// on it.
    /// </summary>
    public static class KeyboardService
    {
        private static VirtualKeyboard instance;

        /// <summary>
        /// Whether the user has switched the keyboard on; every window reads the same value.
        /// </summary>
        public static bool KeyboardVisibility { get; set; }

        /// <summary>
        /// Whether caps is on, kept across the keyboard windows.
        /// </summary>
        public static bool KeyboardCapsOnStatus { get; set; }

        /// <summary>
        /// Called for the text typed while a keyboard window has the input; the first window that
        /// finds it empty subscribes (WindowBase).
        /// </summary>
        public static TextCompositionEventHandler TextInputChanged;

        /// <summary>
        /// The keyboard window at the given screen position. A window that is not a child in the
        /// same process takes over the keyboard in use; a child gets its own, which becomes the
        /// one in use until it is handed back with SetInstance or removed.
        /// </summary>
        public static VirtualKeyboard GetInstance(double left, double top, bool isWithinSameProcess)
        {
            if (instance == null || isWithinSameProcess)
            {
                instance = new VirtualKeyboard();
                instance.PreviewTextInput += OnKeyboardTextInput;
                // A closed window cannot be shown again, so a closed keyboard stops being the one
                // in use.
                instance.Closed += OnKeyboardClosed;
            }

            instance.Left = left;
            instance.Top = top;
            return instance;
        }

        /// <summary>
        /// Makes the given keyboard (null allowed) the one in use.
        /// </summary>
        public static void SetInstance(VirtualKeyboard keyboard)
        {
            instance = keyboard;
        }

        /// <summary>
        /// Forgets the keyboard in use; the next GetInstance creates a new one.
        /// </summary>
        public static void RemoveInstance()
        {
            instance = null;
        }

        /// <summary>
        /// Hides every keyboard window of the program.
        /// </summary>
        public static void HideAllKeyboards()
        {
            if (System.Windows.Application.Current == null)
            {
                return;
            }

            foreach (var keyboard in System.Windows.Application.Current.Windows.OfType<VirtualKeyboard>())
            {
                keyboard.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Hides the keyboard in use, so a child window does not show a second one beside it.
        /// </summary>
        public static void HideSameProcessKeyboards()
        {
            if (instance != null && instance.IsLoaded)
            {
                instance.Visibility = Visibility.Hidden;
            }
        }

        private static void OnKeyboardClosed(object sender, System.EventArgs e)
        {
            if (instance == sender)
            {
                instance = null;
            }
        }

        private static void OnKeyboardTextInput(object sender, TextCompositionEventArgs e)
        {
            var handler = TextInputChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
