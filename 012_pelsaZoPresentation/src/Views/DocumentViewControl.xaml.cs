/*
 * User control code-behind that only loads its XAML-defined element tree; it has no handlers or
 * state of its own.
 */
using pelsaZo.Framework.Dynamic.Models;
using System.Windows;
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for DocumentViewControl.xaml
    /// </summary>
    public partial class DocumentViewControl : UserControl
    {
        public DocumentViewControl()
        {
            InitializeComponent();
        }
    }

}
