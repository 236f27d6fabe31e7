using System.Collections.Generic;

namespace pelsaZo.Framework.Dynamic.Models {
    /// <summary>
    /// Light-weight interface defined over a model described by PropertyDescriptions.
    /// </summary>
    public interface IDynamicModel {
        /// <summary>
        /// Adding or removing a definition changes which properties the model exposes.
        /// </summary>
        void AddProperty(IPropertyDefinition propertyDefinition);
        void RemoveProperty(IPropertyDefinition propertyDefinition);
        IEnumerable<IPropertyDefinition> Properties { get; }
        /// <summary>
        /// Lets the model raise change notification for properties that are not compiled members.
        /// </summary>
        void RaisePropertyChangedEvent(string propertyName);
    }

}
