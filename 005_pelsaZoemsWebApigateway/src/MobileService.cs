/*
 * Checks mobile-update requests, attaches an authorization string and forwards them to the mobile
 * repository, returning the repository's string unchanged. Checks run before the authorization
 * call, so bad input fails without reaching the check handler or the network. Dispose clears the
 * authorization callbacks.
 */
using pelsaZo.emsWebApi.gateway.Requests;
using System;

namespace pelsaZo.emsWebApi.gateway
{
    public class MobileService : IMobileService, IDisposable
    {
        #region constructors
        public MobileService(IMobileRepository mobileRepository, IBasicAuthorizationService basicAuthorizationService)
        {
            this._mobileRepository = mobileRepository ?? throw new System.ArgumentNullException(nameof(mobileRepository));
            this._basicAuthorizationService = basicAuthorizationService ?? throw new System.ArgumentNullException(nameof(basicAuthorizationService));
        }
        #endregion
        #region IDisposable
        public void Dispose()
        {
            // With BasicAuthorizationService, Close removes both callbacks. Later calls on this
            // service would then attach a null authorization string.
            if (_basicAuthorizationService != null)
            {
                _basicAuthorizationService.Close();
            }
        }
        #endregion
        public string GetMobileAutomaticUpdateConfig(GetMobileAutomaticUpdateConfigRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // VersionNumber becomes a path segment in the repository, so it must hold text. It is
            // checked before ServiceId, so when both are bad the VersionNumber error is the one
            // thrown.
            if (string.IsNullOrWhiteSpace(request.VersionNumber))
            {
                throw new ArgumentException("Version cannot be a null or empty string.", "VersionNumber");
            }

            // ServiceId must be 1 or more. BitVersion is passed through unchecked.
            if (request.ServiceId < 1)
            {
                throw new ArgumentException("ServiceId cannot be 0 or less than zero.", "ServiceId");
            }

            // Throws if the check handler returns false. Otherwise the value, possibly null,
            // reaches the repository through the request.
            request.BasicAuthorization = _basicAuthorizationService.GetBasicAuthorization();
            return _mobileRepository.GetMobileAutomaticUpdateConfig(request);
        }

        public string GetMobileExportDataPath(GetMobileExportDataPathRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // Runs the same checks as GetMobileAutomaticUpdateConfig, in the same order.
            if (string.IsNullOrWhiteSpace(request.VersionNumber))
            {
                throw new ArgumentException("Version cannot be a null or empty string.", "VersionNumber");
            }

            if (request.ServiceId < 1)
            {
                throw new ArgumentException("ServiceId cannot be 0 or less than zero.", "ServiceId");
            }

            // Fetched only after both checks pass.
            request.BasicAuthorization = _basicAuthorizationService.GetBasicAuthorization();
            return _mobileRepository.GetMobileExportDataPath(request);
        }

        readonly IMobileRepository _mobileRepository;
        readonly IBasicAuthorizationService _basicAuthorizationService;
    }
}
