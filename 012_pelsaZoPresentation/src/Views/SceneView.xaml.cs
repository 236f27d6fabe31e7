/*
 * Scene view code-behind that passes the rows selected in OtherEmsGrid to the SceneViewModel taken
 * from DataContext. The grid's handler is attached in the constructor, after InitializeComponent
 * has created the grid.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for SceneViewWindow.xaml
    /// </summary>
    public partial class SceneViewWindow : UserControl
    {
        #region ctor

        public SceneViewWindow()
        {
            InitializeComponent();
            OtherEmsGrid.SelectionChanged += OtherEmsGrid_SelectionChanged;
        }

        #endregion

        #region private methods

        void OtherEmsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection or a non-OtherEmsDetail item skips the update.
            if (OtherEmsGrid.SelectedItem is OtherEmsDetail)
            {
                var viewModel = DataContext as SceneViewModel;
                // The full selection is passed on only when the view model already has a single
                // selected detail. The lazy Cast keeps reading SelectedItems each time it is
                // enumerated.
                if (viewModel.SelectedOtherEmsDetail != null)
                {
                    viewModel.SelectedOtherEmsEnumerable = OtherEmsGrid.SelectedItems.Cast<OtherEmsDetail>();
                }
            }
        }
        #endregion

    }

}
