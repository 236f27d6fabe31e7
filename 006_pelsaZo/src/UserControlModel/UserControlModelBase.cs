using System.ComponentModel;

namespace pelsaZo.UserControlModel
{
    /// <summary>
    /// Base of the data contexts of the pop-up and picker controls: property change notification.
    /// </summary>
    public abstract class UserControlModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
