/*
 * Sends chart upload, image, finalize, close and partial-status calls to the API, building each
 * address on one UriBuilder made from the configured base address. Each method sets both Path and
 * Query before sending, so nothing from an earlier call carries over. Because the builder is
 * shared, calls on one instance must not overlap. Request values become either JSON bodies sent
 * with POST or query strings sent with a bodiless PUT, and the void methods discard the sender's
 * reply.
 */
using Newtonsoft.Json.Linq;
using pelsaZo.emsWebApi.gateway.DTO;
using pelsaZo.emsWebApi.gateway.Requests;
using pelsaZo.RESTService;
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Xml;
using System.Xml.Serialization;

namespace pelsaZo.emsWebApi.gateway
{
    public class ChartingRepository : IChartingRepository
    {
        private readonly ISendHttpRequest _sendHttpRequest;
        private readonly IGatewayConfiguration _gatewayConfiguration;
        private UriBuilder _uriBuilder;

        public IGatewayConfiguration GetGatewayConfiguration
        {
            get { return _gatewayConfiguration; }
        }
        public ISendHttpRequest GetSendHttpRequest
        {
            get { return _sendHttpRequest;  }
        }

        public ChartingRepository(IGatewayConfiguration gatewayConfiguration,
            ISendHttpRequest sendHttpRequest)
        {
            _gatewayConfiguration = gatewayConfiguration ?? throw new ArgumentNullException(nameof(gatewayConfiguration));
            _sendHttpRequest = sendHttpRequest ?? throw new ArgumentNullException(nameof(sendHttpRequest));
            _uriBuilder = new UriBuilder(_gatewayConfiguration.GetSynchronizationUrl());
        }

        public GenericReturnType UploadChart(UploadChartRequest request)
        {
            // The path is built by concatenation, so ServiceId 3 and DeviceId d1 give
            // api/V1/Chart/3/upload/d1. Clearing Query drops anything left behind by CloseChart or
            // SetPartialChartStatus.
            _uriBuilder.Path = "api/V1/Chart/" + request.ServiceId + "/upload/" + request.DeviceId;
            _uriBuilder.Query = string.Empty;
            // These property names form the body the server receives, including softwareVersion
            // for SourceVersion and xmlContent for ChartXml. Renaming them changes the wire
            // format.
            var jsonObject = JObject.FromObject(new
            {
                serviceid = request.ServiceId,
                deviceid = request.DeviceId,
                softwareVersion = request.SourceVersion,
                xmlContent = request.ChartXml
            });

            return _sendHttpRequest.SendPost<GenericReturnType>(_uriBuilder.Uri, request.BasicAuthorization, jsonObject);
        }

        public void UploadChartImageBin64(UploadChartImageBin64Request request)
        {
            _uriBuilder.Path = string.Format("api/V1/Chart/{0}/upload/{1}/Image", request.ServiceId, request.DeviceId);
            _uriBuilder.Query = string.Empty;

            var tableData = string.Empty;
            // The DataTable is serialized to an XML string with no XML declaration and is then
            // sent as a plain string field. The JSON body therefore carries XML text rather than a
            // nested object.
            var serializer = new XmlSerializer(typeof(DataTable));
            using (var sw = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(sw, new XmlWriterSettings() { OmitXmlDeclaration = true }))
                {
                    serializer.Serialize(writer, request.TableData64);
                    tableData = sw.ToString();
                }
            }

            var jsonObject = JObject.FromObject(new
            {
                utcOffSet64 = request.UtcOffSet64,
                imageColumnName64 = request.ImageColumnName64,
                newPrid64 = request.NewPrid64,
                origPrid64 = request.OrigPrid64,
                tableData64 = tableData,
                data64 = request.Data64
            });

            // The reply is discarded; the method simply returns after the sender does.
            _sendHttpRequest.SendPost<GenericReturnType>(_uriBuilder.Uri, request.BasicAuthorization, jsonObject);
        }

        public void FinalizeChart(FinalizeChartRequest request)
        {
            // The last path segment is WebPrid, not DeviceId, and ServiceId and WebPrid are
            // repeated in the body.
            _uriBuilder.Path = string.Format("api/V1/Chart/{0}/upload/{1}/finalize", request.ServiceId, request.WebPrid);
            _uriBuilder.Query = string.Empty;

            var jsonObject = JObject.FromObject(new
            {
                serviceId = request.ServiceId,
                webPrId = request.WebPrid                
            });

            _sendHttpRequest.SendPost<GenericReturnType>(_uriBuilder.Uri,request.BasicAuthorization, jsonObject);
        }

        public GenericReturnType CloseChart(CloseChartRequest request)
        {
            _uriBuilder.Path = $"api/V1/Chart/{ request.ServiceId }/Close";
            // Starting from an empty collection replaces any earlier query. ToString URL-encodes
            // the values, so with Prid 42, ServiceId 3 and no DeviceId the query ends in
            // prid=42&serviceId=3, after the encoded username and password.
            var query = HttpUtility.ParseQueryString(string.Empty);
            query.Add("username", request.Username);
            query.Add("password", request.Password);
            query.Add("prid", request.Prid.ToString());
            query.Add("serviceId", request.ServiceId.ToString());

            // deviceId is optional: a blank value leaves the parameter out entirely.
            if (!string.IsNullOrWhiteSpace(request.DeviceId))
            {
                query.Add("deviceId", request.DeviceId);
            }

            _uriBuilder.Query = query.ToString();
            // All data travels in the query string, and the PUT carries a null body.
            return _sendHttpRequest.SendPut<GenericReturnType>(_uriBuilder.Uri, request.BasicAuthorization, null);
        }

        public void SetPartialChartStatus(SetPartialChartStatusRequest request)
        {
            _uriBuilder.Path = $"api/V1/Chart/{request.ServiceId}/upload/{request.WebPrid}/SetPartialChartStatus";
            var query = HttpUtility.ParseQueryString(string.Empty);
            // bool.ToString gives True or False, so the query becomes isPartialChart=True or
            // isPartialChart=False.
            query.Add("isPartialChart", request.IsPartialChart.ToString());
            _uriBuilder.Query = query.ToString();
            _sendHttpRequest.SendPut<GenericReturnType>(_uriBuilder.Uri, request.BasicAuthorization, null);
        }      
    }
}
