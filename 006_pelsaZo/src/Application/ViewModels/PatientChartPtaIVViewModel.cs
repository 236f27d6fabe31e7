/*
 * Holds only the save and cancel commands of the prior-to-arrival IV popup, both plain
 * auto-properties with no change notification.
 */
using System.Windows.Input;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Prior-to-arrival IV popup of the medications/IV section.
    /// </summary>
    public class PatientChartPtaIVViewModel : BaseViewModel<IPatientChartIVView>
    {
        public PatientChartPtaIVViewModel(IPatientChartIVView view) : base(view)
        {
        }

        public ICommand SaveCommand { get; set; }

        public ICommand CancelCommand { get; set; }
    }
}
