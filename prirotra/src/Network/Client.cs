/*
 * Connects a Lidgren client to one server, sending its ClientInfo as the hail, and rebuilds the
 * server's objects locally from constructor and remove messages. Start picks the endpoint to try.
 * HandleMsg turns status changes either into a one-time fallback connect or, on a final
 * disconnect, into clearing all objects, and it keeps ServerList up to date from discovery
 * answers. Data messages that are not about building or removing objects go on to Peer's handler.
 * RequestCreate and RequestRemove only ask; objects change when the server's message comes back.
 */
using System;
using System.Collections.Generic;
using System.Net;
using prirotra.Tools;
using Lidgren.Network;

namespace prirotra.Network
{
    /// <summary>
    /// A player's peer: connects to one server with its ClientInfo as hail, mirrors the server's
    /// objects and lists the servers that answer LAN discovery.
    /// </summary>
    public class Client : Peer
    {
        /// <summary>
        /// Rewritten into the hail on every Connect, together with the client's current unique
        /// identifier.
        /// </summary>
        readonly ClientInfo info;
        /// <summary>
        /// The internal endpoint to try once if the first connect fails; it is cleared when used,
        /// so a second failure ends in a normal disconnect.
        /// </summary>
        IPEndPoint fallback;
        /// <summary>
        /// Set by the first Connected status and never cleared here, so after any successful
        /// connection a disconnect no longer triggers the fallback.
        /// </summary>
        bool wasConnected;

        public NetClient NetClient { get; private set; }
        public override bool Connected => NetClient.ConnectionStatus == NetConnectionStatus.Connected;

        public Client(string username, string playername, NetPeerConfiguration config, Dictionary<char, NetObjConstructor> constructors) : base(config, constructors)
        {
            NetClient = new NetClient(Config);
            NetPeer = NetClient;
            info = new ClientInfo(username, playername);
        }

        /// <summary>
        /// Starts the peer; when a server's external endpoint is given it joins there, falling back
        /// to the internal one when that connect fails.
        /// </summary>
        public void Start(IPEndPoint externalMSRequestOnReady, IPEndPoint internalMSRequestOnReady)
        {
            base.Start();
            // With both endpoints given, the external one is tried first and the internal one is
            // kept as fallback. With only the internal one, it is tried directly and there is no
            // fallback. With neither, the peer starts without connecting.
            var first = externalMSRequestOnReady ?? internalMSRequestOnReady;
            fallback = externalMSRequestOnReady == null ? null : internalMSRequestOnReady;
            if (first != null)
                Connect(first.Address, first.Port);
        }

        public void Connect(IPAddress ip, int port)
        {
            if (ip == null)
            {
                Log("Cannot connect: no address", Logger.EventType.NetworkConnection);
                return;
            }
            info.UniqueIdentifier = NetClient.UniqueIdentifier;
            var hail = NetClient.CreateMessage();
            info.Write(hail);
            Log($"Connecting to {ip}:{port}", Logger.EventType.NetworkConnection);
            NetClient.Connect(new IPEndPoint(ip, port), hail);
        }

        public override void SendMessage(NetOutgoingMessage msg)
        {
            // Every client message goes reliable and ordered, so a create or remove request cannot
            // overtake an earlier one.
            NetClient.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// Asks the server to create an object of the given type; it arrives like every other object.
        /// </summary>
        public void RequestCreate(char header)
        {
            var msg = CreateDataMessage(DataMessageType.NetObjRequestCreate);
            // The header char travels as its 16-bit code, the same form readConstructor reads
            // back.
            msg.Write((ushort)header);
            SendMessage(msg);
        }

        public void RequestRemove(INetObj obj)
        {
            var msg = CreateDataMessage(DataMessageType.NetObjRequestRemove);
            msg.Write(obj.UID);
            SendMessage(msg);
        }

        public override void HandleMsg(NetIncomingMessage msg)
        {
            switch (msg.MessageType)
            {
                case NetIncomingMessageType.StatusChanged:
                    // The status message holds the new status byte followed by a reason string,
                    // and they must be read in this order.
                    var status = (NetConnectionStatus)msg.ReadByte();
                    Log($"Status changed: {status} ({msg.ReadString()})", Logger.EventType.NetworkConnection);
                    if (status == NetConnectionStatus.Connected)
                        wasConnected = true;
                    else if (status == NetConnectionStatus.Disconnected)
                    {
                        // Only a connect that never reached Connected falls back; the break skips
                        // the clearing below because a new attempt is under way.
                        if (!wasConnected && fallback != null)
                        {
                            var ep = fallback;
                            fallback = null;
                            Connect(ep.Address, ep.Port);
                            break;
                        }
                        // Final disconnect: the mirrored objects are dropped because the server no
                        // longer updates them.
                        RemoveAllObjects();
                        OnConnectionsChanged?.Invoke();
                    }
                    break;

                // A LAN server answered; it is joined where the answer came from.
                case NetIncomingMessageType.DiscoveryResponse:
                    var server = new ServerInfo();
                    server.Read(msg);
                    Log($"Found server '{server.Name}' at {msg.SenderEndPoint}");
                    // A server that answers again replaces its earlier entry, matched by endpoint,
                    // so repeated discovery does not list it twice.
                    ServerList.RemoveAll(s => msg.SenderEndPoint.Equals(s.ExtIP));
                    ServerList.Add(new ServerListInfo { ID = server.ServerID, Servername = server.Name, GameSettings = server.Game, ExtIP = msg.SenderEndPoint });
                    OnServerListChanged?.Invoke();
                    break;

                default:
                    base.HandleMsg(msg);
                    break;
            }
        }

        public override void HandleDataMsg(DataMessageType type, NetIncomingMessage msg)
        {
            switch (type)
            {
                case DataMessageType.NetObjConstructor:
                    readConstructor(msg);
                    break;

                case DataMessageType.NetObjMultipleConstructors:
                    // A 16-bit count precedes the constructors, which sit back to back in the
                    // message.
                    var count = msg.ReadInt16();
                    for (int i = 0; i < count; i++)
                    {
                        // An unknown type leaves the read position inside that object's data, so
                        // the remaining constructors are abandoned.
                        if (!readConstructor(msg))
                            break;
                    }
                    break;

                case DataMessageType.NetObjRemove:
                    var uid = msg.ReadUInt16();
                    if (objs.TryGetValue(uid, out var obj))
                        RemoveObject(obj);
                    else
                        Log($"Recieved remove for missing object UID '{uid}'");
                    break;

                default:
                    base.HandleDataMsg(type, msg);
                    break;
            }
        }

        // False when the type is unknown: nothing delimits the rest of the message then.
        bool readConstructor(NetIncomingMessage msg)
        {
            var header = (char)msg.ReadUInt16();
            var uid = msg.ReadUInt16();
            if (!constructors.TryGetValue(header, out var constructor))
            {
                Log($"Recieved constructor for unknown object header '{(ushort)header}'");
                return false;
            }
            // The UID is assigned before Read and AddObject, so both see the server's identifier.
            var obj = constructor();
            obj.UID = uid;
            obj.Read(msg);
            AddObject(obj);
            return true;
        }

        /// <summary>
        /// A client reaches every player through its server connection, so that is the one shown.
        /// </summary>
        public override void AttachClientInfo(ClientInfo client)
        {
            client.Connection = NetClient.ServerConnection;
            base.AttachClientInfo(client);
        }
    }
}
