/*
 * Validates a device status request field by field, fetches an authorization string and hands the
 * request to the device repository. Validation runs before authorization, so a malformed request
 * throws ArgumentException without ever running the authorization check. Disposing closes the
 * authorization service and clears its callbacks.
 */
using pelsaZo.emsWebApi.gateway.Requests;
using System;

namespace pelsaZo.emsWebApi.gateway
{
    public class DeviceService : IDeviceService, IDisposable
    {
        #region constructors
        public DeviceService(IDeviceRepository deviceRepository, IBasicAuthorizationService basicAuthorizationService)
        {
            this._deviceRepository = deviceRepository ?? throw new System.ArgumentNullException(nameof(deviceRepository));
            this._basicAuthorizationService = basicAuthorizationService ?? throw new System.ArgumentNullException(nameof(basicAuthorizationService));
        }
        #endregion

        #region methods

        #region public
        public void UpdateDeviceStatus(UpdateDeviceStatusRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // Each check throws on the first bad field, in this order, so with both DeviceId empty
            // and ServiceId 0 the DeviceId error is reported.
            if (string.IsNullOrWhiteSpace(request.DeviceId))
            {
                throw new ArgumentException("DeviceId cannot be a null or empty string.", "DeviceId");
            }

            // ServiceId and UserID must be at least 1, so a value of 0 throws.
            if (request.ServiceId < 1)
            {
                throw new ArgumentException("ServiceId cannot be 0 or less than zero.", "ServiceId");
            }

            if (string.IsNullOrWhiteSpace(request.Version))
            {
                throw new ArgumentException("Version cannot be a null or empty string.", "Version");
            }

            if (request.UserID < 1)
            {
                throw new ArgumentException("UserID cannot be 0 or less than zero.", "UserID");
            }

            // NumCharts accepts -1 and anything above it. Only -2 and lower throw.
            if (request.NumCharts < -1)
            {
                throw new ArgumentException("NumCharts cannot be less than zero.", "NumCharts");
            }

            if (string.IsNullOrWhiteSpace(request.OS))
            {
                throw new ArgumentException("OS cannot be a null or empty string.", "OS");
            }

            if (string.IsNullOrWhiteSpace(request.LastLoginTime))
            {
                throw new ArgumentException("lastLoginTime cannot be a null or empty string.", "LastLoginTime");
            }

            if (string.IsNullOrWhiteSpace(request.LastLogoutTime))
            {
                throw new ArgumentException("LastLogoutTime cannot be a null or empty string.", "LastLogoutTime");
            }

            // The call throws if the check handler returns false. Otherwise the result is written
            // onto the caller's request object, and the repository reads it from there.
            request.BasicAuthorization = _basicAuthorizationService.GetBasicAuthorization();
            _deviceRepository.UpdateDeviceStatus(request);
        }

        #endregion

        #region IDisposable
        public void Dispose()
        {
            if (_basicAuthorizationService != null)
            {
                // With BasicAuthorizationService, Close clears both callbacks, so a later
                // UpdateDeviceStatus on this instance would send a null authorization string.
                _basicAuthorizationService.Close();
            }
        }
        #endregion

        #endregion

        readonly IDeviceRepository _deviceRepository;
        readonly IBasicAuthorizationService _basicAuthorizationService;
    }
}
