/*
 * Exception type raised either with a message alone or with a message plus the exception that
 * caused it.
 */
using System;

namespace pelsaZo.Synchronization.Exceptions
{
    public class PreSaveProcessingException : Exception
    {
        public PreSaveProcessingException(string message) : base(message) { }
        public PreSaveProcessingException(string message, Exception innerException) : base(message, innerException) { }
    }
}
