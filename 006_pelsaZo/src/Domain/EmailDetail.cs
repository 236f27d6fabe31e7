/*
 * Holds one email address entry as a bindable model: each setter stores its value and raises a
 * change notification named after the property. The email type is kept both as a nullable code in
 * EmailTypeValue and as text in EmailType, and nothing here keeps the two consistent.
 */
using pelsaZo.Framework;
using pelsaZo.Application;
using pelsaZo.Common.Logger;

namespace pelsaZo.Domain
{
    public class EmailDetail : Model
    {
        /// <summary>
        /// Prid and Ptid are both nullable, so an entry may be linked to either, both or neither.
        /// </summary>
        private decimal? prid;
        private decimal? ptid;
        private decimal? emailTypeValue;
        private string emailType;
        private string emailAddress;

        /// <summary>
        /// Not nullable, so an entry with no id set reads as 0.
        /// </summary>
        private int emailDetailsId;

        public string EmailAddress
        {
            get
            {
                return this.emailAddress;
            }
            set
            {
                this.emailAddress = value;
                // The address is stored as given; no format check is made here.
                this.RaisePropertyChanged("EmailAddress");
            }

        }

        public decimal? Prid
        {
            get
            {
                return this.prid;
            }
            set
            {
                this.prid = value;
                this.RaisePropertyChanged("Prid");
            }

        }

        public decimal? Ptid
        {
            get
            {
                return this.ptid;
            }
            set
            {
                this.ptid = value;
                this.RaisePropertyChanged("Ptid");
            }

        }

        public decimal? EmailTypeValue
        {
            get
            {
                return this.emailTypeValue;
            }
            set
            {
                this.emailTypeValue = value;
                this.RaisePropertyChanged("EmailTypeValue");
            }

        }

        public string EmailType
        {
            get
            {
                return this.emailType;
            }
            set
            {
                this.emailType = value;
                this.RaisePropertyChanged("EmailType");
            }

        }

        public int EmailDetailsId
        {
            get
            {
                return this.emailDetailsId;
            }
            set
            {
                this.emailDetailsId = value;
                this.RaisePropertyChanged("EmailDetailsId");
            }

        }
    }
}
