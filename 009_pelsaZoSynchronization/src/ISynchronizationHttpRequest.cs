/*
 * HTTP layer offering a blocking GET, an async GET and a blocking POST of an object body, each
 * yielding HttpResponseMessage.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace pelsaZo.Synchronization
{
    public interface ISynchronizationHttpRequest
    {
        HttpResponseMessage GetHttpResponse(string requestUrl);

        Task<HttpResponseMessage> GetAsync(string url);
        HttpResponseMessage PostHttpRequest(string url, object httpContent);
    }
}
