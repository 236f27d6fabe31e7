/*
 * Holds a user's identity, credentials and admin flag for binding. Each settable property stores
 * its value and raises PropertyChanged. FullName is built from LastName and FirstName each time it
 * is read, not stored.
 */
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    public class User : Model
    {
        #region Constructor
        /// <summary>
        /// default constructor
        /// </summary>
        public User()
        {

        }
        #endregion

        #region Properties

        public decimal UserId
        {
            get { return userId; }
            set
            {
                userId = value;
                RaisePropertyChanged("UserId");
            }
        }
        private decimal userId;

        /// <summary>
        /// Password, Pin and Salt are stored as the strings assigned, with no hashing or checks in
        /// this class.
        /// </summary>
        public string Password
        {
            get { return password; }
            set
            {
                password = value;
                RaisePropertyChanged("Password");
            }
        }
        private string password;

        public string Pin
        {
            get { return _pin; }
            set
            {
                _pin = value;
                RaisePropertyChanged("Pin");
            }
        }
        private string _pin;

        public string Salt
        {
            get { return salt; }
            set
            {
                salt = value;
                RaisePropertyChanged("Salt");
            }
        }
        private string salt;

        public string FirstName
        {
            get { return firstName; }
            set
            {
                firstName = value;
                RaisePropertyChanged("FirstName");
            }
        }
        private string firstName;

        public string LastName
        {
            get { return lastName; }
            set
            {
                lastName = value;
                RaisePropertyChanged("LastName");
            }
        }
        private string lastName;

        public string UserName
        {
            get { return userName; }
            set
            {
                userName = value;
                RaisePropertyChanged("UserName");
            }
        }
        private string userName;

        /// <summary>
        /// Built as "LastName, FirstName", so "Doe" and "Jan" give "Doe, Jan". A null part becomes
        /// empty, so a missing first name gives "Doe, ". No notification is raised for FullName
        /// when either name changes, so a bound view keeps the old text until it reads the property
        /// again.
        /// </summary>
        public string FullName
        {
            get
            {
                return LastName + ", " + FirstName;
            }
        }

        public bool IsAdmin
        {
            get { return isAdmin; }
            set
            {
                isAdmin = value;
                RaisePropertyChanged("IsAdmin");
            }
        }
        private bool isAdmin;

        #endregion
    }
}
