using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using log4net;
using pelsaZo.Common.Logger;
using System.Net.Http.Headers;
using System.Threading;
using System.Configuration;

namespace pelsaZo.RESTService
{
    /// <summary>
    /// Provides HTTP client functionality to send HTTP request messages and receive responses.
    /// </summary>
    public class SendHttpRequest : ISendHttpRequest
    {
        static readonly ILog Log = pelsaZo.Common.Logger.LogManager.GetLogger(LogType.RestService);

        private static HttpClient _httpClient;

        /// <summary>
        /// Constructor
        /// </summary>
        public SendHttpRequest()
        {
            // Each construction replaces the one static client that every instance shares, so the
            // timeout read here applies to all instances.
            _httpClient = new HttpClient();
            // The timeout is applied only when the setting parses to a positive integer. If it is
            // missing, zero, negative or not a number, the client keeps the HttpClient default of
            // 100 seconds.
            var timeout = 0;
            if (int.TryParse(ConfigurationManager.AppSettings.Get("HttpClientTimeoutInSeconds"), out timeout) && timeout > 0)
            {
                _httpClient.Timeout = TimeSpan.FromSeconds(timeout);
            }
        }

        #region ISendHttpRequest Members
        /// <summary>
        /// Send Get request through Http client
        /// </summary>
        /// <param name="path">uri path</param>
        /// <typeparam name="T">Content object</typeparam>
        /// <returns>Response content</returns>
        public T SendGetRequest<T>(Uri path)
        {
            Log.Debug("Sending HTTP GET request to " + path.AbsoluteUri);
            var response = HttpGetResponse(path);
            Log.Debug($"Response from {path.AbsolutePath}: {response}");

            // Only 200 counts as success. Any other status, including 201 or 204, is logged and
            // thrown with the response attached.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                Log.Error($"Error sending request to {path.AbsolutePath}. Status Code: {response.StatusCode}. Message: {response.ReasonPhrase}");
                throw new HttpResponseException(response);
            }

            // Blocking on Result means a failed read arrives wrapped in an AggregateException. An
            // empty body deserializes to the default of T.
            return JsonConvert.DeserializeObject<T>(GetJsonResponseMessage(response).Result);
        }

        /// <summary>
        /// Send Post request through Http client
        /// </summary>
        /// <param name="path">uri path</param>
        /// <param name="httpContent">http content</param>
        /// <typeparam name="T">Content object</typeparam>
        /// <returns>Response content</returns>
        public T SendPostRequest<T>(Uri path, object httpContent)
        {
            Log.Debug("Sending HTTP POST request to " + path.AbsoluteUri);
            var response = HttpPostResponse(path, httpContent);
            Log.Debug($"Response from {path.AbsolutePath}: {response}");

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Log.Error($"Error sending request to {path.AbsolutePath}. Status Code: {response.StatusCode}. Message: {response.ReasonPhrase}");
                throw new HttpResponseException(response);
            }

