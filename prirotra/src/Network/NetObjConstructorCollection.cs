using System.Collections.Generic;

namespace prirotra.Network
{
    /// <summary>
    /// Constructors of the synced object types by header; the peers add the built-in ones.
    /// </summary>
    public class NetObjConstructorCollection : Dictionary<char, NetObjConstructor>
    {
    }
}
