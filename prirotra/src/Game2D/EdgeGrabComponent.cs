/*
 * Lets a falling parent catch a ledge and hang beside it. While the move input is nonzero, the
 * parent is airborne and Y velocity is positive, Preframe places a private sensor box above the
 * parent, stretched toward the pressed side. Collide forwards each target to that sensor only in
 * those frames, and a North-resolved sensor hit calls Grab. Apply then pins the parent beside the
 * grabbed object with zero velocity until Release.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;
using System;

namespace prirotra.Game2D
{
    public class EdgeGrabComponent : physComponent
    {
        /// <summary>
        /// A box of its own, not added to the parent; it only tests collisions through the Collide
        /// override.
        /// </summary>
        private physBox grabSensor;
        private GrabDir performCheck;
        private float height;
        private float grabWidth;
        public EventFloat MovePressed { get; set; }
        public EventBool ReleasePressed { get; set; }
        public EventPhysObj CanGrabObj { get; set; }

        public bool IsGrabbing { get { return State != GrabDir.None; } }
        public GrabDir State { get; private set; }
        public physObj GrabbedObj { get; private set; }

        public EdgeGrabComponent(physObj parent, EventFloat moveAgainstPressed, float height = 3f, float grabWidth = 2f) : base(parent)
        {
            // Construct
            MovePressed = moveAgainstPressed;
            this.height = height;
            this.grabWidth = grabWidth;

            // Create grab sensor
            grabSensor = new physBox(1f, 1f, 1f);
            grabSensor.OnCollision += sensorCollision;
            grabSensor.CollideOnlyFrom = Direction.South;
            CalcSize();
        }

        /// <summary>
        /// Only called from the constructor, so call it again if the parent's bounding box width
        /// changes.
        /// </summary>
        public void CalcSize()
        {
            grabSensor.Size = new Vector2(parent.BoundingBox.Width + grabWidth, height);
        }

        public override void Preframe(GTime gt)
        {
            // Reset grab sensor, dont collide yet
            grabSensor.PreframeReset(gt);
            grabSensor.CollideOnlyFrom = Direction.None;
            performCheck = GrabDir.None;
            // Grab even check
            float move = MovePressed == null ? 0f : MovePressed();
            // Y velocity above zero means falling, since jumping sets negative Y elsewhere in
            // these components.
            if (move != 0 && !parent.IsCollidingFrom.HasFlag(Direction.South) && parent.Velocity.Y > 0)
            {
                if (move > 0)
                {
                    // The sensor spans from height above the parent's top down to the top. It is
                    // grabWidth wider than the parent, so keeping the parent's X makes it stick
                    // out grabWidth on the right, and shifting by -grabWidth makes it stick out on
                    // the left.
                    grabSensor.Position = parent.Position + new Vector2(0f, -height);
                    performCheck = GrabDir.Right;
                }
                else
                {
                    grabSensor.Position = parent.Position + new Vector2(-grabWidth, -height);
                    performCheck = GrabDir.Left;
                }
                // Adding the raw move value pushes the sensor toward the pressed side during its
                // collision pass.
                grabSensor.Velocity = parent.Velocity + new Vector2(move, 0f);
            }

            // Release
            if (ReleasePressed != null && ReleasePressed())
            {
                Release();
            }

            base.Preframe(gt);
        }

        /// <summary>
        /// performCheck is reset to None in every Preframe, so the sensor is tested only in frames
        /// where the grab conditions held.
        /// </summary>
        public override void Collide(physObj target, bool XY)
        {
            if (performCheck != GrabDir.None)
            {
                grabSensor.Collide(target, XY);
            }
            base.Collide(target, XY);
        }

        // When sensor hit something
        private bool sensorCollision(physObj target, ref float velocity, Direction solveDirection, bool XY)
        {
            // Only the pass with XY false can start a grab.
            if (XY) return true;
            if (solveDirection == Direction.North) Grab(target, performCheck);
            return true;
        }

        public override void Apply(GTime gt)
        {
            // If grabbing something, stay attached to it
            if (IsGrabbing)
            {
                parent.Velocity = Vector2.Zero;
                if (State == GrabDir.Right)
                {
                    // Places the parent's right edge 0.001 left of the object's left edge, at the
                    // object's top; e.g. object X 100 and parent width 8 give X 91.999.
                    parent.Position = new Vector2(GrabbedObj.Position.X - parent.BoundingBox.Width - .001f, GrabbedObj.Position.Y);
                }
                else if (State == GrabDir.Left)
                {
                    parent.Position = new Vector2(GrabbedObj.Position.X + GrabbedObj.BoundingBox.Width + .001f, GrabbedObj.Position.Y);
                }
            }

            base.Apply(gt);
        }

        public override void DrawDebug(SpriteBatch sb, float thickness = 1f, AABB? camCull = null)
        {
            if (performCheck != GrabDir.None)            
            grabSensor.DrawDebug(sb, thickness, camCull);
            base.DrawDebug(sb, thickness, camCull);
        }

        public void Grab(physObj target, GrabDir dir)
        {
            // dir decides which side Apply pins to, so None is rejected; a CanGrabObj returning
            // false leaves the current state unchanged.
            if (dir == GrabDir.None) throw new Exception("Grab either right or left");
            if (CanGrabObj != null && !CanGrabObj(target)) return;
            State = dir;
            GrabbedObj = target;
        }

        public void Release()
        {
            State = GrabDir.None;
            GrabbedObj = null;
        }

        public enum GrabDir
        {
            None, Left, Right
        }
    }
}
