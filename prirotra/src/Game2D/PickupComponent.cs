/*
 * Turns the parent box into a pickup. On each collision whose object passes Condition, the parent
 * is disposed and PickupEvent receives the parent and the collector.
 */
using Microsoft.Xna.Framework;
using prirotra.Tools;

namespace prirotra.Game2D
{
    public class PickupComponent : physComponent
    {
        public EventPhysObj Condition { get; set; }
        public EventPhysObjPhysObj PickupEvent { get; set; }
        public ColGroup IgnoreGroup { get; set; }

        public PickupComponent(physBox parent, EventPhysObj condition, EventPhysObjPhysObj pickupEvent = null) : base(parent)
        {
            parent.OnCollision += onCollision;
            Condition = condition;
            PickupEvent = pickupEvent;
        }

        private bool onCollision(physObj obj, ref float velocity, Direction solveDir, bool XY)
        {
            if (Condition(obj))
            {
                GetPickedUp(obj);
            }
            // The pickup check runs first, so even ignored objects can collect. False is returned
            // only when IgnoreGroup is nonzero and all of its flags are set in the object's
            // CollisionGroup.
            if (IgnoreGroup != 0 && obj.CollisionGroup.HasFlag(IgnoreGroup)) return false;
            return true;
        }

        public void GetPickedUp(physObj by)
        {
            // Disposed before PickupEvent runs, so handlers receive an already disposed parent.
            parent.Dispose();
            if (PickupEvent != null) PickupEvent(parent, by);
        }
    }
}
