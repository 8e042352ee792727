/*
 * Whether networking has started and, if it has, the role (client, dedicated or listen server) and
 * its connection state.
 */
namespace prirotra.Network
{
    public enum NetworkInstanceStatus
    {
        NotStarted,
        ClientDisconnected,
        ClientConnected,
        DedicatedServerDisconnected,
        DedicatedServerConnected,
        ListenServerConnected,
        ListenServerDisconnected
    }
}
