 using System.Collections.ObjectModel;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Application.Views.Interfaces;
namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Represents Quick Action History ViewModel.
    /// </summary>
    public class QuickActionHistoryViewModel : ViewModel<IQuickActionHistory>
    {
        /// <summary>
        /// A <see cref="actionItems" />.
        /// </summary>
        private ObservableCollection<QuickActionHistoryButton> actionItems;

        /// <summary>
        /// Initializes a new instance of the <see cref="QuickActionHistoryViewModel" /> class.
        /// </summary>
        /// <param name="view">The <see cref="IQuickActionHistory" />.</param>
        public QuickActionHistoryViewModel(IQuickActionHistory view)
            : base(view)
        {
            // Starts empty, so the view binds to a collection from the outset.
            this.ActionItems = new ObservableCollection<QuickActionHistoryButton>();
        }

        /// <summary>
        /// Gets or sets ActionText value.
        /// </summary>
        public ObservableCollection<QuickActionHistoryButton> ActionItems
        {
            get
            {
                return this.actionItems;
            }

            // Replacing the collection notifies. Adding buttons to the current one is reported by
            // the ObservableCollection.
            set
            {
                this.actionItems = value;
                this.RaisePropertyChanged("ActionItems");
            }
        }

        /// <summary>
        /// Gets or sets MinorHeader.
        /// </summary>
        public string MinorTitle { get; set; }

        /// <summary>
        /// Gets or sets MajorHeader.
        /// </summary>
        public string MajorTitle { get; set; }
    }
}
