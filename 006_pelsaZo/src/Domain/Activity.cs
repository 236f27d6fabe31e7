/*
 * Gathers one charted activity: a BasicVital, an AdvancedVital and a Procedure, with the time, who
 * assessed it, the protocol and a check flag. Most properties call RaisePropertyChanged with their
 * own name. Comments is computed on each read, and PRId and EventId are plain auto-properties, so
 * none of those three announce changes.
 */
using pelsaZo.Framework;
using System;

namespace pelsaZo.Domain
{
    public class Activity : Model
    {
        private BasicVital basicVital;
        public BasicVital BasicVital
        {
            get { return basicVital; }
            set
            {
                basicVital = value;
                RaisePropertyChanged("BasicVital");
            }
        }

        private AdvancedVital advancedVital;
        public AdvancedVital AdvancedVital
        {
            get { return advancedVital; }
            set
            {
                advancedVital = value;
                RaisePropertyChanged("AdvancedVital");
            }
        }

        private Procedure procedure;
        public Procedure Procedure
        {
            get { return procedure; }
            set
            {
                procedure = value;
                RaisePropertyChanged("Procedure");
            }
        }

        /// <summary>
        /// Nullable, so an activity can be held before a time is known.
        /// </summary>
        private DateTime? time;
        public DateTime? Time
        {
            get { return time; }
            set
            {
                time = value;
                RaisePropertyChanged("Time");
            }
        }

        private string assessedBy;
        public string AssessedBy
        {
            get { return assessedBy; }
            set
            {
                assessedBy = value;
                RaisePropertyChanged("AssessedBy");
            }
        }

        private string protocol;
        public string Protocol
        {
            get { return protocol; }
            set
            {
                protocol = value;
                RaisePropertyChanged("Protocol");
            }
        }

        /// <summary>
        /// Joins BasicVital.Comments and Procedure.Comments with one space, so both objects must be
        /// set before this is read; for example "alert" and "splinted" give "alert splinted", and
        /// two empty strings give a single space.
        /// </summary>
        public string Comments
        {
            get { return BasicVital.Comments + " " + Procedure.Comments; }
        }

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

        public decimal PRId { get; set; }
        public decimal EventId { get; set; }
    }
}
