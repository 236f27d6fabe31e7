/*
 * Reads document lists and document content through GET calls, writing ids into the path of one
 * UriBuilder built from the configured base address. Each method rebuilds the query from an empty
 * collection holding only deviceId, so no query values carry over between calls. The shared
 * builder still requires calls on one instance to run one at a time. These calls use the
 * two-argument SendGet, without the 60 that the CAD and device key repositories pass.
 */
using pelsaZo.emsWebApi.gateway.DTO;
using pelsaZo.emsWebApi.gateway.Requests;
using pelsaZo.RESTService;
using System;
using System.Web;

namespace pelsaZo.emsWebApi.gateway
{
    public class DocumentRepository : IDocumentRepository
    {
        private readonly ISendHttpRequest _sendHttpRequest;
        private readonly IGatewayConfiguration _gatewayConfiguration;
        private readonly UriBuilder _uriBuilder;

        public DocumentRepository(IGatewayConfiguration gatewayConfiguration, ISendHttpRequest sendHttpRequest)
        {
            _gatewayConfiguration = gatewayConfiguration ?? throw new ArgumentNullException(nameof(gatewayConfiguration));
            _sendHttpRequest = sendHttpRequest ?? throw new ArgumentNullException(nameof(sendHttpRequest));
            _uriBuilder = new UriBuilder(_gatewayConfiguration.GetSynchronizationUrl());
        }

        public GenericReturnType GetDocumentList(GetDocumentListRequest request)
        {
            _uriBuilder.Path = $"api/V1/Document/{request.ServiceId}/All";
            var query = HttpUtility.ParseQueryString(string.Empty);
            // With DeviceId d1 the query is deviceId=d1; HttpUtility encodes any special
            // characters in the value.
            query.Add("deviceId", request.DeviceId);
            _uriBuilder.Query = query.ToString();
            return _sendHttpRequest.SendGet<GenericReturnType>(_uriBuilder.Uri, request.BasicAuthorization);
        }

        public GenericReturnType GetDocumentListByParent(GetDocumentListByParentRequest request)
        {
            // ServiceId 3 and ParentId 9 give api/v1/Document/3/ByParent/9, followed by the
            // deviceId query set below.
            _uriBuilder.Path = $"api/v1/Document/{request.ServiceId}/ByParent/{request.ParentId}";
            var query = HttpUtility.ParseQueryString(string.Empty);
            query.Add("deviceId", request.DeviceId);
            _uriBuilder.Query = query.ToString();
            return _sendHttpRequest.SendGet<GenericReturnType>(_uriBuilder.Uri, request.BasicAuthorization);
        }

        public GenericReturnType GetDocumentData(GetDocumentDataRequest request)
        {
            // DocId is the last path segment and picks the document whose content is returned.
            _uriBuilder.Path = $"api/v1/Document/{request.ServiceId}/Data/{request.DocId}";
            var query = HttpUtility.ParseQueryString(string.Empty);
            query.Add("deviceId", request.DeviceId);
            _uriBuilder.Query = query.ToString();
            return _sendHttpRequest.SendGet<GenericReturnType>(_uriBuilder.Uri, request.BasicAuthorization);
        }
    }
}
