using Lidgren.Network;

namespace prirotra.Network
{
    /// <summary>
    /// Base of objects kept in sync by a peer. The server gives each its UID; Write and Read carry
    /// the whole state (Read must consume exactly what Write wrote), ReadValue one value.
    /// </summary>
    public class NetObj : INetObj
    {
        public const char ClassHeader = '\uFFF0';
        public static INetObj Constructor()
        {
            return new NetObj();
        }

        public ushort UID { get; set; }
        public Peer Peer { get; set; }
        public virtual char Header => ClassHeader;

        public virtual void Write(NetOutgoingMessage msg)
        {
        }
        public virtual void Read(NetIncomingMessage msg)
        {
        }
        public virtual void ReadValue(NetIncomingMessage msg)
        {
        }
        public virtual void AddContent()
        {
        }
        public virtual void RemoveContent()
        {
        }

        /// <summary>
        /// Sends the whole state: from a client to the server, which applies it and passes it on to
        /// every client; from the server to every client.
        /// </summary>
        public void SendFullUpdate()
        {
            var msg = Peer.CreateDataMessage(DataMessageType.NetObjFullUpdate);
            msg.Write(UID);
            Write(msg);
            Peer.SendMessage(msg);
        }
    }
}
