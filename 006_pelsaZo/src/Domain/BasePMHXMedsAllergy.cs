/*
 * Shared base, extended by Allergy, holding a name, a decimal Id, an ICD10Id, Prid and Ptid, the
 * object-typed Obtained and EmergencyInfo, the last oral intake time and an optional EventId.
 * Every setter stores the value and then calls RaisePropertyChanged with the property's name.
 */
using pelsaZo.Framework;
using System;

namespace pelsaZo.Domain
{
    public class BasePMHXMedsAllergy : Model
    {
        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                RaisePropertyChanged("Name");
            }
        }

        private decimal id;
        public decimal Id
        {
            get { return id; }
            set
            {
                id = value;
                RaisePropertyChanged("Id");
            }
        }

        /// <summary>
        /// A string, so codes keep any letters and dots as entered; nothing checks the format.
        /// </summary>
        private string iCD10Id;
        public string ICD10Id
        {
            get { return iCD10Id; }
            set
            {
                iCD10Id = value;
                RaisePropertyChanged("ICD10Id");
            }
        }

        private decimal prid;
        public decimal Prid
        {
            get { return prid; }
            set
            {
                prid = value;
                RaisePropertyChanged("Prid");
            }
        }

        private decimal ptid;
        public decimal Ptid
        {
            get { return ptid; }
            set
            {
                ptid = value;
                RaisePropertyChanged("Ptid");
            }
        }

        /// <summary>
        /// Typed object, so whatever the caller binds is stored as is, and readers must cast to the
        /// type they expect.
        /// </summary>
        private object obtained;
        public object Obtained
        {
            get { return obtained; }
            set
            {
                obtained = value;
                RaisePropertyChanged("Obtained");
            }
        }

        private object emergencyInfo;
        public object EmergencyInfo
        {
            get { return emergencyInfo; }
            set
            {
                emergencyInfo = value;
                RaisePropertyChanged("EmergencyInfo");
            }
        }

        /// <summary>
        /// Backs the upper-case LASTORALINTAKE property, whose name is also the string passed on
        /// change; null when unset.
        /// </summary>
        private DateTime? lastOralIntake;
        public DateTime? LASTORALINTAKE
        {
            get { return lastOralIntake; }
            set
            {
                lastOralIntake = value;
                RaisePropertyChanged("LASTORALINTAKE");
            }
        }

        /// <summary>
        /// Nullable, unlike Prid and Ptid, which read 0 when never set.
        /// </summary>
        private decimal? eventId;
        public decimal? EventId
        {
            get { return eventId; }
            set
            {
                eventId = value;
                RaisePropertyChanged("EventId");
            }
        }
    }
}
