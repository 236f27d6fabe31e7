using System.Net;

namespace pelsaZo.Application
{
    /// <summary>
    /// Creates the web requests.
    /// </summary>
    public interface IHttpWebRequestFactory
    {
        /// <summary>
        /// To create a web request for the given uri.
        /// </summary>
        /// <param name="uri">request uri</param>
        HttpWebRequest Create(string uri);
    }
}
