/*
 * Holds the fluids section's intake and output lists and three visibility flags for binding. Each
 * setter raises a change notice under its literal name on every assignment. The lists are plain
 * sequences rather than observable collections, so the view picks up a change only when a whole
 * new sequence is assigned to FluidsIntake or FluidsOutPut; changes inside a sequence that is
 * already assigned are not announced.
 */
using System.Collections.Generic;
using System.Windows.Input;
using pelsaZo.Domain;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Fluids intake/output section of the chart; which optional groups show comes from the
    /// service's data points.
    /// </summary>
    public class FluidsViewModel : BaseViewModel
    {
        /// <summary>
        /// Both lists are null until assigned, and the three flags below default to false.
        /// </summary>
        private IEnumerable<Fluid> fluidsIntake;
        private IEnumerable<Fluid> fluidsOutPut;
        private bool isVisibleColl;
        private bool isVisibleFeedings;
        private bool isVisibleOther;

        public IEnumerable<Fluid> FluidsIntake
        {
            get { return fluidsIntake; }
            set
            {
                fluidsIntake = value;
                RaisePropertyChanged("FluidsIntake");
            }
        }

        public IEnumerable<Fluid> FluidsOutPut
        {
            get { return fluidsOutPut; }
            set
            {
                fluidsOutPut = value;
                RaisePropertyChanged("FluidsOutPut");
            }
        }

        public bool IsVisibleColl
        {
            get { return isVisibleColl; }
            set
            {
                isVisibleColl = value;
                RaisePropertyChanged("IsVisibleColl");
            }
        }

        public bool IsVisibleFeedings
        {
            get { return isVisibleFeedings; }
            set
            {
                isVisibleFeedings = value;
                RaisePropertyChanged("IsVisibleFeedings");
            }
        }

        public bool IsVisibleOther
        {
            get { return isVisibleOther; }
            set
            {
                isVisibleOther = value;
                RaisePropertyChanged("IsVisibleOther");
            }
        }

        /// <summary>
        /// Plain auto-property: a command assigned after the view has read it is not picked up.
        /// </summary>
        public ICommand DefaultCommand { get; set; }
    }
}
