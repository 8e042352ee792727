/*
 * Signature for a function that returns a height for an x, y coordinate pair.
 */
namespace prirotra.Game3D
{
    public delegate float HeightFunc(float x, float y);
}
