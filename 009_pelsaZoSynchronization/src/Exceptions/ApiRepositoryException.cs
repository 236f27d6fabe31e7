/*
 * Exception type with two constructors: message only, or message plus wrapped cause, both
 * forwarded unchanged to the base Exception.
 */
using System;

namespace pelsaZo.Synchronization.Exceptions
{
    public class ApiRepositoryException : Exception
    {
        public ApiRepositoryException(string message) : base(message) { }
        public ApiRepositoryException(string message, Exception innerException) : base(message, innerException) { }
    }
}
