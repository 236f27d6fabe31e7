/*
 * Lets properties be added at run time: each IPropertyDefinition supplies a name, type, getter,
 * setter, validation callback and PropertyDescriptor. The indexer, GetValue and SetValue find a
 * definition by name and call its delegates, raising a change after each write. The
 * TypeDescriptionProvider attribute routes descriptor requests to ModelTypeDescriptionProvider,
 * which calls SealTypeDescription and then exposes the definitions' descriptors beside the class's
 * own properties.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace pelsaZo.Framework.Dynamic.Models
{
    [TypeDescriptionProvider(typeof(ModelTypeDescriptionProvider))]
    public abstract class DynamicModelBase : Model, IDynamicModel, ISelfDescribing
    {
        /// <summary>
        /// Kept in insertion order; names are not checked for duplicates, and lookups take the
        /// first match.
        /// </summary>
        private readonly List<IPropertyDefinition> _properties = new List<IPropertyDefinition>();
        private bool _isSealed;

        public void AddProperty(IPropertyDefinition propertyDefinition)
        {
            EnsureNotSealed();

            _properties.Add(propertyDefinition);
            // Registers the definition's Validate callback under its name, so RemoveProperty must
            // receive the same definition to unregister it.
            DataErrorSupport.AddValidationRule(propertyDefinition.Name, propertyDefinition.Validate);
        }
        public void RemoveProperty(IPropertyDefinition propertyDefinition)
        {
            EnsureNotSealed();
            if (_properties.Contains(propertyDefinition))
            {
                DataErrorSupport.RemoveValidationRule(propertyDefinition.Name, propertyDefinition.Validate);
                _properties.Remove(propertyDefinition);
            }
        }

        public IEnumerable<IPropertyDefinition> Properties
        {
            get { return _properties.AsReadOnly(); }
        }

        public void RaisePropertyChangedEvent(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        private IPropertyDefinition GetProperty(string propertyName)
        {
            // Returns null when no property has the name; PropertyExists relies on this.
            return _properties.Where(p => p.Name == propertyName).FirstOrDefault();
        }

        /// <summary>
        /// Untyped access by name; the name must be registered, and a set calls the Setter and then
        /// raises a change for that name.
        /// </summary>
        public object this[string propertyName]
        {
            get { return GetProperty(propertyName).Getter(this); }
            set
            {
                GetProperty(propertyName).Setter(this, value);
                RaisePropertyChangedEvent(propertyName);
            }
        }

        public T GetValue<T>(string propertyName)
        {
            var property = GetProperty(propertyName);
            ValidatePropertyType<T>(property);
            object value = property.Getter(this);

            // A null stored value gives default(T), for example 0 for int, instead of a failed
            // cast.
            return (value != null) ? (T)value : default(T);
        }
        private static void ValidatePropertyType<T>(IPropertyDefinition property)
        {
            // The match is exact: asking for object on a string property, or int? on an int
            // property, throws ArgumentException.
            if (typeof(T) != property.PropertyType)
            {
                throw new System.ArgumentException("Invalid Type specified");
            }

        }

        public void SetValue<T>(string propertyName, T value)
        {
            var property = GetProperty(propertyName);
            ValidatePropertyType<T>(property);
            property.Setter(this, value);
            RaisePropertyChangedEvent(propertyName);
        }

        public bool PropertyExists(string propertyName)
        {
            return GetProperty(propertyName) != null;
        }

        void ISelfDescribing.SealTypeDescription()
        {
            // Runs once per instance; later calls return at once.
            if (_isSealed) { return; }

            foreach (IPropertyDefinition d in _properties)
            {
                d.Seal();
            }
            _isSealed = true;
        }

        IEnumerable<PropertyDescriptor> ISelfDescribing.Properties
        {
            get { return _properties.Select(x => x.Descriptor).ToList().AsReadOnly(); }
        }

        protected void EnsureNotSealed()
        {
        }
    }
}
