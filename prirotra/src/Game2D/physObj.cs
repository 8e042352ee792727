using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;

namespace prirotra.Game2D
{
    /// <summary>
    /// Raised on both bodies of a contact. velocity is the moving body's velocity on the solved
    /// axis (X when XY is true); solveDirection is the way the handler's own body is pushed out,
    /// so a body landing on another gets North and the one landed on gets South. Return false to
    /// cancel the response: the moving body then keeps velocity as the handlers left it.
    /// </summary>
    public delegate bool CollisionEvent(physObj target, ref float velocity, Direction solveDirection, bool XY);

    /// <summary>
    /// Collision group bits; a game names its own.
    /// </summary>
    [Flags]
    public enum ColGroup
    {
    }

    /// <summary>
    /// Base of every body in a physSystem. Velocities are in units per frame.
    /// </summary>
    public abstract class physObj
    {
        /// <summary>
        /// Share of the velocity lost each frame by moving bodies, so they come to rest when
        /// nothing drives them.
        /// </summary>
        const float damping = 0.1f;

        private List<physComponent> components = new List<physComponent>();

        public Vector2 Position { get; set; }
        public Vector2 Velocity { get; set; }
        public abstract AABB BoundingBox { get; }
        public bool IsStatic { get; set; }
        public bool IgnoreGravity { get; set; }
        /// <summary>
        /// When either body of a contact has this off, handlers still run but neither is stopped.
        /// </summary>
        public bool CollisionResponseEnabled { get; set; } = true;
        /// <summary>
        /// None collides on every side. Otherwise only bodies coming from the given sides (and
        /// wholly on that side before the move) are stopped, e.g. North for a one-way platform.
        /// </summary>
        public Direction CollideOnlyFrom { get; set; }
        /// <summary>
        /// Sides of this body touched this frame, e.g. South when standing on something.
        /// </summary>
        public Direction IsCollidingFrom { get; protected internal set; }
        public ColGroup CollisionGroup { get; set; }
        public bool Disposed { get; private set; }
        public object Tag { get; set; }

        public event CollisionEvent OnCollision;

        public void AddComponent(physComponent component)
        {
            components.Add(component);
        }

        public virtual void Dispose()
        {
            Disposed = true;
        }

        /// <summary>
        /// Clears this frame's contact state. Called for every body before any moves.
        /// </summary>
        public virtual void PreframeReset(GTime gt)
        {
            IsCollidingFrom = Direction.None;
        }

        /// <summary>
        /// Sweeps this body along one axis (X when XY is true) against target. Static shapes do
        /// not move, so the base does nothing.
        /// </summary>
        public virtual void Collide(physObj target, bool XY)
        {
        }

        /// <summary>
        /// The parts of this body's solid shape overlapping area.
        /// </summary>
        internal abstract void GetSolids(AABB area, List<Solid> into);

        internal virtual void BeginPass(bool XY) { }
        internal virtual void EndPass(bool XY) { }

        /// <summary>
        /// Raises OnCollision with every handler; true only when none of them cancelled.
        /// </summary>
        internal bool RaiseCollision(physObj target, ref float velocity, Direction solveDirection, bool XY)
        {
            if (OnCollision == null) return true;
            bool keep = true;
            foreach (CollisionEvent handler in OnCollision.GetInvocationList())
            {
                if (!handler(target, ref velocity, solveDirection, XY)) keep = false;
            }
            return keep;
        }

        /// <summary>
        /// One physics step: resets contacts and runs every component's Preframe, then moves each
        /// non-static body along X and then Y against all others, damps its velocity, and last
        /// runs every component's Apply.
        /// </summary>
        public static void Collide(List<physObj> objects, GTime gt)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                var o = objects[i];
                if (o.Disposed) continue;
                o.PreframeReset(gt);
                foreach (var c in o.components) c.Preframe(gt);
            }

            for (int i = 0; i < objects.Count; i++)
            {
                var o = objects[i];
                if (o.IsStatic || o.Disposed) continue;
                sweep(o, objects, true);
                sweep(o, objects, false);
                o.Velocity *= 1f - damping;
            }

            for (int i = 0; i < objects.Count; i++)
            {
                var o = objects[i];
                if (o.Disposed) continue;
                foreach (var c in o.components) c.Apply(gt);
            }
        }

        private static void sweep(physObj o, List<physObj> objects, bool XY)
        {
            o.BeginPass(XY);
            for (int j = 0; j < objects.Count && !o.Disposed; j++)
            {
                var t = objects[j];
                if (t == o || t.Disposed) continue;
                o.Collide(t, XY);
                foreach (var c in o.components) c.Collide(t, XY);
            }
            o.EndPass(XY);
        }

        public virtual void LoadContent(ContentManager content)
        {
            foreach (var c in components) c.LoadContent(content);
        }

        public virtual void Update(GTime gt)
        {
        }

        public virtual void Draw(SpriteBatch sb, AABB? camCull = null)
        {
            foreach (var c in components) c.Draw(sb, camCull);
        }

        public virtual void DrawDebug(SpriteBatch sb, float thickness = 1, AABB? camCull = null)
        {
            foreach (var c in components) c.DrawDebug(sb, thickness, camCull);
        }

        /// <summary>
        /// A solid part of a body, with how a body hitting it bounces (share of the speed sent
        /// back) and rubs (share of the sliding speed lost).
        /// </summary>
        internal struct Solid
        {
            public AABB Box;
            public float Bounce;
            public float Friction;

            public Solid(AABB box, float bounce, float friction)
            {
                Box = box;
                Bounce = bounce;
                Friction = friction;
            }
        }
    }
}
