/*
 * Holds the flags a vitals form binds to: whether PR negative is applied, and one enable switch
 * each for CO, ETCO2, TEMP and APGAR. Each setter stores its value and raises a change under the
 * property's own name through BaseViewModel.
 */
namespace pelsaZo.Application.ViewModels
{
    public class AdvancedVitalsViewModel : BaseViewModel
    {
        #region Properties

        private bool isPrnegativeApplied;

        /// <summary>
        /// The four enable flags start true, so each field counts as enabled until something sets
        /// it to false.
        /// </summary>
        private bool isCOEnable = true;
        private bool isETCO2Enable = true;
        private bool isTEMPEnable = true;
        private bool isAPGAREnable = true;

        /// <summary>
        /// The raised name keeps the property's casing, IsPRNEGATIVEApplied, which differs from the
        /// field's.
        /// </summary>
        public bool IsPRNEGATIVEApplied
        {
            get { return isPrnegativeApplied; }
            set
            {
                isPrnegativeApplied = value;
                RaisePropertyChanged("IsPRNEGATIVEApplied");
            }
        }

        

        #endregion

        public bool IsCOEnable
        {
            get { return isCOEnable; }
            set
            {
                isCOEnable = value;
                RaisePropertyChanged("IsCOEnable");
            }
        }
        public bool IsETCO2Enable
        {
            get { return isETCO2Enable; }
            set
            {
                isETCO2Enable = value;
                RaisePropertyChanged("IsETCO2Enable");
            }
        }
        public bool IsTEMPEnable
        {
            get { return isTEMPEnable; }
            set
            {
                isTEMPEnable = value;
                RaisePropertyChanged("IsTEMPEnable");
            }
        }
        public bool IsAPGAREnable
        {
            get { return isAPGAREnable; }
            set
            {
                isAPGAREnable = value;
                RaisePropertyChanged("IsAPGAREnable");
            }
        }
    }
}
