using System.Windows;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for QuickActionWindow.xaml
    /// </summary>
    public partial class QuickActionWindow : WindowBase, IQuickActionView
    {
        public QuickActionWindow()
        {
            InitializeComponent();
            Height = SystemParameters.PrimaryScreenHeight * 0.5;
            Width = SystemParameters.PrimaryScreenWidth * 0.5;
        }

        /// <summary>
        /// Shows the model's action buttons again after their times and counts were recalculated.
        /// </summary>
        public void UpdateView(QuickActionViewModel model)
        {
            DataContext = model;
            actionItems.Items.Refresh();
        }
    }
}
