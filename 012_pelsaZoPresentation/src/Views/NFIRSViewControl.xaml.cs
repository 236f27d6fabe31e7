/*
 * Code-behind for a view whose zip code box is padded and checked when it loses focus. If the text
 * is not a valid zip code, the box is cleared and a dialog is shown.
 */
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Application.Views.ValidationRules;
using pelsaZo.Presentation.UserControls;
using System.Windows;
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    public partial class NFIRSViewControl : UserControl, INFIRSView
    {
        public NFIRSViewControl()
        {
            this.InitializeComponent();
        }

        public void txtZipCode_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox box = sender as TextBox;
            if (box == null || string.IsNullOrWhiteSpace(box.Text))
            {
                return;
            }

            // Three- or four-digit entries get leading zeros to reach five, so "1234" becomes
            // "01234" and "123" becomes "00123"; other lengths go to the validator unchanged.
            if (box.Text.Length == 3 || box.Text.Length == 4)
            {
                box.Text = string.Empty.PadLeft(5 - box.Text.Length, '0') + box.Text;
            }

            // Validation runs after padding and accepts any supported zip code format; an empty or
            // blank box never reaches this point.
            if (!ZipCodeValidationRule.ValidateText(box.Text, ZipCodeType.All))
            {
                MessageBoxWindow mbw = new MessageBoxWindow("The Zip Code is not valid", Framework.Services.Interfaces.CustomDialogButton.Ok, "Ok", "", "A zip code must meet one of the following formats [nnnnn] or [nnnnn-nnnn]", false);
                mbw.ShowMessageWindow();
                box.Text = string.Empty;
            }
        }

    }
}
