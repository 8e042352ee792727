/*
 * Byte-sized tag for data messages: custom data, command lines, and creating, updating and
 * removing networked objects.
 */
namespace prirotra.Network
{
    public enum DataMessageType: byte
    {
        CustomData,
        CommandLine,
        NetObjConstructor,
        NetObjFullUpdate,
        NetObjValueUpdate,
        NetObjRemove,
        NetObjMultipleConstructors,
        NetObjRequestRemove,
        NetObjRequestCreate
    }
}
