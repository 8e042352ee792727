/*
 * Chooses which axes scrolling acts on: both, only X or only Y.
 */
namespace prirotra.Game2D
{
    public enum ScrollingType
    {
        Both,
        OnlyX,
        OnlyY
    }
}
