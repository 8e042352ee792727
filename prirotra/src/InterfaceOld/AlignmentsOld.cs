/*
 * Byte-backed legacy alignments; only the horizontal one adds a justified mode.
 */
namespace prirotra.InterfaceOld
{
    public enum HAlignment : byte
    {
        Left,
        Right,
        Centre,
        Justified
    }
    public enum VAlignment : byte
    {
        Top,
        Bottom,
        Centre
    }
}
