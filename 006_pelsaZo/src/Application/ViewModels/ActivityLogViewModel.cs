using pelsaZo.Domain;
using pelsaZo.Framework;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// model to use in activity log page.
    /// </summary>
    public class ActivityLogViewModel : ViewModel
    {
        private ObservableCollection<Activity> activities;

        private bool isShowComments;

        private bool isSelected;

        private bool isShowRepeatVital;

        private Activity selectedActivity;

        private ICommand newVitalsCommand;

        private ICommand updateVitalsCommand;

        private ICommand repeatVitalsCommand;

        private ICommand deleteVitalsCommand;

        private ICommand mouseDoubleClickCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityLogViewModel"/> class.
        /// </summary>
        public ActivityLogViewModel()
        {
        }

        /// <summary>
        /// Gets or sets the activity log.
        /// </summary>
        /// <value>
        /// The all log.
        /// </value>
        public ObservableCollection<Activity> Activities
        {
            get
            {
                return this.activities;
            }

            set
            {
                // There is no equality check, so every set raises a notification, even when the
                // value is unchanged.
                this.activities = value;
                // Only replacing the whole collection raises this. Adding or removing items relies
                // on the collection's own change events.
                this.RaisePropertyChanged("Activities");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show comments].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show comments]; otherwise, <c>false</c>.
        /// </value>
        public bool IsShowComments
        {
            get
            {
                return this.isShowComments;
            }

            set
            {
                this.isShowComments = value;
                this.RaisePropertyChanged("IsShowComments");
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                this.isSelected = value;
                // The constant must equal the property name "IsSelected", or bound views will not
                // refresh. The other setters use literals, which must be kept in step with their
                // property names when renaming.
                this.RaisePropertyChanged(StringDeclarations.IsSelected);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show repeat vital].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show repeat vital]; otherwise, <c>false</c>.
        /// </value>
        public bool IsShowRepeatVital
        {
            get
            {
                return this.isShowRepeatVital;
            }

            set
            {
                this.isShowRepeatVital = value;
                this.RaisePropertyChanged("IsShowRepeatVital");
            }
        }

        /// <summary>
        /// Gets or sets the selected activity.
        /// </summary>
        public Activity SelectedActivity
        {
            get
            {
                return this.selectedActivity;
            }

            set
            {
                // This can be null when nothing is chosen. Code reading the chosen entry must
                // allow for that.
                this.selectedActivity = value;
                this.RaisePropertyChanged("SelectedActivity");
            }
        }
        /// <summary>
        /// Gets or sets the new vitals command.
        /// </summary>
        /// <value>
        /// The new vitals command.
        /// </value>
        public ICommand NewVitalsCommand
        {
            get
            {
                return this.newVitalsCommand;
            }

            set
            {
                // Commands are injected from outside rather than created here, so a null command
                // leaves its bound control without an action.
                this.newVitalsCommand = value;
                this.RaisePropertyChanged("NewVitalsCommand");
            }
        }
        /// <summary>
        /// Gets or sets the update vitals command.
        /// </summary>
        /// <value>
        /// The update vitals command.
        /// </value>
        public ICommand UpdateVitalsCommand
        {
            get
            {
                return this.updateVitalsCommand;
            }

            set
            {
                this.updateVitalsCommand = value;
                this.RaisePropertyChanged("UpdateVitalsCommand");
            }
        }
        /// <summary>
        /// Gets or sets the repeat vitals command.
        /// </summary>
        /// <value>
        /// The repeat vitals command.
        /// </value>
        public ICommand RepeatVitalsCommand
        {
            get
            {
                return this.repeatVitalsCommand;
            }

            set
            {
                this.repeatVitalsCommand = value;
                this.RaisePropertyChanged("RepeatVitalsCommand");
            }
        }
        /// <summary>
        /// Gets or sets the delete vitals command.
        /// </summary>
        /// <value>
        /// The delete vitals command.
        /// </value>
        public ICommand DeleteVitalsCommand
        {
            get
            {
                return this.deleteVitalsCommand;
            }

            set
            {
                this.deleteVitalsCommand = value;
                this.RaisePropertyChanged("DeleteVitalsCommand");
            }
        }

        /// <summary>
        /// Gets or sets a command to be peform when a mouse is double clicked.
        /// </summary>
        public ICommand MouseDoubleClickCommand
        {
            get
            {
                return this.mouseDoubleClickCommand;
            }

            set
            {
                // No change notification is raised here, so a view bound before this is assigned
                // never sees the command. Assign it before the view binds.
                this.mouseDoubleClickCommand = value;
            }
        }
    }
}
