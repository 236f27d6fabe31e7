using pelsaZo.Common.Logger;
using System;
using System.Diagnostics;

namespace pelsaZo.Framework
{
    /// <summary>
    /// Marks a block of work in the debug log: its name when it starts, and the time it took when
    /// it is disposed at the end of the using block.
    /// </summary>
    public sealed class Tracer : IDisposable
    {
        private readonly string name;
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public Tracer(string name)
        {
            this.name = name;
            LogManager.GetLogger(LogType.Debug).Debug("Start " + name);
        }

        public void Dispose()
        {
            stopwatch.Stop();
            LogManager.GetLogger(LogType.Debug).Debug("End " + name + " (" + stopwatch.ElapsedMilliseconds + " ms)");
        }
    }
}
