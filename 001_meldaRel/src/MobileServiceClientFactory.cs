/*
 * Creates WCF mobile service clients: one for an endpoint configuration named by the caller, the
 * other always for the fixed token-login endpoint configuration.
 */
using meldaRel.MobileServer;

namespace meldaRel
{
    internal class MobileServiceClientFactory : IMobileServiceClientFactory
    {
        private const string tokenEndpoint = "XMLBasedMobileComm";

        public IMobileServiceClient CreateMobileServiceClient(string endpoint)
        {
            return new MobileServer.MobileServiceClient(endpoint);
        }

        public IMobileServiceClient CreateMobileServiceClientForToken()
        {
            return new MobileServer.MobileServiceClient(tokenEndpoint);
        }
    }
}
