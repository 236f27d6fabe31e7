/*
 * Adapts a collection-changed handler to WPF's weak event listener interface, so ViewModel can
 * subscribe through CollectionChangedEventManager and later find the listener again by its Source
 * and Handler pair.
 */
using System;
using System.Collections.Specialized;
using System.Windows;

namespace pelsaZo.Framework
{
    internal class CollectionChangedEventListener : IWeakEventListener
    {
        private readonly INotifyCollectionChanged source;
        private readonly NotifyCollectionChangedEventHandler handler;

        /// <summary>
        /// Both arguments are required; a null source or handler throws ArgumentNullException
        /// before any field is set.
        /// </summary>
        public CollectionChangedEventListener(INotifyCollectionChanged source, NotifyCollectionChangedEventHandler handler)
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

        public INotifyCollectionChanged Source
        {
            get
            {
                return this.source;
            }
        }

        public NotifyCollectionChangedEventHandler Handler
        {
            get
            {
                return this.handler;
            }
        }

        /// <summary>
        /// The manager delivers plain EventArgs, so they are cast back here; returning true reports
        /// the event as handled.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            this.handler(sender, (NotifyCollectionChangedEventArgs)e);
            return true;
        }
    }
}
