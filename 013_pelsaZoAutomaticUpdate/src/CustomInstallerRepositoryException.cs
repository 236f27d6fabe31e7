using System;

namespace pelsaZo.AutomaticUpdate
{
    /// <summary>
    /// Thrown when an exception has occurred performing a custom action.
    /// </summary>
    public class CustomInstallerRepositoryException : Exception
    {
        /// <summary>
        /// Initializes the custom action exception.
        /// </summary>
        /// <param name="message"></param>
        public CustomInstallerRepositoryException(string message) : base(message)
        {
        }
    }
}
