/*
 * Holds one phone entry: a decimal PhoneTypeValue beside a string PhoneType, the number as text, a
 * decimal PhoneSeq and an optional Prid. Each setter writes its field and then calls
 * RaisePropertyChanged with the matching property name, which must be kept in step if a property
 * is renamed.
 */
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    public class AcnPhoneDetail : Model
    {

        private decimal? prid;
        
        private decimal phoneTypeValue;
        public decimal PhoneTypeValue
        {
            get { return phoneTypeValue; }
            set
            {
                phoneTypeValue = value;
                RaisePropertyChanged("PhoneTypeValue");
            }
        }


        private string phoneType;
        public string PhoneType
        {
            get { return phoneType; }
            set
            {
                phoneType = value;
                RaisePropertyChanged("PhoneType");
            }
        }

        /// <summary>
        /// Kept as a string, so any formatting or leading zeros are stored exactly as given, with
        /// no check here.
        /// </summary>
        private string phoneNumber;
        public string PhoneNumber
        {
            get { return phoneNumber; }
            set
            {
                phoneNumber = value;
                RaisePropertyChanged("PhoneNumber");
            }
        }

        private decimal phoneSeq;
        public decimal PhoneSeq
        {
            get { return phoneSeq; }
            set
            {
                phoneSeq = value;
                RaisePropertyChanged("PhoneSeq");
            }
        }

        public decimal? Prid
        {
            get { return prid; }
            set
            {
                prid = value;
                RaisePropertyChanged("Prid");
            }
        }

    }
}