            return JsonConvert.DeserializeObject<T>(GetJsonResponseMessage(response).Result);
        }

        /// <summary>
        /// Send put request through Http client
        /// </summary>
        /// <param name="path">uri path</param>
        /// <param name="httpContent">http content</param>
        /// <typeparam name="T">Content object</typeparam>
        /// <returns>Response content</returns>
        public T SendPutRequest<T>(Uri path, object httpContent)
        {
            Log.Debug("Sending HTTP Put request to " + path.AbsoluteUri);
            var response = HttpPutResponse(path, httpContent);
            Log.Debug($"Response from {path.AbsolutePath}: {response}");

            if (response.StatusCode != HttpStatusCode.OK)
            {
                Log.Error($"Error sending request to {path.AbsolutePath}. Status Code: {response.StatusCode}. Message: {response.ReasonPhrase}");
                throw new HttpResponseException(response);
            }

            return JsonConvert.DeserializeObject<T>(GetJsonResponseMessage(response).Result);
        }

        private static HttpResponseMessage HttpGetResponse(Uri path)
        {
            // Check arguments
            if (string.IsNullOrEmpty(path.AbsoluteUri))
            {
                throw new ArgumentException("Request URL cannot be null or empty.");
            }

            // The JSON Accept value is added to this request alone, not to the shared client's
            // default headers.
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, path.AbsoluteUri);
            requestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            try
            {
                var responseTask = _httpClient.SendAsync(requestMessage);
                responseTask.Wait();
                responseTask.Dispose();
                return responseTask.Result;
            }
            catch (AggregateException aggregateException)
            {
                // This rethrows the first inner exception instead of the AggregateException
                // wrapper.
                throw HandleAggragateException(aggregateException, path.AbsoluteUri);
            }
            catch (Exception ex)
            {
                Log.Error("Failed to send a HTTP GET request. ex: " + ex.Message + ".", ex);
                throw new Exception("Failed to send a HTTP GET request. ex: " + ex.Message + ".");
            }
        }

        private static HttpResponseMessage HttpPostResponse(Uri path, object httpContent)
        {
            // Check arguments
            if (string.IsNullOrEmpty(path.AbsolutePath))
            {
                throw new ArgumentException("Request URL cannot be null or empty.");
            }

            var requestMessage = new HttpRequestMessage(HttpMethod.Post, path.AbsoluteUri);
            requestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // A JObject is sent as its own JSON text. Any other object is serialized by Json.NET,
            // so a null body is sent as the literal null.
            var jsonContent = httpContent as JObject;
            var stringContent = new StringContent(jsonContent != null ? httpContent.ToString() : JsonConvert.SerializeObject(httpContent), Encoding.UTF8, "application/json");
            requestMessage.Content = stringContent;
            try
            {
                var responseTask = _httpClient.SendAsync(requestMessage);
                responseTask.Wait();
                responseTask.Dispose();
                return responseTask.Result;
            }
            catch (Exception ex)
            {
                Log.Error("Failed to send a HTTP POST request. ex: " + ex.Message + ".", ex);
                throw new Exception("Failed to send a HTTP POST request. ex: " + ex.Message + ".");
            }
        }

        private static HttpResponseMessage HttpPutResponse(Uri path, object httpContent)
        {
            // Check arguments
            if (string.IsNullOrEmpty(path.AbsolutePath))
            {
                throw new ArgumentException("Request URL cannot be null or empty.");
            }

            var requestMessage = new HttpRequestMessage(HttpMethod.Put, path.AbsoluteUri);
            requestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // A JObject is sent as its own JSON text. Any other object is serialized by Json.NET,
            // so a null body is sent as the literal null.
            var jsonContent = httpContent as JObject;
            var stringContent = new StringContent(jsonContent != null ? httpContent.ToString() : JsonConvert.SerializeObject(httpContent), Encoding.UTF8, "application/json");
            requestMessage.Content = stringContent;
            try
            {
                var responseTask = _httpClient.SendAsync(requestMessage);
                responseTask.Wait();
                responseTask.Dispose();
                return responseTask.Result;
            }
            catch (Exception ex)
            {
                Log.Error("Failed to send a HTTP Put request. ex: " + ex.Message + ".", ex);
                throw new Exception("Failed to send a HTTP Put request. ex: " + ex.Message + ".");
            }
        }

        /// <summary>
        /// This logs the failing response before rethrowing the original exception unchanged.
        /// </summary>
        private static async Task<string> GetJsonResponseMessage(HttpResponseMessage responseMessage)
        {
            try
            {
                return await responseMessage.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                Log.Error($"Error converting HTTPResponse to JSON. {responseMessage}", ex);
                throw;
            }
        }
        #endregion
        #region HttpResponse

        /// <summary>
        /// Sends a GET request message
        /// </summary>
        /// <param name="uri">The URI that the request is being sent to and the method that will create the request. The URI should contain all the query string variables.</param>
        /// <param name="basicAuthentication">HTTP header used to provide authentication information (optional)</param>
        /// <param name="requestTimeoutInSeconds">The amount of time to wait for a response before throwing an exception</param>
        /// <returns></returns>
        public T SendGet<T>(Uri uri, string basicAuthentication, int requestTimeoutInSeconds)
        {
            if (uri == null) { throw new ArgumentNullException("uri"); }

            var request = new RequestMessage()
            {
                Uri = uri,
                BasicAuthentication = basicAuthentication,
                Method = HttpMethod.Get,
                RequestTimeoutInSeconds = requestTimeoutInSeconds
            };

            var response = HttpSend(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new HttpResponseException(response);
            }

            // Only 200 is accepted, and a 408 built by HttpSend on timeout also ends up here as an
            // HttpResponseException.
            return JsonConvert.DeserializeObject<T>(GetJsonResponseMessage(response).Result);
        }

        /// <summary>
        /// Sends a POST request message
        /// </summary>
        /// <param name="uri">The URI that the request is being sent to and the method that will create the request. The URI should contain all the query string variables.</param>
        /// <param name="basicAuthentication">HTTP header used to provide authentication information (optional)</param>
        /// <param name="requestBody">The HTTP request body</param>
        /// <param name="requestTimeoutInSeconds">The amount of time to wait for a response before timing out</param>
        /// <returns></returns>
        public T SendPost<T>(Uri uri, string basicAuthentication, object requestBody, int requestTimeoutInSeconds)
        {
            if (uri == null) { throw new ArgumentNullException("uri"); }

            var request = new RequestMessage()
            {
                Uri = uri,
                BasicAuthentication = basicAuthentication,
                Method = HttpMethod.Post,
                RequestBody = requestBody,
                RequestTimeoutInSeconds = requestTimeoutInSeconds
            };

            var response = HttpSend(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new HttpResponseException(response);
            }

            return JsonConvert.DeserializeObject<T>(GetJsonResponseMessage(response).Result);
        }

        /// <summary>
        /// Sends a PUT request message
        /// </summary>
        /// <param name="uri">The URI that the request is being sent to and the method that will create the request. The URI should contain all the query string variables.</param>
        /// <param name="basicAuthentication">HTTP header used to provide authentication information (optional)</param>
        /// <param name="requestBody">The HTTP request body</param>
        /// <param name="requestTimeoutInSeconds">The amount of time to wait for a response before throwing an exception</param>
        /// <returns></returns>
        public T SendPut<T>(Uri uri, string basicAuthentication, object requestBody, int requestTimeoutInSeconds)
        {
            if (uri == null) { throw new ArgumentNullException("uri"); }

            var request = new RequestMessage()
            {
                Uri = uri,
                BasicAuthentication = basicAuthentication,
                Method = HttpMethod.Put,
                RequestBody = requestBody,
                RequestTimeoutInSeconds = requestTimeoutInSeconds
            };

            var response = HttpSend(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new HttpResponseException(response);
            }

            return JsonConvert.DeserializeObject<T>(GetJsonResponseMessage(response).Result);
        }

        /// <summary>
        /// This builds a single request message, so the Accept and Authorization headers stay on
        /// this request and do not affect the shared client.
        /// </summary>
        private HttpResponseMessage HttpSend(RequestMessage request)
        {
            // Check arguments
            if (string.IsNullOrEmpty(request.Uri.AbsoluteUri)) { throw new ArgumentException("Request URL cannot be null or empty."); }

            var httpRequestMessage = new HttpRequestMessage(request.Method, request.Uri);
            httpRequestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // The value is sent as given after the Basic scheme, so the caller must supply the
            // base64 credentials. A null or empty value sends no Authorization header.
            if (!string.IsNullOrEmpty(request.BasicAuthentication))
            {
                httpRequestMessage.Headers.Authorization = new AuthenticationHeaderValue("Basic", request.BasicAuthentication);
            }

            // A null body sends no content at all, unlike SendPostRequest and SendPutRequest.
            if (request.RequestBody != null)
            {
                var jsonContent = request.RequestBody as JObject;
                var requestBodyString = jsonContent != null ? request.RequestBody.ToString() : JsonConvert.SerializeObject(request.RequestBody);
                httpRequestMessage.Content = new StringContent(requestBodyString, Encoding.UTF8, "application/json");
            }

            // timeout when calling the URL
            var ctsCallWebApi = new CancellationTokenSource();

            // set the timeout in seconds
            ctsCallWebApi.CancelAfter(TimeSpan.FromSeconds(request.RequestTimeoutInSeconds));

            try
            {
                // Whichever limit is shorter wins. For example, with the client at 30 seconds and
                // the request at 60 seconds, the call ends after 30, so this notice is logged.
                if (request.RequestTimeoutInSeconds > _httpClient.Timeout.TotalSeconds)
                {
                    Log.Info($"{request.Method} method will be timed out after {_httpClient.Timeout.TotalSeconds} seconds");
                }

                var responseTask = _httpClient.SendAsync(httpRequestMessage, ctsCallWebApi.Token);
                // Waiting on the same token makes the per-request timeout surface as an
                // OperationCanceledException, which is then turned into a 408 response below.
                responseTask.Wait(ctsCallWebApi.Token);
                responseTask.Dispose();
                ctsCallWebApi.Dispose();
                return responseTask.Result;
            }
            catch (AggregateException aggregateException)
            {
                // The token is cancelled before disposal so any pending send linked to it stops.
                if (!ctsCallWebApi.IsCancellationRequested)
                {
                    ctsCallWebApi.Cancel();
                }
                ctsCallWebApi.Dispose();

                // The first inner exception is thrown rather than the wrapper.
                throw HandleAggragateException(aggregateException, request.Uri.AbsoluteUri);
            }
            catch (OperationCanceledException ocex)
            {
                if (!ctsCallWebApi.IsCancellationRequested)
                {
                    ctsCallWebApi.Cancel();
                }
                ctsCallWebApi.Dispose();

                Log.Warn("A requested operation reached the timeout and was cancelled. ocex: " + ocex.Message + ".", ocex);

                // A timeout returns a synthetic 408 instead of throwing, and the public Send
                // methods then throw it as a non-200 response.
                return new HttpResponseMessage(HttpStatusCode.RequestTimeout);
            }
            catch (Exception ex)
            {
                if (!ctsCallWebApi.IsCancellationRequested)
                {
                    ctsCallWebApi.Cancel();
                }
                ctsCallWebApi.Dispose();

                Log.Error("Failed to send a HTTP GET request. ex: " + ex.Message + ".", ex);
                // The original exception is logged but not attached, so the thrown exception
                // carries only its message. The text says GET for every method.
                throw new Exception("Failed to send a HTTP GET request. ex: " + ex.Message + ".");
            }
        }

        /// <summary>
        /// This returns the first inner exception, or a generic exception when there are none. The
        /// url argument is not used.
        /// </summary>
        private static Exception HandleAggragateException(AggregateException aggregateException, string url)
        {
            foreach (var innerException in aggregateException.InnerExceptions)
            {
                return innerException;
            }
            return new Exception("Aggregate Exception handled");
        }
        #endregion
    }
}
