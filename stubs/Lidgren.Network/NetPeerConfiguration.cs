// Stand-in for Lidgren.Network's NetPeerConfiguration: application id, port and enabled message types.
using System;

namespace Lidgren.Network
{
    public class NetPeerConfiguration
    {
        const NetIncomingMessageType defaultEnabled = NetIncomingMessageType.StatusChanged | NetIncomingMessageType.Data |
            NetIncomingMessageType.DiscoveryRequest | NetIncomingMessageType.DiscoveryResponse | NetIncomingMessageType.DebugMessage |
            NetIncomingMessageType.WarningMessage | NetIncomingMessageType.ErrorMessage;

        NetIncomingMessageType enabled = defaultEnabled;

        /// <summary>
        /// Peers only connect to and answer discovery from peers with the same identifier.
        /// </summary>
        public string AppIdentifier { get; private set; }
        /// <summary>
        /// UDP port to bind; 0 picks any free port.
        /// </summary>
        public int Port { get; set; }

        // Timings in seconds.
        internal double PingInterval = 4;
        internal double ConnectionTimeout = 25;
        internal double ResendHandshakeInterval = 1;
        internal int MaximumHandshakeAttempts = 5;

        public NetPeerConfiguration(string appIdentifier)
        {
            if (string.IsNullOrEmpty(appIdentifier))
                throw new ArgumentException("App identifier must be at least one character long", nameof(appIdentifier));
            AppIdentifier = appIdentifier;
        }

        public void EnableMessageType(NetIncomingMessageType type)
        {
            enabled |= type;
        }

        internal bool IsMessageTypeEnabled(NetIncomingMessageType type)
        {
            return type == NetIncomingMessageType.Error || (enabled & type) == type;
        }

        public NetPeerConfiguration Clone()
        {
            return (NetPeerConfiguration)MemberwiseClone();
        }
    }
}
