/*
 * Builds the list of sub-parts offered for one selected body part and closes its dialog with a
 * positive result when the user saves. The constructor loads the "BODYPARTS" filtered lookup and
 * keeps only the entries that fit the chosen part, with special rules for the back/spine and the
 * chest.
 */
using pelsaZo.Framework;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Domain;
using System.Linq;
using System.Linq.Expressions;
using System;
using System.Windows.Input;
using System.Collections.ObjectModel;


using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Application.Views.Adorners;

namespace pelsaZo.Application.ViewModels
{
    public class BodyPartSelectionViewModel : BaseViewModel<IBodyPartSelectionView>
    {
        ObservableCollection<object> _bodyParts;
        ICommand _saveCommand;

        public BodyPartSelectionViewModel(IBodyPartSelectionView view, IAdorner bodyPart, ILookupService lookupService)
            : base(view)
        {
            _saveCommand = new RelayCommand<object>(SaveCommandAction);

            this.DisplayTitle = "Body Sub-parts: " + bodyPart.BodyPartName;
            var subBodyParts = lookupService.GetFilteredLookupFor("BODYPARTS");
            // Each lookup item is cast to FilteredLookupValue, so an item of any other type throws
            // InvalidCastException here.
            if (bodyPart.BodyPartId == HumanBodyPart.BackSpine)
            {
                // For the back/spine, an entry is kept if its criteria matches the part id or its
                // display text contains "Posterior".
                this.BodyParts = new ObservableCollection<object>(subBodyParts.Where(bp => ((FilteredLookupValue)bp).Criteria.Compare((int)bodyPart.BodyPartId) || bp.Display.Contains("Posterior")));
            }
            else if (bodyPart.BodyPartId == HumanBodyPart.Chest)
            {
                // Because && binds tighter than ||, the "not Posterior" test only limits the
                // criteria-matches-part case; entries with value 98 or 90, or criteria 90, are
                // kept even if their text contains "Posterior".
                this.BodyParts = new ObservableCollection<object>(subBodyParts.Where(bp => ((FilteredLookupValue)bp).Value.Compare(98) ||((FilteredLookupValue)bp).Value.Compare(90) ||  ((FilteredLookupValue)bp).Criteria.Compare(90) || ((FilteredLookupValue)bp).Criteria.Compare((int)bodyPart.BodyPartId) && !bp.Display.Contains("Posterior")));
            }
            else
                this.BodyParts = new ObservableCollection<object>(subBodyParts.Where(bp => ((FilteredLookupValue)bp).Criteria.Compare((int)bodyPart.BodyPartId)));
        }

        private void SaveCommandAction(Object obj)
        {
            // The dialog result is set before Close so it is already true when the view closes.
            this.View.DialogResult = true;
            Close();
        }

        public Action<object, EventArgs> OnSubBodyPartSelectionChanged { get; set; }

        public ICommand SaveCommand
        {
            get
            {
                return _saveCommand;
            }
            set
            {
                _saveCommand = value;
                RaisePropertyChanged("SaveCommand");
            }
        }

        public ObservableCollection<object> BodyParts
        {
            get { return _bodyParts; }
            set { _bodyParts = value; RaisePropertyChanged("BodyParts"); }
        }
    }
}
