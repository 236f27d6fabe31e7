/*
 * Pairs a burnt body-area adorner with the burn degree recorded for it, storing both as given and
 * leaving them publicly settable.
 */
using pelsaZo.Application.Views.Adorners;
using pelsaZo.Application.ViewModels;

namespace pelsaZo.Presentation.UserControls {
    internal class RuleOf9BurnDetails {
        #region Auto Properties
        public BurntBodyAreaAdorner BodyPart { get; set; }
        public BurnDegree BurnDegree { get; set; }
        #endregion
        #region Constructors
        public RuleOf9BurnDetails(BurntBodyAreaAdorner bodyPart, BurnDegree burnDegree) {
            this.BodyPart = bodyPart;
            this.BurnDegree = burnDegree;
        }
        #endregion
    }
}
