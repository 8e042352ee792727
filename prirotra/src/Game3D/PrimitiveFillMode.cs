/*
 * Fill styles for primitives: solid, semi-transparent, invisible or wireframe.
 */
namespace prirotra.Game3D
{
    public enum PrimitiveFillMode
    {
        Solid,
        SemiTransparent,
        Invisible,
        Wireframe
    }
}
