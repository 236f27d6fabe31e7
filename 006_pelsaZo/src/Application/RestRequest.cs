/*
 * Holds the settable request settings that RestClient reads when it builds and sends a request in
 * MakeRequest.
 */
namespace pelsaZo.Application
{
    public class RestRequest : IRestRequest
    {
        public string EndPoint { get; set; }
        public HttpVerb Method { get; set; }
        public string ContentType { get; set; }
        public string PostData { get; set; }
        public string HeaderType { get; set; }
        public string HeaderValue { get; set; }
    }
}
