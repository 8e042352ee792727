/*
 * Shared base for both network roles: it wraps a Lidgren NetPeer, keeps replicated objects keyed
 * by a ushort UID and connected clients keyed by their Lidgren unique identifier. Update has to be
 * called repeatedly; it drains the incoming queue, sends each message through HandleMsg, which
 * passes data messages to HandleDataMsg by their leading type byte, and then polls the master
 * server list. A subclass must assign NetPeer in its constructor before Start, Update, discovery
 * or message creation is used. Log text is kept in LogHistory and also forwarded to the Logger and
 * to OnLog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using prirotra.Tools;
using Lidgren.Network;

namespace prirotra.Network
{
    public abstract class Peer
    {


        /// <summary>
        /// Equals 65535, the size of the ushort UID space used as the key of objs.
        /// </summary>
        public const ushort MaxObjects = ushort.MaxValue;

        /// <summary>
        /// Null until a subclass constructor assigns it; every method here that touches NetPeer
        /// depends on that.
        /// </summary>
        public NetPeer NetPeer { get; protected set; }
        public NetPeerConfiguration Config { get; private set; }
        public bool IsServer { get { return this is Server; } }
        public bool IsClient { get { return this is Client; } }
        public int ObjectCount => objs.Count;

        //State obtained from the master server
        public List<ServerListInfo> ServerList { get; private set; }  = new List<ServerListInfo>();

        public object Tag { get; set; }
        public ServerInfoEvent OnServerListChanged { get; set; }
        public EventVoid OnConnectionsChanged { get; set; }
        public StringEvent OnLog { get; set; }
        public abstract bool Connected { get; }
        public int ConnectionCount { get { return connections.Count; } }
        public List<string> LogHistory { get; private set; } = new List<string>();


        //IDs->Net objects
        protected Dictionary<ushort, INetObj> objs = new Dictionary<ushort, INetObj>();
        //UIDs of clients->Client info
        protected Dictionary<long, ClientInfo> connections = new Dictionary<long, ClientInfo>();
        protected Dictionary<char, NetObjConstructor> constructors;
        protected ServerList masterServerList;
        /// <summary>
        /// A null map is replaced by a new one. Otherwise the three built-in headers are written
        /// into the caller's own dictionary instance, overwriting any entries with the same keys.
        /// </summary>
        public Peer(NetPeerConfiguration config, Dictionary<char, NetObjConstructor> constructors)
        {
            Config = config;
            if (constructors == null)
                constructors = new Dictionary<char, NetObjConstructor>();

            this.constructors = constructors;
            constructors[NetObj.ClassHeader] = NetObj.Constructor;
            constructors[ClientInfo.ClassHeader] = ClientInfo.Constructor;
            constructors[ServerInfo.ClassHeader] = ServerInfo.Constructor;

            masterServerList = new ServerList(this, "http://master.gamelobby.example/serverlist.php");
            // ServerList is rebuilt from the master list's values on each change, so anything
            // added to it beforehand is dropped, and then listeners are told.
            masterServerList.OnDataChanged = () =>
            {
                ServerList.Clear();
                foreach (var kv in masterServerList.Data)
                    ServerList.Add(kv.Value);

                //Tell the host
                OnServerListChanged?.Invoke();
            };
            masterServerList.OnLog = (s) => Log(s);
        }

        public abstract void SendMessage(NetOutgoingMessage msg);

        public virtual void Start()
        {
            NetPeer.Start();
        }

        /// <summary>
        /// Each call handles every message queued so far. Recycle returns the message to Lidgren's
        /// pool, so handlers must not hold on to msg after they return.
        /// </summary>
        public virtual void Update()
        {
            //Read all available messages
            NetIncomingMessage msg;
            while ((msg = NetPeer.ReadMessage()) != null)
            {
                HandleMsg(msg);
                NetPeer.Recycle(msg);
            }

            //Update sub-things
            masterServerList.Update();
        }

        /// <summary>
        /// Hook for subclasses, called from HandleMsg when Lidgren logs "Network thread started";
        /// it does nothing here.
        /// </summary>
        protected virtual void onNetworkThreadStarted()
        {

        }

        public void DiscoverOnlineGames()
        {
            masterServerList.RefreshData();
        }
        public virtual void HandleMsg(NetIncomingMessage msg)
        {
            switch (msg.MessageType)
            {
                case NetIncomingMessageType.Data:
                    // The type byte is consumed here, so HandleDataMsg reads from the byte just
                    // after it.
                    HandleDataMsg((DataMessageType)msg.ReadByte(), msg);
                    break;

                case NetIncomingMessageType.DebugMessage:
                case NetIncomingMessageType.Error:
                case NetIncomingMessageType.ErrorMessage:
                case NetIncomingMessageType.WarningMessage:
                case NetIncomingMessageType.VerboseDebugMessage:
                    var s = msg.ReadString();
                    Log(s);

                    // Matched by exact text, so a different wording of Lidgren's log line would
                    // not trigger the hook.
                    if(s == "Network thread started")
                    {
                        onNetworkThreadStarted();
                    }
                    break;

                default:
                    //Unhandled type
                    Log($"Unhandled type: {msg.MessageType} -> {msg}");
                    break;
            }
        }

        public virtual void HandleDataMsg(DataMessageType type, NetIncomingMessage msg)
        {
            ushort uid;
            INetObj obj;
            switch (type)
            {
                //A full update of a netobj's data
                case DataMessageType.NetObjFullUpdate:
                    // Both update kinds begin with the object's UID; the object reads the rest of
                    // the payload itself. For an unknown UID the remaining bytes are left unread
                    // and only a log line is written.
                    uid = msg.ReadUInt16();
                    if (objs.TryGetValue(uid, out obj))
                        objs[uid].Read(msg);//Give the NetObj the message to read data from
                    else
                        Log($"Recieved update for missing object UID '{uid}'");
                    break;

                //An update to a single value of a netObj
                case DataMessageType.NetObjValueUpdate:
                    uid = msg.ReadUInt16();
                    if (objs.TryGetValue(uid, out obj))
                        obj.ReadValue(msg);
                    else
                        Log($"Recieved update for missing object UID '{uid}'");
                    break;

                //Ignored here
                case DataMessageType.CustomData:
                // Ignored at this level; the payload is not read.
                case DataMessageType.CommandLine:
                    break;

                //Unhandled
                default:
                    Log("Unhandled DataMessage type: " + type);
                    break;
            }
        }

        //ServerList management
        public void DiscoverLocalServers(int portFrom, int portTo, bool clearOldResults = true)
        {
            // Only the first port may clear the list, so ports 14242..14244 give one clear and
            // three discovery requests. If portFrom is greater than portTo, nothing is cleared or
            // sent.
            for (int p = portFrom; p <= portTo; p++)
                DiscoverLocalServers(p, clearOldResults && p == portFrom);
        }
        public void DiscoverLocalServers(int port, bool clearOldResults = true)
        {
            if (clearOldResults)
            {
                ServerList.Clear();
                OnServerListChanged?.Invoke();
            }

            // Responses are not returned here; they arrive later as incoming messages processed by
            // Update.
            NetPeer.DiscoverLocalPeers(port);
        }


        //Object management
        public virtual bool AddObject(INetObj obj)
        {
            // UID 0 means not yet assigned; Server gives the object its UID before calling this.
            if (obj.UID == 0)
                throw new Exception("Cannot add objects with invalid UID");

            // Set before the duplicate check, so a rejected object still refers to this peer.
            obj.Peer = this;

            // On a UID clash the existing object is kept; the header comparison changes only the
            // log text.
            if (objs.TryGetValue(obj.UID, out var other))
            {
                if (obj.Header == other.Header)
                {
                    Log("Ignored duplicate object. (Matching type)");
                }
                else
                {
                    Log("Ignored duplicate object. (NOT matching type!)");
                }

                return false;
            }

            objs.Add(obj.UID, obj);
            // AddContent runs after registration, so the object can already be found by its UID.
            obj.AddContent();
            return true;
        }

        public virtual void RemoveObject(INetObj obj)
        {
            // Content is removed first, then the entry, and Peer is cleared last.
            obj.RemoveContent();
            objs.Remove(obj.UID);
            obj.Peer = null;
        }
        /// <summary>
        /// The virtual RemoveObject is not called, so no per-object override logic runs (Server's
        /// removal broadcast, for example).
        /// </summary>
        public void RemoveAllObjects()
        {
            foreach (var kv in objs)
            {
                kv.Value.RemoveContent();
                kv.Value.Peer = null;
            }

            objs.Clear();
        }

        //Other
        public void Log(string msg, Logger.EventType type = Logger.EventType.NetworkEvent)
        {
            // The history keeps the raw text; the Logger and OnLog get the prefixed form such as
            // "Network.Server.<text>".
            LogHistory.Add(msg);
            msg = string.Format("Network.{0}{1}", ((this is Server) ? "Server." : "Client."), msg);
            Logger.Event(msg, this, type);
            OnLog?.Invoke(msg);
        }
        /// <summary>
        /// With 25 entries and lines = 10, descending gives indices 24 down to 15 and ascending 15
        /// up to 24. Fewer entries than lines gives all of them; lines of 0 or less gives an empty
        /// string.
        /// </summary>
        public string GetLatestLog(bool descending = true, int lines = 10)
        {
            var sb = new StringBuilder();

            if (descending)
            {
                for (int i = LogHistory.Count - 1; i >= Math.Max(0, LogHistory.Count - lines); i--)
                    sb.AppendLine(LogHistory[i]);
            }
            else
            {
                for (int i = Math.Max(0, LogHistory.Count - lines); i < LogHistory.Count; i++)
                    sb.AppendLine(LogHistory[i]);
            }

            return sb.ToString();
        }
        public void ForeachConnection(ClientInfoEvent action)
        {
            foreach (var kv in connections)
                action(kv.Value);
        }
        public string GetPlayerList()
        {
            var sb = new StringBuilder();

            // Round-trip time is in seconds, so it is multiplied by 1000 and printed as whole
            // milliseconds, or "null" when there is no connection. Both tags test IsLocal, so a
            // local entry shows "(local)(host)".
            foreach (var kv in connections)
                sb.AppendLine($"{kv.Value.PlayerName} {(kv.Value.IsLocal ? "(local)" : "")}{(kv.Value.IsLocal ? "(host)" : "")} : {(kv.Value.Connection == null ? "null" : ((kv.Value.Connection.AverageRoundtripTime * 1000).ToString("0")))}ms");

            return sb.ToString();
        }


        //Sending messages
        public NetOutgoingMessage CreateDataMessage(DataMessageType type)
        {
            // The type byte written first is the one HandleMsg reads back on receipt.
            var msg = NetPeer.CreateMessage();
            msg.Write((byte)type);

            return msg;
        }


        //Internal
        public virtual void AttachClientInfo(ClientInfo client)
        {
            // Dictionary.Add throws if a ClientInfo with the same identifier is already attached.
            // The search then links the matching Lidgren connection; if there is none, Connection
            // is left unchanged.
            connections.Add(client.UniqueIdentifier, client);

            foreach (var c in NetPeer.Connections)
            {
                if (c.RemoteUniqueIdentifier == client.UniqueIdentifier)
                {
                    client.Connection = c;
                    break;
                }
            }

            OnConnectionsChanged?.Invoke();
        }
        public virtual void RemoveClientInfo(ClientInfo client)
        {
            connections.Remove(client.UniqueIdentifier);
            OnConnectionsChanged?.Invoke();
        }
        public virtual void Shutdown(string bye)
        {
            // Objects are removed locally after the Lidgren shutdown, with no per-object network
            // messages.
            NetPeer.Shutdown(bye);
            RemoveAllObjects();
        }
        public override string ToString()
        {
            // The null-conditional lets this run before a subclass has assigned NetPeer.
            return $"{GetType().Name} {{ ID: {NetPeer?.UniqueIdentifier} }}";
        }
    }
}
