/*
 * Declares a mobile service client contract that combines WCF channel state, the service
 * operations and disposal, plus a factory that creates clients either for a given endpoint or for
 * token use.
 */
using System;
using System.ServiceModel;
using meldaRel.MobileServer;
using System.Xml.Serialization;

namespace meldaRel
{
    internal interface IMobileServiceClient : ICommunicationObject, IMobileService, IDisposable
    {
        System.ServiceModel.Description.ServiceEndpoint Endpoint { get; }
    }

    internal interface IMobileServiceClientFactory
    {
        IMobileServiceClient CreateMobileServiceClient(string endpoint);
        IMobileServiceClient CreateMobileServiceClientForToken();
    }
}
