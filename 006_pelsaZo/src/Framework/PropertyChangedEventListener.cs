/*
 * Adapts a property-changed handler to WPF's weak event listener interface, so ViewModel can
 * register it with PropertyChangedEventManager and find it again by its Source and Handler pair
 * when removing.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace pelsaZo.Framework
{
    internal class PropertyChangedEventListener : IWeakEventListener
    {
        private readonly INotifyPropertyChanged source;
        private readonly PropertyChangedEventHandler handler;

        /// <summary>
        /// A null source or handler throws ArgumentNullException.
        /// </summary>
        public PropertyChangedEventListener(INotifyPropertyChanged source, PropertyChangedEventHandler handler)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }

            this.source = source;
            this.handler = handler;
        }

        public INotifyPropertyChanged Source
        {
            get
            {
                return this.source;
            }
        }

        public PropertyChangedEventHandler Handler
        {
            get
            {
                return this.handler;
            }
        }

        /// <summary>
        /// The manager passes plain EventArgs, cast back here; returning true tells it the event
        /// was handled.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            this.handler(sender, (PropertyChangedEventArgs)e);
            return true;
        }
    }
}
