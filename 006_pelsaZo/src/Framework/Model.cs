/*
 * Base class for observable models: property change subscribers are held through a WeakEvent so
 * the model does not keep them alive, and IDataErrorInfo queries are answered by a replaceable
 * DataErrorSupport.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using pelsaZo.Properties;

namespace pelsaZo.Framework
{
    public abstract class Model : INotifyPropertyChanged, IDataErrorInfo
    {
        private DataErrorSupport dataErrorSupport = new DataErrorSupport();
        private WeakEvent<PropertyChangedEventHandler, PropertyChangedEventArgs> propertyChanged = new WeakEvent<PropertyChangedEventHandler, PropertyChangedEventArgs>();

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChanged.Add(value); }
            remove { propertyChanged.Remove(value); }
        }

        public DataErrorSupport DataErrorSupport
        {
            get { return dataErrorSupport; }
            // Assigning a new DataErrorSupport replaces every rule the IDataErrorInfo members
            // below consult.
            set { dataErrorSupport = value; }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            // WeakEvent.Raise first drops collected subscribers; if a handler throws, the
            // exception is logged rather than rethrown and the remaining handlers do not run.
            propertyChanged.Raise(
            this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises PropertyChanged for the property the expression names, e.g. () => IsVisible.
        /// </summary>
        protected void RaisePropertyChanged<T>(System.Linq.Expressions.Expression<Func<T>> property)
        {
            // The cast requires the lambda body to be a plain member access; any other body fails
            // with InvalidCastException.
            RaisePropertyChanged(((System.Linq.Expressions.MemberExpression)property.Body).Member.Name);
        }

        /// <summary>
        /// Calls are compiled only where a symbol named Debug is defined; the TypeDescriptor lookup
        /// yields null for a name that is not a property of this instance.
        /// </summary>
        [Conditional("Debug")]
        private void ValidatePropertyName(string propertyName)
        {
            var isValid =
            TypeDescriptor.GetProperties(this)[propertyName] != null;

            if (!isValid)
            {
                throw new InvalidOperationException(
                string.Format(Resources.InvalidPropertyExceptionMessage,
                propertyName));
            }
        }

        protected Model()
        {
        }

        string System.ComponentModel.IDataErrorInfo.Error
        {
            get
            {
                return dataErrorSupport.Error;
            }
        }

        string System.ComponentModel.IDataErrorInfo.this[string columnName]
        {
            get
            {
                return dataErrorSupport[columnName];
            }
        }
    }
}
