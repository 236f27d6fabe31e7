/*
 * An IEndpointBehavior that keeps a token, a user name and a password from its constructor and,
 * when applied to a client endpoint, adds a MyMessageInspector built from those three values. Its
 * binding, dispatch and validation hooks are empty, so it affects only the client runtime.
 */
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace meldaRel
{
    /// <summary>
    /// Puts a MyMessageInspector on the client, so every SOAP call carries the token and user name
    /// headers.
    /// </summary>
    public class EndpointBehavior : IEndpointBehavior
    {
        private readonly string token;
        private readonly string username;
        private readonly string spassword;

        public EndpointBehavior(string token, string username, string spassword)
        {
            this.token = token;
            this.username = username;
            this.spassword = spassword;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            // A new inspector is created each time the behavior is applied to a client runtime.
            clientRuntime.MessageInspectors.Add(new MyMessageInspector(token, username, spassword));
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
