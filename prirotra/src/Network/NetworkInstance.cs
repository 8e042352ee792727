/*
 * Wraps a Lidgren server, a client, or both behind one object, so a game can host, join, or host
 * and join itself through loopback. Setup order matters: SetPlayer must come before anything that
 * starts a client, and Update must be called regularly to pump whichever peers exist. Server and
 * client events are routed through private handlers into this instance's own events, and every log
 * line is kept in a bounded history. Status and ServerList are worked out on each read from which
 * peers exist and their Lidgren state.
 */
using Lidgren.Network;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using prirotra.Tools;
using static prirotra.Tools.MiscExtensions;

namespace prirotra.Network
{
    /// <summary>
    /// A 'network instance' is a class that represents a the combination Server / Client single player listen server.
    /// </summary>
    public class NetworkInstance
    {
        public const string DefaultMasterServer = "http://master.gamehost.example/";

        public NetPeerConfiguration Config { get; private set; }
        /// <summary>
        /// Checks in this order: both peers, client only, server only. With both, it counts as
        /// connected only when the server is running and the client is connected.
        /// </summary>
        public NetworkInstanceStatus Status
        {
            get
            {
                if (Server != null && Client != null)
                {
                    if (Server.NetServer.Status == NetPeerStatus.Running && Client.NetClient.ConnectionStatus == NetConnectionStatus.Connected)
                        return NetworkInstanceStatus.ListenServerConnected;
                    else
                        return NetworkInstanceStatus.ListenServerDisconnected;
                }
                else if (Client != null)
                {
                    if (Client.NetClient.ConnectionStatus == NetConnectionStatus.Connected)
                        return NetworkInstanceStatus.ClientConnected;
                    else
                        return NetworkInstanceStatus.ClientDisconnected;
                }
                else if (Server != null)
                {
                    if (Server.NetServer.Status == NetPeerStatus.Running)
                        return NetworkInstanceStatus.DedicatedServerConnected;
                    else
                        return NetworkInstanceStatus.DedicatedServerDisconnected;
                }
                else
                    return NetworkInstanceStatus.NotStarted;

            }
        }
        public List<string> LogHistory { get; private set; } = new List<string>();
        public Server Server { get; private set; }
        public Client Client { get; private set; }

        /// <summary>
        /// The server's list wins whenever a server exists, so a listen server reports the server's
        /// list. With no peers, the same empty instance list is returned.
        /// </summary>
        public List<ServerListInfo> ServerList
        {
            get
            {
                if (Server == null)
                {
                    if (Client != null)
                    {
                        return Client.ServerList;
                    }

                    return deadList;
                }
                else
                {
                    return Server.ServerList;
                }
            }
        }
        public ServerInfoEvent OnServerListChanged { get; set; }
        public EventVoid OnConnectionsChanged { get; set; }

        public StringEvent OnLog { get; set; }

        public NetObjConstructorCollection Constructors { get; set; }

        public string Username { get; private set; }
        public string Playername { get; private set; }

        /// <summary>
        /// Returned by ServerList when no peer exists; nothing here ever fills it.
        /// </summary>
        private List<ServerListInfo> deadList = new List<ServerListInfo>();

        /// <summary>
        /// Changes the passed configuration itself, enabling unconnected data and NAT introduction
        /// messages, so a caller reusing that object sees those settings too.
        /// </summary>
        public NetworkInstance(NetPeerConfiguration config, NetObjConstructorCollection constructors = null)
        {
            Constructors = constructors;
            Config = config;
            config.EnableMessageType(NetIncomingMessageType.UnconnectedData);
            config.EnableMessageType(NetIncomingMessageType.NatIntroductionSuccess);
        }

        public NetworkInstance(string appIdentifier, ushort port, NetObjConstructorCollection constructors = null) :
            this(new NetPeerConfiguration(appIdentifier) { Port = port }, constructors)
        {

        }

        /// <summary>
        /// Throws if either name is null or empty. startClient checks these are set, so this must
        /// run before JoinGame, StartListenServer, or discovery without a server.
        /// </summary>
        public void SetPlayer(string username, string playername)
        {
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(playername))
            {
                throw new Exception("Names cannot be null or empty!");
            }
            Username = username;
            Playername = playername;

        }

        public void Update()
        {
            Server?.Update();
            Client?.Update();
        }

        /// <summary>
        /// Hosts, then connects its own client to 127.0.0.1. Port -1 makes JoinGame use
        /// Config.Port, the port the server was just started on.
        /// </summary>
        public void StartListenServer(string serverName)
        {
            StartDedicatedServer(serverName);
            JoinGame(new IPAddress(new byte[] { 127, 0, 0, 1 }), -1);
        }

        /// <summary>
        /// Creates and starts a server on Config, then routes its list, connection and log events
        /// into this instance.
        /// </summary>
        public void StartDedicatedServer(string name)
        {
            Server = new Server(name, Config, Constructors);
            Server.Start();
            Server.OnServerListChanged += serverListChanged;
            Server.OnConnectionsChanged += connectionsChanged;
            Server.OnLog += onLog;
        }

        /// <summary>
        /// Discovery goes through the server when one exists; otherwise it goes through a client,
        /// which getPeer starts if needed.
        /// </summary>
        public void DiscoverLocalGames()
        {
            getPeer().DiscoverLocalServers(Config.Port,true);
        }

