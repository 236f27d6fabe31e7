/*
 * Exception carrying only a message for failed synchronization HTTP requests.
 */
using System;

namespace pelsaZo.Synchronization.Exceptions
{
    public class SynchronizationHttpRequestException : Exception
    {
        public SynchronizationHttpRequestException(String message) : base(message) { }
    }
}
