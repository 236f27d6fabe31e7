using System.Collections.ObjectModel;
using pelsaZo.Framework;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Groups chart page view models under a name that notifies bindings when it changes.
    /// </summary>
    public class ChartPageGroupViewModel : ViewModel
    {
        private string _groupName;
         private ObservableCollection<ChartPageViewModel> _pages;
         public string GroupName
         {
             get { return _groupName; }
             set 
             {
                 _groupName = value;
                 RaisePropertyChanged("GroupName");
             }
         }

         /// <summary>
         /// The setter does not notify, so assign the collection before binding.
         /// </summary>
         public ObservableCollection<ChartPageViewModel> Pages
         {
             get {return _pages;}
             set { _pages = value; }
         }
    }
}
