/*
 * Describes one property added to a dynamic model at run time: its value is read and written
 * through the Getter and Setter delegates, and the nested Property class adapts this definition to
 * PropertyDescriptor for binding. Name and PropertyType can change until Seal is called.
 * Descriptor is built once on first access and reads the definition live, except for the name,
 * which the base class copies when it is created.
 */
using System;
using System.ComponentModel;

namespace pelsaZo.Framework.Dynamic.Models
{
    /// <summary>
    /// A run-time property of a dynamic model whose value comes from delegates; Descriptor is what
    /// binding and TypeDescriptor see.
    /// </summary>
    public class DelegatePropertyDescriptor : IPropertyDefinition
    {
        private string name;
        private Type propertyType;
        private bool isSealed;
        private PropertyDescriptor descriptor;

        public DelegatePropertyDescriptor(string name, IDynamicModel model, Type propertyType)
        {
            this.name = name;
            this.propertyType = propertyType;
            Model = model;
        }

        public IDynamicModel Model { get; private set; }

        public string Name
        {
            get { return name; }
            set
            {
                // After Seal this throws InvalidOperationException; Getter, Setter and Validate
                // have no such guard and stay settable.
                EnsureNotSealed();
                name = value;
            }
        }

        public Type PropertyType
        {
            get { return propertyType; }
            set
            {
                EnsureNotSealed();
                propertyType = value;
            }
        }

        public Func<object, object> Getter { get; set; }

        public Action<object, object> Setter { get; set; }

        public Func<string> Validate { get; set; }

        public PropertyDescriptor Descriptor
        {
            // Created on first read and cached, so every caller shares one descriptor and its
            // ValueChanged handlers.
            get { return descriptor ?? (descriptor = new Property(this)); }
        }

        public void Seal()
        {
            isSealed = true;
        }

        private void EnsureNotSealed()
        {
            if (isSealed)
            {
                throw new InvalidOperationException("The property " + name + " is sealed.");
            }
        }

        private class Property : PropertyDescriptor
        {
            private readonly DelegatePropertyDescriptor definition;

            public Property(DelegatePropertyDescriptor definition)
                : base(definition.Name, null)
            {
                this.definition = definition;
            }

            public override Type ComponentType
            {
                get { return definition.Model.GetType(); }
            }

            public override bool IsReadOnly
            {
                // A null Setter makes bindings treat the property as read-only.
                get { return definition.Setter == null; }
            }

            public override Type PropertyType
            {
                get { return definition.PropertyType; }
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override object GetValue(object component)
            {
                // The Getter receives the bound component passed in here; a null Getter throws
                // NullReferenceException.
                return definition.Getter(component);
            }

            public override void ResetValue(object component)
            {
            }

            public override void SetValue(object component, object value)
            {
                // The value is stored first, then the model raises its property-changed event,
                // then ValueChanged handlers on this descriptor run, so both see the new value.
                definition.Setter(component, value);
                definition.Model.RaisePropertyChangedEvent(definition.Name);
                OnValueChanged(component, EventArgs.Empty);
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }
        }
    }
}
