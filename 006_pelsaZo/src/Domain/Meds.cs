
/*
 * Holds one home medication as bindable properties on the shared BasePMHXMedsAllergy base, and
 * each setter stores its field before raising PropertyChanged with the property's name. Coded
 * values sit beside display text in pairs: Coded and CodedName, DoseUnit and DoseUnitName, Route
 * and RouteName, FrequencyCoded and Frequency. Each half of a pair is set on its own, so nothing
 * here keeps an id and its name in step. MedName is separate from CodedName.
 */
namespace pelsaZo.Domain
{
    /// <summary>
    /// A home medication with dose, unit, route and frequency, beside Allergy and PMHX.
    /// </summary>
    public class Meds : BasePMHXMedsAllergy
    {
        /// <summary>
        /// MedsId is a long that reads 0 until set, while the coded values below are nullable
        /// decimals that stay null until set.
        /// </summary>
        private long medsId;
        public long MedsId
        {
            get { return this.medsId; }
            set
            {
                this.medsId = value;
                RaisePropertyChanged("MedsId");
            }
        }

        private decimal? coded;
        public decimal? Coded
        {
            get { return this.coded; }
            set
            {
                this.coded = value;
                RaisePropertyChanged("Coded");
            }
        }

        private string codedName;
        public string CodedName
        {
            get { return this.codedName; }
            set
            {
                this.codedName = value;
                RaisePropertyChanged("CodedName");
            }
        }

        private string medName;
        public string MedName
        {
            get { return this.medName; }
            set
            {
                this.medName = value;
                RaisePropertyChanged("MedName");
            }
        }

        /// <summary>
        /// Dose is a nullable decimal here, unlike the text Dose of Medications, so it can hold no
        /// free-text dose.
        /// </summary>
        private decimal? dose;
        public decimal? Dose
        {
            get { return this.dose; }
            set
            {
                this.dose = value;
                // The event is raised after the field is set, so a handler that reads Dose sees
                // the new value. The string must match the property name for bindings to refresh.
                RaisePropertyChanged("Dose");
            }
        }

        private decimal? doseUnit;
        public decimal? DoseUnit
        {
            get { return this.doseUnit; }
            set
            {
                this.doseUnit = value;
                RaisePropertyChanged("DoseUnit");
            }
        }

        private string doseUnitName;
        public string DoseUnitName
        {
            get { return this.doseUnitName; }
            set
            {
                this.doseUnitName = value;
                RaisePropertyChanged("DoseUnitName");
            }
        }

        private decimal? route;
        public decimal? Route
        {
            get { return this.route; }
            set
            {
                this.route = value;
                RaisePropertyChanged("Route");
            }
        }

        private string routeName;
        public string RouteName
        {
            get { return this.routeName; }
            set
            {
                this.routeName = value;
                RaisePropertyChanged("RouteName");
            }
        }

        private decimal? frequencyCoded;
        public decimal? FrequencyCoded
        {
            get { return this.frequencyCoded; }
            set
            {
                this.frequencyCoded = value;
                // Changing FrequencyCoded leaves the Frequency text as it was, so a caller that
                // changes one must set the other too.
                RaisePropertyChanged("FrequencyCoded");
            }
        }

        private string frequency;
        public string Frequency
        {
            get { return this.frequency; }
            set
            {
                this.frequency = value;
                RaisePropertyChanged("Frequency");
            }
        }
    }
}
