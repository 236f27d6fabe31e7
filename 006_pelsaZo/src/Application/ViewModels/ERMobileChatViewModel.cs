/*
 * Holds the ER chat window's bound state: the chart's PRID and record id, the text being typed and
 * the message rows. Every setter raises a change notice under its literal property name, even when
 * the value has not changed. SendChatCommand is a plain auto-property with no change notice.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// ER chat window: the messages exchanged with the receiving hospital for one chart.
    /// </summary>
    public class ERMobileChatViewModel : BaseViewModel<IERMobileChatView>
    {
        /// <summary>
        /// Both ids are decimals and read zero until they are assigned.
        /// </summary>
        private decimal _prid;
        private decimal recId;
        /// <summary>
        /// Starts as an empty string rather than null, so the message box binds to blank text
        /// before anything is typed.
        /// </summary>
        private string enterMobileMsgtoER = string.Empty;
        private ObservableCollection<ERMobileChatModel> gridValue = new ObservableCollection<ERMobileChatModel>();

        public ERMobileChatViewModel(IERMobileChatView view) : base(view)
        {
        }

        public decimal PRID
        {
            get { return _prid; }
            set
            {
                _prid = value;
                RaisePropertyChanged("PRID");
            }
        }

        public decimal RecId
        {
            get { return recId; }
            set
            {
                recId = value;
                RaisePropertyChanged("RecId");
            }
        }

        public string EnterMobileMsgtoER
        {
            get { return enterMobileMsgtoER; }
            set
            {
                enterMobileMsgtoER = value;
                RaisePropertyChanged("EnterMobileMsgtoER");
            }
        }

        /// <summary>
        /// Created here: the controller and the window clear and refill it.
        /// </summary>
        public ObservableCollection<ERMobileChatModel> GridValue
        {
            get { return gridValue; }
            set
            {
                gridValue = value;
                RaisePropertyChanged("GridValue");
            }
        }

        /// <summary>
        /// A command assigned after the view has read this property is not announced to the
        /// binding.
        /// </summary>
        public ICommand SendChatCommand { get; set; }
    }
}
