/*
 * Code-behind for the BasicVitals view. It uppercases text that contains "P" and turns the
 * numerical pad's P key on or off depending on which TextBox has focus. The first constructor
 * registers one class-level GotFocus handler for every TextBox in the process. That handler
 * forwards to the static current instance, which Loaded sets and Unloaded clears, so only the most
 * recently loaded instance reacts.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;

#endregion
namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for BasicVitalsViewControl.xaml
    /// </summary>
    public partial class BasicVitals
    {
        #region Private Fields

        private static bool isGotFocusRegistered;

        /// <summary>
        /// The loaded instance that the shared GotFocus handler forwards to.
        /// </summary>
        private static BasicVitals current;

        #endregion

        #region Public Constructors

        public BasicVitals()
        {
            InitializeComponent();

            // The static flag stops later instances from adding the class handler again; otherwise
            // each focus change would run the forwarding once per extra registration.
            if (!isGotFocusRegistered)
            {
                EventManager.RegisterClassHandler(typeof(TextBox),
                    GotFocusEvent,
                    new RoutedEventHandler((s, args) => { if (current != null) current.TextBox_GotFocus(s, args); }));
                isGotFocusRegistered = true;
            }
           

        }

        private void TextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // Lowercase "p" does not enter this branch, because its uppercase form equals "P".
            if (!StringExtensions.IsNumeric(textBox.Text) && textBox.Text.ToUpper() != "P" && textBox.Text != "-" && !textBox.Text.Contains('-') && textBox.Text.ToUpper().Contains("P"))
            {
                // Digits mixed with "P", such as "12P", keep only "P". Setting Text raises TextChanged again,
                // but "P" fails the check above, so it stops.
                textBox.Text = "P";
            }
            // Lowercase "p" is uppercased here to "P". The TextChanged raised again by this change
            // finds nothing more to alter.
            if (textBox.Text.ToUpper().Contains("P"))
            {
                textBox.Text = textBox.Text.ToUpper();
            }
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            current = this;
            txtHeartRate.Focus();
        }

        void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Unloaded sets numericalPad to null, so a focus change after that leaves the pad
            // alone.
            if(numericalPad!=null)
            {
                // The P key is enabled for textBoxP or for any box already holding exactly "P".
                // Every other box disables it.
                if (sender == textBoxP || (sender as TextBox).Text == "P")
                {
                    numericalPad.EnablePCharacter = true;
                }
                else
                {
                    numericalPad.EnablePCharacter = false;
                }
            }
           
        }
       

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (numericalPad != null)
            {
                numericalPad = null;
            }
            if (current == this)
            {
                current = null;
            }
        }

        #endregion
    }
}
