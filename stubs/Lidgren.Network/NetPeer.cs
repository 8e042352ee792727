// Stand-in for Lidgren.Network's NetPeer: one UDP socket and a background thread doing handshakes,
// reliable ordered delivery (acks, resends, fragments), pings, timeouts and LAN discovery.
// Everything received is queued for ReadMessage on the caller's thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;

namespace Lidgren.Network
{
    public class NetPeer
    {
        enum Packet : byte
        {
            Connect,
            ConnectResponse,
            ConnectionEstablished,
            Disconnect,
            Data,
            Ack,
            Ping,
            Pong,
            Discovery,
            DiscoveryResponse
        }

        const int ChunkSize = 1400;
        const int MaximumTransmissionUnit = 1408;

        readonly object sync = new object();
        readonly ConcurrentQueue<NetIncomingMessage> incoming = new ConcurrentQueue<NetIncomingMessage>();
        readonly Dictionary<IPEndPoint, NetConnection> connections = new Dictionary<IPEndPoint, NetConnection>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        Socket socket;
        Thread thread;
        volatile bool running;

        internal bool AcceptIncomingConnections;

        internal NetPeerConfiguration Configuration { get; private set; }
        public NetPeerStatus Status { get; private set; }
        /// <summary>
        /// Random per peer, assigned by Start and exchanged in the handshake.
        /// </summary>
        public long UniqueIdentifier { get; private set; }
        /// <summary>
        /// A snapshot of the connections that are up.
        /// </summary>
        public List<NetConnection> Connections
        {
            get
            {
                lock (sync)
                    return connections.Values.Where(c => c.Status == NetConnectionStatus.Connected).ToList();
            }
        }

        internal NetConnection FirstConnection
        {
            get
            {
                lock (sync)
                    return connections.Values.FirstOrDefault();
            }
        }

        double now => clock.Elapsed.TotalSeconds;

        public NetPeer(NetPeerConfiguration config)
        {
            Configuration = config;
        }

        /// <summary>
        /// Binds the socket on Configuration.Port (throws when taken) and starts the network thread.
        /// </summary>
        public void Start()
        {
            if (running)
                throw new InvalidOperationException("Peer already started");

            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.ExclusiveAddressUse = true;
            socket.EnableBroadcast = true;
            socket.Bind(new IPEndPoint(IPAddress.Any, Configuration.Port));
            UniqueIdentifier = BitConverter.ToInt64(RandomNumberGenerator.GetBytes(8), 0);

            running = true;
            Status = NetPeerStatus.Running;
            thread = new Thread(networkLoop) { IsBackground = true, Name = "Network thread" };
            thread.Start();
            debug($"Socket bound to {socket.LocalEndPoint}");
        }

        /// <summary>
        /// Disconnects every connection with the reason bye and closes the socket.
        /// </summary>
        public void Shutdown(string bye)
        {
            // Shuts down synchronously: it sends the disconnects and joins the network thread
            // before returning. Lidgren's Shutdown only requests shutdown, and its network thread
            // finishes it later.
            lock (sync)
            {
                if (!running)
                    return;
                foreach (var conn in connections.Values.ToList())
                {
                    var p = packet(Packet.Disconnect);
                    p.Write(bye);
                    send(p, conn.RemoteEndPoint);
                    drop(conn, bye);
                }
                running = false;
                Status = NetPeerStatus.NotRunning;
            }
            socket.Close();
            thread.Join();
        }

        /// <summary>
        /// The next queued message, or null when there is none.
        /// </summary>
        public NetIncomingMessage ReadMessage()
        {
            return incoming.TryDequeue(out var msg) ? msg : null;
        }

        /// <summary>
        /// Empty here because messages are not pooled, so a recycled message stays readable and is
        /// never reused. Lidgren returns it to its buffer pool.
        /// </summary>
        public void Recycle(NetIncomingMessage msg)
        {
        }

        public NetOutgoingMessage CreateMessage()
        {
            return new NetOutgoingMessage(16);
        }

        public NetOutgoingMessage CreateMessage(int initialCapacity)
        {
            return new NetOutgoingMessage(initialCapacity);
        }

