/*
 * Bundles a burn operation's mode and type with the body-part adorner it applies to and an
 * associated object, which the constructor stores unchanged and unchecked.
 */
using pelsaZo.Application.Views.Adorners;
using pelsaZo.Application.ViewModels;

namespace pelsaZo.Presentation.UserControls {
    internal class BurnDetails {
        #region Auto Properties
        public DrawingAdorner BodyPart { get; set; }
        public OperationMode Operation { get; set; }
        public OperationType TypeOfOperation { get; set; }
        /// <summary>
        /// Untyped, so readers must cast it to whatever the caller stored.
        /// </summary>
        public object Object { get; set; }
        #endregion
        #region Constructors
        public BurnDetails(OperationMode operation, OperationType type,  DrawingAdorner bodyPart, object obj) {
            this.Operation = operation;
            this.TypeOfOperation = type;
            this.BodyPart = bodyPart;
            this.Object = obj;
        }
        #endregion
    }
}
