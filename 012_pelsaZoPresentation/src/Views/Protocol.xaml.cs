/*
 * Runs a protocol panel window whose button plays a closing animation and closes the window only
 * after that animation ends. The protocolbtnshow event is raised right after the animation starts,
 * not after the close, so listeners react while the panel is still visible. The IView members
 * forward each call, property and event to the base Window, so code holding only the interface can
 * show, hide or close it like any window.
 */
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Framework;
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.ComponentModel;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for Protocol.xaml
    /// </summary>
    public partial class Protocol : Window, IProtocolView
    {
        /// <summary>
        /// Raised from Button_Click with the clicked button as sender and empty event args.
        /// </summary>
        public event EventHandler protocolbtnshow;
        public Protocol()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

            // The storyboard is looked up by key in the window's resources.
            Storyboard sb = TryFindResource("OnProtocolPanelClose") as Storyboard;
            // The Completed handler is attached before Begin, so it is in place when the animation
            // finishes; closing there instead of right away lets the animation play out.
            sb.Completed += sb_Completed;
            sb.Begin();
            // The null check skips raising the event when no handler is attached.
            if (protocolbtnshow != null)
            {
                protocolbtnshow(sender, EventArgs.Empty);
            }
        }

        void sb_Completed(object sender, EventArgs e)
        {
            Close();
        }

        #region IProtocolView Members

        public bool IsWithinSameProcess { get; set; }

        public bool IsWindowSizeChanged { get; set; }

        #endregion

        #region IView Members

        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        WindowState IView.WindowState
        {
            get { return WindowState; }
            set { WindowState = value; }
        }

        void IView.Show() { base.Show(); }

        bool? IView.ShowDialog() { return base.ShowDialog(); }

        void IView.Close() { base.Close(); }

        void IView.Hide() { base.Hide(); }

        event CancelEventHandler IView.Closing
        {
            add { base.Closing += value; }
            remove { base.Closing -= value; }
        }

        event EventHandler IView.Closed
        {
            add { base.Closed += value; }
            remove { base.Closed -= value; }
        }

        bool? IView.DialogResult
        {
            get { return DialogResult; }
            set { DialogResult = value; }
        }

        void IView.UpdateLayout() { base.UpdateLayout(); }    

        #endregion
}
}
