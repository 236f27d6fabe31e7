/*
 * Builds db_sync request URLs from a base URL and sends them through an injected HTTP request
 * object. It returns table or page URL lists, one page's raw body, or a pending response task. The
 * synchronous methods read the body and turn non-OK or "No records found" responses into null or
 * an empty list instead of throwing. Query strings carry optional page and pageSize values and a
 * UTC since stamp.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web;
// ReSharper disable InconsistentNaming

namespace pelsaZo.Synchronization.Api
{
    using System.Collections.Specialized;     
    using System.IO;
    using System.Net.Http;
    using System.Text.Json; 

    using pelsaZo.Synchronization.ApiEntities;
  
    public class SynchronizationGateway : ISynchronizationGateway
    {
        private readonly string _baseUrl = null;
        private readonly ISynchronizationHttpRequest _synchronizationHttpRequest = null;

        /// <summary>
        /// Serializes GetAsync callers while they build the URI and start the request; completion
        /// of the returned task happens outside the lock.
        /// </summary>
        object _lockGetAsync = new object(); 

        public SynchronizationGateway(string url, ISynchronizationHttpRequest repo)
        {
            _baseUrl = url ?? throw new ArgumentNullException("url");
            _synchronizationHttpRequest = repo ?? throw new ArgumentNullException("repo");
        }

        public Task<HttpResponseMessage> GetAsync(string uri)
        {
            lock (_lockGetAsync)
            {
                // Resolves the relative page path against the base URL. A uri starting with a
                // slash replaces any path in the base.
                var loc = new Uri(new Uri(_baseUrl), uri);

                return
                    _synchronizationHttpRequest.GetAsync(loc.ToString());
            }           
        }

        public List<string> GetAllServiceTables(int serviceId, List<SynchronizationTableSince> listOfTableSince, int? pageSize, DateTime? since)
        {
            if (serviceId <= 0)
            {
                throw new InvalidDataException("Service ID needs to be greater than 0.");
            }

            string bodyParams = null;
            if (listOfTableSince != null && listOfTableSince.Any())
            {
                bodyParams = Newtonsoft.Json.JsonConvert.SerializeObject(listOfTableSince);
            }
            else
            {
                // An empty JSON array is sent when there are no Since entries, so JArray.Parse
                // always gets a valid array.
                bodyParams = "[]"; 
            }

            string requestUrl = CreateRequestUrl(serviceId, pageSize, since);

            HttpResponseMessage response = 
                _synchronizationHttpRequest.PostHttpRequest(requestUrl, Newtonsoft.Json.Linq.JArray.Parse(bodyParams));

            // A non-OK status returns an empty list, and the catch below does the same for an
            // unreadable body, so callers cannot tell a failure from no tables.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                return new List<string>();
            }

            try
            {
                string responseMessage = GetJsonResponseMessage(response);

                RowResult rowResults = 
                    System.Text.Json.JsonSerializer.Deserialize<RowResult>(responseMessage);
               
                return rowResults.rows;
            }
            catch
            {
                // probably we are missing a value or the request did not come back at 200.
                return new List<string>(); 
            }
        }

        public List<string> GetTablePages(int serviceId, string table, int? pageSize, DateTime? since)
        {
            if (serviceId <= 0)
            {
                throw new InvalidDataException("Service ID needs to be greater than 0.");
            }

            if (string.IsNullOrEmpty(table))
            {
                throw new ArgumentNullException("Table name is required.");
            }

            // Makes an https / http connection and gets the result from the outside world.

            string requestUrl = CreateRequestUrl(serviceId, table, pageSize, since);
            HttpResponseMessage response = _synchronizationHttpRequest.GetHttpResponse(requestUrl);

            // The body is read before the status check, so it is read for error responses as well.
            string responseMessage = GetJsonResponseMessage(response);
            

            if (response.StatusCode != HttpStatusCode.OK)
            {
                return null;
            }

            //The web.API will return a response message no records found
            if (responseMessage.Contains("No records found"))
            {
                return null; 
            }

            // Convert the string into the returned object.
            return
                JsonSerializer.Deserialize<RowResult>(responseMessage).rows;     
        }

        /// <summary>
        /// Same checks as GetTablePages, but it calls the /records route with a page number and
        /// returns that page's raw JSON body.
        /// </summary>
        public string GetTablePageRecords(int serviceId, string table, int? page, int? pageSize, DateTime? since)
        {
            if (serviceId <= 0)
            {
                throw new InvalidDataException("Service ID needs to be greater than 0.");
            }

            if (string.IsNullOrEmpty(table))
            {
                throw new ArgumentNullException("Table name is required.");
            }

            // Makes an https / http connection and gets the result from the outside world.

            string requestUrl = CreateRequestUrl(serviceId, table, page, pageSize, since);
            HttpResponseMessage response = _synchronizationHttpRequest.GetHttpResponse(requestUrl);

            string responseMessage =
                GetJsonResponseMessage(response);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                return null;
            }

            if (responseMessage.Contains("No records found"))
            {
                return null; 
            }

            return responseMessage;
        }

        /// <summary>
        /// Reads the body on a thread-pool task and blocks until the read finishes. A read failure
        /// surfaces from Wait as an AggregateException.
        /// </summary>
        private string GetJsonResponseMessage(HttpResponseMessage responseMessage)
        {
            string jsonResponse = null;

            Task readTask = Task.Factory.StartNew(() => 
            {
                jsonResponse = 
                    responseMessage.Content.ReadAsStringAsync().Result;
            });

            readTask.Wait();
            readTask.Dispose();

            return jsonResponse; 
        }

        public string CreateRequestUrl(int serviceId, int? pageSize, DateTime? since)
        {
            NameValueCollection query = HttpUtility.ParseQueryString(string.Empty);

            query = CreateNameValueCollection(null, pageSize, since);

            // With no parameters the query is empty and the URL ends in a bare '?'. For example,
            // service 7 with pageSize 1000 gives base + api/v1/db_sync/7?pageSize=1000.
            return _baseUrl + $"api/v1/db_sync/{serviceId}?{query}";
        }

        public string CreateRequestUrl(int serviceId, string table, int? pageSize, DateTime? since)
        {
            NameValueCollection query = HttpUtility.ParseQueryString(string.Empty);

            query = CreateNameValueCollection(null, pageSize, since);

            return _baseUrl + $"api/v1/db_sync/{serviceId}/{table}?{query}";
        }

        public string CreateRequestUrl(int serviceId, string table, int? page, int? pageSize, DateTime? since)
        {
            NameValueCollection query = HttpUtility.ParseQueryString(string.Empty);

            query = CreateNameValueCollection(page, pageSize, since);

            return _baseUrl + $"api/v1/db_sync/{serviceId}/{table}/records?{query}";
        }

        private NameValueCollection CreateNameValueCollection(int? page, int? pageSize, DateTime? since)
        {
            // ParseQueryString(string.Empty) returns a collection whose ToString URL-encodes each
            // pair and joins them with &, such as page=2&pageSize=10000.
            NameValueCollection query = HttpUtility.ParseQueryString(string.Empty);

            if (page != null)
            {
                query.Add("page", page.ToString());
            }

            if (pageSize != null)
            {
                query.Add("pageSize", pageSize.ToString());
            }

            if (since != null)
            {
                // Converted to UTC and formatted to whole seconds with a literal Z.
                // ToUniversalTime treats an Unspecified kind as local time.
                query.Add("since", since?.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss'Z'"));
            }

            return query;
        }

        /// <summary>
        /// Unlike GetTablePages, this starts the request without waiting and does not check the
        /// status or read the body.
        /// </summary>
        public Task<HttpResponseMessage> GetTablePagesAsync(int serviceId, string table, int? pageSize, DateTime? since)
        {
            if (serviceId <= 0)
            {
                throw new InvalidDataException("Service ID needs to be greater than 0.");
            }

            if (string.IsNullOrEmpty(table))
            {
                throw new ArgumentNullException("Table name is required.");
            }

            // Makes an https / http connection and gets the result from the outside world.

            string requestUrl = CreateRequestUrl(serviceId, table, pageSize, since);

            return
                _synchronizationHttpRequest.GetAsync(requestUrl);
        }
    }
}
