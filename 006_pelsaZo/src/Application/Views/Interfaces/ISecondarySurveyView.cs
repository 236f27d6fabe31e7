using System.Collections.Generic;

using pelsaZo.Application.Views.Adorners;

using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// the interface for the secondary survey view model
    /// </summary>
    public interface ISecondarySurveyView : IView
    {
        /// <summary>
        /// Gets the sub body parts.
        /// </summary>
        List<IAdorner> SubBodyParts { get; }

        /// <summary>
        /// On burn assessment type changed
        /// </summary>
        /// <param name="isTBSA">[true]Total Body Surface Area[false]Percent</param>
        void OnBurnAssessmentTypeChanged(bool isTBSA);

        /// <summary>
        /// resets humam body
        /// </summary>
        void ResetHumanBody();
    }
}
