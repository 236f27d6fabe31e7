/*
 * Declares a gateway exception type that carries a message and, optionally, the exception that
 * caused it.
 */
namespace pelsaZo.emsWebApi.gateway {
    public class WebApiException : System.Exception
    {
        #region constructor
        public WebApiException(string message) : base(message) { }
        /// <summary>
        /// Passing the cause to the base keeps it available as InnerException for callers.
        /// </summary>
        public WebApiException(string message, System.Exception exception) : base(message, exception) { }
        #endregion
    }
}
