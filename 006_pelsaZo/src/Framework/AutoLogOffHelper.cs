using System;
using System.Windows.Threading;

namespace pelsaZo.Framework
{
    /// <summary>
    /// The idle timer of the program: when no window has seen input for LogOffTime minutes,
    /// MakeAutoLogOffEvent is raised once. Input in any window restarts the timer; the admin
    /// screen restarts it when the interval changes.
    /// </summary>
    public static class AutoLogOffHelper
    {
        public delegate void MakeAutoLogOff();

        private static DispatcherTimer timer;

        /// <summary>
        /// Raised on the UI thread when the idle time has run out.
        /// </summary>
        public static event MakeAutoLogOff MakeAutoLogOffEvent;

        /// <summary>
        /// Minutes without input before MakeAutoLogOffEvent is raised.
        /// </summary>
        public static int LogOffTime { get; set; }

        /// <summary>
        /// Starts (or restarts) the idle timer with the current LogOffTime.
        /// </summary>
        public static void StartAutoLogOffOption()
        {
            if (timer == null)
            {
                timer = new DispatcherTimer();
                timer.Tick += OnTimerTick;
            }

            ResetLogOffTimer();
        }

        /// <summary>
        /// Counts the idle time from now. Before StartAutoLogOffOption nothing is timed.
        /// </summary>
        public static void ResetLogOffTimer()
        {
            if (timer == null)
            {
                return;
            }

            timer.Stop();
            timer.Interval = TimeSpan.FromMinutes(LogOffTime);
            timer.Start();
        }

        /// <summary>
        /// LogOffTime was changed: the idle time is counted again with the new interval.
        /// </summary>
        public static void ResetLogOffTimerForNewInterval()
        {
            ResetLogOffTimer();
        }

        private static void OnTimerTick(object sender, EventArgs e)
        {
            timer.Stop();
            var handler = MakeAutoLogOffEvent;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
