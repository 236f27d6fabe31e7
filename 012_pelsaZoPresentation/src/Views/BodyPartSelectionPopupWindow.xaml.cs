using System.Windows;
using System.Windows.Controls;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for BodyPartSelectionPopupWindow.xaml
    /// </summary>
    public partial class BodyPartSelectionPopupWindow : WindowBase, IBodyPartSelectionView
    {
        public BodyPartSelectionPopupWindow()
        {
            InitializeComponent();
            Height = SystemParameters.PrimaryScreenHeight * 0.5;
            Width = SystemParameters.PrimaryScreenWidth * 0.3;
        }

        /// <summary>
        /// The secondary survey highlights the picked sub body part; it reads the list box from
        /// the event's OriginalSource.
        /// </summary>
        private void lstBodyParts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var model = DataContext as BodyPartSelectionViewModel;
            if (model != null && model.OnSubBodyPartSelectionChanged != null && lstBodyParts.SelectedItem != null)
            {
                model.OnSubBodyPartSelectionChanged(sender, e);
            }
        }
    }
}
