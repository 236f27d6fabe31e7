using System;
using System.Collections.Generic;
using System.Windows.Input;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Domain;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Sedation scales window: the scale fields to choose from, the scores already stored for the event
    /// and the choices made (one per field; null where none).
    /// </summary>
    public class SedationViewModel : BaseViewModel<ISedationView>
    {
        private IEnumerable<Sedation> sedationScaleCollection;
        private IEnumerable<Sedation> prSedationScaleCollection = new Sedation[0];
        private List<LookupValue> selectedItems = new List<LookupValue>();

        public SedationViewModel(ISedationView view) : base(view)
        {
        }

        public IEnumerable<Sedation> SedationScaleCollection
        {
            get { return sedationScaleCollection; }
            set
            {
                sedationScaleCollection = value;
                RaisePropertyChanged("SedationScaleCollection");
            }
        }

        public IEnumerable<Sedation> PrSedationScaleCollection
        {
            get { return prSedationScaleCollection; }
            set
            {
                prSedationScaleCollection = value;
                RaisePropertyChanged("PrSedationScaleCollection");
            }
        }

        /// <summary>
        /// Created here: the window adds to it before the first choice.
        /// </summary>
        public List<LookupValue> SelectedItems
        {
            get { return selectedItems; }
            set
            {
                selectedItems = value;
                RaisePropertyChanged("SelectedItems");
            }
        }

        /// <summary>
        /// Set by the window: clears its choices after a save or delete.
        /// </summary>
        public Action<bool, bool> UpdateButton { get; set; }

        public ICommand SaveCommand { get; set; }

        public ICommand DeleteCommand { get; set; }
    }
}
