/*
 * Code-behind for a narrative view whose button click sets a warning flag and a warning message on
 * that button.
 */
using pelsaZo.Presentation.UserControls;
using System.Windows;
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    public partial class NarrativeViewControl : UserControl
    {
        public NarrativeViewControl()
        {
            this.InitializeComponent();
        }

        private void NV_Click(object sender, RoutedEventArgs e)
        {
            string boolVal = null;
            // The flag is the string "true" when the narrative box holds any text and "false" when
            // it is empty; it is stored as a string, not a bool.
            boolVal = !string.IsNullOrEmpty(NarrativeText.Text) ? "true" : "false";
            (sender as Button).SetValue(PertinentSingleSelect.WarningFlag, boolVal);
            (sender as Button).SetValue(PertinentSingleSelect.WarningMessage, StringsResource.NarrativeWarning);
        }
    }
}
