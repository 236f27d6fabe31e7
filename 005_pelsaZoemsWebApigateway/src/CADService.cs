/*
 * Validates dispatch data requests and forwards them to the repository after writing a basic
 * authorization value onto each one. Every public method follows the same order: reject a null
 * request, reject blank ids or a non-positive ServiceId, then fetch the authorization value and
 * delegate. Input that fails a check therefore never triggers an authorization lookup. The
 * caller's request object is modified in place, and Dispose closes the authorization service taken
 * in the constructor.
 */
using pelsaZo.emsWebApi.gateway.DTO;
using pelsaZo.emsWebApi.gateway.Requests;
using System;

namespace pelsaZo.emsWebApi.gateway
{
	/// <summary>
	/// The CADService class is used for making requests/responses to the pelsaZoAPI server through the CADRepository class
	/// </summary>
	public class CADService : ICADService, IDisposable
    {
		private readonly ICADRepository _cadRepository;        
        private readonly IBasicAuthorizationService _basicAuthorizationService;
		/// <summary>
		/// Modular constructor that allows for the injection of the dependent classes
		/// </summary>
#pragma warning disable CA1063 // Implement IDisposable Correctly
        public CADService(
			ICADRepository cadRepository, 
            IBasicAuthorizationService basicAuthorizationService)
		{                        
			_cadRepository = cadRepository ?? throw new ArgumentNullException(nameof(cadRepository));
            _basicAuthorizationService = basicAuthorizationService ?? throw new ArgumentNullException(nameof(basicAuthorizationService));
		}
#pragma warning restore CA1063 // Implement IDisposable Correctly

        public GenericReturnType GetCADMobile(GetCADMobileRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (string.IsNullOrWhiteSpace(request.DeviceId))
            {
                throw new ArgumentNullException(nameof(request.DeviceId), "DeviceName cannot be a null or empty string.");
            }

            if (request.ServiceId < 1)
            {
                throw new ArgumentException("ServiceId must be a value greater than zero.", nameof(request.ServiceId));
            }
            
            // Replaces any BasicAuthorization the caller set; the repository sends this value with
            // the GET.
            request.BasicAuthorization = _basicAuthorizationService.GetBasicAuthorization();
            return _cadRepository.GetCADMobile(request);
        }

        /// <summary>
        /// Requires DeviceName, DispId and a positive ServiceId, the three values the repository
        /// places in the changes path.
        /// </summary>
        public GenericReturnType GetCADTsModified(GetCADTsModified_Request request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (string.IsNullOrWhiteSpace(request.DeviceName))
            {
                throw new ArgumentNullException(nameof(request.DeviceName), "DeviceName cannot be a null or empty string.");
            }

            if (request.ServiceId <= 0)
            {
                throw new ArgumentException("ServiceId must be a value greater than zero.", nameof(request.ServiceId));
            }

            if (string.IsNullOrWhiteSpace(request.DispId))
            {
                throw new ArgumentNullException(nameof(request.DispId), "DispId cannot be a null or empty string.");
            }
                        
            request.BasicAuthorization = _basicAuthorizationService.GetBasicAuthorization();
            return _cadRepository.GetCADTsModified(request);
        }

        /// <summary>
        /// Only ServiceId is checked because the summary path carries no other id.
        /// </summary>
        public GenericReturnType GetCADSummary(GetCADSummaryRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }
            
            if (request.ServiceId <= 0)
            {
                throw new ArgumentException("ServiceId must be a value greater than zero.", nameof(request.ServiceId));
            }
            
            request.BasicAuthorization = _basicAuthorizationService.GetBasicAuthorization();
            return _cadRepository.GetCADSummary(request);
        }

        /// <summary>
        /// The four checks cover every value the repository uses: ServiceId and DispatchId go in
        /// the path and DeviceId goes in the query.
        /// </summary>
        public GenericReturnType GetCADRow(GetCADRowRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (string.IsNullOrWhiteSpace(request.DeviceId))
            {
                throw new ArgumentNullException(nameof(request.DeviceId), "DeviceId cannot be a null or empty string.");
            }

            if (request.ServiceId <= 0)
            {
                throw new ArgumentException("ServiceId must be a value greater than zero.", nameof(request.ServiceId));
            }

            if (string.IsNullOrWhiteSpace(request.DispatchId))
            {
                throw new ArgumentNullException(nameof(request.DispatchId), "DispatchId cannot be a null or empty string.");
            }

            request.BasicAuthorization = _basicAuthorizationService.GetBasicAuthorization();
            return _cadRepository.GetCADRow(request);
        }
        #region Dispose Methods
        /// <summary>
        /// Closes the authorization service. The null-conditional call lets Dispose run even on a
        /// null field, although the constructor never leaves it null.
        /// </summary>
        public void Dispose()
        {
            _basicAuthorizationService?.Close();
        }
        #endregion
    }
}
