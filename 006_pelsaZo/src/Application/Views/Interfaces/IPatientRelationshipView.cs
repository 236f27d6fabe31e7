using pelsaZo.Framework;
using System.Collections.Generic;
namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// the interface for the patient relationship status view model
    /// </summary>
    public interface IPatientRelationshipView : IView
    {
        /// <summary>
        /// Attaches the radio buttons to this view. 
        /// </summary>
        /// <param name="collection">Radiobuttons that is to be attached to the view model.</param>
        void AttachRadioButton(IEnumerable<object> collection);
    }
}