        public void DiscoverOnlineGames()
        {
            getPeer().DiscoverOnlineGames();
        }

        /// <summary>
        /// Starting a client here throws when SetPlayer has not been called.
        /// </summary>
        private Peer getPeer()
        {
            if (Server != null)
            {
                return Server;
            }
            else
            {
                if (Client == null)
                    startClient();

                return Client;
            }
        }

        /// <summary>
        /// Starts a fresh client without calling Connect, handing both endpoints to Client.Start as
        /// the endpoints to request once it is ready.
        /// </summary>
        public void JoinGame(IPEndPoint externalServer, IPEndPoint internalServer)
        {
            startClient(externalServer, internalServer);
        }

        /// <summary>
        /// Returns false without connecting when the text is empty, whitespace, or does not resolve
        /// to an address. Otherwise it connects and returns true.
        /// </summary>
        public bool JoinGame(string ipOrHostname, int port = -1)
        {
            IPAddress ip = string.IsNullOrWhiteSpace(ipOrHostname) ? null : NetUtility.Resolve(ipOrHostname);
            if (ip == null)
                return false;
            JoinGame(ip, port);
            return true;
        }

        public void JoinGame(IPEndPoint ip)
        {
            JoinGame(ip.Address, ip.Port);
        }

        /// <summary>
        /// -1 means the configured port. A new client is always started before connecting,
        /// replacing any existing one.
        /// </summary>
        public void JoinGame(IPAddress ip, int port = -1)
        {
            if (port == -1)
            {
                port = Config.Port;
            }

            startClient();
            Client.Connect(ip, port);
        }

        /// <summary>
        /// The client uses a clone of Config with port 0, so it binds to any free local port and
        /// doesn't clash with a server bound on Config.Port in the same process. Any earlier client
        /// is shut down first and then replaced.
        /// </summary>
        private void startClient(IPEndPoint externalMSRequestOnReady = null, IPEndPoint internalMSRequestOnReady = null)
        {
            if (Username == null || Playername == null)
                throw new Exception("Must call SetPlayer() first!");

            if (Client != null)
            {
                Client.NetClient.Shutdown("User Quit");
            }

            var cfg = Config.Clone();
            cfg.Port = 0;

            Client = new Client(Username, Playername, cfg, Constructors);

            Client.OnServerListChanged += serverListChanged;
            Client.OnConnectionsChanged += connectionsChanged;
            Client.OnLog += onLog;

            Client.Start(externalMSRequestOnReady , internalMSRequestOnReady);
        }

        /// <summary>
        /// With both peers, the line is logged through each. With neither, it goes straight into
        /// the history and OnLog.
        /// </summary>
        public void Log(string str)
        {
            if (Server != null)
            {
                Server.Log(str, Logger.EventType.NetworkEvent);
            }
            if (Client != null)
            {
                Client.Log(str, Logger.EventType.NetworkEvent);
            }
            if (Server == null && Client == null)
            {
                onLog(str);
            }
        }

        private void serverListChanged()
        {
            OnServerListChanged?.Invoke();
        }

        private void connectionsChanged()
        {
            if (OnConnectionsChanged != null)
                OnConnectionsChanged();
        }

        /// <summary>
        /// Keeps only the newest 500 lines by dropping from the front, so the 501st line pushes out
        /// the oldest.
        /// </summary>
        private void onLog(string s)
        {
            LogHistory.Add(s);
            while (LogHistory.Count > 500)
            {
                LogHistory.RemoveAt(0);
            }

            OnLog?.Invoke(s);
        }

        public string GetLatestLog(bool descending = true, int lines = 10)
        {
            StringBuilder sb = new StringBuilder();
            if (descending)
            {
                for (int i = LogHistory.Count-1; i >= Math.Max(0, LogHistory.Count - lines); i--)
                {
                    sb.AppendLine(LogHistory[i]);
                }
            }
            else
            {
                for (int i = Math.Max(0,LogHistory.Count - lines); i < LogHistory.Count; i++)
                {
                    sb.AppendLine(LogHistory[i]);
                }
            }

            return sb.ToString();
        }


        // Functions
        public static bool TryGetIPEndPoint(string ipOrHostname, int defaultPort, out IPEndPoint ip)
        {
            // First tries TryParseIPEndPoint with defaultPort. If that fails, the text is resolved
            // as a hostname and paired with defaultPort, and any exception while resolving or
            // building the endpoint makes it return false.
            if (!ipOrHostname.TryParseIPEndPoint(out ip, defaultPort))
            {
                try
                {
                    ip = new IPEndPoint(NetUtility.Resolve(ipOrHostname), defaultPort);
                    return true;
                }
                catch
                {
                    return false;
                }
                
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Shuts down the client first, then the server. Both references are cleared, so Status
        /// reads NotStarted and a later start builds new peers.
        /// </summary>
        public void Shutdown()
        {
            if (Client != null)
            {
                Client.Shutdown("User Quit");
                Client = null;
            }

            if(Server != null)
            {
                Server.Shutdown("User Quit");
                Server = null;
            }
        }

        public static IPAddress GetMyIP()
        {
            var address = NetUtility.GetMyAddress(out var mask);
            return address??new IPAddress(new byte[] { 127, 0, 0, 1 });
        }
    }
}
