/*
 * Base layout data shared by 2D draw elements: position, size, and vertical and horizontal
 * alignment.
 */
using Microsoft.Xna.Framework;

namespace prirotra.Common.Draw2D
{
    class Element
    {
        public Vector2 Position;
        public VerticalAlignment VerticalAlignment;
        public HorizontalAlignment HorizontalAlignment;
        public Vector2 Size;
    }
}
