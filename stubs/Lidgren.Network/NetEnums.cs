// Stand-in for Lidgren.Network's enums: only the values the game's network code and this stub use.
namespace Lidgren.Network
{
    /// <summary>
    /// Kinds of incoming messages; bit values so a configuration can keep them in one mask.
    /// </summary>
    public enum NetIncomingMessageType
    {
        Error = 0,
        StatusChanged = 1 << 0,
        UnconnectedData = 1 << 1,
        Data = 1 << 3,
        DiscoveryRequest = 1 << 5,
        DiscoveryResponse = 1 << 6,
        VerboseDebugMessage = 1 << 7,
        DebugMessage = 1 << 8,
        WarningMessage = 1 << 9,
        ErrorMessage = 1 << 10,
        NatIntroductionSuccess = 1 << 11
    }

    /// <summary>
    /// State of one connection; sent as a byte in StatusChanged messages.
    /// </summary>
    public enum NetConnectionStatus : byte
    {
        None,
        InitiatedConnect,
        RespondedConnect,
        Connected,
        Disconnected
    }

    public enum NetPeerStatus
    {
        NotRunning,
        Running
    }

    /// <summary>
    /// Every message is sent reliably and in order per connection.
    /// </summary>
    public enum NetDeliveryMethod : byte
    {
        ReliableOrdered = 67
    }
}
