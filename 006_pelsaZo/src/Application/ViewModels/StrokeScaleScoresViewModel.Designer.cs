using System.Data;
using pelsaZo.Application.Views.Interfaces;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    public class StrokeScaleScoresViewModel : BaseViewModel<IStrokeScaleScoresPopupWindowView>
    {
        System.Data.DataTable _strokeScales;
        ICommand _saveCommand;
        ICommand _closeCommand;

        public System.Data.DataTable StrokeScaleScores { get; set; }

        public System.Data.DataTable StrokeScales
        {
            get { return _strokeScales; }
            set
            {
                _strokeScales = value;
                RaisePropertyChanged("StrokeScales");
            }
        }

        public int Total { get; set; }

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

        public ICommand CloseCommand
        {
            get
            {
                return _closeCommand;
            }
            set
            {
                _closeCommand = value;
                RaisePropertyChanged("CloseCommand");
            }
        }

        public StrokeScaleScoresViewModel(IStrokeScaleScoresPopupWindowView view)
            :base (view)
        {

        }
    }
}
