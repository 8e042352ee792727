/*
 * Contract for objects synced over the network; Read must consume fields in the same order that
 * Write emits them.
 */
using Lidgren.Network;
using System;

namespace prirotra.Network
{
    public interface INetObj
    {
        /// <summary>
        /// Unique Identifier
        /// </summary>
        UInt16 UID { get; set; }
        Peer Peer { get; set; }
        char Header { get; }
        void Write(NetOutgoingMessage msg);
        void Read(NetIncomingMessage msg);
        void ReadValue(NetIncomingMessage msg);

        /// <summary>
        /// ClientInfo attaches itself to its Peer here and detaches itself in RemoveContent.
        /// </summary>
        void AddContent();
        void RemoveContent();
    }
}
