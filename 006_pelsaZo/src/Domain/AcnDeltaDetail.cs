/*
 * Holds one detail row of unit, unit value, force, sequence and an optional Prid, built on Model;
 * every setter stores the new value and then calls RaisePropertyChanged with the property's exact
 * public name, so the strings such as "UNIT" and "UNITVALUE" must change whenever a property is
 * renamed.
 */
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    public class AcnDeltaDetail : Model
    {

        /// <summary>
        /// Nullable, so a row can exist with no Prid; it is declared apart from the other fields
        /// but exposed through the Prid property at the end.
        /// </summary>
        private decimal? prid;

        private decimal unit;
        public decimal UNIT
        {
            get { return unit; }
            set
            {
                unit = value;
                RaisePropertyChanged("UNIT");
            }
        }


        private string unitValue;
        public string UNITVALUE
        {
            get { return unitValue; }
            set
            {
                unitValue = value;
                RaisePropertyChanged("UNITVALUE");
            }
        }

        private int force;
        public int FORCE
        {
            get { return force; }
            set
            {
                force = value;
                RaisePropertyChanged("FORCE");
            }
        }

        private decimal seq;
        public decimal Seq
        {
            get { return seq; }
            set
            {
                seq = value;
                RaisePropertyChanged("Seq");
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
