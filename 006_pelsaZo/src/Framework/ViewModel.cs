/*
 * Adds weak event subscriptions to Model: a view model can listen to property and collection
 * changes of other objects through WPF's weak event managers without those sources keeping it
 * alive. Each subscription is wrapped in a listener object that is also stored in a list here,
 * because the managers hold listeners only weakly and an unreferenced listener would be collected
 * and stop receiving events. Removal finds the stored listener by source and handler, so the same
 * pair used when adding must be passed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;

namespace pelsaZo.Framework
{
    /// <summary>
    /// ViewModel Class containing Close method 
    /// </summary>
    public abstract class ViewModel : Model
    {
        private readonly List<PropertyChangedEventListener> propertyChangedListeners = new List<PropertyChangedEventListener>();
        private readonly List<CollectionChangedEventListener> collectionChangedListeners = new List<CollectionChangedEventListener>();

        /// <summary>
        /// On Close Action
        /// </summary>
        public Action OnClosed;

        /// <summary>
        /// ViewModel Constructor 
        /// </summary>
        protected ViewModel()
        {
            // The lambda binds to the Close declared in this class, even in derived classes that
            // declare their own Close; OnClosed is a public field, so callers may replace or clear
            // it.
            this.OnClosed = () => this.Close();
        }

        #region Weak Event handler methods

        /// <summary>
        /// AddWeakEventListener
        /// </summary>
        /// <param name="source"></param>
        /// <param name="handler"></param>
        protected void AddWeakEventListener(INotifyPropertyChanged source, PropertyChangedEventHandler handler)
        {
            // An empty property name makes PropertyChangedEventManager deliver changes of every
            // property of the source.
            this.AddWeakEventListener(source, handler, string.Empty);
        }

        /// <summary>
        /// AddWeakEventListener
        /// </summary>
        /// <param name="source"></param>
        /// <param name="handler"></param>
        /// <param name="propertyName"></param>
        protected void AddWeakEventListener(INotifyPropertyChanged source, PropertyChangedEventHandler handler, string propertyName)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }

            // A new listener is created on each call, so adding the same pair twice delivers each
            // event twice until both are removed.
            var listener = new PropertyChangedEventListener(source, handler);

            this.propertyChangedListeners.Add(listener);

            PropertyChangedEventManager.AddListener(source, listener, propertyName);
        }

        /// <summary>
        /// RemoveWeakEventListener
        /// </summary>
        /// <param name="source"></param>
        /// <param name="handler"></param>
        protected void RemoveWeakEventListener(INotifyPropertyChanged source, PropertyChangedEventHandler handler)
        {
            RemoveWeakEventListener(source, handler, string.Empty);
        }

        /// <summary>
        /// RemoveWeakEventListener
        /// </summary>
        /// <param name="source"></param>
        /// <param name="handler"></param>
        /// <param name="propertyName"></param>
        protected void RemoveWeakEventListener(
        INotifyPropertyChanged source, PropertyChangedEventHandler handler, string propertyName)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }

            // LastOrDefault picks the most recently added matching listener; one call removes one
            // subscription, and an unknown pair is ignored without error.
            var listener = this.propertyChangedListeners.LastOrDefault(
            l => l.Source == source && l.Handler == handler);
            if (listener != null)
            {
                this.propertyChangedListeners.Remove(listener);

                // The manager keeps listeners per property name, so removal uses the name given
                // when adding.
                PropertyChangedEventManager.RemoveListener(source, listener, propertyName);
            }
        }

        /// <summary>
        /// AddWeakEventListener
        /// </summary>
        /// <param name="source"></param>
        /// <param name="handler"></param>
        protected void AddWeakEventListener(INotifyCollectionChanged source, NotifyCollectionChangedEventHandler handler)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }

            var listener = new CollectionChangedEventListener(source, handler);

            this.collectionChangedListeners.Add(listener);

            CollectionChangedEventManager.AddListener(source, listener);
        }

        /// <summary>
        /// RemoveWeakEventListener
        /// </summary>
        /// <param name="source"></param>
        /// <param name="handler"></param>
        protected void RemoveWeakEventListener(INotifyCollectionChanged source, NotifyCollectionChangedEventHandler handler)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }

            // Same lookup as for property listeners: the latest matching pair is removed from both
            // the list and CollectionChangedEventManager.
            var listener = this.collectionChangedListeners.LastOrDefault(
            l => l.Source == source && l.Handler == handler);
            if (listener != null)
            {
                this.collectionChangedListeners.Remove(listener);

                CollectionChangedEventManager.RemoveListener(source, listener);
            }
        }
        #endregion

        /// <summary>
        /// Close ViewModel
        /// </summary>
        public void Close()
        {
            // Only the collection listener list is cleared; once unreferenced, those listeners can
            // be collected and stop receiving events, while property listeners stay registered.
            if (this.collectionChangedListeners != null)
                this.collectionChangedListeners.Clear();
        }
    }
}
