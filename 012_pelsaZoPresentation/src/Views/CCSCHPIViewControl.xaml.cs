/*
 * Pushes the multi-row selection of the otherComplaint grid into CCSCHPIViewModel, and hides the
 * grid's second and third columns unless ISVISIBLEDURATIONOFCOMPLAINT is true. The constructor
 * subscribes the selection handler, which reads DataContext each time the event fires, so the view
 * model must be in place before rows are selected.
 */
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    public partial class CCSCHPIViewControl : UserControl
    {

        #region Constructor

        public CCSCHPIViewControl()
        {
            InitializeComponent();
            this.otherComplaint.SelectionChanged += this.otherComplaint_SelectionChanged;
        }

        #endregion
        #region Data context and properties

        private void otherComplaint_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selection is forwarded only when the current item is a CCSCHPIComplaint and the
            // model already has a SelectedOtherComplaintDetail; otherwise the model's enumerable
            // is left as it was.
            if (this.otherComplaint.SelectedItem is CCSCHPIComplaint)
            {
                CCSCHPIViewModel ccsModel = this.DataContext as CCSCHPIViewModel;
                if (ccsModel.SelectedOtherComplaintDetail != null)
                {
                    // Cast over the non-generic SelectedItems is deferred, so the model reads the
                    // grid's live selection whenever it enumerates this sequence.
                    ccsModel.SelectedOtherComplaintEnumerable = this.otherComplaint.SelectedItems.Cast<CCSCHPIComplaint>();
                }
            }
        }

        #endregion
        #region Event Handler

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Indexes are zero-based, so columns 1 and 2 are the second and third; nothing here
            // makes them visible again if the flag later turns true.
            if (!(this.DataContext as CCSCHPIViewModel).ISVISIBLEDURATIONOFCOMPLAINT)
            {
                this.otherComplaint.Columns[1].Visibility = Visibility.Collapsed;
                this.otherComplaint.Columns[2].Visibility = Visibility.Collapsed;
            }
        }
        #endregion
    }
}
