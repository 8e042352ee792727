// Stand-in for Lidgren.Network's NetClient: a peer with at most one connection, to a server.
using System;
using System.Net;

namespace Lidgren.Network
{
    public class NetClient : NetPeer
    {
        public NetClient(NetPeerConfiguration config) : base(config)
        {
        }

        public NetConnection ServerConnection => FirstConnection;

        /// <summary>
        /// Status of the server connection; Disconnected when there is none.
        /// </summary>
        public NetConnectionStatus ConnectionStatus => ServerConnection?.Status ?? NetConnectionStatus.Disconnected;

        public override NetConnection Connect(IPEndPoint remoteEndPoint, NetOutgoingMessage hailMessage)
        {
            if (ServerConnection != null)
                throw new InvalidOperationException("Connect attempt failed; Already connected");
            return base.Connect(remoteEndPoint, hailMessage);
        }

        public void SendMessage(NetOutgoingMessage msg, NetDeliveryMethod method)
        {
            SendMessage(msg, ServerConnection, method);
        }
    }
}
