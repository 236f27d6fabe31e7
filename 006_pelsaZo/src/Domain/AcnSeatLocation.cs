/*
 * Holds one seat location record as a bindable model. Each property setter stores the value and
 * then raises a change notification through the inherited RaisePropertyChanged, passing the
 * property's name as a string. The occupancy, seat-belt and airbag flags are strings rather than
 * booleans, so whatever text the caller stores is kept as is.
 */
using pelsaZo.Framework;
using pelsaZo.Application;
using pelsaZo.Common.Logger;

namespace pelsaZo.Domain
{
    public class AcnSeatLocation : Model
    {
        /// <summary>
        /// Nullable, unlike seq, so a record can exist with no Prid set.
        /// </summary>
        private decimal? prid;
        private int seatLocation;
        private string seatLocationName;
        private string isSeatOccupied;
        private string isSeatBeltUsed;
        private string isAirBagDeployed;

        private decimal seq;

        public int SeatLocation
        {
            get
            {
                return this.seatLocation;
            }
            set
            {
                this.seatLocation = value;
                // The string must match the property name exactly. If the property is renamed and
                // this string is not, bound views stop getting updates.
                this.RaisePropertyChanged("SeatLocation");
            }

        }

        public string SeatLocationName
        {
            get
            {
                return this.seatLocationName;
            }
            set
            {
                this.seatLocationName = value;
                this.RaisePropertyChanged("SeatLocationName");
            }

        }

        public decimal Seq
        {
            get
            {
                return this.seq;
            }
            set
            {
                this.seq = value;
                this.RaisePropertyChanged("Seq");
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

        public string IsSeatOccupied
        {
            get
            {
                return this.isSeatOccupied;
            }
            set
            {
                // There is no validation or normalization here. Any string, including null, is
                // stored and announced.
                this.isSeatOccupied = value;
                this.RaisePropertyChanged("IsSeatOccupied");
            }

        }

        public string IsSeatBeltUsed
        {
            get
            {
                return this.isSeatBeltUsed;
            }
            set
            {
                this.isSeatBeltUsed = value;
                this.RaisePropertyChanged("IsSeatBeltUsed");
            }

        }

        public string IsAirBagDeployed
        {
            get
            {
                return this.isAirBagDeployed;
            }
            set
            {
                this.isAirBagDeployed = value;
                this.RaisePropertyChanged("IsAirBagDeployed");
            }

        }
    }
}
