/*
 * Exception type whose only constructor takes both a message and the wrapped inner exception.
 */
using System;

namespace pelsaZo.Synchronization.Exceptions
{
    public class LocalTableException : Exception
    {
        public LocalTableException(string message, Exception innerException) : base(message, innerException) { }
    }
}
