/*
 * Plain value struct pairing a pixel position and size with a UV position and size.
 */
using Microsoft.Xna.Framework;

namespace prirotra.InterfaceOld
{
    public struct UVTarget
    {
        public Vector2 PositionPixels;
        public Vector2 Size;
        public Vector2 UVPosition;
        public Vector2 UVSize;
    }
}
