using System;
using pelsaZo.Common.Logger;

namespace pelsaZo.Framework.Diagnotics
{
    /// <summary>
    /// Writes an exception that is handled where it happens, with its inner exceptions, to the
    /// error log.
    /// </summary>
    public static class ErrorHandler
    {
        public static void TraceException(Exception exception)
        {
            LogManager.GetLogger(LogType.Error).Error(exception.Message, exception);
        }
    }
}
