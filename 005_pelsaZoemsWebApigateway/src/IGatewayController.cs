/*
 * Factory contract that builds the gateway services. Seven of its eight methods take the caller's
 * UserCredentials together with an IOktaOnlineAuthenticationService, so each of those services is
 * made for one set of credentials; CreateDocumentService takes neither. Six of the returned types
 * are IDisposable; the device key and support services are not.
 */
namespace pelsaZo.emsWebApi.gateway
{
    public interface IGatewayController
    {
        ICADService CreateCADService(UserCredentials userCredentials, IOktaOnlineAuthenticationService oktaAuthenticationService);
        IChartingService CreateChartService(UserCredentials userCredentials, IOktaOnlineAuthenticationService oktaAuthenticationService);
        IPatientService CreatePatientService(UserCredentials userCredentials, IOktaOnlineAuthenticationService oktaAuthenticationService);
        IDeviceService CreateDeviceService(UserCredentials userCredentials, IOktaOnlineAuthenticationService oktaAuthenticationService);
        IMobileService CreateMobileService(UserCredentials userCredentials, IOktaOnlineAuthenticationService oktaAuthenticationService);
        IDeviceKeyService CreateDeviceKeyService(UserCredentials userCredentials, IOktaOnlineAuthenticationService oktaAuthenticationService);
        IDocumentService CreateDocumentService();
        ISupportService CreateSupportService(UserCredentials userCredentials, IOktaOnlineAuthenticationService oktaAuthenticationService);
    }
}
