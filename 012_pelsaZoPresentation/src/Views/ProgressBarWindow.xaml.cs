/*
 * Progress window that, when constructed, takes the application context's active window as its
 * owner only if that window is currently active. Two settable flags are exposed through the
 * progress bar view interface.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using pelsaZo.Application;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Framework;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ProgressBarWindow.xaml
    /// </summary>
    public partial class ProgressBarWindow : Window, IProgressBarView
    {
        public ProgressBarWindow()
        {
            InitializeComponent();
            var activeWindow = OptiMobileContext.Current.ActiveWindow;
            // A missing or inactive window gives a null Owner, so the window stays unowned rather
            // than parented to a background window.
            Owner = activeWindow != null && activeWindow.IsActive ? activeWindow : null;
        }

        public bool IsWithinSameProcess { get; set; }

        public bool IsWindowSizeChanged { get; set; }
    }
}
