/*
 * Defines an exception type that carries a message and, optionally, the exception that caused it.
 */
using System;

namespace pelsaZo.BillingCmsLevel
{
    public class BillingCmsLevelException : Exception
    {
        public BillingCmsLevelException(string message) : base(message) { }
        /// <summary>
        /// The cause is passed to the base Exception, which exposes it as InnerException.
        /// </summary>
        public BillingCmsLevelException(string message, Exception innerException) : base(message, innerException) { }
    }
}
