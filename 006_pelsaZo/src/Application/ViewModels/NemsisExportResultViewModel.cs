/*
 * Holds the three result texts the NEMSIS results window shows. Each setter stores the text and
 * raises a change notice under its literal property name, so the window updates whenever a text is
 * assigned, even when it is the same text.
 */
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// NEMSIS validation results window: errors, warnings and the pass message.
    /// </summary>
    public class NemsisExportResultViewModel : BaseViewModel<INemsisExportResultView>
    {
        /// <summary>
        /// All three start as null, not empty strings, until they are assigned.
        /// </summary>
        private string errors;
        private string warnings;
        private string pass;

        public NemsisExportResultViewModel(INemsisExportResultView view) : base(view)
        {
        }

        public string Errors
        {
            get { return errors; }
            set
            {
                errors = value;
                RaisePropertyChanged("Errors");
            }
        }

        public string Warnings
        {
            get { return warnings; }
            set
            {
                warnings = value;
                RaisePropertyChanged("Warnings");
            }
        }

        public string Pass
        {
            get { return pass; }
            set
            {
                pass = value;
                RaisePropertyChanged("Pass");
            }
        }
    }
}
