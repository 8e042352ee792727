/*
 * Lets the parent drop through one-way objects. The parent's collision handler remembers an object
 * that accepts collisions only from North when the collision is resolved from North. The next
 * Preframe then moves the parent down by DropAmount if PressDrop returns true.
 */
using Microsoft.Xna.Framework;
using prirotra.Tools;
using static prirotra.Tools.Maths;

namespace prirotra.Game2D
{
    public class DropThroughComponent : physComponent
    {
        public EventBool PressDrop { get; set; }
        public float DropAmount { get; set; } = 0.05f;
        private physObj standObj;

        public DropThroughComponent(physObj parent, EventBool pressDrop) : base (parent)
        {
            PressDrop = pressDrop;
            parent.OnCollision += parentCollision;
        }

        public override void Preframe(GTime gt)
        {
            if (standObj != null)
            {
                if (PressDrop())
                {
                    Drop();
                }
            }
            // Cleared every frame whether or not a drop happened, so only a collision since the
            // previous Preframe can enable a drop; calling Drop at any other time finds null and
            // does nothing.
            standObj = null;
            base.Preframe(gt);
        }

        public void Drop()
        {
            if (standObj == null) return;
            // Positive Y is downward here; the default moves the parent 0.05 units.
            parent.Position += new Vector2(0f, DropAmount);
        }

        private bool parentCollision(physObj target, ref float velocity, Direction solveDirection, bool XY)
        {
            if (target.CollideOnlyFrom == Direction.North)
            {
                if (solveDirection == Direction.North)
                {
                    standObj = target;
                }
            }
            return true;
        }
    }
}
