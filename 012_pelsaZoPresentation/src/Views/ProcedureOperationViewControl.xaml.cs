/*
 * Code-behind that only loads the control's XAML-defined content in the constructor; it declares
 * no handlers, fields or other members of its own.
 */
using pelsaZo.Application.Services;
using pelsaZo.Application.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelsaZo.Presentation.Views;
using Application = System.Windows.Application;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using pelsaZo.Framework;
using pelsaZo.Domain;
using System.Windows.Threading;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ProcedureOperationViewControl.xaml
    /// </summary>
    public partial class ProcedureOperationViewControl : UserControl
    {
        public ProcedureOperationViewControl()
        {
            // InitializeComponent builds the element tree from the paired XAML and must run before
            // any named element is used.
            InitializeComponent();
        }
    }

}
