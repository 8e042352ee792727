/*
 * Callbacks that receive or produce a Vector2 or a Vector3.
 */
using Microsoft.Xna.Framework;

namespace prirotra.Tools
{
    public delegate void Vector2Event(Vector2 p);
    public delegate void Vector3Event(Vector3 p);
    public delegate Vector2 EventVector2();
    public delegate Vector3 EventVector3();
}
