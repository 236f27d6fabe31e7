/*
 * Carries the bound state of a blood product administration view: save and cancel commands plus
 * five bool flags for witness, implied reason and admin visibility, unit completion and warmer
 * use. The view passed in goes to the generic base, which attaches the chart handling to the
 * view's Closing event. The flags notify by name when set, but the commands do not.
 */
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using System.Windows.Input;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Application.ViewModels
{
    public class BloodProductAdminViewModel : BaseViewModel<IBloodProductPtaAdminView>
    {
        private ICommand saveCommand;
        private ICommand cancelCommand;

        #region Ctor
        /// <summary>
        /// The body is empty because all setup, including the four DynamicModel bags, happens in
        /// BaseViewModel&lt;T&gt;.
        /// </summary>
        public BloodProductAdminViewModel(IBloodProductPtaAdminView view)
            : base(view) { }
        #endregion

        #region Protperties
        /// <summary>
        /// Save and cancel only store the command and raise no change notification, so a view sees
        /// only the command present when it reads the property.
        /// </summary>
        public ICommand SaveCommand
        {
            get { return saveCommand; }
            set { saveCommand = value; }
        }

        public ICommand CancelCommand
        {
            get { return cancelCommand; }
            set { cancelCommand = value; }
        }

        public bool IsWitnessVisible
        {
            get { return isWitnessVisible; }
            set
            {
                isWitnessVisible = value;
                RaisePropertyChanged("IsWitnessVisible");
            }
        }

        public bool IsUnitCompleted
        {
            get { return isUnitCompleted; }
            set
            {
                isUnitCompleted = value;
                RaisePropertyChanged("IsUnitCompleted");
            }
        }

        public bool IsWarmerUsed
        {
            get { return _isWarmerUsed; }
            set
            {
                _isWarmerUsed = value;
                RaisePropertyChanged("IsWarmerUsed");
            }
        }

        public bool IsImpliedReasonVisible
        {
            get { return isImpliedReasonVisible; }
            set
            {
                isImpliedReasonVisible = value;
                RaisePropertyChanged("IsImpliedReasonVisible");
            }
        }

        public bool IsBloodAdminVisible
        {
            get { return isBloodAdminVisible; }
            set
            {
                isBloodAdminVisible = value;
                RaisePropertyChanged("IsBloodAdminVisible");
            }
        }

        #endregion

        #region Fields
        private bool isWitnessVisible;
        /// <summary>
        /// The explicit false initialisers match the bool default, so all five flags start false.
        /// </summary>
        private bool isUnitCompleted = false;
        private bool _isWarmerUsed = false;
        private bool isImpliedReasonVisible;
        private bool isBloodAdminVisible;
        #endregion
    }
}
