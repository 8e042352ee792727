/*
 * Declares two physObj callbacks: a single-object check returning bool, and a void handler for a
 * pair.
 */
using Microsoft.Xna.Framework;

namespace prirotra.Game2D
{
    public delegate bool EventPhysObj(physObj obj);
    public delegate void EventPhysObjPhysObj(physObj obj1, physObj obj2);
}
