// Stand-in for Microsoft.Windows.Controls.RichTextBoxHtml (assembly pelsaZo.RichHtmlTextBlock, absent): the signature
// view names it in XAML only, so it is a plain RichTextBox.
using System.Windows.Controls;

namespace Microsoft.Windows.Controls
{
    /// <summary>A rich text box.</summary>
    public class RichTextBoxHtml : RichTextBox
    {
    }
}
