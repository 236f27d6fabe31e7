using System.Collections.ObjectModel;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Domain;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Quick action window of the chart: one button per configured procedure, with how often and how
    /// long ago it was done.
    /// </summary>
    public class QuickActionViewModel : BaseViewModel<IQuickActionView>
    {
        private ObservableCollection<QuickActionButton> actionItems;

        public QuickActionViewModel(IQuickActionView view) : base(view)
        {
        }

        public ObservableCollection<QuickActionButton> ActionItems
        {
            get { return actionItems; }
            set
            {
                actionItems = value;
                RaisePropertyChanged("ActionItems");
            }
        }
    }
}
