/*
 * Acts as the authoritative side: it assigns a UID to every object it adds, broadcasts creations
 * and removals to all clients, and relays client object updates to everyone. A newly connected
 * client first gets a snapshot of every object. Its ClientInfo is then read from the hail message
 * and added as an object. On disconnect that ClientInfo is removed but kept in disconnections
 * under its Lidgren identifier, so a reconnect reuses it. The server also answers LAN discovery
 * with its ServerInfo and keeps that info current through the master server list callbacks,
 * leaving everything else to Peer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using prirotra.Tools;
using Lidgren.Network;

namespace prirotra.Network
{
    public class Server : Peer
    {
        public NetServer NetServer { get; private set; }

        //ClientInfo's for clients that have disconnected and may reconnect keyed to their Uniqueidentifier
        protected Dictionary<long, ClientInfo> disconnections = new Dictionary<long, ClientInfo>();
        /// <summary>
        /// Starts at 1 because UID 0 marks an unassigned object; it advances on every AddObject
        /// call, even one that fails.
        /// </summary>
        ushort nextUID = 1;
        public ServerInfo Info { get; private set; }

        /// <summary>
        /// True only while Lidgren reports the Running status.
        /// </summary>
        public override bool Connected => NetServer.Status == NetPeerStatus.Running;
        public Server(string name, NetPeerConfiguration config, Dictionary<char, NetObjConstructor> constructors = null) : base(config, constructors)
        {
            NetServer = new NetServer(Config);
            NetPeer = NetServer;
            Info = new ServerInfo();
            Info.Name = name;
            Info.IP.Port = Config.Port;
            // The public endpoint is only filled in once the network thread reports that it has
            // started.
            Info.LocalIP = new IPEndPoint(NetworkInstance.GetMyIP(), Config.Port);
            Info.Game = config.AppIdentifier;


            masterServerList.OnServerAddedToList += () =>
            {
                // The master list's insert ID becomes this server's ServerID once the server is
                // registered there.
                Info.ServerID = masterServerList.LastInsertID;
            };

            masterServerList.OnBeforeSendServerInfo += () =>
            {
                // Refreshed just before the info is sent to the master list.
                Info.LastSeen = DateTime.Now;
            };
        }
        protected override void onNetworkThreadStarted()
        {
            base.onNetworkThreadStarted();
            Log("Fetching external IP");
            // Replaces Info.IP with the external address and the configured port. This runs inside
            // Update's message loop.
            Info.IP = new IPEndPoint(Net.GetExternalIP(5000), Config.Port);
        }
        public override void Start()
        {
            // Stamped before Lidgren starts, so StartTime is set before any traffic.
            Info.StartTime = DateTime.Now;
            base.Start();
        }

        public override void HandleMsg(NetIncomingMessage msg)
        {
            //A connection status changed
            var conn = msg.SenderConnection;
            switch (msg.MessageType)
            {
                case NetIncomingMessageType.StatusChanged:
                    //new status
                    NetConnectionStatus status = (NetConnectionStatus)msg.ReadByte();

                    if (status == NetConnectionStatus.Connected)
                    {
                        // The snapshot is sent before the client's own ClientInfo is added, so
                        // that ClientInfo reaches the new client afterwards through AddObject's
                        // broadcast; both use reliable ordered delivery.
                        SendAllObjects(conn);

                        //Get client info
                        ClientInfo info;
                        // A known identifier reuses the stored ClientInfo; its entry stays in
                        // disconnections.
                        if (disconnections.TryGetValue(conn.RemoteUniqueIdentifier, out info))
                            Log($"Client re-connected: {conn.RemoteUniqueIdentifier}", Logger.EventType.NetworkConnection);
                        else
                        {
                            Log($"New client connected: {conn.RemoteUniqueIdentifier}", Logger.EventType.NetworkConnection);
                            info = new ClientInfo();
                        }
                        // The hail message overwrites the info's fields, then the endpoint and
                        // identifier are taken from the live connection.
                        info.Read(msg.SenderConnection.RemoteHailMessage);
                        info.PublicIP = msg.SenderEndPoint;
                        info.UniqueIdentifier = msg.SenderConnection.RemoteUniqueIdentifier;
                        // A new ClientInfo, or one reset at disconnect, has UID 0, so AddObject
                        // gives it a fresh UID and sends its constructor to all clients.
                        if (info.UID == 0)//If there is no uid we need a new one
                            AddObject(info);//Send to clients please
                    }
                    else if (status == NetConnectionStatus.Disconnected)
                    {
                        //Get client info
                        Log($"Client disconnected: {conn.RemoteUniqueIdentifier}", Logger.EventType.NetworkConnection);
                        // Only clients present in connections are remembered; that map is filled
                        // through AttachClientInfo.
                        if (connections.TryGetValue(msg.SenderConnection.RemoteUniqueIdentifier, out var info))
                        {
                            //Remember for a possible reconnect
                            disconnections[info.UniqueIdentifier] = info;

                            //Not such an important member - letem go
                            RemoveObject(info);
                            // Reset only after RemoveObject has written the old UID into the
                            // removal broadcast; resetting first would send 0. The zero UID also
                            // lets a reconnect pass AddObject's check.
                            info.UID = 0;
                        }
                    }
                    else
                        Log("Client status changed: " + msg.SenderConnection.RemoteUniqueIdentifier + "-> " + status);
                    break;

                //A new client is seeking information
                case NetIncomingMessageType.DiscoveryRequest:
                    Log("Discovery request from: " + msg.SenderEndPoint, Logger.EventType.NetworkConnection);

                    //Create response
                    NetOutgoingMessage response = NetPeer.CreateMessage();
                    // The reply carries the serialized ServerInfo and goes straight to the
                    // requester's endpoint.
                    Info.Write(response);
                    NetPeer.SendDiscoveryResponse(response, msg.SenderEndPoint);
                    break;

                default:
                    base.HandleMsg(msg);
                    break;
            }
        }
        public override void HandleDataMsg(DataMessageType type, NetIncomingMessage msg)
        {
            Log($"Datamsg {DateTime.Now.ToString("HH:mm:ss.ff")}: {type}");
            switch (type)
            {
                //Bounce it along to other clients and apply it here too
                case DataMessageType.NetObjFullUpdate:
                case DataMessageType.NetObjValueUpdate:
                    // The raw bytes are forwarded to every connected client, the sender included,
                    // and then applied locally. Forwarding copies from the start of the buffer, so
                    // the type byte already consumed is still included.
                    ResendMessage(type, msg);
                    base.HandleDataMsg(type, msg);
                    break;

                //A request by a client to create a netobj
                case DataMessageType.NetObjRequestCreate:

                    //Construct new object
                    var initi = (char)msg.ReadUInt16();
                    if (!constructors.TryGetValue(initi, out var constructor))
                    {
                        Log($"Recieved create request for unknown object header '{(ushort)initi}'");
                        break;
                    }
                    var newObj = constructor();

                    //Tell everyone
                    AddObject(newObj);
                    break;

                //A request by a client to remove a netobj
                case DataMessageType.NetObjRequestRemove:
                    // An unknown UID is logged and ignored; otherwise RemoveObject removes it and
                    // broadcasts the removal.
                    var id = msg.ReadUInt16();
                    if (!objs.TryGetValue(id, out var obj))
                    {
                        Log($"Recieved remove request for missing object UID '{id}'");
                        break;
                    }
                    RemoveObject(obj);//Tell everyone
                    break;

                //Unhandled
                default:
                    base.HandleDataMsg(type, msg);
                    break;
            }
        }

        /// <summary>
        /// Layout: type byte, object count as a short, then for each object its header as a ushort,
        /// its UID and its own data.
        /// </summary>
        public void SendAllObjects(NetConnection connection)
        {
            var msg = CreateDataMessage(DataMessageType.NetObjMultipleConstructors);
            msg.Write((short)objs.Count);

            foreach (var kv in objs)
            {
                msg.Write((ushort)kv.Value.Header);
                msg.Write(kv.Value.UID);
                kv.Value.Write(msg);
            }

            NetPeer.SendMessage(msg, connection, NetDeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// Only objects without a UID are accepted. base.AddObject can still refuse if the new UID
        /// is already taken; in that case the UID stays on obj and the counter has already moved
        /// on.
        /// </summary>
        public override bool AddObject(INetObj obj)
        {
            if (obj.UID != 0)
                throw new Exception("Servers can only accept new objects to add");

            obj.UID = nextUID++;
            if (base.AddObject(obj))
            {
                // Constructor layout: type byte, header as a ushort, UID, then the object's data,
                // sent reliably and in order to all clients.
                var msg = CreateDataMessage(DataMessageType.NetObjConstructor);
                msg.Write((ushort)obj.Header);
                msg.Write(obj.UID);
                obj.Write(msg);
                NetServer.SendToAll(msg, NetDeliveryMethod.ReliableOrdered);
                return true;
            }
            Log("Server recieved object with UID above next planned UID. Client sending illegal requests?");
            return false;
        }
        public override void RemoveObject(INetObj obj)
        {
            // obj.UID is still intact after the base removal, so it can be written into the
            // broadcast.
            base.RemoveObject(obj);
            var msg = CreateDataMessage(DataMessageType.NetObjRemove);
            msg.Write(obj.UID);

            NetServer.SendToAll(msg, NetDeliveryMethod.ReliableOrdered);
        }

        public override void SendMessage(NetOutgoingMessage msg)
        {
            // Every outgoing message from the server goes to all connected clients with reliable
            // ordered delivery.
            NetServer.SendToAll(msg, NetDeliveryMethod.ReliableOrdered);
        }

        public void ResendMessage(DataMessageType type, NetIncomingMessage msg)
        {
            // Copies LengthBytes of the raw buffer from its start, regardless of how much of msg
            // has been read.
            var newMsg = NetPeer.CreateMessage(msg.LengthBytes);
            newMsg.Write(msg.Data, 0, msg.LengthBytes);
            SendMessage(newMsg);
        }
    }
}
