/*
 * Holds the fields a basic vitals form binds to: a nullable MAP value, a nullable room-air flag,
 * whether PR negative is applied, and an enable switch for each of fourteen vital entries. Setters
 * store the value and raise a change under the property's name through BaseViewModel.
 * IsRoomAirAdded is the exception: its setter can store something other than the incoming value.
 */
using System;

namespace pelsaZo.Application.ViewModels
{
    public class BasicVitalsViewModel : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// map stays null until assigned; nothing in this class computes it, so MAP reports
        /// whatever was last set.
        /// </summary>
        private decimal? map;
        private bool? isRoomAirAdded;
        private bool isPrnegativeApplied;

        /// <summary>
        /// All fourteen enable flags start true, so every entry counts as enabled until something
        /// sets its flag to false.
        /// </summary>
        private bool isCardiacRhythmEnable = true;
        private bool isRegularityEnable = true;
        private bool isBPSEnable = true;
        private bool isBPDEnable = true;
        private bool isHREnable = true;
        private bool isRESPEnable = true;
        private bool isGLUEnable = true;
        private bool isSAO2Enable = true;
        private bool isGCSEEnable = true;
        private bool isGCSVEnable = true;
        private bool isGCSMEnable = true;
        private bool isTOTGCSEnable = true;
        private bool isPAINEnable = true;
        private bool isRTSENABLE = true;


        public bool? IsRoomAirAdded
        {
            get { return this.isRoomAirAdded; }
            // While the stored value is still null, any assignment stores true instead. So setting
            // false on a fresh instance leaves true, and only a second assignment of false takes
            // effect. Assigning null over a non-null value stores null, which puts the setter back
            // in that state, and the next assignment again stores true. The change is raised in
            // every case.
            set
            {
                if (isRoomAirAdded == null)
                {
                    this.isRoomAirAdded = true;
                }
                else
                {
                    this.isRoomAirAdded = value;

                }
                RaisePropertyChanged("IsRoomAirAdded");
            }
        }

        public bool IsPRNEGATIVEApplied
        {
            get { return this.isPrnegativeApplied; }
            set
            {
                this.isPrnegativeApplied = value;
                RaisePropertyChanged("IsPRNEGATIVEApplied");
            }
        }
        #endregion

        /// <summary>
        /// System.Nullable&lt;decimal&gt; is the same type as the decimal? field behind it, so null
        /// passes straight through.
        /// </summary>
        public System.Nullable<decimal> MAP
        {
            get { return this.map; }
            set
            {
                this.map = value;
                RaisePropertyChanged("MAP");
            }
        }
        public bool IsCardiacRhythmEnable
        {
            get { return isCardiacRhythmEnable; }
            set
            {
                isCardiacRhythmEnable = value;
                RaisePropertyChanged("IsCardiacRhythmEnable");
            }
        }
        public bool IsRegularityEnable
        {
            get { return isRegularityEnable; }
            set
            {
                isRegularityEnable = value;
                RaisePropertyChanged("IsRegularityEnable");
            }
        }
        public bool IsBPSEnable
        {
            get { return isBPSEnable; }
            set
            {
                isBPSEnable = value;
                RaisePropertyChanged("IsBPSEnable");
            }
        }
        public bool IsBPDEnable
        {
            get { return isBPDEnable; }
            set
            {
                isBPDEnable = value;
                RaisePropertyChanged("IsBPDEnable");
            }
        }
        public bool IsHREnable
        {
            get { return isHREnable; }
            set
            {
                isHREnable = value;
                RaisePropertyChanged("IsHREnable");
            }
        }
        public bool IsRESPEnable
        {
            get { return isRESPEnable; }
            set
            {
                isRESPEnable = value;
                RaisePropertyChanged("IsRESPEnable");
            }
        }
        public bool IsGLUEnable
        {
            get { return isGLUEnable; }
            set
            {
                isGLUEnable = value;
                RaisePropertyChanged("IsGLUEnable");
            }
        }
        public bool IsSAO2Enable
        {
            get { return isSAO2Enable; }
            set
            {
                isSAO2Enable = value;
                RaisePropertyChanged("IsSAO2Enable");
            }
        }
        public bool IsGCSEEnable
        {
            get { return isGCSEEnable; }
            set
            {
                isGCSEEnable = value;
                RaisePropertyChanged("IsGCSEEnable");
            }
        }
        public bool IsPAINEnable
        {
            get { return isPAINEnable; }
            set
            {
                isPAINEnable = value;
                RaisePropertyChanged("IsPAINEnable");
            }
        }
        public bool IsGCSVEnable
        {
            get { return isGCSVEnable; }
            set
            {
                isGCSVEnable = value;
                RaisePropertyChanged("IsGCSVEnable");
            }
        }
        public bool IsGCSMEnable
        {
            get { return isGCSMEnable; }
            set
            {
                isGCSMEnable = value;
                RaisePropertyChanged("IsGCSMEnable");
            }
        }
        public bool IsTOTGCSEnable
        {
            get { return isTOTGCSEnable; }
            set
            {
                isTOTGCSEnable = value;
                RaisePropertyChanged("IsTOTGCSEnable");
            }
        }
        /// <summary>
        /// The raised name is the all-capitals IsRTSENABLE, unlike the Enable suffix of the other
        /// flags; a listener must use this exact spelling.
        /// </summary>
        public bool IsRTSENABLE
        {
            get { return isRTSENABLE; }
            set
            {
                isRTSENABLE = value;
                RaisePropertyChanged("IsRTSENABLE");
            }
        }
    }
}
