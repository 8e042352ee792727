using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;

namespace prirotra.Game2D
{
    /// <summary>
    /// Axis-aligned box body; Position is its top-left corner.
    /// </summary>
    public class physBox : physObj
    {
        /// <summary>
        /// Contacts thinner than this across the move are ignored (a box resting on a floor does
        /// not snag on it when walking), and a one-way body must have been within this of its
        /// open side.
        /// </summary>
        const float eps = 0.01f;
        /// <summary>
        /// Speed under which a body that can rest stops.
        /// </summary>
        const float restSpeed = 0.01f;

        private List<Solid> solids = new List<Solid>();
        // the move along the axis of the running pass, and the velocity left after a stop
        private float passMove, passVelocity;
        private bool passStopped;

        public Vector2 Size { get; set; }
        /// <summary>
        /// A body that can rest stops on each axis where its speed falls under restSpeed; a body
        /// without speed on an axis does not test that axis.
        /// </summary>
        public bool CanRest { get; set; } = true;
        /// <summary>
        /// Whether anything was hit this frame, with or without a response.
        /// </summary>
        public bool IsColliding { get; private set; }

        public override AABB BoundingBox { get { return new AABB(Position, Size); } }

        /// <summary>
        /// mass is not used: a moving box stops at what it hits and pushes nothing.
        /// </summary>
        public physBox(float width, float height, float mass)
        {
            Size = new Vector2(width, height);
        }

        public override void PreframeReset(GTime gt)
        {
            base.PreframeReset(gt);
            IsColliding = false;
            if (CanRest)
                Velocity = new Vector2(Math.Abs(Velocity.X) < restSpeed ? 0f : Velocity.X, Math.Abs(Velocity.Y) < restSpeed ? 0f : Velocity.Y);
        }

        internal override void GetSolids(AABB area, List<Solid> into)
        {
            if (area.Intersects(BoundingBox)) into.Add(new Solid(BoundingBox, 0f, 0f));
        }

        internal override void BeginPass(bool XY)
        {
            passMove = XY ? Velocity.X : Velocity.Y;
            passStopped = false;
        }

        internal override void EndPass(bool XY)
        {
            if (XY)
            {
                Position += new Vector2(passMove, 0f);
                if (passStopped) Velocity = new Vector2(passVelocity, Velocity.Y);
            }
            else
            {
                Position += new Vector2(0f, passMove);
                if (passStopped) Velocity = new Vector2(Velocity.X, passVelocity);
            }
        }

        /// <summary>
        /// Tests the box moved by its velocity along one axis against target. On a hit both
        /// bodies' handlers run; unless one cancels or a body has response off, the move is cut
        /// where the box meets target and the speed on that axis stops (or bounces).
        /// </summary>
        public override void Collide(physObj target, bool XY)
        {
            if (target == this || target.Disposed || Disposed) return;
            float v = XY ? Velocity.X : Velocity.Y;
            if (v == 0) return;

            AABB box = BoundingBox;
            AABB moved = new AABB(box.Position + (XY ? new Vector2(v, 0) : new Vector2(0, v)), box.Size);
            Direction solve = XY ? (v > 0 ? Direction.West : Direction.East) : (v > 0 ? Direction.North : Direction.South);
            float sign = Math.Sign(v);
            float lead = XY ? (v > 0 ? box.Right : box.Left) : (v > 0 ? box.Bottom : box.Top);
            bool oneWay = target.CollideOnlyFrom != Direction.None || CollideOnlyFrom != Direction.None;
            if (target.CollideOnlyFrom != Direction.None && !target.CollideOnlyFrom.HasFlag(solve)) return;
            if (CollideOnlyFrom != Direction.None && !CollideOnlyFrom.HasFlag(Directions.Invert(solve))) return;

            solids.Clear();
            target.GetSolids(moved, solids);
            bool hit = false;
            // ahead: how far the box can go before touching, along the move
            float ahead = float.MaxValue, bounce = 0f, friction = 0f;
            foreach (Solid s in solids)
            {
                // overlap across the move
                float across = XY ? Math.Min(box.Bottom, s.Box.Bottom) - Math.Max(box.Top, s.Box.Top)
                                  : Math.Min(box.Right, s.Box.Right) - Math.Max(box.Left, s.Box.Left);
                if (across <= eps) continue;
                float face = XY ? (v > 0 ? s.Box.Left : s.Box.Right) : (v > 0 ? s.Box.Top : s.Box.Bottom);
                float d = (face - lead) * sign;
                // A box already past the face it would hit came from elsewhere: only up to half
                // the solid's depth is taken as sunk in from this side (a one-way body allows
                // none).
                float depth = XY ? s.Box.Width : s.Box.Height;
                if (d < (oneWay ? -eps : -depth / 2)) continue;
                hit = true;
                if (d < ahead)
                {
                    ahead = d;
                    bounce = s.Bounce;
                    friction = s.Friction;
                }
            }
            if (!hit) return;

            IsColliding = true;
            float vel = v;
            bool keep = RaiseCollision(target, ref vel, solve, XY);
            keep &= target.RaiseCollision(this, ref vel, Directions.Invert(solve), XY);
            if (Disposed) return;

            if (keep && CollisionResponseEnabled && target.CollisionResponseEnabled)
            {
                float move = Math.Max(0f, ahead) * sign;
                if (sign > 0 ? move < passMove : move > passMove) passMove = move;
                passStopped = true;
                passVelocity = -vel * bounce;
                IsCollidingFrom |= Directions.Invert(solve);
                target.IsCollidingFrom |= solve;
                if (friction != 0)
                {
                    if (XY) Velocity = new Vector2(Velocity.X, Velocity.Y * (1f - friction));
                    else Velocity = new Vector2(Velocity.X * (1f - friction), Velocity.Y);
                }
            }
            else if (vel != v)
            {
                passMove = vel;
                Velocity = XY ? new Vector2(vel, Velocity.Y) : new Vector2(Velocity.X, vel);
            }
        }

        public override void DrawDebug(SpriteBatch sb, float thickness = 1, AABB? camCull = null)
        {
            AABB box = BoundingBox;
            if (!camCull.HasValue || camCull.Value.Intersects(box))
                Draw2D.DrawRectangle(sb, box.Position, box.Size, IsStatic ? Color.Gray : IsColliding ? Color.Red : Color.LimeGreen, thickness);
            base.DrawDebug(sb, thickness, camCull);
        }
    }
}
