/*
 * Sends blocking GET and POST requests with JSON bodies through one HttpClient. RowResult
 * describes a payload of string rows with a count. The client is kept in a static field, so every
 * instance uses the client passed to the most recently constructed one. Status codes are returned
 * to the caller, not checked here.
 */
using pelsaZo.Synchronization.Exceptions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace pelsaZo.Synchronization
{
    public class RowResult
    {
        public List<String> rows { get; set; }
        public Int32 rowCount { get; set; }
    }

    public class SynchronizationHttpRequest : ISynchronizationHttpRequest
    {
        private static HttpClient _client;
        public SynchronizationHttpRequest(HttpClient httpClient)
        {
            _client = httpClient;
            // ConnectionClose, the JSON Accept header and the 600-second timeout apply to every
            // request sent through this client.
            _client.DefaultRequestHeaders.ConnectionClose = true;
            _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            _client.Timeout = TimeSpan.FromSeconds(600);
        }

        public Task<HttpResponseMessage> GetAsync(String url)
        {
            return _client.GetAsync(url);
        }

        public HttpResponseMessage GetHttpResponse(string requestUrl)
        {
            HttpResponseMessage responseMessage;
            if (string.IsNullOrEmpty(requestUrl)) { throw new ArgumentException("Request URL cannot be null or empty."); }
            // A malformed or relative URL throws UriFormatException here, outside the try, so it
            // is not wrapped.
            var uri = new Uri(requestUrl);
            try
            {
                responseMessage = null;

                // The GET runs on a thread-pool task and this thread blocks until it finishes. Any
                // failure arrives wrapped by Wait and is rethrown with its message only.
                Task getTask = Task.Factory.StartNew(() =>
                {
                    responseMessage = _client.GetAsync(uri.AbsoluteUri).Result;
                });
                getTask.Wait();
                getTask.Dispose();
                return responseMessage;
            }
            catch (Exception ex)
            {
                throw new SynchronizationHttpRequestException($"Failed to send a HTTP request. ex: {ex.Message}.");
            }
        }

        public HttpResponseMessage PostHttpRequest(string url, object httpContent)
        {
            if (String.IsNullOrWhiteSpace(url)) { throw new ArgumentException("Request URL cannot be null or empty."); }
            // JObject and JArray values are already JSON, so their text is sent as is. Any other
            // object is serialized by Json.NET.
            var content = new StringContent(
                (httpContent is Newtonsoft.Json.Linq.JObject || httpContent is Newtonsoft.Json.Linq.JArray)
                ? httpContent.ToString()
                : JsonConvert.SerializeObject(httpContent),
                Encoding.UTF8,
                "application/json"
                );
            try
            {
                // Failures are rethrown as a plain Exception, not
                // SynchronizationHttpRequestException, so catch blocks for the latter miss them.
                var postTask = _client.PostAsync(url, content);
                postTask.Wait();
                var response = postTask.Result;
                postTask.Dispose();
                return response;
            }
            catch (Exception ex)
            {
                throw new Exception($"Failed to send a HTTP POST request. ex: {ex.Message}.");
            }
        }
    }
}
