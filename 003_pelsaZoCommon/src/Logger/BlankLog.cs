/*
 * A log4net ILog that drops everything. The five level flags report false, Logger returns null,
 * and every Debug, Info, Warn, Error and Fatal overload returns without touching its message,
 * exception or format arguments. Code that checks a flag before logging skips building the
 * message. Code that calls the methods directly runs but produces no output.
 */
using log4net;
using log4net.Core;
using System;

namespace pelsaZo.Common.Logger
{
    /// <summary>
    /// The logger handed out by <see cref="LogManager.GetLogger"/> for a type
    /// that has not been added: it accepts every call and writes nothing.
    /// </summary>
    public class BlankLog : ILog
    {
        /// <summary>
        /// Null rather than an ILogger, so any code that reads Logger from this instance must check
        /// for null before using it.
        /// </summary>
        public ILogger Logger { get { return null; } }

        /// <summary>
        /// All five flags are false, so a guard such as if (log.IsDebugEnabled) never evaluates the
        /// message behind it.
        /// </summary>
        public bool IsDebugEnabled { get { return false; } }
        public bool IsInfoEnabled { get { return false; } }
        public bool IsWarnEnabled { get { return false; } }
        public bool IsErrorEnabled { get { return false; } }
        public bool IsFatalEnabled { get { return false; } }

        public void Debug(object message) { }
        public void Debug(object message, Exception exception) { }
        /// <summary>
        /// The format string is never applied, so a malformed format or a mismatched argument count
        /// raises nothing here.
        /// </summary>
        public void DebugFormat(string format, params object[] args) { }
        public void DebugFormat(string format, object arg0) { }
        public void DebugFormat(string format, object arg0, object arg1) { }
        public void DebugFormat(string format, object arg0, object arg1, object arg2) { }
        public void DebugFormat(IFormatProvider provider, string format, params object[] args) { }

        public void Info(object message) { }
        public void Info(object message, Exception exception) { }
        public void InfoFormat(string format, params object[] args) { }
        public void InfoFormat(string format, object arg0) { }
        public void InfoFormat(string format, object arg0, object arg1) { }
        public void InfoFormat(string format, object arg0, object arg1, object arg2) { }
        public void InfoFormat(IFormatProvider provider, string format, params object[] args) { }

        /// <summary>
        /// Warnings are discarded like every other level; an exception passed with a message is
        /// ignored as well.
        /// </summary>
        public void Warn(object message) { }
        public void Warn(object message, Exception exception) { }
        public void WarnFormat(string format, params object[] args) { }
        public void WarnFormat(string format, object arg0) { }
        public void WarnFormat(string format, object arg0, object arg1) { }
        public void WarnFormat(string format, object arg0, object arg1, object arg2) { }
        public void WarnFormat(IFormatProvider provider, string format, params object[] args) { }

        public void Error(object message) { }
        public void Error(object message, Exception exception) { }
        public void ErrorFormat(string format, params object[] args) { }
        public void ErrorFormat(string format, object arg0) { }
        public void ErrorFormat(string format, object arg0, object arg1) { }
        public void ErrorFormat(string format, object arg0, object arg1, object arg2) { }
        public void ErrorFormat(IFormatProvider provider, string format, params object[] args) { }

        /// <summary>
        /// Even Fatal writes nothing, so no level of this logger ever leaves a trace.
        /// </summary>
        public void Fatal(object message) { }
        public void Fatal(object message, Exception exception) { }
        public void FatalFormat(string format, params object[] args) { }
        public void FatalFormat(string format, object arg0) { }
        public void FatalFormat(string format, object arg0, object arg1) { }
        public void FatalFormat(string format, object arg0, object arg1, object arg2) { }
        public void FatalFormat(IFormatProvider provider, string format, params object[] args) { }
    }
}
