// Stand-in for Lidgren.Network's NetOutgoingMessage: a growable little-endian write buffer.
using System;
using System.Buffers.Binary;
using System.Net;
using System.Text;

namespace Lidgren.Network
{
    public class NetOutgoingMessage
    {
        byte[] data;

        internal int LengthBytes { get; private set; }

        internal NetOutgoingMessage(int initialCapacity)
        {
            data = new byte[Math.Max(initialCapacity, 16)];
        }

        internal byte[] ToArray()
        {
            var result = new byte[LengthBytes];
            Buffer.BlockCopy(data, 0, result, 0, LengthBytes);
            return result;
        }

        Span<byte> reserve(int count)
        {
            if (LengthBytes + count > data.Length)
                Array.Resize(ref data, Math.Max(data.Length * 2, LengthBytes + count));
            var span = new Span<byte>(data, LengthBytes, count);
            LengthBytes += count;
            return span;
        }

        public void Write(byte source)
        {
            reserve(1)[0] = source;
        }

        /// <summary>
        /// Writes a whole byte. Lidgren's Write(bool) writes a single bit, so a message holding
        /// booleans has a different length and layout there.
        /// </summary>
        public void Write(bool source)
        {
            Write((byte)(source ? 1 : 0));
        }

        public void Write(short source)
        {
            BinaryPrimitives.WriteInt16LittleEndian(reserve(2), source);
        }

        public void Write(ushort source)
        {
            BinaryPrimitives.WriteUInt16LittleEndian(reserve(2), source);
        }

        public void Write(int source)
        {
            BinaryPrimitives.WriteInt32LittleEndian(reserve(4), source);
        }

        internal void Write(uint source)
        {
            BinaryPrimitives.WriteUInt32LittleEndian(reserve(4), source);
        }

        public void Write(long source)
        {
            BinaryPrimitives.WriteInt64LittleEndian(reserve(8), source);
        }

        internal void Write(double source)
        {
            BinaryPrimitives.WriteDoubleLittleEndian(reserve(8), source);
        }

        /// <summary>
        /// Raw bytes, no length prefix.
        /// </summary>
        public void Write(byte[] source)
        {
            source.CopyTo(reserve(source.Length));
        }

        public void Write(byte[] source, int offset, int count)
        {
            new ReadOnlySpan<byte>(source, offset, count).CopyTo(reserve(count));
        }

        /// <summary>
        /// UTF-8 bytes after their count as a 7-bit variable-length integer; null is written as empty.
        /// </summary>
        public void Write(string source)
        {
            var bytes = Encoding.UTF8.GetBytes(source ?? "");
            uint len = (uint)bytes.Length;
            while (len >= 0x80)
            {
                Write((byte)(len | 0x80));
                len >>= 7;
            }
            Write((byte)len);
            Write(bytes);
        }

        /// <summary>
        /// Address bytes after their count, then the port.
        /// </summary>
        public void Write(IPEndPoint endPoint)
        {
            var bytes = endPoint.Address.GetAddressBytes();
            Write((byte)bytes.Length);
            Write(bytes);
            Write((ushort)endPoint.Port);
        }

        public override string ToString()
        {
            return $"[NetOutgoingMessage {LengthBytes} bytes]";
        }
    }
}
