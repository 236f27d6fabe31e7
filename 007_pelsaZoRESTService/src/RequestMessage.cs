using System;
using System.Net.Http;

namespace pelsaZo.RESTService
{
    /// <summary>
    /// Represents an HTTP request message.
    /// </summary>
    public class RequestMessage
    {
        /// <summary>
        /// Http method to use
        /// </summary>
        public HttpMethod Method { get; set; }
        /// <summary>
        /// URI path and query parameters
        /// </summary>
        public Uri Uri { get; set; }
        /// <summary>
        /// Passes the base64 encoding of the provided clear text 
        /// user name and password
        /// </summary>
        public string BasicAuthentication { get; set; }
        /// <summary>
        /// Http client request content
        /// </summary>
        public object RequestBody { get; set; }
        /// <summary>
        /// Http client request timeout in Seconds
        /// </summary>
        public int RequestTimeoutInSeconds { get; set; }
    }
}