        /// <summary>
        /// Starts a handshake; the hail reaches the remote side as RemoteHailMessage.
        /// </summary>
        public virtual NetConnection Connect(IPEndPoint remoteEndPoint, NetOutgoingMessage hailMessage)
        {
            lock (sync)
            {
                if (!running)
                    throw new InvalidOperationException("Must call Start() first");
                if (connections.ContainsKey(remoteEndPoint))
                    throw new InvalidOperationException("Already connected to that endpoint!");

                var conn = new NetConnection(remoteEndPoint)
                {
                    HailBytes = hailMessage == null ? new byte[0] : hailMessage.ToArray(),
                    LastHeard = now
                };
                connections[remoteEndPoint] = conn;
                setStatus(conn, NetConnectionStatus.InitiatedConnect, "Locally requested connect");
                sendHandshake(conn);
                return conn;
            }
        }

        /// <summary>
        /// Sends reliably and in order; dropped when the connection is not up.
        /// </summary>
        public void SendMessage(NetOutgoingMessage msg, NetConnection recipient, NetDeliveryMethod method)
        {
            // The message is copied, so the same instance can be sent again, whereas Lidgren
            // throws when an already sent message is passed in. The method argument is ignored and
            // nothing is returned, whereas Lidgren honours each delivery method and returns a send
            // result.
            var bytes = msg.ToArray();
            lock (sync)
            {
                if (recipient == null || recipient.Status != NetConnectionStatus.Connected)
                    return;

                int offset = 0;
                do
                {
                    int len = Math.Min(ChunkSize, bytes.Length - offset);
                    var p = packet(Packet.Data);
                    p.Write(recipient.NextSendSequence);
                    p.Write((byte)(offset + len < bytes.Length ? 1 : 0));
                    p.Write(bytes, offset, len);
                    var data = p.ToArray();
                    recipient.Unacked[recipient.NextSendSequence++] = new NetConnection.Pending { Packet = data, LastSent = now };
                    sendRaw(data, recipient.RemoteEndPoint);
                    offset += len;
                } while (offset < bytes.Length);
            }
        }

        /// <summary>
        /// Answers a DiscoveryRequest; the payload must be smaller than the MTU.
        /// </summary>
        public void SendDiscoveryResponse(NetOutgoingMessage msg, IPEndPoint recipient)
        {
            if (msg.LengthBytes >= MaximumTransmissionUnit)
                throw new ArgumentException("Cannot send discovery message larger than MTU (currently " + MaximumTransmissionUnit + " bytes)");
            var p = packet(Packet.DiscoveryResponse);
            p.Write(msg.ToArray());
            lock (sync)
                send(p, recipient);
        }

        /// <summary>
        /// Broadcasts a discovery request to serverPort; without a network to broadcast on, asks this machine.
        /// </summary>
        public void DiscoverLocalPeers(int serverPort)
        {
            var p = packet(Packet.Discovery);
            p.Write(Configuration.AppIdentifier);
            var data = p.ToArray();
            lock (sync)
            {
                try
                {
                    socket.SendTo(data, new IPEndPoint(IPAddress.Broadcast, serverPort));
                }
                catch (SocketException e)
                {
                    debug($"Broadcast failed ({e.SocketErrorCode}), asking localhost");
                    sendRaw(data, new IPEndPoint(IPAddress.Loopback, serverPort));
                }
            }
        }

