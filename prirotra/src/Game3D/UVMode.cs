/*
 * Selects between the DirectAxis and FirstSetUVVectors texture coordinate modes.
 */
namespace prirotra.Game3D
{
    public enum UVMode
    {
        DirectAxis,
        FirstSetUVVectors,
    }
}
