/*
 * Fetches paged EKG rows, events and reports from a remote HTTP service and turns each JSON reply
 * into a PageResult of the matching row type. Each fetch builds an absolute URI from the stored
 * base URL, either through a Get...Uri helper or by joining a relative path. It sends the request
 * on one shared HttpClient that carries a Basic authorization header. A failed status disposes
 * that client and sets the field to null, and the next fetch builds a new one. Dispose releases
 * whatever client is current.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using emc.windows.chart.ekg.v1.common.dto;
using Microsoft.VisualBasic.CompilerServices;
using Newtonsoft.Json;

namespace lorvaNix
{
    public class CloudEKGService : IDisposable
    {
        /// <summary>
        /// Joined to paths by plain string concatenation, so it must end with the separator the
        /// appended paths expect.
        /// </summary>
        private readonly string _remoteServiceBaseUrl;
        /// <summary>
        /// Sent unchanged as the Basic credential on every client this instance creates.
        /// </summary>
        private string _encodedString;
        /// <summary>
        /// Null after a failed request or disposal; the Get methods check this field and recreate
        /// the client.
        /// </summary>
        private HttpClient _ekgClient;
        public CloudEKGService(string remoteServiceBaseUrl, string encodedString)
        {
            _remoteServiceBaseUrl = remoteServiceBaseUrl;
            _encodedString = encodedString;
            InitializeEkgWebClient();
        }

        /// <summary>
        /// Replaces the field with a fresh client. BaseAddress is set, but every request here
        /// passes an absolute URI, so HttpClient does not use it.
        /// </summary>
        private void InitializeEkgWebClient()
        {
            _ekgClient = new HttpClient();
            _ekgClient.BaseAddress = new Uri($"{_remoteServiceBaseUrl}");
            _ekgClient.DefaultRequestHeaders.Authorization = GetAuthourizationHeader();
        }

        public async Task<PageResult<EkgResponseRow>> GetEkg(
            int serviceId,
            string serialNumber,
            int page,
            int pageSize,
            string vendor,
            DateTime startDateTime,
            DateTime endDateTime)
        {
            try
            {
                // The URI is built before the client check, so a malformed base URL throws here
                // without creating a client.
                var uri = GetEkgUri(_remoteServiceBaseUrl, serviceId, serialNumber, page, pageSize, vendor, startDateTime, endDateTime);

                if (_ekgClient == null)
                    InitializeEkgWebClient();

                var response = _ekgClient.GetAsync(uri);
                // Reading Result blocks until the response arrives. The method has no await, so it
                // runs to completion synchronously and then returns a finished task.
                if (response.Result.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<PageResult<EkgResponseRow>>(response.Result.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult());
                }
                else
                    DisposeEkgWebClient();

                // A failed status gives an empty page instead of an exception; only transport, URI
                // or JSON errors reach the catch block.
                return new PageResult<EkgResponseRow>();
            }
            catch (Exception ex)
            {
                // Rethrows with the original stack; the catch block only passes the exception on.
                throw;
            }
            finally { }
        }


        public async Task<PageResult<EventRow>> GetEkgEvent(
            int serviceId,
            string serialNumber,
            int serviceMonitorRawId,
            int page,
            int pageSize,
            DateTime startDateTime,
            DateTime endDateTime)
        {
            try
            {
                var uri = GetEkgEventUri(_remoteServiceBaseUrl, serviceId, serialNumber, serviceMonitorRawId, page, pageSize, startDateTime, endDateTime);

                if (_ekgClient == null)
                    InitializeEkgWebClient();

                var response = _ekgClient.GetAsync(uri);
                if (response.Result.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<PageResult<EventRow>>(response.Result.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult());
                }
                else
                    DisposeEkgWebClient();

                return new PageResult<EventRow>();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally { }
        }
        /// <summary>
        /// Sends the caller's URI exactly as given, so it must already be absolute and carry its
        /// own query.
        /// </summary>
        public async Task<PageResult<EventRow>> GetEkgEvent(Uri eventuri)
        {
            try
            {
                if (_ekgClient == null)
                    InitializeEkgWebClient();

                var response = _ekgClient.GetAsync(eventuri);
                if (response.Result.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<PageResult<EventRow>>(response.Result.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult());
                }
                else
                    DisposeEkgWebClient();

                return new PageResult<EventRow>();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally { }
        }
        public async Task<PageResult<ReportRow>> GetEkgReport(string reportUrl)
        {
            try
            {
                // Joins the base URL and reportUrl with nothing between them. With a base ending
                // in "/" and reportUrl "api/r/1", the request path is the base followed by
                // "api/r/1".
                var uri = new Uri(_remoteServiceBaseUrl + reportUrl);

                // Unlike the other fetches, this one builds a new client on every call, even when
                // one already exists.
                InitializeEkgWebClient();

                var response = _ekgClient.GetAsync(uri);
                if (response.Result.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<PageResult<ReportRow>>(response.Result.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult());
                }
                else
                    DisposeEkgWebClient();

                return new PageResult<ReportRow>();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally { }
        }
        public async Task<PageResult<ReportRow>> GetEkgReport(
            int serviceId,
            string serialNumber,
            int serviceMonitorRawId,
            int page,
            int pageSize,
            DateTime startDateTime,
            DateTime endDateTime)
        {
            try
            {
                var uri = GetEkgReportUri(_remoteServiceBaseUrl, serviceId, serialNumber, serviceMonitorRawId, page, pageSize, startDateTime, endDateTime);

                if (_ekgClient == null)
                    InitializeEkgWebClient();

                var response = _ekgClient.GetAsync(uri);
                if (response.Result.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<PageResult<ReportRow>>(response.Result.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult());
                }
                else
                    DisposeEkgWebClient();

                return new PageResult<ReportRow>();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally { }
        }

        /// <summary>
        /// Parameters are object, so Conversions.ToString turns whatever is passed into text before
        /// URL-encoding.
        /// </summary>
        public Uri GetEkgUri(
            object baseuri,
            object serviceId,
            object serialNumber,
            object page,
            object pageSize,
            object vendor,
            object startDateTime,
            object endDateTime)
        {
            // baseuri is expected to end with "/". For serviceId 7 the path becomes the base
            // followed by "api/v2/Ekg/7".
            var ekgUri = new Uri($"{baseuri}api/v2/Ekg/{serviceId}");

            string parameterString =
                $"?serialNumber={System.Web.HttpUtility.UrlEncode(Conversions.ToString(serialNumber))}&page={System.Web.HttpUtility.UrlEncode(Conversions.ToString(page))}&pageSize={System.Web.HttpUtility.UrlEncode(Conversions.ToString(pageSize))}&vendor={System.Web.HttpUtility.UrlEncode(Conversions.ToString(vendor))}&startDateTime={System.Web.HttpUtility.UrlEncode(Conversions.ToString(startDateTime))}&endDateTime={System.Web.HttpUtility.UrlEncode(Conversions.ToString(endDateTime))}";

            // A relative reference that starts with "?" keeps the base path and replaces only the
            // query. The result takes the form
            // "api/v2/Ekg/7?serialNumber=…&page=…&pageSize=…&vendor=…&startDateTime=…&endDateTime=…".
            return new Uri(ekgUri, parameterString);
        }

        public Uri GetEkgEventUri(
           object baseuri,
           object serviceId,
           object serialNumber,
           object serviceMonitorRawId,
           object page,
           object pageSize,
           object startDateTime,
           object endDateTime)
        {
            // serialNumber is put into the path as text without URL-encoding; only the query
            // values are encoded.
            var ekgUri = new Uri($"{baseuri}api/v2/Ekg/{serviceId}/events/{serialNumber}");

            // Unlike GetEkgUri, this query has serviceMonitorRawId and no vendor.
            string parameterString =
                $"?serviceMonitorRawId={System.Web.HttpUtility.UrlEncode(Conversions.ToString(serviceMonitorRawId))}&page={System.Web.HttpUtility.UrlEncode(Conversions.ToString(page))}&pageSize={System.Web.HttpUtility.UrlEncode(Conversions.ToString(pageSize))}&startDateTime={System.Web.HttpUtility.UrlEncode(Conversions.ToString(startDateTime))}&endDateTime={System.Web.HttpUtility.UrlEncode(Conversions.ToString(endDateTime))}";

            return new Uri(ekgUri, parameterString);
        }
        public Uri GetEkgReportUri(
          object baseuri,
          object serviceId,
          object serialNumber,
          object serviceMonitorRawId,
          object page,
          object pageSize,
          object startDateTime,
          object endDateTime)
        {
            // Same layout as GetEkgEventUri, but with the "report" segment in place of "events".
            var ekgUri = new Uri($"{baseuri}api/v2/Ekg/{serviceId}/report/{serialNumber}");

            string parameterString =
                $"?serviceMonitorRawId={System.Web.HttpUtility.UrlEncode(Conversions.ToString(serviceMonitorRawId))}&page={System.Web.HttpUtility.UrlEncode(Conversions.ToString(page))}&pageSize={System.Web.HttpUtility.UrlEncode(Conversions.ToString(pageSize))}&startDateTime={System.Web.HttpUtility.UrlEncode(Conversions.ToString(startDateTime))}&endDateTime={System.Web.HttpUtility.UrlEncode(Conversions.ToString(endDateTime))}";

            return new Uri(ekgUri, parameterString);
        }
        public AuthenticationHeaderValue GetAuthourizationHeader()
        {
            // Does no encoding of its own; the stored string becomes the credential part after
            // "Basic".
            return (new AuthenticationHeaderValue("Basic", _encodedString));
        }

        public void DisposeEkgWebClient()
        {
            // The null check makes repeated calls do nothing after the first one. Setting the
            // field to null is the signal the Get methods use to rebuild the client.
            if (_ekgClient != null)
            {
                _ekgClient.Dispose();
                _ekgClient = null;
            }
        }

        public void Dispose()
        {
            DisposeEkgWebClient();
        }
    }
}
