/*
 * Builds dynamic properties from delegates: each Property overload creates a
 * DelegatePropertyDescriptor, adds it to the model and then wires getter and setter callbacks that
 * ignore the instance argument. The Add helpers use these to expose a table row, a lookup
 * collection or a command, with the value held in the lambda's captured variable rather than on
 * the model.
 */
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace pelsaZo.Framework.Dynamic.Models
{
    public static class DynamicModelExtensions
    {
        public static void AddTableProperty(this IDynamicModel model, string tableName, TableRow row)
        {
            var tableModel = new DynamicModel();
            // With a null row nothing is added, not even the table property.
            if (row != null)
            {
                row.PropertyNames.ForEach(p =>
                {
                    // Only names the row reports as in its type get a property; each one reads and
                    // writes row[p] directly and takes its validation message from
                    // row.DataErrorSupport[p].
                    if (row.IsPropertyInType(p))
                        tableModel.Property(p, row.Type(p), () => row[p], v => row[p] = v, () => row.DataErrorSupport[p]);
                });

                // The outer property returns the nested model; setting it only rebinds the
                // captured tableModel variable.
                model.Property(tableName, () => tableModel, s => tableModel = s);
            }
        }

        public static void AddLookupsProperty(this IDynamicModel model, string lookupName, ObservableCollection<object> lookup)
        {
            // The collection lives in the captured lookup parameter; a set replaces it there and
            // the getter returns the new one, and GetValue must name ObservableCollection<object>
            // exactly.
            model.Property(lookupName, () => lookup, s => lookup = s);
        }

        public static void AddCommandProperty(this IDynamicModel model, string commandName, ICommand command)
        {
            model.Property(commandName, () => command, s => command = s);
        }

        public static void AddLookupsProperty(this IDynamicModel model, string lookupName, ObservableCollection<MultiSelectionTable> lookup)
        {
            model.Property(lookupName, () => lookup, s => lookup = s);
        }

        /// <summary>
        /// Validate is set before the definition is added to the model, because AddProperty
        /// registers it as the property's rule; Getter and Setter are assigned afterwards.
        /// </summary>
        private static IPropertyDefinition BuildProperty(IDynamicModel model, string propertyName, Type propertyType, Func<string> validatePropertyCallback)
        {
            var property = new DelegatePropertyDescriptor(propertyName, model, propertyType) { Validate = validatePropertyCallback };
            model.AddProperty(property);
            return property;
        }

        public static IPropertyDefinition Property(this IDynamicModel model, string propertyName, Type propertyType, Func<object> getter, Action<object> setter)
        {
            return model.Property(propertyName, propertyType, getter, setter, null);
        }
        public static IPropertyDefinition Property(this IDynamicModel model, string propertyName, Type propertyType, Func<object> getPropertyCallback, Action<object> setPropertyCallback, Func<string> validatePropertyCallback)
        {
            var property = BuildProperty(model, propertyName, propertyType, validatePropertyCallback);
            // x is the model instance passed by the caller and is ignored, since the callback
            // already closes over its data.
            property.Getter = x => getPropertyCallback();
            // A null setter callback leaves Setter null, so the property is read-only.
            property.Setter = (setPropertyCallback != null) ? (x, y) => setPropertyCallback(y) : (Action<object, object>)null;
            return property;
        }

        /// <summary>
        /// A read-only property: it has no setter.
        /// </summary>
        public static IPropertyDefinition Property<TProperty>(this IDynamicModel model, string propertyName, Func<TProperty> getPropertyCallback)
        {
            return model.Property(propertyName, getPropertyCallback, null, null);
        }

        public static IPropertyDefinition Property<TProperty>(this IDynamicModel model, string propertyName, Func<TProperty> getPropertyCallback, Action<TProperty> setPropertyCallback)
        {
            return model.Property(propertyName, getPropertyCallback, setPropertyCallback, null);
        }
        public static IPropertyDefinition Property<TProperty>(this IDynamicModel model, string propertyName, Func<TProperty> getPropertyCallback, Action<TProperty> setPropertyCallback, Func<string> validatePropertyCallback)
        {
            var property = BuildProperty(model, propertyName, typeof(TProperty), validatePropertyCallback);
            property.Getter = (x) => getPropertyCallback();
            // The value is cast to TProperty, so writing a value of another type throws
            // InvalidCastException.
            property.Setter = (setPropertyCallback != null) ? (x, y) => setPropertyCallback((TProperty)y) : (Action<object, object>)null;
            return property;
        }
    }
}
