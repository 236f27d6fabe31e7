/*
 * Holds display state for a vitals screen bound to an IVitalsView. This covers which content view
 * model fills the main area, the procedure button's title, and flags for the keyboard, the
 * assessed user, procedure removal, focus, and one flag named IsPRNEGATIVEApplied. Each property
 * stores its value and raises a change notification named after itself. The view is handed to the
 * BaseViewModel constructor, and this class adds no other logic.
 */
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Application.ViewModels
{
    public class VitalsViewModel : BaseViewModel<IVitalsView>
    {
        #region private fields

        private object currentViewModel;
        /// <summary>
        /// The keyboard flag starts true, so it is shown until set otherwise; every other flag
        /// starts false and the title starts null.
        /// </summary>
        private bool isKeyboardVisible = true;
        private bool isAssessedUserVisible;
        private bool isPrnegativeApplied;
        private string procedureButtonTitle;
        private bool isRemoveProcedureVisible;
        private bool isBasicVitalFocused;
        private bool isProceduresFocused;

        #endregion private fields

        #region constructor

        /// <summary>
        /// Hands the view to BaseViewModel; nothing else is set here beyond the field defaults.
        /// </summary>
        public VitalsViewModel(IVitalsView view) : base(view)
        {
        }

        #endregion constructor

        #region Properties

        public bool IsPRNEGATIVEApplied
        {
            get => isPrnegativeApplied;

            set
            {
                // The notification string keeps the property's exact casing, so a binding path
                // must use IsPRNEGATIVEApplied as written.
                isPrnegativeApplied = value;
                RaisePropertyChanged("IsPRNEGATIVEApplied");
            }
        }

        /// <summary>
        /// For switching main content area between manual entry and template
        /// </summary>
        public object CurrentViewModel
        {
            get => currentViewModel;
            // Typed as object, so any view model can be assigned; the setter notifies even when
            // the same instance is assigned again.
            set
            {
                currentViewModel = value;
                RaisePropertyChanged("CurrentViewModel");
            }
        }

        public string ProcedureButtonTitle
        {
            get => procedureButtonTitle;
            set
            {
                procedureButtonTitle = value;
                RaisePropertyChanged("ProcedureButtonTitle");
            }
        }

        public bool IsKeyboardVisible
        {
            get => isKeyboardVisible;

            set
            {
                isKeyboardVisible = value;
                RaisePropertyChanged("IsKeyboardVisible");
            }
        }

        public bool IsRemoveProcedureVisible
        {
            get => isRemoveProcedureVisible;

            set
            {
                isRemoveProcedureVisible = value;
                RaisePropertyChanged("IsRemoveProcedureVisible");
            }
        }

        public bool IsAssessedUserVisible
        {
            get => isAssessedUserVisible;

            set
            {
                isAssessedUserVisible = value;
                RaisePropertyChanged("IsAssessedUserVisible");
            }
        }

        public bool IsBasicVitalFocused
        {
            get => isBasicVitalFocused;

            // The two focus flags are independent: setting one neither resets nor notifies the
            // other, so the owner must clear the other one itself.
            set
            {
                isBasicVitalFocused = value;
                RaisePropertyChanged("IsBasicVitalFocused");
            }
        }

        public bool IsProceduresFocused
        {
            get => isProceduresFocused;

            set
            {
                isProceduresFocused = value;
                RaisePropertyChanged("IsProceduresFocused");
            }
        }

        #endregion Properties
    }
}
