using System.Windows;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for PrintPreviewWindow.xaml
    /// </summary>
    public partial class PrintPreviewWindow : WindowBase, IPrintPreviewView
    {
        public PrintPreviewWindow()
        {
            InitializeComponent();
            Height = SystemParameters.PrimaryScreenHeight * 0.72;
            Width = SystemParameters.PrimaryScreenWidth * 0.74;
        }

        /// <summary>
        /// The print preview controller navigates and prints through the view model's
        /// PreviewBrowser, so the view model gets this window's browser as soon as it is attached.
        /// </summary>
        private void WindowBase_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var model = e.NewValue as PrintPreviewViewModel;
            if (model != null)
            {
                model.PreviewBrowser = PreviewBrowser;
            }
        }
    }
}
