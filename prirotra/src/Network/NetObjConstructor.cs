/*
 * Factory signature matched by the static Constructor methods of ClientInfo and ServerInfo, plus
 * an event that takes one object.
 */
namespace prirotra.Network
{
    public delegate INetObj NetObjConstructor();
    public delegate void NetObjEvent(INetObj obj);
}
