using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using pelsaZo.Common.Logger;

namespace pelsaZo.Framework
{
    /// <summary>
    /// Shorthand for events that use EventHandler&lt;TEventArgs&gt;.
    /// </summary>
    public class WeakEvent<TEventArgs> :
    WeakEvent<EventHandler<TEventArgs>, TEventArgs> where TEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Each subscriber is stored as a weak reference to its target plus its method, so subscribing
    /// does not keep the subscriber alive; only a lambda's closure object is held strongly.
    /// </summary>
    public class WeakEvent<TEventHandler, TEventArgs> where TEventArgs : EventArgs
    {
        private List<EventEntry> entries = new List<EventEntry>();

        public void Add(TEventHandler value)
        {
            // The as cast assumes TEventHandler is a delegate type.
            Delegate del = value as Delegate;
            entries.Add(new EventEntry(del.Target, del.Method));
        }

        public void Remove(TEventHandler value)
        {
            Delegate del = value as Delegate;

            this.RemoveDeadEntries();

            // A match needs the same method and target. SingleOrDefault throws if that same
            // handler was added twice.
            EventEntry entry = entries.Where(
            e => e.Method == del.Method &&
            e.Reference.Target == del.Target).SingleOrDefault();

            if (entry != null)
            {
                entries.Remove(entry);
            }
        }

        public void RemoveDeadEntries()
        {
            EventEntry[] deadEntries = entries.Where(
            e => !e.Reference.IsAlive).ToArray();

            Array.ForEach(deadEntries, e => entries.Remove(e));
        }

        public void Raise(object sender, TEventArgs args)
        {
            try
            {
                // Dead entries are pruned first, so collected subscribers are not invoked.
                this.RemoveDeadEntries();

                entries.ToList().ForEach(e =>
                {
                    e.Method.Invoke(e.Reference.Target, new object[] { sender, args });
                });
            }
            catch (Exception e)
            {
                // A handler that throws stops the remaining handlers. The exception is logged and
                // not rethrown.
                LogManager.GetLogger(LogType.FileOnly).Error("Error raising event "+ sender?.ToString(), e);
            }
        }
    }

    internal class EventEntry
    {
        public MethodInfo Method { get; private set; }

        /// <summary>
        /// Weak, so this entry alone does not keep the subscriber alive.
        /// </summary>
        public WeakReference Reference { get; private set; }

        private readonly object closure;

        public EventEntry(object sender, MethodInfo method)
        {
            this.Reference = new WeakReference(sender);
            this.Method = method;
            // A lambda's closure object is reachable only through its delegate, so it is held
            // strongly; held weakly, it would be collected while its subscription is still wanted.
            this.closure = sender != null && sender.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false) ? sender : null;
        }
    }
}
