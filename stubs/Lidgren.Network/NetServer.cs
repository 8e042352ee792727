// Stand-in for Lidgren.Network's NetServer: a peer that accepts incoming connections.
namespace Lidgren.Network
{
    public class NetServer : NetPeer
    {
        public NetServer(NetPeerConfiguration config) : base(config)
        {
            AcceptIncomingConnections = true;
        }

        /// <summary>
        /// Sends to every connection that is up; with none the message is dropped.
        /// </summary>
        public void SendToAll(NetOutgoingMessage msg, NetDeliveryMethod method)
        {
            foreach (var conn in Connections)
                SendMessage(msg, conn, method);
        }
    }
}
