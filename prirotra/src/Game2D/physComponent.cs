using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;

namespace prirotra.Game2D
{
    /// <summary>
    /// A behaviour of a body, added with physObj.AddComponent. Each step runs Preframe before
    /// anything moves, Collide for every body the parent is tested against on each axis, and Apply
    /// after all moves.
    /// </summary>
    public abstract class physComponent
    {
        protected physObj parent;

        /// <summary>
        /// While set, the component ignores its input.
        /// </summary>
        public bool IsBlocked { get; set; }

        public physComponent(physObj parent)
        {
            this.parent = parent;
        }

        public virtual void LoadContent(ContentManager content) { }
        public virtual void Preframe(GTime gt) { }
        public virtual void Apply(GTime gt) { }
        public virtual void Collide(physObj target, bool XY) { }
        public virtual void Draw(SpriteBatch sb, AABB? camCull = null) { }
        public virtual void DrawDebug(SpriteBatch sb, float thickness = 1, AABB? camCull = null) { }
    }
}