        void networkLoop()
        {
            var buffer = new byte[65536];
            while (running)
            {
                try
                {
                    if (socket.Poll(5000, SelectMode.SelectRead))
                    {
                        EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                        int n = socket.ReceiveFrom(buffer, ref from);
                        var ep = (IPEndPoint)from;
                        var data = new byte[n];
                        Buffer.BlockCopy(buffer, 0, data, 0, n);
                        lock (sync)
                            receive(new NetIncomingMessage(NetIncomingMessageType.Data, data, null, ep), new IPEndPoint(ep.Address, ep.Port));
                    }
                    lock (sync)
                        heartbeat();
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                catch (SocketException e)
                {
                    // ICMP port unreachable from an earlier send on some systems
                    if (running && e.SocketErrorCode != SocketError.ConnectionReset)
                        enqueueString(NetIncomingMessageType.ErrorMessage, "Socket error: " + e.Message);
                }
                catch (InvalidOperationException e)
                {
                    enqueueString(NetIncomingMessageType.WarningMessage, "Malformed packet: " + e.Message);
                }
            }
        }

        void receive(NetIncomingMessage r, IPEndPoint ep)
        {
            if (!running)
                return;
            var kind = (Packet)r.ReadByte();
            connections.TryGetValue(ep, out var conn);
            if (conn != null)
                conn.LastHeard = now;

            switch (kind)
            {
                case Packet.Connect:
                    if (!AcceptIncomingConnections)
                        return;
                    var app = r.ReadString();
                    var uid = r.ReadInt64();
                    var hail = r.ReadRemaining();
                    if (app != Configuration.AppIdentifier)
                    {
                        enqueueString(NetIncomingMessageType.WarningMessage, $"Connect from {ep} rejected: Wrong application identifier!");
                        var refuse = packet(Packet.Disconnect);
                        refuse.Write("Wrong application identifier!");
                        send(refuse, ep);
                        return;
                    }
                    if (conn != null)
                    {
                        if (conn.RemoteUniqueIdentifier == uid)
                        {
                            sendHandshake(conn);
                            return;
                        }
                        drop(conn, "Replaced by a new connection");
                    }
                    // Connects with the right identifier are accepted at once, with no approval
                    // step. Lidgren can hold them for the application to approve when
                    // ConnectionApproval messages are enabled.
                    conn = new NetConnection(ep) { RemoteUniqueIdentifier = uid, LastHeard = now };
                    conn.RemoteHailMessage = new NetIncomingMessage(NetIncomingMessageType.Data, hail, conn, ep);
                    connections[ep] = conn;
                    setStatus(conn, NetConnectionStatus.RespondedConnect, "Remotely requested connect");
                    sendHandshake(conn);
                    break;

                case Packet.ConnectResponse:
                    if (conn == null)
                        return;
                    if (conn.Status == NetConnectionStatus.InitiatedConnect)
                    {
                        conn.RemoteUniqueIdentifier = r.ReadInt64();
                        establish(conn);
                    }
                    if (conn.Status == NetConnectionStatus.Connected)
                        send(packet(Packet.ConnectionEstablished), ep);
                    break;

                case Packet.ConnectionEstablished:
                    if (conn != null && conn.Status == NetConnectionStatus.RespondedConnect)
                        establish(conn);
                    break;

                case Packet.Disconnect:
                    if (conn != null)
                        drop(conn, r.ReadString());
                    break;

                case Packet.Data:
                    if (conn == null)
                        return;
                    // the established packet was lost, but data shows the other side is connected
                    if (conn.Status == NetConnectionStatus.RespondedConnect)
                        establish(conn);
                    if (conn.Status != NetConnectionStatus.Connected)
                        return;
                    var seq = r.ReadUInt32();
                    var ack = packet(Packet.Ack);
                    ack.Write(seq);
                    send(ack, ep);
                    if (seq < conn.NextReceiveSequence)
                        return;
                    conn.Early[seq] = r.ReadRemaining();
                    while (conn.Early.Remove(conn.NextReceiveSequence, out var part))
                    {
                        conn.NextReceiveSequence++;
                        conn.Fragments.Write(part, 1, part.Length - 1);
                        if (part[0] == 0)
                        {
                            var payload = conn.Fragments.ToArray();
                            conn.Fragments.SetLength(0);
                            enqueue(NetIncomingMessageType.Data, payload, conn);
                        }
                    }
                    break;

                case Packet.Ack:
                    conn?.Unacked.Remove(r.ReadUInt32());
                    break;

                case Packet.Ping:
                    var pong = packet(Packet.Pong);
                    pong.Write(r.ReadDouble());
                    send(pong, ep);
                    break;

                case Packet.Pong:
                    conn?.AddRoundtripSample(now - r.ReadDouble());
                    break;

                case Packet.Discovery:
                    if (r.ReadString() == Configuration.AppIdentifier)
                        enqueue(NetIncomingMessageType.DiscoveryRequest, new byte[0], null, ep);
                    break;

                case Packet.DiscoveryResponse:
                    enqueue(NetIncomingMessageType.DiscoveryResponse, r.ReadRemaining(), null, ep);
                    break;
            }
        }

        void heartbeat()
        {
            var t = now;
            foreach (var conn in connections.Values.ToList())
            {
                switch (conn.Status)
                {
                    case NetConnectionStatus.InitiatedConnect:
                    case NetConnectionStatus.RespondedConnect:
                        if (t - conn.HandshakeSent < Configuration.ResendHandshakeInterval)
                            break;
                        if (conn.HandshakeAttempts >= Configuration.MaximumHandshakeAttempts)
                            drop(conn, "Failed to establish connection - no response from remote host");
                        else
                            sendHandshake(conn);
                        break;

                    case NetConnectionStatus.Connected:
                        if (t - conn.LastHeard > Configuration.ConnectionTimeout)
                        {
                            drop(conn, "Connection timed out");
                            break;
                        }
                        var resendDelay = Math.Max(0.1, conn.AverageRoundtripTime * 2 + 0.05);
                        foreach (var pending in conn.Unacked.Values)
                        {
                            if (t - pending.LastSent > resendDelay)
                            {
                                pending.LastSent = t;
                                sendRaw(pending.Packet, conn.RemoteEndPoint);
                            }
                        }
                        if (t - conn.LastPingSent >= Configuration.PingInterval)
                        {
                            conn.LastPingSent = t;
                            var ping = packet(Packet.Ping);
                            ping.Write(t);
                            send(ping, conn.RemoteEndPoint);
                        }
                        break;
                }
            }
        }

        void sendHandshake(NetConnection conn)
        {
            NetOutgoingMessage p;
            if (conn.Status == NetConnectionStatus.InitiatedConnect)
            {
                p = packet(Packet.Connect);
                p.Write(Configuration.AppIdentifier);
                p.Write(UniqueIdentifier);
                p.Write(conn.HailBytes);
            }
            else
            {
                p = packet(Packet.ConnectResponse);
                p.Write(UniqueIdentifier);
            }
            conn.HandshakeSent = now;
            conn.HandshakeAttempts++;
            send(p, conn.RemoteEndPoint);
        }

        // The handshake's round trip is the first sample.
        void establish(NetConnection conn)
        {
            conn.AddRoundtripSample(now - conn.HandshakeSent);
            conn.LastPingSent = now;
            setStatus(conn, NetConnectionStatus.Connected, "Connected");
        }

        void drop(NetConnection conn, string reason)
        {
            connections.Remove(conn.RemoteEndPoint);
            setStatus(conn, NetConnectionStatus.Disconnected, reason);
        }

        void setStatus(NetConnection conn, NetConnectionStatus status, string reason)
        {
            conn.Status = status;
            var m = new NetOutgoingMessage(16);
            m.Write((byte)status);
            m.Write(reason);
            enqueue(NetIncomingMessageType.StatusChanged, m.ToArray(), conn);
        }

        static NetOutgoingMessage packet(Packet kind)
        {
            var p = new NetOutgoingMessage(16);
            p.Write((byte)kind);
            return p;
        }

        void send(NetOutgoingMessage p, IPEndPoint to)
        {
            sendRaw(p.ToArray(), to);
        }

        void sendRaw(byte[] data, IPEndPoint to)
        {
            try
            {
                socket.SendTo(data, to);
            }
            catch (SocketException e)
            {
                enqueueString(NetIncomingMessageType.WarningMessage, $"Send to {to} failed: {e.Message}");
            }
        }

        void enqueue(NetIncomingMessageType type, byte[] data, NetConnection conn, IPEndPoint from = null)
        {
            if (Configuration.IsMessageTypeEnabled(type))
                incoming.Enqueue(new NetIncomingMessage(type, data, conn, conn?.RemoteEndPoint ?? from));
        }

        void enqueueString(NetIncomingMessageType type, string text)
        {
            var m = new NetOutgoingMessage(text.Length + 4);
            m.Write(text);
            enqueue(type, m.ToArray(), null);
        }

        void debug(string text)
        {
            enqueueString(NetIncomingMessageType.DebugMessage, text);
        }
    }
}
