/*
 * Holds one complaint entry and an optional duration as a bindable model; every setter stores its
 * value and raises a change notification named after the property. The duration is split into a
 * nullable count, a nullable unit code and a separate unit name, and nothing here keeps the code
 * and the name in step.
 */
using pelsaZo.Framework;
using pelsaZo.Application;
using pelsaZo.Common.Logger;

namespace pelsaZo.Domain
{
    public class CCSCHPIComplaint : Model
    {
        private decimal? prid;
        /// <summary>
        /// Nullable, so an unanswered duration stays distinct from zero.
        /// </summary>
        private int? duration;
        private int? durationUnit;
        private string durationUnitName;
        private string complaint;

        private decimal seq;

        public int? Duration
        {
            get
            {
                return this.duration;
            }
            set
            {
                this.duration = value;
                this.RaisePropertyChanged("Duration");
            }

        }

        public int? DurationUnit
        {
            get
            {
                return this.durationUnit;
            }
            set
            {
                this.durationUnit = value;
                this.RaisePropertyChanged("DurationUnit");
            }

        }

        /// <summary>
        /// Set independently of DurationUnit, and changing one raises no notification for the
        /// other.
        /// </summary>
        public string DurationUnitName
        {
            get
            {
                return this.durationUnitName;
            }
            set
            {
                this.durationUnitName = value;
                this.RaisePropertyChanged("DurationUnitName");
            }

        }

        public string Complaint
        {
            get
            {
                return this.complaint;
            }
            set
            {
                this.complaint = value;
                this.RaisePropertyChanged("Complaint");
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

        /// <summary>
        /// Prid is nullable while Seq is not, so an entry can carry a sequence value with no Prid
        /// set.
        /// </summary>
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
    }
}
