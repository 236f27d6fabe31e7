/*
 * Code-behind for the AdvanceVital view. It builds its XAML content and, when its Loaded handler
 * runs, moves keyboard focus to the txtTemp box.
 */
#region

using System.Windows;

#endregion

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for AdvanceVitalViewControl.xaml
    /// </summary>
    public partial class AdvanceVital
    {
        #region Public Constructors

        public AdvanceVital()
        {
          
            InitializeComponent();
          
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            txtTemp.Focus();
        }
        #endregion

    }
}
