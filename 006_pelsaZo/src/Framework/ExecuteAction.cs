using System;
using System.Windows.Threading;

namespace pelsaZo.Framework
{
    /// <summary>
    /// Execute Action Class
    /// </summary>
    public static class ExecuteAction
    {
        /// <summary>
        /// UI Dispatcher element
        /// </summary>
        public static Dispatcher UIDispatcher { get; private set; }

        /// <summary>
        /// Initialize application 
        /// </summary>
        public static void Initialize()
        {
            // This captures the dispatcher of whichever thread calls it. It must run on the UI
            // thread before any OnUIThread call.
            UIDispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Execute method in UI Thread
        /// </summary>
        /// <param name="action"></param>
        /// <param name="isSynchronized"></param>
        public static void OnUIThread(Action action, bool isSynchronized)
        {
            // On the UI thread the action runs inline, whatever isSynchronized says.
            if (UIDispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                // Once the dispatcher has begun shutting down, the action is dropped without
                // notice.
                if (!UIDispatcher.HasShutdownStarted)
                {
                    if (isSynchronized)
                    {
                        // Invoke blocks the caller until the action completes. BeginInvoke queues
                        // the action and returns at once.
                        UIDispatcher.Invoke(action);
                    }
                    else
                    {
                        UIDispatcher.BeginInvoke(action);
                    }
                }
            }

        }



    }
}
