/*
 * Builds the gateway's client services. Each one is paired with a repository that shares this
 * controller's configuration and HTTP sender. For services that take credentials, each call makes
 * a new BasicAuthorizationService, wires it to the caller's CheckOktaAuthorizationEvent as the
 * veto and to BasicAuthorizationHelper as the value builder, and hands it to the service. Building
 * a repository reads the synchronization address, so the first factory call may load it from app
 * settings.
 */
using pelsaZo.RESTService;
using System;

namespace pelsaZo.emsWebApi.gateway
{
    public class GatewayController : IGatewayController
    {
        #region constructors
        public GatewayController(IGatewayConfiguration gatewayConfiguration, ISendHttpRequest sendHttpRequest)
        {
            _gatewayConfiguration = gatewayConfiguration ?? throw new ArgumentNullException(nameof(gatewayConfiguration));
            _sendHttpRequest = sendHttpRequest ?? throw new ArgumentNullException(nameof(sendHttpRequest));
        }
        #endregion

        #region methods
        public ICADService CreateCADService(UserCredentials userCredentials, IOktaOnlineAuthenticationService oktaAuthenticationService)
        {
            // The instance is fresh, so each += leaves exactly one handler per event, and that
            // handler's return value is the one GetBasicAuthorization uses.
            IBasicAuthorizationService basicAuthorizationService = new BasicAuthorizationService(userCredentials);
            basicAuthorizationService.OnBasicAuthorizationRequired += oktaAuthenticationService.CheckOktaAuthorizationEvent;
            basicAuthorizationService.OnCreateAuthorization += BasicAuthorizationHelper.CreateBasicAuthorization;
            // Every repository gets the same configuration object, so an address loaded once is
            // reused by all services built here.
            return new CADService(new CADRepository(this._gatewayConfiguration, this._sendHttpRequest), basicAuthorizationService);
        }
        public IChartingService CreateChartService(UserCredentials userCredentials, IOktaOnlineAuthenticationService oktaAuthenticationService)
        {
            IBasicAuthorizationService basicAuthorizationService = new BasicAuthorizationService(userCredentials);
            basicAuthorizationService.OnBasicAuthorizationRequired += oktaAuthenticationService.CheckOktaAuthorizationEvent;
            basicAuthorizationService.OnCreateAuthorization += BasicAuthorizationHelper.CreateBasicAuthorization;
            return new ChartingService(new ChartingRepository(this._gatewayConfiguration, _sendHttpRequest), basicAuthorizationService);
        }
        public IDeviceService CreateDeviceService(UserCredentials userCredentials, IOktaOnlineAuthenticationService oktaAuthenticationService)
        {
            // Same wiring as CreateCADService. The returned DeviceService closes this
            // authorization service when it is disposed.
            IBasicAuthorizationService basicAuthorizationService = new BasicAuthorizationService(userCredentials);
            basicAuthorizationService.OnBasicAuthorizationRequired += oktaAuthenticationService.CheckOktaAuthorizationEvent;
            basicAuthorizationService.OnCreateAuthorization += BasicAuthorizationHelper.CreateBasicAuthorization;
            return new DeviceService(new DeviceRepository(this._gatewayConfiguration, this._sendHttpRequest), basicAuthorizationService);
        }
        public IPatientService CreatePatientService(UserCredentials userCredentials, IOktaOnlineAuthenticationService oktaAuthenticationService)
        {
            // Same wiring as CreateCADService. PatientService validates each request before asking
            // this authorization service for a value.
            IBasicAuthorizationService basicAuthorizationService = new BasicAuthorizationService(userCredentials);
            basicAuthorizationService.OnBasicAuthorizationRequired += oktaAuthenticationService.CheckOktaAuthorizationEvent;
            basicAuthorizationService.OnCreateAuthorization += BasicAuthorizationHelper.CreateBasicAuthorization;
            return new PatientService(new PatientRepository(this._gatewayConfiguration, this._sendHttpRequest), basicAuthorizationService);
        }
        public IMobileService CreateMobileService(UserCredentials userCredentials, IOktaOnlineAuthenticationService oktaAuthenticationService)
        {
            // Same wiring as CreateCADService. MobileService clears these callbacks when it is
            // disposed.
            IBasicAuthorizationService basicAuthorizationService = new BasicAuthorizationService(userCredentials);
            basicAuthorizationService.OnBasicAuthorizationRequired += oktaAuthenticationService.CheckOktaAuthorizationEvent;
            basicAuthorizationService.OnCreateAuthorization += BasicAuthorizationHelper.CreateBasicAuthorization;
            return new MobileService(new MobileRepository(this._gatewayConfiguration, this._sendHttpRequest), basicAuthorizationService);
        }
        public IDeviceKeyService CreateDeviceKeyService(UserCredentials userCredentials, IOktaOnlineAuthenticationService oktaAuthenticationService)
        {
            var basicAuthorizationService = new BasicAuthorizationService(userCredentials);
            basicAuthorizationService.OnBasicAuthorizationRequired += oktaAuthenticationService.CheckOktaAuthorizationEvent;
            basicAuthorizationService.OnCreateAuthorization += BasicAuthorizationHelper.CreateBasicAuthorization;
            return new DeviceKeyService(new DeviceKeyRepository(_gatewayConfiguration, _sendHttpRequest));
        }

        /// <summary>
        /// Needs no credentials: the document service gets only a repository and no authorization
        /// callbacks.
        /// </summary>
        public IDocumentService CreateDocumentService()
        {
            return new DocumentService(new DocumentRepository(this._gatewayConfiguration, this._sendHttpRequest));
        }
        public ISupportService CreateSupportService(UserCredentials userCredentials, IOktaOnlineAuthenticationService oktaAuthenticationService)
        {
            IBasicAuthorizationService basicAuthorizationService = new BasicAuthorizationService(userCredentials);
            basicAuthorizationService.OnBasicAuthorizationRequired += oktaAuthenticationService.CheckOktaAuthorizationEvent;
            basicAuthorizationService.OnCreateAuthorization += BasicAuthorizationHelper.CreateBasicAuthorization;
            // GetSynchronizationUrl is called first so that the property is filled. It
            // is filled only after GetSynchronizationUrl has run (for example, when any repository
            // is built) or after it is set directly. A null Uri makes the UriBuilder constructor
            // throw.
            _gatewayConfiguration.GetSynchronizationUrl();
            // SupportService takes the bare base address rather than a repository and builds its
            // own UriBuilder from it.
            return new SupportService(_gatewayConfiguration.BaseSynchronizationUrl, _sendHttpRequest, basicAuthorizationService);
        }
        #endregion

        /// <summary>
        /// Both fields are public and writable. Services already built keep the configuration and
        /// sender they were given, because repositories store the references at construction.
        /// </summary>
        public IGatewayConfiguration _gatewayConfiguration;
        public ISendHttpRequest _sendHttpRequest;
    }
}
