using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Framework;
using System;
using System.Windows;
using System.ComponentModel;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for PainQualityViewWindow.xaml
    /// </summary>
    public partial class PainQualityViewWindow : WindowBase, IPainQualityView
    {
        public PainQualityViewWindow()
        {
            InitializeComponent();
            // The size is a fixed share of the primary screen, so it scales with resolution. On a
            // 1920x1080 screen the window is about 680 high and 787 wide.
            this.Height = SystemParameters.PrimaryScreenHeight * 0.63;
            this.Width = SystemParameters.PrimaryScreenWidth * 0.41;
        }

        #region IPainQualityView Members

        public bool IsWithinCurrentProcess { get; set; }
        #endregion

        #region IView Members

        /// <summary>
        /// The IView members forward to the Window itself, so presenters can drive this window
        /// through the interface alone.
        /// </summary>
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
            add { Closing += value; }
            remove { Closing -= value; }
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
