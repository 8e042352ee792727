/*
 * Byte-backed section stages, from creation through loading and initialisation to updates and
 * drawing.
 */
namespace prirotra.Tools
{
    public enum nSectionStatus : byte
    {
        Created,
        Loaded,
        Initialized,
        OffsetUpdated,
        Updated,
        Drawn
    }
}
