/*
 * Wraps a button and re-raises its clicks as HandlecbeButtonClick, passing on the original sender
 * and arguments unchanged.
 */
namespace pelsaZo.Presentation.UserControls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for CBEDefaultControl.xaml
    /// </summary>
    public partial class CBEDefaultControl : UserControl
    {
        public CBEDefaultControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Starts with an empty handler, so invoking it needs no null check when nobody has
        /// subscribed.
        /// </summary>
        public event EventHandler<RoutedEventArgs> HandlecbeButtonClick = (s, e) => { };

        private void cbeButton_Click(object sender, RoutedEventArgs e)
        {
            this.HandlecbeButtonClick(sender, e);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
