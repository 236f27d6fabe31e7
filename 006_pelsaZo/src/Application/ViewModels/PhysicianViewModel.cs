/*
 * Backs the physician popup with one notifying flag and save and cancel commands that its creator
 * assigns. The view passed to the constructor goes straight to the base class.
 */
using System.Windows.Input;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Physician popup of the other patient information section.
    /// </summary>
    public class PhysicianViewModel : BaseViewModel<IPhysicianView>
    {
        private bool isOtherPhysicianEnable;

        public PhysicianViewModel(IPhysicianView view) : base(view)
        {
        }

        public bool IsOtherPhysicianEnable
        {
            get { return isOtherPhysicianEnable; }
            set
            {
                isOtherPhysicianEnable = value;
                RaisePropertyChanged("IsOtherPhysicianEnable");
            }
        }

        public ICommand SaveCommand { get; set; }

        public ICommand CancelCommand { get; set; }
    }
}
