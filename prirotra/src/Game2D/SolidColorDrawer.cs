/*
 * Fills the parent's bounding box with Color at depth 0.5 by stretching Globals.Pixel by the box
 * size, which covers the box exactly when that texture is one texel.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;

namespace prirotra.Game2D
{
    public class SolidColorDrawer : physComponent
    {
        public Color Color { get; set; }

        public SolidColorDrawer(physObj parent, Color color) : base(parent)
        {
            Color = color;
        }

		public override void Draw(SpriteBatch sb, AABB? camCull = null)
        {
            AABB drawRect = parent.BoundingBox;
            sb.Draw(Globals.Pixel, drawRect.Min, null, Color, 0f, Vector2.Zero, drawRect.Size, SpriteEffects.None, 0.5f);
            base.Draw(sb, camCull);
        }
    }
}
