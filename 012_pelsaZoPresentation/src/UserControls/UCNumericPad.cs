using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// A number pad for the vitals screen: each key types into the focused text box as if typed
    /// on the keyboard (so the box's own input checks apply); "P" (palpated, for the diastolic
    /// pressure) is offered only while EnablePCharacter is set.
    /// </summary>
    public class UCNumericPad : UserControl
    {
        private static readonly string[] Rows = { "789", "456", "123", "0P" };

        private readonly Button pKey;

        public UCNumericPad()
        {
            var panel = new StackPanel();
            foreach (var row in Rows)
            {
                var line = new StackPanel { Orientation = Orientation.Horizontal };
                foreach (var key in row)
                {
                    var button = Key(key.ToString(), () => Type(key.ToString()));
                    if (key == 'P')
                    {
                        pKey = button;
                    }

                    line.Children.Add(button);
                }

                panel.Children.Add(line);
            }

            panel.Children.Add(Key("Back", Backspace));
            Content = panel;
            EnablePCharacter = false;
        }

        /// <summary>
        /// Whether the "P" key can be used.
        /// </summary>
        public bool EnablePCharacter
        {
            get { return pKey.IsEnabled; }
            set { pKey.IsEnabled = value; }
        }

        private static Button Key(string caption, System.Action press)
        {
            var button = new Button { Content = caption, MinWidth = 40, MinHeight = 40, Margin = new Thickness(2), Focusable = false };
            button.Click += (sender, e) => press();
            return button;
        }

        private static void Type(string text)
        {
            var target = Keyboard.FocusedElement as TextBox;
            if (target != null)
            {
                TextCompositionManager.StartComposition(new TextComposition(InputManager.Current, target, text));
            }
        }

        private static void Backspace()
        {
            var target = Keyboard.FocusedElement as TextBox;
            if (target != null)
            {
                EditingCommands.Backspace.Execute(null, target);
            }
        }
    }
}
