using Lidgren.Network;

namespace prirotra.Network
{
    /// <summary>
    /// Callback that receives a client's info.
    /// </summary>
    public delegate void ClientInfoEvent(ClientInfo info);
}
