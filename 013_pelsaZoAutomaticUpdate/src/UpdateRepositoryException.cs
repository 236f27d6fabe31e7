using System;

namespace pelsaZo.AutomaticUpdate
{
    /// <summary>
    /// Thrown when an exception has occurred while accessing a Repository.
    /// </summary>
    public class UpdateRepositoryException : Exception
    {
        /// <summary>
        /// Instantiated an UpdateRepositoryException.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public UpdateRepositoryException(string message,Exception innerException) : base(message, innerException)
        {
        }
    }
}
