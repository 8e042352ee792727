/*
 * Contract for objects that expose their shape as an array of 2D vertices.
 */
using Microsoft.Xna.Framework;

namespace prirotra.Game2D
{
    public interface IVertexObject
    {
        Vector2[] GetVertices();
    }
}
