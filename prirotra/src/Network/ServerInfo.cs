using System;
using System.Net;
using Lidgren.Network;

namespace prirotra.Network
{
    /// <summary>
    /// Callback with no arguments for server info events.
    /// </summary>
    public delegate void ServerInfoEvent();

    /// <summary>
    /// Description of a server: its answer to LAN discovery and its row on the master server list.
    /// </summary>
    public class ServerInfo : INetObj
    {
        public const char ClassHeader = '\uFFF2';
        public static INetObj Constructor()
        {
            return new ServerInfo();
        }

        public ushort UID { get; set; }
        public Peer Peer { get; set; }
        public char Header => ClassHeader;

        /// <summary>
        /// The server's id on the master server list; 0 until listed.
        /// </summary>
        public long ServerID { get; set; }
        public string Name { get; set; }
        public string Game { get; set; }
        /// <summary>
        /// External endpoint; the address is 0.0.0.0 while it is unknown.
        /// </summary>
        public IPEndPoint IP { get; set; } = new IPEndPoint(IPAddress.Any, 0);
        public IPEndPoint LocalIP { get; set; } = new IPEndPoint(IPAddress.Any, 0);
        public DateTime StartTime { get; set; }
        public DateTime LastSeen { get; set; }

        public void Write(NetOutgoingMessage msg)
        {
            msg.Write(ServerID);
            msg.Write(Name);
            msg.Write(Game);
            msg.Write(IP);
            msg.Write(LocalIP);
            msg.Write(StartTime.Ticks);
            msg.Write(LastSeen.Ticks);
        }

        public void Read(NetIncomingMessage msg)
        {
            ServerID = msg.ReadInt64();
            Name = msg.ReadString();
            Game = msg.ReadString();
            IP = msg.ReadIPEndPoint();
            LocalIP = msg.ReadIPEndPoint();
            StartTime = new DateTime(msg.ReadInt64());
            LastSeen = new DateTime(msg.ReadInt64());
        }

        public void ReadValue(NetIncomingMessage msg)
        {
        }

        public void AddContent()
        {
        }

        public void RemoveContent()
        {
        }
    }
}
