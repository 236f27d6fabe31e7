/*
 * Describes one property of an IDynamicModel through a name, a type, untyped getter and setter
 * delegates, a descriptor and a string-returning Validate function.
 */
using System;
using System.ComponentModel;

namespace pelsaZo.Framework.Dynamic.Models {
    public interface IPropertyDefinition {
        IDynamicModel Model { get; }
        string Name { get; set; }
        Type PropertyType { get; set; }
        Func<Object, object> Getter { get; set; }
        Action<object, object> Setter { get; set; }
        PropertyDescriptor Descriptor { get; }
        Func<string> Validate { get; set; }
        void Seal();

    }
}
