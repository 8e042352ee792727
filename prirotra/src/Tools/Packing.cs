/*
 * Converts bool or byte arrays to int arrays and back through BitArray, which keeps bit order:
 * bool k becomes bit k % 32 of int k / 32, and byte 4k + j fills bits 8j to 8j + 7 of int k.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace prirotra.Tools
{
    public static class Packing
    {
        /// <summary>
        /// Needs a length that is a multiple of 32, so no int is filled only in part; {true, then
        /// 31 false} packs to {1}.
        /// </summary>
        public static Int32[] BoolPack(Boolean[] bits)
        {
            if (bits.Length % 32 != 0)
                throw new Exception("Array length must be a multiple of 32.");
            Int32[] ret = new Int32[bits.Length / 32];
            (new BitArray(bits)).CopyTo(ret, 0);
            return ret;
        }
        public static Boolean[] BoolUnpack(Int32[] packedbits)
        {
            Boolean[] ret = new Boolean[packedbits.Length * 32];
            (new BitArray(packedbits)).CopyTo(ret, 0);
            return ret;
        }

        /// <summary>
        /// Four bytes go into each int, lowest byte in the lowest bits, so {1, 0, 0, 0} packs to
        /// {1}.
        /// </summary>
        public static Int32[] BytePack(Byte[] bits)
        {
            if (bits.Length % 4 != 0)
                throw new Exception("Array length must be a multiple of 4.");
            Int32[] ret = new Int32[bits.Length / 4];
            (new BitArray(bits)).CopyTo(ret, 0);
            return ret;
        }
        public static Byte[] ByteUnpack(Int32[] packedbits)
        {
            Byte[] ret = new Byte[packedbits.Length * 4];
            (new BitArray(packedbits)).CopyTo(ret, 0);
            return ret;
        }
    }
}
