/*
 * Checks document requests and passes them to the document repository unchanged. Every method
 * rejects a null request, a blank DeviceId and a non-positive ServiceId. The list-by-parent and
 * data methods also need a positive ParentId or DocId. Unlike the chart and CAD services, this
 * service writes no BasicAuthorization onto the request, so the repository sends whatever value
 * the caller set.
 */
using pelsaZo.emsWebApi.gateway.DTO;
using pelsaZo.emsWebApi.gateway.Requests;
using System;

namespace pelsaZo.emsWebApi.gateway
{
    /// <summary>
    /// The DocumentService class is used for making requests/responses to the evteza API server
    /// </summary>
#pragma warning disable CA1063 // Implement IDisposable Correctly
    public class DocumentService : IDocumentService, IDisposable
#pragma warning restore CA1063 // Implement IDisposable Correctly
    {
        private readonly IDocumentRepository _documentRepository;       

        public DocumentService(IDocumentRepository documentRepository)
        {
            _documentRepository = documentRepository ?? throw new ArgumentNullException(nameof(documentRepository));
        }

        /// <summary>
        /// DeviceId and ServiceId are the only values the repository uses for the full list: one
        /// goes in the query and the other in the path.
        /// </summary>
        public GenericReturnType GetDocumentList(GetDocumentListRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (string.IsNullOrWhiteSpace(request.DeviceId))
            {
                throw new ArgumentNullException(nameof(request.DeviceId), "DeviceName cannot be a null or empty string.");
            }

            if (request.ServiceId <= 0)
            {
                throw new ArgumentException("ServiceId must be a value greater than zero.", nameof(request.ServiceId));
            }

            return _documentRepository.GetDocumentList(request);
        }

        public GenericReturnType GetDocumentListByParent(GetDocumentListByParentRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (string.IsNullOrWhiteSpace(request.DeviceId))
            {
                throw new ArgumentNullException(nameof(request.DeviceId), "DeviceName cannot be a null or empty string.");
            }

            if (request.ServiceId <= 0)
            {
                throw new ArgumentException("ServiceId must be a value greater than zero.", nameof(request.ServiceId));
            }

            // ParentId becomes the last path segment, so zero or a negative id is refused before
            // any call is made.
            if (request.ParentId <= 0)
            {
                throw new ArgumentNullException(nameof(request.ParentId), "ParentId must be a value greater than zero.");
            }

            return _documentRepository.GetDocumentListByParent(request);
        }

        public GenericReturnType GetDocumentData(GetDocumentDataRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }
            if (string.IsNullOrWhiteSpace(request.DeviceId))
            {
                throw new ArgumentNullException(nameof(request.DeviceId), "DeviceName cannot be a null or empty string.");
            }

            if (request.ServiceId <= 0)
            {
                throw new ArgumentException("ServiceId must be a value greater than zero.", nameof(request.ServiceId));
            }

            // DocId selects the document in the Data path, so it must be positive.
            if (request.DocId <= 0)
            {
                throw new ArgumentNullException(nameof(request.DocId), "DocId must be a value greater than zero..");
            }

            return _documentRepository.GetDocumentData(request);
        }
        /// <summary>
        /// This class closes nothing, so disposing it has no effect, and the repository is not
        /// disposed.
        /// </summary>
        public void Dispose()
        {
            
        }
    }
}
