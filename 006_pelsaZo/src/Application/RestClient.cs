/*
 * Sends HTTP requests through a request factory and returns each response body as a string. Each
 * API helper builds a fresh RestClient that shares this instance's factory. It then sets the
 * endpoint, verb, JSON or text content type, body and Authorization header, and calls MakeRequest.
 * MakeRequest reads the settings inherited from RestRequest, writes a body only for POST or PATCH,
 * and throws on an empty endpoint or an unaccepted status.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace pelsaZo.Application
{
    public class RestClient : RestRequest, IRestClient
    {

        /// <summary>
        /// Each summary search posts to this path, so results come ordered by DtExpected, newest
        /// first.
        /// </summary>
        private const string SUMMARYSEARCHAPI = "/SummarySearch?$orderby=DtExpected desc";
        private const string POSTMOBILEMESSAGEAPI = "/MSG/ems.PostMobileMessage ";
        /// <summary>
        /// {0} is filled with the PRID by string.Format in Received; for example, PRID 42 gives
        /// /MSG(42)/ems.StampReceived.
        /// </summary>
        private const string CALLRECEIVEDAPI = "/MSG({0})/ems.StampReceived";
        private const string ACKNOWLEDGEAPI = "/MSG({0})/ems.StampAcknowledged";
        /// <summary>
        /// The PRID is inserted into the filter as given, with no quoting or escaping.
        /// </summary>
        private const string GETMOBILEMESSAGEAPI = "/MSG?$filter=PRID eq {0}";
        /// <summary>
        /// The helper methods pass this factory to every client they create, so an injected factory
        /// also serves those requests.
        /// </summary>
        private IHttpWebRequestFactory httpWebRequestFactory;
        /// <summary>
        /// EndPoint starts empty, so MakeRequest throws until a caller sets it.
        /// </summary>
        public RestClient()
        {
            httpWebRequestFactory = new HttpWebRequestFactory();
            EndPoint = "";
            Method = HttpVerb.GET;
            ContentType = "text/xml";
            PostData = "";
            HeaderType = "";
            HeaderValue = "";
        }

        /// <summary>
        /// This constructor takes the factory from the caller, while every other constructor builds
        /// a new HttpWebRequestFactory.
        /// </summary>
        public RestClient(IHttpWebRequestFactory httpWebRequestFactory)
        {
            this.httpWebRequestFactory = httpWebRequestFactory;
            EndPoint = "";
            Method = pelsaZo.Application.HttpVerb.GET;
            ContentType = "text/xml";
            PostData = "";
            HeaderType = "";
            HeaderValue = "";
        }
        public RestClient(string endpoint)
        {
            httpWebRequestFactory = new HttpWebRequestFactory();
            EndPoint = endpoint;
            Method = pelsaZo.Application.HttpVerb.GET;
            ContentType = "text/xml";
            PostData = "";
            HeaderType = "";
            HeaderValue = "";
        }

        public RestClient(string endpoint, pelsaZo.Application.HttpVerb method)
        {
            httpWebRequestFactory = new HttpWebRequestFactory();
            EndPoint = endpoint;
            Method = method;
            ContentType = "text/xml";
            PostData = "";
            HeaderType = "";
            HeaderValue = "";
        }

        public RestClient(string endpoint, pelsaZo.Application.HttpVerb method, string postData)
        {
            httpWebRequestFactory = new HttpWebRequestFactory();
            EndPoint = endpoint;
            Method = method;
            ContentType = "text/xml";
            PostData = postData;
            HeaderType = "";
            HeaderValue = "";
        }
        public RestClient(string endpoint, pelsaZo.Application.HttpVerb method, string contentType, string postData)
        {
            httpWebRequestFactory = new HttpWebRequestFactory();
            EndPoint = endpoint;
            Method = method;
            ContentType = contentType;
            PostData = postData;
            HeaderType = "";
            HeaderValue = "";
        }
        public RestClient(string endpoint, pelsaZo.Application.HttpVerb method, string contentType, string postData, string headerType, string headerValue)
        {
            httpWebRequestFactory = new HttpWebRequestFactory();
            EndPoint = endpoint;
            Method = method;
            ContentType = contentType;
            PostData = postData;
            HeaderType = headerType;
            HeaderValue = headerValue;
        }

        public string MakeRequest()
        {
            return MakeRequest("");
        }
        /// <summary>
        /// The parameters are appended to EndPoint as raw text, with no separator added.
        /// </summary>
        public string MakeRequest(string parameters)
        {
            if (String.IsNullOrEmpty(EndPoint))
            {
                throw new Exception("EndPoint cannot be empty or null");
            }

            // The cast requires the factory to return an HttpWebRequest; any other WebRequest type
            // throws InvalidCastException here.
            var request = (System.Net.HttpWebRequest)httpWebRequestFactory.Create(EndPoint + parameters);

            var responseValue = string.Empty;

            // The timeout is in milliseconds: 3,600,000 ms is one hour.
            request.Timeout = 3600000;
            request.Method = Method.ToString();
            // The length defaults to zero, so a GET, or a POST with no body, sends no content.
            request.ContentLength = 0;
            request.ContentType = ContentType;

            // Empty strings skip the header, so a client built without auth sends no extra header.
            if (HeaderType != "" && HeaderValue!="")
            {
                request.Headers.Add(HeaderType, HeaderValue);
            }

            // Other verbs ignore PostData, and an empty body on POST keeps ContentLength at zero.
            if (!string.IsNullOrEmpty(PostData) && (Method == HttpVerb.POST || Method == HttpVerb.PATCH))
            {
                // UTF-8 may use several bytes per char, so Length is the byte count, e.g.
                // "é" gives 2 bytes; all characters are preserved.
                var bytes = Encoding.UTF8.GetBytes(PostData);
                request.ContentLength = bytes.Length;

                // ContentLength has to be set before the request stream is opened, which is why it
                // is assigned on the line above.
                using (var writeStream = request.GetRequestStream())
                {
                    writeStream.Write(bytes, 0, bytes.Length);
                }
            }
            // Only 200, 201 and 204 are accepted here; for example, a 202 Accepted reaching this
            // check throws ApplicationException.
            using (var response = (System.Net.HttpWebResponse)request.GetResponse())
            {
                        if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Created && response.StatusCode != HttpStatusCode.NoContent)
                {
                    throw new ApplicationException(string.Format("Request failed. Received HTTP {0}", response.StatusCode));
                }
                // grab the response
                using (var responseStream = response.GetResponseStream())
                {
                            // A null stream leaves responseValue as the empty string.
                            if (responseStream != null)
                            {

                                using (var reader = new StreamReader(responseStream))
                                {
                                    responseValue = reader.ReadToEnd();
                                }
                            }
                }
                // A 204 response or an empty body returns "".
                return responseValue;
            }
        }

        /// <summary>
        /// Searches for one PRID by posting JSON criteria to the summary search path.
        /// </summary>
        public string SummarySearchByPRID(long? PRID, string RestAPIURL, string EncodedBasicKey)
        {
            var request = new RestClient(httpWebRequestFactory) { EndPoint = RestAPIURL + SUMMARYSEARCHAPI, Method = pelsaZo.Application.HttpVerb.POST };
            Criteria criteria = new Criteria();
            // The long? is boxed, so null gives 0, and a value beyond Int32 range throws
            // OverflowException.
            criteria.PRID = Convert.ToInt32(PRID);
            PatientSearchCriteria psCriteria = new PatientSearchCriteria();
            psCriteria.Criteria = criteria;        
            // The body is psCriteria serialized with Newtonsoft.Json, with Criteria nested inside
            // it.
            request.PostData = JsonConvert.SerializeObject(psCriteria);
            request.ContentType = "application/json";
            request.HeaderType = "Authorization";
            // The key is sent as the whole Authorization header value, exactly as the caller
            // passes it.
            request.HeaderValue = EncodedBasicKey;

            return request.MakeRequest();
        }

        /// <summary>
        /// The PRIDs string goes into PRIDList unchanged; this method does not split or check it.
        /// </summary>
        public string SummarySearchByPRIDLIST(string PRIDs, string RestAPIURL, string EncodedBasicKey)
        {
            var request = new RestClient(httpWebRequestFactory) { EndPoint = RestAPIURL + SUMMARYSEARCHAPI, Method = HttpVerb.POST };
            Criteria criteria = new Criteria();
            criteria.PRIDList = PRIDs;
            PatientSearchCriteria psCriteria = new PatientSearchCriteria();
            psCriteria.Criteria = criteria;
            request.PostData = JsonConvert.SerializeObject(psCriteria);
            request.ContentType = "application/json";
            request.HeaderType = "Authorization";
            request.HeaderValue = EncodedBasicKey;

            return request.MakeRequest();
        }

        public string PostMobileMessage(string PRID, string EnterMobileMsgtoER, string RecId, string RestAPIURL, string EncodedBasicKey)
        {
                var request = new RestClient(httpWebRequestFactory);
                request.EndPoint = RestAPIURL + POSTMOBILEMESSAGEAPI;
                request.Method = HttpVerb.POST;
                // Null arguments become "", so the JSON carries empty strings and not nulls; for
                // example, a null RecId gives "HOSP_ID":"".
                request.PostData = JsonConvert.SerializeObject(new { PRID = PRID ?? "", MESSAGE = EnterMobileMsgtoER ?? "", HOSP_ID = RecId ?? "" });
                request.ContentType = "application/json";
                request.HeaderType = "Authorization";
                request.HeaderValue = EncodedBasicKey;
                return request.MakeRequest();
            
        }
        public string GetMobileMessage(string PRID, string RestAPIURL, string EncodedBasicKey)
        {
            var request = new RestClient(httpWebRequestFactory);
            // The PRID is placed in the query string unescaped.
            request.EndPoint = RestAPIURL +  string.Format(GETMOBILEMESSAGEAPI, PRID);
            request.Method = HttpVerb.GET;
            // A GET sends no body, so only the content type header reflects this value.
            request.ContentType = "text/plain";
            request.HeaderType = "Authorization";
            request.HeaderValue = EncodedBasicKey;

            return request.MakeRequest();
        }
        public string Received(long PRID, string RestAPIURL, string EncodedBasicKey)
        {
            var request = new RestClient(httpWebRequestFactory);
            request.EndPoint = RestAPIURL + string.Format(CALLRECEIVEDAPI, PRID);
            request.Method = HttpVerb.POST;
            // An empty body skips the write step in MakeRequest, so the stamp is posted with zero
            // length.
            request.PostData = string.Empty;
            request.ContentType = "application/json";
            request.HeaderType = "Authorization";
            request.HeaderValue = EncodedBasicKey;

            return request.MakeRequest();
        }

        /// <summary>
        /// Same as Received except for the action path it posts to.
        /// </summary>
        public string Acknowledge(long PRID, string RestAPIURL, string EncodedBasicKey)
        {
            var request = new RestClient(httpWebRequestFactory);
            request.EndPoint = RestAPIURL+ string.Format(ACKNOWLEDGEAPI, PRID);
            request.Method = HttpVerb.POST;
            request.PostData = string.Empty;
            request.ContentType = "application/json";
            request.HeaderType = "Authorization";
            request.HeaderValue = EncodedBasicKey;

            return request.MakeRequest();
        }
    }
}
