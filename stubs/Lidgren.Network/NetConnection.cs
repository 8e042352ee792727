// Stand-in for Lidgren.Network's NetConnection: one remote peer, with the state for reliable ordered delivery.
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Lidgren.Network
{
    public class NetConnection
    {
        internal IPEndPoint RemoteEndPoint { get; private set; }
        public long RemoteUniqueIdentifier { get; internal set; }
        /// <summary>
        /// The hail the remote side sent with its connect; empty when it sent none.
        /// </summary>
        public NetIncomingMessage RemoteHailMessage { get; internal set; }
        /// <summary>
        /// Smoothed round trip in seconds; -1 until measured.
        /// </summary>
        public float AverageRoundtripTime { get; internal set; } = -1;
        internal NetConnectionStatus Status { get; set; }

        // Handshake
        internal byte[] HailBytes;
        internal double HandshakeSent;
        internal int HandshakeAttempts;

        // Liveness
        internal double LastHeard;
        internal double LastPingSent;

        // Reliable ordered delivery
        internal uint NextSendSequence;
        internal uint NextReceiveSequence;
        internal readonly Dictionary<uint, Pending> Unacked = new Dictionary<uint, Pending>();
        internal readonly Dictionary<uint, byte[]> Early = new Dictionary<uint, byte[]>();
        internal readonly MemoryStream Fragments = new MemoryStream();

        internal class Pending
        {
            public byte[] Packet;
            public double LastSent;
        }

        internal NetConnection(IPEndPoint remote)
        {
            RemoteEndPoint = remote;
        }

        internal void AddRoundtripSample(double seconds)
        {
            AverageRoundtripTime = AverageRoundtripTime < 0 ? (float)seconds : (float)(AverageRoundtripTime * 0.7 + seconds * 0.3);
        }

        public override string ToString()
        {
            return $"[NetConnection to {RemoteEndPoint}]";
        }
    }
}
