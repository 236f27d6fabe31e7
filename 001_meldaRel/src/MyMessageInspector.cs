/*
 * Adds a token header and a username header to each outgoing WCF client request it inspects, and
 * prints each reply to the console. The constructor fixes the values once, then the client runtime
 * calls BeforeSendRequest before sending and AfterReceiveReply afterwards.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;

namespace meldaRel
{
    public class MyMessageInspector : IClientMessageInspector
    {
        private readonly string token;
        private readonly string username;
        private readonly string spassword;

        public MyMessageInspector(string token, string username, string spassword)
        {
            this.token = token;
            this.username = username;
            this.spassword = spassword;
        }

        public void AfterReceiveReply(ref System.ServiceModel.Channels.Message reply, object correlationState)
        {
            Console.WriteLine("SOAP Response: {0}", reply.ToString());
        }

        public object BeforeSendRequest(ref System.ServiceModel.Channels.Message request, IClientChannel channel)
        {
            // Both headers share one namespace, and each carries its string as the header body.
            System.ServiceModel.Channels.MessageHeader mh = System.ServiceModel.Channels.MessageHeader.CreateHeader("TokenHeader", "TokenNameSpace", token);
            request.Headers.Add(mh);
            System.ServiceModel.Channels.MessageHeader mh2 = System.ServiceModel.Channels.MessageHeader.CreateHeader("Username", "TokenNameSpace", username);
            request.Headers.Add(mh2);

            // No correlation state is kept, so AfterReceiveReply receives null.
            return null;
        }
    }
}
