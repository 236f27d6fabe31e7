/*
 * A LookupValue plus an IsChecked flag, false until set, whose setter calls RaisePropertyChanged
 * with "IsChecked".
 */
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    public class AuthorizedOption : LookupValue
    {
        private bool isChecked;
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }

    }
}
