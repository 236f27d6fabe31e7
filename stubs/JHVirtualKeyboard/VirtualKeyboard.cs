// Stand-in for JHVirtualKeyboard.VirtualKeyboard (the JHVirtualKeyboard on-screen keyboard, not served), a device-like
// component that is not rebuilt: a plain window of key buttons. A key press is sent as text input to the target
// window's ControlToInjectInto, so the control and its input handlers treat it as typed; Back deletes as Backspace does.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace JHVirtualKeyboard
{
    /// <summary>An on-screen keyboard window; it never takes the focus from the control it types into.</summary>
    public class VirtualKeyboard : Window
    {
        private static readonly string[] LetterRows = { "1234567890", "qwertyuiop", "asdfghjkl", "zxcvbnm,." };
        private static readonly string[] NumericRows = { "789", "456", "123", "0.-" };

        private readonly StackPanel rows = new StackPanel();
        private bool isNumeric;
        private bool capsOn;

        public VirtualKeyboard()
        {
            this.Title = "Keyboard";
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.ResizeMode = ResizeMode.NoResize;
            this.ShowInTaskbar = false;
            this.Topmost = true;
            this.Content = this.rows;
            this.BuildKeys();
        }

        /// <summary>The window whose ControlToInjectInto receives the keys.</summary>
        public IVirtualKeyboardInjectable TargetWindow { get; set; }

        /// <summary>True shows the number pad, false the letter keys.</summary>
        public bool IsNumeric
        {
            get
            {
                return this.isNumeric;
            }

            set
            {
                this.isNumeric = value;
                this.BuildKeys();
            }
        }

        private void BuildKeys()
        {
            this.rows.Children.Clear();
            foreach (var row in this.isNumeric ? NumericRows : LetterRows)
            {
                var panel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
                foreach (var key in row)
                {
                    var text = this.capsOn ? char.ToUpperInvariant(key).ToString() : key.ToString();
                    panel.Children.Add(this.Key(text, () => this.Type(text)));
                }

                this.rows.Children.Add(panel);
            }

            var last = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
            if (!this.isNumeric)
            {
                last.Children.Add(this.Key("Caps", () => { this.capsOn = !this.capsOn; this.BuildKeys(); }));
                last.Children.Add(this.Key("Space", () => this.Type(" ")));
            }

            last.Children.Add(this.Key("Back", this.Backspace));
            this.rows.Children.Add(last);
        }

        private Button Key(string caption, System.Action press)
        {
            var button = new Button { Content = caption, MinWidth = 40, MinHeight = 40, Margin = new Thickness(2), Focusable = false };
            button.Click += (sender, e) => press();
            return button;
        }

        private Control Target
        {
            get { return this.TargetWindow == null ? null : this.TargetWindow.ControlToInjectInto; }
        }

        private void Type(string text)
        {
            if (this.Target != null)
            {
                TextCompositionManager.StartComposition(new TextComposition(InputManager.Current, this.Target, text));
            }
        }

        private void Backspace()
        {
            if (this.Target != null)
            {
                EditingCommands.Backspace.Execute(null, this.Target);
            }
        }
    }
}
