using System;
using System.Windows.Controls;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Relationship popup shown when a related patient's chart is started: one radio button per
    /// relationship, and choosing one closes the dialog with that relationship.
    /// </summary>
    public class PatientRelationshipViewModel : BaseViewModel<IPatientRelationshipView>
    {
        private object relationship;

        public PatientRelationshipViewModel(IPatientRelationshipView view) : base(view)
        {
        }

        /// <summary>
        /// The chosen relationship's display text.
        /// </summary>
        public object Relationship
        {
            get { return relationship; }
            set
            {
                relationship = value;
                RaisePropertyChanged("Relationship");
            }
        }

        /// <summary>
        /// Called by the view when a radio button is checked; the button's content is the
        /// relationship, and the dialog closes as accepted.
        /// </summary>
        public void OnRadioButtonSelection(object sender, EventArgs e)
        {
            var button = sender as ContentControl;
            if (button == null)
            {
                return;
            }
            Relationship = button.Content;
            SetDialogResult(true);
        }
    }
}
