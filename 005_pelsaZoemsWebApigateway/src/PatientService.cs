/*
 * Guards each patient query with argument checks, fetches an authorization string and passes the
 * request to the patient repository, returning its result. Checks come first, so a rejected
 * request never reaches the authorization callback or the network. GetPatientDataSet2 also reads
 * an optional timeout from app settings before forwarding. Dispose clears the authorization
 * callbacks.
 */
using pelsaZo.emsWebApi.gateway.Requests;
using System;
using System.Configuration;

namespace pelsaZo.emsWebApi.gateway
{
    public class PatientService : IPatientService, IDisposable
    {
        #region constructors
        public PatientService(IPatientRepository patientRepository, IBasicAuthorizationService basicAuthorizationService)
        {
            this._patientRepository = patientRepository ?? throw new ArgumentNullException(nameof(patientRepository));
            this._basicAuthorizationService = basicAuthorizationService ?? throw new ArgumentNullException(nameof(basicAuthorizationService));
        }
        #endregion
        #region methods

        public emsWebApi.gateway.DTO.GenericReturnType GetPatientDetails2(GetPatientDetails2Request request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // A search requires only ServiceId. DeviceId and the name, DOB and SSN filters pass
            // through unchecked.
            if (request.ServiceId < 1)
            {
                throw new ArgumentException("ServiceId must be a value greater than zero.", "ServiceId");
            }

            request.BasicAuthorization = _basicAuthorizationService.GetBasicAuthorization();
            return _patientRepository.GetPatientDetails2(request);
        }

        public emsWebApi.gateway.DTO.GenericReturnType GetPatientInfo2(GetPatientInfo2Request request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // Checks run in the order DeviceId, ServiceId, PatientId, so with DeviceId empty and
            // PatientId 0 the DeviceId error is thrown.
            if (string.IsNullOrWhiteSpace(request.DeviceId))
            {
                throw new ArgumentException("DeviceId cannot be a null or empty string.", "DeviceId");
            }

            if (request.ServiceId < 1)
            {
                throw new ArgumentException("ServiceId cannot be less than or equal to zero.", "ServiceId");
            }

            if (request.PatientId < 1)
            {
                throw new ArgumentException("PatientId cannot be less than or equal to zero.", "PatientId");
            }

            // Throws if the check handler returns false. Otherwise the value travels to the
            // repository on the request.
            request.BasicAuthorization = _basicAuthorizationService.GetBasicAuthorization();
            return _patientRepository.GetPatientInfo2(request);
        }

        public DTO.GenericReturnType GetPatientDataSet2(GetPatientDataSet2Request request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (request.ServiceId < 1)
            {
                throw new ArgumentException("ServiceId cannot be less than or equal to zero.", "ServiceId");
            }

            if (request.PatientId < 1)
            {
                throw new ArgumentException("patientId cannot be less than or equal to zero.", "PatientId");
            }

            if (request.UserId < 1)
            {
                throw new ArgumentException("userId cannot be less than or equal to zero.", "UserId");
            }

            if (string.IsNullOrWhiteSpace(request.DeviceId))
            {
                throw new ArgumentException("DeviceId cannot be a null or empty string.", "DeviceId");
            }

            // DLLVersion uses IsNullOrEmpty, so a value made only of spaces passes, while DeviceId
            // above rejects it.
            if (string.IsNullOrEmpty(request.DLLVersion))
            {
                throw new ArgumentException("DLLVersion cannot be a null or empty string.", "DLLVersion");
            }

            request.BasicAuthorization = _basicAuthorizationService.GetBasicAuthorization();
            // The setting overrides the request's timeout only when it parses as an int above 0.
            // For example, "120" sets 120, while a missing key, "abc" or "0" leaves
            // RequestTimeoutInSeconds as the caller set it.
            int requestTimeoutInSeconds = 0;
            if (int.TryParse(System.Configuration.ConfigurationManager.AppSettings.Get("PatientInfoDataRequestTimeoutInSeconds"), out requestTimeoutInSeconds) && requestTimeoutInSeconds > 0)
            {
                request.RequestTimeoutInSeconds = requestTimeoutInSeconds;
            }

            return _patientRepository.GetPatientDataSet2(request);
        }

        public int IsSubscriber(IsSubscriberRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // Checks run in the order PatientId, DispatchDateTime, ServiceId. DispatchDateTime is
            // only checked for being empty, not for its format.
            if (request.PatientId < 1)
            {
                throw new ArgumentException("patientId cannot be less than or equal to zero.", "PatientId");
            }

            if (string.IsNullOrEmpty(request.DispatchDateTime))
            {
                throw new ArgumentException("dispatchDateTime cannot be a null or empty string.", "DispatchDateTime");
            }

            if (request.ServiceId < 1)
            {
                throw new ArgumentException("serviceId cannot be less than or equal to zero.", "ServiceId");
            }

            // Reached only when every check passes. It throws if the check handler returns false.
            request.BasicAuthorization = _basicAuthorizationService.GetBasicAuthorization();
            return _patientRepository.IsSubscriber(request);
        }
        #endregion

        #region IDisposable
        public void Dispose()
        {
            if (_basicAuthorizationService != null)
            {
                // With BasicAuthorizationService, Close removes both callbacks, so later calls
                // would attach a null authorization string.
                _basicAuthorizationService.Close();
            }
        }
        #endregion

        #region fields
        /// <summary>
        /// Assigned only in the constructor, and it cannot be null afterwards.
        /// </summary>
        IPatientRepository _patientRepository;
        readonly IBasicAuthorizationService _basicAuthorizationService;
        #endregion
    }
}
