using System.Windows;
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ProcedureChildbirthViewControl.xaml
    /// </summary>
    
    public partial class ProcedureChildbirth : UserControl
    {
        /// <summary>
        /// Loads ProcedureChildbirthViewControl.xaml, whose x:Class names this type despite the
        /// different file name.
        /// </summary>
        public ProcedureChildbirth()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A field's button opens the pick list of the combo box its Tag names.
        /// </summary>
        private void PickList_Click(object sender, RoutedEventArgs e)
        {
            var pickList = (sender as Button)?.Tag as ComboBox;
            if (pickList != null)
            {
                pickList.IsDropDownOpen = true;
            }
        }
    }
}
