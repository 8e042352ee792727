using System.Net;
using Lidgren.Network;

namespace prirotra.Network
{
    /// <summary>
    /// Callback that receives a client's info.
    /// </summary>
    public delegate void ClientInfoEvent(ClientInfo info);

    /// <summary>
    /// One player in a session: sent by a client as its connect hail, then added by the server as a
    /// synced object, which fills the peers' player lists.
    /// </summary>
    public class ClientInfo : INetObj
    {
        public const char ClassHeader = '\uFFF1';
        public static INetObj Constructor()
        {
            return new ClientInfo();
        }

        public ushort UID { get; set; }
        public Peer Peer { get; set; }
        public char Header => ClassHeader;

        public string UserName { get; private set; }
        public string PlayerName { get; private set; }
        /// <summary>
        /// The client peer's NetPeer.UniqueIdentifier.
        /// </summary>
        public long UniqueIdentifier { get; set; }
        /// <summary>
        /// Where the server sees the client; null until the server has set it.
        /// </summary>
        public IPEndPoint PublicIP { get; set; }
        public NetConnection Connection { get; set; }

        /// <summary>
        /// On a client its own entry; on a server a player on the same machine.
        /// </summary>
        public bool IsLocal
        {
            get
            {
                if (Peer == null)
                    return false;
                if (Peer.IsServer)
                    return PublicIP != null && IPAddress.IsLoopback(PublicIP.Address);
                return UniqueIdentifier == Peer.NetPeer.UniqueIdentifier;
            }
        }

        public ClientInfo()
        {
        }

        public ClientInfo(string userName, string playerName)
        {
            UserName = userName;
            PlayerName = playerName;
        }

        public void Write(NetOutgoingMessage msg)
        {
            msg.Write(UserName);
            msg.Write(PlayerName);
            msg.Write(UniqueIdentifier);
            msg.Write(PublicIP != null);
            if (PublicIP != null)
                msg.Write(PublicIP);
        }

        public void Read(NetIncomingMessage msg)
        {
            UserName = msg.ReadString();
            PlayerName = msg.ReadString();
            UniqueIdentifier = msg.ReadInt64();
            PublicIP = msg.ReadBoolean() ? msg.ReadIPEndPoint() : null;
        }

        public void ReadValue(NetIncomingMessage msg)
        {
        }

        public void AddContent()
        {
            Peer.AttachClientInfo(this);
        }

        public void RemoveContent()
        {
            Peer.RemoveClientInfo(this);
        }
    }
}
