/*
 * Holds one annotation operation as a plain record of its mode, type, target object and children,
 * all set by the constructor and still settable afterwards.
 */
using pelsaZo.Application.ViewModels;

namespace pelsaZo.Presentation.UserControls {
    internal class AnnotationDetails {
        #region Auto Properties
        public OperationMode Operation { get; set; }
        public OperationType TypeOfOperation { get; set; }
        /// <summary>
        /// Typed as object, so any value or null is accepted and readers must cast it back.
        /// </summary>
        public object Object { get; set; }
        public object Children { get; set; }
        #endregion
        #region Constructors
        public AnnotationDetails(OperationMode operation, OperationType type, object obj, object children) {
            this.Operation = operation;
            this.TypeOfOperation = type;
            this.Object = obj;
            this.Children = children;
        }
        #endregion
    }
}
