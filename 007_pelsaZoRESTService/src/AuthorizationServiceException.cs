using System;

namespace pelsaZo.RESTService
{
    /// <summary>
    /// Authorization service exception
    /// </summary>
    public class AuthorizationServiceException : Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">Message</param>
        public AuthorizationServiceException(string message)
                                           : base(message)
        {
        }
    }
}
