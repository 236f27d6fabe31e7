/*
 * Displays a pain-quality window whose check boxes are built at load time from the view model, one
 * for each entry in its Properties. The constructor sizes the window from the primary screen. Once
 * loaded, each check box takes its label from a column of the pain quality labels table and its
 * checked state from the matching property. The load step does nothing unless DataContext is
 * already a PainQualityViewModel. The IView members forward each call, property and event to the
 * base window, so code that holds only the interface can drive it like any window.
 */
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Framework;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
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
            // Both sizes are set after InitializeComponent, so they replace any XAML values. On a
            // 1080 by 1920 primary screen the window is 680.4 high and 787.2 wide.
            this.Height = SystemParameters.PrimaryScreenHeight * 0.63;
            this.Width = SystemParameters.PrimaryScreenWidth * 0.41;
        }

        /// <summary>
        /// The qualities are columns that the service's label row names, so they are known only
        /// at run time: one check box for each Properties entry, labelled from that row.
        /// </summary>
        private void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            var model = DataContext as PainQualityViewModel;
            if (model == null)
            {
                return;
            }

            // Clearing the panel first means a repeated Loaded rebuilds the boxes instead of
            // adding a second set.
            qualityPanel.Children.Clear();
            foreach (var property in model.Properties.Properties)
            {
                var checkBox = new CheckBox { Margin = new Thickness(4) };
                // Paths resolve against the inherited DataContext, which is the view model, so a
                // property named X gets its label from Tables.CMDFAC_PAIN_QUALITY_LABELS.X.
                checkBox.SetBinding(ContentControl.ContentProperty, new Binding("Tables.CMDFAC_PAIN_QUALITY_LABELS." + property.Name));
                // IsChecked binds two-way by default, so ticking the box writes back to
                // Properties.X.
                checkBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding("Properties." + property.Name));
                qualityPanel.Children.Add(checkBox);
            }
        }

        #region IPainQualityView Members

        public bool IsWithinCurrentProcess { get; set; }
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
