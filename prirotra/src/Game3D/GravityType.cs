/*
 * Lists the gravity shapes: none, spherical, cylindrical or planar.
 */
using Microsoft.Xna.Framework;

namespace prirotra.Game3D
{
    public enum GravityType
    {
        None,
        Spherical,
        Cylindrical,
        Planar
    }
}
