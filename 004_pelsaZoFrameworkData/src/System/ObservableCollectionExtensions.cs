using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System
{
    /// <summary>
    /// Adds several items to an ObservableCollection.
    /// </summary>
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Adds the items while holding the collection's lock, so that two threads filling the same
        /// collection do not interleave.
        /// </summary>
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            lock (collection)
            {
                collection.AddRangeWithoutLock(items);
            }
        }

        public static void AddRangeWithoutLock<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            if (items == null)
                return;
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// Adds the items to any Collection, e.g. the page list that several page groups fill.
        /// </summary>
        public static void AddRange<T>(this Collection<T> collection, IEnumerable<T> items)
        {
            if (items == null)
                return;
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
