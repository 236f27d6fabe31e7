/*
 * Issues GET calls for dispatch data by writing each request's ids into the path of one UriBuilder
 * created from the configured base address. Every method overwrites Path on that shared builder
 * and then reads its Uri, so calls on one instance have to run one at a time. The request's
 * authorization value and the number 60 are passed to the sender with each call, and its result is
 * returned as-is.
 */
using pelsaZo.emsWebApi.gateway.DTO;
using pelsaZo.emsWebApi.gateway.Requests;
using pelsaZo.RESTService;
using System;

namespace pelsaZo.emsWebApi.gateway
{
    public class CADRepository : ICADRepository
    {
        private readonly ISendHttpRequest _sendHttpRequest;
        private readonly IGatewayConfiguration _gatewayConfiguration;
        /// <summary>
        /// Built once in the constructor. Setting Path replaces the whole path of the base address
        /// rather than appending to it.
        /// </summary>
        private readonly UriBuilder _uriBuilder;

        public CADRepository(IGatewayConfiguration gatewayConfiguration, ISendHttpRequest sendHttpRequest)
        {
            _gatewayConfiguration = gatewayConfiguration ?? throw new ArgumentNullException(nameof(gatewayConfiguration));
            _sendHttpRequest = sendHttpRequest ?? throw new ArgumentNullException(nameof(sendHttpRequest));
            _uriBuilder = new UriBuilder(_gatewayConfiguration.GetSynchronizationUrl());
        }

        /// <summary>
        /// Method used to call the CADMobile API endpoint to gather data.
        /// </summary>
        /// <param name="request">Request object containing the parameters necessary to call the API endpoint.</param>
        /// <returns>GenericReturnType. Contains all of the data from the API call</returns>
        public GenericReturnType GetCADMobile(GetCADMobileRequest request)
        {
            // ServiceId 7 and DeviceId abc give api/V1/CAD/7/List/abc. Ids are inserted exactly as
            // given, and this method checks none of them.
            _uriBuilder.Path = $"api/V1/CAD/{request.ServiceId}/List/{request.DeviceId}";
            return _sendHttpRequest.SendGet<GenericReturnType>(_uriBuilder.Uri, request.BasicAuthorization, 60);
        }       

        public GenericReturnType GetCADTsModified(GetCADTsModified_Request request)
        {
            _uriBuilder.Path =
                $"api/V1/CAD/{request.ServiceId}/details/{request.DispId}/changes/{request.DeviceName}";
            return _sendHttpRequest.SendGet<GenericReturnType>(_uriBuilder.Uri, request.BasicAuthorization, 60);
        }

        public GenericReturnType GetCADSummary(GetCADSummaryRequest request)
        {            
            _uriBuilder.Path = $"api/V1/CAD/{request.ServiceId}/List";
            return _sendHttpRequest.SendGet<GenericReturnType>(_uriBuilder.Uri, request.BasicAuthorization, 60);
        }

        public GenericReturnType GetCADRow(GetCADRowRequest request)
        {
            _uriBuilder.Path = $"api/V1/CAD/{request.ServiceId}/Details/{request.DispatchId}/Row";
            // Parses the builder's current query and sets deviceId through the indexer. Other keys
            // already there are kept, and a repeated call replaces deviceId instead of adding a
            // second one.
            var query = System.Web.HttpUtility.ParseQueryString(_uriBuilder.Query);
            query["deviceId"] = request.DeviceId;
            _uriBuilder.Query = query.ToString();
            return _sendHttpRequest.SendGet<GenericReturnType>(_uriBuilder.Uri, request.BasicAuthorization, 60);
        }
    }
}
