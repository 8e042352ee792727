/*
 * Callback signatures for particle initialisation and for particle updates, which also receive a
 * GTime.
 */
using Microsoft.Xna.Framework;

namespace prirotra.Game2D
{
    public delegate void Particle2DUpdate(Particle2D p, GTime gt);
    public delegate void Particle2DInit(Particle2D p);
}
