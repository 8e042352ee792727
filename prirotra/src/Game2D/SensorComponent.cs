/*
 * Reports whether a box at a fixed offset from the parent touched anything this frame. Preframe
 * moves the private sensor to parent.Position + Offset and clears Activated. Each Collide call
 * tests the sensor against the target and sets Activated once the sensor reports a collision.
 */
using Microsoft.Xna.Framework;
using prirotra.Tools;

namespace prirotra.Game2D
{
    public class SensorComponent : physComponent
    {
        public Vector2 Offset { get; set; }
        public bool Activated { get; set; }
        private bool lastActivated;
        private physBox sensor;

        public SensorComponent(physObj parent, float width, float height, float offsetX, float offsetY) : base (parent)
        {
            sensor = new physBox(width, height, 1f);
            Offset = new Vector2(offsetX, offsetY);
            // Response is off, so the sensor only detects overlaps.
            sensor.CollisionResponseEnabled = false;
        }

        public override void Preframe(GTime gt)
        {
            sensor.PreframeReset(gt);
            sensor.Position = parent.Position + Offset;
            sensor.CanRest = false;
            sensor.Velocity = new Vector2(0.001f, 0.001f);
            // Holds the previous frame's result before Activated is cleared for the new one.
            lastActivated = Activated;
            Activated = false;
            base.Preframe(gt);
        }

        public override void Collide(physObj target, bool XY)
        {
            sensor.Collide(target, XY);
            // Once set, Activated stays true for later targets in the same frame until the next
            // Preframe.
            if (sensor.IsColliding)
            {
                Activated = true;
            }
            base.Collide(target, XY);
        }

        public override void DrawDebug(Microsoft.Xna.Framework.Graphics.SpriteBatch sb, float thickness = 1, AABB? camCull = null)
        {
            sensor.DrawDebug(sb, thickness, camCull);
            base.DrawDebug(sb, thickness, camCull);
        }
    }
}
