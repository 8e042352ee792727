/*
 * Writes a Point2 to a BinaryWriter as two Int32s, X then Y, and ReadPoint2 reads them back in
 * that order, eight bytes.
 */
using System.IO;

namespace prirotra.Tools
{
    public static class BinaryExtensions
    {
        public static void Write(this BinaryWriter writer, Point2 value)
        {
            writer.Write(value.X);
            writer.Write(value.Y);
        }

        public static Point2 ReadPoint2(this BinaryReader reader)
        {
            int x = reader.ReadInt32();
            return new Point2(x, reader.ReadInt32());
        }
    }
}
