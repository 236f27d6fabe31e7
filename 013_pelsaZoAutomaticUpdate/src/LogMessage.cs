/*
 * Declares a delegate with the controller's Log signature; the exception argument is optional.
 */
using System;

namespace pelsaZo.AutomaticUpdate
{
    public delegate void LogMessage(string level, string message, Exception ex = null);
}
