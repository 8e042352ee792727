// Stand-in for Lidgren.Network's NetIncomingMessage: a received message with a sequential read cursor.
using System;
using System.Buffers.Binary;
using System.Net;
using System.Text;

namespace Lidgren.Network
{
    public class NetIncomingMessage
    {
        int position;

        public NetIncomingMessageType MessageType { get; private set; }
        /// <summary>
        /// The payload from its first byte, exactly LengthBytes long.
        /// </summary>
        public byte[] Data { get; private set; }
        public int LengthBytes => Data.Length;
        /// <summary>
        /// Set for StatusChanged and Data; null for discovery and library messages.
        /// </summary>
        public NetConnection SenderConnection { get; private set; }
        public IPEndPoint SenderEndPoint { get; private set; }

        internal NetIncomingMessage(NetIncomingMessageType type, byte[] data, NetConnection connection, IPEndPoint endPoint)
        {
            MessageType = type;
            Data = data;
            SenderConnection = connection;
            SenderEndPoint = endPoint;
        }

        ReadOnlySpan<byte> take(int count)
        {
            if (count < 0 || position + count > Data.Length)
                throw new InvalidOperationException($"Trying to read past the buffer size ({position} + {count} > {Data.Length})");
            var span = new ReadOnlySpan<byte>(Data, position, count);
            position += count;
            return span;
        }

        public byte ReadByte()
        {
            return take(1)[0];
        }

        /// <summary>
        /// Reads a whole byte, matching this stub's Write(bool). Lidgren reads a single bit, so any
        /// reads after a boolean are not byte-aligned there.
        /// </summary>
        public bool ReadBoolean()
        {
            return ReadByte() != 0;
        }

        public short ReadInt16()
        {
            return BinaryPrimitives.ReadInt16LittleEndian(take(2));
        }

        public ushort ReadUInt16()
        {
            return BinaryPrimitives.ReadUInt16LittleEndian(take(2));
        }

        public int ReadInt32()
        {
            return BinaryPrimitives.ReadInt32LittleEndian(take(4));
        }

        internal uint ReadUInt32()
        {
            return BinaryPrimitives.ReadUInt32LittleEndian(take(4));
        }

        public long ReadInt64()
        {
            return BinaryPrimitives.ReadInt64LittleEndian(take(8));
        }

        internal double ReadDouble()
        {
            return BinaryPrimitives.ReadDoubleLittleEndian(take(8));
        }

        internal byte[] ReadBytes(int numberOfBytes)
        {
            return take(numberOfBytes).ToArray();
        }

        public string ReadString()
        {
            int len = 0, shift = 0;
            byte b;
            do
            {
                b = ReadByte();
                len |= (b & 0x7f) << shift;
                shift += 7;
            } while ((b & 0x80) != 0);
            return Encoding.UTF8.GetString(take(len));
        }

        public IPEndPoint ReadIPEndPoint()
        {
            var address = new IPAddress(ReadBytes(ReadByte()));
            return new IPEndPoint(address, ReadUInt16());
        }

        internal byte[] ReadRemaining()
        {
            return ReadBytes(Data.Length - position);
        }

        public override string ToString()
        {
            return $"[NetIncomingMessage {MessageType} {LengthBytes} bytes]";
        }
    }
}
