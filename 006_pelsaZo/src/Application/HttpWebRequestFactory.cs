/*
 * Creates an HttpWebRequest for a URI through WebRequest.Create, behind the IHttpWebRequestFactory
 * interface.
 */
using System.Net;

namespace pelsaZo.Application
{
    public class HttpWebRequestFactory : IHttpWebRequestFactory
    {
        public HttpWebRequest Create(string uri)
        {
            return (HttpWebRequest)WebRequest.Create(uri);
        }
    }
}
