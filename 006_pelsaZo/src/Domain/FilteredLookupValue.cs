
/*
 * Extends a pick-list entry with a filter criteria object, an optional custom id, a sort sequence
 * and two integer present/not-present marks. Each setter stores its field first and then raises
 * PropertyChanged with the property's name, so a handler that reads the property gets the new
 * value. The event fires on every assignment, even when the value is unchanged.
 */
namespace pelsaZo.Domain
{
    /// <summary>
    /// A lookup entry with its filter criteria, order and present/not-present marks.
    /// </summary>
    public class FilteredLookupValue : LookupValue
    {
        private object criteria;
        public object Criteria
        {
            get { return this.criteria; }
            set
            {
                this.criteria = value;
                // The string passed must match the property name exactly; a rename that leaves
                // this string behind stops bound views from refreshing.
                RaisePropertyChanged("Criteria");
            }
        }

        private decimal? customIdCmdFac;
        public decimal? CustomIdCmdFac
        {
            get { return this.customIdCmdFac; }
            set
            {
                this.customIdCmdFac = value;
                RaisePropertyChanged("CustomIdCmdFac");
            }
        }

        private decimal seq;
        public decimal Seq
        {
            get { return this.seq; }
            set
            {
                this.seq = value;
                RaisePropertyChanged("Seq");
            }
        }

        private int present;
        public int Present
        {
            get { return this.present; }
            set
            {
                // Present and NotPresent are separate ints, and nothing in this class ties one to
                // the other.
                this.present = value;
                RaisePropertyChanged("Present");
            }
        }

        private int notPresent;
        public int NotPresent
        {
            get { return this.notPresent; }
            set
            {
                this.notPresent = value;
                RaisePropertyChanged("NotPresent");
            }
        }
    }
}
